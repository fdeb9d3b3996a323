using LorsaRa.Common;
using LorsaRa.Common.Colors;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Materials;

namespace LorsaRa.Modelling.Scene.Materials
{
    /// <summary>
    /// How a text is drawn: font, size (in points), colour and the box around it.
    /// </summary>
    public class TextMaterial<V> : IMaterial<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>Name of the <see cref="Size"/> property.</summary>
        public static readonly string SizeProperty = nameof(Size);

        /// <summary>
        /// Creates a text material with a normal font, black unless <paramref name="color"/> is
        /// given, in a box anchored at its bottom centre.
        /// </summary>
        public TextMaterial(string family, double size, IColor color = null)
            : this(family, size, FontStretches.Normal, FontStyles.Normal, FontWeights.Regular, TextDecorations.None, null, color, null)
        {
        }

        /// <summary>
        /// Creates a text material; a null <paramref name="box"/> is a box of no size anchored at
        /// its bottom centre.
        /// </summary>
        public TextMaterial(string family, double size, FontStretches stretch, FontStyles style, FontWeights weight,
            TextDecorations decoration, ISurfaceMeshParameters<V> meshParameters, IColor color, ContentBox<V> box)
        {
            Family = family;
            Size = size;
            Stretch = stretch;
            Style = style;
            Weight = weight;
            Decoration = decoration;
            MeshParameters = meshParameters;
            Color = color;
            Box = box ?? new ContentBox<V>(Size2.Zero, RelativePositions.Bottom, Alignment.Center, Alignment.Center);
        }

        /// <summary>Font family name.</summary>
        public string Family { get; }

        /// <summary>Font size in points.</summary>
        public double Size { get; }

        /// <summary>Font stretch.</summary>
        public FontStretches Stretch { get; }

        /// <summary>Font style.</summary>
        public FontStyles Style { get; }

        /// <summary>Font weight.</summary>
        public FontWeights Weight { get; }

        /// <summary>Lines drawn with the text.</summary>
        public TextDecorations Decoration { get; }

        /// <summary>How glyph outlines are split into triangles.</summary>
        public ISurfaceMeshParameters<V> MeshParameters { get; }

        /// <summary>Text colour; null draws black.</summary>
        public IColor Color { get; }

        /// <summary>The box around the text.</summary>
        public ContentBox<V> Box { get; }
    }

    /// <summary>
    /// A box around a content such as a text: its least size, which of its points sits at the
    /// node origin, how the content is aligned in it, the padding and the background.
    /// </summary>
    public class ContentBox<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>
        /// Creates a box.
        /// </summary>
        public ContentBox(Size2 size, RelativePositions anchor, Alignment horizontalAlignment, Alignment verticalAlignment,
            double padding = 0, SurfaceMaterial<V> surfaceMaterial = null)
        {
            Size = size;
            Anchor = anchor;
            HorizontalAlignment = horizontalAlignment;
            VerticalAlignment = verticalAlignment;
            Padding = padding;
            Background = surfaceMaterial;
        }

        /// <summary>Least size of the box (zero: as big as the content).</summary>
        public Size2 Size { get; }

        /// <summary>The point of the box at the node origin.</summary>
        public RelativePositions Anchor { get; }

        /// <summary>Horizontal alignment of the content.</summary>
        public Alignment HorizontalAlignment { get; }

        /// <summary>Vertical alignment of the content.</summary>
        public Alignment VerticalAlignment { get; }

        /// <summary>Space between the content and the box edge, in the content's units.</summary>
        public double Padding { get; }

        /// <summary>How the box itself is drawn; null draws nothing.</summary>
        public SurfaceMaterial<V> Background { get; }

        /// <summary>
        /// The size of the box around a content of size <paramref name="contentSize"/>.
        /// </summary>
        public Size2 SizeAround(Size2 contentSize)
        {
            return new Size2(System.Math.Max(Size.Width, contentSize.Width + 2 * Padding),
                System.Math.Max(Size.Height, contentSize.Height + 2 * Padding));
        }
    }
}
