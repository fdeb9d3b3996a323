using System.Collections.Generic;
using System.ComponentModel;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Materials;

namespace LorsaRa.Modelling.Scene.Nodes
{
    /// <summary>
    /// A node of a scene tree in the space of <typeparamref name="V"/>. A node has a transformation
    /// from its own coordinates to its parent's; the transformations compose down the tree to world
    /// coordinates (<see cref="GlobalTransformation"/>).
    /// </summary>
    public interface ISceneNode<V> : ISceneItem, INotifyPropertyChanged, IHaveDynamicProperties, IChildren<ISceneNode<V>>, IParent<ISceneNode<V>>
        where V : struct, IVector<V, double>
    {
        /// <summary>The node whose <see cref="Children"/> hold this one; null for a root.</summary>
        new ISceneNode<V> Parent { get; }

        /// <summary>The child nodes; adding a node makes this node its parent.</summary>
        new SceneNodeCollection<V> Children { get; }

        /// <summary>The layer of the node; null for none (always shown).</summary>
        ISceneNodeLayer Layer { get; set; }

        /// <summary>Whether the node (and so its children) is shown.</summary>
        bool IsEnabled { get; set; }

        /// <summary>From the node's coordinates to its parent's; null for identity.</summary>
        ITransformation<V, double> Transformation { get; set; }

        /// <summary>From the parent's coordinates to the node's; null for identity.</summary>
        ITransformation<V, double> InverseTransformation { get; }

        /// <summary>From the node's coordinates to the world's; null for identity.</summary>
        ITransformation<V, double> GlobalTransformation { get; }

        /// <summary>The box around the node and its children, in the parent's coordinates; null when empty.</summary>
        IBoundingBox<V> BoundingBox { get; }

        /// <summary>The box around the node and its children, in world coordinates; null when empty.</summary>
        IBoundingBox<V> GlobalBoundingBox { get; }

        /// <summary>The box around the visible parts of the node and its children, in world coordinates; null when none is visible.</summary>
        IBoundingBox<V> VisibleGlobalBoundingBox { get; }

        /// <summary>True when the node has a transformation that moves something.</summary>
        bool HasTransformation { get; }

        /// <summary>Makes the node's transformation be followed by <paramref name="transformation"/>.</summary>
        void Transform(ITransformation<V, double> transformation);

        /// <summary>The value of a dynamic property of the node (its default when not set).</summary>
        T Value<T>(DynamicProperty property);

        /// <summary>Sets a dynamic property of the node.</summary>
        void SetValue(DynamicProperty property, object value);

        /// <summary>A copy of the node and its children.</summary>
        object Clone(SceneNodeCloningContext context = null);
    }

    /// <summary>
    /// A node that draws a geometry with a material.
    /// </summary>
    public interface IGeometryNode<V> : ISceneNode<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>The geometry, in the node's coordinates.</summary>
        IGeometry<V> Geometry { get; }

        /// <summary>The material; null for the view mode's default.</summary>
        IMaterial<V> Material { get; set; }
    }

    /// <summary>
    /// How <see cref="ISceneNode{V}.Clone"/> copies a node.
    /// </summary>
    public class SceneNodeCloningContext
    {
        /// <summary>
        /// Creates a context.
        /// </summary>
        /// <param name="cloneGeometries">Whether geometries are copied too (else shared).</param>
        /// <param name="cloneDimensionData">Whether dimension data are copied too (else shared).</param>
        /// <param name="level">Depth of the node being copied, counted from the first one.</param>
        public SceneNodeCloningContext(bool cloneGeometries = true, bool cloneDimensionData = true, int level = 0)
        {
            CloneGeometries = cloneGeometries;
            CloneDimensionData = cloneDimensionData;
            Level = level;
        }

        /// <summary>Whether geometries are copied too.</summary>
        public bool CloneGeometries { get; }

        /// <summary>Whether dimension data are copied too.</summary>
        public bool CloneDimensionData { get; }

        /// <summary>Depth of the node being copied.</summary>
        public int Level { get; }

        /// <summary>The context for the children of the node being copied.</summary>
        public SceneNodeCloningContext Deeper()
        {
            return new SceneNodeCloningContext(CloneGeometries, CloneDimensionData, Level + 1);
        }
    }
}
