using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Scene.Nodes;

namespace LorsaRa.Modelling.Scene
{
    /// <summary>
    /// Hosts a scene for the user: its scene manager, its render windows, the cursor and the
    /// observers (snapping, trackball, ...) that react to the mouse and keys it passes on.
    /// </summary>
    public interface ISceneViewerHost<V> : INotifyPropertyChanged, IDisposable
        where V : struct, IVector<V, double>
    {
        /// <summary>Raised when a render window is added.</summary>
        event EventHandler<ValueEventArgs<RenderWindow<V>>> RenderWindowAdded;

        /// <summary>Raised when a render window is removed.</summary>
        event EventHandler<ValueEventArgs<RenderWindow<V>>> RenderWindowRemoved;

        /// <summary>Raised when the containers of the windows should measure again.</summary>
        event EventHandler InvalidateMeasure;

        /// <summary>Raised once the host is disposed.</summary>
        event EventHandler Disposed;

        /// <summary>Raised when the left mouse button is released over a window.</summary>
        event EventHandler SceneViewerMouseLeftButtonUp;

        /// <summary>The scene.</summary>
        SceneManager<V> SceneManager { get; }

        /// <summary>The render windows.</summary>
        RenderWindow<V>[] RenderWindows { get; }

        /// <summary>The window the user works in; null for none.</summary>
        RenderWindow<V> CurrentRenderWindow { get; }

        /// <summary>What the windows show.</summary>
        ContentViewMode ContentViewMode { get; set; }

        /// <summary>The plane the cursor moves on.</summary>
        WorkingPlane<V> WorkingPlane { get; }

        /// <summary>The cursor position on the current window's viewport, in points, before snapping.</summary>
        Vector2 CursorPositionOnViewportWithoutSnap { get; set; }

        /// <summary>The cursor position on the current window's viewport, in points, after snapping.</summary>
        Vector2 CursorPositionOnViewport { get; set; }

        /// <summary>The cursor position in world coordinates (on the working plane).</summary>
        V CursorPositionInWorld { get; }

        /// <summary>A new render window for this host (see <see cref="RenderWindowFactory{V}"/>).</summary>
        RenderWindow<V> CreateRenderWindow();

        /// <summary>Adds a render window; the first one becomes current.</summary>
        void AddRenderWindow(RenderWindow<V> renderWindow);

        /// <summary>Removes a render window.</summary>
        void RemoveRenderWindow(RenderWindow<V> renderWindow);

        /// <summary>Zooms the window to the whole scene.</summary>
        void EnsureAutoZoomSizeAll(RenderWindow<V> renderWindow);

        void OnSceneViewerMouseLeftButtonDown();
        void OnSceneViewerMouseLeftButtonUp();
        void OnSceneViewerMouseRightButtonDown();
        void OnSceneViewerMouseRightButtonUp();
        void OnSceneViewerMouseMiddleButtonDown();
        void OnSceneViewerMouseMiddleButtonUp();
        void OnSceneViewerMouseLeftButtonDoubleClick();
        void OnSceneViewerMouseEnter();
        void OnSceneViewerMouseLeave();
        void OnSceneViewerMouseWheel(int delta);
        void OnSceneViewerKeyDown(object key);
        void OnSceneViewerKeyUp(object key);
    }

    /// <summary>
    /// The base of scene viewer hosts.
    /// </summary>
    public abstract class SceneViewerHost<V> : NotifyPropertyChange, ISceneViewerHost<V>, IHaveDynamicProperties
        where V : struct, IVector<V, double>
    {
        private DynamicProperties _dp;
        private readonly List<RenderWindow<V>> _renderWindows = new List<RenderWindow<V>>();
        private RenderWindow<V> _currentRenderWindow;
        private ContentViewMode _contentViewMode = ContentViewMode.Zoom;
        private Vector2 _cursorPositionOnViewportWithoutSnap;
        private Vector2 _cursorPositionOnViewport;
        private WorkingPlane<V> _workingPlane;
        private ISceneNode<Vector2> _cursorNode;
        private bool _isDisposed;

        /// <summary>
        /// Creates a host of the scene of <paramref name="sceneManager"/>.
        /// </summary>
        protected SceneViewerHost(SceneManager<V> sceneManager)
        {
            SceneManager = sceneManager;
        }

        /// <inheritdoc/>
        public event EventHandler<ValueEventArgs<RenderWindow<V>>> RenderWindowAdded;

        /// <inheritdoc/>
        public event EventHandler<ValueEventArgs<RenderWindow<V>>> RenderWindowRemoved;

        /// <inheritdoc/>
        public event EventHandler InvalidateMeasure;

        /// <inheritdoc/>
        public event EventHandler Disposed;

        /// <inheritdoc/>
        public event EventHandler SceneViewerMouseLeftButtonUp;

        /// <summary>Raised when the left mouse button is pressed over a window.</summary>
        public event EventHandler SceneViewerMouseLeftButtonDown;

        /// <summary>Raised when the cursor moves over a window.</summary>
        public event EventHandler SceneViewerMouseMove;

        #region Properties

        /// <inheritdoc/>
        public SceneManager<V> SceneManager { get; }

        /// <summary>The root node of the scene.</summary>
        public ISceneNode<V> Scene
        {
            get { return SceneManager.Scene; }
            set { SceneManager.Scene = value; }
        }

        /// <inheritdoc/>
        public RenderWindow<V>[] RenderWindows => _renderWindows.ToArray();

        /// <inheritdoc/>
        public RenderWindow<V> CurrentRenderWindow
        {
            get { return _currentRenderWindow; }
            protected set { SetValue(nameof(CurrentRenderWindow), _currentRenderWindow != value, value, ref _currentRenderWindow, false); }
        }

        /// <inheritdoc/>
        public ContentViewMode ContentViewMode
        {
            get { return _contentViewMode; }
            set { SetValue(nameof(ContentViewMode), _contentViewMode != value, value, ref _contentViewMode); }
        }

        /// <summary>The observers subscribed to the host (snappers, trackballs, ...).</summary>
        public IList<ObserverBase<V>> Observers { get; } = new List<ObserverBase<V>>();

        /// <summary>The plane the cursor moves on.</summary>
        public WorkingPlane<V> WorkingPlane => _workingPlane ??= CreateDefaultWorkingPlane();

        /// <summary>The node drawn at the cursor in the overlay; null for none.</summary>
        public ISceneNode<Vector2> CursorNode
        {
            get { return _cursorNode ??= CreateDefaultCursorNode(); }
            set { _cursorNode = value; }
        }

        /// <summary>Values that users of the host keep with it.</summary>
        public DynamicProperties DP => _dp ??= new DynamicProperties();

        /// <summary>
        /// The value of <paramref name="property"/> kept with the host; when it was never set,
        /// its default if <paramref name="useDefaultValue"/>, else null.
        /// </summary>
        public object GetValue(DynamicProperty property, bool useDefaultValue = true)
        {
            return useDefaultValue || DP.Contains(property) ? DP.GetValue(property) : null;
        }

        /// <summary>Keeps <paramref name="value"/> of <paramref name="property"/> with the host.</summary>
        public void SetValue(DynamicProperty property, object value)
        {
            DP.SetValue(property, value);
        }

        /// <inheritdoc/>
        public Vector2 CursorPositionOnViewportWithoutSnap
        {
            get { return _cursorPositionOnViewportWithoutSnap; }
            set
            {
                if (SetValue(nameof(CursorPositionOnViewportWithoutSnap), !_cursorPositionOnViewportWithoutSnap.Equals(value), value, ref _cursorPositionOnViewportWithoutSnap, false))
                {
                    CursorPositionOnViewport = value;
                    foreach (var observer in Observers.ToList())
                    {
                        observer.OnMouseMove(value);
                    }
                    SceneViewerMouseMove?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <inheritdoc/>
        public Vector2 CursorPositionOnViewport
        {
            get { return _cursorPositionOnViewport; }
            set { SetValue(nameof(CursorPositionOnViewport), !_cursorPositionOnViewport.Equals(value), value, ref _cursorPositionOnViewport, false); }
        }

        /// <inheritdoc/>
        public V CursorPositionInWorld
        {
            get
            {
                var toWorld = CurrentRenderWindow?.SceneViewer?.ViewportToWorld;
                V point = default;
                point[0] = CursorPositionOnViewport.X1;
                point[1] = CursorPositionOnViewport.X2;
                return toWorld == null ? point : toWorld.TransformPoint(point);
            }
        }

        #endregion

        #region Render windows

        /// <inheritdoc/>
        public virtual RenderWindow<V> CreateRenderWindow()
        {
            return RenderWindowFactory<V>.Instance.CreateRenderWindow(this);
        }

        /// <inheritdoc/>
        public void AddRenderWindow(RenderWindow<V> renderWindow)
        {
            if (renderWindow == null || _renderWindows.Contains(renderWindow))
            {
                return;
            }
            DoAddRenderWindow(renderWindow);
            RenderWindowAdded?.Invoke(this, new ValueEventArgs<RenderWindow<V>>(renderWindow));
            InvalidateMeasure?.Invoke(this, EventArgs.Empty);
        }

        /// <inheritdoc/>
        public void RemoveRenderWindow(RenderWindow<V> renderWindow)
        {
            if (renderWindow == null || !_renderWindows.Contains(renderWindow))
            {
                return;
            }
            DoRemoveRenderWindow(renderWindow);
            RenderWindowRemoved?.Invoke(this, new ValueEventArgs<RenderWindow<V>>(renderWindow));
            InvalidateMeasure?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Adds the window: its viewer shows this scene, its overlay viewer an overlay scene with
        /// the cursor node; it becomes current when there is none.
        /// </summary>
        protected virtual void DoAddRenderWindow(RenderWindow<V> renderWindow)
        {
            _renderWindows.Add(renderWindow);
            if (renderWindow.SceneViewer != null)
            {
                renderWindow.SceneViewer.SceneManager = SceneManager;
            }
            if (renderWindow.SceneViewer2D != null)
            {
                var overlay = renderWindow.SceneViewer2D.SceneManager ??= new SceneManager<Vector2>();
                overlay.Scene ??= new GroupNode<Vector2>();
                if (CursorNode != null && CursorNode.Parent == null)
                {
                    overlay.Scene.Children.Add(CursorNode);
                }
            }
            if (renderWindow.Host != null)
            {
                renderWindow.Host.PropertyChanged += OnRenderWindowHostPropertyChanged;
            }
            if (CurrentRenderWindow == null)
            {
                CurrentRenderWindow = renderWindow;
            }
        }

        /// <summary>Removes the window.</summary>
        protected virtual void DoRemoveRenderWindow(RenderWindow<V> renderWindow)
        {
            _renderWindows.Remove(renderWindow);
            if (renderWindow.Host != null)
            {
                renderWindow.Host.PropertyChanged -= OnRenderWindowHostPropertyChanged;
            }
            if (CurrentRenderWindow == renderWindow)
            {
                CurrentRenderWindow = _renderWindows.FirstOrDefault();
            }
        }

        /// <summary>Called when a property of a window's surface changes; zooms a new-sized window as the content view mode says.</summary>
        protected virtual void OnRenderWindowHostPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var renderWindow = _renderWindows.FirstOrDefault(w => w.Host == sender);
            if (renderWindow != null && renderWindow.Host.IsReady
                && (e.PropertyName == nameof(IRenderWindowHost.Size) || e.PropertyName == nameof(IRenderWindowHost.IsReady))
                && ContentViewMode != ContentViewMode.Floating)
            {
                AutoZoom(renderWindow);
            }
        }

        #endregion

        #region Zooming

        /// <inheritdoc/>
        public void EnsureAutoZoomSizeAll(RenderWindow<V> renderWindow)
        {
            if (renderWindow?.Host != null && renderWindow.Host.HasSize)
            {
                AutoZoom(renderWindow);
            }
        }

        /// <summary>Zooms the window to the whole visible scene.</summary>
        protected virtual void AutoZoom(RenderWindow<V> renderWindow)
        {
            var viewer = renderWindow?.SceneViewer;
            if (viewer is Viewers.SceneViewer<V> sceneViewer)
            {
                sceneViewer.Zoom(sceneViewer.SceneBoundingBox, renderWindow.Host?.AspectRatio ?? 1);
            }
            else
            {
                viewer?.Camera?.Zoom(viewer.SceneBoundingBox, viewer.Padding, renderWindow.Host?.AspectRatio ?? 1);
            }
        }

        /// <summary>
        /// Sets the overlay camera of the window to see a window <paramref name="width"/> points
        /// wide at screen scale (in metres, as texts are measured), its origin at the top left
        /// corner of the window.
        /// </summary>
        protected virtual void Update2DCameraWidth(RenderWindow<V> renderWindow, double width)
        {
            if (renderWindow?.SceneViewer2D?.Camera is Nodes.D2.CameraNode camera && width > 0)
            {
                var size = renderWindow.Host.Size;
                var scale = Common.Helper.WPFPointToMeter;
                camera.Width = width * scale;
                camera.Transformation = MatrixD2.Translation(size.Width * scale / 2, -size.Height * scale / 2);
            }
        }

        #endregion

        #region Defaults

        /// <summary>The plane the cursor moves on: through the origin, across the last axis.</summary>
        protected virtual WorkingPlane<V> CreateDefaultWorkingPlane()
        {
            V normal = default;
            normal[normal.Dimension - 1] = 1;
            return new WorkingPlane<V>(default, normal);
        }

        /// <summary>The node drawn at the cursor in the overlay; null for none.</summary>
        protected virtual ISceneNode<Vector2> CreateDefaultCursorNode()
        {
            return null;
        }

        #endregion

        #region Input

        /// <inheritdoc/>
        public virtual void OnSceneViewerMouseLeftButtonDown()
        {
            SceneViewerMouseLeftButtonDown?.Invoke(this, EventArgs.Empty);
        }

        /// <inheritdoc/>
        public virtual void OnSceneViewerMouseLeftButtonUp()
        {
            SceneViewerMouseLeftButtonUp?.Invoke(this, EventArgs.Empty);
        }

        /// <inheritdoc/>
        public virtual void OnSceneViewerMouseRightButtonDown() { }

        /// <inheritdoc/>
        public virtual void OnSceneViewerMouseRightButtonUp() { }

        /// <inheritdoc/>
        public virtual void OnSceneViewerMouseMiddleButtonDown() { }

        /// <inheritdoc/>
        public virtual void OnSceneViewerMouseMiddleButtonUp() { }

        /// <inheritdoc/>
        public virtual void OnSceneViewerMouseLeftButtonDoubleClick() { }

        /// <inheritdoc/>
        public virtual void OnSceneViewerMouseEnter() { }

        /// <inheritdoc/>
        public virtual void OnSceneViewerMouseLeave()
        {
            SceneManager.HighlightedNodes.Clear();
        }

        /// <inheritdoc/>
        public virtual void OnSceneViewerMouseWheel(int delta) { }

        /// <inheritdoc/>
        public virtual void OnSceneViewerKeyDown(object key) { }

        /// <inheritdoc/>
        public virtual void OnSceneViewerKeyUp(object key) { }

        #endregion

        /// <summary>Unsubscribes the observers and disposes the windows.</summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;
            foreach (var observer in Observers.ToList())
            {
                observer.Unsubscribe();
            }
            foreach (var renderWindow in _renderWindows.ToList())
            {
                RemoveRenderWindow(renderWindow);
                renderWindow.Dispose();
            }
            Disposed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Something that follows a scene viewer host's cursor and input while subscribed to it.
    /// </summary>
    public abstract class ObserverBase<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>The host followed; null when not subscribed.</summary>
        public SceneViewerHost<V> Observable { get; private set; }

        /// <summary>Whether the observer reacts.</summary>
        public bool IsEnabled { get; set; }

        /// <summary>Follows <paramref name="observable"/> (and no other host).</summary>
        public void Subscribe(SceneViewerHost<V> observable)
        {
            if (Observable == observable)
            {
                return;
            }
            Unsubscribe();
            Observable = observable;
            observable.Observers.Add(this);
            DoSubscribe(observable);
        }

        /// <summary>Stops following the host.</summary>
        public void Unsubscribe()
        {
            var observable = Observable;
            if (observable == null)
            {
                return;
            }
            DoUnsubscribe(observable);
            observable.Observers.Remove(this);
            Observable = null;
        }

        internal void OnMouseMove(Vector2 position)
        {
            if (IsEnabled)
            {
                DoOnMouseMove(position);
            }
        }

        /// <summary>Called when the cursor moves to <paramref name="wpfPosition2D"/> (viewport points).</summary>
        protected virtual void DoOnMouseMove(Vector2 wpfPosition2D) { }

        /// <summary>Called when the observer starts following <paramref name="observable"/>.</summary>
        protected virtual void DoSubscribe(ISceneViewerHost<V> observable) { }

        /// <summary>Called when the observer stops following <paramref name="observable"/>.</summary>
        protected virtual void DoUnsubscribe(ISceneViewerHost<V> observable) { }
    }
}
