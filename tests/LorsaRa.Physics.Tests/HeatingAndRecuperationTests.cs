/*
 * Checks the heater and recuperator characteristics directly, without ports or a solve, against
 * moist-air enthalpy balances. Air makes a flow from Celsius, relative humidity and volume flow.
 * Enthalpy gives the enthalpy of 1 kg of moist air at standard atmospheric pressure for a
 * temperature and a humidity ratio.
 */
using LorsaRa.Physics.Flows;
using ElectricHeater = LorsaRa.Physics.Flows.Characteristics.Heating.Electric.FormulaCharacteristic;
using Recuperator = LorsaRa.Physics.Flows.Characteristics.Recuperation.GraphCharacteristic;

namespace LorsaRa.Physics.Tests
{
    public class HeatingAndRecuperationTests
    {
        private static Flow Air(double celsius, double relativeHumidity, double volumeFlow)
        {
            var flow = new Flow();
            flow.SetTemperature(Flows.Helper.ZeroCelsius + celsius);
            flow.SetRelativeHumidity(relativeHumidity);
            flow.SetVolumeFlow(volumeFlow);
            return flow;
        }

        private static double Enthalpy(double temperature, double humidityRatio)
        {
            return temperature.EnthalpyOf1kgMoistAir(humidityRatio, Flows.Helper.StandardAtmosphericPressure);
        }

        [Fact]
        public void ElectricHeater_RaisesTheAirEnthalpyByTheHeatItAdds()
        {
            var heater = new ElectricHeater(3000.0);
            Flow air = Air(0.0, 50.0, 0.1);
            // Humidity ratio of the input air. Heating keeps it constant, so the same x is used
            // before and after.
            double x = 50.0.HumidityRatioOfMoistAir(Flows.Helper.StandardAtmosphericPressure, air.Temperature());

            double gradient = heater.FlowToTemperatureGradient(1.0, air);

            // Heat added is the dry-air mass flow times the enthalpy rise; it must match the
            // heater's 3000 W to 6 decimals.
            double heat = air.DryAirMassFlow() * (Enthalpy(air.Temperature() + gradient, x) - Enthalpy(air.Temperature(), x));
            Assert.Equal(3000.0, heat, 6);
            // From 3000 W, 0.1 m³/s of air at 0 °C rises by about 23.1 K. The gradient is linear
            // in state, so half state gives half the rise.
            Assert.Equal(23.1, gradient, 1);
            Assert.Equal(gradient / 2.0, heater.FlowToTemperatureGradient(0.5, air), 9);
        }

        [Fact]
        public void ElectricHeater_LimitsTheOutputToItsMaximalTemperature_AndFindsTheStateForARequest()
        {
            Flow air = Air(0.0, 50.0, 0.1);
            // The second argument is the maximal output temperature, 15 °C in absolute terms. From
            // a 0 °C input, the rise is clipped to 15 K.
            var limited = new ElectricHeater(3000.0, Flows.Helper.ZeroCelsius + 15.0);
            Assert.Equal(15.0, limited.FlowToTemperatureGradient(1.0, air), 9);

            var heater = new ElectricHeater(3000.0);
            double full = heater.FlowToTemperatureGradient(1.0, air);
            // A target a quarter of the full rise above the input gives state 0.25.
            Assert.True(heater.ComputeState(air, air.Temperature() + full / 4.0, out double state));
            Assert.Equal(0.25, state, 9);
            // A target beyond full power cannot be reached: the call returns false and the state
            // is clamped to 1.
            Assert.False(heater.ComputeState(air, air.Temperature() + full + 1.0, out state));
            Assert.Equal(1.0, state);
            // A target below the input needs no heating: the call succeeds with state 0.
            Assert.True(heater.ComputeState(air, air.Temperature() - 1.0, out state));
            Assert.Equal(0.0, state);
        }

        [Fact]
        public void Recuperator_AppliesItsEffectivityToTheSupply_AndBalancesTheExtract()
        {
            Flow supply = Air(-10.0, 80.0, 0.5);
            Flow extract = Air(22.0, 50.0, 0.5);
            Flow supplyOut = (Flow)supply.Clone();
            Flow extractOut = (Flow)extract.Clone();

            // Both sides carry 0.5 m³/s. The outputs are written into the clones, and the inputs
            // are left as they are.
            Recuperator.Apply(0.7, supply, extract, supplyOut, extractOut);

            // The -10 °C supply gains 0.7 of the 32 K difference, ending at 12.4 °C.
            Assert.Equal(-10.0 + 0.7 * 32.0, supplyOut.Temperature() - Flows.Helper.ZeroCelsius, 9);
            double xs = 80.0.HumidityRatioOfMoistAir(Flows.Helper.StandardAtmosphericPressure, supply.Temperature());
            double xe = 50.0.HumidityRatioOfMoistAir(Flows.Helper.StandardAtmosphericPressure, extract.Temperature());
            double gained = supply.DryAirMassFlow() * (Enthalpy(supplyOut.Temperature(), xs) - Enthalpy(supply.Temperature(), xs));
            double given = extract.DryAirMassFlow() * (Enthalpy(extract.Temperature(), xe) - Enthalpy(extractOut.Temperature(), xe));
            // The enthalpy the supply gains equals what the extract gives up, each side taken at
            // its own humidity ratio.
            Assert.Equal(gained, given, 6);
            // The supply keeps its moisture and gets drier relatively; the extract is cooled below
            // its dew point and saturates.
            Assert.Equal(xs, supplyOut.RelativeHumidity().HumidityRatioOfMoistAir(Flows.Helper.StandardAtmosphericPressure, supplyOut.Temperature()), 9);
            Assert.Equal(100.0, extractOut.RelativeHumidity());
        }
    }
}
