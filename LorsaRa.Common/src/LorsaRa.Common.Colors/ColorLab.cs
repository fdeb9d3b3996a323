/*
 * Holds a colour as CIE L*a*b* and converts to and from linear ColorScRGB by way of ColorXYZ,
 * using its white point and its Epsilon and Kappa constants. Chroma and hue angle are polar views
 * of a* and b*, not stored values. Setting either one rewrites a* and b* through SetPolar while
 * keeping the other. The setter clamps L*, a* and b* with the component descriptions.
 */
namespace LorsaRa.Common.Colors
{
    /// <summary>
    /// A colour as CIE L*a*b* (D65 white), also given as chroma C*ab and hue angle h°ab.
    /// </summary>
    public struct ColorLab : IColor, IColorScRGB
    {
        #region Properties

        public static readonly IColorComponent CIE_LComponent = new ColorComponentDescription("L*", "Lightness", 0.0, 100.0, 1);
        public static readonly IColorComponent CIE_aComponent = new ColorComponentDescription("a*", "Green - red", -128.0, 128.0, -100.0, 100.0, 1);
        public static readonly IColorComponent CIE_bComponent = new ColorComponentDescription("b*", "Blue - yellow", -128.0, 128.0, -110.0, 100.0, 1);
        public static readonly IColorComponent CIE_CabComponent = new ColorComponentDescription("C*ab", "Chroma", 0.0, 182.0, 0.0, 140.0, 1);
        public static readonly IColorComponent CIE_HabDegComponent = new ColorComponentDescription("h°ab", "Hue angle", 0.0, 360.0, 1);

        public double CIE_L { get; set; }

        public double CIE_a { get; set; }

        public double CIE_b { get; set; }

        /// <summary>Chroma, √(a*² + b*²); setting it keeps the hue angle.</summary>
        public double CIE_Cab
        {
            get { return System.Math.Sqrt(CIE_a * CIE_a + CIE_b * CIE_b); }
            // For a grey (a* = b* = 0), the hue angle reads 0, so a new chroma is laid along +a*.
            set { SetPolar(value, CIE_HabDeg); }
        }

        /// <summary>Hue angle in degrees, 0..360; setting it keeps the chroma.</summary>
        public double CIE_HabDeg
        {
            get { return HueDegrees(CIE_a, CIE_b); }
            set { SetPolar(CIE_Cab, value); }
        }

        public ColorScRGB ColorScRGB
        {
            get
            {
                var fy = (CIE_L + 16.0) / 116.0;
                var fx = fy + CIE_a / 500.0;
                var fz = fy - CIE_b / 200.0;
                return new ColorXYZ
                {
                    X = FInverse(fx) * ColorXYZ.WhiteX,
                    Y = ColorXYZ.RelativeLuminance(CIE_L) * ColorXYZ.WhiteY,
                    Z = FInverse(fz) * ColorXYZ.WhiteZ,
                }.ColorScRGB;
            }
            set
            {
                // Example: the white point gives fx = fy = fz = 1, hence L* 100, a* 0 and b* 0.
                var xyz = new ColorXYZ { ColorScRGB = value };
                var fx = F(xyz.X / ColorXYZ.WhiteX);
                var fy = F(xyz.Y / ColorXYZ.WhiteY);
                var fz = F(xyz.Z / ColorXYZ.WhiteZ);
                CIE_L = CIE_LComponent.Clamp(116.0 * fy - 16.0);
                CIE_a = CIE_aComponent.Clamp(500.0 * (fx - fy));
                CIE_b = CIE_bComponent.Clamp(200.0 * (fy - fz));
            }
        }

        #endregion

        #region Methods

        public ColorScRGB ToScRGB() => ColorScRGB;

        /// <summary>The angle of (a, b) in degrees, 0..360.</summary>
        internal static double HueDegrees(double a, double b)
        {
            // Atan2 returns −180..180, so negative angles are shifted: a 0, b −1 gives −90,
            // returned as 270.
            var degrees = System.Math.Atan2(b, a) * 180.0 / System.Math.PI;
            return degrees < 0.0 ? degrees + 360.0 : degrees;
        }

        private void SetPolar(double chroma, double hueDegrees)
        {
            var radians = hueDegrees * System.Math.PI / 180.0;
            CIE_a = chroma * System.Math.Cos(radians);
            CIE_b = chroma * System.Math.Sin(radians);
        }

        private static double F(double t)
        {
            // Above Epsilon this is the cube root; below it, a straight-line segment replaces the
            // cube root near zero.
            return t > ColorXYZ.Epsilon ? System.Math.Cbrt(t) : (ColorXYZ.Kappa * t + 16.0) / 116.0;
        }

        private static double FInverse(double f)
        {
            // Mirrors F: the cube is kept above Epsilon, otherwise the straight segment is
            // inverted.
            var t = f * f * f;
            return t > ColorXYZ.Epsilon ? t : (116.0 * f - 16.0) / ColorXYZ.Kappa;
        }

        #endregion
    }
}
