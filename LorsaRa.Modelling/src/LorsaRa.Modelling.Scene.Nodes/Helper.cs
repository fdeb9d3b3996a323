using System.Collections.Generic;
using System.Linq;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Materials;

namespace LorsaRa.Modelling.Scene.Nodes
{
    /// <summary>
    /// Scene nodes from geometries, and walks over node trees.
    /// </summary>
    public static class Helper
    {
        #region Nodes from geometries

        /// <summary>A 3D node drawing <paramref name="geometry"/> with <paramref name="material"/>.</summary>
        public static D3.GeometryNode<G> Node3D<G>(G geometry, IMaterial<Vector3> material = null)
            where G : IGeometry<Vector3>
        {
            return new D3.GeometryNode<G>(geometry, material);
        }

        /// <summary>A 2D node drawing <paramref name="geometry"/> with <paramref name="material"/>.</summary>
        public static D2.GeometryNode<G> Node2D<G>(G geometry, IMaterial<Vector2> material = null)
            where G : IGeometry<Vector2>
        {
            return new D2.GeometryNode<G>(geometry, material);
        }

        /// <summary>A node of any dimension drawing <paramref name="geometry"/> with <paramref name="material"/>.</summary>
        public static GeometryNode<IGeometry<V>, V> Node<V>(IGeometry<V> geometry, IMaterial<V> material = null)
            where V : struct, IVector<V, double>
        {
            return new GeometryNode<IGeometry<V>, V>(geometry, material);
        }

        #endregion

        #region Dimensions

        /// <summary>Sets the dimensions drawn for <paramref name="node"/>, in its coordinates.</summary>
        public static void SetDimensionData<V>(this ISceneNode<V> node, IList<IDimensionData<V>> dimensionData)
            where V : struct, IVector<V, double>
        {
            node.SetValue(SceneNode<V>.DimensionDataProperty, dimensionData);
        }

        /// <summary>The dimensions drawn for <paramref name="node"/>, in its coordinates; null for none.</summary>
        public static IList<IDimensionData<V>> DimensionData<V>(this ISceneNode<V> node)
            where V : struct, IVector<V, double>
        {
            return node.Value<IList<IDimensionData<V>>>(SceneNode<V>.DimensionDataProperty);
        }

        #endregion

        #region Walks

        /// <summary>The node and all its descendants, parents before children.</summary>
        public static IEnumerable<ISceneNode<V>> ThisAndAllChildren<V>(this ISceneNode<V> node)
            where V : struct, IVector<V, double>
        {
            if (node == null)
            {
                yield break;
            }
            var stack = new Stack<ISceneNode<V>>();
            stack.Push(node);
            while (stack.Count > 0)
            {
                var current = stack.Pop();
                yield return current;
                for (int i = current.Children.Count - 1; i >= 0; i--)
                {
                    stack.Push(current.Children[i]);
                }
            }
        }

        /// <summary>All descendants of the node, parents before children.</summary>
        public static IEnumerable<ISceneNode<V>> AllChildren<V>(this ISceneNode<V> node)
            where V : struct, IVector<V, double>
        {
            return node.ThisAndAllChildren().Skip(1);
        }

        /// <summary>The nodes of the tree of <paramref name="node"/> in <paramref name="layer"/> (null: in no layer).</summary>
        public static IEnumerable<ISceneNode<V>> InLayer<V>(this ISceneNode<V> node, ISceneNodeLayer layer)
            where V : struct, IVector<V, double>
        {
            return node.ThisAndAllChildren().Where(n => Equals(n.Layer, layer));
        }

        /// <summary>
        /// True when the node is shown as far as the tree goes: it and all its ancestors are
        /// enabled and in no hidden layer.
        /// </summary>
        public static bool IsVisibleInStructure<V>(this ISceneNode<V> node)
            where V : struct, IVector<V, double>
        {
            for (var n = node; n != null; n = n.Parent)
            {
                if (!n.IsEnabled || (n.Layer != null && !n.Layer.IsVisible))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>The root of the node's tree.</summary>
        public static ISceneNode<V> Root<V>(this ISceneNode<V> node)
            where V : struct, IVector<V, double>
        {
            while (node?.Parent != null)
            {
                node = node.Parent;
            }
            return node;
        }

        #endregion

        #region Bounding boxes

        /// <summary>The box around the nodes in world coordinates; null when empty.</summary>
        public static IBoundingBox<V> BoundingBox<V>(this IEnumerable<ISceneNode<V>> nodes)
            where V : struct, IVector<V, double>
        {
            return BoundsHelper.Merge(nodes.Select(n => n.GlobalBoundingBox));
        }

        /// <summary>The box around the node in the parent's coordinates; null for no node or an empty one.</summary>
        public static IBoundingBox<V> GetBoundingBox<V>(ISceneNode<V> node)
            where V : struct, IVector<V, double>
        {
            return node?.BoundingBox;
        }

        /// <summary>
        /// The box around the node in its own coordinates (with its children's when
        /// <paramref name="includeChildren"/>, only of what is shown when <paramref name="visibleOnly"/>),
        /// taken by <paramref name="transformation"/> (null: identity); null for no node or an empty box.
        /// </summary>
        public static IBoundingBox<V> GetBoundingBox<V>(ISceneNode<V> node, bool includeChildren, bool visibleOnly, ITransformation<V, double> transformation)
            where V : struct, IVector<V, double>
        {
            if (node == null)
            {
                return null;
            }
            var local = node is SceneNode<V> sceneNode
                ? sceneNode.GetLocalBoundingBox(includeChildren, visibleOnly)
                : BoundsHelper.Transform(node.BoundingBox, node.InverseTransformation);
            return BoundsHelper.Transform(local, transformation);
        }

        /// <summary>The centre of the node's box in world coordinates (the origin of the node when it has no box).</summary>
        public static V GetCenterInWorldSpace<V>(this ISceneNode<V> node)
            where V : struct, IVector<V, double>
        {
            var box = node.GlobalBoundingBox;
            if (box != null)
            {
                return box.Position;
            }
            var global = node.GlobalTransformation;
            return global == null ? default : global.TransformPoint(default);
        }

        /// <summary>
        /// Grows the box given by its corners <paramref name="min"/> and <paramref name="max"/>
        /// (NaN components: empty) to hold the node's box, taken by <paramref name="transformation"/>
        /// (null: identity) from the node's coordinates; with its children's when
        /// <paramref name="includeChildren"/>, and only of what is shown when
        /// <paramref name="visibleOnly"/>.
        /// </summary>
        public static void GrowBoundingBox<V>(this ISceneNode<V> node, ref V min, ref V max, bool includeChildren, bool visibleOnly, ITransformation<V, double> transformation)
            where V : struct, IVector<V, double>
        {
            var local = node is SceneNode<V> sceneNode
                ? sceneNode.GetLocalBoundingBox(includeChildren, visibleOnly)
                : BoundsHelper.Transform(node.BoundingBox, node.InverseTransformation);
            var box = BoundsHelper.Transform(local, transformation);
            if (box == null)
            {
                return;
            }
            for (int i = 0; i < min.Dimension; i++)
            {
                min[i] = double.IsNaN(min[i]) ? box.MinCorner[i] : System.Math.Min(min[i], box.MinCorner[i]);
                max[i] = double.IsNaN(max[i]) ? box.MaxCorner[i] : System.Math.Max(max[i], box.MaxCorner[i]);
            }
        }

        #endregion
    }
}
