using System;
using System.Linq;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;

namespace LorsaRa.Modelling.Scene
{
    /// <summary>
    /// Selects the node under the cursor of a host when the left button is released: the pickable
    /// node whose box, grown by <see cref="HitTestTolerance"/> (world units), holds the cursor, the
    /// smallest first; none clears the selection.
    /// </summary>
    public class Selector<V> : ObserverBase<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>
        /// Creates a selector; the box of a box selection is drawn on the 2D overlay with
        /// <paramref name="boxFill"/> and <paramref name="boxWire"/>.
        /// </summary>
        public Selector(IMaterial<Vector2> boxFill, IMaterial<Vector2> boxWire)
        {
            BoxFill = boxFill;
            BoxWire = boxWire;
        }

        /// <summary>The fill of the selection box.</summary>
        public IMaterial<Vector2> BoxFill { get; }

        /// <summary>The outline of the selection box.</summary>
        public IMaterial<Vector2> BoxWire { get; }

        /// <summary>Whether dragging selects the nodes inside a box.</summary>
        public bool EnableBoxSelection { get; set; } = true;

        /// <summary>How far (world units) from a node's box the cursor may be to pick it.</summary>
        public double HitTestTolerance { get; set; }

        /// <inheritdoc/>
        protected override void DoSubscribe(ISceneViewerHost<V> observable)
        {
            observable.SceneViewerMouseLeftButtonUp += OnMouseLeftButtonUp;
        }

        /// <inheritdoc/>
        protected override void DoUnsubscribe(ISceneViewerHost<V> observable)
        {
            observable.SceneViewerMouseLeftButtonUp -= OnMouseLeftButtonUp;
        }

        private void OnMouseLeftButtonUp(object sender, EventArgs e)
        {
            var host = Observable;
            if (!IsEnabled || host?.SceneManager == null)
            {
                return;
            }
            var point = host.CursorPositionInWorld;
            var hit = host.SceneManager.PickableNodes()
                .Select(n => (Node: n, Box: n.GlobalBoundingBox))
                .Where(x => Holds(x.Box, point, HitTestTolerance))
                .OrderBy(x => x.Box.Size.Norm)
                .Select(x => x.Node)
                .FirstOrDefault();
            var selected = host.SceneManager.SelectedNodes;
            selected.Clear();
            if (hit != null)
            {
                selected.Add(hit);
            }
        }

        /// <summary>Whether <paramref name="box"/>, grown by <paramref name="tolerance"/> on every side, holds <paramref name="point"/>.</summary>
        internal static bool Holds(LorsaRa.Math.LinearAlgebra.Geometry.IBoundingBox<V> box, V point, double tolerance)
        {
            return Enumerable.Range(0, point.Dimension).All(i => point[i] >= box.MinCorner[i] - tolerance && point[i] <= box.MaxCorner[i] + tolerance);
        }
    }
}
