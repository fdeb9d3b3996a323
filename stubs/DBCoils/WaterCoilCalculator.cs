// Stand-in for the outside DBCoils water-coil calculation behind AlvoNor.Service (ComputationType
// DBCoils). Not the vendor's engine: a small finned-tube coil model (heat balance with a
// counter-flow ε-NTU, Darcy water-side pressure drop), working from the given coil and streams.
using System;

namespace DBCoils
{
    /// <summary>
    /// Finned-tube water coil. Temperatures in °C, air flow in m³/s, humidity in %, coil width in
    /// m, fin pitch in mm, capacity in W, pressure drops in Pa, water flow in m³/s, speed in m/s.
    /// </summary>
    public static class WaterCoilCalculator
    {
        public const double TubePitch = 0.025;
        public const double RowDepth = 0.022;
        public const double TubeInnerDiameter = 0.0095;
        public const double AirSideU = 35.0;
        public const double AirDensity = 1.2;
        public const double AirSpecificHeat = 1006.0;
        public const double WaterDensity = 1000.0;
        public const double WaterSpecificHeat = 4186.0;
        public const double WaterViscosity = 0.0006;

        /// <summary>
        /// Water speed in the tubes when no outlet temperature is asked for.
        /// </summary>
        public const double DesignWaterSpeed = 1.0;

        /// <summary>
        /// Rates the coil. With a finite water outlet temperature the water flow is found that
        /// gives it; otherwise the water runs at the design speed. Sensible heat only: the air
        /// keeps its moisture, its relative humidity follows its temperature (capped at 100 %).
        /// </summary>
        public static void Compute(double rows, double tubes, double finPitch, double circuits, double width,
            double airTemperature, double airHumidity, double airVolumeFlow, double waterInTemperature, double waterOutTemperature,
            out double capacity, out double airPressureDrop, out double airOutTemperature, out double airOutHumidity,
            out double waterOutTemperatureResult, out double waterVolumeFlow, out double waterSpeed, out double waterPressureDrop)
        {
            if (!(rows > 0) || !(tubes > 0) || !(finPitch > 0) || !(circuits > 0) || !(width > 0) || !(airVolumeFlow > 0))
                throw new ArgumentException("DBCoils: rows, tubes, fin pitch, circuits, width and air flow must be positive.");
            if (double.IsNaN(airTemperature) || double.IsNaN(waterInTemperature))
                throw new ArgumentException("DBCoils: air and water inlet temperatures are needed.");

            double faceArea = width * tubes * TubePitch;
            double faceVelocity = airVolumeFlow / faceArea;
            double surface = faceArea * rows * (2.0 * RowDepth / (finPitch / 1000.0) + Math.PI * 0.01 / TubePitch);
            double ua = AirSideU * surface;
            double cAir = airVolumeFlow * AirDensity * AirSpecificHeat;
            double flowArea = circuits * Math.PI * TubeInnerDiameter * TubeInnerDiameter / 4.0;

            double cWater;
            double span = waterInTemperature - airTemperature;
            if (!double.IsNaN(waterOutTemperature) && waterOutTemperature != waterInTemperature && Math.Sign(waterInTemperature - waterOutTemperature) == Math.Sign(span))
                cWater = SolveWaterCapacity(ua, cAir, span, waterInTemperature - waterOutTemperature);
            else
                cWater = DesignWaterSpeed * flowArea * WaterDensity * WaterSpecificHeat;

            capacity = Effectiveness(ua, cAir, cWater) * Math.Min(cAir, cWater) * span;
            airOutTemperature = airTemperature + capacity / cAir;
            waterOutTemperatureResult = waterInTemperature - capacity / cWater;
            waterVolumeFlow = cWater / (WaterDensity * WaterSpecificHeat);
            waterSpeed = waterVolumeFlow / flowArea;

            double moisture = Moisture(airTemperature, airHumidity);
            airOutHumidity = Math.Min(100.0, 100.0 * moisture / Moisture(airOutTemperature, 100.0));
            airPressureDrop = 6.0 * rows * Math.Pow(faceVelocity, 1.7) * (2.0 / finPitch);

            double reynolds = WaterDensity * waterSpeed * TubeInnerDiameter / WaterViscosity;
            double friction = reynolds < 2300 ? 64.0 / reynolds : 0.3164 / Math.Pow(reynolds, 0.25);
            double circuitLength = tubes * rows / circuits * width;
            waterPressureDrop = friction * circuitLength / TubeInnerDiameter * WaterDensity * waterSpeed * waterSpeed / 2.0;
        }

        private static double Effectiveness(double ua, double c1, double c2)
        {
            double cMin = Math.Min(c1, c2);
            double cr = cMin / Math.Max(c1, c2);
            double ntu = ua / cMin;
            if (cr >= 0.999999)
                return ntu / (1.0 + ntu);
            return (1.0 - Math.Exp(-ntu * (1.0 - cr))) / (1.0 - cr * Math.Exp(-ntu * (1.0 - cr)));
        }

        /// <summary>
        /// Water capacity rate at which the water cools (or warms) by waterDrop, by bisection.
        /// </summary>
        private static double SolveWaterCapacity(double ua, double cAir, double span, double waterDrop)
        {
            double low = 1e-3, high = 1e7;
            for (int i = 0; i < 200; i++)
            {
                double mid = Math.Sqrt(low * high);
                double drop = Effectiveness(ua, cAir, mid) * Math.Min(cAir, mid) * span / mid;
                if (Math.Abs(drop) > Math.Abs(waterDrop))
                    low = mid;
                else
                    high = mid;
            }
            return Math.Sqrt(low * high);
        }

        private static double Moisture(double celsius, double relativeHumidity)
        {
            double pv = relativeHumidity / 100.0 * 611.2 * Math.Exp(17.62 * celsius / (243.12 + celsius));
            return 0.622 * pv / (101325.0 - pv);
        }
    }
}
