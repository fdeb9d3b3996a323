/*
 * Stores a colour as three sRGB bytes and converts it to and from linear scRGB, the space that all
 * colours convert through. Reading ColorScRGB scales each byte to 0..1 and gamma-decodes it.
 * Setting ColorScRGB clamps each linear channel, gamma-encodes it and rounds it to a byte, so
 * detail finer than 256 steps is lost.
 */
namespace LorsaRa.Common.Colors
{
    /// <summary>
    /// A colour as 8-bit sRGB (0..255 per channel), the usual screen colour.
    /// </summary>
    public struct ColorSRGB : IColor, IColorScRGB
    {
        #region Construction

        public ColorSRGB(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
        }

        #endregion

        #region Properties

        public static readonly IColorComponent RComponent = new ColorComponentDescription("R", "Red", 0.0, 255.0, 0);
        public static readonly IColorComponent GComponent = new ColorComponentDescription("G", "Green", 0.0, 255.0, 0);
        public static readonly IColorComponent BComponent = new ColorComponentDescription("B", "Blue", 0.0, 255.0, 0);

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        /// <summary>The colour as linear scRGB; setting it rounds to the nearest 8-bit colour.</summary>
        public ColorScRGB ColorScRGB
        {
            get { return new ColorScRGB(ToLinear(R), ToLinear(G), ToLinear(B)); }
            set
            {
                R = ToByte(value.R);
                G = ToByte(value.G);
                B = ToByte(value.B);
            }
        }

        #endregion

        #region Methods

        public ColorScRGB ToScRGB() => ColorScRGB;

        public override string ToString() => string.Format("sRGB({0}, {1}, {2})", R, G, B);

        /// <summary>sRGB gamma decoding of a 0..1 value.</summary>
        internal static double ToLinear(double encoded)
        {
            // Values up to 0.04045 lie on the straight segment of the curve, and larger values are
            // decoded with the power curve; for example, 0.5 gives ((0.555)/1.055)^2.4, about
            // 0.214.
            return encoded <= 0.04045 ? encoded / 12.92 : System.Math.Pow((encoded + 0.055) / 1.055, 2.4);
        }

        /// <summary>sRGB gamma encoding of a linear value, clipped to 0..1.</summary>
        internal static double ToEncoded(double linear)
        {
            // Clamping first keeps Pow away from negative input and keeps the result in 0..1, so a
            // linear 1.2 encodes as 1.0.
            linear = System.Math.Clamp(linear, 0.0, 1.0);
            return linear <= 0.0031308 ? 12.92 * linear : 1.055 * System.Math.Pow(linear, 1.0 / 2.4) - 0.055;
        }

        internal static byte ToByte(double linear)
        {
            // The encoded value lies in 0..1, so the product stays within 0..255 and the byte cast
            // cannot overflow.
            return (byte)System.Math.Round(ToEncoded(linear) * 255.0);
        }

        private static double ToLinear(byte value)
        {
            return ToLinear(value / 255.0);
        }

        #endregion
    }
}
