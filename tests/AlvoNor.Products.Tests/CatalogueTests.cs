/*
 * Writes catalogue products with the product serializers, reads them back with the activators, and
 * checks that the specification data, content, ports and characteristics come back intact.
 * TestProducts.RoundTrip performs both the write and the read; the tests only compare the copy
 * with known values.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Products;
using LorsaRa.Products.Specifications.Flows;
using Filter = LorsaRa.Products.HVAC.Components.Filter;

namespace AlvoNor.Products.Tests
{
    /// <summary>
    /// Catalogue and project items written with AlvoNor.Products's serializers and read back with its
    /// activators, as AlvoNor.Core DataSource and AlvoNor.Core.WPF DocumentFactory register them.
    /// </summary>
    public class CatalogueTests
    {
        [Fact]
        public void UnitReadBackKeepsItsDataComponentsAndPorts()
        {
            var read = TestProducts.RoundTrip(TestProducts.CreateRm());

            var specification = Assert.IsType<G2.RM.Specification>(read.Specification);
            Assert.Equal("RME 500/250 F7 H1", read.Type.Current);
            Assert.Equal(500, specification.UnitSize);
            Assert.Equal(0.25, specification.Data.ShapeDescription.D);
            // The component order must be kept, so the same types in another order fail.
            Assert.Equal(new[] { "RMF 500 F7", "RMV 500", "RME 500 E" }, read.Content.Select(c => c.Item.Type.Current));
            Assert.Equal(2, read.Ports().Count);
            Assert.Equal(0.5, read.Width());
        }

        [Fact]
        public void ComponentReadBackKeepsItsClassCharacteristicAndPorts()
        {
            var read = TestProducts.RoundTrip(TestProducts.CreateRmFilter());

            var specification = Assert.IsType<G2.RM.Filter.Specification>(read.Specification);
            Assert.Equal(Filter.FiltrationClasses.F7, specification.FiltrationClass);
            var air = specification.Data.Air;
            // The pressure characteristic must come back as the same concrete KV type, with K =
            // 2000.
            Assert.Equal(2000, Assert.IsType<KVPressureCharacteristic>(air.PressureCharacteristic).K);
            // The upper end of the input port's valid volume-flow interval must equal
            // TestProducts.RmVolumeFlow.
            Assert.Equal(TestProducts.RmVolumeFlow, LorsaRa.Physics.Flows.Intervals.Helper.Interval(air.InputPortData.ValidFlow, LorsaRa.Physics.Flows.Helper.VolumeFlowProperty).ToValue);
            Assert.Equal(2, read.Ports().Count);
        }

        [Fact]
        public void RegulatorReadBackKeepsItsInletOutputAndExhaustInputThermalSensors()
        {
            var products = new List<Product>();
            // The generator must produce exactly one product, because Single fails otherwise.
            new G9.Universal.Generator(new TestProducts.Catalogue()).GenerateProducts(products);
            var data = ((G9.Universal.Specification)products.Single().Specification).Data;
            data.InletOutputThermalSensor = new Product { Type = "S2".Invariant() };
            data.ExhaustInputThermalSensor = new Product { Type = "S4".Invariant() };

            var read = ((G9.Universal.Specification)TestProducts.RoundTrip(products.Single()).Specification).Data;

            // The null-conditional keeps a dropped sensor from throwing, so it fails as a mismatch
            // against null instead.
            Assert.Equal("S2", read.InletOutputThermalSensor?.Type.Current);
            Assert.Equal("S4", read.ExhaustInputThermalSensor?.Type.Current);
        }
    }
}
