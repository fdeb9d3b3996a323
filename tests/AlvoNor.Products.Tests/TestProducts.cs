/*
 * Builds the products the other tests share, in the shape a catalogue holds them: specifications
 * with their data, ports sized for a volume flow, and parts nested as products inside a unit. Each
 * call creates new instances, so a test may change what it gets without affecting other tests.
 * Catalogue serves any set of objects through the data source query. RoundTrip serializes an item
 * to XML and reads it back, with the writer and reader set up for every library the products use.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Containments;
using LorsaRa.Physics.Flows.Intervals;
using LorsaRa.Products;
using LorsaRa.Products.Specifications.Flows;
using HVAC = LorsaRa.Products.HVAC.Components;

namespace AlvoNor.Products.Tests
{
    /// <summary>
    /// Products as the catalogue holds them: an RM 500 inlet unit (electric heater, fan, F7 filter)
    /// and the parts it is made of; a catalogue of them; the XML round trip of the program.
    /// </summary>
    internal static class TestProducts
    {
        /// <summary>
        /// 500 m³/h expressed in m³/s, about 0.1389. The ports of the unit from CreateRm accept
        /// flows up to this value.
        /// </summary>
        public const double RmVolumeFlow = 500 / 3600.0;

        /// <summary>A round port of 250 mm for flows up to <paramref name="maxVolumeFlow"/>.</summary>
        public static PortData Port(double maxVolumeFlow)
        {
            // The flow interval is built around a material interval, then restricted by one child
            // containment: volume flow between 0 and the maximum, with both ends included.
            var interval = new FlowInterval(new LorsaRa.Physics.Materials.Intervals.MaterialInterval());
            interval.Children.Add(LorsaRa.Physics.Flows.Helper.VolumeFlowProperty.ToFlowContainment(new DoubleInterval(0, true, maxVolumeFlow, true)));
            // Each call returns new PortData, so no two ports share an instance.
            return new PortData { ValidFlow = interval, Region = new LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse(0.25) };
        }

        /// <summary>
        /// Makes a new filter on every call, with filtration class F7 and a KV pressure
        /// characteristic constructed with 2000 on its air side. Its ports take the unit's volume
        /// flow.
        /// </summary>
        public static Product CreateRmFilter() => new Product
        {
            Type = "RMF 500 F7".Invariant(),
            Specification = new G2.RM.Filter.Specification
            {
                FiltrationClass = HVAC.Filter.FiltrationClasses.F7,
                Data = new G2.RM.Filter.Data { Air = new PressureData { InputPortData = Port(RmVolumeFlow), OutputPortData = Port(RmVolumeFlow), PressureCharacteristic = new KVPressureCharacteristic(2000) } },
            },
        };

        /// <summary>
        /// The unit type goes both into the type string and into UnitTypeProperty; for example,
        /// "500/250" gives "RMW 500/250".
        /// </summary>
        public static Product CreateRmWaterHeater(string unitType)
        {
            var heater = new Product
            {
                Type = ("RMW " + unitType).Invariant(),
                Specification = new G2.RM.Heater.Water.Specification
                {
                    Data = new G2.RM.Heater.Water.Data
                    {
                        Air = new HVAC.Heater.Water.AirData { InputPortData = Port(RmVolumeFlow), OutputPortData = Port(RmVolumeFlow) },
                        Water = new HVAC.Heater.Water.WaterData { InputPortData = Port(1), OutputPortData = Port(1) },
                    },
                },
            };
            // The variant tests rely on this unit type: of the "800/315" and "500/250" heaters,
            // only "500/250" ends up in the unit's water variant.
            heater.SetValueFast(Helper.UnitTypeProperty, unitType);
            return heater;
        }

        public static Product CreateRm()
        {
            // The fan and heater parts are products of their own, each with ports for the unit's
            // flow.
            var fan = new Product
            {
                Type = "RMV 500".Invariant(),
                Specification = new G2.RM.Fan.Specification { Data = new G2.RM.Fan.Data { Air = new HVAC.Fan.AirData { InputPortData = Port(RmVolumeFlow), OutputPortData = Port(RmVolumeFlow) } } },
            };
            // The heater's characteristic is a FormulaCharacteristic constructed with 3000, a kind
            // the electric heater regulator can solve for.
            var heater = new Product
            {
                Type = "RME 500 E".Invariant(),
                Specification = new G2.RM.Heater.Electric.Specification
                {
                    Data = new G2.RM.Heater.Electric.Data { Air = new HVAC.Heater.Electric.AirData { InputPortData = Port(RmVolumeFlow), OutputPortData = Port(RmVolumeFlow), HeatingCharacteristic = new LorsaRa.Physics.Flows.Characteristics.Heating.Electric.FormulaCharacteristic(3000) } },
                },
            };
            // The filter is created fresh here as well, so this unit shares no filter with other
            // callers.
            var data = new G2.RM.Data { Input = Port(RmVolumeFlow), Output = Port(RmVolumeFlow), Filter = CreateRmFilter(), Fan = fan, Heater = heater };
            var unit = new Product { Type = "RME 500".Invariant(), Specification = new G2.RM.Specification { Data = data } };
            // The shape comes last, as the catalogue reader fills it: the port regions and the model
            // are made from it once the unit has its specification.
            data.ShapeDescription = new G2.RM.Data.Shape { A = 0.9, B = 0.6, C = 0.5, D = 0.25, E = 0.45, F = 0.1, G = 0.1 };
            // "RME 500 E" is the heater type that the variant tests check the original still has
            // after its variants are made.
            return unit;
        }

        /// <summary>An EHR 140 residential unit: its counterflow recuperator and four air ports.</summary>
        public static Product CreateEhr140()
        {
            // 140 m³/h expressed in m³/s, about 0.0389. It is shared by the four unit ports and
            // the recuperator's ports.
            double volumeFlow = 140 / 3600.0;
            // Only the inlet side carries a recuperation characteristic; the exhaust side has
            // ports alone.
            var recuperator = new Product
            {
                Type = "EHR 140 PCF".Invariant(),
                Specification = new G3.EHR140.Recuperator.Specification
                {
                    Data = new G3.EHR140.Recuperator.Data
                    {
                        AirInlet = new HVAC.Recuperator.AirData { InputPortData = Port(volumeFlow), OutputPortData = Port(volumeFlow), RecuperationCharacteristic = new ERI.RecuperationCharacteristic("PCF-3-45-208-BR-110-A") },
                        AirExhaust = new HVAC.Recuperator.AirData { InputPortData = Port(volumeFlow), OutputPortData = Port(volumeFlow) },
                    },
                },
            };
            var data = new G3.EHR140.Data
            {
                Recuperator = recuperator,
                AirInletInputPortData = Port(volumeFlow),
                AirInletOutputPortData = Port(volumeFlow),
                AirExhaustInputPortData = Port(volumeFlow),
                AirExhaustOutputPortData = Port(volumeFlow),
            };
            var unit = new Product { Type = "EHR 140".Invariant(), Specification = new G3.EHR140.Specification { Data = data } };
            // As in CreateRm, the shape is set after the specification is attached. It has a
            // single dimension, A, of 280.
            data.ShapeDescription = new UniversalShapeDescription(new[] { "A" }, "280");
            return unit;
        }

        /// <summary>A catalogue of the given items, queried as the data source of AlvoNor.Core is.</summary>
        public sealed class Catalogue : LorsaRa.Data.DataSource
        {
            /// <summary>
            /// Items are copied into a list at construction, so later changes to the argument array
            /// are not seen.
            /// </summary>
            private readonly List<object> _items;
            public Catalogue(params object[] items) { _items = items.ToList(); }
            public override string Name => "test catalogue";
            public override Version Version => new Version(1, 0);
            /// <summary>
            /// Query&lt;T&gt; filters by runtime type: each query sees only the items assignable to
            /// T, in the order they were given, and unrelated items are skipped.
            /// </summary>
            public override IQueryable<T> Query<T>() => _items.OfType<T>().AsQueryable();
            /// <summary>
            /// Always reports itself as available.
            /// </summary>
            protected override bool GetIsAvailable() => true;
        }

        /// <summary>Writes <paramref name="item"/> and reads it back with the registrations of the program (AlvoNor.Core.WPF DocumentFactory, AlvoNor.Core DataSource).</summary>
        public static T RoundTrip<T>(T item)
        {
            // The writer registers serializers for each library whose types the products contain.
            var writer = new LorsaRa.Common.XML.Writer();
            LorsaRa.Common.Helper.AddXMLSerializators(writer);
            LorsaRa.Common.Helper.AddXMLBasicTypeSerializators(writer);
            LorsaRa.Math.Helper.AddXMLSerializators(writer);
            LorsaRa.Physics.Helper.AddXMLSerializators(writer);
            LorsaRa.Modelling.Helper.AddXMLSerializators(writer);
            LorsaRa.Products.Electrical.Helper.AddXMLSerializators(writer);
            Helper.AddXMLSerializators(writer);
            var reader = new LorsaRa.Common.XML.Reader();
            // Reader registrations are deferred to an initializer that receives the reader, so
            // they are made with the reader's Version, Activators and XmlParsers at that time.
            reader.Initializators.Add(r =>
            {
                LorsaRa.Common.Helper.AddXMLBasicTypeDeserializators(r.Version, r.Activators, r.XmlParsers);
                LorsaRa.Common.Helper.AddXMLActivators(r.Version, r.Activators, r.XmlParsers);
                LorsaRa.Data.Helper.AddXMLActivators(r.Version, r.Activators, r.XmlParsers);
                LorsaRa.Math.Helper.AddXMLActivators(r.Version, r.Activators, r.XmlParsers);
                LorsaRa.Modelling.Helper.AddXMLActivators(r.Version, r.Activators, r.XmlParsers);
                LorsaRa.Physics.Helper.AddXMLActivators(r.Version, r.Activators, r.XmlParsers);
                LorsaRa.Products.Helper.AddXMLActivators(r.Version, r.Activators, r.XmlParsers);
                LorsaRa.Products.Electrical.Helper.AddXMLActivators(r.Version, r.Activators, r.XmlParsers);
                Helper.AddXMLActivators(r.Version, r.Activators, r.XmlParsers);
            });
            string xml = LorsaRa.Common.XML.Helper.SerializeToString(item, writer);
            // The cast throws if the XML yields a type other than T.
            return (T)LorsaRa.Common.XML.Helper.DeserializeFromString(xml, reader);
        }
    }
}
