/*
 * Configures a Duovent recuperator unit. It holds the construction (horizontal or vertical) and
 * the flange configuration, and exposes these and the heater and filter data as settings
 * properties. It reacts to changes by correcting a flange choice that has become invalid and by
 * moving the two fans within the air-path lists. A unit size derived from the inlet's valid volume
 * flow drives the heater power conditions, the roof check and the type and price list key strings,
 * which are rebuilt on each connection update. Serialize and the nested Activator persist the two
 * fields, and the nested Generator builds product variants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.Containments;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products;
using LorsaRa.Products.Conditions;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.Duovent
{
    /// <summary>
    /// Specification for DUOVENT.
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Units.Recuperator.Specification, ISpecificationWithConstruction, IVariantGeneratorSource
    {
        #region Properties

        /// <summary>
        /// Path from a product to its specification's FlangeConfiguration, built in the static
        /// constructor.
        /// </summary>
        public static readonly IProperty FlangeConfigurationProperty;

        /// <summary>
        /// Path from a product through its specification and its Data to the heater; the two filter
        /// properties below follow the same pattern.
        /// </summary>
        public static readonly IProperty HeaterProperty;

        public static readonly IProperty InletFilterProperty;

        public static readonly IProperty ExhaustFilterProperty;

        #endregion
        #region Fields

        private Construction _construction;
        private TypeOfFlangeConfiguration _flangeConfiguration;
        #endregion
        #region Constructors

        static Specification()
        {
            // Nests the specification-level FlangeConfiguration property under
            // Product.SpecificationProperty, so it can be read and set starting from the product.
            SubProperty flangeConfigurationProperty = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(Product.SpecificationProperty,
                LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Specification>(nameof(FlangeConfiguration), true, false));
            IProperty property = flangeConfigurationProperty;

            FlangeConfigurationProperty = flangeConfigurationProperty;

            // Places the property in the Settings group under a localized name, with its read-only
            // flags set separately.
            Metadata.Group[property.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            Metadata.Name[property.Metadata] = AlvoNor.Products.Properties.Resources.FlangeConfiguration;
            Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
            Metadata.IsReadOnlyValue[property.Metadata] = true;
            Metadata.IsReadOnly[property.Metadata] = false;

            // Each path nests Data's own property under DataProperty, then under
            // Product.SpecificationProperty, so it resolves from the product through the
            // specification and its data.
            HeaterProperty = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(Product.SpecificationProperty,
            LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(Specification.DataProperty, Data.HeaterProperty));

            InletFilterProperty = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(Product.SpecificationProperty,
            LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(Specification.DataProperty, Data.InletFilterProperty));

            ExhaustFilterProperty = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(Product.SpecificationProperty,
            LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(Specification.DataProperty, Data.ExhaustFilterProperty));

        }


        /// <summary>
        /// Initializes a new instance of the <see cref="Specification"/>.
        /// </summary>
        public Specification()
        {
            // These defaults match the fallbacks the Activator uses when a stored value is
            // missing.
            _flangeConfiguration = TypeOfFlangeConfiguration._1;
            _construction = Construction.Horizontal;
        }
        #endregion

        #region Properties


        /// <summary>
        /// Gets name of product.
        /// </summary>
        public override string Name => "Duovent";

        /// <summary>
        /// Yields the heater and the two filters first, then every base setting, then bypass,
        /// construction and flange configuration, in that order.
        /// </summary>
        public override IEnumerable<IProperty> SettingsProperties
        {
            get
            {
                yield return HeaterProperty;
                yield return InletFilterProperty;
                yield return ExhaustFilterProperty;
                foreach (var property in base.SettingsProperties)
                {
                    yield return property;
                }
                yield return HasBypassProperty;
                yield return Helper.ConstructionProperty;
                yield return FlangeConfigurationProperty;
            }
        }
        
        /// <summary>
        /// Returns null when the base data is not a Duovent Data, and GetUnitSizeRange then reports
        /// size -1.
        /// </summary>
        public Data Data
        {
            get => base.Data as Data;
            set => base.Data = value;
        }
        
        /// <summary>
        /// A new group is built on every read, so it reflects the current unit size and heater; a
        /// product satisfies it if it matches either the electric or the water heater group.
        /// </summary>
        public IConditionGroup<Product> HeaterCondition
        {
            get
            {
                return new ConditionGroup<Product>(new ICondition<Product>[]
                {
                    ElectricHeaterCondition,
                    WaterHeaterCondition
                })
                {
                    Operation = LogicalMultaryOperators.Or
                };
            }
        }
        
        public IConditionGroup<Product> ElectricHeaterCondition
        {
            get
            {
                // A product passes only if it is a Duovent electric heater and its input power
                // equals the value picked for the unit size.
                var electricHeaterCondition = new ConditionGroup<Product>(LogicalMultaryOperators.And) { Operation = LogicalMultaryOperators.And };
                var powerToFind = 0.0;
                // Size 45 needs 12000, size 80 needs 24000 and size 120 needs 60000; any other
                // size, including -1 when Data is null, leaves 0.
                switch (GetUnitSizeRange())
                {
                    case 45:
                        powerToFind = 12000;
                        break;
                    case 80:
                        powerToFind = 24000;
                        break;
                    case 120:
                        powerToFind = 60000;
                        break;
                }

                electricHeaterCondition.Children.Add(new ProductSpecificationCondition(typeof(AlvoNor.Products.G3.Duovent.Heater.Electric.Specification)));
                // The input power is tested for containment in a one-element set, so the match is
                // exact equality with powerToFind.
                electricHeaterCondition.Children.Add(new PropertyCondition<double>(LorsaRa.Products.Helper.InputPowerProperty.Property,
                    Data.Heater, Owner,
                    new ContainmentCondition<double>(new EnumerableContainment<double>(new[] { powerToFind }))));
                return electricHeaterCondition;
            }
        }

        public IConditionGroup<Product> WaterHeaterCondition
        {
            get
            {
                var waterHeaterCondition = new ConditionGroup<Product>(LogicalMultaryOperators.And) { Operation = LogicalMultaryOperators.And };
                var powerToFind = 0.0;
                // Uses the same sizes as the electric case, with powers of 20900, 35700 and 60600;
                // any other size again leaves 0.
                switch (GetUnitSizeRange())
                {
                    case 45:
                        powerToFind = 20900.0;
                        break;
                    case 80:
                        powerToFind = 35700.0;
                        break;
                    case 120:
                        powerToFind = 60600.0;
                        break;
                }
                waterHeaterCondition.Children.Add(new ProductSpecificationCondition(typeof(AlvoNor.Products.G3.Duovent.Heater.Water.Specification)));
                waterHeaterCondition.Children.Add(new PropertyCondition<double>(LorsaRa.Products.Helper.InputPowerProperty.Property,
                    Data.Heater, Owner,
                    new ContainmentCondition<double>(new EnumerableContainment<double>(new[] { powerToFind }))));
                return waterHeaterCondition;
            }
        }
        #endregion

        public TypeOfFlangeConfiguration FlangeConfiguration
        {
            get => _flangeConfiguration;
            
            set
            {
                // The early return keeps an equal assignment from reaching SetValue.
                if (_flangeConfiguration == value)
                    return;
                SetValue(nameof(FlangeConfiguration), value, ref _flangeConfiguration, true);
            }
        }

        public IEnumerable<TypeOfFlangeConfiguration> ValidFlangeConfigurations
        {
            get
            {
                // Enum.GetValues returns the values in ascending order of their underlying numbers
                // and Except keeps that order, so First in DoOnPropertyChanged picks the lowest
                // valid value.
                IEnumerable<TypeOfFlangeConfiguration> flangeConfigurations = 
                    (IEnumerable<TypeOfFlangeConfiguration>)Enum.GetValues(typeof(TypeOfFlangeConfiguration));

                if (Construction == Construction.Horizontal)
                    return flangeConfigurations;
                // Vertical units exclude _7 and _8; for example, switching a horizontal unit that
                // uses _7 to vertical makes its flange invalid.
                return
                    flangeConfigurations.Except(new[] { TypeOfFlangeConfiguration._7, TypeOfFlangeConfiguration._8 });
            }
        }

        public Construction Construction
        {
            get => _construction;

            set
            {
                // Because of this return, changed is always true by the time SetValue is reached.
                if (_construction == value)
                    return;

                var changed = value != _construction;
                SetValue(nameof(Construction), changed, value, ref _construction, true);
            }
        }

        public IEnumerable<Construction> ValidConstructions
        {
            get
            {
                // Both constructions are always offered.
                yield return Construction.Horizontal;
                yield return Construction.Vertical;
            }
        }
        #region Methods
        
        public override bool IsValidRegulator(ISpecificationBase specification)
        {
            // No regulator specification is accepted.
            return false;
        }
        
        /// <summary>
        /// Updates price list key and type
        /// </summary>
        public void UpdateTypeAndPriceListKey()
        {
            Product owner = Owner;
            if (owner == null)
                return;

            // The price list key uses the fixed 3H or 2V part, while Type carries the actual
            // flange number; both are recomputed on every call.
            Helper.SetPriceListKey(owner, CreateTypeOrPriceListKey(false));
            owner.Type = CreateTypeOrPriceListKey(true).Invariant();
        }
        /// <summary>
        /// Creates product variant generator.
        /// </summary>
        /// <param name="dataSource">The instance of <see cref="IDataSource"/> interface that can be used by variant generator.</param>
        /// <returns>A <see cref="IVariantGenerator"/> interface.</returns>
        public IVariantGenerator CreateGenerator(IDataSource dataSource)
        {
            // The generator works from the owning product rather than from this specification
            // directly.
            return new Generator(Owner, dataSource);
        }

        public override bool IsValidRoof(LorsaRa.Products.HVAC.Components.Roof.Specification specification)
        {
            // Accepts only Duovent roof specifications whose size list contains the unit size as
            // text, for example "45" for a size 45 unit.
            if (!(specification is AlvoNor.Products.G3.Duovent.Roof.Specification))
                return false;
            var roofSize = Helper.UnitRoofSize(specification.Owner);
            return roofSize.Contains(Convert.ToString(GetUnitSizeRange()));
        }

        public override bool IsValidBypassActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification specification)
        {
            // Accepts only an actuator whose current or default type equals this exact string,
            // compared ordinally and case-sensitively.
            return string.Equals(specification.Owner.Type.CurrentOrDefault(), "LM24A");
        }

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            if (propertyName == nameof(Construction))
            {
                // After a switch to vertical, a flange of _7 or _8 is replaced with the lowest
                // remaining valid value.
                if (!ValidFlangeConfigurations.Contains(FlangeConfiguration))
                {
                    FlangeConfiguration = ValidFlangeConfigurations.First();
                }

                // The port regions follow the O of the new mounting.
                Data?.UpdatePortRegions();
            }

            if (propertyName == nameof(FlangeConfiguration) || propertyName == nameof(Construction))
            {
                // Fan repositioning runs for both property changes, inside a
                // SuppressSpecificationSet(false) scope and before the base handler.
                using (SuppressSpecificationSet(false))
                {
                    EnsureComponentPositions();
                }
            }

            // The base handler runs last, once the flange and fan positions match the new value.
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);
        }

        protected override void UpdateComponentConnections()
        {
            base.UpdateComponentConnections();

            // The type and price list key are refreshed after every connection update, because the
            // heater or size they depend on may have changed.
            UpdateTypeAndPriceListKey();
        }

        protected override bool IsSetRequired(EventArgs args, string propertyName)
        {
            // These three names also require a set, in addition to whatever the base requires;
            // "RevolutionControlType" is matched as a literal name.
            return base.IsSetRequired(args, propertyName) || propertyName == nameof(Construction) ||
                   propertyName == nameof(FlangeConfiguration) || propertyName == "RevolutionControlType";
        }

        protected override bool SetToOwner(bool updateAppearances)
        {
            // Ensures the bypass actuator before the base call, so it is in place when the
            // specification is applied to the owner.
            Helper.EnsureBypassActuator(this);
            return base.SetToOwner(updateAppearances);
        }

        private void EnsureComponentPositions()
        {
            // The inlet fan is searched in the inlet input list first, then in the inlet output
            // list; the exhaust fan is searched in the exhaust output list first. If either fan is
            // missing, nothing is moved.
            var fanInput = Data.AirInletInputComponents.Concat(Data.AirInletOutputComponents)
                .FirstOrDefault(p => p.Specification is AlvoNor.Products.G3.Duovent.Fan.Specification);
            var fanOutput = Data.AirExhaustOutputComponents.Concat(Data.AirExhaustInputComponents)
                .FirstOrDefault(p => p.Specification is AlvoNor.Products.G3.Duovent.Fan.Specification);

            if (fanInput == null || fanOutput == null)
                return;

            // Each fan is taken out of the first list that holds it before it is put back at its
            // new place.
            RemoveProductFromData(fanInput);
            RemoveProductFromData(fanOutput);

            bool inputIsLeft = false;
            bool outputIsLeft = false;
            // "Left" means the front of the input list, and otherwise the end of the output list.
            // For horizontal units the inlet fan goes left only for _2, and the exhaust fan for
            // _2, _3, _4, _6 and _7. For vertical units the inlet fan goes left for _1 and _6, and
            // the exhaust fan for _2, _5 and _6. So horizontal _1 appends both fans to the output
            // lists, and vertical _6 puts both at index 0 of the input lists.
            if (Construction == Construction.Horizontal)
            {
                if (FlangeConfiguration == TypeOfFlangeConfiguration._2)
                {
                    inputIsLeft = true;
                }

                if (FlangeConfiguration == TypeOfFlangeConfiguration._2 || FlangeConfiguration == TypeOfFlangeConfiguration._3 ||
                    FlangeConfiguration == TypeOfFlangeConfiguration._4 || FlangeConfiguration == TypeOfFlangeConfiguration._6 ||
                    FlangeConfiguration == TypeOfFlangeConfiguration._7)
                {
                    outputIsLeft = true;
                }
            }
            else
            {
                if (FlangeConfiguration == TypeOfFlangeConfiguration._1 || FlangeConfiguration == TypeOfFlangeConfiguration._6)
                {
                    inputIsLeft = true;
                }

                if (FlangeConfiguration == TypeOfFlangeConfiguration._2 || FlangeConfiguration == TypeOfFlangeConfiguration._5 ||
                    FlangeConfiguration == TypeOfFlangeConfiguration._6)
                {
                    outputIsLeft = true;
                }
            }

            if (inputIsLeft)
            {
                // Insert at 0 puts the fan ahead of all other inlet input components, whereas Add
                // below puts it after all inlet output components.
                Data.AirInletInputComponents.Insert(0, fanInput);
            }
            else
            {
                Data.AirInletOutputComponents.Add(fanInput);
            }
            if (outputIsLeft)
            {
                Data.AirExhaustInputComponents.Insert(0, fanOutput);
            }
            else
            {
                Data.AirExhaustOutputComponents.Add(fanOutput);
            }
        }

        private void RemoveProductFromData(Product p)
        {
            // Checks the four lists in a fixed order and removes p only from the first list that
            // contains it; a product found nowhere is left alone.
            IList<Product> list = Data.AirInletInputComponents;
            if (list != null && list.Contains(p))
            {
                list.Remove(p);
                return;
            }

            list = Data.AirInletOutputComponents;
            if (list != null && list.Contains(p))
            {
                list.Remove(p);
                return;
            }

            list = Data.AirExhaustInputComponents;
            if (list != null && list.Contains(p))
            {
                list.Remove(p);
                return;
            }

            list = Data.AirExhaustOutputComponents;
            if (list != null && list.Contains(p))
            {
                list.Remove(p);
                return;
            }
        }

        private int GetUnitSizeRange()
        {
            // Without Duovent data the size is -1, which matches no heater power case and no roof
            // size.
            if (Data is not { } data)
                return -1;

            // Takes the upper bound of the inlet port's valid volume flow interval.
            double volumeFlow = LorsaRa.Physics.Flows.Intervals.Helper.Interval(data.AirInletInputPortData.ValidFlow,
                LorsaRa.Physics.Flows.Helper.VolumeFlowProperty).ToValue;
            // Multiplies the flow by 3600, divides by 100 and rounds with Convert.ToInt32, which
            // sends halves to the even neighbour. An upper bound of 1.25 gives 4500 / 100 = 45,
            // and 2.2222 gives 79.9992, which rounds to 80.
            return Convert.ToInt32((volumeFlow*3600)/100);
        }

        private string CreateTypeOrPriceListKey(bool createType)
        {
            Data data = Data;
            Product owner = Owner;

            // Returns an empty string when data or owner is missing, so the key and type are then
            // blank.
            if (TypeHelper.IsNull(data) || TypeHelper.IsNull(owner))
                return string.Empty;

            string type = @"Duovent";

            Product heater = data.Heater;

            // The heater suffix is -D with no heater, -DI for an electric heater and -DC for a
            // water heater. A heater whose specification is null adds no suffix, and any other
            // specification type throws.
            if (heater == null)
            {
                type += @"-D";
            }
            else
            {
                if (heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification)
                {
                    type += @"-DI";
                }
                else if (heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification)
                {
                    type += @"-DC";
                }
                else if (heater.Specification != null)
                {
                    throw new NotSupportedException("Unit type can not be recognized. Unsupported type of heater");
                }
            }

            // With createType, the flange enum name loses its first character (_3 becomes 3) and H
            // or V is appended; otherwise a fixed 3H or 2V is used.
            type += " " + GetUnitSizeRange();

            if (createType)
            {
                type+= " " + FlangeConfiguration.ToString().Substring(1);
                if (Construction == Construction.Horizontal)
                {
                    type += "H";
                }
                else
                {
                    type += "V";
                }
            }
            else
            {
                if (Construction == Construction.Horizontal)
                {
                    type += " 3H";
                }
                else
                {
                    type += " 2V";
                }
            }

            // Example: an electric heater, size 45, flange _5, horizontal and a bypass give the
            // type "Duovent-DI 45 5H BP" and the price list key "Duovent-DI 45 3H BP", each
            // followed by the regulation string when it is not null.
            if (RecuperatorHasBypass)
            {
                type += " BP";
            }

            var regulationString = Helper.GetRegulationString(Regulator);
            if (regulationString != null)
            {
                // The regulation string is appended with no separator, so any spacing must come
                // from the string itself.
                type += regulationString;
            }

            return type;
        }

        public override void Serialize(LorsaRa.Common.XML.ISerializationData data)
        {
            base.Serialize(data);

            // Stored under the names the Activator reads back.
            data.AddValueType(Construction, nameof(Construction));
            data.AddValueType(FlangeConfiguration, nameof(FlangeConfiguration));
        }

        public new class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Specification.Activator
        {
            /// <summary>
            /// Starts from a fresh specification with the constructor defaults before the stored
            /// values are applied.
            /// </summary>
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Specification();

            public override void FillProperties(LorsaRa.Common.XML.IDeserializationData data, object item)
            {
                base.FillProperties(data, item);

                var specification = (Specification)item;
                // Writes the backing fields directly, so no setter logic or change handling runs
                // during load; missing values fall back to Horizontal and _1.
                specification._construction = data.GetPropertyValue<Construction>(nameof(Construction), Construction.Horizontal);
                specification._flangeConfiguration = data.GetPropertyValue<TypeOfFlangeConfiguration>(nameof(FlangeConfiguration), TypeOfFlangeConfiguration._1);
            }
        }

        public class Generator : VariantGeneratorBase
        {
            public Generator(Product original, IDataSource dataSource) : base(original, dataSource)
            {
            }

            public override UnitType UnitType => UnitType.Recuperation;

            protected override void FillAllOptions(HashSet<Options> possibleVariants)
            {
                // Adds each of the two constructions combined with each of the three heater types,
                // six options in all.
                possibleVariants.Add(new Options { Construction = Construction.Horizontal, Heater = Options.HeaterType.ElectricHeater });
                possibleVariants.Add(new Options { Construction = Construction.Vertical, Heater = Options.HeaterType.ElectricHeater });
                possibleVariants.Add(new Options { Construction = Construction.Horizontal, Heater = Options.HeaterType.NoHeater });
                possibleVariants.Add(new Options { Construction = Construction.Vertical, Heater = Options.HeaterType.NoHeater });
                possibleVariants.Add(new Options { Construction = Construction.Vertical, Heater = Options.HeaterType.WaterHeater });
                possibleVariants.Add(new Options { Construction = Construction.Horizontal, Heater = Options.HeaterType.WaterHeater });
            }

            protected override Product CreateVariant(Options options)
            {
                // The product is copied without its specification, and the cloned specification is
                // attached only at the end, after all edits.
                Product result = Original.CloneWithoutSpecification();

                Specification specification = LorsaRa.Common.Helper.CloneOrDefault(Original.Specification, null) as Specification;

                // If the cloned specification is missing or is not a Duovent one, the copy is
                // returned without a specification.
                if (specification == null)
                    return result;

                // Inside this scope the construction, bypass and heater are changed on the clone,
                // and the bypass is switched on in every variant.
                using (specification.SuppressSpecificationSet(true))
                {
                    specification.Construction = options.Construction;
                    (specification.Data.Recuperator.Specification as AlvoNor.Products.G3.Duovent.Recuperator.Specification).HasBypass = true;

                    // NoHeater clears the heater and WaterHeater picks a new one; the electric
                    // option matches no case and keeps the heater copied from the original.
                    switch (options.Heater)
                    {
                        case Options.HeaterType.NoHeater:
                            specification.Data.Heater = null;
                            break;
                        case Options.HeaterType.WaterHeater:
                            // The condition is read from the clone, so its power matches the
                            // clone's size. First throws if no product in the data source
                            // satisfies it, and the matching product is cloned rather than shared.
                            var condition = specification.WaterHeaterCondition;
                            specification.Data.Heater = DataSource.Query<Product>().First(p => condition.IsSatisfied(p)).Clone();
                            break;
                    }
                }

                result.Specification = specification;
                return result;
            }
        }

        #endregion
    }
}
