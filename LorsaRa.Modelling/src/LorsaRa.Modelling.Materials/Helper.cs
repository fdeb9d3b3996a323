using LorsaRa.Common;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Materials;

namespace LorsaRa.Modelling.Materials
{
    /// <summary>
    /// Helpers over brushes and materials.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// The brush a material is drawn with: the fill of a surface, curve or point, the colour of
        /// a text; null for none.
        /// </summary>
        public static IBrush Brush<V>(this IMaterial<V> material)
            where V : struct, IVector<V, double>
        {
            switch (material)
            {
                case SurfaceMaterial<V> surface:
                    return surface.Fill ?? surface.Wire?.Fill;
                case CurveMaterial<V> curve:
                    return curve.Fill;
                case PointMaterial<V> point:
                    return point.Fill;
                case TextMaterial<V> text:
                    return text.Color == null ? null : new ColorBrush(text.Color);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The shift that puts the <paramref name="anchor"/> point of a text box at the origin of
        /// the text node. The text geometry starts at its origin and runs right and down (y grows
        /// downwards, as in text layout); its origin is at the left end, the middle or the right end
        /// of the line as <paramref name="horizontalAlignment"/> says. <paramref name="halfSize"/>
        /// is half the size of the box.
        /// </summary>
        public static Vector2 GetTextGeometryOffset(RelativePositions anchor, Alignment horizontalAlignment, Size2 halfSize)
        {
            var width = halfSize.Width * 2;
            var height = halfSize.Height * 2;

            double left;
            switch (horizontalAlignment)
            {
                case Alignment.CENTER:
                    left = -halfSize.Width;
                    break;
                case Alignment.END:
                    left = -width;
                    break;
                default:
                    left = 0;
                    break;
            }

            var (fx, fy) = AnchorFractions(anchor);
            var x = left + fx * width;
            // Text layout runs downwards, so the top of the box is at 0 and its bottom at height.
            var y = (1 - fy) * height;

            return new Vector2(-x, -y);
        }

        /// <summary>
        /// Where <paramref name="anchor"/> is in a box: across from its left (0) to its right (1)
        /// and up from its bottom (0) to its top (1).
        /// </summary>
        public static (double Horizontal, double Vertical) AnchorFractions(RelativePositions anchor)
        {
            switch (anchor)
            {
                case RelativePositions.TopLeft: return (0, 1);
                case RelativePositions.Top: return (0.5, 1);
                case RelativePositions.TopRight: return (1, 1);
                case RelativePositions.MiddleLeft: return (0, 0.5);
                case RelativePositions.MiddleRight: return (1, 0.5);
                case RelativePositions.BottomLeft: return (0, 0);
                case RelativePositions.Bottom: return (0.5, 0);
                case RelativePositions.BottomRight: return (1, 0);
                default: return (0.5, 0.5);
            }
        }
    }
}
