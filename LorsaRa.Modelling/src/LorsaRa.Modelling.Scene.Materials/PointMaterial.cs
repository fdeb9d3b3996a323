using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Materials;

namespace LorsaRa.Modelling.Scene.Materials
{
    /// <summary>
    /// How a point is drawn: size (in points on screen), shape and brush.
    /// </summary>
    public class PointMaterial<V> : IMaterial<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>
        /// Creates a point material.
        /// </summary>
        public PointMaterial(double size, PointShapes shape, IBrush fill)
        {
            Size = size;
            Shape = shape;
            Fill = fill;
        }

        /// <summary>Size of the mark.</summary>
        public double Size { get; }

        /// <summary>Shape of the mark.</summary>
        public PointShapes Shape { get; }

        /// <summary>Brush of the mark.</summary>
        public IBrush Fill { get; }
    }
}
