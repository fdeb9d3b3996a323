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
    public class UnitNoiseAndElectricTests : IClassFixture<ServiceProcess>
    {
        public UnitNoiseAndElectricTests(ServiceProcess service)
        {
            AlvoNor.Service.Common.Helper.Connector = service.Connector;
        }

        [Fact]
        public void CatalogueRmeUnit_CarriesItsFanNoiseAtTheFanSpeed_AndFollowsTheSpeedWhenTheFlowChanges()
        {
            var unit = RmeUnit.AddTo(Project.Project.CreateInitialized());
            RmeUnit.WaitForFlow(unit);

            var inlet = Assert.Single(unit.Branches);
            var fanData = (LorsaRa.Products.HVAC.Components.Fan.Data)((LorsaRa.Products.Specifications.Specification)inlet.FanSpecification).Data;
            double Speed() => inlet.Fan.ImmediateRevolutions(unit.CurrentContext) / inlet.Fan.Revolutions();
            bool Near(double expected, INoise noise) => noise != null && Math.Abs(expected - noise.TotalNoisePower) < 1e-6;
            // the in-duct noise at both ports is the fan's at its present speed, A-weighted as the
            // unit properties and the report show it; the ambience noise its casing noise there,
            // unweighted, and the casing noise that at 1 m
            bool NoiseAtFanSpeed() =>
                Near(fanData.Air.NoiseCharacteristic.AcousticData(Speed()).ToFilteredNoise(WeightFilter.A).TotalNoisePower, inlet.OutputNoise)
                && Near(inlet.OutputNoise.TotalNoisePower, inlet.InputNoise)
                && Near(fanData.AmbienceNoise.AcousticData(Speed()).TotalNoisePower, unit.AmbienceNoise)
                && Math.Abs(unit.AmbienceNoise.TotalNoisePower - 11.0 - unit.CasingNoise.TotalNoisePower) < 0.1;
            // the flows, and the fan speed with them, are distributed in the background; the
            // unit then stays settled
            void AssertSettlesAtFanSpeed(double oldSpeed)
            {
                Assert.True(SpinWait.SpinUntil(() => Speed() != oldSpeed && NoiseAtFanSpeed(), 20000));
                Thread.Sleep(1000);
                Assert.True(NoiseAtFanSpeed());
            }

            AssertSettlesAtFanSpeed(0.0);
            double speed = Speed();
            double noise = inlet.OutputNoise.TotalNoisePower;
            Assert.InRange(speed, 0.2, 0.9);

            inlet.RequestedVolumeFlow = 200 / 3600.0;
            RmeUnit.WaitForFlow(unit);

            AssertSettlesAtFanSpeed(speed);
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
