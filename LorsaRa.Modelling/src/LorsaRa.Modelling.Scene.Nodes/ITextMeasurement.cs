using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Materials;

namespace LorsaRa.Modelling.Scene.Nodes
{
    /// <summary>
    /// Measures texts; the program that can lay out fonts provides it.
    /// </summary>
    public interface ITextMeasurement
    {
        /// <summary>
        /// The size of <paramref name="text"/> in scene units, for a font size in points.
        /// </summary>
        Size2 Measure(string text, string fontFamily, double fontSize, FontWeights fontWeight, FontStyles fontStyle,
            double dpi = 0, double fontRatio = 1);
    }
}
