// Stand-in for the outside Heatex plate heat-exchanger calculation behind AlvoNor.Service
// (ComputationType Heatex). Not the vendor's engine: a small cross-flow ε-NTU model of a plate
// pack with TotalWidth × TotalWidth plates (m) and NumberOfSteps plates, working from the given
// streams only.
using System;

namespace Heatex
{
    /// <summary>
    /// Cross-flow plate exchanger, both streams unmixed. Temperatures in K, mass flows in kg/s,
    /// moisture in kg water per kg dry air, pressure in Pa, efficiencies in %.
    /// </summary>
    public static class HeatexCalculator
    {
        /// <summary>
        /// Overall heat transfer coefficient of an air-to-air plate, W/(m² K).
        /// </summary>
        public const double PlateU = 25.0;

        public const double AirSpecificHeat = 1006.0;
        public const double VapourSpecificHeat = 1860.0;
        public const double LatentHeat = 2.5e6;

        /// <summary>
        /// Computes both outlet states. The warm stream dries down to saturation at its outlet
        /// temperature; the heat of the water condensed there goes, by the same effectiveness, to
        /// the cold stream and the rest back to the warm stream, the cold stream leaving no warmer
        /// than the warm inlet; the "without condensation" efficiencies leave it out.
        /// </summary>
        public static void Compute(double totalWidth, double numberOfPlates, double atmosphericPressure,
            double warmMassFlow, double warmTemperature, double warmMoisture,
            double coldMassFlow, double coldTemperature, double coldMoisture,
            out double warmOutTemperature, out double warmOutMoisture, out double coldOutTemperature,
            out double warmEfficiency, out double warmEfficiencyDry, out double coldEfficiency, out double coldEfficiencyDry)
        {
            if (!(totalWidth > 0) || !(numberOfPlates > 0) || !(warmMassFlow > 0) || !(coldMassFlow > 0) || !(atmosphericPressure > 0))
                throw new ArgumentException("Heatex: plate size, plate count, both air flows and the pressure must be positive.");
            if (!(warmTemperature > 0) || !(coldTemperature > 0))
                throw new ArgumentException("Heatex: temperatures must be given in kelvin.");

            double cWarm = warmMassFlow * (AirSpecificHeat + warmMoisture * VapourSpecificHeat);
            double cCold = coldMassFlow * (AirSpecificHeat + coldMoisture * VapourSpecificHeat);
            double cMin = Math.Min(cWarm, cCold);
            double cr = cMin / Math.Max(cWarm, cCold);
            double area = totalWidth * totalWidth * numberOfPlates;
            double ntu = PlateU * area / cMin;
            double effectiveness = 1.0 - Math.Exp(Math.Pow(ntu, 0.22) / cr * (Math.Exp(-cr * Math.Pow(ntu, 0.78)) - 1.0));

            double dryHeat = effectiveness * cMin * (warmTemperature - coldTemperature);
            double warmOutDry = warmTemperature - dryHeat / cWarm;
            double coldOutDry = coldTemperature + dryHeat / cCold;

            // Condensation on the warm side below its dew point.
            warmOutMoisture = Math.Min(warmMoisture, SaturationMoisture(warmOutDry, atmosphericPressure));
            double condensateHeat = warmMassFlow * (warmMoisture - warmOutMoisture) * LatentHeat;
            // The cold stream takes the dry heat and its share of the condensate's, at most what
            // warms it to the warm inlet; the warm stream gives that heat less its condensate's.
            double heat = Math.Min(dryHeat + effectiveness * condensateHeat, cCold * (warmTemperature - coldTemperature));
            coldOutTemperature = coldTemperature + heat / cCold;
            warmOutTemperature = warmTemperature - (heat - condensateHeat) / cWarm;

            double span = warmTemperature - coldTemperature;
            warmEfficiency = span == 0 ? 0 : (warmTemperature - warmOutTemperature) / span * 100.0;
            warmEfficiencyDry = span == 0 ? 0 : (warmTemperature - warmOutDry) / span * 100.0;
            coldEfficiency = span == 0 ? 0 : (coldOutTemperature - coldTemperature) / span * 100.0;
            coldEfficiencyDry = span == 0 ? 0 : (coldOutDry - coldTemperature) / span * 100.0;
        }

        /// <summary>
        /// Moisture of saturated air (Magnus formula over water), kg/kg.
        /// </summary>
        public static double SaturationMoisture(double temperature, double pressure)
        {
            double celsius = temperature - 273.15;
            double ps = 611.2 * Math.Exp(17.62 * celsius / (243.12 + celsius));
            return 0.622 * ps / (pressure - ps);
        }
    }
}
