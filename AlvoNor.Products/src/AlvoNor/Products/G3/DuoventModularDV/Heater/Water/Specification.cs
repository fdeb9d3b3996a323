/*
 * A water heater specification that appends the product line's resource string to the base name
 * and creates no 3D model factory.
 */
namespace AlvoNor.Products.G3.DuoventModularDV.Heater.Water
{
	using LorsaRa.Common.XML;
	using LorsaRa.Products.HVAC.Components.Heater.Water;
	using LorsaRa.Products.Specifications;

	public class Specification : LorsaRa.Products.HVAC.Components.Heater.Water.Specification
	{
		public override string Name => base.Name + " " + Properties.Resources.DuoventModularDV_SpecificationName;

		protected override IProductAppearanceFactory CreateModel3DFactory()
		{
			return null;
		}

		public new class Activator : LorsaRa.Products.HVAC.Components.Heater.Water.Specification.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Specification();
			}
		}
	}
}
