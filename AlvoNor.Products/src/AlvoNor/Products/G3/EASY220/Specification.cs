/*
 * Specification of the EASY220 recuperator unit. It fixes the construction to Horizontal and lets
 * the user choose a floor or ceiling design. It rejects every regulator and roof, and accepts only
 * one actuator type for the bypass. When the specification is set to its owner, it ensures the
 * bypass and air-mixing actuators, sets the owner's type and price-list key, and then defers to
 * the base. Its Model3DFactory places the maintenance space according to the chosen design.
 */
#region Using Directives

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Roof;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using System;
using System.Collections.Generic;
using ActuatorSpecification = AlvoNor.Products.G3.EASY220.Actuator.Specification;

#endregion

namespace AlvoNor.Products.G3.EASY220
{
	public class Specification : LorsaRa.Products.HVAC.Units.Recuperator.Specification, ISpecificationWithConstruction, ISpecificationWithConstructionDesign
	{
		public class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Specification.Activator
		{
			public override object CreateObject(IDeserializationData data) => new Specification();
		}

		/// <summary>
		/// Backing field for ConstructionDesign. It holds the enum's default value until it is set.
		/// </summary>
		private ConstructionDesign _constructionDesign;

		public override string Name => Properties.Resources.G3_EASY220_SpecificationName;

		public new Data Data
		{
			get => base.Data as Data;
			set => base.Data = value;
		}

		/// <summary>
		/// The roof and regulator settings are removed, which matches IsValidRoof and
		/// IsValidRegulator rejecting everything. The construction-design setting is added.
		/// </summary>
		public override IEnumerable<IProperty> SettingsProperties
		{
			get
			{
				return base.SettingsProperties.Except(RoofProperty, RegulatorProperty)
					.Concat(Helper.ConstructionDesignProperty);
			}
		}

		/// <summary>
		/// Construction and ValidConstructions both offer only Horizontal.
		/// </summary>
		public Construction Construction
		{
			get => Construction.Horizontal;
		}

		public IEnumerable<Construction> ValidConstructions
		{
			get
			{
				yield return Construction.Horizontal;
			}
		}

		/// <summary>
		/// Each read builds a new condition. It is true only for an MBE_AFP specification whose
		/// input power equals 400.
		/// </summary>
		public ICondition<Product> PreheaterCondition
		{
			get
			{
				return new PredicateCondition<Product>(p =>
				{
					if (p.Specification is G7.G1.MBE_AFP.Specification && (p.InputPower() == 400))
					{
						return true;
					}
					return false;
				});
			}
		}

		public ConstructionDesign ConstructionDesign
		{
			get => _constructionDesign;
			set
			{
				// Passes SetValue whether the new value differs from the stored one, together with
				// the field to write.
				SetValue(nameof(ConstructionDesign), value != _constructionDesign, value, ref _constructionDesign);
			}
		}

		public IEnumerable<ConstructionDesign> ValidConstructionDesigns
		{
			get
			{
				yield return ConstructionDesign.FloorDesign;
				yield return ConstructionDesign.CeilingDesign;
			}
		}

		public override bool IsValidRegulator(LorsaRa.Products.Regulators.ISpecificationBase specification)
		{
			return false;
		}

		public override bool IsValidBypassActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification specification)
		{
			// The check is an ordinal, case-sensitive comparison of the actuator owner's
			// current-or-default type against a single literal.
			return string.Equals(specification.Owner.Type.CurrentOrDefault(), "LM24A");
		}

		public override bool IsValidRoof(LorsaRa.Products.HVAC.Components.Roof.Specification specification)
		{
			return false;
		}

		/// <summary>
		/// Type and price-list key are derived from the same literal, so both change together.
		/// </summary>
		public void UpdateTypeAndPriceListKey()
		{
			Owner.Type = "EASY 220 Lorreria".Invariant();

            Helper.SetPriceListKey(Owner, "EASY 220 Lorreria");
        }

		protected override IProductAppearanceFactory CreateModel3DFactory()
		{
			return new Model3DFactory(this);
		}

		/// <summary>
		/// The actuators are ensured and the type and price key are set before the base SetToOwner
		/// runs.
		/// </summary>
		protected override bool SetToOwner(bool updateAppearances)
		{
			Helper.EnsureBypassAndAirMixingActuator<ActuatorSpecification>(
				this, "Servopohon EASY 220 Lorreria");

			UpdateTypeAndPriceListKey();
			return base.SetToOwner(updateAppearances);
		}


        /// <summary>
        /// A ConstructionDesign change also requires a set, in addition to whatever the base
        /// requires. The 3D model depends on this value through CreateNode.
        /// </summary>
        protected override bool IsSetRequired(EventArgs args, string propertyName)
		{
			return base.IsSetRequired(args, propertyName) || propertyName == nameof(Specification.ConstructionDesign);
		}
	}
}
