// Stand-in for the outside rotary-wheel (RV) recuperator calculation behind AlvoNor.Service
// (ComputationType RV). Not the vendor's engine: a small counter-flow ε-NTU model of a wheel of
// the given diameter (m), working from the given streams only.
using System;

namespace RV
{
    /// <summary>
    /// Rotary heat wheel. Temperatures in K, volume flows in m³/s, relative humidity in %, pressure
    /// in Pa, efficiencies in %.
    /// </summary>
    public static class RotaryWheelCalculator
    {
        /// <summary>
        /// Transfer units of the matrix at 1 m/s face velocity, for wave heights 0 (lowest) to 3.
        /// </summary>
        private static readonly double[] UnitsAtOneMeterPerSecond = { 9.0, 8.0, 7.0, 6.0 };

        /// <summary>
        /// Share of the face area that is matrix (the hub and the frame take the rest).
        /// </summary>
        public const double MatrixShare = 0.9;

        /// <summary>
        /// Share of the matrix taken by the purge sector when there is one.
        /// </summary>
        public const double PurgeShare = 0.05;

        /// <summary>
        /// Share of the flows that leaks across an unsealed (Sealing 0) wheel.
        /// </summary>
        public const double Leakage = 0.03;

        /// <summary>
        /// Computes both outlet states. Enthalpic (hygroscopic) wheels move moisture with 85 % of
        /// the temperature effectiveness, and at least what condenses on the cold matrix; others
        /// move only what condenses. Neither outlet holds more than saturation; the rest drains.
        /// </summary>
        public static void Compute(double diameter, bool purge, byte enthalpic, byte waveHeight, byte sealing,
            double atmosphericPressure, double warmVolumeFlow, double warmTemperature, double warmHumidity,
            double coldVolumeFlow, double coldTemperature, double coldHumidity,
            out double warmOutTemperature, out double warmOutHumidity, out double coldOutTemperature, out double coldOutHumidity,
            out double efficiency, out double humidityEfficiency, out double efficiencyDry)
        {
            if (!(diameter > 0) || !(warmVolumeFlow > 0) || !(coldVolumeFlow > 0) || !(atmosphericPressure > 0))
                throw new ArgumentException("RV: wheel diameter, both air flows and the pressure must be positive.");
            if (!(warmTemperature > 0) || !(coldTemperature > 0))
                throw new ArgumentException("RV: temperatures must be given in kelvin.");

            double matrix = Math.PI * diameter * diameter / 4.0 * MatrixShare * (purge ? 1.0 - PurgeShare : 1.0);
            double velocity = (warmVolumeFlow + coldVolumeFlow) / matrix;
            double ntu = UnitsAtOneMeterPerSecond[Math.Min((int)waveHeight, UnitsAtOneMeterPerSecond.Length - 1)] / velocity;
            double cMin = Math.Min(warmVolumeFlow, coldVolumeFlow);
            double cr = cMin / Math.Max(warmVolumeFlow, coldVolumeFlow);
            double effectiveness = cr >= 0.999999
                ? ntu / (1.0 + ntu)
                : (1.0 - Math.Exp(-ntu * (1.0 - cr))) / (1.0 - cr * Math.Exp(-ntu * (1.0 - cr)));
            if (sealing == 0)
                effectiveness *= 1.0 - Leakage;

            double span = warmTemperature - coldTemperature;
            coldOutTemperature = coldTemperature + effectiveness * cMin / coldVolumeFlow * span;
            warmOutTemperature = warmTemperature - effectiveness * cMin / warmVolumeFlow * span;

            double warmMoisture = Moisture(warmTemperature, warmHumidity, atmosphericPressure);
            double coldMoisture = Moisture(coldTemperature, coldHumidity, atmosphericPressure);
            double moistureEffectiveness = enthalpic != 0 ? 0.85 * effectiveness : 0.0;
            // Moisture above saturation at the cold inlet condenses on the matrix and is taken up
            // by the supply air, with or without sorption.
            if (warmMoisture > SaturationMoisture(coldTemperature, atmosphericPressure))
                moistureEffectiveness = Math.Max(moistureEffectiveness, effectiveness * (warmMoisture - SaturationMoisture(coldTemperature, atmosphericPressure)) / (warmMoisture - coldMoisture));
            double moistureSpan = warmMoisture - coldMoisture;
            double coldOutMoisture = Math.Min(coldMoisture + moistureEffectiveness * cMin / coldVolumeFlow * moistureSpan, SaturationMoisture(coldOutTemperature, atmosphericPressure));
            double warmOutMoisture = Math.Min(warmMoisture - moistureEffectiveness * cMin / warmVolumeFlow * moistureSpan, SaturationMoisture(warmOutTemperature, atmosphericPressure));

            coldOutHumidity = RelativeHumidity(coldOutTemperature, coldOutMoisture, atmosphericPressure);
            warmOutHumidity = RelativeHumidity(warmOutTemperature, warmOutMoisture, atmosphericPressure);

            efficiency = span == 0 ? 0 : (coldOutTemperature - coldTemperature) / span * 100.0;
            efficiencyDry = effectiveness * cMin / coldVolumeFlow * 100.0;
            humidityEfficiency = moistureSpan == 0 ? 0 : (coldOutMoisture - coldMoisture) / moistureSpan * 100.0;
        }

        private static double SaturationPressure(double temperature)
        {
            double celsius = temperature - 273.15;
            return 611.2 * Math.Exp(17.62 * celsius / (243.12 + celsius));
        }

        private static double SaturationMoisture(double temperature, double pressure)
        {
            return Moisture(temperature, 100.0, pressure);
        }

        private static double Moisture(double temperature, double relativeHumidity, double pressure)
        {
            double pv = relativeHumidity / 100.0 * SaturationPressure(temperature);
            return 0.622 * pv / (pressure - pv);
        }

        /// <summary>
        /// Relative humidity of the moisture at the temperature.
        /// </summary>
        private static double RelativeHumidity(double temperature, double moisture, double pressure)
        {
            double pv = moisture * pressure / (0.622 + moisture);
            return pv / SaturationPressure(temperature) * 100.0;
        }
    }
}
