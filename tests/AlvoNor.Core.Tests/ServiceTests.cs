/*
 * Tests that run the Heatex plate recuperator and two water-heater coil characteristics through
 * the service connector and check their results against broad physical ranges. The constructor
 * stores the fixture's connector in the static `AlvoNor.Service.Common.Helper.Connector`, which
 * the characteristics then use. Each test builds its input air with `Air` and passes in an output
 * flow, and `Compute` fills that flow. The exhaust output starts as null and is passed by ref, so
 * `Compute` must create it.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Physics.Flows;
using AlvoNor.Service.Tests;
using PropertyValue = LorsaRa.Physics.Flows.Connections.PropertyValue;

namespace AlvoNor.Core.Tests
{
    /// <summary>
    /// The coil and recuperator characteristics of AlvoNor.Core computing through the running
    /// AlvoNor.Service, reached through the program's ServiceConnector.
    /// </summary>
    [Collection(ServiceCollection.Name)]
    public class ServiceTests
    {
        public ServiceTests(ServiceProcess service)
        {
            // The connector is static, so every test in the collection reaches the same service
            // process through it.
            AlvoNor.Service.Common.Helper.Connector = service.Connector;
        }

        /// <summary>
        /// Takes °C and m³/s and stores kelvin, so `Air(-10, 90, 1000 / 3600.0)` holds 263.15 K and
        /// about 0.2778 m³/s.
        /// </summary>
        private static Flow Air(double celsius, double relativeHumidity, double volumeFlow)
        {
            var flow = new Flow();
            flow.SetVolumeFlow(volumeFlow);
            flow.SetTemperatureFast(celsius + 273.15);
            flow.SetRelativeHumidityFast(relativeHumidity);
            return flow;
        }

        [Fact]
        public void HeatexRecuperator_WarmsTheSupplyAirInWinter()
        {
            // The same plate characteristic appears in all three recuperator tests, so their
            // results are comparable.
            var characteristic = new Heatex.RecuperationCharacteristic { ExchangerKey = "plates", TotalWidth = 0.6, NumberOfSteps = 200 };
            var supply = Air(-10, 90, 1000 / 3600.0);
            // The output starts as a copy of the inlet air, and `Compute` overwrites its state.
            var supplyOut = supply.CloneOrDefault();
            Flow exhaustOut = null;
            var values = new List<PropertyValue>();

            // Supply and exhaust both carry 1000 m³/h, and `values` collects the named properties
            // that the assertions below read.
            Assert.True(characteristic.Compute(supply, Air(22, 40, 1000 / 3600.0), supplyOut, ref exhaustOut, 1, values));

            // The supply must leave at least 5 K warmer than its −10 °C inlet, yet no warmer than
            // the 22 °C exhaust.
            Assert.InRange(supplyOut.Temperature(), 263.15 + 5, 295.15);
            Assert.InRange(exhaustOut.Temperature(), 263.15, 295.15 - 5);
            // The reported effectivity must lie between 45 and 100.
            Assert.InRange(Convert.ToDouble(values.Single(v => v.PropertyName == "ImmediateRecuperationEffectivity").Value), 45, 100);
        }

        [Fact]
        public void HeatexRecuperator_ReportsItsDryEfficiencyAndNoHumidityRecovery()
        {
            var characteristic = new Heatex.RecuperationCharacteristic { ExchangerKey = "plates", TotalWidth = 0.6, NumberOfSteps = 200 };
            var supply = Air(-10, 90, 1000 / 3600.0);
            Flow exhaustOut = null;
            var values = new List<PropertyValue>();

            Assert.True(characteristic.Compute(supply, Air(22, 40, 1000 / 3600.0), supply.CloneOrDefault(), ref exhaustOut, 1, values));

            // a plate exchanger passes no moisture to the supply air
            Assert.InRange(Convert.ToDouble(values.Single(v => v.PropertyName == "ImmediateRecuperationEffectivityWithoutCondensation").Value), 45, 100);
            // The assertion requires exactly zero, not merely a small value.
            Assert.Equal(0.0, Convert.ToDouble(values.Single(v => v.PropertyName == "ImmediateHumidityEffectivity").Value));
        }

        [Fact]
        public void HeatexRecuperator_InSummerTheExhaustKeepsItsOwnFlow()
        {
            var characteristic = new Heatex.RecuperationCharacteristic { ExchangerKey = "plates", TotalWidth = 0.6, NumberOfSteps = 200 };
            var supply = Air(30, 40, 1000 / 3600.0);
            var supplyOut = supply.CloneOrDefault();
            Flow exhaustOut = null;

            // the exhaust is the colder stream, so the inputs are swapped for the service
            Assert.True(characteristic.Compute(supply, Air(22, 50, 800 / 3600.0), supplyOut, ref exhaustOut, 1, null));

            // The exhaust keeps its own 800 m³/h (about 0.2222 m³/s, checked to 9 places), even
            // though the supply carries 1000 m³/h.
            Assert.Equal(800 / 3600.0, exhaustOut.VolumeFlow(), 9);
            // The 30 °C supply is cooled by at least 1 K but not below the 22 °C exhaust.
            Assert.InRange(supplyOut.Temperature(), 295.15, 303.15 - 1);
        }

        [Fact]
        public void DBCoilsWaterHeater_DeliversPowerAndAWarmerAir()
        {
            var characteristic = new DmbCoils.WaterHeatingCharacteristic { CoilType = 1, NumberOfRows = 2, NumberOfTubes = 16, FinPitch = 2.1, NumberOfCircuits = 8, CoilWidth = 0.8 };
            var water = new Flow();
            water.SetTemperatureFast(60 + 273.15);

            // The air enters at 5 °C and 1.0 m³/s, and the water at 60 °C.
            var data = characteristic.VolumeFlowToTemperatureGradient(1, Air(5, 60, 1.0), water, -20);

            Assert.True(data.ImmediatePower > 0);
            Assert.True(data.TemperatureGradient > 0);
            Assert.True(data.WaterVolumeFlow > 0);
        }

        [Fact]
        public void LeelcoilWaterHeater_IsInvalidWithoutTheStringTable()
        {
            var characteristic = new OemBat.Heating.Water.Characteristic { Pattern = 0, SurfaceOfFins = 0, DistanceBetweenFins = 6, NumberOfRows = 4, NumberOfTubes = 20, NumberOfCircuits = 10, CoilLenght = 900 };
            var water = new Flow();
            water.SetTemperatureFast(80 + 273.15);
            water.SetValue(AlvoNor.Products.Helper.FluidTypeProperty, AlvoNor.Products.FluidType.Water);

            // This characteristic gives null instead of data, with no exception.
            Assert.Null(characteristic.VolumeFlowToTemperatureGradient(1, Air(-10, 80, 1.0), water, -20));
        }
    }
}
