using LorsaRa.Physics.Noises;
using LorsaRa.Products;
using AlvoNor.Core.Project;
using AlvoNor.Core.Report.ProductData;
using AlvoNor.Service.Tests;
using FanData = AlvoNor.Core.Report.ProductData.FanData;

namespace AlvoNor.Core.Tests
{
    /// <summary>
    /// The noise and electrical data of the catalogue RME unit, its fan computed by the running
    /// AlvoNor.Service (FANselect gives the fan's speed, which its noise follows).
    /// </summary>
    [Collection(StartupCollection.Name)]
    public class UnitNoiseAndElectricTests : IClassFixture<ServiceProcess>, IDisposable
    {
        private readonly ServiceProcess _service;

        public UnitNoiseAndElectricTests(ServiceProcess service)
        {
            _service = service;
            AlvoNor.Service.Common.Helper.Connector = service.Connector;
        }

        /// <summary>
        /// The connector goes with the service: a later test's unit asking a stopped one would
        /// wait for it and restart it.
        /// </summary>
        public void Dispose()
        {
            if (AlvoNor.Service.Common.Helper.Connector == _service.Connector)
                AlvoNor.Service.Common.Helper.Connector = null;
        }

        [Fact]
        public void CatalogueRmeUnit_CarriesItsFanNoiseAtTheFanSpeed_AndFollowsTheSpeedWhenTheFlowChanges()
        {
            var unit = RmeUnit.AddTo(Project.Project.CreateInitialized());
            RmeUnit.WaitForFlow(unit);

            var inlet = Assert.Single(unit.Branches);
            var fanData = (LorsaRa.Products.HVAC.Components.Fan.Data)((LorsaRa.Products.Specifications.Specification)inlet.FanSpecification).Data;
            double Speed() => inlet.Fan.ImmediateRevolutions(unit.CurrentContext) / inlet.Fan.Revolutions();
            // the in-duct noise at both ports is the fan's at its present speed, A-weighted as the
            // unit properties and the report show it (the flows are distributed in the background,
            // the speed coming with them)
            bool DuctNoiseAtFanSpeed()
            {
                double duct = fanData.Air.NoiseCharacteristic.AcousticData(Speed()).ToFilteredNoise(WeightFilter.A).TotalNoisePower;
                return Math.Abs(duct - (inlet.OutputNoise?.TotalNoisePower ?? 0)) < 1e-6 && Math.Abs(duct - (inlet.InputNoise?.TotalNoisePower ?? 0)) < 1e-6;
            }
            // the ambience noise is the fan's casing noise at that speed, unweighted, and the
            // casing noise that at 1 m
            void AssertAmbienceNoiseAtFanSpeed()
            {
                Assert.Equal(fanData.AmbienceNoise.AcousticData(Speed()).TotalNoisePower, unit.AmbienceNoise.TotalNoisePower, 6);
                Assert.Equal(unit.AmbienceNoise.TotalNoisePower - 11.0, unit.CasingNoise.TotalNoisePower, 1);
            }

            Assert.True(SpinWait.SpinUntil(() => Speed() > 0 && DuctNoiseAtFanSpeed(), 20000));
            double speed = Speed();
            double noise = inlet.OutputNoise.TotalNoisePower;
            Assert.InRange(speed, 0.2, 0.9);
            AssertAmbienceNoiseAtFanSpeed();

            inlet.RequestedVolumeFlow = 200 / 3600.0;

            Assert.True(SpinWait.SpinUntil(() => Speed() != speed && DuctNoiseAtFanSpeed(), 20000));
            AssertAmbienceNoiseAtFanSpeed();
            Assert.Equal(Math.Sign(Speed() - speed), Math.Sign(inlet.OutputNoise.TotalNoisePower - noise));
        }

        [Fact]
        public void CatalogueRmeUnit_ElectricalTotalsAreTheSumsOfItsFanAndHeater()
        {
            var unit = RmeUnit.AddTo(Project.Project.CreateInitialized());
            RmeUnit.WaitForFlow(unit);

            var consumers = unit.ReportItems.Where(i => i is FanData || i is ElectricHeaterData).Select(i => i.Value).ToArray();
            Assert.Equal(2, consumers.Length);
            Assert.All(consumers, c => Assert.Equal(230.0, c.RatedVoltage()));
            Assert.Equal(consumers.Sum(c => c.InputPower()), unit.InputPower230V);
            Assert.Equal(consumers.Sum(c => c.RatedCurrent()), unit.Current230V);
            Assert.Equal(0.0, unit.InputPower400V);
            // the report lists the 230 V rows only, the power in kW
            Assert.Contains(UnitData.ReportInputPower230VProperty, unit.ReportProperties);
            Assert.DoesNotContain(UnitData.ReportInputPower400VProperty, unit.ReportProperties);
            Assert.Equal(Helper.FormatInputPower(3175), unit.ReportInputPower230V);
        }
    }
}
