/*
 * Filter data with no geometry of its own. Width, Height and Depth each return -1 and
 * CreateShapeDescription returns null. The nested Activator creates this type during
 * deserialization.
 */
namespace AlvoNor.Products.G3.DuoventCompactRV2018.Filter;

public class Data : LorsaRa.Products.HVAC.Components.Filter.Data
{
    #region Properties

    public override double Depth => -1;
	public override double Height => -1;
	public override double Width => -1;

	#endregion

	public LorsaRa.Products.ShapeDescription CreateShapeDescription()
	{
		return null;
	}

	#region Classes

	public new class Activator : LorsaRa.Products.HVAC.Components.Filter.Data.Activator
	{
		public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
		{
			return new Data();
		}
	}

	#endregion
}
