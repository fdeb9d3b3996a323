/*
 * Describes the fan component's specification with the regulator hidden from its settings. Only
 * DIGIREG or MINIREG fan specifications are accepted as regulators, and no 3D appearance factory
 * is supplied.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using System;
using System.Collections.Generic;
using LorsaRa.Common.Specifications;
using MINIREG = AlvoNor.Products.G9.MINIREG.Fan;
using DIGIREG = AlvoNor.Products.G9.DIGIREG.Fan;

namespace AlvoNor.Products.G3.EHR480.Fan
{
	public class Specification : LorsaRa.Products.HVAC.Components.Fan.Specification
	{
		/// <summary>
		/// ProductRegulatorProperty is removed from the inherited settings, so the regulator cannot
		/// be edited as a setting of this fan.
		/// </summary>
		public override IEnumerable<LorsaRa.Common.PropertyDefinitions.IProperty> SettingsProperties
		{
			get
			{
				return base.SettingsProperties.Except(ProductRegulatorProperty);
			}
		}

		/// <summary>
		/// Any other specification type, null included, gives false, because the is checks fail.
		/// </summary>
		public override bool IsValidRegulator(ISpecificationBase specification)
		{
			return specification is DIGIREG.Specification
				|| specification is MINIREG.Specification;
		}

		protected override IProductAppearanceFactory CreateModel3DFactory()
		{
			return null;
		}
		#region Activator
		public new class Activator : LorsaRa.Products.HVAC.Components.Fan.Specification.Activator
		{
			public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
			{
				return new Specification();
			}
		}
		#endregion
	}
}
