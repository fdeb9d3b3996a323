using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;

namespace LorsaRa.Math.Geometry
{
    /// <summary>
    /// How far a line given by a point and a direction vector reaches.
    /// </summary>
    public enum LineTypes
    {
        /// <summary>From the point to the point plus the direction vector.</summary>
        Line
    }

    /// <summary>
    /// Intersections of lines with bounding boxes.
    /// </summary>
    public static class LineIntersections
    {
        /// <summary>
        /// True when the line from <paramref name="point"/> along <paramref name="direction"/>
        /// (as far as <paramref name="lineType"/> says) passes through <paramref name="box"/>
        /// grown by <paramref name="tolerance"/> on every side.
        /// </summary>
        public static bool Intersects<T>(this IBoundingBox<T> box, T point, T direction, LineTypes lineType, double tolerance)
            where T : struct, IVector<T, double>
        {
            if (box == null || box.IsEmpty)
            {
                return false;
            }
            double from = 0, to = 1;
            var min = box.MinCorner;
            var max = box.MaxCorner;
            for (int i = 0; i < point.Dimension; i++)
            {
                double low = min[i] - tolerance, high = max[i] + tolerance;
                if (System.Math.Abs(direction[i]) < double.Epsilon)
                {
                    if (point[i] < low || point[i] > high)
                    {
                        return false;
                    }
                    continue;
                }
                double t1 = (low - point[i]) / direction[i], t2 = (high - point[i]) / direction[i];
                from = System.Math.Max(from, System.Math.Min(t1, t2));
                to = System.Math.Min(to, System.Math.Max(t1, t2));
                if (from > to)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
