/*
 * Provides the base for 3D product viewers: it picks an orthographic or perspective camera from
 * the chosen SceneView, keeps viewer-owned layers for manipulation space, dimensions, overlay and
 * branch lines, and redraws the 2D dimension overlay. Property setters report changes, and
 * DoOnPropertyChanged turns them into layer visibility changes, SetView calls and overlay
 * refreshes. SetView, AutoZoom, host resizes and trackball moves all end in UpdateOverlay. That
 * method asks the derived class for dimension batches, zooms to the scene's bounding box and
 * deploys the dimensions. A new scene has its nodes re-pointed to the viewer's own layer objects,
 * so the visibility toggles reach loaded content.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Modelling.Scene.Nodes;
using AlvoNor.Products;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace AlvoNor.Core
{
    public abstract class SceneViewer3D : LorsaRa.Modelling.Scene.D3.SceneViewerHost
    {
        #region Nested Comparer

        /// <summary>
        /// Sorts geometry views. Because false compares below true, opaque views come before
        /// transparent ones. Among views with the same transparency, non-curves come before curves.
        /// </summary>
        public class RenderableComparer : IComparer<LorsaRa.Modelling.Scene.Views.IGeometryView<LorsaRa.Math.LinearAlgebra.Vector3>>
        {
            public int Compare(LorsaRa.Modelling.Scene.Views.IGeometryView<LorsaRa.Math.LinearAlgebra.Vector3> x, LorsaRa.Modelling.Scene.Views.IGeometryView<LorsaRa.Math.LinearAlgebra.Vector3> y)
            {
                // The transparency flag is the primary key. The curve flag is only consulted when
                // both views agree on transparency.
                var result = x.IsTransparent().CompareTo(y.IsTransparent());

                if (result != 0)
                {
                    return result;
                }

                return x.IsCurve().CompareTo(y.IsCurve());
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// This single orthographic camera is shared by every axis-aligned view (Top, Bottom,
        /// Front, Back, Left, Right). SetView only re-orients it.
        /// </summary>
        LorsaRa.Modelling.Scene.Nodes.D3.OrthographicCameraNode _orthoCamera;
        private LorsaRa.Modelling.Scene.ISceneNodeLayer _manipulationSpaceLayer;
        private LorsaRa.Modelling.Scene.ISceneNodeLayer _dimensionLayer;
        private LorsaRa.Modelling.Scene.ISceneNodeLayer _overlayLayer;
        private LorsaRa.Modelling.Scene.ISceneNodeLayer _branchLinesLayer;
        /// <summary>
        /// Defaults to false, so EnsureZoomingBoundingBox leaves zoom boxes unchanged until
        /// ZoomUniformly is switched on.
        /// </summary>
        private bool _zoomUniformly = false;

        #endregion

        #region Constructor

        public SceneViewer3D(Boolean initManipulators)
            : base(new LorsaRa.Modelling.Scene.D3.SceneManager())
        {
            this._orthoCamera = new LorsaRa.Modelling.Scene.Nodes.D3.OrthographicCameraNode(
                LorsaRa.Math.LinearAlgebra.Vector3.Zero,
                LorsaRa.Math.LinearAlgebra.Vector3.E3,
                LorsaRa.Math.LinearAlgebra.Vector3.E2,
                0.5, 0.125, 1000.0);

            // The manipulation-space and branch-lines layers carry fixed ids. ReplaceLayers and
            // the auto-zoom filter recognise nodes by those ids, not by object identity.
            this._manipulationSpaceLayer = AlvoNor.Products.Helper.CreateManipulationSpaceLayer();
            this._dimensionLayer = AlvoNor.Products.Helper.CreateDimensionLayer();
            this._overlayLayer = new LorsaRa.Modelling.Scene.SceneNodeLayer(Guid.NewGuid(), "Overlay layer", isVisible: true);
            // Branch lines start hidden, and GetAutoZoomBoundingBox leaves them out of the zoom
            // box whatever their visibility.
            this._branchLinesLayer = new LorsaRa.Modelling.Scene.SceneNodeLayer(Helper.BranchLinesLayerId) {IsVisible = false};

            // Defaults to true, so switching to the isometric view turns the dimension layer off
            // in SetView.
            this.HideDimensionLayerInPerspectiveView = true;

            this.ContentViewMode = LorsaRa.Modelling.Scene.ContentViewMode.Floating;

            // Without manipulators there is no trackball among the observers. The trackball
            // lookups in UpdateTrackballCenter and SetView then find nothing and do nothing.
            if (initManipulators)
            {
                {
                    // The snapper hit-tests through EDHitTestPredicate, which excludes nodes on
                    // the manipulation-space and zero layers. EnabledSnapTypes starts as None.
                    var s = new LorsaRa.Modelling.Scene.D3.Snapper(new LorsaRa.Modelling.Scene.D3.SnapperSettings { HitTestPredicate = EDHitTestPredicate });
                    s.EnabledSnapTypes = LorsaRa.Math.LinearAlgebra.Geometry.SnapPointType.None;
                    s.IsEnabled = true;
                    s.Subscribe(this);
                }

                var tb = new LorsaRa.Modelling.Scene.D3.Trackball();
                tb.TransformChanged += this.OnTrackballTransformChanged;
                tb.IsEnabled = true;
                // Clearing AllowedModes first leaves Free as the only trackball mode.
                tb.AllowedModes.Clear();
                tb.AllowedModes.Add(LorsaRa.Modelling.Scene.TrackballModes.Free);
                tb.Subscribe(this);
                this.UpdateTrackballCenter();
            }

            this.SceneManager.PropertyChanged += OnSceneManagerPropertyChanged;
            // A node may start traversal when FindParent finds no ancestor tagged with a Product,
            // or when the match is the node itself.
            this.SceneManager.NodeTranversalStartPredicate = delegate (LorsaRa.Modelling.Scene.Nodes.ISceneNode<LorsaRa.Math.LinearAlgebra.Vector3> n)
            {
                var parent = n.FindParent(delegate (LorsaRa.Common.IParent<LorsaRa.Modelling.Scene.Nodes.ISceneNode<LorsaRa.Math.LinearAlgebra.Vector3>> n2)
                {
                    return (n2 as LorsaRa.Modelling.Scene.Nodes.ISceneNode<LorsaRa.Math.LinearAlgebra.Vector3>)?.Tag is LorsaRa.Products.Product;
                });
                return parent == null || parent == n;
            };
            // Traversal stops at any node whose Tag is a Product.
            this.SceneManager.NodeTranversalEndPredicate = delegate (LorsaRa.Modelling.Scene.Nodes.ISceneNode<LorsaRa.Math.LinearAlgebra.Vector3> n)
            {
                return n.Tag is LorsaRa.Products.Product;
            };
        }

        #endregion

        #region Properties

        /// <summary>
        /// Defaults to true. UpdateOverlay reads it to decide whether to re-zoom after deploying
        /// dimensions in non-isometric views.
        /// </summary>
        bool _autoZoomWhenDeploingDimensions = true;

        /// <summary>
        /// Starts as IsometricView, so the first SetView call from DoAddRenderWindow selects a
        /// perspective camera.
        /// </summary>
        private AlvoNor.Products.CameraView _sceneViewView = AlvoNor.Products.CameraView.IsometricView;
        public AlvoNor.Products.CameraView SceneView
        {
            get { return this._sceneViewView; }
            // The changed-flag passed to SetValue compares the old and new values.
            // DoOnPropertyChanged reacts to this property's name by calling SetView with the new
            // value.
            set { SetValue(nameof(this.SceneView), _sceneViewView != value, value, ref _sceneViewView); }
        }

        private bool _showManipulationLayer;
        public bool ShowManipulationLayer
        {
            get { return this._showManipulationLayer; }
            set { SetValue(nameof(this.ShowManipulationLayer), _showManipulationLayer != value, value, ref _showManipulationLayer); }
        }

        private bool _showDimensionLayer;
        public bool ShowDimensionLayer
        {
            get { return this._showDimensionLayer; }
            set { SetValue(nameof(this.ShowDimensionLayer), _showDimensionLayer != value, value, ref _showDimensionLayer); }
        }

        private bool _showBranchLines;
        public bool ShowBranchLines
        {
            get { return this._showBranchLines; }
            set { SetValue(nameof(ShowBranchLines), _showBranchLines != value, value, ref _showBranchLines); }
        }

        public LorsaRa.Modelling.Scene.Nodes.D3.ProjectionCameraNode CurrentCamera
        {
            get
            {
                // Returns null when the render window's camera is not a ProjectionCameraNode.
                return this.CurrentRenderWindow.SceneViewer.Camera as LorsaRa.Modelling.Scene.Nodes.D3.ProjectionCameraNode;
            }
        }

        public LorsaRa.Modelling.Scene.ISceneNodeLayer ManipulationSpaceLayer
        {
            get { return this._manipulationSpaceLayer; }
        }

        public LorsaRa.Modelling.Scene.ISceneNodeLayer DimensionLayer
        {
            get { return this._dimensionLayer; }
        }

        public LorsaRa.Modelling.Scene.ISceneNodeLayer OverlayLayer
        {
            get { return this._overlayLayer; }
        }

        public LorsaRa.Modelling.Scene.ISceneNodeLayer BranchLinesLayer
        {
            get { return this._branchLinesLayer; }
        }

        /// <summary>
        /// Combines the 3D auto-zoom box with the 2D overlay's extent. The 2D box is taken into
        /// viewport coordinates, and its corners are then mapped back into world space. The result
        /// is a zoom target that also fits the dimension annotations.
        /// </summary>
        public LorsaRa.Math.LinearAlgebra.Geometry.IBoundingBox<LorsaRa.Math.LinearAlgebra.Vector3> SceneBoundingBoxIncluding2D
        {
            get
            {
                var renderWindow = this.CurrentRenderWindow;
                if (renderWindow == null) return null;

                var bb = GetAutoZoomBoundingBox(renderWindow, this);
                if (bb == null) return null;

                // Works on a clone, so the Include call below changes only the copy that is
                // returned.
                bb = LorsaRa.Common.Helper.CloneOrDefault(bb);

                var bb2d = renderWindow.SceneViewer2D.SceneBoundingBox as LorsaRa.Math.LinearAlgebra.Geometry.BoundingBox<LorsaRa.Math.LinearAlgebra.Vector2>;
                if( bb2d != null)
                {
                    bb2d = LorsaRa.Common.Helper.CloneOrDefault(bb2d);
                    bb2d.Transform(renderWindow.SceneViewer2D.WorldToViewport);

                    var vw = (LorsaRa.Math.LinearAlgebra.MatrixD3)renderWindow.SceneViewer.ViewportToWorld;

                    // Each 2D corner becomes a 3D point at depth 0.001 in viewport space before
                    // ViewportToWorld maps it. The box built from these points is what widens the
                    // 3D box.
                    var bb3d = LorsaRa.Math.LinearAlgebra.Geometry.D3.BoundingBox.FromPoints(
                        bb2d.Corners.Select(p => vw.TransformPoint(new LorsaRa.Math.LinearAlgebra.Vector3(p, 0.001))).ToArray());

                    bb.Include(bb3d);
                }

                return bb;
            }
        }

        private LorsaRa.Modelling.Scene.Nodes.D3.PerspectiveCameraNode _perspectiveCamera;
        public LorsaRa.Modelling.Scene.Nodes.D3.PerspectiveCameraNode PerspectiveCamera
        {
            get { return this._perspectiveCamera; }
            set { this.SetValue(nameof(this.PerspectiveCamera), this._perspectiveCamera != value, value, ref this._perspectiveCamera); }
        }

        /// <summary>
        /// When true, SetView switches ShowDimensionLayer off whenever the isometric (default) view
        /// is chosen.
        /// </summary>
        public Boolean HideDimensionLayerInPerspectiveView { get; set; }

        public Boolean AutoZoomWhenDeploingDimensions
        {
            get { return this._autoZoomWhenDeploingDimensions; }
            set { SetValue(nameof(AutoZoomWhenDeploingDimensions), _autoZoomWhenDeploingDimensions != value, value, ref _autoZoomWhenDeploingDimensions); }
        }

        public Boolean ZoomUniformly
        {
            get { return this._zoomUniformly; }
            set { SetValue(nameof(this.ZoomUniformly), this._zoomUniformly != value, value, ref this._zoomUniformly); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds the 2D overlay in a fixed order: clear it, collect batches, optionally zoom,
        /// deploy dimensions, optionally zoom again and redeploy, restore padding, then re-center
        /// the trackball. Trackball moves pass zoom as false so the user's camera is not reframed.
        /// </summary>
        public void UpdateOverlay(Boolean zoom = true)
        {
            var renderWindow = this.CurrentRenderWindow;
            if (renderWindow == null) return;

            var viewportSize = renderWindow.Host.Size;

            if (!viewportSize.HasArea) return;

            var overlayScene = renderWindow.SceneViewer2D.SceneManager.Scene;

            if (overlayScene == null) return;

            // The overlay is cleared before the early returns below. If the 3D scene is missing,
            // the overlay is left empty rather than stale.
            overlayScene.Children.Clear();

            var sceneNode = renderWindow.SceneViewer.SceneManager.Scene;
            if (sceneNode == null) return;

            var dimensionDataBatches = new List<LorsaRa.Modelling.Scene.DimensionDataBatch<LorsaRa.Math.LinearAlgebra.Vector3>>();

            FillDimensionBatches(dimensionDataBatches);

            if (dimensionDataBatches != null)
            {
                // Width over height of the host, e.g. 800 by 400 gives 2. The same ratio is passed
                // to both Zoom calls below.
                var aspectRatio = (viewportSize.Width / viewportSize.Height);
                var viewer = renderWindow.SceneViewer;
                // The viewer's padding is saved here and restored after the zooms. The isometric
                // view zooms with zero padding without changing padding permanently.
                var currentPadding = viewer.Padding;

                if (this.SceneView == AlvoNor.Products.CameraView.IsometricView)
                {
                    viewer.Padding = LorsaRa.Math.LinearAlgebra.Vector3.Zero;
                }

                if (zoom)
                {
                    var boundingBox = GetAutoZoomBoundingBox(renderWindow, this);
                    // When no geometry node is found, both corners stay NaN, so the NaN check
                    // skips the zoom.
                    if (!boundingBox.MinCorner.IsNaN())
                    {
                        this.EnsureZoomingBoundingBox(ref boundingBox);
                        renderWindow.SceneViewer.Zoom(boundingBox, LorsaRa.Common.SizeModes3D.Combined, aspectRatio);
                    }
                }

                if (!dimensionDataBatches.IsEmpty())
                {
                    // Only enabled, structure-visible product nodes outside the manipulation-space
                    // group are given to the dimension helper. Universal units and flange
                    // connectors are excluded.
                    var nodes = GetNodesForDimensionHelper(renderWindow);
                    var dh = new LorsaRa.Modelling.Scene.D3.DimensionsHelper(renderWindow, nodes.ToArray());
                    dh.DimensionEndSize = 0.003; // 3mm
                    dh.DimensionBatches.Add(dimensionDataBatches);
             
                    dh.DeployDimensions();
                    // Once dimensions are deployed in an axis view, the 2D annotations can reach
                    // beyond the model. The view therefore zooms again to the combined 3D and 2D
                    // box.
                    if (zoom && this.SceneView != AlvoNor.Products.CameraView.IsometricView && this.AutoZoomWhenDeploingDimensions)
                    {
                        var bb4Zoom = this.SceneBoundingBoxIncluding2D;
                        if (bb4Zoom != null)
                        {
                            var g3d = bb4Zoom as LorsaRa.Math.LinearAlgebra.Geometry.D3.BoundingBox;
                            // Grows the box by 15 percent on each axis, e.g. a half-size of 2
                            // becomes 2.3.
                            g3d.HalfSize *= 1.15;
                            this.EnsureZoomingBoundingBox(ref bb4Zoom);
                            renderWindow.SceneViewer.Zoom(bb4Zoom, LorsaRa.Common.SizeModes3D.Combined, aspectRatio);
                            // The dimensions are deployed a second time because the zoom just
                            // changed the view they were laid out for.
                            dh.DeployDimensions();
                        }
                    }
                }

                viewer.Padding = currentPadding;
            }

            this.UpdateTrackballCenter();
        }

        /// <summary>
        /// Only acts when ZoomUniformly is true. It keeps the box center and builds the new
        /// half-size from the largest half-size component, e.g. (2, 1, 0.5) gives 2.
        /// </summary>
        void EnsureZoomingBoundingBox(ref LorsaRa.Math.LinearAlgebra.Geometry.IBoundingBox<LorsaRa.Math.LinearAlgebra.Vector3> boundingBox)
        {
            if (!this.ZoomUniformly) return;

            var max = boundingBox.HalfSize.MaxComponent;
            boundingBox = new LorsaRa.Math.LinearAlgebra.Geometry.D3.BoundingBox(boundingBox.Position, new LorsaRa.Math.LinearAlgebra.Vector3(max));
        }

        /// <summary>
        /// The trackball center is the center of the scene's visible bounding box, transformed by
        /// the camera's view. The working plane has normal E3, and its distance is the absolute E3
        /// component of that point, e.g. a center of (1, 2, -5) gives 5. The camera is then zoomed
        /// by height to the same box using the host's aspect ratio.
        /// </summary>
        public void UpdateTrackballCenter()
        {
            var boundingBox = this.Scene?.VisibleGlobalBoundingBox;

            // With no scene, or no visible bounding box, nothing is changed.
            if (boundingBox == null) return;
            
            var trackball = this.Observers.OfType<LorsaRa.Modelling.Scene.D3.Trackball>().FirstOrDefault();
            var sceneViewer = this.CurrentRenderWindow?.SceneViewer;

            if (trackball == null || sceneViewer == null) return;

            var newCenter = boundingBox.Position;

            if (sceneViewer != null && sceneViewer.Camera?.View != null)
            {
                sceneViewer.Camera?.View?.TransformPoint(ref newCenter);
            }

            trackball.Center = newCenter;
            trackball.SetWorkingPlane(LorsaRa.Math.LinearAlgebra.Vector3.E3, Math.Abs(LorsaRa.Math.LinearAlgebra.Vector3.E3.DotProduct(newCenter)));

            if (sceneViewer != null)
            {
                sceneViewer.Camera?.Zoom(boundingBox, sceneViewer.Padding, LorsaRa.Common.SizeModes3D.Height,
                    this.CurrentRenderWindow.Host.AspectRatio);
            }
        }

        /// <summary>
        /// Returns 80 percent of the smaller full extent of the port's region. For an ellipse with
        /// half-sizes 0.5 and 0.25 this is min(1.0, 0.5) × 0.8 = 0.4. It falls back to 0.3 when
        /// there is no region, or when the region is neither an ellipse nor a rectangle.
        /// </summary>
        public static double GetArrowSize(LorsaRa.Common.Connections.IConnectionPort port)
        {
            double size = 0.3;

            var region = LorsaRa.Math.Connections.Helper.Region(port);
            if (region != null)
            {
                if (region is LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse)
                {
                    var ellipse = region as LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse;
                    size = Math.Min(ellipse.HalfSize.Width * 2.0, ellipse.HalfSize.Height * 2.0) * 0.8;
                }
                else
                {
                    var rectangle = region as LorsaRa.Math.LinearAlgebra.Geometry.D2.Rectangle;
                    if (rectangle != null)
                    {
                        size = Math.Min(rectangle.HalfSize.Width * 2.0, rectangle.HalfSize.Height * 2.0) * 0.8;
                    }
                }
            }

            return size;
        }

        /// <summary>
        /// Grows a pair of corner points, starting as NaN, over every geometry node under the scene
        /// root. Each node is grown in its global transformation. Nodes on the branch-lines layer
        /// are skipped, so hidden or shown branch lines never change the zoom.
        /// </summary>
        private static LorsaRa.Math.LinearAlgebra.Geometry.IBoundingBox<LorsaRa.Math.LinearAlgebra.Vector3> GetAutoZoomBoundingBox(LorsaRa.Modelling.Scene.RenderWindow<LorsaRa.Math.LinearAlgebra.Vector3> currentRenderWindow, SceneViewer3D sv)
        {
            var startNode = currentRenderWindow?.SceneViewer?.SceneManager.Scene;

            var first = LorsaRa.Math.LinearAlgebra.Vector3.NaN;
            var second = LorsaRa.Math.LinearAlgebra.Vector3.NaN;

            foreach (var item in LorsaRa.Common.Collections.Helper.ThisAndAllChildren(startNode).OfType<LorsaRa.Modelling.Scene.Nodes.IGeometryNode<LorsaRa.Math.LinearAlgebra.Vector3>>())
            {
                if (item.Layer != null && item.Layer.Id == Helper.BranchLinesLayerId)
                {
                    continue;
                }

                item.GrowBoundingBox(ref first, ref second, true, true, item.GlobalTransformation);
            }
            
            return LorsaRa.Math.LinearAlgebra.Geometry.D3.BoundingBox.FromPoints(new[] {first, second});
        }

        /// <summary>
        /// A node is included only if it is enabled, visible in the structure and outside the
        /// manipulation-space dimensions group. It also needs a Product, taken from its own Tag or
        /// from the Tag of the nearest GroupNode parent.
        /// </summary>
        private static List<LorsaRa.Modelling.Scene.Nodes.ISceneNode<LorsaRa.Math.LinearAlgebra.Vector3>> GetNodesForDimensionHelper(LorsaRa.Modelling.Scene.RenderWindow<LorsaRa.Math.LinearAlgebra.Vector3> currentRenderWindow)
        {
            var result = new List<LorsaRa.Modelling.Scene.Nodes.ISceneNode<LorsaRa.Math.LinearAlgebra.Vector3>>();

            foreach (var node in LorsaRa.Common.Collections.Helper.ThisAndAllChildren(currentRenderWindow.SceneViewer.SceneManager.Scene).OfType<LorsaRa.Modelling.Scene.Nodes.IGeometryNode<LorsaRa.Math.LinearAlgebra.Vector3>>())
            {
                if (!node.IsEnabled) continue;

                if (!node.IsVisibleInStructure()) continue;

                if (node.BoundingBoxDimesionsGroup() == AlvoNor.Products.Helper.ManipulationSpaceGroup) continue;

                var parentItem = node.Tag as LorsaRa.Products.Product;
                if (parentItem == null)
                {
                    parentItem = (node.FindParent(n => n is LorsaRa.Modelling.Scene.Nodes.GroupNode<LorsaRa.Math.LinearAlgebra.Vector3>) as LorsaRa.Modelling.Scene.Nodes.GroupNode<LorsaRa.Math.LinearAlgebra.Vector3>)?.Tag as LorsaRa.Products.Product;
                }

                if (parentItem == null) continue;

                var spec_unit = parentItem.Specification as LorsaRa.Products.HVAC.Units.Universal.Specification;
                var spec_comp = parentItem.Specification as LorsaRa.Products.HVAC.Components.FlangeConnector.Specification;
                // Products whose Specification is a universal unit or a flange connector
                // specification are left out of the dimension helper.
                if (spec_unit == null && spec_comp == null)
                {
                    result.Add(node);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns no cursor node, so this viewer supplies none.
        /// </summary>
        protected override LorsaRa.Modelling.Scene.Nodes.ISceneNode<LorsaRa.Math.LinearAlgebra.Vector2> CreateDefaultCursorNode()
        {
            return null;
        }

        protected override void DoAddRenderWindow(LorsaRa.Modelling.Scene.RenderWindow<LorsaRa.Math.LinearAlgebra.Vector3> renderWindow)
        {
            // After the base has added the window, the perspective camera is assigned. SetView
            // then replaces or re-orients the camera to match the current SceneView.
            base.DoAddRenderWindow(renderWindow);

            this.CurrentRenderWindow.SceneViewer.Camera = this.PerspectiveCamera;

            this.SetView(this.SceneView);
        }

        protected LorsaRa.Modelling.Scene.Nodes.D3.OrthographicCameraNode OrthoCamera
        {
            get { return this._orthoCamera; }
        }

        protected virtual bool ShowPortDescriptionWithDimensions { get { return false; } }

        protected abstract void FillDimensionBatches(List<LorsaRa.Modelling.Scene.DimensionDataBatch<LorsaRa.Math.LinearAlgebra.Vector3>> batches);

        /// <summary>
        /// After the base zoom, the 2D overlay camera is sized to the host width. The overlay is
        /// then rebuilt so the dimensions follow the new 3D framing.
        /// </summary>
        protected override void AutoZoom(LorsaRa.Modelling.Scene.RenderWindow<LorsaRa.Math.LinearAlgebra.Vector3> renderWindow)
        {
            base.AutoZoom(renderWindow);

            this.Update2DCameraWidth(renderWindow, renderWindow.Host.Size.Width);

            this.UpdateOverlay();
        }

        protected override void OnRenderWindowHostPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnRenderWindowHostPropertyChanged(sender, e);

            var rw = this.CurrentRenderWindow;
            // Reacts only to the current window's host, and only once that host reports it is
            // ready.
            if (rw != null && sender == rw.Host && rw.Host.IsReady)
            {
                // Assumes the event arguments are the LorsaRa.Common type.
                var pce = e as LorsaRa.Common.Events.PropertyChangedEventArgs;
                // A resize or a change in readiness both rescale the 2D camera and rebuild the
                // overlay.
                if (pce.PropertyName == "Size" || pce.PropertyName == "IsReady")
                {
                    this.Update2DCameraWidth(rw, rw.Host.Size.Width);
                    this.UpdateOverlay();
                }
            }

        }

        /// <summary>
        /// Nodes without a layer are hit-testable. Nodes on the manipulation-space layer or the
        /// zero layer are excluded from snapping.
        /// </summary>
        private static Boolean EDHitTestPredicate(LorsaRa.Modelling.Scene.Nodes.ISceneNode<LorsaRa.Math.LinearAlgebra.Vector3> sceneNode)
        {
            var layer = sceneNode.Layer;

            if (layer == null) return true;

            return !layer.Id.Equals(AlvoNor.Products.Helper.ManipulationSpaceId) && !layer.Id.Equals(LorsaRa.Modelling.Scene.Helper.ZeroLayerGuid);
        }

        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);

            // The PerspectiveCamera branch calls SetView again so a newly assigned camera takes
            // effect in the isometric view.
            if (propertyName == nameof(this.SceneView))
            {
                this.SetView((AlvoNor.Products.CameraView)newValue);
            }
            else if (propertyName == nameof(this.PerspectiveCamera))
            {
                this.SetView(this.SceneView);
            }
            else if (propertyName == nameof(this.ShowManipulationLayer))
            {
                this.ManipulationSpaceLayer.IsVisible = (bool)newValue;
                // Each visibility toggle is followed by an auto-zoom size check and an overlay
                // rebuild, so the framing follows the newly shown or hidden content.
                this.EnsureAutoZoomSizeAll(this.CurrentRenderWindow);

                UpdateOverlay();
            }
            else if (propertyName == nameof(this.ShowDimensionLayer))
            {
                this.DimensionLayer.IsVisible = (bool)newValue;
                // Dimensions cannot stay visible in the isometric view, because SetView hides them
                // there when HideDimensionLayerInPerspectiveView is set. Turning them on while
                // isometric therefore switches SceneView to Left, which runs SetView with the
                // orthographic camera.
                if ((bool)newValue && this.SceneView == AlvoNor.Products.CameraView.IsometricView)
                {
                    this.SceneView = AlvoNor.Products.CameraView.Left;
                }

                this.EnsureAutoZoomSizeAll(this.CurrentRenderWindow);

                UpdateOverlay();
            }
            else if (propertyName == nameof(this.ShowBranchLines))
            {
                this.BranchLinesLayer.IsVisible = (bool)newValue;

                this.EnsureAutoZoomSizeAll(this.CurrentRenderWindow);

                UpdateOverlay();
            }
        }

        protected override LorsaRa.Modelling.Scene.Nodes.WorkingPlane<LorsaRa.Math.LinearAlgebra.Vector3> CreateDefaultWorkingPlane()
        {
            var wp = base.CreateDefaultWorkingPlane();
            // The default working plane is created hidden.
            wp.IsVisible = false;
            return wp;
        }

        /// <summary>
        /// Applies the inverse of the trackball's transform to the camera, prepended to any
        /// existing transformation. The overlay is then rebuilt without zoom, so auto-zoom does not
        /// undo the trackball's move.
        /// </summary>
        void OnTrackballTransformChanged(object sender, EventArgs e)
        {
            var renderWindow = this.CurrentRenderWindow;
            if (renderWindow == null)
            {
                return;
            }

            var tb = sender as LorsaRa.Modelling.Scene.D3.Trackball;
            var cam = renderWindow.SceneViewer.Camera;

            var trafoCam = tb.Transform.Inverse;
            if (cam.Transformation != null)
            {
                cam.Transformation = cam.Transformation.Prepend(trafoCam);
            }
            else
            {
                cam.Transformation = trafoCam;
            }

            this.UpdateOverlay(false);
        }

        /// <summary>
        /// When the scene manager gets a new non-null scene, its nodes are re-pointed to this
        /// viewer's layer instances. Otherwise the visibility toggles would change layers the
        /// loaded nodes do not use.
        /// </summary>
        private void OnSceneManagerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Scene" && this.SceneManager.Scene != null)
            {
                this.ReplaceLayers(this.SceneManager.Scene);
            }
        }

        private void SetView(AlvoNor.Products.CameraView view)
        {
            var renderWindow = this.CurrentRenderWindow;
            if(renderWindow == null)
            {
                return;
            }

            // The isometric view uses PerspectiveCamera when one is set. Otherwise a new
            // perspective camera is built from the normalized (1, -1, 1) vector with E2, and it is
            // rebuilt on each call while PerspectiveCamera stays null.
            if (view == AlvoNor.Products.CameraView.IsometricView)
            {
                if ((this.PerspectiveCamera != null))
                {
                    renderWindow.SceneViewer.Camera = this.PerspectiveCamera;
                }
                else
                {
                    renderWindow.SceneViewer.Camera = new LorsaRa.Modelling.Scene.Nodes.D3.PerspectiveCameraNode(LorsaRa.Math.LinearAlgebra.Vector3.Zero, new LorsaRa.Math.LinearAlgebra.Vector3(1, -1, 1).Normalized, LorsaRa.Math.LinearAlgebra.Vector3.E2, 45.0, 0.125, 1000.0);
                }
            }
            else
            {
                renderWindow.SceneViewer.Camera = this.OrthoCamera;
            }

            var pcam = renderWindow.SceneViewer.Camera as LorsaRa.Modelling.Scene.Nodes.D3.ProjectionCameraNode;
            // Stops here if the chosen camera is not a ProjectionCameraNode, which skips trackball
            // and overlay updates.
            if (pcam == null) return;

            // Only the default case, reached by the isometric view, sets show3d, so the trackball
            // is enabled in that view alone.
            var show3d = false;
            switch (view)
            {
                case AlvoNor.Products.CameraView.Top:
                    show3d = false;
                    // Each axis view re-orients the shared orthographic camera through
                    // pcam.SetView with a pair of axis vectors. Top passes negated E2 and E1.
                    pcam.SetView(LorsaRa.Math.LinearAlgebra.Vector3.E2Negated, LorsaRa.Math.LinearAlgebra.Vector3.E1);
                    break;
                case AlvoNor.Products.CameraView.Bottom:
                    show3d = false;
                    pcam.SetView(LorsaRa.Math.LinearAlgebra.Vector3.E2, LorsaRa.Math.LinearAlgebra.Vector3.E1Negated);
                    break;
                case AlvoNor.Products.CameraView.Front:
                    show3d = false;
                    pcam.SetView(LorsaRa.Math.LinearAlgebra.Vector3.E3, LorsaRa.Math.LinearAlgebra.Vector3.E2);
                    break;
                case AlvoNor.Products.CameraView.Back:
                    show3d = false;
                    pcam.SetView(LorsaRa.Math.LinearAlgebra.Vector3.E3Negated, LorsaRa.Math.LinearAlgebra.Vector3.E2);
                    break;
                case AlvoNor.Products.CameraView.Right:
                    show3d = false;
                    pcam.SetView(LorsaRa.Math.LinearAlgebra.Vector3.E1Negated, LorsaRa.Math.LinearAlgebra.Vector3.E2);
                    break;
                case AlvoNor.Products.CameraView.Left:
                    show3d = false;
                    pcam.SetView(LorsaRa.Math.LinearAlgebra.Vector3.E1, LorsaRa.Math.LinearAlgebra.Vector3.E2);
                    break;
                default:
                    show3d = true;
                    if (this.HideDimensionLayerInPerspectiveView)
                    {
                        this.ShowDimensionLayer = false;
                    }
                    break;
            }

            var tb = this.Observers.OfType<LorsaRa.Modelling.Scene.D3.Trackball>().FirstOrDefault();
            if (tb != null) tb.IsEnabled = show3d;

            // The overlay is rebuilt before the trackball is re-centered, because re-centering
            // reads the camera's view as the new view has left it.
            this.UpdateOverlay();
            this.UpdateTrackballCenter();
        }

        /// <summary>
        /// Recursively visits every node. A node whose layer has the manipulation-space id, or the
        /// branch-lines id, but is a different object is given this viewer's layer instance. Nodes
        /// on other layers are left alone.
        /// </summary>
        private void ReplaceLayers(LorsaRa.Modelling.Scene.Nodes.ISceneNode<LorsaRa.Math.LinearAlgebra.Vector3> node)
        {
            if (node.Layer != null)
            {
                if ((node.Layer.Id == AlvoNor.Products.Helper.ManipulationSpaceId) && (node.Layer != this.ManipulationSpaceLayer))
                {
                    node.Layer = this.ManipulationSpaceLayer;
                }
                else if ((node.Layer.Id == Helper.BranchLinesLayerId) && (node.Layer != this.BranchLinesLayer))
                {
                    node.Layer = this.BranchLinesLayer;
                }
            }

            foreach (var child in node.Children)
            {
                this.ReplaceLayers(child);
            }
        }

        #endregion
    }
}
