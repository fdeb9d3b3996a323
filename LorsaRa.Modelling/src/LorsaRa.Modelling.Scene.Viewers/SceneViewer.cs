using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Events;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Views;

namespace LorsaRa.Modelling.Scene.Viewers
{
    /// <summary>
    /// Something a render window host draws each frame.
    /// </summary>
    public interface ISceneViewer
    {
        /// <summary>The surface drawn on; set by the surface.</summary>
        IRenderWindowHost RenderWindowHost { get; set; }

        /// <summary>Called before a frame is drawn.</summary>
        void OnBeforeRendering(object sender, EventArgs e);

        /// <summary>Called to draw a frame.</summary>
        void OnRendering(object sender, EventArgs e);
    }

    /// <summary>
    /// Shows the scene of a scene manager through a camera: keeps the views of the visible nodes
    /// and the transformation from world to viewport coordinates.
    /// </summary>
    public interface ISceneViewer<V> : ISceneViewer, System.ComponentModel.INotifyPropertyChanged
        where V : struct, IVector<V, double>
    {
        /// <summary>How nodes are shown.</summary>
        ISceneViewMode<V> ViewMode { get; }

        /// <summary>The scene shown.</summary>
        SceneManager<V> SceneManager { get; set; }

        /// <summary>The camera.</summary>
        ICameraNode<V> Camera { get; set; }

        /// <summary>Space kept free around a zoomed box, in scene units.</summary>
        V Padding { get; set; }

        /// <summary>The box around the visible scene, in world coordinates; null when empty.</summary>
        IBoundingBox<V> SceneBoundingBox { get; }

        /// <summary>From world to viewport (points) coordinates.</summary>
        ITransformation<V, double> WorldToViewport { get; }

        /// <summary>From viewport (points) to world coordinates.</summary>
        ITransformation<V, double> ViewportToWorld { get; }

        /// <summary>The views of the visible nodes.</summary>
        IEnumerable<ISceneNodeView<V>> AllSceneNodeViews { get; }

        /// <summary>The size of the viewport that shows the current view at scale.</summary>
        Size2 GetSizeOfCurrentView();

        /// <summary>Draws again on the next frame.</summary>
        void ForceRedraw();

        /// <summary>
        /// Sets the camera to show <paramref name="boundingBox"/> (world coordinates) with the
        /// padding in a view of the given ratio; only its height when <paramref name="sizeMode"/>
        /// is <see cref="SizeModes3D.Height"/>.
        /// </summary>
        void Zoom(IBoundingBox<V> boundingBox, SizeModes3D sizeMode, double aspectRatio);
    }

    /// <summary>
    /// The base of scene viewers; a renderer draws the views it keeps.
    /// </summary>
    public abstract class SceneViewer<V> : NotifyPropertyChange, ISceneViewer<V>, IDisposable
        where V : struct, IVector<V, double>
    {
        /// <summary>Changes of these properties of a node make the views again.</summary>
        private static readonly HashSet<string> RecreatingProperties = new HashSet<string>
        {
            nameof(SceneManager<V>.Scene), nameof(ISceneNode<V>.Children), nameof(ISceneNode<V>.Layer), "Layer.IsVisible",
            SceneNode<V>.IsEnabledInStructureName, SceneNode<V>.IsVisibleInStructureName,
        };

        private readonly Dictionary<ISceneNode<V>, ISceneNodeView<V>> _views = new Dictionary<ISceneNode<V>, ISceneNodeView<V>>();
        private SceneManager<V> _sceneManager;
        private ICameraNode<V> _camera;
        private IRenderWindowHost _renderWindowHost;
        private ITransformation<V, double> _worldToViewport;
        private V _padding;
        private bool _recreateViews = true;

        /// <summary>
        /// Asked of the subscribers when a node of the scene changes: whether the views must be
        /// made again (else their parameters are refreshed).
        /// </summary>
        public class UpdateRequestEventArgs : EventArgs
        {
            /// <summary>Creates the request.</summary>
            public UpdateRequestEventArgs(ISceneNode<V> node, System.ComponentModel.PropertyChangedEventArgs args)
            {
                Node = node;
                Args = args;
            }

            /// <summary>The node that changed.</summary>
            public ISceneNode<V> Node { get; }

            /// <summary>What changed.</summary>
            public System.ComponentModel.PropertyChangedEventArgs Args { get; }

            /// <summary>True once a subscriber asked to make the views again.</summary>
            public bool IsRecreateRequested { get; private set; }

            /// <summary>Asks to make the views again.</summary>
            public void RequestRecreate()
            {
                IsRecreateRequested = true;
            }
        }

        /// <summary>
        /// Creates a viewer showing nodes as <paramref name="sceneViewMode"/> says.
        /// </summary>
        protected SceneViewer(ISceneViewMode<V> sceneViewMode)
        {
            ViewMode = sceneViewMode;
        }

        /// <summary>Raised when a node of the scene changes.</summary>
        public event EventHandler<UpdateRequestEventArgs> UpdateRequestEvent;

        /// <inheritdoc/>
        public ISceneViewMode<V> ViewMode { get; }

        /// <inheritdoc/>
        public SceneManager<V> SceneManager
        {
            get { return _sceneManager; }
            set
            {
                var old = _sceneManager;
                if (SetValue(nameof(SceneManager), old != value, value, ref _sceneManager, false))
                {
                    if (old != null)
                    {
                        old.SceneChanged -= OnSceneChanged;
                    }
                    if (value != null)
                    {
                        value.SceneChanged += OnSceneChanged;
                    }
                    RequestRecreate();
                }
            }
        }

        /// <inheritdoc/>
        public ICameraNode<V> Camera
        {
            get { return _camera; }
            set
            {
                var old = _camera;
                if (SetValue(nameof(Camera), old != value, value, ref _camera, false))
                {
                    if (old != null)
                    {
                        old.PropertyChanged -= OnCameraPropertyChanged;
                    }
                    if (value != null)
                    {
                        value.PropertyChanged += OnCameraPropertyChanged;
                    }
                    UpdateWorldToViewport();
                }
            }
        }

        /// <inheritdoc/>
        public V Padding
        {
            get { return _padding; }
            set { SetValue(nameof(Padding), !_padding.Equals(value), value, ref _padding, false); }
        }

        /// <inheritdoc/>
        public IRenderWindowHost RenderWindowHost
        {
            get { return _renderWindowHost; }
            set
            {
                var old = _renderWindowHost;
                if (SetValue(nameof(RenderWindowHost), old != value, value, ref _renderWindowHost, false))
                {
                    if (old != null)
                    {
                        old.PropertyChanged -= OnRenderWindowHostPropertyChanged;
                        DisposeViewersCache();
                    }
                    if (value != null)
                    {
                        value.PropertyChanged += OnRenderWindowHostPropertyChanged;
                    }
                    UpdateWorldToViewport();
                    RequestRecreate();
                }
            }
        }

        /// <summary>From scene units to points.</summary>
        public ITransformation<V, double> MeterToPixel { get; set; }

        /// <summary>From points to scene units.</summary>
        public ITransformation<V, double> PixelToMeter { get; set; }

        /// <inheritdoc/>
        public virtual IBoundingBox<V> SceneBoundingBox
        {
            get
            {
                var scene = SceneManager?.Scene;
                if (scene == null)
                {
                    return null;
                }
                var box = new BoundingBox<V>();
                foreach (var node in scene.ThisAndAllChildren())
                {
                    if (node is IGeometryNode<V> && node.IsVisibleInStructure())
                    {
                        var nodeBox = node.GlobalBoundingBox;
                        if (nodeBox != null)
                        {
                            box.Include(nodeBox);
                        }
                    }
                }
                return box.IsEmpty ? null : box;
            }
        }

        /// <inheritdoc/>
        public ITransformation<V, double> WorldToViewport
        {
            get { return _worldToViewport; }
            private set { SetValue(nameof(WorldToViewport), true, value, ref _worldToViewport, false); }
        }

        /// <inheritdoc/>
        public ITransformation<V, double> ViewportToWorld => WorldToViewport?.Inverse;

        /// <inheritdoc/>
        public IEnumerable<ISceneNodeView<V>> AllSceneNodeViews => _views.Values.ToList();

        /// <summary>The view of <paramref name="node"/>; null when it has none.</summary>
        public ISceneNodeView<V> GetView(ISceneNode<V> node)
        {
            return node != null && _views.TryGetValue(node, out var view) ? view : null;
        }

        /// <inheritdoc/>
        public abstract Size2 GetSizeOfCurrentView();

        /// <inheritdoc/>
        public void ForceRedraw()
        {
            if (RenderWindowHost != null)
            {
                RenderWindowHost.NeedsRedraw = true;
            }
        }

        /// <summary>Makes the views again before the next frame.</summary>
        public void RequestRecreate()
        {
            _recreateViews = true;
            ForceRedraw();
        }

        /// <summary>Makes the views of the visible nodes when asked to.</summary>
        public virtual void OnBeforeRendering(object sender, EventArgs e)
        {
            if (_recreateViews)
            {
                _recreateViews = false;
                RecreateViews();
            }
        }

        /// <inheritdoc/>
        public abstract void OnRendering(object sender, EventArgs e);

        /// <summary>
        /// Sets the camera so that <paramref name="boundingBox"/> (world coordinates), with the
        /// padding, fills a view of the given width to height ratio: the camera looks at its
        /// centre and sees its width, or its height when that is the larger one for the ratio.
        /// </summary>
        public virtual void Zoom(IBoundingBox<V> boundingBox, double aspectRatio)
        {
            if (boundingBox == null || boundingBox.IsEmpty || Camera == null)
            {
                return;
            }
            Camera.Zoom(boundingBox, Padding, aspectRatio);
            UpdateWorldToViewport();
        }

        /// <inheritdoc/>
        public virtual void Zoom(IBoundingBox<V> boundingBox, SizeModes3D sizeMode, double aspectRatio)
        {
            if (boundingBox == null || boundingBox.IsEmpty || Camera == null)
            {
                return;
            }
            Camera.Zoom(boundingBox, Padding, sizeMode, aspectRatio);
            UpdateWorldToViewport();
        }

        /// <summary>Disposes the views.</summary>
        public virtual void Dispose()
        {
            DisposeViews();
            DisposeViewersCache();
            SceneManager = null;
            Camera = null;
        }

        /// <summary>From the camera's projection cube (-1..1) to viewport coordinates.</summary>
        protected abstract ITransformation<V, double> CreateHomogeneousToViewport();

        /// <summary>Frees what the geometry viewers keep for this viewer.</summary>
        protected abstract void DisposeViewersCache();

        /// <summary>The transformation used while there is no camera (identity).</summary>
        protected abstract ITransformation<V, double> CreateDefaultTransformation();

        /// <summary>Recomputes <see cref="WorldToViewport"/> from the camera and the surface.</summary>
        protected void UpdateWorldToViewport()
        {
            if (Camera == null || RenderWindowHost == null || !RenderWindowHost.HasSize)
            {
                WorldToViewport = CreateDefaultTransformation();
                return;
            }
            var size = Camera.GetViewportSize(RenderWindowHost.AspectRatio);
            var transformation = Camera.View?.Clone() ?? CreateDefaultTransformation();
            transformation = transformation.AppendIfNotNull(Projections.Scaling<V>(size.Width == 0 ? 1 : 2 / size.Width, size.Height == 0 ? 1 : 2 / size.Height));
            transformation = transformation.AppendIfNotNull(CreateHomogeneousToViewport());
            WorldToViewport = transformation;
        }

        /// <summary>Called when a property of the surface changes.</summary>
        protected virtual void OnRenderWindowHostPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IRenderWindowHost.Size) || e.PropertyName == nameof(IRenderWindowHost.IsReady))
            {
                UpdateWorldToViewport();
                ForceRedraw();
            }
        }

        private void OnCameraPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateWorldToViewport();
            ForceRedraw();
        }

        private void OnSceneChanged(object sender, SceneChangedEventArgs<V> e)
        {
            var request = new UpdateRequestEventArgs(e.Node, e.Args);
            UpdateRequestEvent?.Invoke(this, request);
            if (request.IsRecreateRequested || RecreatingProperties.Contains(e.Args.PropertyName))
            {
                RequestRecreate();
                return;
            }
            var view = GetView(e.Node);
            if (view != null)
            {
                foreach (var node in e.Node.ThisAndAllChildren())
                {
                    GetView(node)?.EnqueGeometryViewsParametersBlockUpdate();
                }
            }
            ForceRedraw();
        }

        private void RecreateViews()
        {
            DisposeViews();
            var scene = SceneManager?.Scene;
            if (scene == null || ViewMode == null)
            {
                return;
            }
            foreach (var node in scene.ThisAndAllChildren())
            {
                if (!node.IsVisibleInStructure())
                {
                    continue;
                }
                var view = ViewMode.CreateView(node, this);
                if (view != null)
                {
                    _views[node] = view;
                }
            }
        }

        private void DisposeViews()
        {
            foreach (var view in _views.Values)
            {
                ViewMode?.DisposeView(view);
            }
            _views.Clear();
        }
    }
}
