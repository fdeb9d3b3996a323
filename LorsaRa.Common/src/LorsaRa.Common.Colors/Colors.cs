namespace LorsaRa.Common.Colors
{
    /// <summary>
    /// Named colours, with the sRGB values of the usual web and WPF colour names.
    /// </summary>
    public static class Colors
    {
        public static readonly ColorSRGB Black = new ColorSRGB(0, 0, 0);
        public static readonly ColorSRGB White = new ColorSRGB(255, 255, 255);
        public static readonly ColorSRGB Red = new ColorSRGB(255, 0, 0);
        public static readonly ColorSRGB Blue = new ColorSRGB(0, 0, 255);
        public static readonly ColorSRGB LightGray = new ColorSRGB(211, 211, 211);
        public static readonly ColorSRGB LightSkyBlue = new ColorSRGB(135, 206, 250);
    }
}
