using System.Collections.Generic;
using System.Linq;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Viewers;
using LorsaRa.Modelling.Scene.Views;

namespace LorsaRa.Modelling.Scene
{
    /// <summary>
    /// How a scene viewer shows nodes: the viewers that make their views, the default materials
    /// and the materials of highlighted and selected nodes.
    /// </summary>
    public interface ISceneViewMode<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>Material of nodes that have none.</summary>
        IMaterial<V> DefaultMaterial { get; set; }

        /// <summary>Material of texts that have none.</summary>
        TextMaterial<V> TextMaterial { get; set; }

        /// <summary>The scene node viewers, the first compatible one is used.</summary>
        IReadOnlyList<ISceneNodeViewer<V>> SceneNodeViewers { get; }

        /// <summary>The geometry viewers, the first compatible one is used.</summary>
        IReadOnlyList<IGeometryViewer<V>> GeometryViewers { get; }

        /// <summary>Sets the viewers.</summary>
        void SetViewers(IEnumerable<ISceneNodeViewer<V>> sceneNodeViewers, IEnumerable<IGeometryViewer<V>> geometryViewers);

        /// <summary>The material of a highlighted node drawn with <paramref name="material"/>.</summary>
        IMaterial<V> HighlightingMaterial(ISceneNodeView<V> sceneNodeView, IMaterial<V> material);

        /// <summary>The material of a selected node drawn with <paramref name="material"/>.</summary>
        IMaterial<V> SelectingMaterial(ISceneNodeView<V> sceneNodeView, IMaterial<V> material);

        /// <summary>The first scene node viewer compatible with <paramref name="node"/>; null for none.</summary>
        ISceneNodeViewer<V> FindSceneNodeViewer(ISceneNode<V> node);

        /// <summary>The geometry viewer that drew <paramref name="geometryView"/> (or, for null, the first compatible with <paramref name="sceneNodeView"/>).</summary>
        IGeometryViewer<V> FindGeometryViewer(ISceneNodeView<V> sceneNodeView, IGeometryView<V> geometryView = null);

        /// <summary>
        /// Makes the view of <paramref name="node"/> with its geometry views; null when no scene
        /// node viewer is compatible.
        /// </summary>
        ISceneNodeView<V> CreateView(ISceneNode<V> node, ISceneViewer<V> sceneViewer);

        /// <summary>Forgets the geometry views of <paramref name="view"/> and disposes it.</summary>
        void DisposeView(ISceneNodeView<V> view);
    }

    /// <summary>
    /// A view mode; highlighted and selected nodes keep their material unless a subclass says
    /// otherwise.
    /// </summary>
    public class SceneViewMode<V> : ISceneViewMode<V>
        where V : struct, IVector<V, double>
    {
        private ISceneNodeViewer<V>[] _sceneNodeViewers = new ISceneNodeViewer<V>[0];
        private IGeometryViewer<V>[] _geometryViewers = new IGeometryViewer<V>[0];
        private readonly Dictionary<IGeometryView<V>, IGeometryViewer<V>> _viewersOfViews = new Dictionary<IGeometryView<V>, IGeometryViewer<V>>();

        /// <summary>
        /// Creates a view mode.
        /// </summary>
        public SceneViewMode(IMaterial<V> defaultMaterial = null, TextMaterial<V> textMaterial = null)
        {
            DefaultMaterial = defaultMaterial;
            TextMaterial = textMaterial;
        }

        /// <inheritdoc/>
        public IMaterial<V> DefaultMaterial { get; set; }

        /// <inheritdoc/>
        public TextMaterial<V> TextMaterial { get; set; }

        /// <inheritdoc/>
        public IReadOnlyList<ISceneNodeViewer<V>> SceneNodeViewers => _sceneNodeViewers;

        /// <inheritdoc/>
        public IReadOnlyList<IGeometryViewer<V>> GeometryViewers => _geometryViewers;

        /// <inheritdoc/>
        public void SetViewers(IEnumerable<ISceneNodeViewer<V>> sceneNodeViewers, IEnumerable<IGeometryViewer<V>> geometryViewers)
        {
            _sceneNodeViewers = (sceneNodeViewers ?? Enumerable.Empty<ISceneNodeViewer<V>>()).ToArray();
            _geometryViewers = (geometryViewers ?? Enumerable.Empty<IGeometryViewer<V>>()).ToArray();
            _viewersOfViews.Clear();
        }

        /// <inheritdoc/>
        public virtual IMaterial<V> HighlightingMaterial(ISceneNodeView<V> sceneNodeView, IMaterial<V> material)
        {
            return material;
        }

        /// <inheritdoc/>
        public virtual IMaterial<V> SelectingMaterial(ISceneNodeView<V> sceneNodeView, IMaterial<V> material)
        {
            return material;
        }

        /// <inheritdoc/>
        public ISceneNodeViewer<V> FindSceneNodeViewer(ISceneNode<V> node)
        {
            return _sceneNodeViewers.FirstOrDefault(v => v.IsCompatible(node));
        }

        /// <inheritdoc/>
        public IGeometryViewer<V> FindGeometryViewer(ISceneNodeView<V> sceneNodeView, IGeometryView<V> geometryView = null)
        {
            if (geometryView != null && _viewersOfViews.TryGetValue(geometryView, out var viewer))
            {
                return viewer;
            }
            return _geometryViewers.FirstOrDefault(v => v.IsCompatible(sceneNodeView));
        }

        /// <summary>
        /// Makes the view of <paramref name="node"/> with its geometry views (by every compatible
        /// geometry viewer); null when no scene node viewer is compatible.
        /// </summary>
        public virtual ISceneNodeView<V> CreateView(ISceneNode<V> node, ISceneViewer<V> sceneViewer)
        {
            var view = FindSceneNodeViewer(node)?.CreateView(node, sceneViewer);
            if (view == null)
            {
                return null;
            }
            foreach (var geometryViewer in _geometryViewers)
            {
                if (!geometryViewer.IsCompatible(view))
                {
                    continue;
                }
                var geometryView = geometryViewer.Create(view);
                if (geometryView != null)
                {
                    view.GeometryViews.Add(geometryView);
                    _viewersOfViews[geometryView] = geometryViewer;
                }
            }
            return view;
        }

        /// <inheritdoc/>
        public void DisposeView(ISceneNodeView<V> view)
        {
            foreach (var geometryView in view.GeometryViews)
            {
                _viewersOfViews.Remove(geometryView);
            }
            view.Dispose();
        }
    }
}
