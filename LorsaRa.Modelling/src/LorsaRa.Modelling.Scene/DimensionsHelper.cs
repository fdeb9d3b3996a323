/*
 * Places the labels of dimension batches in the 2D overlay scene of a render window.
 * DeployDimensions first removes the nodes it placed before. It then projects the boxes of the
 * nodes to avoid into overlay coordinates and places every position of every one-point and
 * two-point dimension, in batch order. For each placement, offsets are tried along the outgoing
 * directions, growing by the batch step, and the first one whose box clears both the scene boxes
 * and the boxes already placed is kept, so earlier dimensions get the free room first. _sceneBoxes
 * and _placedBoxes are shared by these steps and rebuilt on each deployment.
 */
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes;

namespace LorsaRa.Modelling.Scene
{
    /// <summary>
    /// Puts the dimensions of batches into the 2D overlay of a render window: each point is taken
    /// from world to viewport coordinates, and each dimension is moved along its outgoing
    /// directions, step by step, until it overlaps neither the scene nodes nor the dimensions
    /// already placed.
    /// </summary>
    public class DimensionsHelper<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>
        /// Overlay boxes of Nodes. They are tested for overlaps and also used to start two-point
        /// dimensions beyond the scene.
        /// </summary>
        private readonly List<IBoundingBox<Vector2>> _sceneBoxes = new List<IBoundingBox<Vector2>>();
        /// <summary>
        /// Boxes of the dimensions placed so far in the current deployment.
        /// </summary>
        private readonly List<IBoundingBox<Vector2>> _placedBoxes = new List<IBoundingBox<Vector2>>();

        /// <summary>
        /// Creates the helper for <paramref name="renderWindow"/>; the dimensions keep off
        /// <paramref name="nodes"/>.
        /// </summary>
        public DimensionsHelper(RenderWindow<V> renderWindow, ISceneNode<V>[] nodes)
        {
            RenderWindow = renderWindow;
            // A null array becomes an empty one, so the loops need no check.
            Nodes = nodes ?? new ISceneNode<V>[0];
        }

        /// <summary>The render window.</summary>
        public RenderWindow<V> RenderWindow { get; }

        /// <summary>The nodes dimensions keep off.</summary>
        public ISceneNode<V>[] Nodes { get; }

        /// <summary>The batches, placed in turn.</summary>
        public IList<IEnumerable<DimensionDataBatch<V>>> DimensionBatches { get; } = new List<IEnumerable<DimensionDataBatch<V>>>();

        /// <summary>Size of the marks and ticks at the ends of dimension lines, in scene units.</summary>
        public double DimensionEndSize { get; set; } = 0.002;

        /// <summary>The nodes made by the last <see cref="DeployDimensions"/>.</summary>
        public IList<ISceneNode<Vector2>> DeployedNodes { get; } = new List<ISceneNode<Vector2>>();

        /// <summary>
        /// Places the dimensions of all batches into the overlay scene (replacing those placed
        /// before by this helper).
        /// </summary>
        public void DeployDimensions()
        {
            // Until the window has both an overlay scene and a world-to-viewport transform,
            // nothing happens, not even removal of the earlier nodes.
            var overlay = RenderWindow?.SceneViewer2D?.SceneManager?.Scene;
            var toViewport = RenderWindow?.SceneViewer?.WorldToViewport;
            if (overlay == null || toViewport == null)
            {
                return;
            }
            // Removing the previously deployed nodes first means that repeated calls replace the
            // dimensions instead of stacking them.
            foreach (var node in DeployedNodes)
            {
                overlay.Children.Remove(node);
            }
            DeployedNodes.Clear();
            _placedBoxes.Clear();
            _sceneBoxes.Clear();
            // Every corner of a node's global box is projected, and the 2D box around the results
            // is kept; for example, a 3D box yields the box around its eight projected corners.
            // Nodes without a box are ignored.
            foreach (var node in Nodes)
            {
                var box = node.GlobalBoundingBox;
                if (box != null)
                {
                    _sceneBoxes.Add(new BoundingBox<Vector2>(box.Corners.Select(ToOverlay)));
                }
            }
            // Null batch lists and null dimension data are skipped, and only one-point and
            // two-point data are placed.
            foreach (var batch in DimensionBatches.Where(b => b != null).SelectMany(b => b))
            {
                foreach (var data in batch.DimensionsData ?? Enumerable.Empty<IDimensionData<V>>())
                {
                    switch (data)
                    {
                        case Dimension1Data<V> d1:
                            foreach (var position in d1.Positions)
                            {
                                Place1(batch, d1, position, overlay);
                            }
                            break;
                        case Dimension2Data<V> d2:
                            foreach (var position in d2.Positions)
                            {
                                Place2(batch, d2, position, overlay);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>A point from world to overlay coordinates.</summary>
        protected Vector2 ToOverlay(V point)
        {
            // The point goes through the viewer's world-to-viewport transform and keeps its first
            // two coordinates. It then goes through the 2D viewer's viewport-to-world transform,
            // when there is one, so it ends up in overlay scene units.
            var viewport = RenderWindow.SceneViewer.WorldToViewport.TransformPoint(point);
            var p = new Vector2(viewport[0], viewport[1]);
            var toWorld = RenderWindow.SceneViewer2D.ViewportToWorld;
            return toWorld == null ? p : toWorld.TransformPoint(p);
        }

        /// <summary>A direction from world to overlay coordinates (unit length, or zero).</summary>
        protected Vector2 DirectionToOverlay(V point, V direction)
        {
            // A second point is built one unit along the direction, and both points are projected.
            // The difference is normalized, so the result follows the projection at that point. A
            // direction that projects to no length gives zero.
            V end = default;
            for (int i = 0; i < end.Dimension; i++)
            {
                end[i] = point[i] + direction[i];
            }
            var d = ToOverlay(end) - ToOverlay(point);
            return d.IsZero ? d : d.Normalized;
        }

        private void Place1(DimensionDataBatch<V> batch, Dimension1Data<V> data, Dimension1Position<V> position, ISceneNode<Vector2> overlay)
        {
            if (batch.TestVisibility && !IsVisible(position.Position))
            {
                return;
            }
            var target = ToOverlay(position.Position);
            // Without outgoing directions, a single zero direction is tried, which keeps the
            // dimension at distance 0 and allows only one attempt.
            var directions = position.OutgoingDirections.Select(d => DirectionToOverlay(position.Position, d)).ToList();
            if (directions.Count == 0)
            {
                directions.Add(Vector2.Zero);
            }
            Dimension1 best = null;
            IBoundingBox<Vector2> bestBox = null;
            foreach (var direction in directions)
            {
                // Each direction gets up to MaxSteps + 1 attempts. If InitialDimensionDistance(0)
                // is 10 and Step is 5, the distances tried are 10, 15, 20, and so on.
                for (int step = 0; step <= batch.MaxSteps; step++)
                {
                    var distance = direction.IsZero ? 0 : batch.InitialDimensionDistance(0) + step * batch.Step;
                    // A fresh dimension comes from the factory on each attempt, so a rejected one
                    // is simply dropped.
                    var dimension = batch.Dimension1Factory(batch.TextMaterial, batch.Material);
                    dimension.Value = data.Value;
                    dimension.TargetPoint = target;
                    dimension.OutgoingDirection = direction * distance;
                    dimension.EndSize = DimensionEndSize;
                    dimension.Update();
                    // When there is a text node, only its box is tested, so the dimension's lines
                    // may cross other things.
                    var box = BoxOf(dimension.TextNode == null ? dimension.Nodes : new[] { dimension.TextNode });
                    // The first attempt, which is the closest offset along the first direction, is
                    // kept as the fallback.
                    if (best == null)
                    {
                        best = dimension;
                        bestBox = box;
                    }
                    if (Fits(batch, box))
                    {
                        Add(batch, dimension.Nodes, box, overlay);
                        return;
                    }
                    // With a zero direction the distance never changes, so further steps would
                    // only repeat the same attempt.
                    if (direction.IsZero)
                    {
                        break;
                    }
                }
            }
            // When nothing fits, the fallback is added only if the batch allows it; otherwise the
            // dimension is left out.
            if (best != null && batch.AddDimensionIfMaxStepIsReached)
            {
                Add(batch, best.Nodes, bestBox, overlay);
            }
        }

        private void Place2(DimensionDataBatch<V> batch, Dimension2Data<V> data, Dimension2Position<V> position, ISceneNode<Vector2> overlay)
        {
            // A two-point dimension is skipped only when both of its ends are invisible.
            if (batch.TestVisibility && !IsVisible(position.Start) && !IsVisible(position.End))
            {
                return;
            }
            var start = ToOverlay(position.Start);
            var end = ToOverlay(position.End);
            // A segment of zero length in the overlay is skipped, which also keeps the
            // normalization below from getting a zero vector.
            if ((end - start).IsZero)
            {
                return;
            }
            // Directions are projected at the start point, and zero ones are dropped. If none
            // remain, the left normal of start→end is used: for start (0, 0) and end (2, 0), along
            // is (1, 0) and the direction is (0, 1).
            var directions = position.OutgoingDirections.Select(d => DirectionToOverlay(position.Start, d)).Where(d => !d.IsZero).ToList();
            if (directions.Count == 0)
            {
                var along = (end - start).Normalized;
                directions.Add(new Vector2(-along.X2, along.X1));
            }
            Dimension2 best = null;
            IBoundingBox<Vector2> bestBox = null;
            foreach (var direction in directions)
            {
                // The scene reach is computed once per direction.
                var toEdge = DistanceToSceneEdge(start, end, direction);
                for (int step = 0; step <= batch.MaxSteps; step++)
                {
                    // InitialDimensionDistance is given how far the scene reaches past the
                    // segment, so a batch can start the dimension clear of the scene; each step
                    // then adds one Step.
                    var distance = batch.InitialDimensionDistance(toEdge) + step * batch.Step;
                    var dimension = new Dimension2(batch.TextMaterial, batch.Material)
                    {
                        Value = data.GetValue(position),
                        Start = start,
                        End = end,
                        Offset = direction * distance,
                        EndSize = DimensionEndSize,
                    };
                    dimension.Update();
                    // The first of the dimension's nodes is left out of the box that is tested.
                    var box = BoxOf(dimension.Nodes.Skip(1));
                    if (best == null)
                    {
                        best = dimension;
                        bestBox = box;
                    }
                    if (Fits(batch, box))
                    {
                        Add(batch, dimension.Nodes, box, overlay);
                        return;
                    }
                }
            }
            if (best != null && batch.AddDimensionIfMaxStepIsReached)
            {
                Add(batch, best.Nodes, bestBox, overlay);
            }
        }

        /// <summary>
        /// Takes the segment's farthest extent along the direction and returns how far any
        /// scene-box corner lies beyond it, or 0 when none does. With direction (0, 1), both ends
        /// at y = 2 and a corner at y = 7, the result is 5.
        /// </summary>
        private double DistanceToSceneEdge(Vector2 start, Vector2 end, Vector2 direction)
        {
            double max = 0;
            var from = System.Math.Max(start.DotProduct(direction), end.DotProduct(direction));
            foreach (var box in _sceneBoxes)
            {
                foreach (var corner in box.Corners)
                {
                    max = System.Math.Max(max, corner.DotProduct(direction) - from);
                }
            }
            return max;
        }

        private bool Fits(DimensionDataBatch<V> batch, IBoundingBox<Vector2> box)
        {
            // A dimension without a box always fits, and Add records no box for it.
            if (box == null)
            {
                return true;
            }
            if (batch.TestSceneIntersections && _sceneBoxes.Any(b => Overlaps(b, box)))
            {
                return false;
            }
            if (batch.TestDimensionIntersections && _placedBoxes.Any(b => Overlaps(b, box)))
            {
                return false;
            }
            return true;
        }

        private static bool Overlaps(IBoundingBox<Vector2> a, IBoundingBox<Vector2> b)
        {
            // The comparisons are strict, so boxes that only touch along an edge do not overlap.
            return a.MinCorner.X1 < b.MaxCorner.X1 && b.MinCorner.X1 < a.MaxCorner.X1
                && a.MinCorner.X2 < b.MaxCorner.X2 && b.MinCorner.X2 < a.MaxCorner.X2;
        }

        private bool IsVisible(V point)
        {
            var target = ToOverlay(point);
            var viewport = RenderWindow.SceneViewer.WorldToViewport.TransformPoint(point);
            var size = RenderWindow.Host?.Size;
            // Bounds are checked only when the host has a known, positive width; points exactly on
            // the edge count as inside.
            if (size.HasValue && size.Value.Width > 0
                && (viewport[0] < 0 || viewport[1] < 0 || viewport[0] > size.Value.Width || viewport[1] > size.Value.Height))
            {
                return false;
            }
            // A point is also rejected when either of its overlay coordinates is NaN.
            return !double.IsNaN(target.X1) && !double.IsNaN(target.X2);
        }

        private static IBoundingBox<Vector2> BoxOf(IEnumerable<ISceneNode<Vector2>> nodes)
        {
            var box = new BoundingBox<Vector2>();
            foreach (var node in nodes)
            {
                var nodeBox = node.BoundingBox;
                if (nodeBox != null)
                {
                    box.Include(nodeBox);
                }
            }
            // An empty union gives null, which Fits treats as fitting.
            return box.IsEmpty ? null : box;
        }

        private void Add(DimensionDataBatch<V> batch, IEnumerable<ISceneNode<Vector2>> nodes, IBoundingBox<Vector2> box, ISceneNode<Vector2> overlay)
        {
            // Nodes are moved to the batch's layer and recorded in DeployedNodes, so that the next
            // deployment removes them. The box then joins _placedBoxes, so later dimensions keep
            // clear of it.
            foreach (var node in nodes.ToList())
            {
                node.Layer = batch.Layer;
                overlay.Children.Add(node);
                DeployedNodes.Add(node);
            }
            if (box != null)
            {
                _placedBoxes.Add(box);
            }
        }
    }
}
