/*
 * An electric heater data variant that reports −1 for every dimension, returns no shape
 * description and is recreated as this type on deserialization.
 */
namespace AlvoNor.Products.G3.DuoventModularDV.Heater.Electric
{
	using LorsaRa.Common.XML;
	using LorsaRa.Products.HVAC.Components.Heater.Electric;

	public class Data : LorsaRa.Products.HVAC.Components.Heater.Electric.Data
	{
		public override double Width => -1;

		public override double Height => -1;

		public override double Depth => -1;

		public LorsaRa.Products.ShapeDescription CreateShapeDescription()
		{
			return null;
		}

		public new class Activator : LorsaRa.Products.HVAC.Components.Heater.Electric.Data.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Data();
			}
		}
	}
}
