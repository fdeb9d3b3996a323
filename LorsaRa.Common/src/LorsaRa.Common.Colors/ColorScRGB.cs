namespace LorsaRa.Common.Colors
{
    /// <summary>
    /// A colour as linear scRGB: red, green and blue light in 0..1 (sRGB primaries, D65 white).
    /// All other colour spaces convert through it.
    /// </summary>
    public struct ColorScRGB : IColor, IColorScRGB
    {
        #region Construction

        public ColorScRGB(double r, double g, double b)
        {
            R = r;
            G = g;
            B = b;
        }

        #endregion

        #region Properties

        public static readonly IColorComponent RComponent = new ColorComponentDescription("R", "Red (linear)", 0.0, 1.0, 3);
        public static readonly IColorComponent GComponent = new ColorComponentDescription("G", "Green (linear)", 0.0, 1.0, 3);
        public static readonly IColorComponent BComponent = new ColorComponentDescription("B", "Blue (linear)", 0.0, 1.0, 3);

        public double R { get; set; }

        public double G { get; set; }

        public double B { get; set; }

        /// <summary>The colour as 8-bit sRGB, each channel clipped to 0..1 first.</summary>
        public ColorSRGB ColorSRGB
        {
            get { return new ColorSRGB(ColorSRGB.ToByte(R), ColorSRGB.ToByte(G), ColorSRGB.ToByte(B)); }
        }

        ColorScRGB IColorScRGB.ColorScRGB => this;

        #endregion

        #region Methods

        public ColorScRGB ToScRGB() => this;

        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "scRGB({0:0.###}, {1:0.###}, {2:0.###})", R, G, B);

        #endregion
    }
}
