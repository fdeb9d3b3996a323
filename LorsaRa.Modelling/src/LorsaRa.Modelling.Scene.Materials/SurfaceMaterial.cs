using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Materials;

namespace LorsaRa.Modelling.Scene.Materials
{
    /// <summary>
    /// How a surface is drawn: its mode, the brush of its inside and the material of its edges.
    /// </summary>
    public class SurfaceMaterial<V> : IMaterial<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>
        /// Creates a surface material.
        /// </summary>
        public SurfaceMaterial(SurfaceModes mode, IBrush fill, ISurfaceMeshParameters<V> meshParameters = null, CurveMaterial<V> wire = null)
        {
            Mode = mode;
            Fill = fill;
            MeshParameters = meshParameters;
            Wire = wire;
        }

        /// <summary>What is drawn.</summary>
        public SurfaceModes Mode { get; }

        /// <summary>Brush of the inside.</summary>
        public IBrush Fill { get; }

        /// <summary>How the surface is split into triangles.</summary>
        public ISurfaceMeshParameters<V> MeshParameters { get; }

        /// <summary>Material of the edges; null draws none.</summary>
        public CurveMaterial<V> Wire { get; }

        /// <summary>True when the inside is drawn.</summary>
        public bool IsFilled => (Mode & SurfaceModes.Fill) != 0 && Fill != null;

        /// <summary>True when the edges are drawn.</summary>
        public bool IsWired => (Mode & SurfaceModes.Wire) != 0 && Wire != null;

        /// <summary>
        /// A copy with another mode and edge material, and another brush unless
        /// <paramref name="fill"/> is null.
        /// </summary>
        public SurfaceMaterial<V> CloneWithChange(SurfaceModes mode, CurveMaterial<V> wire, IBrush fill)
        {
            return new SurfaceMaterial<V>(mode, fill ?? Fill, MeshParameters, wire);
        }
    }
}
