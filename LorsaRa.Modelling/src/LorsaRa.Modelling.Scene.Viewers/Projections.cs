using LorsaRa.Math.LinearAlgebra;

namespace LorsaRa.Modelling.Scene.Viewers
{
    /// <summary>
    /// Matrices of 2D and 3D spaces chosen by the vector type.
    /// </summary>
    internal static class Projections
    {
        /// <summary>A scaling of the first two axes (the third, if any, kept).</summary>
        public static ITransformation<V, double> Scaling<V>(double x1, double x2)
            where V : struct, IVector<V, double>
        {
            if (typeof(V) == typeof(Vector2))
            {
                return (ITransformation<V, double>)(object)MatrixD2.Scaling(x1, x2);
            }
            if (typeof(V) == typeof(Vector3))
            {
                return (ITransformation<V, double>)(object)MatrixD3.Scaling(x1, x2, 1);
            }
            return null;
        }

        /// <summary>A translation by <paramref name="offset"/>.</summary>
        public static ITransformation<V, double> Translation<V>(V offset)
            where V : struct, IVector<V, double>
        {
            if (offset is Vector2 v2)
            {
                return (ITransformation<V, double>)(object)MatrixD2.Translation(v2);
            }
            if (offset is Vector3 v3)
            {
                return (ITransformation<V, double>)(object)MatrixD3.Translation(v3);
            }
            return null;
        }
    }
}
