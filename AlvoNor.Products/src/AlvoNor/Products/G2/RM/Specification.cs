/*
 * Describes an inlet unit with a heater and provides everything needed to configure it:
 * property-grid settings, selection conditions for heater, filter and regulator products, type and
 * price-list key building, weight, persistence and product generators. UnitSize is computed from
 * the flow interval in Data.Input.ValidFlow, and the heater conditions, filter condition, type
 * key, orientation setting and weight all read it. When component connections change, the type and
 * price-list key are rebuilt. SetToOwner sets the weight before the base runs. A DIGIREG regulator
 * is accepted only after the unit type exists, because IsValidRegulator compares against
 * Owner.Type.Current. One static DIGIREG generator holding all sizes is shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.Containments;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Math;
using LorsaRa.Physics;
using LorsaRa.Products;
using LorsaRa.Products.Conditions;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.HVAC.Units;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using AlvoNor.Service.Common;
using PropertyHelper = LorsaRa.Common.PropertyDefinitions.Helper;
using ProductHelper = LorsaRa.Products.Helper;
using FlowHelper = LorsaRa.Physics.Flows.Helper;
using FlowIntervalHelper = LorsaRa.Physics.Flows.Intervals.Helper;
using FilterSpecification = AlvoNor.Products.G2.RM.Filter.Specification;
using WaterHeaterSpecification = AlvoNor.Products.G2.RM.Heater.Water.Specification;
using UnitWithHeater = LorsaRa.Products.HVAC.Units.UnitWithHeater;

namespace AlvoNor.Products.G2.RM
{
    /// <summary>
    /// Adds the RM settings, the heater, filter and regulator rules, and type-key building on top
    /// of the unit-with-heater base. It also acts as a source of variant generators and product
    /// generators through the two interfaces.
    /// </summary>
    public class Specification : UnitWithHeater.Specification, ISpecification, IVariantGeneratorSource, IProductGeneratorSource
    {
        /// <summary>
        /// The heater and filter properties are clones of the UnitWithHeater data properties,
        /// nested under Specification.Data, so their metadata can be set here without affecting the
        /// shared definitions.
        /// </summary>
        public static readonly IProperty HeaterProperty =
            PropertyHelper.SubProperty(
                Product.SpecificationProperty,
                PropertyHelper.SubProperty(
                    LorsaRa.Products.Specifications.Specification.DataProperty,
                    PropertyHelper.CloneWithForcedMetadata(UnitWithHeater.Data.HeaterProperty)
                )
            );

        /// <summary>
        /// Has the same nesting as HeaterProperty, so the path starts at a Product and leads
        /// through its Specification and Data to the cloned filter property. The clone lets the
        /// static constructor make this filter's value read-only without changing the shared filter
        /// property.
        /// </summary>
        public static readonly IProperty FilterProperty =
            PropertyHelper.SubProperty(
                Product.SpecificationProperty,
                PropertyHelper.SubProperty(
                    LorsaRa.Products.Specifications.Specification.DataProperty,
                    PropertyHelper.CloneWithForcedMetadata(UnitWithHeater.Data.FilterProperty)
                )
            );

        /// <summary>
        /// The inner property is tied to this class's ManipulationSpacePosition member by nameof.
        /// Nesting it under Product.SpecificationProperty lets a Product resolve it through its
        /// Specification.
        /// </summary>
        public static readonly IProperty ManipulationSpacePositionProperty =
            PropertyHelper.SubProperty(
                Product.SpecificationProperty,
                PropertyHelper.PropertyOf<Specification>(
                    nameof(ManipulationSpacePosition),
                    true,
                    false,
                    new ResourceValue<string>("ManipulationSpacePosition")
                )
            );

        /// <summary>
        /// Built the same way as ManipulationSpacePositionProperty. It is offered among the
        /// settings only when UnitSize is 2400 or more.
        /// </summary>
        public static readonly IProperty OrientationProperty =
            PropertyHelper.SubProperty(
                Product.SpecificationProperty,
                PropertyHelper.PropertyOf<Specification>(
                    nameof(Orientation),
                    true,
                    false,
                    new ResourceValue<string>("Orientation")
                )
            );

        /// <summary>
        /// Backing field, written only through the property setter or directly by
        /// Activator.FillProperties. Serialize stores it under the property name.
        /// </summary>
        private ManipulationSpacePositions _manipulationSpacePosition;
        /// <summary>
        /// Backing field for Orientation. Its value affects the type key only from size 2400
        /// upward. When loading, Activator falls back to Left.
        /// </summary>
        private Orientation _orientation;
        /// <summary>
        /// Static, so all instances share it. CreateGenerators creates it on the first call and
        /// fills it with the DIGIREG data for all nine sizes.
        /// </summary>
        private static G9.DIGIREG.Generator _digiregGenerator;

        /// <summary>
        /// Places all four properties in the Settings group. The filter value is shown as read-only
        /// while the property itself and its value access stay writable.
        /// </summary>
        static Specification()
        {
            LorsaRa.Common.Metadata.Group[HeaterProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            LorsaRa.Common.Metadata.Name[HeaterProperty.Metadata] = Properties.Resources.Heater;

            LorsaRa.Common.Metadata.Group[FilterProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            LorsaRa.Common.Metadata.Name[FilterProperty.Metadata] = Properties.Resources.Filter;
            LorsaRa.Common.Metadata.IsReadOnlyValueAccess[FilterProperty.Metadata] = false;
            LorsaRa.Common.Metadata.IsReadOnlyValue[FilterProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[FilterProperty.Metadata] = false;

            LorsaRa.Common.Metadata.Group[ManipulationSpacePositionProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;

            LorsaRa.Common.Metadata.Group[OrientationProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
        }

        /// <summary>
        /// Narrows base.Data with an as cast, so base data of any other type reads as null here.
        /// The setter passes the value straight to the base.
        /// </summary>
        public Data Data
        {
            get => base.Data as Data;
            set => base.Data = value;
        }

        /// <summary>
        /// The display name comes from the resource string and is the same for every size.
        /// </summary>
        public override string Name => Properties.Resources.RM_SpecificationName;

        /// <summary>
        /// An iterator, so UnitSize and Regulator are read when a caller enumerates the result, not
        /// when the property is read. Items come in this order: heater, filter, inherited settings,
        /// service-side position, orientation if offered, then regulator settings.
        /// </summary>
        public override IEnumerable<IProperty> SettingsProperties
        {
            get
            {
                yield return HeaterProperty;
                yield return FilterProperty;

                foreach (var p in base.SettingsProperties)
                    yield return p;

                yield return ManipulationSpacePositionProperty;
                // The orientation setting is only exposed for sizes that put an L/P suffix into
                // the type.
                if (UnitSize >= 2400)
                    yield return OrientationProperty;

                // Regulator settings are re-exposed as sub-properties of RegulatorProperty, so
                // they appear among this unit's settings while still being stored on the
                // regulator.
                var regulatorSpec = Regulator?.Specification;
                if (regulatorSpec != null)
                {
                    // Read once and reused as the parent for every regulator setting yielded in
                    // the loop below.
                    var regulatorProperty = RegulatorProperty;
                    foreach (var p in regulatorSpec.SettingsProperties)
                        yield return PropertyHelper.SubProperty(regulatorProperty, p);
                }
            }
        }

        /// <summary>
        /// Each read builds a new group. Its two children read UnitSize and Data when they are
        /// built or evaluated, so the result follows the current size instead of a cached one.
        /// </summary>
        public ICondition<Product> HeaterCondition
        {
            get
            {
                // The group is created with And and then switched to Or, so a product passes if it
                // meets either the electric or the water heater condition.
                var condition = new ConditionGroup<Product>(LogicalMultaryOperators.And) { Operation = LogicalMultaryOperators.Or };
                condition.Children.Add(ElectricHeaterCondition);
                condition.Children.Add(WaterHeaterCondition);

                return condition;
            }
        }

        public ICondition<Product> ElectricHeaterCondition
        {
            get
            {
                // Requires an electric heater specification whose input power is one of the powers
                // listed for the current size. For a size missing from the switch the list stays
                // empty, so no heater can satisfy the condition.
                var condition = new ConditionGroup<Product>(LogicalMultaryOperators.And) { Operation = LogicalMultaryOperators.And };
                // For example, UnitSize 800 leaves powers as {5400}, so only an electric heater
                // whose input power is 5400 passes the second child below.
                var powers = new List<double>();
                switch(UnitSize)
                {
                    case 250:
                        powers.Add(2000);
                        break;
                    case 500:
                        powers.Add(3000);
                        break;
                    case 800:
                        powers.Add(5400);
                        break;
                    // Sizes 900 and 1200 share 10800, and 3000 and 4000 share 30000, so those
                    // pairs accept the same heaters.
                    case 900:
                        powers.Add(10800);
                        break;
                    case 1200:
                        powers.Add(10800);
                        break;
                    case 2400:
                        powers.Add(22500);
                        break;
                    case 3000:
                        powers.Add(30000);
                        break;
                    case 4000:
                        powers.Add(30000);
                        break;
                    case 6000:
                        powers.Add(45000);
                        break;
                }

                // The And group needs both children to hold. The first limits candidates to the
                // electric heater specification type. The second checks the candidate's input
                // power against the powers list through a containment test.
                condition.Children.Add(new ProductSpecificationCondition(typeof(Heater.Electric.Specification)));
                condition.Children.Add(new PropertyCondition<double>(
                    ProductHelper.InputPowerProperty.Property,
                    Data.Heater,
                    Owner,
                    new ContainmentCondition<double>(new EnumerableContainment<double>(powers))));

                return condition;
            }
        }

        public ICondition<Product> WaterHeaterCondition
        {
            get
            {
                // The delegate captures this, so UnitSize is read each time a candidate is tested,
                // not when the condition is created.
                return new PredicateCondition<Product>(delegate(Product p)
                {
                    // A water heater matches when its unit type starts with the decimal text of
                    // UnitSize, e.g. "500" matches a "500..." heater type. This is a prefix test,
                    // so a "2400" unit would also match a "24000..." type.
                    if (!(p.Specification is WaterHeaterSpecification))
                        return false;

                    // A candidate whose unit type is null or empty fails here, before the prefix
                    // test.
                    var unitType = Helper.UnitType(p);
                    if (string.IsNullOrEmpty(unitType))
                        return false;

                    var unitSize = UnitSize.ToString();
                    if (!unitType.StartsWith(unitSize))
                        return false;

                    return true;
                });
            }
        }

        /// <summary>
        /// Like the heater conditions, a new group is built on every read.
        /// </summary>
        public ICondition<Product> InletFilterCondition
        {
            get
            {
                var condition = new ConditionGroup<Product>(LogicalMultaryOperators.And);
                // Owner.Type.Current is read when the condition is built, so Owner and its Type
                // must already exist. UpdateTypeAndPriceListKey sets that type.
                condition.Children.Add(new ComponentUnitTypeCondition(typeof(FilterSpecification), Owner.Type.Current));
                // From size 2400 upward the filter must also have the same service-side position
                // as the unit. The cast assumes the component unit type condition has already
                // limited candidates to FilterSpecification; the And group evaluates it as a
                // sibling.
                if(UnitSize >= 2400)
                    condition.Children.Add(new PredicateCondition<Product>((p) => (p.Specification as FilterSpecification).ManipulationSpacePosition == ManipulationSpacePosition));

                return condition;
            }
        }

        /// <summary>
        /// The setter goes through SetValue with the property name. IsSetRequired lists that name,
        /// so a change re-applies the specification.
        /// </summary>
        public Orientation Orientation
        {
            get => _orientation;
            set => SetValue(nameof(Orientation), value, ref _orientation);
        }

        /// <summary>
        /// Written through SetValue like Orientation. It appears in the type key after a space, and
        /// from size 2400 it must match the filter's position.
        /// </summary>
        public ManipulationSpacePositions ManipulationSpacePosition
        {
            get => _manipulationSpacePosition;
            set => SetValue(nameof(ManipulationSpacePosition), value, ref _manipulationSpacePosition);
        }

        /// <summary>
        /// Convert.ToInt32 on a double rounds to the nearest integer with ties to even, and throws
        /// OverflowException outside the int range. The interval must be non-null, which CanSet
        /// checks before the specification is set. For example, an upper bound of 0.0694 per second
        /// gives 249.84, which becomes 250.
        /// </summary>
        public int UnitSize
        {
            // UnitSize is the valid volume-flow upper bound converted from per second to per hour
            // and rounded, e.g. 0.6666 * 3600 = 2399.76, which becomes 2400. Every size switch in
            // this class keys on the result, so it must land exactly on 250, 500, 800, 900, 1200,
            // 2400, 3000, 4000 or 6000.
            get => Convert.ToInt32(FlowIntervalHelper.Interval<double>(Data.Input.ValidFlow, FlowHelper.VolumeFlowProperty).ToValue * 3600);
        }

        /// <summary>
        /// A Universal regulator is always valid. A DIGIREG regulator passes only the checks below.
        /// Every other regulator specification is rejected.
        /// </summary>
        public override bool IsValidRegulator(ISpecificationBase specification)
        {
            if (specification is G9.Universal.Specification)
                return true;

            if (specification is G9.DIGIREG.Specification)
            {
                var product = Owner;
                // Without an owner there is no type to compare against, so a DIGIREG regulator is
                // allowed here and the check is deferred.
                if (product == null)
                    return true;

                // With an owner but no type yet, a DIGIREG regulator is rejected.
                if (product.Type == null)
                    return false;

                // The unit type is read from the regulator's own owner product, not from this
                // unit. The regulator side decides the prefix that this unit's type must start
                // with.
                var digiregUnitType = AlvoNor.Products.Helper.DigiregUnitType(specification.Owner);
                if (string.IsNullOrEmpty(digiregUnitType))
                    return false;

                // A DIGIREG regulator is accepted only when this unit's current type starts with
                // the regulator's unit type, so it must be checked against a type already built by
                // UpdateTypeAndPriceListKey.
                return product.Type.Current.StartsWith(digiregUnitType);
            }

            return false;
        }

        /// <summary>
        /// Without an Owner or Data this does nothing and leaves the existing type and key in
        /// place. It runs after every component-connection update.
        /// </summary>
        public void UpdateTypeAndPriceListKey()
        {
            var product = Owner;
            var data = Data;
            if (product == null || data == null)
                return;

            // The same string becomes both the product type and the price-list key, so any change
            // to CreateTypeOrPriceListKey changes both at once.
            string typeOrPriceListKey = CreateTypeOrPriceListKey();
            // The product type gets the result of Invariant() on the string, while the price-list
            // key below is given the string as built.
            product.Type = typeOrPriceListKey.Invariant();
            Helper.SetPriceListKey(product, typeOrPriceListKey);
        }

        /// <summary>
        /// Each call creates a new variant generator. It is bound to the current Owner as the
        /// Original product and to the given data source.
        /// </summary>
        public IVariantGenerator CreateGenerator(IDataSource dataSource)
        {
            return new Specification.Generator(Owner, dataSource);
        }

        #region Implementation of IProductGeneratorSource

        void IProductGeneratorSource.CreateGenerators(IDataSource dataSource, List<IProductGenerator> generators)
        {
            // The DIGIREG generator is static and built only on the first call, so every later
            // call reuses the data source passed that first time.
            if(_digiregGenerator == null)
            {
                _digiregGenerator = new G9.DIGIREG.Generator(dataSource);

                // Each Create method is an iterator. Its CreateData calls run when its sequence is
                // enumerated, not at this Add. Every sequence yields two entries, an RME and an
                // RMW, giving eighteen entries across the nine sizes.
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData250());
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData500());
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData800());
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData900());
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData1200());
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData2400());
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData3000());
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData4000());
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData6000());
            }

            // The shared generator instance is added on every call, so the same object can end up
            // in several generator lists.
            generators.Add(_digiregGenerator);
        }

        /// <summary>
        /// The 250 pair. Across all nine sizes the entries share the template name, sensors,
        /// actuators, VAV revolution control and water dew-point magnet. An RME entry always has
        /// the charge magnet and no T2Wl sensor or voltage divider. An RMW entry always uses panel
        /// M1-Vx with the T2Wl sensor and a voltage divider.
        /// </summary>
        private static IEnumerable<G9.DIGIREG.Generator.Data> CreateDigiregGeneratorData250()
        {
            // The name joins the electric prefix with the same size text that GetSizeText(250)
            // returns.
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                name: "RME 250/200",
                cntrlPanelTgCU: "M1-E2",
                cntrlPanelTemplateName: "REE6+",
                controlPanelLcd: null,
                magnetChrgDt: "DTS PSA 100/1500",
                magnetWaterPhBatt: null,
                magnetWaterPhDt: "DTS PSA 30/300",
                magnetWaterCooling: null,
                sensorExT: "TGCU 3",
                sensorLCD: "LCD Panel",
                sensorRoom: "TGCU M3",
                sensorExCondition: null,
                sensorNightUse: null,
                sensorT2: "TGCU M3",
                sensorT2Wl: null,
                actuatorFM: "LF24",
                actuatorDM: "LM24A",
                voltageDivider: null,
                revolutionControl: Helper.RevolutionControl.VAV,
                clapetActuator: null);

            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                name: "RMW 250/200",
                cntrlPanelTgCU: "M1-Vx",
                cntrlPanelTemplateName: "REE6+",
                controlPanelLcd: null,
                magnetChrgDt: null,
                magnetWaterPhBatt: null,
                magnetWaterPhDt: "DTS PSA 30/300",
                magnetWaterCooling: null,
                sensorExT: "TGCU 3",
                sensorLCD: "LCD Panel",
                sensorRoom: "TGCU M3",
                sensorExCondition: null,
                sensorNightUse: null,
                sensorT2: "TGCU M3",
                sensorT2Wl: "TGCU MP3",
                actuatorFM: "LF24",
                actuatorDM: "LM24A",
                voltageDivider: "ESU C40-V0.6 B",
                revolutionControl: Helper.RevolutionControl.VAV,
                clapetActuator: null);
        }

        /// <summary>
        /// Same as the 250 pair except for the name and the electric panel, which is M1-E8-2. The
        /// water voltage divider stays at V0.6.
        /// </summary>
        private static IEnumerable<G9.DIGIREG.Generator.Data> CreateDigiregGeneratorData500()
        {
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                name: "RME 500/250",
                cntrlPanelTgCU: "M1-E8-2",
                cntrlPanelTemplateName: "REE6+",
                controlPanelLcd: null,
                magnetChrgDt: "DTS PSA 100/1500",
                magnetWaterPhBatt: null,
                magnetWaterPhDt: "DTS PSA 30/300",
                magnetWaterCooling: null,
                sensorExT: "TGCU 3",
                sensorLCD: "LCD Panel",
                sensorRoom: "TGCU M3",
                sensorExCondition: null,
                sensorNightUse: null,
                sensorT2: "TGCU M3",
                sensorT2Wl: null,
                actuatorFM: "LF24",
                actuatorDM: "LM24A",
                voltageDivider: null,
                revolutionControl: Helper.RevolutionControl.VAV,
                clapetActuator: null);

            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                name: "RMW 500/250",
                cntrlPanelTgCU: "M1-Vx",
                cntrlPanelTemplateName: "REE6+",
                controlPanelLcd: null,
                magnetChrgDt: null,
                magnetWaterPhBatt: null,
                magnetWaterPhDt: "DTS PSA 30/300",
                magnetWaterCooling: null,
                sensorExT: "TGCU 3",
                sensorLCD: "LCD Panel",
                sensorRoom: "TGCU M3",
                sensorExCondition: null,
                sensorNightUse: null,
                sensorT2: "TGCU M3",
                sensorT2Wl: "TGCU MP3",
                actuatorFM: "LF24",
                actuatorDM: "LM24A",
                voltageDivider: "ESU C40-V0.6 B",
                revolutionControl: Helper.RevolutionControl.VAV,
                clapetActuator: null);
        }

        /// <summary>
        /// The electric panel stays M1-E8-2 as for size 500. The water entry moves to the V1.0
        /// voltage divider.
        /// </summary>
        private static IEnumerable<G9.DIGIREG.Generator.Data> CreateDigiregGeneratorData800()
        {
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                name: "RME 800/315",
                cntrlPanelTgCU: "M1-E8-2",
                cntrlPanelTemplateName: "REE6+",
                controlPanelLcd: null,
                magnetChrgDt: "DTS PSA 100/1500",
                magnetWaterPhBatt: null,
                magnetWaterPhDt: "DTS PSA 30/300",
                magnetWaterCooling: null,
                sensorExT: "TGCU 3",
                sensorLCD: "LCD Panel",
                sensorRoom: "TGCU M3",
                sensorExCondition: null,
                sensorNightUse: null,
                sensorT2: "TGCU M3",
                sensorT2Wl: null,
                actuatorFM: "LF24",
                actuatorDM: "LM24A",
                voltageDivider: null,
                revolutionControl: Helper.RevolutionControl.VAV,
                clapetActuator: null);

            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                name: "RMW 800/315",
                cntrlPanelTgCU: "M1-Vx",
                cntrlPanelTemplateName: "REE6+",
                controlPanelLcd: null,
                magnetChrgDt: null,
                magnetWaterPhBatt: null,
                magnetWaterPhDt: "DTS PSA 30/300",
                magnetWaterCooling: null,
                sensorExT: "TGCU 3",
                sensorLCD: "LCD Panel",
                sensorRoom: "TGCU M3",
                sensorExCondition: null,
                sensorNightUse: null,
                sensorT2: "TGCU M3",
                sensorT2Wl: "TGCU MP3",
                actuatorFM: "LF24",
                actuatorDM: "LM24A",
                voltageDivider: "ESU C40-V1.0 B",
                revolutionControl: Helper.RevolutionControl.VAV,
                clapetActuator: null);
        }

        /// <summary>
        /// The electric panel changes to M3-E15. The water voltage divider stays at V1.0 as for
        /// size 800.
        /// </summary>
        private static IEnumerable<G9.DIGIREG.Generator.Data> CreateDigiregGeneratorData900()
        {
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                name: "RME 900/355",
                cntrlPanelTgCU: "M3-E15",
                cntrlPanelTemplateName: "REE6+",
                controlPanelLcd: null,
                magnetChrgDt: "DTS PSA 100/1500",
                magnetWaterPhBatt: null,
                magnetWaterPhDt: "DTS PSA 30/300",
                magnetWaterCooling: null,
                sensorExT: "TGCU 3",
                sensorLCD: "LCD Panel",
                sensorRoom: "TGCU M3",
                sensorExCondition: null,
                sensorNightUse: null,
                sensorT2: "TGCU M3",
                sensorT2Wl: null,
                actuatorFM: "LF24",
                actuatorDM: "LM24A",
                voltageDivider: null,
                revolutionControl: Helper.RevolutionControl.VAV,
                clapetActuator: null);

            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                name: "RMW 900/355",
                cntrlPanelTgCU: "M1-Vx",
                cntrlPanelTemplateName: "REE6+",
                controlPanelLcd: null,
                magnetChrgDt: null,
                magnetWaterPhBatt: null,
                magnetWaterPhDt: "DTS PSA 30/300",
                magnetWaterCooling: null,
                sensorExT: "TGCU 3",
                sensorLCD: "LCD Panel",
                sensorRoom: "TGCU M3",
                sensorExCondition: null,
                sensorNightUse: null,
                sensorT2: "TGCU M3",
                sensorT2Wl: "TGCU MP3",
                actuatorFM: "LF24",
                actuatorDM: "LM24A",
                voltageDivider: "ESU C40-V1.0 B",
                revolutionControl: Helper.RevolutionControl.VAV,
                clapetActuator: null);
        }

        /// <summary>
        /// The electric panel stays M3-E15. The water entry moves to the V1.6 divider, and its name
        /// carries only "1200", while the electric name uses the full "1200/400" size text.
        /// </summary>
        private static IEnumerable<G9.DIGIREG.Generator.Data> CreateDigiregGeneratorData1200()
        {
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                name: "RME 1200/400",
                cntrlPanelTgCU: "M3-E15",
                cntrlPanelTemplateName: "REE6+",
                controlPanelLcd: null,
                magnetChrgDt: "DTS PSA 100/1500",
                magnetWaterPhBatt: null,
                magnetWaterPhDt: "DTS PSA 30/300",
                magnetWaterCooling: null,
                sensorExT: "TGCU 3",
                sensorLCD: "LCD Panel",
                sensorRoom: "TGCU M3",
                sensorExCondition: null,
                sensorNightUse: null,
                sensorT2: "TGCU M3",
                sensorT2Wl: null,
                actuatorFM: "LF24",
                actuatorDM: "LM24A",
                voltageDivider: null,
                revolutionControl: Helper.RevolutionControl.VAV,
                clapetActuator: null);

            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                name: "RMW 1200",
                cntrlPanelTgCU: "M1-Vx",
                cntrlPanelTemplateName: "REE6+",
                controlPanelLcd: null,
                magnetChrgDt: null,
                magnetWaterPhBatt: null,
                magnetWaterPhDt: "DTS PSA 30/300",
                magnetWaterCooling: null,
                sensorExT: "TGCU 3",
                sensorLCD: "LCD Panel",
                sensorRoom: "TGCU M3",
                sensorExCondition: null,
                sensorNightUse: null,
                sensorT2: "TGCU M3",
                sensorT2Wl: "TGCU MP3",
                actuatorFM: "LF24",
                actuatorDM: "LM24A",
                voltageDivider: "ESU C40-V1.6 B",
                revolutionControl: Helper.RevolutionControl.VAV,
                clapetActuator: null);
        }

        /// <summary>
        /// From this size on, the names carry a single number, matching GetSizeText. The electric
        /// panel is M3-E24 and the water divider is V2.5.
        /// </summary>
        private static IEnumerable<G9.DIGIREG.Generator.Data> CreateDigiregGeneratorData2400()
        {
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                name: "RME 2400",
                cntrlPanelTgCU: "M3-E24",
                cntrlPanelTemplateName: "REE6+",
                controlPanelLcd: null,
                magnetChrgDt: "DTS PSA 100/1500",
                magnetWaterPhBatt: null,
                magnetWaterPhDt: "DTS PSA 30/300",
                magnetWaterCooling: null,
                sensorExT: "TGCU 3",
                sensorLCD: "LCD Panel",
                sensorRoom: "TGCU M3",
                sensorExCondition: null,
                sensorNightUse: null,
                sensorT2: "TGCU M3",
                sensorT2Wl: null,
                actuatorFM: "LF24",
                actuatorDM: "LM24A",
                voltageDivider: null,
                revolutionControl: Helper.RevolutionControl.VAV,
                clapetActuator: null);

            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                name: "RMW 2400",
                cntrlPanelTgCU: "M1-Vx",
                cntrlPanelTemplateName: "REE6+",
                controlPanelLcd: null,
                magnetChrgDt: null,
                magnetWaterPhBatt: null,
                magnetWaterPhDt: "DTS PSA 30/300",
                magnetWaterCooling: null,
                sensorExT: "TGCU 3",
                sensorLCD: "LCD Panel",
                sensorRoom: "TGCU M3",
                sensorExCondition: null,
                sensorNightUse: null,
                sensorT2: "TGCU M3",
                sensorT2Wl: "TGCU MP3",
                actuatorFM: "LF24",
                actuatorDM: "LM24A",
                voltageDivider: "ESU C40-V2.5 B",
                revolutionControl: Helper.RevolutionControl.VAV,
                clapetActuator: null);
        }

        /// <summary>
        /// The electric panel changes to M3-E36. The water divider stays at V2.5 as for size 2400.
        /// </summary>
        private static IEnumerable<G9.DIGIREG.Generator.Data> CreateDigiregGeneratorData3000()
        {
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                name: "RME 3000",
                cntrlPanelTgCU: "M3-E36",
                cntrlPanelTemplateName: "REE6+",
                controlPanelLcd: null,
                magnetChrgDt: "DTS PSA 100/1500",
                magnetWaterPhBatt: null,
                magnetWaterPhDt: "DTS PSA 30/300",
                magnetWaterCooling: null,
                sensorExT: "TGCU 3",
                sensorLCD: "LCD Panel",
                sensorRoom: "TGCU M3",
                sensorExCondition: null,
                sensorNightUse: null,
                sensorT2: "TGCU M3",
                sensorT2Wl: null,
                actuatorFM: "LF24",
                actuatorDM: "LM24A",
                voltageDivider: null,
                revolutionControl: Helper.RevolutionControl.VAV,
                clapetActuator: null);

            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                name: "RMW 3000",
                cntrlPanelTgCU: "M1-Vx",
                cntrlPanelTemplateName: "REE6+",
                controlPanelLcd: null,
                magnetChrgDt: null,
                magnetWaterPhBatt: null,
                magnetWaterPhDt: "DTS PSA 30/300",
                magnetWaterCooling: null,
                sensorExT: "TGCU 3",
                sensorLCD: "LCD Panel",
                sensorRoom: "TGCU M3",
                sensorExCondition: null,
                sensorNightUse: null,
                sensorT2: "TGCU M3",
                sensorT2Wl: "TGCU MP3",
                actuatorFM: "LF24",
                actuatorDM: "LM24A",
                voltageDivider: "ESU C40-V2.5 B",
                revolutionControl: Helper.RevolutionControl.VAV,
                clapetActuator: null);
        }

        /// <summary>
        /// The electric entry matches the 3000 one apart from its name. The water divider moves up
        /// to V6.3.
        /// </summary>
        private static IEnumerable<G9.DIGIREG.Generator.Data> CreateDigiregGeneratorData4000()
        {
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                name: "RME 4000",
                cntrlPanelTgCU: "M3-E36",
                cntrlPanelTemplateName: "REE6+",
                controlPanelLcd: null,
                magnetChrgDt: "DTS PSA 100/1500",
                magnetWaterPhBatt: null,
                magnetWaterPhDt: "DTS PSA 30/300",
                magnetWaterCooling: null,
                sensorExT: "TGCU 3",
                sensorLCD: "LCD Panel",
                sensorRoom: "TGCU M3",
                sensorExCondition: null,
                sensorNightUse: null,
                sensorT2: "TGCU M3",
                sensorT2Wl: null,
                actuatorFM: "LF24",
                actuatorDM: "LM24A",
                voltageDivider: null,
                revolutionControl: Helper.RevolutionControl.VAV,
                clapetActuator: null);

            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                name: "RMW 4000",
                cntrlPanelTgCU: "M1-Vx",
                cntrlPanelTemplateName: "REE6+",
                controlPanelLcd: null,
                magnetChrgDt: null,
                magnetWaterPhBatt: null,
                magnetWaterPhDt: "DTS PSA 30/300",
                magnetWaterCooling: null,
                sensorExT: "TGCU 3",
                sensorLCD: "LCD Panel",
                sensorRoom: "TGCU M3",
                sensorExCondition: null,
                sensorNightUse: null,
                sensorT2: "TGCU M3",
                sensorT2Wl: "TGCU MP3",
                actuatorFM: "LF24",
                actuatorDM: "LM24A",
                voltageDivider: "ESU C40-V6.3 B",
                revolutionControl: Helper.RevolutionControl.VAV,
                clapetActuator: null);
        }

        /// <summary>
        /// The electric panel changes to M3-E72. The water divider stays at V6.3 as for size 4000.
        /// </summary>
        private static IEnumerable<G9.DIGIREG.Generator.Data> CreateDigiregGeneratorData6000()
        {
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                name: "RME 6000",
                cntrlPanelTgCU: "M3-E72",
                cntrlPanelTemplateName: "REE6+",
                controlPanelLcd: null,
                magnetChrgDt: "DTS PSA 100/1500",
                magnetWaterPhBatt: null,
                magnetWaterPhDt: "DTS PSA 30/300",
                magnetWaterCooling: null,
                sensorExT: "TGCU 3",
                sensorLCD: "LCD Panel",
                sensorRoom: "TGCU M3",
                sensorExCondition: null,
                sensorNightUse: null,
                sensorT2: "TGCU M3",
                sensorT2Wl: null,
                actuatorFM: "LF24",
                actuatorDM: "LM24A",
                voltageDivider: null,
                revolutionControl: Helper.RevolutionControl.VAV,
                clapetActuator: null);

            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                name: "RMW 6000",
                cntrlPanelTgCU: "M1-Vx",
                cntrlPanelTemplateName: "REE6+",
                controlPanelLcd: null,
                magnetChrgDt: null,
                magnetWaterPhBatt: null,
                magnetWaterPhDt: "DTS PSA 30/300",
                magnetWaterCooling: null,
                sensorExT: "TGCU 3",
                sensorLCD: "LCD Panel",
                sensorRoom: "TGCU M3",
                sensorExCondition: null,
                sensorNightUse: null,
                sensorT2: "TGCU M3",
                sensorT2Wl: "TGCU MP3",
                actuatorFM: "LF24",
                actuatorDM: "LM24A",
                voltageDivider: "ESU C40-V6.3 B",
                revolutionControl: Helper.RevolutionControl.VAV,
                clapetActuator: null);
        }

        #endregion

        /// <summary>
        /// Orientation and service-side position are written under their property names, and
        /// Activator.FillProperties reads them back under the same names.
        /// </summary>
        public override void Serialize(ISerializationData data)
        {
            // Inherited state is written first. Activator.FillProperties likewise calls the base
            // first before reading the two RM values.
            base.Serialize(data);

            data.AddValueType(_orientation, nameof(Orientation));
            data.AddValueType(_manipulationSpacePosition, nameof(ManipulationSpacePosition));
        }

        public override bool CanSet(Product target)
        {
            // A valid flow interval must exist, because UnitSize, the heater conditions and the
            // type key all derive from it.
            return base.CanSet(target) && Data.Input != null && FlowIntervalHelper.Interval<double>(Data.Input.ValidFlow, FlowHelper.VolumeFlowProperty) != null;
        }

        /// <summary>
        /// For example, 500 gives "500/250" and 2400 gives "2400". The listed sizes are the same
        /// ones that the heater power switch and UpdateWeight handle.
        /// </summary>
        public static string GetSizeText(int unitSize)
        {
            switch (unitSize)
            {
                case 250:
                    return "250/200";

                case 500:
                    return "500/250";

                case 800:
                    return "800/315";

                case 900:
                    return "900/355";

                case 1200:
                    return "1200/400";

                case 2400:
                    return "2400";

                case 3000:
                    return "3000";

                case 4000:
                    return "4000";

                case 6000:
                    return "6000";
            }

            throw new InvalidOperationException($"Unsupported size value: {unitSize}");
        }

        /// <summary>
        /// The 3D factory is given this specification, so the model reflects the current settings.
        /// </summary>
        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        protected override bool IsSetRequired(EventArgs args, string propertyName)
        {
            // Changes to orientation or service-side position must re-apply the specification,
            // because both feed the type key and the filter condition.
            return base.IsSetRequired(args, propertyName) || 
                propertyName == nameof(Orientation) ||
                propertyName == nameof(ManipulationSpacePosition);
        }

        /// <summary>
        /// The type and price-list key are rebuilt after component connections change, because the
        /// heater, filter and regulator all contribute to the key.
        /// </summary>
        protected override void UpdateComponentConnections()
        {
            // The base call comes first. The key is then built from the heater, filter and
            // regulator as they stand after it.
            base.UpdateComponentConnections();
            UpdateTypeAndPriceListKey();
        }

        /// <summary>
        /// The base handling runs first. Any property other than Regulator leaves the placements
        /// unchanged.
        /// </summary>
        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);

            if (propertyName == nameof(Regulator))
            {
                if (Regulator?.Specification is G9.DIGIREG.Specification spec)
                {
                    // Whenever a DIGIREG regulator is assigned, its placements are limited to A
                    // and D.
                    spec.AllowedRegulatorPlacements = new RegulatorPlacement[] {
                        RegulatorPlacement.A,
                        RegulatorPlacement.D
                    };
                }
            }
        }

        /// <summary>
        /// The weight has to be set before the base pushes the specification to the owner.
        /// </summary>
        protected override bool SetToOwner(bool updateAppearances)
        {
            // UpdateWeight reads UnitSize and the heater type, so both must be settled before this
            // call.
            UpdateWeight();
            return base.SetToOwner(updateAppearances);
        }

        /// <summary>
        /// Builds keys such as "RME 500/250 &lt;filter class&gt;&lt;regulation&gt; H1", or "RMW
        /// 2400 ... L" for the large sizes. The order is prefix, size text, filter class,
        /// regulation string, service-side position, then the L/P orientation suffix.
        /// </summary>
        private string CreateTypeOrPriceListKey()
        {
            var builder = new StringBuilder();
            // The prefix carries its own trailing space, and GetSizeText is appended straight
            // after it without a separator.
            var typePrefix = GetTypePrefix();
            builder.Append(typePrefix);
            var data = Data;
            var size = UnitSize;
            // GetSizeText throws InvalidOperationException for any size outside the supported
            // list, so a flow interval that does not convert to a listed size makes the whole type
            // update fail instead of producing a partial key.
            builder.Append(GetSizeText(size));
            // The filter class is preceded by a space. The regulation string that follows is
            // appended with no separator of its own here.
            if (!TypeHelper.IsNull(data.Filter))
            {
                var filterSpecification = data.Filter.Specification as FilterSpecification;
                builder.Append(" ");
                builder.Append(filterSpecification.FiltrationClass);
            }

            var regulationString = Helper.GetRegulationString(Regulator);
            if (regulationString != null)
                builder.Append(regulationString);

            builder.Append(" ");
            // Appending the enum writes its member name. For example, no heater, size 500, no
            // filter, a null regulation string and H1 give "RMK 500/250 H1".
            builder.Append(ManipulationSpacePosition);

            // Orientation only becomes part of the key from size 2400 upward, matching the sizes
            // for which OrientationProperty is offered in SettingsProperties.
            if (size >= 2400)
            {
                // Every orientation other than Left is written as "P".
                if (Orientation == Orientation.Left)
                    builder.Append(" L");
                else
                    builder.Append(" P");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Returns "RMK " when there is no heater, "RME " for an electric heater and "RMW " for a
        /// water heater. Any other heater specification throws NotSupportedException, which aborts
        /// the type update.
        /// </summary>
        private string GetTypePrefix()
        {
            // Read once so that both the null check and the heater lookup use the same Data
            // object.
            var data = Data;
            // With no Data the prefix is empty, but UpdateTypeAndPriceListKey already returns
            // early when Data is null.
            if (data == null)
                return string.Empty;

            var heater = data.Heater;
            if (heater == null)
                return "RMK ";

            // The is tests use the shared component heater types, so any specification deriving
            // from them is accepted.
            if (heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification)
                return "RME ";

            if (heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification)
                return "RMW ";

            throw new NotSupportedException("Unit type can not be recognized. Unsupported type of heater");
        }

        /// <summary>
        /// Weight depends on size and on whether the heater is a water heater, e.g. 500 gives 38
        /// with a water heater and 37 otherwise. Electric or no heater both take the lower value.
        /// For an unlisted size the weight is left unchanged.
        /// </summary>
        private void UpdateWeight()
        {
            var unit = this;
            // Owner is used without a null check here, unlike UpdateTypeAndPriceListKey.
            var product = unit.Owner;
            // The null-conditional chain makes a missing Data, Heater or Specification count as
            // not a water heater, which gives the lower weight.
            bool isWaterHeater = Data?.Heater?.Specification is WaterHeaterSpecification;
            // Each comparison reads UnitSize again, which recomputes it from the flow interval.
            // For example, size 2400 with a water heater takes 98, otherwise 92.
            if (unit.UnitSize == 250)
            {
                if (isWaterHeater)
                    product.SetWeight(33);
                else
                    product.SetWeight(32);
            }
            else if (unit.UnitSize == 500)
            {
                if (isWaterHeater)
                    product.SetWeight(38);
                else
                    product.SetWeight(37);
            }
            else if (unit.UnitSize == 800)
            {
                if (isWaterHeater)
                    product.SetWeight(52);
                else
                    product.SetWeight(51);
            }
            else if (unit.UnitSize == 900)
            {
                if (isWaterHeater)
                    product.SetWeight(56);
                else
                    product.SetWeight(55);
            }
            else if (unit.UnitSize == 1200)
            {
                if (isWaterHeater)
                    product.SetWeight(70);
                else
                    product.SetWeight(68);
            }
            else if (unit.UnitSize == 2400)
            {
                if (isWaterHeater)
                    product.SetWeight(98);
                else
                    product.SetWeight(92);
            }
            else if (unit.UnitSize == 3000)
            {
                if (isWaterHeater)
                    product.SetWeight(118);
                else
                    product.SetWeight(111);
            }
            else if (unit.UnitSize == 4000)
            {
                if (isWaterHeater)
                    product.SetWeight(131);
                else
                    product.SetWeight(122);
            }
            else if (unit.UnitSize == 6000)
            {
                if (isWaterHeater)
                    product.SetWeight(173);
                else
                    product.SetWeight(161);
            }
        }

        /// <summary>
        /// Recreates a Specification when loading. CreateObject returns an empty instance, and
        /// FillProperties then loads the base state and the two RM fields.
        /// </summary>
        public class Activator : LorsaRa.Products.HVAC.Units.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }

            public override void FillProperties(IDeserializationData data, object item)
            {
                // The fields are assigned directly, bypassing SetValue, so no property-change
                // handling runs during loading. Left and H1 are the fallback arguments given to
                // GetPropertyValue.
                base.FillProperties(data, item);

                (item as Specification)._orientation = data.GetPropertyValue(nameof(Orientation), Orientation.Left);
                (item as Specification)._manipulationSpacePosition = data.GetPropertyValue(nameof(ManipulationSpacePosition), ManipulationSpacePositions.H1);
            }
        }

        /// <summary>
        /// Creates inlet-unit variants of an Original product. It offers a single option set, so at
        /// most one variant results.
        /// </summary>
        public class Generator : VariantGeneratorBase
        {
            public Generator(Product original, IDataSource dataSource) : base(original, dataSource) { }

            public override UnitType UnitType => UnitType.Inlet;

            /// <summary>
            /// Only a water-heater variant is generated.
            /// </summary>
            protected override void FillAllOptions(HashSet<Options> possibleVariants)
            {
                possibleVariants.Add(new Options { Heater = Options.HeaterType.WaterHeater });
            }

            /// <summary>
            /// Two option sets count as equal when their heater types match. Heater is the only
            /// field set by FillAllOptions.
            /// </summary>
            protected override bool OptionsEquals(Options a, Options b) => a.Heater == b.Heater;

            protected override Product CreateVariant(Options options)
            {
                // The unit is cloned without its specification, and the specification is cloned
                // separately with the shared cloning context. The as cast assumes the Original
                // product's specification is this RM type.
                var unit = Original.CloneWithoutSpecification();
                var spec = Original.Specification.CloneWithContext(CloningContext) as Specification;
                // Specification updates are suppressed while the cloned data is edited, and the
                // specification is attached to the cloned unit only after the block ends.
                using (spec.SuppressSpecificationSet(false))
                {
                    var data = spec.Data;
                    // Only the water-heater option changes the heater. Any other option keeps the
                    // heater cloned from the Original product.
                    if (options.Heater == Options.HeaterType.WaterHeater)
                    {
                        // The condition is taken from the cloned specification, so its size check
                        // uses the clone's UnitSize.
                        var condition = spec.WaterHeaterCondition;
                        // First throws when the data source has no water heater that satisfies the
                        // condition for this size.
                        data.Heater = DataSource.Query<Product>().First(p => condition.IsSatisfied(p)).CloneWithContext(CloningContext);
                    }
                }

                // Assigning the specification to the cloned unit happens after suppression ends.
                unit.Specification = spec;
                return unit;
            }
        }
    }
}
