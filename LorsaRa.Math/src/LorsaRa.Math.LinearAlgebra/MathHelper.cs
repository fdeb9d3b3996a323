namespace LorsaRa.Math.LinearAlgebra
{
    /// <summary>
    /// Common fractions of π.
    /// </summary>
    public static class MathHelper
    {
        public const double PIOver2 = System.Math.PI / 2;

        public const double PIOver4 = System.Math.PI / 4;
    }
}
