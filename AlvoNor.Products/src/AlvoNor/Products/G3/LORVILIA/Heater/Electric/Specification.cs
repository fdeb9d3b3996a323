/*
 * Electric heater specification for this line that limits which regulator specifications are
 * accepted and supplies no 3D appearance factory; a nested activator creates instances during
 * deserialization.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Math;
using LorsaRa.Physics;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Regulators;
using AlvoNor.Products.G3.LORVILIA.Heater.Electric;

namespace AlvoNor.Products.G3.LORVILIA.Heater.Electric
{
	public class Specification : LorsaRa.Products.HVAC.Components.Heater.Electric.Specification
	{
		public override bool IsValidRegulator(ISpecificationBase specification)
		{
			// Only objects that are G9.CORRIGO.ElectricHeater.Specification or derive from it
			// pass; null and any other specification give false.
			return (specification is G9.CORRIGO.ElectricHeater.Specification);
		}

		#region New-Methods

		protected override IProductAppearanceFactory CreateModel3DFactory()
		{
			return null;
		}

		#endregion

		public new class Activator : LorsaRa.Products.HVAC.Components.Heater.Electric.Specification.Activator
		{
			#region IActivator Members

			public override object CreateObject(IDeserializationData data)
			{
				return new Specification();
			}

			#endregion
		}
	}
}
