/*
 * Regulator specification that connects the sub-regulators held in its Data to the components of
 * whichever unit it regulates. When the regulated product changes, it first calls the unset
 * helpers on each sub-regulator and actuator, then assigns fan, heater, cooler, evaporator and
 * damper links on the new unit. The revolution control type has no field of its own: it is read
 * from a fan regulator and written to both fan regulators. The settings list, the reported box
 * size and the type and price-list key are all worked out on demand from sensor choices, the
 * owner's container and the control unit. Allowed placements and the unit specification type are
 * written by Serialize and read back by the Activator under the same names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Cooler.Water;
using LorsaRa.Products.HVAC.Components.DirectEvaporator;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.HVAC.Components.Heater.Electric;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.HVAC.Units.UnitWithHeater;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.G9.FanRegulator;
using static LorsaRa.Common.Collections.Helper;
using static LorsaRa.Common.PropertyDefinitions.Helper;
using static AlvoNor.Products.Helper;

namespace AlvoNor.Products.G9.DIGIREG
{
    public class Specification : CompoundSpecification, ISpecification
    {
        /// <summary>
        /// Assigned once in the static constructor and yielded unchanged by SettingsProperties,
        /// because it already carries the product's Specification property as its parent.
        /// </summary>
        public static IProperty RevolutionControlTypeProperty;

        /// <summary>
        /// Builds the RevolutionControlType path below the product's Specification property so a
        /// product-level editor can reach it, and sets its group, display name and read-only flags.
        /// </summary>
        static Specification()
        {
            IProperty property = SubProperty(LorsaRa.Products.Product.SpecificationProperty, LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Specification>("RevolutionControlType"));
            RevolutionControlTypeProperty = property;
            Metadata.Group[property.Metadata] = Properties.Resources.MARSystem;
            Metadata.Name.SetValue(property.Metadata, new ResourceValue<string>("RevolutionControlType"));
            Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
            Metadata.IsReadOnlyValue[property.Metadata] = true;
            Metadata.IsReadOnly[property.Metadata] = false;
        }

        public Specification() : base()
        {
            // Only one controller count is offered at the start; DoOnPropertyChanged sets the same
            // single-option list again when the main regulation system becomes ModbusRTU or
            // ModbusTCP.
            SetValueFast(Helper.AvailableControlersProperty, new[] { NumberOfControlers.One });
        }

        /// <summary>
        /// Hides the base Data with the typed one; the getter returns null when the base data is
        /// some other type, and the members below check for that.
        /// </summary>
        public new Data Data
        {
            get { return base.Data as Data; }
            set { base.Data = value; }
        }

        public override string Name => Properties.Resources.DIGIREG_Name;

        /// <summary>
        /// Read-only pair of a revolution control type and a numeric parameter, set only through
        /// the constructor.
        /// </summary>
        public struct State
        {
            private RevolutionControl _revolutionControlType;
            private double _parameter;

            public State(RevolutionControl revolutionControlType, double parameter)
            {
                _parameter = parameter;
                _revolutionControlType = revolutionControlType;
            }

            public RevolutionControl RevolutionControlType { get { return _revolutionControlType; } }
            public double Parameter { get { return _parameter; } }
        }

        /// <summary>
        /// Derived entirely from the fan regulators in Data, so it is not stored here; neither
        /// accessor checks Data for null.
        /// </summary>
        public RevolutionControl RevolutionControlType
        {
            get
            {
                // Reading prefers the inlet fan regulator and falls back to the exhaust one, so a
                // unit with only an exhaust fan still reports a value.
                Product selector = Data.InletFanRegulator;
                if (selector == null)
                    selector = Data.ExhaustFanRegulator;

                if (selector == null)
                    throw new InvalidOperationException();

                // The chosen regulator's specification must be a FanRegulator.Specification; if it
                // is not, the as-cast yields null and this access throws.
                return (selector.Specification as FanRegulator.Specification).RevolutionControlType;
            }
            set
            {
                // The old value is read before anything is written so the change event can carry
                // both values. Because this runs the getter, a setter call with no fan regulators
                // throws before any write happens.
                var oldValue = RevolutionControlType;
                if (value == oldValue)
                    return;
                Product selector = Data.InletFanRegulator;
                if (selector != null)
                {
                    (selector.Specification as FanRegulator.Specification).RevolutionControlType = value;
                }
                // Both regulators are written, not just the one the getter reads, so inlet and
                // exhaust fans stay on the same control type.
                selector = Data.ExhaustFanRegulator;
                if (selector != null)
                {
                    (selector.Specification as FanRegulator.Specification).RevolutionControlType = value;
                }

                OnPropertyChanged(nameof(RevolutionControlType), value, oldValue);
            }
        }

        /// <summary>
        /// Lazy iterator: sensor values and the regulated product are read each time it is
        /// enumerated. Fixed entries come first, then conditional ones. For example, with an Analog
        /// humidity sensor and a Digital quality sensor, the list ends with desired relative
        /// humidity, quality sensor power and minimal power in auto mode, then the controller count
        /// and the main system.
        /// </summary>
        public override IEnumerable<IProperty> SettingsProperties
        {
            get
            {
                foreach (var p in base.SettingsProperties)
                    yield return SubProperty(LorsaRa.Products.Product.SpecificationProperty, p);
                yield return SubProperty(LorsaRa.Products.Product.SpecificationProperty, Helper.RegulatorPlacementProperty.Property);
                yield return RevolutionControlTypeProperty;
                yield return SubProperty(LorsaRa.Products.Product.SpecificationProperty, Helper.AirQualitySensorProperty.Property);
                yield return SubProperty(LorsaRa.Products.Product.SpecificationProperty, Helper.AirHumiditySensorProperty.Property);
                var airHumiditySensor = Value(this, Helper.AirHumiditySensorProperty);
                if (airHumiditySensor == AirHumiditySensor.Analog)
                {
                    yield return SubProperty(LorsaRa.Products.Product.SpecificationProperty, Helper.DesiredRelativeHumidityProperty.Property);
                }
                else if (airHumiditySensor == AirHumiditySensor.Digital)
                {
                    yield return SubProperty(LorsaRa.Products.Product.SpecificationProperty, Helper.AirHumiditySensorPowerProperty.Property);
                }

                var airQualitySensor = Value(this, Helper.AirQualitySensorProperty);
                if (airQualitySensor == AirQualitySensor.Analog)
                {
                    yield return SubProperty(LorsaRa.Products.Product.SpecificationProperty, Helper.DesiredCO2ConcentrationProperty.Property);
                }
                else if (airQualitySensor == AirQualitySensor.Digital)
                {
                    yield return SubProperty(LorsaRa.Products.Product.SpecificationProperty, Helper.AirQualitySensorPowerProperty.Property);
                }

                // Minimal power in auto mode appears once when either sensor is Analog, not once
                // per sensor.
                if (airHumiditySensor == AirHumiditySensor.Analog || airQualitySensor == AirQualitySensor.Analog)
                {
                    yield return SubProperty(LorsaRa.Products.Product.SpecificationProperty, Helper.MinimalPowerInAutoModeProperty.Property);
                }

                // Hygiene minimum is offered only when a regulated product exists and its
                // specification has air mixing or circulation.
                var regulatedProduct = this.RegulatedProduct?.Specification;
                if (regulatedProduct is not null && (Helper.HasAirMixing(regulatedProduct) || Helper.HasCirculation(regulatedProduct)))
                {
                    yield return SubProperty(LorsaRa.Products.Product.SpecificationProperty, Helper.HygieneMinimumProperty.Property);
                }
                yield return SubProperty(LorsaRa.Products.Product.SpecificationProperty, Helper.NumberOfControlersProperty.Property);
                yield return SubProperty(LorsaRa.Products.Product.SpecificationProperty, Helper.RegulationMainSystemProperty.Property);
            }
        }

        /// <summary>
        /// Filled by the Activator, which falls back to every RegulatorPlacement value when the
        /// serialized data has none.
        /// </summary>
        public RegulatorPlacement[] AllowedRegulatorPlacements
        {
            get;
            set;
        }

        public string UnitSpecificationType
        {
            get;
            set;
        }

        public class Activator : LorsaRa.Products.Regulators.SpecificationBase.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);
                var specification = item as Specification;

                // A missing entry yields null, and that becomes the full enum list, so older data
                // allows all placements.
                var types = data.GetPropertyValue<RegulatorPlacement[]>(nameof(AllowedRegulatorPlacements), null);
                if (types == null)
                    types = Enum.GetValues(typeof(RegulatorPlacement)).OfType<RegulatorPlacement>().ToArray();
                specification.AllowedRegulatorPlacements = types;
                specification.UnitSpecificationType = data.GetPropertyValue<string>(nameof(UnitSpecificationType), null);
            }
        }

        /// <summary>
        /// Text counterpart of DigiregSize, with the same branches in the same order. A change to
        /// one needs the same change in the other.
        /// </summary>
        public string ReportDigiregSize
        {
            get
            {
                // As for the size below, a missing container skips the design check.
                var ownerSpecification = Owner.Container?.Specification;
                // Exterior or pool design of the container wins over the type checks. For example,
                // an "M3-E72" owner inside a pool-design container reports "640x600x210 mm".
                if (ownerSpecification != null && (Value<bool>(ownerSpecification, Helper.ExteriorDesignProperty) || Value<UnitDesign>(ownerSpecification, Helper.UnitDesignProperty) == UnitDesign.PoolDesign))
                    return "640x600x210 mm";

                // The type checks are used only when the design check did not match, and an owner
                // without a type falls through to the default size.
                if (Owner.Type?.Current == "M1-Vx" || Owner.Type?.Current == "M3-Vx")
                    return "640x280x120 mm";

                if (Owner.Type?.Current == "M3-E72")
                    return "740x400x170 mm";


                return "660x280x120 mm";
            }
        }

        /// <summary>
        /// The same dimensions as ReportDigiregSize, given in metres. For example, 0.740 × 0.400 ×
        /// 0.170 matches "740x400x170 mm".
        /// </summary>
        public Size3 DigiregSize
        {
            get
            {
                var ownerSpecification = Owner.Container?.Specification;
                if (ownerSpecification != null && (Value<bool>(ownerSpecification, Helper.ExteriorDesignProperty) || Value<UnitDesign>(ownerSpecification, Helper.UnitDesignProperty) == UnitDesign.PoolDesign))
                    return new Size3(0.640, 0.600, 0.210);

                if (Owner.Type?.Current == "M1-Vx" || Owner.Type?.Current == "M3-Vx")
                    return new Size3(0.640, 0.280, 0.120);

                if (Owner.Type?.Current == "M3-E72")
                    return new Size3(0.740, 0.400, 0.170);

                return new Size3(0.660, 0.280, 0.120);
            }
        }

        /// <summary>
        /// Uses the same design test as the size properties, so the chosen name agrees with the
        /// size being reported.
        /// </summary>
        public string SizePropertyName
        {
            get
            {
                var ownerSpecification = Owner.Container?.Specification;
                if (ownerSpecification != null && (Value<bool>(ownerSpecification, Helper.ExteriorDesignProperty) || Value<UnitDesign>(ownerSpecification, Helper.UnitDesignProperty) == UnitDesign.PoolDesign))
                    return "ReportDigiregSizeExterior";
                return nameof(ReportDigiregSize);
            }
        }

        /// <summary>
        /// The owner's type is replaced only when the control unit has a non-empty current or
        /// default type. The price-list key is always recomputed, even when Data or the control
        /// unit is missing.
        /// </summary>
        public void UpdateTypeAndPriceListKey()
        {
            if (Data != null && Data.ControlUnit != null)
            {
                var controlUnitPriceListKey = Data.ControlUnit.Type.CurrentOrDefault();
                if (!string.IsNullOrEmpty(controlUnitPriceListKey))
                    Owner.Type = Invariant(controlUnitPriceListKey);
            }
            // Runs after the type update so the key is derived from the newest type.
            Helper.SetPriceListKeyFromType(this);
        }

        /// <summary>
        /// Both extra values are written after the base data under their property names, which are
        /// the names the Activator reads them back by.
        /// </summary>
        public override void Serialize(LorsaRa.Common.XML.ISerializationData data)
        {
            base.Serialize(data);
            data.AddArray(AllowedRegulatorPlacements, nameof(AllowedRegulatorPlacements), serializationType: LorsaRa.Common.XML.SerializationType.Invariant);
            data.Add(UnitSpecificationType, nameof(UnitSpecificationType), serializationType: LorsaRa.Common.XML.SerializationType.Invariant);
        }

        /// <summary>
        /// Listed changes always need a set. The last entry matches the dotted path of the Data
        /// flag that DoOnPropertyChanged changes, and any other name is passed on to the base.
        /// </summary>
        protected override bool IsSetRequired(EventArgs args, string propertyName)
        {
            var result = false;
            if (
                propertyName == nameof(RevolutionControlType) ||
                propertyName == nameof(RegulationMainSystem) ||
                propertyName == nameof(AirHumiditySensor) ||
                propertyName == nameof(AirQualitySensor) ||
                propertyName == nameof(RegulatorPlacement) ||
                propertyName == $"{nameof(Data)}.{nameof(Data.ExternalInletOutputThermalSensorDisabled)}")
                result = true;
            return result || base.IsSetRequired(args, propertyName);
        }

        /// <summary>
        /// With no Data there are no sub-regulators to wire, so only the base handling runs.
        /// </summary>
        protected override void OnRegulatedProductChanged(LorsaRa.Products.Product newValue, LorsaRa.Products.Product oldValue)
        {
            base.OnRegulatedProductChanged(newValue, oldValue);
            if (Data == null)
                return;
            // The old unit's links are removed before the new ones are made, so no sub-regulator
            // stays linked to both units.
            if (oldValue != null)
            {
                UnsetRegulatedProduct(Data.InletFanRegulator);
                UnsetRegulatedProduct(Data.ExhaustFanRegulator);
                UnsetRegulatedProduct(Data.ElectricHeaterRegulator);
                UnsetWaterMixingValve(Data.WaterHeaterRegulator);
                UnsetWaterMixingValve(Data.WaterCoolerRegulator);
                UnsetRegulatedProduct(Data.DirectEvaporatorRegulator);
                UnsetActuatorFromDamper(Data.InletActuator);
                UnsetActuatorFromDamper(Data.ExhaustActuator);
            }
            if (newValue != null)
            {
                var specification = newValue.Specification;
                // A unit with heater has a single fan, so only the inlet fan regulator is used
                // here. Its heater is matched by type in SetHeaterRegulator.
                if (specification is LorsaRa.Products.HVAC.Units.UnitWithHeater.Specification)
                {
                    var unitSpecification = specification as LorsaRa.Products.HVAC.Units.UnitWithHeater.Specification;
                    SetFanRegulator(unitSpecification.Data.Fan, Data.InletFanRegulator);
                        
                    SetHeaterRegulator(newValue, unitSpecification.Data.Heater, Data.ElectricHeaterRegulator, Data.WaterHeaterRegulator, Data.DirectEvaporatorRegulator, Data.WaterCoolerRegulator);
                }
                else if (specification is LorsaRa.Products.HVAC.Units.Recuperator.Specification)
                {
                    var unitSpecification = specification as LorsaRa.Products.HVAC.Units.Recuperator.Specification;

                    if (unitSpecification.Data != null)
                    {
                        // Only the first fan found in the inlet input components and then the
                        // output components gets the inlet regulator; break stops the search
                        // there.
                        foreach (var product in unitSpecification.Data.AirInletInputComponents.Concat(unitSpecification.Data.AirInletOutputComponents))
                        {
                            if (product.Specification is LorsaRa.Products.HVAC.Components.Fan.Specification)
                            {
                                SetFanRegulator(product, Data.InletFanRegulator);
                                break;
                            }
                        }

                        foreach (var product in unitSpecification.Data.AirExhaustInputComponents.Concat(unitSpecification.Data.AirExhaustOutputComponents))
                        {
                            if (product.Specification is LorsaRa.Products.HVAC.Components.Fan.Specification)
                            {
                                SetFanRegulator(product, Data.ExhaustFanRegulator);
                                break;
                            }
                        }

                        // Every inlet component is passed on, and SetHeaterRegulator returns false
                        // for any that is not a heater, cooler or evaporator. A unit with several
                        // heating or cooling components can therefore have each one linked.
                        foreach (var product in unitSpecification.Data.AirInletInputComponents.Concat(unitSpecification.Data.AirInletOutputComponents))
                        {
                            SetHeaterRegulator(newValue, product, Data.ElectricHeaterRegulator, Data.WaterHeaterRegulator, Data.DirectEvaporatorRegulator, Data.WaterCoolerRegulator);
                        }

                        // Only the first damper is given an actuator: for the inlet it is searched
                        // among the input components, for the exhaust among AirExhaustComponents.
                        Product damper = unitSpecification.Data.AirInletInputComponents.FirstOrDefault(p => p.Specification is LorsaRa.Products.HVAC.Components.Damper.Specification);
                        if (damper != null)
                            (damper.Specification as LorsaRa.Products.HVAC.Components.Damper.Specification).Actuator = Data.InletActuator;
                        damper = unitSpecification.Data.AirExhaustComponents.FirstOrDefault(p => p.Specification is LorsaRa.Products.HVAC.Components.Damper.Specification);
                        if (damper != null)
                            (damper.Specification as LorsaRa.Products.HVAC.Components.Damper.Specification).Actuator = Data.ExhaustActuator;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false, changing nothing, when the product is null or is not a fan; otherwise it
        /// assigns the regulator, which may itself be null.
        /// </summary>
        internal static bool SetFanRegulator(Product fan, Product regulator)
        {
            if (fan == null)
                return false;

            var fanSpecification = fan.Specification as LorsaRa.Products.HVAC.Components.Fan.Specification;
            if (fanSpecification == null)
                return false;

            fanSpecification.Regulator = regulator;
            return true;
        }

        /// <summary>
        /// Tests the component type in a fixed order (electric heater, water heater, water cooler,
        /// direct evaporator) and assigns only the matching regulator. Water heaters and coolers
        /// also need a UniversalCompoundSpecification somewhere up the container chain from the
        /// unit, but they return true even when none is found and nothing was assigned.
        /// </summary>
        internal static bool SetHeaterRegulator(Product unit, Product heater, Product electricHeaterRegulator, Product waterHeaterRegulator, Product directEvaporatorRegulator, Product waterCoolerRegulator)
        {
            if (heater == null)
                return false;

            var heaterSpecification = heater.Specification as LorsaRa.Products.HVAC.Components.Heater.Electric.Specification;
            if (heaterSpecification != null)
            {
                heaterSpecification.Regulator = electricHeaterRegulator;
                return true;
            }

            var heaterSpecificationWater = heater.Specification as LorsaRa.Products.HVAC.Components.Heater.Water.Specification;
            if (heaterSpecificationWater != null)
            {
                // Walks up the containers until it finds a UniversalCompoundSpecification. The
                // unit must not be null on entry, because the loop condition reads its
                // Specification before any check.
                while (!(unit.Specification is UniversalCompoundSpecification))
                {
                    unit = unit.Container;
                    if (unit == null)
                        break;
                }
                if (unit != null && unit.Specification is UniversalCompoundSpecification)
                {
                    heaterSpecificationWater.Regulator = waterHeaterRegulator;
                }
                return true;
            }

            var heaterSpecificationCooler = heater.Specification as LorsaRa.Products.HVAC.Components.Cooler.Water.Specification;
            if (heaterSpecificationCooler != null)
            {
                while (!(unit.Specification is UniversalCompoundSpecification))
                {
                    unit = unit.Container;
                    if (unit == null)
                        break;
                }
                if (unit != null && unit.Specification is UniversalCompoundSpecification)
                {
                    heaterSpecificationCooler.Regulator = waterCoolerRegulator;
                }
                return true;
            }

            var heaterSpecificationDirect = heater.Specification as LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification;
            if (heaterSpecificationDirect != null)
            {
                heaterSpecificationDirect.Regulator = directEvaporatorRegulator;
                return true;
            }
            return false;
        }

        /// <summary>
        /// After the base has applied the specification to its owner, the owner's type and
        /// price-list key are refreshed; the base result is returned unchanged.
        /// </summary>
        protected override bool SetToOwner(bool updateAppearances)
        {
            var res = base.SetToOwner(updateAppearances);
            UpdateTypeAndPriceListKey();
            return res;
        }

        /// <summary>
        /// Only the main regulation system is handled here; every other change goes to the base
        /// alone.
        /// </summary>
        protected override void DoOnPropertyChanged(DynamicProperty property, object newValue, object oldValue)
        {
            base.DoOnPropertyChanged(property, newValue, oldValue);
            if (property == RegulationMainSystemProperty)
            {
                var regulationMainSystem = Value(this, Helper.RegulationMainSystemProperty);
                // ModbusRTU and ModbusTCP both limit the choice to one controller and select it;
                // other systems leave the current list and count as they are.
                if (regulationMainSystem == RegulationMainSystem.ModbusRTU)
                {
                    SetValue(Helper.AvailableControlersProperty, new[] { NumberOfControlers.One });
                    SetValue(Helper.NumberOfControlersProperty, NumberOfControlers.One);
                }
                else if (regulationMainSystem == RegulationMainSystem.ModbusTCP)
                {
                    SetValue(Helper.AvailableControlersProperty, new[] { NumberOfControlers.One });
                    SetValue(Helper.NumberOfControlersProperty, NumberOfControlers.One);
                }
                // The external inlet output thermal sensor is disabled only for ModbusRTU;
                // switching to ModbusTCP, for example, sets the flag back to false.
                if (Data != null)
                    Data.ExternalInletOutputThermalSensorDisabled = Value(this, Helper.RegulationMainSystemProperty) == RegulationMainSystem.ModbusRTU;
            }
        }
    }
}
