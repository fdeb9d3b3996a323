/*
 * Holds a colour as CIE L*u*v* and converts to and from linear ColorScRGB by way of ColorXYZ,
 * using the u′ and v′ of its white point. Chroma and hue angle are polar views of u* and v*.
 * Setting either one rewrites them through SetPolar while keeping the other, and hue angles use
 * ColorLab.HueDegrees. Black is handled separately in both directions, because both formulas
 * divide by values that are zero there.
 */
namespace LorsaRa.Common.Colors
{
    /// <summary>
    /// A colour as CIE L*u*v* (D65 white), also given as chroma C*uv and hue angle h°uv.
    /// </summary>
    public struct ColorLuv : IColor, IColorScRGB
    {
        #region Properties

        public static readonly IColorComponent CIE_LComponent = new ColorComponentDescription("L*", "Lightness", 0.0, 100.0, 1);
        public static readonly IColorComponent CIE_uComponent = new ColorComponentDescription("u*", "Green - red", -200.0, 200.0, -85.0, 175.0, 1);
        public static readonly IColorComponent CIE_vComponent = new ColorComponentDescription("v*", "Blue - yellow", -200.0, 200.0, -135.0, 110.0, 1);
        public static readonly IColorComponent CIE_CuvComponent = new ColorComponentDescription("C*uv", "Chroma", 0.0, 283.0, 0.0, 180.0, 1);
        public static readonly IColorComponent CIE_HuvDegComponent = new ColorComponentDescription("h°uv", "Hue angle", 0.0, 360.0, 1);

        public double CIE_L { get; set; }

        public double CIE_u { get; set; }

        public double CIE_v { get; set; }

        /// <summary>Chroma, √(u*² + v*²); setting it keeps the hue angle.</summary>
        public double CIE_Cuv
        {
            get { return System.Math.Sqrt(CIE_u * CIE_u + CIE_v * CIE_v); }
            // When u* = v* = 0, the hue angle reads 0, so a new chroma is laid along +u*.
            set { SetPolar(value, CIE_HuvDeg); }
        }

        /// <summary>Hue angle in degrees, 0..360; setting it keeps the chroma.</summary>
        public double CIE_HuvDeg
        {
            get { return ColorLab.HueDegrees(CIE_u, CIE_v); }
            set { SetPolar(CIE_Cuv, value); }
        }

        public ColorScRGB ColorScRGB
        {
            get
            {
                // L* at or below zero returns black directly, which also avoids dividing by 13·L*
                // below.
                if (CIE_L <= 0.0)
                {
                    return new ColorScRGB(0.0, 0.0, 0.0);
                }
                // u′ and v′ are recovered by undoing the 13·L* scaling and adding back the white's
                // u′ and v′.
                var u = CIE_u / (13.0 * CIE_L) + WhiteU;
                var v = CIE_v / (13.0 * CIE_L) + WhiteV;
                var y = ColorXYZ.RelativeLuminance(CIE_L) * ColorXYZ.WhiteY;
                // X and Z are rebuilt from Y and the chromaticity u′, v′.
                return new ColorXYZ
                {
                    X = y * 9.0 * u / (4.0 * v),
                    Y = y,
                    Z = y * (12.0 - 3.0 * u - 20.0 * v) / (4.0 * v),
                }.ColorScRGB;
            }
            set
            {
                var xyz = new ColorXYZ { ColorScRGB = value };
                var l = CIE_LComponent.Clamp(ColorXYZ.Lightness(xyz.Y / ColorXYZ.WhiteY));
                // The denominator is zero for black; u* and v* are then set to 0.
                var denominator = xyz.X + 15.0 * xyz.Y + 3.0 * xyz.Z;
                CIE_L = l;
                if (denominator <= 0.0)
                {
                    CIE_u = 0.0;
                    CIE_v = 0.0;
                    return;
                }
                // Example: for the white point, 4X/denominator equals WhiteU, so u* is 0, and
                // likewise v*.
                CIE_u = CIE_uComponent.Clamp(13.0 * l * (4.0 * xyz.X / denominator - WhiteU));
                CIE_v = CIE_vComponent.Clamp(13.0 * l * (9.0 * xyz.Y / denominator - WhiteV));
            }
        }

        /// <summary>u′ and v′ of the D65 white.</summary>
        private const double WhiteDenominator = ColorXYZ.WhiteX + 15.0 * ColorXYZ.WhiteY + 3.0 * ColorXYZ.WhiteZ;
        private const double WhiteU = 4.0 * ColorXYZ.WhiteX / WhiteDenominator;
        private const double WhiteV = 9.0 * ColorXYZ.WhiteY / WhiteDenominator;

        #endregion

        #region Methods

        public ColorScRGB ToScRGB() => ColorScRGB;

        /// <summary>
        /// Same polar-to-Cartesian step as ColorLab.SetPolar, applied to u* and v*.
        /// </summary>
        private void SetPolar(double chroma, double hueDegrees)
        {
            var radians = hueDegrees * System.Math.PI / 180.0;
            CIE_u = chroma * System.Math.Cos(radians);
            CIE_v = chroma * System.Math.Sin(radians);
        }

        #endregion
    }
}
