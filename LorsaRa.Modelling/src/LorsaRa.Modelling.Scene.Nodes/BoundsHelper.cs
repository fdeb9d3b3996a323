using System.Collections.Generic;
using System.Linq;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;

namespace LorsaRa.Modelling.Scene.Nodes
{
    /// <summary>
    /// Axis-aligned boxes of any dimension, null standing for an empty box.
    /// </summary>
    internal static class BoundsHelper
    {
        /// <summary>The least box holding <paramref name="points"/>; null for none.</summary>
        public static IBoundingBox<V> FromPoints<V>(IEnumerable<V> points)
            where V : struct, IVector<V, double>
        {
            var box = BoundingBox<V>.Create();
            foreach (var point in points)
            {
                box.Include(point);
            }
            return box.IsEmpty ? null : box;
        }

        /// <summary>
        /// The least box holding <paramref name="box"/> after <paramref name="transformation"/>
        /// (null for identity); null when <paramref name="box"/> is null or empty.
        /// </summary>
        public static IBoundingBox<V> Transform<V>(IBoundingBox<V> box, ITransformation<V, double> transformation)
            where V : struct, IVector<V, double>
        {
            if (box == null || box.IsEmpty)
            {
                return null;
            }
            return transformation == null ? FromPoints(box.Corners) : box.TransformClone(transformation);
        }

        /// <summary>The least box holding all <paramref name="boxes"/>; null for none.</summary>
        public static IBoundingBox<V> Merge<V>(IEnumerable<IBoundingBox<V>> boxes)
            where V : struct, IVector<V, double>
        {
            var result = BoundingBox<V>.Create();
            foreach (var box in boxes)
            {
                if (box != null && !box.IsEmpty)
                {
                    result.Include(box);
                }
            }
            return result.IsEmpty ? null : result;
        }

        /// <summary>The box of a geometry in its node's coordinates; null when it has none.</summary>
        public static IBoundingBox<V> OfGeometry<V>(IGeometry<V> geometry)
            where V : struct, IVector<V, double>
        {
            var box = geometry?.BoundingBox;
            return box == null || box.IsEmpty ? null : box;
        }
    }
}
