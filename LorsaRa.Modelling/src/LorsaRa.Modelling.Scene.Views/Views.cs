using System;
using System.Collections.Generic;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Viewers;

namespace LorsaRa.Modelling.Scene.Views
{
    /// <summary>
    /// What a scene viewer made for one scene node: the node, the viewers and the geometry views
    /// that draw it.
    /// </summary>
    public interface ISceneNodeView<V> : IDisposable
        where V : struct, IVector<V, double>
    {
        /// <summary>The node shown.</summary>
        ISceneNode<V> SceneNode { get; }

        /// <summary>The viewer that made this view.</summary>
        ISceneNodeViewer<V> SceneNodeViewer { get; }

        /// <summary>The scene viewer showing the node.</summary>
        ISceneViewer<V> SceneViewer { get; }

        /// <summary>The views of the node's geometries.</summary>
        IList<IGeometryView<V>> GeometryViews { get; }

        /// <summary>Asks every geometry view to refresh its parameters (transformation, material) before the next frame.</summary>
        void EnqueGeometryViewsParametersBlockUpdate();
    }

    /// <summary>
    /// What a geometry viewer made for one geometry: drawn with a material.
    /// </summary>
    public interface IGeometryView<V> : IDisposable
        where V : struct, IVector<V, double>
    {
        /// <summary>The material drawn with; null for the node view's material.</summary>
        IMaterial<V> Material { get; }

        /// <summary>The node view the geometry view belongs to.</summary>
        ISceneNodeView<V> SceneNodeView { get; }
    }

    /// <summary>
    /// A node view with its geometry views; the base of node views.
    /// </summary>
    public class SceneNodeViewBase<V> : ISceneNodeView<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>
        /// Creates the view of <paramref name="sceneNode"/>.
        /// </summary>
        public SceneNodeViewBase(ISceneNode<V> sceneNode, ISceneNodeViewer<V> sceneNodeViewer, ISceneViewer<V> sceneViewer)
        {
            SceneNode = sceneNode;
            SceneNodeViewer = sceneNodeViewer;
            SceneViewer = sceneViewer;
        }

        /// <inheritdoc/>
        public ISceneNode<V> SceneNode { get; }

        /// <inheritdoc/>
        public ISceneNodeViewer<V> SceneNodeViewer { get; }

        /// <inheritdoc/>
        public ISceneViewer<V> SceneViewer { get; }

        /// <inheritdoc/>
        public IList<IGeometryView<V>> GeometryViews { get; } = new List<IGeometryView<V>>();

        /// <summary>True once disposed.</summary>
        public bool IsDisposed { get; private set; }

        /// <inheritdoc/>
        public virtual void EnqueGeometryViewsParametersBlockUpdate()
        {
            foreach (var view in GeometryViews)
            {
                SceneViewer?.ViewMode?.FindGeometryViewer(this, view)?.EnqueParametersBlockUpdate(view);
            }
        }

        /// <summary>Disposes the geometry views.</summary>
        public virtual void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            IsDisposed = true;
            foreach (var view in GeometryViews)
            {
                view.Dispose();
            }
            GeometryViews.Clear();
        }
    }

    /// <summary>
    /// The view of a geometry node: its geometry, drawn with the material the view mode picks, by
    /// geometry views of type <typeparamref name="G"/>.
    /// </summary>
    public class GeometryNodeView<G, V> : SceneNodeViewBase<V>
        where G : IGeometryView<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>
        /// Creates the view of <paramref name="geometryNode"/>.
        /// </summary>
        public GeometryNodeView(IGeometryNode<V> geometryNode, ISceneNodeViewer<V> sceneNodeViewer, ISceneViewer<V> sceneViewer)
            : this(geometryNode, geometryNode?.Geometry, geometryNode?.Material, sceneNodeViewer, sceneViewer)
        {
        }

        /// <summary>
        /// Creates the view of <paramref name="sceneNode"/> drawing <paramref name="geometry"/>
        /// with <paramref name="material"/>.
        /// </summary>
        public GeometryNodeView(ISceneNode<V> sceneNode, IGeometry<V> geometry, IMaterial<V> material, ISceneNodeViewer<V> sceneNodeViewer, ISceneViewer<V> sceneViewer)
            : base(sceneNode, sceneNodeViewer, sceneViewer)
        {
            Geometry = geometry;
            Material = material;
        }

        /// <summary>The geometry drawn.</summary>
        public IGeometry<V> Geometry { get; }

        /// <summary>The node's own material; null for the view mode's default.</summary>
        public IMaterial<V> Material { get; set; }

        /// <summary>Whether the node is highlighted (e.g. under the mouse).</summary>
        public bool IsHighlighted { get; set; }

        /// <summary>Whether the node is selected.</summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// The material really drawn with: the node's or the view mode's default, changed by the
        /// view mode when highlighted or selected.
        /// </summary>
        public IMaterial<V> ActualMaterial
        {
            get
            {
                var viewMode = SceneViewer?.ViewMode;
                var material = Material ?? viewMode?.DefaultMaterial;
                if (viewMode != null && material != null)
                {
                    if (IsSelected)
                    {
                        material = viewMode.SelectingMaterial(this, material);
                    }
                    else if (IsHighlighted)
                    {
                        material = viewMode.HighlightingMaterial(this, material);
                    }
                }
                return material;
            }
        }
    }

    /// <summary>
    /// A geometry view made by a viewer of type <see cref="IGeometryViewer{G, V}"/>.
    /// </summary>
    public abstract class GeometryView<G, V> : IGeometryView<V>
        where G : GeometryView<G, V>
        where V : struct, IVector<V, double>
    {
        /// <summary>
        /// Creates a geometry view.
        /// </summary>
        protected GeometryView(IMaterial<V> material, ISceneNodeView<V> sceneNodeView, IGeometryViewer<G, V> viewer, VertexDeclaration vertexDeclaration)
        {
            Material = material;
            SceneNodeView = sceneNodeView;
            Viewer = viewer;
            VertexDeclaration = vertexDeclaration;
        }

        /// <inheritdoc/>
        public IMaterial<V> Material { get; protected set; }

        /// <inheritdoc/>
        public ISceneNodeView<V> SceneNodeView { get; private set; }

        /// <summary>The viewer that made the view.</summary>
        public IGeometryViewer<G, V> Viewer { get; private set; }

        /// <summary>The vertex layout; null for the viewer's default.</summary>
        public VertexDeclaration VertexDeclaration { get; }

        /// <summary>Lets go of the node view and the viewer.</summary>
        public virtual void Dispose()
        {
            SceneNodeView = null;
            Viewer = null;
        }
    }
}
