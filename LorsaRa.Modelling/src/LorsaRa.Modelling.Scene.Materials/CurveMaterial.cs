using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Materials;

namespace LorsaRa.Modelling.Scene.Materials
{
    /// <summary>
    /// How a line is drawn: thickness (in points on screen), brush and dash style.
    /// </summary>
    public class CurveMaterial<V> : IMaterial<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>
        /// Creates a curve material; a null <paramref name="style"/> draws solid.
        /// </summary>
        public CurveMaterial(double thickness, IBrush fill, CurveDashStyle style = null, ISurfaceMeshParameters<V> meshParameters = null)
        {
            Thickness = thickness;
            Fill = fill;
            Style = style;
            MeshParameters = meshParameters;
        }

        /// <summary>Line thickness.</summary>
        public double Thickness { get; }

        /// <summary>Line brush.</summary>
        public IBrush Fill { get; }

        /// <summary>Dash style, null for solid.</summary>
        public CurveDashStyle Style { get; }

        /// <summary>How curved geometries are split into lines.</summary>
        public ISurfaceMeshParameters<V> MeshParameters { get; }

        /// <summary>A copy with another brush.</summary>
        public CurveMaterial<V> CloneWithChange(IBrush fill)
        {
            return new CurveMaterial<V>(Thickness, fill, Style, MeshParameters);
        }

        /// <summary>A copy with another dash style and, unless <paramref name="thickness"/> is negative, another thickness.</summary>
        public CurveMaterial<V> CloneWithChange(CurveDashStyle style, double thickness)
        {
            return new CurveMaterial<V>(thickness < 0 ? Thickness : thickness, Fill, style, MeshParameters);
        }
    }
}
