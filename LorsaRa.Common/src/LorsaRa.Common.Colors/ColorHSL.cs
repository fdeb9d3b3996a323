/*
 * Holds a colour as hue, saturation and lightness of gamma-encoded sRGB channels, and converts to
 * and from linear ColorScRGB. ColorSRGB.ToEncoded and ToLinear are applied at the edges of each
 * conversion. Reading ColorScRGB builds the channels with the HSL-to-RGB ramp in HueToChannel.
 * Writing it derives H, S and L from the largest and smallest channel, clamped by the component
 * descriptions.
 */
namespace LorsaRa.Common.Colors
{
    /// <summary>
    /// A colour as hue, saturation and lightness of its sRGB values; the hue is given both as a
    /// fraction of the circle (<see cref="H"/>) and in degrees (<see cref="HDeg"/>).
    /// </summary>
    public struct ColorHSL : IColor, IColorScRGB
    {
        #region Properties

        public static readonly IColorComponent HComponent = new ColorComponentDescription("H", "Hue", 0.0, 1.0, 3);
        public static readonly IColorComponent HDegComponent = new ColorComponentDescription("H°", "Hue in degrees", 0.0, 360.0, 1);
        public static readonly IColorComponent SComponent = new ColorComponentDescription("S", "Saturation", 0.0, 1.0, 3);
        public static readonly IColorComponent LComponent = new ColorComponentDescription("L", "Lightness", 0.0, 1.0, 3);

        /// <summary>Hue, 0..1 around the circle starting at red.</summary>
        public double H { get; set; }

        /// <summary>Hue in degrees, 0..360.</summary>
        public double HDeg
        {
            // Example: H 0.5 reads as 180°, and setting 90° stores H 0.25.
            get { return H * 360.0; }
            set { H = value / 360.0; }
        }

        /// <summary>Saturation, 0..1.</summary>
        public double S { get; set; }

        /// <summary>Lightness, 0 (black) .. 1 (white).</summary>
        public double L { get; set; }

        public ColorScRGB ColorScRGB
        {
            get
            {
                double r, g, b;
                // Zero saturation is grey: every channel equals the lightness, whatever the hue.
                if (S == 0.0)
                {
                    r = g = b = L;
                }
                else
                {
                    // q is the highest channel value and p the lowest. For example, L 0.25 with S
                    // 1 gives q 0.5 and p 0, and L 0.75 with S 1 gives q 1 and p 0.5.
                    var q = L < 0.5 ? L * (1.0 + S) : L + S - L * S;
                    var p = 2.0 * L - q;
                    // Red, green and blue sample the ramp a third of the circle apart.
                    r = HueToChannel(p, q, H + 1.0 / 3.0);
                    g = HueToChannel(p, q, H);
                    b = HueToChannel(p, q, H - 1.0 / 3.0);
                }
                return new ColorScRGB(ColorSRGB.ToLinear(r), ColorSRGB.ToLinear(g), ColorSRGB.ToLinear(b));
            }
            set
            {
                // Channels are encoded first, so H, S and L describe the encoded sRGB values and
                // round-trip with the getter.
                var r = ColorSRGB.ToEncoded(value.R);
                var g = ColorSRGB.ToEncoded(value.G);
                var b = ColorSRGB.ToEncoded(value.B);
                var max = System.Math.Max(r, System.Math.Max(g, b));
                var min = System.Math.Min(r, System.Math.Min(g, b));
                var d = max - min;

                L = LComponent.Clamp((max + min) / 2.0);
                if (d == 0.0)
                {
                    // Grey has no hue; the hue is kept so that an editor does not jump.
                    S = 0.0;
                    return;
                }
                // Example: max 1 and min 0.5 give L 0.75, so S = 0.5 / (2 − 1.5) = 1.
                S = SComponent.Clamp(L > 0.5 ? d / (2.0 - max - min) : d / (max + min));

                double h;
                // The hue sextant comes from the largest channel. For red, 6 is added when g < b
                // to keep h positive: r 1, g 0, b 0.5 gives h = −0.5 + 6 = 5.5, so H ≈ 0.917
                // (330°).
                if (max == r)
                {
                    h = (g - b) / d + (g < b ? 6.0 : 0.0);
                }
                else if (max == g)
                {
                    h = (b - r) / d + 2.0;
                }
                else
                {
                    h = (r - g) / d + 4.0;
                }
                H = HComponent.Clamp(h / 6.0);
            }
        }

        #endregion

        #region Methods

        public ColorScRGB ToScRGB() => ColorScRGB;

        /// <summary>
        /// First wraps t into 0..1. The ramp then rises from p to q over the first sixth, holds q
        /// until one half, falls back to p by two thirds, and stays at p.
        /// </summary>
        private static double HueToChannel(double p, double q, double t)
        {
            if (t < 0.0)
            {
                t += 1.0;
            }
            if (t > 1.0)
            {
                t -= 1.0;
            }
            if (t < 1.0 / 6.0)
            {
                return p + (q - p) * 6.0 * t;
            }
            if (t < 0.5)
            {
                return q;
            }
            if (t < 2.0 / 3.0)
            {
                return p + (q - p) * (2.0 / 3.0 - t) * 6.0;
            }
            return p;
        }

        #endregion
    }
}
