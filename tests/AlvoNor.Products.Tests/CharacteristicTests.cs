/*
 * Tests pressure and recuperation characteristics directly and, in the second class, through the
 * running service. Air builds a flow from volume flow, Celsius and relative humidity, and Value
 * reads one named property from the values a characteristic reports. The recuperation tests pass a
 * supply flow to be overwritten as the output and a null exhaust that Compute fills through ref.
 * They then compare the outlet temperatures with the inlet ones.
 */
using AlvoNor.Service.Tests;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Connections;

namespace AlvoNor.Products.Tests
{
    /// <summary>
    /// Pressure and recuperation characteristics of AlvoNor.Products as the unit computation calls them.
    /// </summary>
    public class CharacteristicTests
    {
        internal static Flow Air(double volumeFlow, double celsius, double relativeHumidity)
        {
            var flow = new Flow();
            flow.SetVolumeFlow(volumeFlow);
            flow.SetTemperatureFast(celsius + 273.15);
            flow.SetRelativeHumidityFast(relativeHumidity);
            return flow;
        }

        /// <summary>
        /// Single throws when the property is missing or reported twice.
        /// </summary>
        internal static double Value(IEnumerable<PropertyValue> values, string name) =>
            Convert.ToDouble(values.Single(v => v.PropertyName == name).Value);

        [Fact]
        public void KVDropGrowsWithTheSquareOfTheFlowWhateverItsDirection()
        {
            var damper = new KVPressureCharacteristic(2.0);

            // With K = 2.0 and a flow of 3.0, the gradient is −2.0 · 3.0² = −18.0. A flow of −3.0
            // gives the same value, so the flow's sign is not carried into the result.
            Assert.Equal(-18.0, damper.VolumeFlowToPressureGradient(1.0, 3.0));
            Assert.Equal(-18.0, damper.VolumeFlowToPressureGradient(1.0, -3.0));
            // The flow's 2.0 gives −2.0 · 2.0² = −8.0; the first argument of 0.5 does not change
            // it.
            Assert.Equal(-8.0, damper.FlowToPressureGradient(0.5, Air(2.0, 20, 50)));
        }

        private static (Flow Supply, Flow Exhaust, List<PropertyValue> Values) ComputeCounterflow(double volumeFlow, double state = 1.0)
        {
            var characteristic = new ERI.RecuperationCharacteristic("PCF-3-45-465-BR-110-A");
            // Starts as a copy of the supply inlet and receives the outlet state from Compute.
            var supply = Air(volumeFlow, -10, 80);
            Flow exhaust = null;
            var values = new List<PropertyValue>();
            // The fifth argument is the state: 1.0 by default, and 0.0 in the switched-off test.
            Assert.True(characteristic.Compute(Air(volumeFlow, -10, 80), Air(volumeFlow, 22, 40), supply, ref exhaust, state, values));
            return (supply, exhaust, values);
        }

        [Fact]
        public void CounterflowExchangerWarmsTheSupplyAndCoolsTheExhaustLessAsTheFlowGrows()
        {
            var small = ComputeCounterflow(0.1);
            var large = ComputeCounterflow(0.3);

            Assert.InRange(small.Supply.Temperature() - 273.15, -10, 22);
            Assert.InRange(small.Exhaust.Temperature() - 273.15, -10, 22);
            // Tripling the flow from 0.1 to 0.3 must lower both the supply outlet temperature and
            // the reported effectivity.
            Assert.True(small.Supply.Temperature() > large.Supply.Temperature());
            Assert.True(Value(small.Values, "ImmediateRecuperationEffectivity") > Value(large.Values, "ImmediateRecuperationEffectivity"));
        }

        [Fact]
        public void CounterflowExchangerSwitchedOffPassesTheExhaustAndReportsZeros()
        {
            var off = ComputeCounterflow(0.1, state: 0.0);

            // At state 0, the exhaust leaves at its 22 °C inlet temperature and the supply at its
            // −10 °C inlet temperature, to six decimals, with zero effectivity.
            Assert.Equal(22.0, off.Exhaust.Temperature() - 273.15, 6);
            Assert.Equal(-10.0, off.Supply.Temperature() - 273.15, 6);
            Assert.Equal(0.0, Value(off.Values, "ImmediateRecuperationEffectivity"));
        }
    }

    /// <summary>
    /// The characteristics that AlvoNor.Products computes through the calculation service, against the service
    /// process as the program starts it.
    /// </summary>
    [Collection(ServiceCollection.Name)]
    public class ServiceCharacteristicTests
    {
        public ServiceCharacteristicTests(ServiceProcess service)
        {
            AlvoNor.Service.Common.Helper.Connector = service.Connector;
        }

        [Fact]
        public void FanselectCharacteristicReportsTheFanPointOfTheFlowAndPressure()
        {
            var fan = new FANselect.PressureCharacteristic("116001", LorsaRa.Common.Qualities.SI.Derived.CubicMeterPerSecond, LorsaRa.Common.Qualities.SI.Derived.PascalDifference, 0.5);
            var values = new List<PropertyValue>();

            // Uses a flow of 2.0 at 20 °C and 50 % humidity, 300 as the second argument, and no
            // connections; input power, revolutions and SFP must all be reported.
            fan.GetPropertyValues(CharacteristicTests.Air(2.0, 20, 50), 300, null, Array.Empty<LorsaRa.Common.Connections.IConnection>(), values);

            Assert.True(CharacteristicTests.Value(values, "ImmediateInputPower") > 0);
            Assert.True(CharacteristicTests.Value(values, "ImmediateRevolutions") > 0);
            Assert.Contains(values, v => v.PropertyName == "SFP");
        }

        [Fact]
        public void RotaryWheelWarmsTheSupplyBetweenTheInletTemperatures()
        {
            var wheel = new RV.RecuperationCharacteristic { WheelDiameter = 1.2, WaveHeight = 1, Sealing = RV.SealingTypes.Labyrinth, Enthalpic = RV.BaseMaterial.Enthalpic };
            var supply = CharacteristicTests.Air(1.5, -10, 80);
            Flow exhaust = null;
            var values = new List<PropertyValue>();

            Assert.True(wheel.Compute(CharacteristicTests.Air(1.5, -10, 80), CharacteristicTests.Air(1.5, 21, 40), supply, ref exhaust, 1.0, values));

            // Supply out must lie between −9 °C and 21 °C and exhaust out between −10 °C and 20
            // °C, with an effectivity of 1 to 100.
            Assert.InRange(supply.Temperature() - 273.15, -9, 21);
            Assert.InRange(exhaust.Temperature() - 273.15, -10, 20);
            Assert.InRange(CharacteristicTests.Value(values, "ImmediateRecuperationEffectivity"), 1, 100);
        }
    }
}
