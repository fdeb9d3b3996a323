/*
 * Gives geometry code written once for any vector type its arithmetic by looping over the IVector
 * indexer up to Dimension, which is read once from a default T. Each operation takes its vectors
 * by value, so it writes its result into a parameter copy and returns it. TransformPoints applies
 * a transformation to a fresh list of points.
 */
using System.Collections.Generic;

namespace LorsaRa.Math.LinearAlgebra.Geometry
{
    /// <summary>
    /// Arithmetic on any vector type through <see cref="IVector{TVector, TScalar}"/>, for the
    /// geometries written once for 2D and 3D.
    /// </summary>
    public static class VectorOperations<T>
        where T : struct, IVector<T, double>
    {
        /// <summary>Number of components of <typeparamref name="T"/>.</summary>
        public static readonly int Dimension = default(T).Dimension;

        /// <summary>A vector from its first components; the others are 0.</summary>
        public static T Create(params double[] components)
        {
            T v = default;
            // Extra components are dropped: for a two-component T, Create(1, 2, 3) gives (1, 2).
            for (int i = 0; i < components.Length && i < Dimension; i++)
            {
                v[i] = components[i];
            }
            return v;
        }

        /// <summary>A vector with all components equal to <paramref name="value"/>.</summary>
        public static T Uniform(double value)
        {
            T v = default;
            for (int i = 0; i < Dimension; i++)
            {
                v[i] = value;
            }
            return v;
        }

        public static T Add(T a, T b)
        {
            for (int i = 0; i < Dimension; i++)
            {
                // Writing into a changes only this method's copy, since T is a struct; the
                // caller's vector is untouched.
                a[i] = a[i] + b[i];
            }
            return a;
        }

        public static T Subtract(T a, T b)
        {
            for (int i = 0; i < Dimension; i++)
            {
                a[i] = a[i] - b[i];
            }
            return a;
        }

        public static T Scale(T a, double k)
        {
            for (int i = 0; i < Dimension; i++)
            {
                a[i] = a[i] * k;
            }
            return a;
        }

        public static T Min(T a, T b)
        {
            for (int i = 0; i < Dimension; i++)
            {
                a[i] = System.Math.Min(a[i], b[i]);
            }
            return a;
        }

        public static T Max(T a, T b)
        {
            for (int i = 0; i < Dimension; i++)
            {
                a[i] = System.Math.Max(a[i], b[i]);
            }
            return a;
        }

        public static double DistanceSquared(T a, T b)
        {
            double sum = 0;
            for (int i = 0; i < Dimension; i++)
            {
                var d = a[i] - b[i];
                // For (0, 0) and (3, 4) the sum is 9 + 16 = 25; take the square root for the
                // distance 5.
                sum += d * d;
            }
            return sum;
        }

        public static bool Equal(T a, T b, double tolerance)
        {
            for (int i = 0; i < Dimension; i++)
            {
                // The tolerance bounds each component alone, not the distance: (0, 0) and (0.1,
                // 0.1) are equal at tolerance 0.1 though about 0.141 apart.
                if (System.Math.Abs(a[i] - b[i]) > tolerance)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Transforms all points by <paramref name="transformation"/> (none when null) into a new list.</summary>
        public static List<T> TransformPoints(IEnumerable<T> points, ITransformation<T, double> transformation)
        {
            // Copying first leaves the caller's sequence unchanged and returns a new list even
            // when no transformation runs.
            var result = new List<T>(points);
            if (transformation != null && !transformation.IsIdentity)
            {
                transformation.TransformPoints(result);
            }
            return result;
        }
    }
}
