/*
 * An electric heater specification whose name adds the product line's resource string to the base
 * name. It accepts only three regulator specification types and creates no 3D model factory.
 */
namespace AlvoNor.Products.G3.DuoventModularDV.Heater.Electric
{
	using LorsaRa.Common.XML;
	using LorsaRa.Products.HVAC.Components.Heater.Electric;
	using LorsaRa.Products.Regulators;
	using LorsaRa.Products.Specifications;

	public class Specification : LorsaRa.Products.HVAC.Components.Heater.Electric.Specification
	{

		/// <summary>
		/// A single space separates the base name from the suffix.
		/// </summary>
		public override string Name => base.Name + " " + Properties.Resources.DuoventModularDV_SpecificationName;

		public override bool IsValidRegulator(ISpecificationBase specification)
		{
			// Any other specification type, including null, is rejected.
			return specification is G9.DIGIREG.ElectricHeater.Specification
					|| specification is G9.MINIREG.ElectricHeater.Specification
					|| specification is G9.Universal.ElectricHeater.Specification;
		}

		protected override IProductAppearanceFactory CreateModel3DFactory()
		{
			return null;
		}

		public new class Activator : LorsaRa.Products.HVAC.Components.Heater.Electric.Specification.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Specification();
			}
		}
	}
}
