/*
 * A fan specification whose settings omit the product regulator property, which accepts only three
 * regulator specification types and which creates no 3D model factory.
 */
namespace AlvoNor.Products.G3.DuoventModularDV.Fan
{
	using LorsaRa.Common.Collections;
	using LorsaRa.Common.PropertyDefinitions;
	using LorsaRa.Common.XML;
	using LorsaRa.Products.HVAC.Components.Fan;
	using LorsaRa.Products.Regulators;
	using LorsaRa.Products.Specifications;
	using System.Collections.Generic;

	public class Specification : LorsaRa.Products.HVAC.Components.Fan.Specification
	{
		/// <summary>
		/// Returns the base settings with ProductRegulatorProperty excluded.
		/// </summary>
		public override IEnumerable<IProperty> SettingsProperties => base.SettingsProperties.Except(ProductRegulatorProperty);

		public override bool IsValidRegulator(ISpecificationBase specification)
		{
			// Any other specification type, including null, is rejected.
			return specification is G9.DIGIREG.Fan.Specification
					|| specification is G9.MINIREG.Fan.Specification
					|| specification is G9.Universal.Fan.Specification;
		}

		protected override IProductAppearanceFactory CreateModel3DFactory()
		{
			return null;
		}

		public new class Activator : LorsaRa.Products.HVAC.Components.Fan.Specification.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Specification();
			}
		}
	}
}
