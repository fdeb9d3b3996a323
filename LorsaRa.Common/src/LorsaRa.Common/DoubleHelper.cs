namespace LorsaRa.Common
{
    /// <summary>
    /// Comparisons of doubles with a tolerance.
    /// </summary>
    public static class DoubleHelper
    {
        /// <summary>Default tolerance.</summary>
        public const double Epsilon = 1E-9;

        /// <summary>True when the two values differ by at most <paramref name="tolerance"/>.</summary>
        public static bool Equal(double a, double b, double tolerance = Epsilon)
        {
            if (a == b)
            {
                return true;
            }
            return System.Math.Abs(a - b) <= tolerance;
        }
    }
}
