/*
 * Checks the moist-air helper functions against reference values for air at 20 °C and 50 percent.
 * It also checks the dew point, saturation over ice below freezing, and the change in relative
 * humidity when air is cooled or heated.
 */
using LorsaRa.Physics.Flows;

namespace LorsaRa.Physics.Tests
{
    public class MoistAirTests
    {
        /// <summary>
        /// 20 °C in kelvin.
        /// </summary>
        private const double T20 = 293.15;

        [Fact]
        public void AirAt20CelsiusAnd50Percent_HasKnownHumidityRatioAndEnthalpy()
        {
            double x = 50.0.HumidityRatioOfMoistAir(Flows.Helper.StandardAtmosphericPressure, T20);
            double h = T20.EnthalpyOf1kgMoistAir(x, Flows.Helper.StandardAtmosphericPressure);

            Assert.Equal(2339.0, Flows.Helper.SaturationVaporPressure(T20), 0);
            Assert.Equal(0.00726, x, 5);
            Assert.Equal(38.55, h / 1000.0, 2);
            // Converting the humidity ratio back gives the 50 percent it started from.
            Assert.Equal(50.0, x.RelativeHumidityOfMoistAir(Flows.Helper.StandardAtmosphericPressure, T20), 9);
            Assert.Equal(1.199, T20.DensityOfMoistAir(Flows.Helper.StandardAtmosphericPressure, 50.0), 3);
        }

        [Fact]
        public void DewPoint_OfAirAt20CelsiusAnd50Percent_IsWhereItsVapourSaturates()
        {
            double dewPoint = 50.0.DewPoint(T20);

            Assert.Equal(9.3, dewPoint - Flows.Helper.ZeroCelsius, 1);
            // At 1e5 Pa, the same vapour content reaches exactly 100 percent at the dew point, so
            // the round trip also holds at another pressure.
            Assert.Equal(100.0, 50.0.HumidityRatioOfMoistAir(1e5, T20).RelativeHumidityOfMoistAir(1e5, dewPoint), 6);
        }

        [Fact]
        public void SaturationOverIce_BelowFreezing_IsLowerThanOverWater()
        {
            // -10 °C: 259.9 Pa over ice (Hyland and Wexler); over supercooled water it would be 286.5 Pa.
            Assert.Equal(259.9, Flows.Helper.SaturationVaporPressure(263.15), 1);
        }

        [Fact]
        public void Cooling_BelowTheDewPoint_LimitsRelativeHumidityTo100Percent()
        {
            // Cooling to 5 °C passes the 9.3 °C dew point and is capped at 100 percent; heating to
            // 30 °C lowers it to about 27.5 percent.
            Assert.Equal(100.0, Flows.Helper.RelativeHumidityAfterTemperatureChange(50.0, T20, 278.15, Flows.Helper.StandardAtmosphericPressure));
            Assert.Equal(27.5, Flows.Helper.RelativeHumidityAfterTemperatureChange(50.0, T20, 303.15, Flows.Helper.StandardAtmosphericPressure), 1);
        }
    }
}
