/*
 * EASY220 fan specification. It removes the product regulator property from the settings it
 * exposes and accepts only two fan specifications as regulators, the DIGIREG and MINIREG ones. It
 * creates no 3D appearance factory.
 */
#region Using Directives

using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using System.Collections.Generic;

#endregion

namespace AlvoNor.Products.G3.EASY220.Fan
{
	public class Specification : LorsaRa.Products.HVAC.Components.Fan.Specification
	{
		public class Activator : LorsaRa.Products.HVAC.Components.Fan.Specification.Activator
		{
		    public override object CreateObject(IDeserializationData data)
		    {
		        return new Specification();
		    }
		}

		/// <summary>
		/// The base settings list is passed through minus ProductRegulatorProperty.
		/// </summary>
		public override IEnumerable<IProperty> SettingsProperties =>
			base.SettingsProperties.Except(ProductRegulatorProperty);

		/// <summary>
		/// This is a type test only, so subclasses of either accepted specification also pass, and
		/// null fails because is returns false for null.
		/// </summary>
		public override bool IsValidRegulator(ISpecificationBase specification)
		{
			return specification is AlvoNor.Products.G9.DIGIREG.Fan.Specification 
				|| specification is AlvoNor.Products.G9.MINIREG.Fan.Specification;
		}

        protected override IProductAppearanceFactory CreateModel3DFactory() => null;
	}
}
