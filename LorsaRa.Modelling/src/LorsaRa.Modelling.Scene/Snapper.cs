using System;
using System.Linq;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Scene.Nodes;

namespace LorsaRa.Modelling.Scene
{
    /// <summary>
    /// What a snapper picks.
    /// </summary>
    public class SnapperSettings<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>Which nodes can be picked (null: all).</summary>
        public virtual Predicate<ISceneNode<V>> HitTestPredicate { get; set; }
    }

    /// <summary>
    /// How near the cursor of a snapper must be to a point to snap, and to a node to pick it.
    /// </summary>
    public class SnapParameters
    {
        /// <summary>Distance to a snap point, in viewport points.</summary>
        public double Distance { get; set; } = 8;

        /// <summary>Distance to the box of a node, in world units.</summary>
        public double HitTestTolerance { get; set; }
    }

    /// <summary>
    /// Follows the cursor of a host: highlights the node under it and, when snapping is on, moves
    /// the cursor to the nearest of the points of the node's box that <see cref="EnabledSnapTypes"/> names, within
    /// <see cref="SnapParameters"/> points.
    /// </summary>
    public class Snapper<V> : ObserverBase<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>
        /// Creates a snapper with <paramref name="settings"/>.
        /// </summary>
        public Snapper(SnapperSettings<V> settings)
        {
            Settings = settings ?? new SnapperSettings<V>();
        }

        /// <summary>What is picked.</summary>
        public SnapperSettings<V> Settings { get; }

        /// <summary>Which points of the box of the node under the cursor the cursor snaps to.</summary>
        public SnapPointType EnabledSnapTypes { get; set; }

        /// <summary>How near the cursor must be to snap, and to a node to pick it.</summary>
        public SnapParameters SnapParameters { get; } = new SnapParameters();

        /// <summary>Highlights the node under the cursor and snaps the cursor.</summary>
        protected override void DoOnMouseMove(Vector2 wpfPosition2D)
        {
            var host = Observable;
            var viewer = host?.CurrentRenderWindow?.SceneViewer;
            if (viewer?.ViewportToWorld == null)
            {
                return;
            }
            var hit = host.SceneManager.HitTest(host.CursorPositionInWorld, Settings.HitTestPredicate).FirstOrDefault()
                ?? host.SceneManager.PickableNodes(Settings.HitTestPredicate).FirstOrDefault(n => Selector<V>.Holds(n.GlobalBoundingBox, host.CursorPositionInWorld, SnapParameters.HitTestTolerance));
            var highlighted = host.SceneManager.HighlightedNodes;
            if (hit == null ? highlighted.Count > 0 : !(highlighted.Count == 1 && highlighted[0] == hit))
            {
                highlighted.Clear();
                if (hit != null)
                {
                    highlighted.Add(hit);
                }
                viewer.ForceRedraw();
            }
            if (hit == null || EnabledSnapTypes == SnapPointType.None)
            {
                return;
            }
            var box = hit.GlobalBoundingBox;
            var corners = box.Corners.ToList();
            var points = new System.Collections.Generic.List<V>();
            if ((EnabledSnapTypes & SnapPointType.Vertex) != 0)
            {
                points.AddRange(corners);
            }
            if ((EnabledSnapTypes & SnapPointType.Center) != 0)
            {
                points.Add(box.Position);
            }
            if ((EnabledSnapTypes & SnapPointType.Middle) != 0)
            {
                // Corners i and j share an edge when their indexes differ in one bit.
                for (int i = 0; i < corners.Count; i++)
                {
                    for (int bit = 1; bit < corners.Count; bit <<= 1)
                    {
                        var j = i ^ bit;
                        if (j > i)
                        {
                            V middle = default;
                            for (int k = 0; k < middle.Dimension; k++)
                            {
                                middle[k] = (corners[i][k] + corners[j][k]) / 2;
                            }
                            points.Add(middle);
                        }
                    }
                }
            }
            Vector2 best = wpfPosition2D;
            var bestDistance = SnapParameters.Distance;
            foreach (var point in points)
            {
                var p = viewer.WorldToViewport.TransformPoint(point);
                var onViewport = new Vector2(p[0], p[1]);
                var distance = (onViewport - wpfPosition2D).Norm;
                if (distance <= bestDistance)
                {
                    bestDistance = distance;
                    best = onViewport;
                }
            }
            host.CursorPositionOnViewport = best;
        }
    }

    /// <summary>
    /// Turns the camera of a host's current window about <see cref="Center"/> while the left
    /// button is held and the cursor moves; <see cref="Transform"/> is the turn since the last
    /// move.
    /// </summary>
    public class Trackball<V> : ObserverBase<V>
        where V : struct, IVector<V, double>
    {
        private bool _isDragging;
        private Vector2 _last;

        /// <summary>Raised when <see cref="Transform"/> changes.</summary>
        public event EventHandler TransformChanged;

        /// <summary>The modes the trackball may use; the first one is used.</summary>
        public System.Collections.Generic.IList<TrackballModes> AllowedModes { get; } =
            new System.Collections.Generic.List<TrackballModes> { TrackballModes.Free };

        /// <summary>The point turned about, in camera coordinates.</summary>
        public V Center { get; set; }

        /// <summary>Radians turned per viewport point the cursor moves.</summary>
        public double Sensitivity { get; set; } = 0.01;

        /// <summary>The turn since the last move, in camera coordinates.</summary>
        public ITransformation<V, double> Transform { get; protected set; }

        /// <summary>The normal of the plane the cursor moves on and its distance from the origin.</summary>
        public (V Normal, double Distance) WorkingPlane { get; private set; }

        /// <summary>Sets the plane the cursor moves on.</summary>
        public void SetWorkingPlane(V normal, double distance)
        {
            WorkingPlane = (normal, distance);
        }

        /// <inheritdoc/>
        protected override void DoSubscribe(ISceneViewerHost<V> observable)
        {
            if (observable is SceneViewerHost<V> host)
            {
                host.SceneViewerMouseLeftButtonDown += OnDown;
            }
            observable.SceneViewerMouseLeftButtonUp += OnUp;
        }

        /// <inheritdoc/>
        protected override void DoUnsubscribe(ISceneViewerHost<V> observable)
        {
            if (observable is SceneViewerHost<V> host)
            {
                host.SceneViewerMouseLeftButtonDown -= OnDown;
            }
            observable.SceneViewerMouseLeftButtonUp -= OnUp;
        }

        /// <inheritdoc/>
        protected override void DoOnMouseMove(Vector2 wpfPosition2D)
        {
            if (!_isDragging || AllowedModes.Count == 0)
            {
                return;
            }
            var delta = wpfPosition2D - _last;
            _last = wpfPosition2D;
            if (delta.IsZero)
            {
                return;
            }
            var transform = CreateTransform(AllowedModes[0], delta);
            if (transform != null)
            {
                Transform = transform;
                TransformChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The turn for a cursor move of <paramref name="delta"/> viewport points.</summary>
        protected virtual ITransformation<V, double> CreateTransform(TrackballModes mode, Vector2 delta)
        {
            if (Center is Vector3 center)
            {
                MatrixD3 m;
                switch (mode)
                {
                    case TrackballModes.Vertical:
                        m = MatrixD3.Rotation(Vector3.E2, delta.X1 * Sensitivity, center);
                        break;
                    case TrackballModes.Horizontal:
                        m = MatrixD3.Rotation(Vector3.E1, delta.X2 * Sensitivity, center);
                        break;
                    case TrackballModes.Pan:
                        m = MatrixD3.Translation(delta.X1 * Sensitivity, -delta.X2 * Sensitivity, 0);
                        break;
                    case TrackballModes.Zoom:
                        m = MatrixD3.Translation(0, 0, delta.X2 * Sensitivity);
                        break;
                    default:
                        var axis = new Vector3(delta.X2, delta.X1, 0);
                        m = MatrixD3.Rotation(axis.Normalized, axis.Norm * Sensitivity, center);
                        break;
                }
                return (ITransformation<V, double>)(object)m;
            }
            if (Center is Vector2 center2)
            {
                var m = mode == TrackballModes.Pan
                    ? MatrixD2.Translation(delta.X1 * Sensitivity, -delta.X2 * Sensitivity)
                    : MatrixD2.Rotation(delta.X1 * Sensitivity, center2);
                return (ITransformation<V, double>)(object)m;
            }
            return null;
        }

        private void OnDown(object sender, EventArgs e)
        {
            if (IsEnabled && Observable != null)
            {
                _isDragging = true;
                _last = Observable.CursorPositionOnViewportWithoutSnap;
            }
        }

        private void OnUp(object sender, EventArgs e)
        {
            _isDragging = false;
        }
    }
}
