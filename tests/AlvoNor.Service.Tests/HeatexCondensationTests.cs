/*
 * Sends a plate exchanger case to the running service and checks the result against physics rather
 * than against fixed numbers. Both outlet temperatures must lie between the two inlets, the
 * efficiency must lie between 0 and 100, and the energy balance must close.
 */
using AlvoNor.Service.Common;

namespace AlvoNor.Service.Tests
{
    /// <summary>
    /// Tests in this collection share one ServiceProcess, which is passed to the constructor.
    /// </summary>
    [Collection(ServiceCollection.Name)]
    public class HeatexCondensationTests
    {
        private readonly ServiceProcess _service;

        public HeatexCondensationTests(ServiceProcess service)
        {
            _service = service;
        }

        [Fact]
        public void LargeHeatexCondensingInWinter_LeavesBothOutletsBetweenTheInlets_AndReleasesWhatItGains()
        {
            // 1.2 m, 200 plates, 2500 m³/h each way: exhaust 22 °C / 6.6 g/kg, outside -15 °C / 1 g/kg
            var input = new HeatexInputData
            {
                ExchangerKey = "plates", TotalWidth = 1.2, NumberOfSteps = 200, AtmosphericPressure = 101325,
                WarmAirMassFlow = 0.898, WarmAirTemperature = 295.15, WarmAirAbsoluteMoisture = 0.0066,
                ColdAirMassFlow = 0.898, ColdAirTemperature = 258.15, ColdAirAbsoluteMoisture = 0.001,
            };
            var result = _service.Connector.ProcessWithService<HeatexInputData, HeatexInteroptResultData>(input);

            Assert.True(result.IsValid);
            Assert.InRange(result.ColdAirTemperature, 258.15, 295.15);
            Assert.InRange(result.WarmAirTemperature, 258.15, 295.15);
            Assert.InRange(result.ColdAirEfficiency, 0, 100);
            // The warm side gives up sensible heat, using 1006 J/(kg·K) for dry air and 1860
            // J/(kg·K) for vapour at its inlet moisture. It also gives up 2.5e6 J/kg of latent
            // heat for the water it loses.
            double released = 0.898 * (1006 + 0.0066 * 1860) * (295.15 - result.WarmAirTemperature) + 0.898 * (0.0066 - result.WarmAirAbsoluteMoisture) * 2.5e6;
            double gained = 0.898 * (1006 + 0.001 * 1860) * (result.ColdAirTemperature - 258.15);
            // The heat released and the heat gained must match within 0.5 % of the gain.
            Assert.Equal(released, gained, gained * 0.005);
        }
    }
}
