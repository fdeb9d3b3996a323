/*
 * A fan data variant with no size of its own: each dimension reports −1 and CreateShapeDescription
 * returns null.
 */
namespace AlvoNor.Products.G3.DuoventModularDV.Fan
{
	using LorsaRa.Common.XML;

	using LorsaRa.Products.HVAC.Components.Fan;

	public class Data : LorsaRa.Products.HVAC.Components.Fan.Data
	{
		public override double Width { get { return -1; } }

		public override double Height { get { return -1; } }

		public override double Depth { get { return -1; } }

		public LorsaRa.Products.ShapeDescription CreateShapeDescription()
		{
			return null;
		}

		public new class Activator : LorsaRa.Products.HVAC.Components.Fan.Data.Activator
		{
			/// <summary>
			/// Returns this subclass so that deserialized fans get these overrides.
			/// </summary>
			public override object CreateObject(IDeserializationData data)
			{
				return new Data();
			}
		}
	}
}
