/*
 * A 2D scene viewer host that rebuilds a dimension overlay whenever its current render window's
 * host becomes ready or is resized. UpdateOverlay checks that a render window with a non-empty
 * area exists, then calls DoUpdateOverlay. DoUpdateOverlay clears the 2D scene and zooms the main
 * viewer to the scene bounds. It then collects the eligible geometry nodes and passes them, with
 * the batches from GetDimensionsData, to DimensionsHelper. Because GetDimensionsData returns null
 * here, the base class only clears the 2D scene, and subclasses must supply the data.
 * SceneBoundingBoxIncluding2D merges the main scene's box with the 2D viewer's box, expressed in
 * main-world coordinates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using LorsaRa.Common;
using LorsaRa.Common.Events;
using LorsaRa.Common.Collections;

using LorsaRa.Data;

using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;

using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Views;
using LorsaRa.Modelling.Scene.D2;



using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.HVAC.Units.Universal;


namespace AlvoNor.Core
{
    //=====================================================
    public class SceneViewer2D : LorsaRa.Modelling.Scene.D2.SceneViewerHost
    //=====================================================
    {
        /// <summary>
        /// The overlay layer gets a fresh Guid, and content is shown in zoom mode.
        /// </summary>
        public SceneViewer2D() : base(new SchemeSceneManager())
        {
            OverlayLayer = new SceneNodeLayer(Guid.NewGuid() ) ;
            ContentViewMode = ContentViewMode.Zoom;
        }

        #region Properties

        public ISceneNodeLayer OverlayLayer { get; }

        /// <summary>
        /// Returns null when there is no render window, no scene, or the scene has no bounding box;
        /// otherwise the 2D box, when present, is included into the scene box.
        /// </summary>
        public IBoundingBox<Vector2> SceneBoundingBoxIncluding2D
        {
            get
            {
                RenderWindow<Vector2> rw = CurrentRenderWindow;

                if (rw == null)
                    return null;

                IBoundingBox<Vector2> box =  rw.SceneViewer.SceneManager.Scene == null ? null : ((IHaveBoundingRegion<Vector2>)rw.SceneViewer.SceneManager.Scene).BoundingBox ; 

                if (box == null)
                    return null;

                BoundingBox<Vector2> box2D = rw.SceneViewer2D.SceneBoundingBox as BoundingBox<Vector2>;

                if (box2D != null)
                {
                    // The 2D box is moved into viewport space in place, and its corners are then
                    // mapped back through the main viewer's ViewportToWorld, so both boxes share
                    // one coordinate system before merging.
                    box2D.Transform(rw.SceneViewer2D.WorldToViewport);
                    var b = BoundingBox.FromPoints(box2D.Corners.Select(p => rw.SceneViewer.ViewportToWorld.TransformPoint(p)).ToArray());
                    box.Include(b);
                }

                return box;
            }
        }
        #endregion

        #region Methods

        public virtual bool UpdateOverlay()
        {
            RenderWindow<Vector2> rw = CurrentRenderWindow ;

            // Short-circuiting means DoUpdateOverlay runs only for an existing window whose host
            // has an area.
            return rw != null && rw.Host.Size.HasArea && DoUpdateOverlay(rw);
        }
        #endregion UpdateOverlay

        #region protected override void OnRenderWindowHostPropertyChanged(object sender, PropertyChangedEventArgs e)

        protected override void OnRenderWindowHostPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnRenderWindowHostPropertyChanged(sender, e);

            RenderWindow<Vector2> preferredRenderWindow = CurrentRenderWindow;

            if (preferredRenderWindow != null && sender == preferredRenderWindow.Host)
            {
                if (preferredRenderWindow.Host.IsReady)
                {
                    var evt = e as LorsaRa.Common.Events.PropertyChangedEventArgs;
                    // The camera width and overlay follow only size changes or the host becoming
                    // ready. The cast assumes the event args are the LorsaRa type.
                    if (evt.PropertyName == nameof(preferredRenderWindow.Host.Size) || evt.PropertyName  == nameof(preferredRenderWindow.Host.IsReady))
                    {
                        // The camera width takes the host width before the overlay is rebuilt.
                        Update2DCameraWidth(preferredRenderWindow, preferredRenderWindow.Host.Size.Width);
                        UpdateOverlay();
                    }
                }
            }
        }

        #endregion

        //=====================================================
        public class RenderableComparer : IComparer<IGeometryView<Vector2>>
        //=====================================================
        {
            //-----------------------------------------------------
            public int Compare(IGeometryView<Vector2> x, IGeometryView<Vector2> y)
            //-----------------------------------------------------
            {
                // Bool comparison puts false before true, so opaque views sort ahead of
                // transparent ones; on a tie, non-curves sort ahead of curves.
                int r = Helper.IsTransparent(x).CompareTo(Helper.IsTransparent(y));
                if (r != 0)
                    return r;

                return Helper.IsCurve(x).CompareTo(Helper.IsCurve(y));
            }

        }

        #region protected virtual bool DoUpdateOverlay(RenderWindow<Vector2> renderWindow)
        protected virtual bool DoUpdateOverlay(RenderWindow<Vector2> renderWindow)
        {
            // The previous overlay is removed first, so it disappears even when this method later
            // returns false.
            renderWindow.SceneViewer2D.SceneManager?.Scene?.Children.Clear();

            IBoundingBox<Vector2> boundingBox = renderWindow.SceneViewer.SceneBoundingBox;

            if(boundingBox == null)
                return false;

            Size2 size = renderWindow.Host.Size;

            // Gives world half-width per host unit; for example, a half-size of 5 on a 500-wide
            // host gives 0.01.
            double widthRatio =  boundingBox.HalfSize.X1  / size.Width ;

            IEnumerable<DimensionDataBatch<Vector2>> data =   GetDimensionsData(widthRatio);

            if (data != null)  {
                // The host width converted to meters is the minimum visible width. If it is 2 and
                // the scene's half-width is 0.5, the half-width becomes 1, while the position and
                // vertical half-size stay the same.
                double width = renderWindow.Host.Size.Width * LorsaRa.Common.Helper.WPFPointToMeter;

                if (boundingBox.HalfSize.X1 < width / 2)
                {
                    boundingBox = new BoundingBox(boundingBox.Position, new Vector2(width / 2, boundingBox.HalfSize.X2));
                }

                renderWindow.SceneViewer.Zoom(boundingBox, SizeModes3D.All, renderWindow.Host.AspectRatio);

                List<ISceneNode<Vector2>> nodes = new List<ISceneNode<Vector2>>();

                if (renderWindow.SceneViewer.SceneManager.Scene != null)
                {
                    foreach (var node in renderWindow.SceneViewer.SceneManager.Scene.ThisAndAllChildren())
                    {
                        // Only enabled geometry nodes that are visible in the structure are
                        // considered.
                        if (node.IsEnabled && node.IsVisibleInStructure() && node is IGeometryNode<Vector2>)
                        {
                            Product product = node.Tag as Product;

                            // When the node carries no Product, the Product of the nearest
                            // ancestor tagged with one is used.
                            if (product == null)  {
                                product = (node.FindParent(n =>  (n as ISceneNode<Vector2>)?.Tag is Product) as ISceneNode<Vector2>)?.Tag as Product;
                           }

                            // Nodes belonging to universal-unit or compound-with-ports products
                            // are left out of the dimensioned set.
                            if (product != null &&  ( product.Specification is LorsaRa.Products.HVAC.Units.Universal.Specification || product.Specification is CompoundSpecificationWithPorts))
                                    continue;

                            nodes.Add(node);
                        }
                    }
                }

                // The helper receives the filtered nodes and the batches from GetDimensionsData,
                // then places the dimensions.
                DimensionsHelper dh = new DimensionsHelper(renderWindow, nodes.ToArray());
                dh.DimensionBatches.Add(data);
                dh.DeployDimensions();

            }

            // True is returned whenever a scene bounding box exists, including when no dimension
            // data was supplied.
            return true;
        }
        #endregion

        protected override ISceneNode<Vector2> CreateDefaultCursorNode()
        {
            return null; // по умолчанию
        }

        /// <summary>
        /// Extension point for subclasses; returning null skips the zoom and dimension placement.
        /// </summary>
        protected virtual IEnumerable<DimensionDataBatch<Vector2>>  GetDimensionsData(double widthRatio)
        {
            return null;
        }

    }
}
