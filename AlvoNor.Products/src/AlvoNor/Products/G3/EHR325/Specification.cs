/*
 * Unit-level specification for the EHR325 recuperator. Its settings list exposes the inlet
 * filters, the construction and any heater properties, while PredicateCondition objects decide
 * which products fit the second inlet filter and the preheater. Construction is kept in
 * _construction, written by Serialize and read back by the Activator's FillProperties;
 * IsSetRequired makes any change to it require the specification to be set again. After each
 * component-connection update the owner's type and price list key are rewritten, and SetToOwner
 * ensures the bypass and air mixing actuator first. Generator builds a horizontal-construction
 * variant by cloning the owner and its specification.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using System.Collections.Generic;
using AlvoNor.Products.G3.EHR325.Actuator;
using AlvoNor.Products.G3.EHR325.Recuperator;
using AlvoNor.Products.G3.EHR325.Filter;
using MBE_AFP = AlvoNor.Products.G7.G1.MBE_AFP;
using AlvoNor.Products.G3.EHR325.Regulator;
using AlvoNor.Products.G9.DIGIREG;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.HVAC.Units.Recuperator;
using AlvoNor.Products.G9.MINIREG;

namespace AlvoNor.Products.G3.EHR325
{
    public class Specification : LorsaRa.Products.HVAC.Units.Recuperator.Specification, ISpecificationWithConstruction, IVariantGeneratorSource
    {
        /// <summary>
        /// Both paths lead from the product through its specification and that specification's Data
        /// to the filter property, and are read-only at this level; the second one also allows
        /// reads only.
        /// </summary>
        public static readonly IProperty InletFilterProperty = 
            LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(Product.SpecificationProperty, LorsaRa.Products.Specifications.Specification.DataProperty), Data.InletFilterProperty).MakeReadOnly();
        public static readonly IProperty SecondInletFilterProperty = 
            LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(Product.SpecificationProperty, LorsaRa.Products.Specifications.Specification.DataProperty), Data.SecondInletFilterProperty).MakeReadOnly().AllowGetOnly();
        public static readonly IProperty PreheaterProperty;
        public static readonly IProperty ReheaterProperty;

        public override string Name
        {
            get { return Properties.Resources.G3_EHR_SpecificationName; }
        }

        public override IEnumerable<IProperty> SettingsProperties
        {
            get
            {
                yield return InletFilterProperty;
                yield return SecondInletFilterProperty;
                yield return Helper.ConstructionProperty;
                // No property backs the preheater and reheater of this unit yet: they are listed
                // only once one is assigned.
                if (PreheaterProperty != null)
                    yield return PreheaterProperty;
                if (ReheaterProperty != null)
                    yield return ReheaterProperty;
            }
        }

        public new Data Data
        {
            get { return base.Data as Data; }
            set { base.Data = value; }
        }

        public ICondition<Product> SecondInletFilterCondition
        {
            get
            {
                // Example: any non-filter product fails; a filter with the same class as the
                // current second inlet filter passes only if ProductsComparer treats it as that
                // same filter; a filter of another class passes whenever Helper.UnitType returns a
                // non-empty string.
                return new PredicateCondition<Product>(p =>
                    {
                        Filter.Specification filterSpecification = p.Specification as Filter.Specification;

                        if (filterSpecification == null)
                        {
                            return false;
                        }
                        if (filterSpecification.FiltrationClass == (Data.SecondInletFilter.Specification as Filter.Specification).FiltrationClass)
                        {
                            return Helper.ProductsComparer.Equals(p, Data.SecondInletFilter);
                        }

                        string unitType = Helper.UnitType(p);

                        return !string.IsNullOrEmpty(unitType);
                    });
            }
        }

        private Construction _construction = Construction.Vertical;
        public Construction Construction
        {
            get { return _construction; }
            // SetValue is told whether the value differs, so assigning the current construction
            // counts as no change; a real change also makes IsSetRequired return true.
            set { SetValue("Construction", value != _construction, value, ref _construction); }
        }

        /// <summary>
        /// Horizontal comes first, although _construction defaults to Vertical.
        /// </summary>
        public IEnumerable<Construction> ValidConstructions
        {
            get
            {
                yield return Construction.Horizontal;
                yield return Construction.Vertical;
            }
        }

        public ICondition<Product> PreheaterCondition
        {
            get
            {
                // The power limit is strict: an MBE_AFP product with InputPower 400 fails and one
                // with 401 passes; products of any other specification always fail.
                return new PredicateCondition<Product>(p => p.Specification is MBE_AFP.Specification && p.InputPower() > 400);
            }
        }

        /// <summary>
        /// Rejects every regulator specification for the unit itself.
        /// </summary>
        public override bool IsValidRegulator(ISpecificationBase specification)
        {
            return false;
        }

        /// <summary>
        /// Without an owner nothing is written; otherwise the same key becomes both the owner's
        /// invariant type and its price list key.
        /// </summary>
        public void UpdateTypeAndPriceListKey()
        {
            Product owner = Owner;
            if (owner == null)
            {
                return;
            }

            string key              = CreateTypeOrPriceListKey();
            owner.Type              = key.Invariant();
            Helper.SetPriceListKey(owner, key);
        }

        /// <summary>
        /// Accepts an actuator only when its owner's current type is exactly "LM24A", compared
        /// case-sensitively and ordinally.
        /// </summary>
        public override bool IsValidBypassActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification specification)
        {
            return "LM24A".Equals(specification.Owner.Type.CurrentOrDefault());
        }

        /// <summary>
        /// No roof specification is accepted.
        /// </summary>
        public override bool IsValidRoof(LorsaRa.Products.HVAC.Components.Roof.Specification specification)
        {
            return false;
        }

        /// <summary>
        /// Construction is written after the base data under the key "Construction", the same key
        /// FillProperties reads back.
        /// </summary>
        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);

            data.AddValueType<Construction>(Construction, "Construction");
        }

        public class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
            /// <summary>
            /// Assigns _construction directly, skipping SetValue and its change notification; data
            /// without the key loads as Vertical.
            /// </summary>
            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);

                (item as Specification)._construction = data.GetPropertyValue<Construction>("Construction", Construction.Vertical);
            }
        }


        /// <summary>
        /// Builds a generator around the owning product and the given data source.
        /// </summary>
        public IVariantGenerator CreateGenerator(IDataSource dataSource)
        {
            return new Generator(Owner, dataSource);
        }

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

            /// <summary>
            /// Only one option, Horizontal, is offered to the base generator.
            /// </summary>
            protected override void FillAllOptions(HashSet<Options> possibleVariants)
            {
                possibleVariants.Add(new Options() { Construction = Construction.Horizontal });
            }

            /// <summary>
            /// Options are compared by Construction alone, so two options with the same
            /// construction count as equal.
            /// </summary>
            protected override bool OptionsEquals(Options a, Options b)
            {
                return a.Construction == b.Construction;
            }

            /// <summary>
            /// Clones the product without its specification, clones the specification separately
            /// with the cloning context, sets the construction on that clone and only then attaches
            /// it to the new product.
            /// </summary>
            protected override Product CreateVariant(Options options)
            {
                Product product = Original.CloneWithoutSpecification();
                Specification specification = Original.Specification.CloneWithContext(CloningContext) as Specification;

                // The construction is changed while the cloned specification is not yet attached
                // to any product.
                using (specification.SuppressSpecificationSet(false))
                {
                    specification.Construction = options.Construction;
                }

                product.Specification = specification;

                return product;
            }
        }

        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        /// <summary>
        /// Runs the base connection update first, then rewrites the type and price list key.
        /// </summary>
        protected override void UpdateComponentConnections()
        {
            base.UpdateComponentConnections();

            UpdateTypeAndPriceListKey();
        }

        /// <summary>
        /// Ensures the bypass and air mixing actuator, typed as the EHR325 actuator specification
        /// and labelled with the given text, before the base sets the specification on its owner.
        /// </summary>
        protected override bool SetToOwner(bool updateAppearances)
        {
            Helper.EnsureBypassAndAirMixingActuator<AlvoNor.Products.G3.EHR325.Actuator.Specification>(this, "Servopohon EHR 325");

            return base.SetToOwner(updateAppearances);
        }

        /// <summary>
        /// Besides the base rules, a change to Construction or to Data.UseRemoteControler requires
        /// the specification to be set again.
        /// </summary>
        protected override bool IsSetRequired(System.EventArgs args, string propertyName)
        {
            return base.IsSetRequired(args, propertyName) ||
                   propertyName == "Construction" ||
                   propertyName == "Data.UseRemoteControler";
        }

        /// <summary>
        /// Returns the same key for every construction, so horizontal and vertical variants share
        /// one type and price list key.
        /// </summary>
        private string CreateTypeOrPriceListKey()
        {
            return "IDEO 325 ECOWATT";
        }
    }
}
