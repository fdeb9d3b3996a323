namespace LorsaRa.Math
{
    /// <summary>
    /// Conversion factors.
    /// </summary>
    public static class MathConstants
    {
        /// <summary>Metres in a millimetre.</summary>
        public const double MillimeterToMeterFactor = 1e-3;
    }

    /// <summary>
    /// Angle conversions.
    /// </summary>
    public static class AngleHelper
    {
        public static double DegreeToRadian(double degrees) => degrees * System.Math.PI / 180;

        public static double RadianToDegree(double radians) => radians * 180 / System.Math.PI;
    }
}
