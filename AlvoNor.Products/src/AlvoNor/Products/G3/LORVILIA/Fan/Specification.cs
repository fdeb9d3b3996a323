/*
 * Fan specification for this line that narrows the shared fan specification: it drops the product
 * regulator setting, accepts one regulator specification type and supplies no 3D appearance
 * factory. Its nested activator creates fresh instances for deserialization.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Math;
using LorsaRa.Products.Specifications;
using System.Collections.Generic;
using LorsaRa.Products.Regulators;
using AlvoNor.Products.G3.LORVILIA.Fan;

namespace AlvoNor.Products.G3.LORVILIA.Fan
{
	public class Specification : LorsaRa.Products.HVAC.Components.Fan.Specification
	{
		#region AbstractSpecification-Implementation

		public override IEnumerable<IProperty> SettingsProperties
		{
			get
			{
				// Starts from the base settings list and leaves out ProductRegulatorProperty, so
				// that property is not offered among this fan's settings.
				return base.SettingsProperties.Except(ProductRegulatorProperty);
			}
		}

		public override bool IsValidRegulator(ISpecificationBase specification)
		{
			// Uses an is-test, so subclasses of that type also pass and a null argument yields
			// false.
			return (specification is G9.CORRIGO.Fan.Specification);
		}

		#endregion

		#region New-Methods

		protected override IProductAppearanceFactory CreateModel3DFactory()
		{
			return null;
		}

		#endregion

		public new class Activator : LorsaRa.Products.HVAC.Components.Fan.Specification.Activator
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
