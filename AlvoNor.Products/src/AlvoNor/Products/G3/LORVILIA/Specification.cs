/*
 * Specifies the heat recovery unit. It derives a unit size from the inlet port's valid flow, then
 * combines that size, the construction, the heater kind and the regulator into one type string
 * that also serves as the price-list key. It supplies conditions that decide which electric or
 * water heaters, inlet filters, roofs, regulators and bypass actuators fit this unit.
 * UpdateComponentConnections rebuilds the type and key after the base reconnects components, and
 * IsSetRequired names the property changes that force a set. The nested Generator makes
 * construction and heater variants from clones of the original product, while one static CORRIGO
 * generator is shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LorsaRa;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Physics.Flows.Intervals;
using LorsaRa.Products;
using LorsaRa.Products.Conditions;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.HVAC.Components.Heater.Electric;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.Specifications;
using FiltrationClasses = LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses;
using LorsaRa.Common.Containments;

namespace AlvoNor.Products.G3.LORVILIA
{
    /// <summary>
    /// Specification of the heat recovery unit.
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Units.Recuperator.Specification, ISpecificationWithConstruction, IVariantGeneratorSource, IProductGeneratorSource
    {
        /// <summary>
        /// Property that defines specification property for heater specification.
        /// </summary>
        public static readonly IProperty HeaterProperty = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(Product.SpecificationProperty,
            LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(
                LorsaRa.Products.Specifications.Specification.DataProperty, Data.HeaterProperty));

        /// <summary>
        /// Inlet filter property definition
        /// </summary>
        public static readonly IProperty InletFilterProperty = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(Product.SpecificationProperty,
            LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Products.Specifications.Specification.DataProperty, Data.InletFilterProperty));

        /// <summary>
        /// Nested the same way as the heater and inlet filter paths: product specification, then
        /// its data, then the exhaust filter.
        /// </summary>
        public static readonly IProperty ExhaustFilterProperty = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(Product.SpecificationProperty,
            LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Products.Specifications.Specification.DataProperty, Data.ExhaustFilterProperty));

        /// <summary>
        /// Written through SetValue by the Construction setter, but serialized and restored
        /// directly by the activator, so loading does not go through SetValue.
        /// </summary>
        private Construction _construction;
        /// <summary>
        /// Static: the first CreateGenerators call fixes the data source, and every instance then
        /// reuses that one generator.
        /// </summary>
        private static AlvoNor.Products.G9.CORRIGO.Generator _corrigoGenerator;

        /// <summary>
        /// See base class.
        /// </summary>
        public override string Name
        {
            // Taken from resources, so the name is the same for every instance and independent of
            // data.
            get { return Properties.Resources.RHE_SpecificationName; }
        }

        /// <summary>
        /// See base class
        /// </summary>
        public override IEnumerable<IProperty> SettingsProperties
        {
            get
            {
                // Heater and both filter paths come first, then the base settings, then
                // construction last; the iterator is lazy, so base.SettingsProperties is read only
                // when enumeration reaches it.
                yield return HeaterProperty;
                yield return InletFilterProperty;
                yield return ExhaustFilterProperty;

                foreach (IProperty settingsProperty in base.SettingsProperties)
                    yield return settingsProperty;

                yield return Helper.ConstructionProperty;
            }
        }

        /// <summary>
        /// Property condition of water or electric heater
        /// </summary>
        public IConditionGroup<Product> HeaterCondition
        {
            get
            {
                // Or group: a product passes when either the electric or the water condition
                // holds. Each get builds new conditions from the current size and construction.
                return new ConditionGroup<Product>(ElectricHeaterCondition, WaterHeaterCondition) { Operation = LogicalMultaryOperators.Or };
            }
        }

        /// <summary>
        /// Group of the conditions, which determines if the electric heater is valid for this unit
        /// </summary>
        public IConditionGroup<Product> ElectricHeaterCondition
        {
            get
            {
                ConditionGroup<Product> condition = new ConditionGroup<Product>(LogicalMultaryOperators.And);

                // Stays 0 for any size not listed, such as 6000 or -1, so the power condition then
                // accepts only an input power of 0.
                double inputPower = 0;

                // Example: size 1900 requires an input power of 8500.
                switch (UnitSize)
                {
                    case 1300:
                        inputPower = 4500;
                        break;
                    case 1900:
                        inputPower = 8500;
                        break;
                    case 2500:
                        inputPower = 12950;
                        break;
                    case 3500:
                        inputPower = 15950;
                        break;
                }

                //Condition for recuperation unit to accept the heater
                condition.Children.Add(new ProductSpecificationCondition(typeof(Heater.Electric.Specification)));
                // Reads the input power through Data.Heater with Owner as context, and it must lie
                // in the one-element set holding inputPower. The And group also requires the
                // preceding electric-heater type check to pass.
                condition.Children.Add(new PropertyCondition<double>(LorsaRa.Products.Helper.InputPowerProperty.Property, Data.Heater, Owner, new ContainmentCondition<double>(new EnumerableContainment<double>(inputPower))));
                return condition;
            }
        }

        /// <summary>
        /// Group of the conditions, which determines if the water heater is valid for this unit
        /// </summary>
        public ICondition<Product> WaterHeaterCondition
        {
            get
            {
                return new PredicateCondition<Product>(heater =>
                {
                    // Any product that is not a water heater is rejected before the unit type is
                    // compared.
                    if (!(heater.Specification is Heater.Water.Specification))
                        return false;

                    // Example: size 2500 horizontal gives "2500 H", which must equal the heater's
                    // unit type exactly. An undefined size gives "-1 H" or "-1 V".
                    string unitName = UnitSize.ToString();
                    if (Construction == Construction.Horizontal)
                        unitName += " H";
                    else
                        unitName += " V";

                    Helper.UnitType(heater);
                    return string.Equals(unitName, Helper.UnitType(heater));
                });
            }
        }

        public ICondition<Product> InletFilterCondition
        {
            get
            {
                return new PredicateCondition<Product>(p =>
                {
                    if (!(p.Specification is Filter.Specification))
                        return false;

                    // Data.InletFilter and its filter specification must be present, or this
                    // comparison throws. A candidate with the current filter's class passes only
                    // if ProductsComparer finds it equal to that filter.
                    if (((Filter.Specification)p.Specification).FiltrationClass == ((Filter.Specification)Data.InletFilter.Specification).FiltrationClass)
                        return Helper.ProductsComparer.Equals(p, Data.InletFilter);
                    
                    // Any other G4 filter is rejected outright.
                    if (((Filter.Specification)p.Specification).FiltrationClass == FiltrationClasses.G4)
                        return false;

                    // Otherwise the filter's unit type must occur as a substring of the unit's
                    // current type. Filters with an empty or null type fail first, and Owner must
                    // be set for the final check.
                    string typeOfFilter = Helper.UnitType(p);

                    if (string.IsNullOrEmpty(typeOfFilter))
                        return false;

                    return Owner.Type.Current.Contains(typeOfFilter);
                });
            }
        }

        /// <summary>
        /// Gets or sets data describing the recovery unit.
        /// </summary>
        public new Data Data
        {
            // The as-cast gives null when the base data is another type, which UnitSize reports as
            // -1.
            get { return base.Data as Data; }
            set { base.Data = value; }
        }

        /// <summary>
        /// Gets or sets construction of the unit.
        /// </summary>
        public Construction Construction
        {
            get { return _construction; }
            // SetValue receives whether the value changed. "Construction" is also a name that
            // IsSetRequired treats as needing a set.
            set { SetValue("Construction", value != _construction, value, ref _construction); }
        }

        /// <summary>
        /// Applicable constructions.
        /// </summary>
        public IEnumerable<Construction> ValidConstructions
        {
            get
            {
                // Horizontal is always offered. Vertical is offered only below 6000, so sizes 1300
                // to 3500 and the undefined -1 allow both, while 6000, 8000 and 10000 are
                // horizontal only.
                yield return Construction.Horizontal;

                if (UnitSize < 6000)
                    yield return Construction.Vertical;
            }
        }

        /// <summary>
        /// Size of the unit. If it is not defined, it is -1.
        /// </summary>
        public int UnitSize
        {
            get
            {
                var data = Data;

                if (data == null)
                    return -1;

                // The upper bound of the valid volume-flow interval is multiplied by 3600 and
                // rounded to the nearest int. For example, 0.5 gives 1800, which maps to size
                // 1300. AirInletInputPortData must not be null.
                var volumeFlo = Convert.ToInt32((data.AirInletInputPortData.ValidFlow.Interval(LorsaRa.Physics.Flows.Helper.VolumeFlowProperty).ToValue * 3600));

                // Only the exact values listed map to a size; any other result, such as 4500,
                // gives -1.
                switch (volumeFlo)
                {
                    case 1800: return 1300;
                    case 2500: return 1900;
                    case 3500: return 2500;
                    case 4000:
                        return 3500;
                    case 7000:
                        return 6000;
                    case 9000:
                        return 8000;
                    case 12000:
                        return 10000;
                    default: return -1;
                }
            }
        }

        /// <summary>
        /// Returns if the specified regulator can regulate the product according to its specification.
        /// </summary>
        /// <param name="specification">Specification of the regulator.</param>
        /// <returns><c>true</c> if the regulator can be used with this real time product, <c>false</c> otherwise.</returns>
        public override bool IsValidRegulator(LorsaRa.Products.Regulators.ISpecificationBase specification)
        {
            // Only CORRIGO regulators qualify. Without an owner any CORRIGO regulator is accepted,
            // but an owner with a null Type accepts none.
            if (!(specification is AlvoNor.Products.G9.CORRIGO.Specification))
                return false;

            var owner = Owner;

            if (owner == null)
                return true;

            if (owner.Type == null)
                return false;

            // The regulator's unit type, read from its own owner, must be a prefix of this unit's
            // current type, and an empty result rejects it.
            string typeOfUnit = Helper.DigiregUnitType(((IOwnerWritable<Product>)specification).Owner);

            if (string.IsNullOrEmpty(typeOfUnit))
                return false;

            return owner.Type.Current.StartsWith(typeOfUnit);
        }

        /// <summary>
        /// Updates price list key according to specification.
        /// </summary>
        public void UpdateTypeAndPriceListKey()
        {
            var owner = Owner;

            // Without an owner nothing is written. If Data is null, CreateTypeOrPriceListKey
            // returns an empty string, and that is stored as both type and key.
            if (TypeHelper.IsNull(owner))
                return;

            string type = CreateTypeOrPriceListKey();
            owner.Type = type.Invariant();
            Helper.SetPriceListKey(owner, type);
        }

        /// <summary>
        /// Creates variant generator for this specification
        /// </summary>
        /// <param name="dataSource">Data source</param>
        /// <returns>IVariantGenerator object</returns>
        public IVariantGenerator CreateGenerator(IDataSource dataSource)
        {
            // The generator works from the current owner product, not from this specification
            // alone.
            return new Generator(Owner, dataSource);
        }

        void IProductGeneratorSource.CreateGenerators(IDataSource dataSource, List<IProductGenerator> generators)
        {
            // Created lazily on the first call; the data source passed then is kept, and later
            // data sources are not used for this generator.
            if (_corrigoGenerator == null)
            {
                _corrigoGenerator = new AlvoNor.Products.G9.CORRIGO.Generator(dataSource);
                _corrigoGenerator.Variants.Add(CreateCorrigoGeneratorData());
            }

            // Each call appends the shared instance to the caller's list.
            generators.Add(_corrigoGenerator);
        }

        #region RealTime 2.1
        /// <summary>
        /// Returns if the roof can be used for the product with the specification.
        /// </summary>
        /// <param name="specification">Specification of the roof.</param>
        /// <returns><c>true</c> if the roof is usable, <c>false</c> otherwise</returns>
        public override bool IsValidRoof(LorsaRa.Products.HVAC.Components.Roof.Specification specification)
        {
            // Vertical units accept no roof at all.
            if (Construction == Construction.Vertical)
                return false;

            if (!(specification is AlvoNor.Products.G3.LORVILIA.Roof.Specification))
                return false;

            // The roof's size string must contain the unit size as text. For example, size 1900
            // matches any roof size string containing "1900".
            var unit = UnitSize;
            return Helper.UnitRoofSize(specification.Owner).Contains(unit.ToString());
        }

        /// <summary>
        /// Returns if the specified actuator is useable for a bypass.
        /// </summary>
        /// <param name="specification">Specification of an actuator.</param>
        /// <returns><c>true</c> if the actuator can be used for a bypass, <c>false otherwise</c>.</returns>
        public override bool IsValidBypassActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification specification)
        {
            // Only an actuator whose current or default type is exactly "LM24A" qualifies;
            // string.Equals compares ordinally and case-sensitively.
            return string.Equals(specification.Owner.Type.CurrentOrDefault(), "LM24A");
        }
        #endregion

        #region RealTime 2.0

        /// <summary>
        /// See base class.
        /// </summary>
        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            // Written after the base fields under the key that the activator's FillProperties
            // reads back.
            data.AddValueType(_construction, "Construction");
        }
        #endregion

        /// <summary>
        /// See base class.
        /// </summary>
        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        /// <summary>
        /// See base class.
        /// </summary>
        protected override bool SetToOwner(bool updateAppearances)
        {
            // The bypass actuator and port regions are prepared before the base set, so the base
            // works on current data. Data must not be null here.
            Helper.EnsureBypassActuator(this);
            EnsureWeight();
            Data.UpdatePortRegions();
            base.SetToOwner(updateAppearances);
            // The base result is discarded and true is always returned.
            return true;
        }

        /// <summary>
        /// See base class.
        /// </summary>
        protected override void UpdateComponentConnections()
        {
            base.UpdateComponentConnections();
            // Runs after the base so the type string reflects the current heater and Regulator
            // that CreateTypeOrPriceListKey reads.
            UpdateTypeAndPriceListKey();
        }

        /// <summary>
        /// See base class.
        /// </summary>
        protected override bool IsSetRequired(EventArgs args, string propertyName)
        {
            bool required = false;

            // These names force a set even when the base would not require one. Construction and
            // Data.Heater both change the type string.
            if (propertyName == "Construction" || propertyName == "ConstructionDesign" || propertyName == "FlangeConfiguration" || propertyName == "Data.Heater")
                required = true;

            return required || base.IsSetRequired(args, propertyName);
        }

        /// <summary>
        /// Creates the type of the unit, which is also used as price list key.
        /// </summary>
        private string CreateTypeOrPriceListKey()
        {
            var data = Data;
            var owner = Owner;

            if (TypeHelper.IsNull(data) || TypeHelper.IsNull(owner))
                return string.Empty;

            StringBuilder builder = new StringBuilder();
            // Example: water heater, size 2500, horizontal, no regulation string gives "RHE-DC
            // 2500 HD"; no heater, size 1300, vertical gives "RHE-D 1300 VD".
            builder.Append("RHE-");

            var heater = data.Heater;

            // A heater whose Specification is null adds no code, giving for example "RHE-2500 HD".
            // Any other heater kind throws.
            if (heater == null)
                builder.Append("D ");
            else if (heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification)
                builder.Append("DI ");
            else if (heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification)
                builder.Append("DC ");
            else if (heater.Specification != null)
                throw new NotSupportedException("Unit type can not be recognized. Unsupported type of heater");

            builder.Append(UnitSize.ToString());

            if (Construction == Construction.Horizontal)
                builder.Append(" HD");
            else
                builder.Append(" VD");

            // Appended without a separator, so any spacing has to come from the helper's string;
            // null adds nothing.
            string regulation = Helper.GetRegulationString(Regulator);

            if (regulation != null)
                builder.Append(regulation);

            return builder.ToString();
        }

        private void EnsureWeight()
        {
        }

        private static IEnumerable<AlvoNor.Products.G9.CORRIGO.Generator.Data> CreateCorrigoGeneratorData()
        {
            // One entry is yielded, and the generator's Variants receives it as a sequence.
            // "LM24A" here is the same type that IsValidBypassActuator accepts.
            yield return AlvoNor.Products.G9.CORRIGO.Generator.CreateData("RHE", "CORRIGO", "REE6+", "REE6+", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV);
        }

        /// <summary>
        /// Custom activator of the specification.
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Specification.Activator
        {
            /// <summary>
            /// See base class.
            /// </summary>
            public override object CreateObject(IDeserializationData data)
            {
                // Construction is not set here; FillProperties fills it after the object is
                // created.
                return new Specification();
            }

            /// <summary>
            /// See base class.
            /// </summary>
            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);

                Specification specification = item as Specification;
                // Assigns the field directly rather than through SetValue. The stored value must
                // be present as a Construction or the unboxing cast throws, and item must be this
                // Specification type.
                specification._construction = (Construction) data.GetPropertyValue("Construction");
            }
        }

        /// <summary>
        /// Variant generator for recovery unit.
        /// </summary>
        public class Generator : VariantGeneratorBase
        {
            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="original">Product with the Specification to generate the variants for.</param>
            /// <param name="dataSource">Data source.</param>
            public Generator(Product original, IDataSource dataSource) : base(original, dataSource)
            {
            }

            /// <summary>
            /// See base class
            /// </summary>
            public override UnitType UnitType
            { get { return AlvoNor.Products.UnitType.Recuperation; } }
            
            /// <summary>
            /// See base
            /// </summary>
            /// <param name="possibleVariants">hash set of options, see base</param>
            protected override void FillAllOptions(System.Collections.Generic.HashSet<Options> possibleVariants)
            {
                // Original's specification must be this type. Below size 6000 there are five
                // options, three of them vertical; otherwise only the two horizontal ones remain.
                // No horizontal electric-heater option is added.
                if ((Original.Specification as Specification).UnitSize < 6000)
                {
                    possibleVariants.Add(new Options()
                    {
                        Construction = Construction.Vertical,
                        Heater = Options.HeaterType.ElectricHeater
                    });

                    possibleVariants.Add(new Options
                    {
                        Construction = Construction.Vertical,
                        Heater = Options.HeaterType.NoHeater
                    });

                    possibleVariants.Add(new Options()
                    {
                        Construction = Construction.Vertical,
                        Heater = Options.HeaterType.WaterHeater
                    });
                }

                possibleVariants.Add(new Options { Construction = Construction.Horizontal, Heater = Options.HeaterType.NoHeater });
                possibleVariants.Add(new Options() { Construction = Construction.Horizontal, Heater = Options.HeaterType.WaterHeater });
            }

            /// <summary>
            /// See base.
            /// </summary>
            /// <param name="options"></param>
            /// <returns></returns>
            protected override Product CreateVariant(Options options)
            {
                // The product is taken without its specification, and a specification cloned with
                // the generator's CloningContext is attached at the end.
                var spec = Original.CloneWithoutSpecification();

                var specification = Original.Specification.CloneWithContext(CloningContext) as Specification;
                // Specification setting is suppressed while the clone is edited and ends when the
                // using block disposes.
                using (specification.SuppressSpecificationSet(false))
                {
                    specification.Construction = options.Construction;

                    (specification.Data.Recuperator.Specification as AlvoNor.Products.G3.LORVILIA.Recuperator.Specification).HasBypass = true;
                    switch (options.Heater)
                    {
                        case Options.HeaterType.NoHeater:
                            specification.Data.Heater = null;
                            break;

                        // Keeps whatever heater the cloned data already holds.
                        case Options.HeaterType.ElectricHeater:
                            break;

                        case Options.HeaterType.WaterHeater:
                            {
                                // Taken from the clone, so it uses the new construction. For
                                // example, size 1900 vertical picks the first product whose unit
                                // type is "1900 V"; First throws if no product matches.
                                var condition = specification.WaterHeaterCondition;

                                specification.Data.Heater = DataSource.Query<Product>().First(p => condition.IsSatisfied(p)).CloneWithContext(CloningContext);

                                break;
                            }
                    }
                }

                // Attached only after the using block has ended.
                spec.Specification = specification;

                return spec;
            }
        }
    }
}
