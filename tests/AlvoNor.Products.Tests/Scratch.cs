using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Containments;
using LorsaRa.Physics.Flows.Intervals;
using LorsaRa.Products;
using FlowPortData = LorsaRa.Products.Specifications.Flows.PortData;

namespace AlvoNor.Products.Tests
{
    public class Scratch
    {
        internal static FlowPortData Port(double maxVolumeFlow)
        {
            var interval = new FlowInterval(new LorsaRa.Physics.Materials.Intervals.MaterialInterval());
            interval.Children.Add(LorsaRa.Physics.Flows.Helper.VolumeFlowProperty.ToFlowContainment(new DoubleInterval(0, true, maxVolumeFlow, true)));
            return new FlowPortData { ValidFlow = interval, Region = new LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse(0.25) };
        }

        internal static Product CreateRm()
        {
            var filter = new Product
            {
                Type = "RMF 500 F7".Invariant(),
                Specification = new G2.RM.Filter.Specification
                {
                    FiltrationClass = LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses.F7,
                    Data = new G2.RM.Filter.Data { Air = new LorsaRa.Products.Specifications.Flows.PressureData { InputPortData = Port(500 / 3600.0), OutputPortData = Port(500 / 3600.0), PressureCharacteristic = new KVPressureCharacteristic(2000) } },
                },
            };
            var data = new G2.RM.Data { Input = Port(500 / 3600.0), Output = Port(500 / 3600.0), Filter = filter };
            var unit = new Product { Type = "RME 500".Invariant(), Specification = new G2.RM.Specification { Data = data } };
            data.ShapeDescription = new G2.RM.Data.Shape { A = 0.9, B = 0.6, C = 0.5, D = 0.25, E = 0.45, F = 0.1, G = 0.1 };
            return unit;
        }

        internal static T RoundTrip<T>(T item)
        {
            var writer = new LorsaRa.Common.XML.Writer();
            LorsaRa.Common.Helper.AddXMLSerializators(writer);
            LorsaRa.Common.Helper.AddXMLBasicTypeSerializators(writer);
            LorsaRa.Math.Helper.AddXMLSerializators(writer);
            LorsaRa.Physics.Helper.AddXMLSerializators(writer);
            LorsaRa.Modelling.Helper.AddXMLSerializators(writer);
            LorsaRa.Products.Electrical.Helper.AddXMLSerializators(writer);
            Helper.AddXMLSerializators(writer);
            var reader = new LorsaRa.Common.XML.Reader();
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
            return (T)LorsaRa.Common.XML.Helper.DeserializeFromString(xml, reader);
        }

        [Fact]
        public void ExploreXml()
        {
            var unit = CreateRm();
            var read = RoundTrip(unit);
            var spec = (G2.RM.Specification)read.Specification;
            Assert.Fail($"{read.Type.Current} ports={read.Ports().Count} size={spec.UnitSize} filter={spec.Data.Filter?.Type.Current} shapeD={spec.Data.ShapeDescription.D} content={read.Content.Count}");
        }

        [Fact]
        public void Explore()
        {
            var unit = CreateRm();
            var spec = (G2.RM.Specification)unit.Specification;
            Assert.Equal(500, spec.UnitSize);

            var node = spec.Model3DFactory.CreateSceneNode();
            var box = node.BoundingBox;
            Assert.Fail($"{box} main={Helper.MainBoxBoundingBox(node)?.Size} w={unit.Width()} h={unit.Height()} d={unit.Depth()} type={unit.Type.Current} ports={unit.Ports().Count}");
        }
    }
}
