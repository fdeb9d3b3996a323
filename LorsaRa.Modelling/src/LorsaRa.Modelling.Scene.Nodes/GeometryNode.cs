using LorsaRa.Common.Collections;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Scene.Materials;

namespace LorsaRa.Modelling.Scene.Nodes
{
    /// <summary>
    /// A node that draws a geometry of type <typeparamref name="G"/> with a material.
    /// </summary>
    public class GeometryNode<G, V> : IdSceneNode<V>, IGeometryNode<V>
        where G : IGeometry<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>The geometry of a node, as a property for lists of properties.</summary>
        public static readonly DynamicProperty GeometryProperty = DynamicProperty.Register<G>("Geometry", typeof(GeometryNode<G, V>), default(G));

        private IMaterial<V> _material;

        /// <summary>
        /// Creates a node drawing <paramref name="geometry"/> with <paramref name="material"/>
        /// (null for the view mode's default).
        /// </summary>
        public GeometryNode(G geometry, IMaterial<V> material = null)
        {
            Geometry = geometry;
            _material = material;
        }

        /// <summary>The geometry, in the node's coordinates.</summary>
        public G Geometry { get; }

        IGeometry<V> IGeometryNode<V>.Geometry => Geometry;

        /// <inheritdoc/>
        public IMaterial<V> Material
        {
            get { return _material; }
            set { SetField(ref _material, value, nameof(Material)); }
        }

        /// <inheritdoc/>
        protected override IBoundingBox<V> ContentBoundingBox => BoundsHelper.OfGeometry<V>(Geometry);

        /// <inheritdoc/>
        protected override SceneNode<V> CreateEmptyClone(SceneNodeCloningContext context)
        {
            return new GeometryNode<G, V>(CloneGeometry(context), Material);
        }

        /// <summary>The geometry for a copy of the node: a copy when the context asks for it and the geometry can be copied.</summary>
        protected G CloneGeometry(SceneNodeCloningContext context)
        {
            if (context.CloneGeometries && Geometry is System.ICloneable cloneable)
            {
                return (G)cloneable.Clone();
            }
            return Geometry;
        }
    }
}
