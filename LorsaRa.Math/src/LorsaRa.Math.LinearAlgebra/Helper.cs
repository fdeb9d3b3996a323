using System;
using System.Collections.Generic;

namespace LorsaRa.Math.LinearAlgebra
{
    /// <summary>
    /// Extension methods over transformations and vectors.
    /// </summary>
    public static partial class Helper
    {
        /// <summary>
        /// A new transformation doing <paramref name="transformation"/> and then <paramref name="next"/>;
        /// when one of them is null, the other one (neither is changed).
        /// </summary>
        public static ITransformation<TVector, TScalar> AppendIfNotNull<TVector, TScalar>(this ITransformation<TVector, TScalar> transformation, ITransformation<TVector, TScalar> next)
            where TVector : IVector<TVector, TScalar>
        {
            if (transformation == null)
            {
                return next;
            }
            if (next == null)
            {
                return transformation;
            }
            var result = transformation.Clone();
            result.Append(next);
            return result;
        }

        /// <summary>The transformation as a new 3D matrix (identity for null).</summary>
        public static MatrixD3 ToMatrixD3(this ITransformation<Vector3, double> transformation)
        {
            if (transformation == null)
            {
                return MatrixD3.Identity;
            }
            if (transformation is MatrixD3 matrix)
            {
                return matrix.CloneMatrix();
            }
            throw new NotSupportedException("Only MatrixD3 transformations convert to MatrixD3.");
        }

        /// <summary>The transformation as a new 2D matrix (identity for null).</summary>
        public static MatrixD2 ToMatrixD2(this ITransformation<Vector2, double> transformation)
        {
            if (transformation == null)
            {
                return MatrixD2.Identity;
            }
            if (transformation is MatrixD2 matrix)
            {
                return matrix.CloneMatrix();
            }
            throw new NotSupportedException("Only MatrixD2 transformations convert to MatrixD2.");
        }
    

        /// <summary>The point of <paramref name="points"/> nearest to <paramref name="point"/> (the first on ties; Zero when empty).</summary>
        public static Vector3 ClosestTo(this IEnumerable<Vector3> points, Vector3 point)
        {
            var result = Vector3.Zero;
            var best = double.MaxValue;
            foreach (var p in points)
            {
                var d = p.DistanceSquared(point);
                if (d < best)
                {
                    best = d;
                    result = p;
                }
            }
            return result;
        }

        /// <summary>The point of <paramref name="points"/> nearest to <paramref name="point"/> (the first on ties; Zero when empty).</summary>
        public static Vector2 ClosestTo(this IEnumerable<Vector2> points, Vector2 point)
        {
            var result = Vector2.Zero;
            var best = double.MaxValue;
            foreach (var p in points)
            {
                var d = (p - point).NormSquared;
                if (d < best)
                {
                    best = d;
                    result = p;
                }
            }
            return result;
        }

        /// <summary>True when the components of the two vectors differ by at most <paramref name="tolerance"/>.</summary>
        public static bool VectorEqual(this Vector3 a, Vector3 b, double tolerance) => a.Equals(b, tolerance);

        /// <summary>True when the components of the two vectors differ by at most <paramref name="tolerance"/>.</summary>
        public static bool VectorEqual(this Vector2 a, Vector2 b, double tolerance) => a.Equals(b, tolerance);

        /// <summary>The mean of the points (NaN for none).</summary>
        public static Vector3 Average(IEnumerable<Vector3> points)
        {
            var sum = Vector3.Zero;
            var count = 0;
            foreach (var p in points)
            {
                sum += p;
                count++;
            }
            return count == 0 ? Vector3.NaN : sum / count;
        }

        /// <summary>The mean of the points (NaN for none).</summary>
        public static Vector2 Average(IEnumerable<Vector2> points)
        {
            var sum = Vector2.Zero;
            var count = 0;
            foreach (var p in points)
            {
                sum += p;
                count++;
            }
            return count == 0 ? Vector2.NaN : sum / count;
        }
    }
}
