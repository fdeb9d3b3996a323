#region Using Directives

using System;

#endregion

namespace LorsaRa.Physics.Flows
{
    /// <summary>
    /// Moist-air relations (psychrometrics) in SI units: temperatures in kelvin, relative
    /// humidity in percent (0 to 100), pressures in pascal, humidity ratio in kg of water per kg
    /// of dry air, enthalpy in J per kg of dry air.
    /// </summary>
    public static partial class Helper
    {
        #region Constants

        /// <summary>Zero degrees Celsius in kelvin.</summary>
        public const double ZeroCelsius = 273.15;

        /// <summary>Standard atmospheric pressure [Pa].</summary>
        public const double StandardAtmosphericPressure = 101325.0;

        /// <summary>Ratio of the molar masses of water vapour and dry air.</summary>
        public const double MolarMassRatio = 0.621945;

        /// <summary>Specific gas constant of dry air [J/(kg K)].</summary>
        public const double DryAirGasConstant = 287.042;

        /// <summary>Specific heat capacity of dry air [J/(kg K)].</summary>
        public const double DryAirThermalCapacity = 1006.0;

        /// <summary>Specific heat capacity of water vapour [J/(kg K)].</summary>
        public const double VaporThermalCapacity = 1860.0;

        /// <summary>Latent heat of evaporation of water at 0 °C [J/kg].</summary>
        public const double EvaporationHeat = 2501000.0;

        #endregion

        #region Methods

        /// <summary>
        /// Saturation pressure of water vapour [Pa] at the given temperature [K], over liquid water
        /// above 0 °C and over ice below (Hyland and Wexler).
        /// </summary>
        public static double SaturationVaporPressure(double temperature)
        {
            double t = temperature;
            double lnP;
            if (t >= ZeroCelsius)
            {
                lnP = -5.8002206e3 / t + 1.3914993 - 4.8640239e-2 * t + 4.1764768e-5 * t * t
                      - 1.4452093e-8 * t * t * t + 6.5459673 * System.Math.Log(t);
            }
            else
            {
                lnP = -5.6745359e3 / t + 6.3925247 - 9.6778430e-3 * t + 6.2215701e-7 * t * t
                      + 2.0747825e-9 * t * t * t - 9.4840240e-13 * t * t * t * t + 4.1635019 * System.Math.Log(t);
            }
            return System.Math.Exp(lnP);
        }

        /// <summary>
        /// Partial pressure of water vapour [Pa] at a relative humidity [%] and temperature [K].
        /// </summary>
        public static double VaporPartialPressure(this double relativeHumidity, double temperature)
        {
            return relativeHumidity / 100.0 * SaturationVaporPressure(temperature);
        }

        /// <summary>
        /// Humidity ratio [kg/kg dry air] of moist air with the given relative humidity [%], at the
        /// given total pressure [Pa] and temperature [K].
        /// </summary>
        public static double HumidityRatioOfMoistAir(this double relativeHumidity, double pressure, double temperature)
        {
            double pv = relativeHumidity.VaporPartialPressure(temperature);
            if (pv >= pressure)
            {
                return double.PositiveInfinity;
            }
            return MolarMassRatio * pv / (pressure - pv);
        }

        /// <summary>
        /// Relative humidity [%] of moist air with the given humidity ratio [kg/kg], at the given
        /// total pressure [Pa] and temperature [K]. Not limited to 100 %.
        /// </summary>
        public static double RelativeHumidityOfMoistAir(this double humidityRatio, double pressure, double temperature)
        {
            double pv = pressure * humidityRatio / (MolarMassRatio + humidityRatio);
            return 100.0 * pv / SaturationVaporPressure(temperature);
        }

        /// <summary>
        /// Specific enthalpy of moist air [J per kg dry air] at the temperature [K] with the
        /// humidity ratio [kg/kg]; zero at 0 °C and dry. The pressure is kept for the callers'
        /// signature: the ideal-gas enthalpy does not depend on it.
        /// </summary>
        public static double EnthalpyOf1kgMoistAir(this double temperature, double humidityRatio, double pressure)
        {
            double t = temperature - ZeroCelsius;
            return DryAirThermalCapacity * t + humidityRatio * (EvaporationHeat + VaporThermalCapacity * t);
        }

        /// <summary>
        /// Specific heat capacity of moist air [J/(kg dry air K)] with the given humidity ratio.
        /// </summary>
        public static double ThermalCapacityOfMoistAir(double humidityRatio)
        {
            return DryAirThermalCapacity + humidityRatio * VaporThermalCapacity;
        }

        /// <summary>
        /// Density [kg/m³] of moist air at the temperature [K], total pressure [Pa] and relative
        /// humidity [%].
        /// </summary>
        public static double DensityOfMoistAir(this double temperature, double pressure, double relativeHumidity)
        {
            double pv = relativeHumidity.VaporPartialPressure(temperature);
            // Dry air and vapour as ideal gases: rho = (p - pv) / (Ra T) + pv / (Rv T).
            return (pressure - pv) / (DryAirGasConstant * temperature) + pv / (461.524 * temperature);
        }

        /// <summary>
        /// Dew-point temperature [K] of air with the given relative humidity [%] at the given
        /// temperature [K]: the temperature at which its vapour pressure saturates.
        /// </summary>
        public static double DewPoint(this double relativeHumidity, double temperature)
        {
            if (relativeHumidity <= 0.0)
            {
                return double.NaN;
            }
            double pv = relativeHumidity.VaporPartialPressure(temperature);
            return DewPointOfVaporPressure(pv);
        }

        /// <summary>
        /// Temperature [K] at which water vapour saturates at the given partial pressure [Pa].
        /// </summary>
        public static double DewPointOfVaporPressure(double vaporPressure)
        {
            // Bisection on the monotonic saturation curve between -100 °C and 200 °C.
            double low = 173.15, high = 473.15;
            for (int i = 0; i < 100; i++)
            {
                double middle = 0.5 * (low + high);
                if (SaturationVaporPressure(middle) < vaporPressure)
                {
                    low = middle;
                }
                else
                {
                    high = middle;
                }
            }
            return 0.5 * (low + high);
        }

        /// <summary>
        /// Relative humidity [%] of air whose humidity ratio [kg/kg] is kept while its temperature
        /// changes from <paramref name="fromTemperature"/> [K] to <paramref name="toTemperature"/> [K];
        /// limited to 100 %.
        /// </summary>
        public static double RelativeHumidityAfterTemperatureChange(double relativeHumidity, double fromTemperature, double toTemperature, double pressure)
        {
            double x = relativeHumidity.HumidityRatioOfMoistAir(pressure, fromTemperature);
            return System.Math.Min(100.0, x.RelativeHumidityOfMoistAir(pressure, toTemperature));
        }

        #endregion
    }
}
