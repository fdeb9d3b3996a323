using System.Linq;
using LorsaRa.Common;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Scene.Materials;

namespace LorsaRa.Modelling.Scene.Nodes
{
    /// <summary>
    /// A node that draws a line of text, placed by the anchor of its material's box.
    /// </summary>
    public class TextNode<V> : IdSceneNode<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>Name of the <see cref="Material"/> property.</summary>
        public static readonly string MaterialProperty = nameof(Material);

        private string _value;
        private TextMaterial<V> _material;

        /// <summary>
        /// Creates a node drawing <paramref name="value"/> with <paramref name="material"/>.
        /// </summary>
        public TextNode(string value, TextMaterial<V> material)
        {
            _value = value;
            _material = material;
        }

        /// <summary>
        /// What measures texts; set by the program that can measure fonts. Without it texts
        /// measure zero.
        /// </summary>
        public static ITextMeasurement TextMeasurement { get; set; }

        /// <summary>The text.</summary>
        public string Value
        {
            get { return _value; }
            set { SetField(ref _value, value, nameof(Value)); }
        }

        /// <summary>How the text is drawn.</summary>
        public TextMaterial<V> Material
        {
            get { return _material; }
            set { SetField(ref _material, value, nameof(Material)); }
        }

        /// <summary>The size of the text, in scene units.</summary>
        public Size2 Size
        {
            get
            {
                if (TextMeasurement == null || Material == null || string.IsNullOrEmpty(Value))
                {
                    return Size2.Zero;
                }
                return TextMeasurement.Measure(Value, Material.Family, Material.Size, Material.Weight, Material.Style);
            }
        }

        /// <summary>The size of the box around the text, padding included.</summary>
        public Size2 SizeWithContentBox => Material?.Box == null ? Size : Material.Box.SizeAround(Size);

        /// <summary>The box around the text in the node's coordinates, in the plane of the first two axes.</summary>
        protected override IBoundingBox<V> ContentBoundingBox
        {
            get
            {
                var size = SizeWithContentBox;
                var (fx, fy) = Modelling.Materials.Helper.AnchorFractions(Material?.Box?.Anchor ?? RelativePositions.Bottom);
                var x0 = -fx * size.Width;
                var y0 = -fy * size.Height;
                V min = default, max = default;
                min[0] = x0;
                min[1] = y0;
                max[0] = x0 + size.Width;
                max[1] = y0 + size.Height;
                return BoundsHelper.FromPoints(new[] { min, max });
            }
        }

        /// <inheritdoc/>
        protected override SceneNode<V> CreateEmptyClone(SceneNodeCloningContext context)
        {
            return new TextNode<V>(Value, Material);
        }
    }
}
