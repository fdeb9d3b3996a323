using System.Collections.Generic;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Scene.Materials;

namespace LorsaRa.Modelling.Scene.Nodes.D3
{
    /// <summary>
    /// A 3D group node.
    /// </summary>
    public class GroupNode : GroupNode<Vector3>
    {
        /// <summary>Creates a group of the given children.</summary>
        public GroupNode(params ISceneNode<Vector3>[] children)
            : base(children)
        {
        }

        /// <summary>Creates a group of the given children.</summary>
        public GroupNode(IEnumerable<ISceneNode<Vector3>> children)
            : base(children)
        {
        }

        /// <inheritdoc/>
        protected override SceneNode<Vector3> CreateEmptyClone(SceneNodeCloningContext context)
        {
            return new GroupNode();
        }
    }

    /// <summary>
    /// A 3D geometry node.
    /// </summary>
    public interface IGeometryNode : IGeometryNode<Vector3>
    {
    }

    /// <summary>
    /// A 3D node drawing a geometry of type <typeparamref name="G"/>.
    /// </summary>
    public class GeometryNode<G> : GeometryNode<G, Vector3>, IGeometryNode
        where G : IGeometry<Vector3>
    {
        /// <summary>Creates a node drawing <paramref name="geometry"/>.</summary>
        public GeometryNode(G geometry, IMaterial<Vector3> material = null)
            : base(geometry, material)
        {
        }

        /// <inheritdoc/>
        protected override SceneNode<Vector3> CreateEmptyClone(SceneNodeCloningContext context)
        {
            return new GeometryNode<G>(CloneGeometry(context), Material);
        }
    }

    /// <summary>
    /// A 3D text node; the text lies in the node's plane of the first two axes.
    /// </summary>
    public class TextNode : TextNode<Vector3>
    {
        /// <summary>Creates a node drawing <paramref name="value"/>.</summary>
        public TextNode(string value, TextMaterial<Vector3> material)
            : base(value, material)
        {
        }

        /// <inheritdoc/>
        protected override SceneNode<Vector3> CreateEmptyClone(SceneNodeCloningContext context)
        {
            return new TextNode(Value, Material);
        }
    }
}
