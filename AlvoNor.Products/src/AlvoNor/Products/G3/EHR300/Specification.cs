/*
 * Describes the complete EHR300 unit: the settings it exposes; which filters, preheaters,
 * regulators and bypass actuators fit it; its fixed horizontal construction with a selectable
 * floor or ceiling design; and how its type and price-list key are built. Whenever component
 * connections are updated, the type string is rebuilt from the attached regulator and the bypass
 * flag. That string is written to the owning product as both its type and its price-list key.
 * Before the specification is set to its owner, an EHR300 actuator is ensured for bypass and air
 * mixing. The construction design is saved by Serialize and restored by the nested Activator, and
 * a nested Generator produces variants by cloning the owner.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Specifications;
using LorsaRa.Products;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.HVAC.Components.Roof;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.HVAC.Units;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.G3.EHR300;
using AlvoNor.Products.G7.G1.MBE_AFP;
using AlvoNor.Products.G9.CTR07;
using AlvoNor.Products.G9.CTR08;
using System;
using System.Collections.Generic;
using LorsaRa.Common.XML;

namespace AlvoNor.Products.G3.EHR300
{
    public class Specification : LorsaRa.Products.HVAC.Units.Recuperator.Specification, IVariantGeneratorSource, ISpecificationWithConstruction, ISpecificationWithConstructionDesign
    {
        /// <summary>
        /// A path from a product through its specification and its data to the unit data's inlet
        /// filter, so the filter can be edited as a setting of the whole unit.
        /// </summary>
        public static readonly IProperty InletFilterProperty;
        public static readonly IProperty RegulatorProperty;

        /// <summary>
        /// The chosen floor or ceiling design, persisted under the key "ConstructionDesign".
        /// </summary>
        private ConstructionDesign _constructionDesign;

        static Specification()
        {
            var inletFilterProperty = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(Product.SpecificationProperty, LorsaRa.Products.Specifications.Specification.DataProperty), AlvoNor.Products.G3.EHR300.Data.InletFilterProperty);
            Metadata.IsReadOnlyValueAccess[inletFilterProperty.Metadata] = false;
            Metadata.IsReadOnlyValue[inletFilterProperty.Metadata] = true;
            Metadata.IsReadOnly[inletFilterProperty.Metadata] = false;
            InletFilterProperty = inletFilterProperty;

            // A copy of the inherited regulator property made with CloneWithForcedMetadata; this
            // copy is the one listed in SettingsProperties.
            var regulatorProperty = LorsaRa.Products.HVAC.Units.Specification.RegulatorProperty.CloneWithForcedMetadata();
            RegulatorProperty = regulatorProperty;
        }


        public override string Name
        {
            get { return Properties.Resources.G3_EHR_SpecificationName; }
        }

        public override IEnumerable<IProperty> SettingsProperties
        {
            get
            {
                // Replaces the inherited list entirely: only these four settings are shown, in
                // this order.
                yield return InletFilterProperty;
                yield return Helper.ConstructionDesignProperty;
                yield return RegulatorProperty;
                yield return LorsaRa.Products.HVAC.Units.Recuperator.Specification.HasBypassProperty;
            }
        }

        /// <summary>
        /// Info o celé jednotce
        /// </summary>
        public new Data Data
        {
            get { return base.Data as Data; }
            set { base.Data = value; }
        }

        public ICondition<Product> InletFilterCondition
        {
            get
            {
                // A new condition is built on every read. A candidate that is not an EHR300 filter
                // never matches; otherwise, the class of the unit's current inlet filter decides
                // the next step.
                return new PredicateCondition<Product>(p =>
                {
                    var spec = p.Specification as G3.EHR300.Filter.Specification;
                    if (spec == null)
                    {
                        return false;
                    }

                    LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses unitFilterClass = (Data.InletFilter.Specification as G3.EHR300.Filter.Specification).FiltrationClass;

                    // definujeme shode v tridach
                    if (spec.FiltrationClass == unitFilterClass)
                    {
                        // With the same filtration class, only a product that the comparer treats
                        // as equal to the current inlet filter matches.
                        return Helper.ProductsComparer.Equals(p, Data.InletFilter);
                    }

                    // Zobrazi (pro jiny typ jen kompatibilni) celou rodinu filtru 
                    string unitType = Helper.UnitType(p);
                    if (string.IsNullOrEmpty(unitType))
                    {
                        return false;
                    }

                    if (Owner.Type.Current.StartsWith(unitType))
                    {
                        return true;
                    }

                    return false;
                });
            }
        }

        public Construction Construction
        {
            // Always horizontal; ValidConstructions offers only this value.
            get { return AlvoNor.Products.Construction.Horizontal; }
        }

        public IEnumerable<Construction> ValidConstructions
        {
            get
            {
                yield return AlvoNor.Products.Construction.Horizontal;
            }
        }

        public ICondition<Product> PreheaterCondition
        {
            get
            {
                return new PredicateCondition<Product>(p =>
                {
                    var specification = p.Specification as AlvoNor.Products.G7.G1.MBE_AFP.Specification;
                    // Only MBE_AFP products whose input power is above 400.0 qualify as
                    // preheaters.
                    return (specification != null) && (p.InputPower() > 400.0);
                });
            }
        }

        public ConstructionDesign ConstructionDesign
        {
            get { return _constructionDesign; }
            // SetValue receives whether the value differs, as decided by the default equality
            // comparer for ConstructionDesign.
            set { SetValue("ConstructionDesign", !EqualityComparer<ConstructionDesign>.Default.Equals(value, _constructionDesign), value, ref _constructionDesign); }
        }

        public IEnumerable<ConstructionDesign> ValidConstructionDesigns
        {
            get
            {
                yield return AlvoNor.Products.ConstructionDesign.FloorDesign;
                yield return AlvoNor.Products.ConstructionDesign.CeilingDesign;
            }
        }

        public override bool IsValidRegulator(ISpecificationBase specification)
        {
            // Only CTR07 or CTR08 regulators fit. These are also the two cases that
            // CreateTypeOrPriceListKey tells apart.
            return (specification is AlvoNor.Products.G9.CTR07.Specification) ||
                   (specification is AlvoNor.Products.G9.CTR08.Specification);
        }

        public void UpdateTypeAndPriceListKey()
        {
            Product owner = Owner;
            // Without an owning product there is nothing to write, so the call returns without
            // building a key.
            if (owner == null)
            {
                return;
            }

            string typeOrPriceListKey = CreateTypeOrPriceListKey();
            // The same string serves as the type, made invariant, and as the price-list key, so
            // the two always agree.
            owner.Type = typeOrPriceListKey.Invariant();
            Helper.SetPriceListKey(owner, typeOrPriceListKey);
        }

        public override bool IsValidBypassActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification specification)
        {
            // Accepts an actuator only if its owner's current type equals "LM24A" exactly, using
            // an ordinal, case-sensitive comparison.
            return String.Equals(specification.Owner.Type.CurrentOrDefault(), "LM24A");
        }

        public override bool IsValidRoof(LorsaRa.Products.HVAC.Components.Roof.Specification specification)
        {
            // No roof is accepted for this unit.
            return false;
        }

        public IVariantGenerator CreateGenerator(IDataSource dataSource)
        {
            // The generator works from the current owner product and the given data source.
            return new Generator(Owner, dataSource);
        }

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);

            // This key must match the one read in Activator.FillProperties.
            data.AddValueType(_constructionDesign, "ConstructionDesign");
        }

        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        protected override void UpdateComponentConnections()
        {
            base.UpdateComponentConnections();
            // Runs after the base update, so the key reflects the regulator and bypass state once
            // the connections are refreshed.
            UpdateTypeAndPriceListKey();
        }

        protected override bool IsSetRequired(EventArgs args, string propertyName)
        {
            // A ConstructionDesign change always counts as requiring a set, in addition to
            // whatever the base requires.
            return (propertyName == nameof(ConstructionDesign)) || base.IsSetRequired(args, propertyName);
        }

        protected override bool SetToOwner(bool updateAppearances)
        {
            // The EHR300 actuator is ensured, under the given name string, before the base sets
            // the specification to its owner.
            Helper.EnsureBypassAndAirMixingActuator<G3.EHR300.Actuator.Specification>(this, "Servopohon EHR 300");
            return base.SetToOwner(updateAppearances);
        }
        

        private string CreateTypeOrPriceListKey()
        {
            // Example: a CTR07 regulator with a bypass gives "EHR 300/7 Ekonovent H BP", and a
            // CTR08 regulator without one gives "EHR 300/8 Ekonovent H". No regulator, or any
            // other regulator, gives "EHR 300 Ekonovent H". string.Format with no placeholders
            // returns its text unchanged.
            if (Regulator != null)
            {
                if (Regulator.Specification is G9.CTR07.Specification)
                {
                    if (RecuperatorHasBypass)
                    {
                        return string.Format("EHR 300/7 Ekonovent H BP");
                    }
                    else
                    {
                        return string.Format("EHR 300/7 Ekonovent H");
                    }
                }
                else if (Regulator.Specification is G9.CTR08.Specification)
                {
                    if (RecuperatorHasBypass)
                    {
                        return string.Format("EHR 300/8 Ekonovent H BP");
                    }
                    else
                    {
                        return string.Format("EHR 300/8 Ekonovent H");
                    }
                }
            }

            return string.Format("EHR 300 Ekonovent H");
        }

        #region variant generator

        public class Generator : VariantGeneratorBase
        {
            public Generator(Product original, IDataSource dataSource)
                : base(original, dataSource)
            {
            }

            public override UnitType UnitType
            {
                get { return UnitType.Recuperation; }
            }

            protected override void FillAllOptions(HashSet<Options> possibleVariants)
            {
                    // One option set is added, so this generator offers a single variant.
                    possibleVariants.Add(new Options {Construction = Construction.Vertical, RemoteConroler = true });
            }

            protected override bool OptionsEquals(Options a, Options b)
            {
                // Two option sets are equal when both the construction and the remote-controller
                // flag match.
                return (a.Construction == b.Construction) &&
                       (a.RemoteConroler == b.RemoteConroler);
            }

            protected override Product CreateVariant(Options options)
            {
                // The variant is the owner cloned without its specification, then given a clone of
                // the specification made with the generator's cloning context.
                var copyToInHouse = Original.CloneWithoutSpecification();

                var newSpec = Original.Specification.CloneWithContext(CloningContext) as Specification;
                copyToInHouse.Specification = newSpec;

                return copyToInHouse;
            }
        }

        #endregion
        public class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }

            public override void FillProperties(IDeserializationData data, object item)
            {
                // Base properties are filled first; the construction design saved by Serialize is
                // then read, falling back to default(ConstructionDesign) when the key is absent.
                base.FillProperties(data, item);
                (item as Specification)._constructionDesign = data.GetPropertyValue("ConstructionDesign", default(ConstructionDesign));
            }
        }
    }
}
