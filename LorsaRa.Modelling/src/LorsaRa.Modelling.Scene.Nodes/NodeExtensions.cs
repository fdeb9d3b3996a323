using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Scene.Materials;

namespace LorsaRa.Modelling.Scene.Nodes
{
    /// <summary>
    /// <see cref="Helper"/>'s nodes from geometries, as extension methods of the geometries
    /// (Helper's own methods are plain ones, for <c>using static</c>).
    /// </summary>
    public static class NodeExtensions
    {
        /// <summary>A 3D node drawing <paramref name="geometry"/> with <paramref name="material"/>.</summary>
        public static D3.GeometryNode<G> Node3D<G>(this G geometry, IMaterial<Vector3> material = null)
            where G : IGeometry<Vector3>
        {
            return Helper.Node3D(geometry, material);
        }

        /// <summary>A 2D node drawing <paramref name="geometry"/> with <paramref name="material"/>.</summary>
        public static D2.GeometryNode<G> Node2D<G>(this G geometry, IMaterial<Vector2> material = null)
            where G : IGeometry<Vector2>
        {
            return Helper.Node2D(geometry, material);
        }

        /// <summary>A node of any dimension drawing <paramref name="geometry"/> with <paramref name="material"/>.</summary>
        public static GeometryNode<IGeometry<V>, V> Node<V>(this IGeometry<V> geometry, IMaterial<V> material = null)
            where V : struct, IVector<V, double>
        {
            return Helper.Node(geometry, material);
        }

        /// <summary>A node drawing <paramref name="geometry"/> with the view mode's default material.</summary>
        public static GeometryNode<IGeometry<V>, V> CreateNode<V>(this IGeometry<V> geometry)
            where V : struct, IVector<V, double>
        {
            return Helper.Node(geometry);
        }
    }
}
