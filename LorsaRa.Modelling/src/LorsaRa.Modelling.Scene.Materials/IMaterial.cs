using LorsaRa.Math.LinearAlgebra;

namespace LorsaRa.Modelling.Scene.Materials
{
    /// <summary>
    /// How a scene node of dimension <typeparamref name="V"/> is drawn. Materials don't change once
    /// made; CloneWithChange gives a changed copy.
    /// </summary>
    public interface IMaterial<V>
        where V : struct, IVector<V, double>
    {
    }

    /// <summary>
    /// How a surface is drawn.
    /// </summary>
    [System.Flags]
    public enum SurfaceModes
    {
        /// <summary>Not drawn.</summary>
        None = 0,
        /// <summary>The inside is filled.</summary>
        Fill = 1,
        /// <summary>The edges are drawn.</summary>
        Wire = 2,
        /// <summary>Same as <see cref="Fill"/>.</summary>
        Filled = Fill,
        /// <summary>Same as <see cref="Wire"/>.</summary>
        Line = Wire,
        /// <summary>Same as <see cref="Wire"/>.</summary>
        Wireframe = Wire,
        /// <summary>Filled, with the edges drawn.</summary>
        FilledWithOutline = Fill | Wire,
    }

    /// <summary>
    /// Font stretches, with the usual OpenType values.
    /// </summary>
    public enum FontStretches
    {
        UltraCondensed = 1,
        ExtraCondensed = 2,
        Condensed = 3,
        SemiCondensed = 4,
        Normal = 5,
        Medium = 5,
        SemiExpanded = 6,
        Expanded = 7,
        ExtraExpanded = 8,
        UltraExpanded = 9,
    }

    /// <summary>
    /// Lines drawn with a text.
    /// </summary>
    [System.Flags]
    public enum TextDecorations
    {
        None = 0,
        Underline = 1,
        Strikethrough = 2,
        OverLine = 4,
        Baseline = 8,
    }

    /// <summary>
    /// The shape drawn for a point.
    /// </summary>
    public enum PointShapes
    {
        Circle,
        Square,
        Cross,
    }

    /// <summary>
    /// The vertex layout a viewer uses for a geometry view; null for the viewer's default.
    /// </summary>
    public class VertexDeclaration
    {
        /// <summary>
        /// Creates a declaration with the names of the vertex channels.
        /// </summary>
        public VertexDeclaration(params string[] channels)
        {
            Channels = channels ?? new string[0];
        }

        /// <summary>The channel names (position, normal, colour, ...).</summary>
        public string[] Channels { get; }
    }
}
