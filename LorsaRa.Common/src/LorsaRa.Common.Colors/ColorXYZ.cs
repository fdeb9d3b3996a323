namespace LorsaRa.Common.Colors
{
    /// <summary>
    /// A colour as CIE 1931 XYZ (D65 white, Y of white = 1), also given as chromaticity x, y with
    /// the luminance Y.
    /// </summary>
    public struct ColorXYZ : IColor, IColorScRGB
    {
        #region Properties

        public static readonly IColorComponent XComponent = new ColorComponentDescription("X", "CIE X", 0.0, 1.0, 0.0, WhiteX, 3);
        public static readonly IColorComponent YComponent = new ColorComponentDescription("Y", "Luminance", 0.0, 1.0, 3);
        public static readonly IColorComponent ZComponent = new ColorComponentDescription("Z", "CIE Z", 0.0, 1.1, 0.0, WhiteZ, 3);
        public static readonly IColorComponent ChromaticityXComponent = new ColorComponentDescription("x", "Chromaticity x", 0.0, 1.0, 0.0, 0.8, 3);
        public static readonly IColorComponent ChromaticityYComponent = new ColorComponentDescription("y", "Chromaticity y", 0.0, 1.0, 0.0, 0.9, 3);

        /// <summary>X, Y and Z of the D65 white.</summary>
        internal const double WhiteX = 0.95047, WhiteY = 1.0, WhiteZ = 1.08883;

        public double X { get; set; }

        /// <summary>Luminance.</summary>
        public double Y { get; set; }

        public double Z { get; set; }

        /// <summary>x = X / (X + Y + Z); black has the chromaticity of white.</summary>
        public double ChromaticityX
        {
            get
            {
                var sum = X + Y + Z;
                return sum > 0.0 ? X / sum : WhiteChromaticityX;
            }
            set { SetChromaticity(value, ChromaticityY); }
        }

        /// <summary>y = Y / (X + Y + Z); setting it keeps x and the luminance Y.</summary>
        public double ChromaticityY
        {
            get
            {
                var sum = X + Y + Z;
                return sum > 0.0 ? Y / sum : WhiteChromaticityY;
            }
            set { SetChromaticity(ChromaticityX, value); }
        }

        public ColorScRGB ColorScRGB
        {
            get
            {
                return new ColorScRGB(
                     3.2404542 * X - 1.5371385 * Y - 0.4985314 * Z,
                    -0.9692660 * X + 1.8760108 * Y + 0.0415560 * Z,
                     0.0556434 * X - 0.2040259 * Y + 1.0572252 * Z);
            }
            set
            {
                X = XComponent.Clamp(0.4124564 * value.R + 0.3575761 * value.G + 0.1804375 * value.B);
                Y = YComponent.Clamp(0.2126729 * value.R + 0.7151522 * value.G + 0.0721750 * value.B);
                Z = ZComponent.Clamp(0.0193339 * value.R + 0.1191920 * value.G + 0.9503041 * value.B);
            }
        }

        private const double WhiteChromaticityX = WhiteX / (WhiteX + WhiteY + WhiteZ);
        private const double WhiteChromaticityY = WhiteY / (WhiteX + WhiteY + WhiteZ);

        #endregion

        #region Methods

        public ColorScRGB ToScRGB() => ColorScRGB;

        private void SetChromaticity(double x, double y)
        {
            if (y <= 0.0)
            {
                X = 0.0;
                Z = 0.0;
                return;
            }
            X = x * Y / y;
            Z = (1.0 - x - y) * Y / y;
        }

        /// <summary>The CIE lightness L* (0..100) of a luminance relative to white.</summary>
        internal static double Lightness(double relativeY)
        {
            return relativeY > Epsilon ? 116.0 * System.Math.Cbrt(relativeY) - 16.0 : Kappa * relativeY;
        }

        /// <summary>The luminance relative to white of a lightness L*.</summary>
        internal static double RelativeLuminance(double lightness)
        {
            return lightness > Kappa * Epsilon ? System.Math.Pow((lightness + 16.0) / 116.0, 3.0) : lightness / Kappa;
        }

        /// <summary>(6/29)³ and (29/3)³ of the CIE lightness formula.</summary>
        internal const double Epsilon = 216.0 / 24389.0, Kappa = 24389.0 / 27.0;

        #endregion
    }
}
