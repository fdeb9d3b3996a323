namespace LorsaRa.Common.Colors
{
    /// <summary>
    /// A colour in some colour space; every colour can be given as linear scRGB.
    /// </summary>
    public interface IColor
    {
        /// <summary>The colour as linear scRGB, without alpha.</summary>
        ColorScRGB ToScRGB();
    }

    /// <summary>
    /// A colour that converts to and from linear scRGB.
    /// </summary>
    public interface IColorScRGB
    {
        ColorScRGB ColorScRGB { get; }
    }

    /// <summary>
    /// Describes one value of a colour space (e.g. the hue of HSL): its name, limits and the range
    /// an editor should offer.
    /// </summary>
    public interface IColorComponent
    {
        /// <summary>Short name, e.g. "H".</summary>
        string Name { get; }

        /// <summary>E.g. "Hue".</summary>
        string Description { get; }

        /// <summary>Smallest value a colour of the space can have.</summary>
        double MinValue { get; }

        /// <summary>Largest value a colour of the space can have.</summary>
        double MaxValue { get; }

        /// <summary>Lower end of the range worth offering.</summary>
        double RecommendedMinValue { get; }

        /// <summary>Upper end of the range worth offering.</summary>
        double RecommendedMaxValue { get; }

        /// <summary>Decimals worth showing.</summary>
        int RecommendedDecimals { get; }
    }

    /// <summary>
    /// The descriptions of the colour components.
    /// </summary>
    internal sealed class ColorComponentDescription : IColorComponent
    {
        public ColorComponentDescription(string name, string description, double minValue, double maxValue, int recommendedDecimals)
            : this(name, description, minValue, maxValue, minValue, maxValue, recommendedDecimals)
        {
        }

        public ColorComponentDescription(string name, string description, double minValue, double maxValue, double recommendedMinValue, double recommendedMaxValue, int recommendedDecimals)
        {
            Name = name;
            Description = description;
            MinValue = minValue;
            MaxValue = maxValue;
            RecommendedMinValue = recommendedMinValue;
            RecommendedMaxValue = recommendedMaxValue;
            RecommendedDecimals = recommendedDecimals;
        }

        public string Name { get; }

        public string Description { get; }

        public double MinValue { get; }

        public double MaxValue { get; }

        public double RecommendedMinValue { get; }

        public double RecommendedMaxValue { get; }

        public int RecommendedDecimals { get; }

        public override string ToString() => Name;
    }

    internal static class ColorComponentHelper
    {
        /// <summary>Keeps a computed value inside the limits of the component, against rounding.</summary>
        public static double Clamp(this IColorComponent component, double value) => System.Math.Clamp(value, component.MinValue, component.MaxValue);
    }
}
