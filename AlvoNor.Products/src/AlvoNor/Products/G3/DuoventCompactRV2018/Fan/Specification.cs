/*
 * Fan specification that removes the product regulator property from its settings, accepts only
 * the G9 DIGIREG, MINIREG and Universal fan regulator specifications, and supplies no 3D
 * appearance factory.
 */
using System.Collections.Generic;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;

namespace AlvoNor.Products.G3.DuoventCompactRV2018.Fan;

public class Specification : LorsaRa.Products.HVAC.Components.Fan.Specification
{
    #region Properties

    public override IEnumerable<IProperty> SettingsProperties
	{
		get
		{
			// Only ProductRegulatorProperty is taken out of the base settings, and all other base
			// settings are kept.
			return base.SettingsProperties.Except(ProductRegulatorProperty);
		}
	}

	#endregion

	#region Methods

	public override bool IsValidRegulator(LorsaRa.Products.Regulators.ISpecificationBase specification)
	{
		// Any other type, or null, gives false, because the is checks fail.
		return specification is G9.DIGIREG.Fan.Specification || specification is G9.MINIREG.Fan.Specification || specification is G9.Universal.Fan.Specification;
	}

	protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory()
	{
		return null;
	}

	#region Classes

	public new class Activator : LorsaRa.Products.HVAC.Components.Fan.Specification.Activator
	{
		public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
		{
			return new Specification();
		}
	}

	#endregion

	#endregion
}
