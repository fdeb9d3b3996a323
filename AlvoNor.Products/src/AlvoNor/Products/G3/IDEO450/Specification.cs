/*
 * Specifies the IDEO 450 recuperator unit. It drops the roof and regulator settings and adds an
 * inlet filter setting built once in the static constructor. It rejects every regulator and roof
 * and accepts only one bypass actuator type, while conditions filter candidate inlet filters and
 * preheaters. When set to its owner, it ensures a bypass actuator and writes the product type and
 * price list key before the base logic runs. It also supplies the unit's 3D model factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using AlvoNor.Products.G3.IDEO450.Filter;
using AlvoNor.Products.G7.G1.MBE_AFP;
using AlvoNor.Products.Properties;
using LorsaRa.Products;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.HVAC.Components.Roof;
using LorsaRa.Products.HVAC.Units;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.G9.DIGIREG.Fan;
using AlvoNor.Products.G9.MINIREG.Fan;

namespace AlvoNor.Products.G3.IDEO450
{
    /// <summary>
    /// Represents a specification for IDEO 450 unit.
    /// </summary>
    public class Specification
        : LorsaRa.Products.HVAC.Units.Recuperator.Specification, ISpecificationWithConstruction
    {
        #region Properties and Fields

        /// <summary>
        /// Gets or sets the associated <see cref="Data">data</see> used to calculate the unit.
        /// </summary>
        public new Data Data
        {
            get
            {
                // The as-cast returns null when the stored data is not this unit's Data type.
                return base.Data as Data;
            }
            set
            {
                base.Data = value;
            }
        }

        public static readonly IProperty InletFilterProperty;

        /// <summary>
        /// Removes RoofProperty and RegulatorProperty from the inherited settings and appends
        /// InletFilterProperty at the end.
        /// </summary>
        public override IEnumerable<IProperty> SettingsProperties => LorsaRa.Common.Collections.Helper.Concat(
            LorsaRa.Common.Collections.Helper.Except(base.SettingsProperties, new IProperty[]
            {
                RoofProperty,
                RegulatorProperty
            }), new IProperty[] { InletFilterProperty }
        );

        public ICondition<Product> InletFilterCondition
        {
            get
            {
                // A fresh predicate is built on each access; it reads Data and Owner only when
                // evaluated, so it follows the current inlet filter.
                return new PredicateCondition<Product>(p =>
                {
                    // Only products with the IDEO 450 filter specification can pass.
                    if (p.Specification is not Filter.Specification spec)
                        return false;
                    var type = (Data.InletFilter.Specification as Filter.Specification).FiltrationClass;
                    // A candidate of the current filter's filtration class passes only if
                    // Helper.ProductsComparer finds it equal to the current inlet filter. A
                    // candidate of any other class passes when its unit type is non-empty and the
                    // unit owner's current type starts with it.
                    if (spec.FiltrationClass == type)
                        return Helper.ProductsComparer.Equals(p, Data.InletFilter);
                    var tip = Helper.UnitType(p);
                    if (string.IsNullOrEmpty(tip))
                        return false;
                    if (Owner.Type.Current.StartsWith(tip))
                        return true;
                    return false;
                });
            }
        }

        /// <summary>
        /// Construction is fixed to vertical, and ValidConstructions yields only that value.
        /// </summary>
        public Construction Construction => Construction.Vertical;

        public IEnumerable<Construction> ValidConstructions
        {
            get
            {
                yield return Construction.Vertical;
            }
        }

        #endregion

        #region Static constructor

        static Specification()
        {
            // Builds the nested property path from the product's specification, through its data,
            // to the data's inlet filter property.
            var prop = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(
                LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(Product.SpecificationProperty, DataProperty), Data.InletFilterProperty);
            IProperty pinletFilterProperty = prop;
            var metadata = pinletFilterProperty.Metadata;
            LorsaRa.Common.Metadata.IsReadOnlyValueAccess[metadata] = false;
            LorsaRa.Common.Metadata.IsReadOnlyValue[metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[metadata] = false;
            // Assigned last, after its metadata is set; the static constructor runs before
            // SettingsProperties can read this field.
            InletFilterProperty = prop;
        }

        #endregion

        #region Overriden properties

        /// <summary>
        /// Gets the name of this specification.
        /// </summary>
        public override string Name => Resources.G3_IDEO450_SpecificationName;

        public ICondition<Product> PreheaterCondition
        {
            get
            {
                return new PredicateCondition<Product>(p =>
                {
                    // Accepts only MBE_AFP products whose input power is above 400; exactly 400
                    // fails.
                    if (p.Specification is not Products.G7.G1.MBE_AFP.Specification)
                        return false;
                    var power = p.InputPower();
                    return power > 400;
                });
            }
        }

        #endregion

        #region Overriden methods

        public override bool IsValidRegulator(ISpecificationBase specification)
        {
            // No regulator is accepted, in line with RegulatorProperty being removed from the
            // settings.
            return false;
        }

        public override bool IsValidBypassActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification specification)
        {
            // Valid only when the actuator owner's type is exactly "LM24A", compared ordinally and
            // case-sensitively; a null type fails.
            return string.Equals(specification.Owner.Type.CurrentOrDefault(), "LM24A");
        }

        public override bool IsValidRoof(LorsaRa.Products.HVAC.Components.Roof.Specification specification)
        {
            return false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Updates the products type and price list key.
        /// </summary>
        public void UpdateTypeAndPriceListKey()
        {
            // Type and price list key are both set from the same fixed text.
            Owner.Type = "IDEO 450 ECOWATT".Invariant();
            Helper.SetPriceListKey(Owner, "IDEO 450 ECOWATT");
        }
        #endregion

        #region Overriden methods

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        protected override bool SetToOwner(bool updateAppearances)
        {
            // Both steps run before the base call, so the base works with the bypass actuator and
            // type already set.
            Helper.EnsureBypassActuator(this);
            UpdateTypeAndPriceListKey();
            return base.SetToOwner(updateAppearances);
        }

        #endregion

        public new class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Specification.Activator
        {
            #region Overriden methods

            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
            #endregion
        }
    }
}
