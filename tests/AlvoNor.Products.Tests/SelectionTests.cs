/*
 * Picks catalogue products by required values: condensing units by nominal cooling power and rated
 * voltage, and a mixing valve Kv rounded up to a catalogue step. Test units carry only the
 * properties the selection reads, and their type strings show which entry was chosen.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Products;

namespace AlvoNor.Products.Tests
{
    /// <summary>
    /// Choosing catalogue products for a unit, as AlvoNor.Core UnitData does for a condensing unit and a
    /// mixing valve.
    /// </summary>
    public class SelectionTests
    {
        private static Product CondensingUnit(double coolingPower, double ratedVoltage)
        {
            // The type gives the power in kW; for example, 7000 W and 230 V give "UU 7 kW 230 V",
            // so assertions can tell which unit was chosen.
            var unit = new Product { Type = $"UU {coolingPower / 1000} kW {ratedVoltage} V".Invariant(), Specification = new UU.Specification() };
            unit.SetValueFast(Helper.TotalNominalCoolingPowerProperty, coolingPower);
            unit.SetRatedVoltage(ratedVoltage);
            return unit;
        }

        [Fact]
        public void CondensingUnitIsTheSmallestOneAboveTheRequestedPower()
        {
            var catalogue = new TestProducts.Catalogue(CondensingUnit(10000, 230), CondensingUnit(5000, 230), CondensingUnit(7000, 230));

            // For 6000 W the candidates are 7000 and 10000; catalogue order does not matter, and
            // the smaller one wins.
            Assert.Equal("UU 7 kW 230 V", UU.Specification.FindOptimalCondensationUnit(catalogue, 6000, 230).Type.Current);
            // A unit of exactly 10000 W does not count as above 10000, so nothing qualifies and
            // the result is null.
            Assert.Null(UU.Specification.FindOptimalCondensationUnit(catalogue, 10000, 230));
        }

        [Fact]
        public void CondensingUnitOfTheRequestedVoltageIsPreferredAtTheSamePower()
        {
            var catalogue = new TestProducts.Catalogue(CondensingUnit(7000, 230), CondensingUnit(7000, 400));

            // At equal power the voltage decides in both directions, so neither entry wins just by
            // its place in the catalogue.
            Assert.Equal("UU 7 kW 400 V", UU.Specification.FindOptimalCondensationUnit(catalogue, 6000, 400).Type.Current);
            Assert.Equal("UU 7 kW 230 V", UU.Specification.FindOptimalCondensationUnit(catalogue, 6000, 230).Type.Current);
        }

        [Fact]
        public void MixingValveKvIsTheNextCatalogueStepAboveTheRequiredOne()
        {
            // 1 m³/h at 10 kPa needs Kv = 10 · 1 / √10 ≈ 3.16.
            Assert.Equal(4.0, G7.G1.ESU.Specification.GetRequiredKv(1.0 / 3600, 10000));
            // 100 m³/h at 10 kPa needs about 316, yet 16 is expected back.
            Assert.Equal(16.0, G7.G1.ESU.Specification.GetRequiredKv(100.0 / 3600, 10000));
            // Zero flow needs no valve capacity and gives 0.
            Assert.Equal(0, G7.G1.ESU.Specification.GetRequiredKv(0, 10000));
        }
    }
}
