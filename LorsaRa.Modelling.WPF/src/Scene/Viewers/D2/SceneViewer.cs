/*
 * Adapts the generic 2D scene viewer to WPF by supplying identity as the default transformation,
 * building the homogeneous-to-viewport mapping from the render window host size, and reporting
 * view size in WPF units. When the WorldToViewport property changes, it converts that transform to
 * a WPF Matrix, sets a flag and forces a redraw. The next OnBeforeRendering call then asks every
 * scene node view to enqueue a parameter-block update and clears the flag. OnRendering and
 * DisposeViewersCache do nothing here.
 */
using LorsaRa.Common;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Viewers;
using LorsaRa.Modelling.Scene.Views;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LorsaRa.Modelling.WPF.Scene.Viewers.D2
{
    /// <summary>
    /// class for Viewing  2d  scene in  wpf  application
    /// </summary>
    public class SceneViewer : LorsaRa.Modelling.Scene.Viewers.SceneViewer<Vector2>
    {
        /// <summary>
        /// This holds the WPF form of WorldToViewport, refreshed only in DoOnPropertyChanged and
        /// exposed through WPFViewProjection.
        /// </summary>
        private System.Windows.Media.Matrix _wpfViewProjection;

        /// <summary>
        /// The flag is set when the projection changes and cleared once the views are notified, so
        /// the notification runs once per change rather than every frame.
        /// </summary>
        private bool _updateViewProjectionMatrix;

        private static ITransformation<Vector2, double> _meterToPixel;
        private static ITransformation<Vector2, double> _pixelToMeter;

        /// <summary>
        /// Builds the meter-to-point and point-to-meter scalings once for the type.
        /// </summary>
        static SceneViewer()
        {
            _meterToPixel = MatrixD2.Scaling(Common.Helper.MeterToWPFPoint);
            _pixelToMeter = MatrixD2.Scaling(Common.Helper.WPFPointToMeter);
        }

        /// <summary>
        /// cosntructor
        /// </summary>
        /// <param name="sceneViewMode"></param>
        public SceneViewer(ISceneViewMode<Vector2> sceneViewMode)
            : base(sceneViewMode)
        {
            // Sets the inherited MeterToPixel and PixelToMeter properties with the same scaling
            // factors as the static pair.
            MeterToPixel = MatrixD2.Scaling(Common.Helper.MeterToWPFPoint);
            PixelToMeter = MatrixD2.Scaling(Common.Helper.WPFPointToMeter);
        }

        /// <summary>
        /// winpf projection  matrix
        /// </summary>
        public System.Windows.Media.Matrix WPFViewProjection
        {
            get { return _wpfViewProjection; }
        }
        /// <summary>
        /// evaluates view rectangle size  by current camera position
        /// </summary>
        /// <returns></returns>
        public override Size2 GetSizeOfCurrentView()
        {
            var  boundingBox = SceneBoundingBox;
            // A missing camera, a missing scene bound, or a zero half size returns Size2.Zero
            // before any ratio is formed.
            if (Camera == null || boundingBox == null || boundingBox.HalfSize.IsZero)
            {
                return Size2.Zero;
            }
            // The box is transformed into camera view space before its proportions are read.
            boundingBox.Transform(Camera.View);
            // The aspect ratio is half width over half height, so a half size of 4 by 2 gives 2,
            // and the viewport size for that ratio is then scaled from meters to WPF points.
            var size = Camera.GetViewportSize(boundingBox.HalfSize.X1 / boundingBox.HalfSize.X2) * Common.Helper.MeterToWPFPoint;
            // A NaN in either dimension collapses the result to Size2.Zero.
            if (double.IsNaN(size.Width) || double.IsNaN(size.Height))
            {
                size = Size2.Zero;
            }
            return size;
        }

        /// <summary>
        /// on before render event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnBeforeRendering(object sender, EventArgs e)
        {
            base.OnBeforeRendering(sender, e);
            // Work happens only on the first frame after a projection change.
            if (_updateViewProjectionMatrix)
            {
                IEnumerable<ISceneNodeView<Vector2>> allsceneNodeViews = AllSceneNodeViews;
                if (allsceneNodeViews != null)
                {
                    foreach (LorsaRa.Modelling.Scene.Views.ISceneNodeView<Vector2> item in allsceneNodeViews)
                    {
                        // Each view queues an update of its geometry parameter block, so it picks
                        // up the new projection.
                        item.EnqueGeometryViewsParametersBlockUpdate();
                    }
                }
                // Clearing the flag stops later frames from repeating the loop until the next
                // WorldToViewport change.
                _updateViewProjectionMatrix = false;
            }
        }
        /// <summary>
        /// on rendering event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnRendering(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// creates homogeneous to viewport transformation
        /// </summary>
        /// <returns></returns>
        protected override ITransformation<Vector2, double> CreateHomogeneousToViewport()
        {
            // The mapping reflects the host size at the moment of the call.
            return MatrixD2.HomogenousToViewport(RenderWindowHost.Size);
        }

        /// <summary>
        /// disposes viewers cache
        /// </summary>
        protected override void DisposeViewersCache()
        {
        }

        /// <summary>
        /// creates default transformation
        /// </summary>
        /// <returns></returns>
        protected override ITransformation<Vector2, double> CreateDefaultTransformation()
        {
            return MatrixD2.Identity;
        }

        /// <inheritdoc/>
        protected override void DoOnPropertyChanged(string propertyName, object newValue = null,object oldValue=null)
        {
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);
            if (propertyName == nameof(WorldToViewport))
            {
                // The matrix and the flag are set before ForceRedraw, so both are current when the
                // redraw is requested.
                _wpfViewProjection = Helper.Convert(WorldToViewport);
                _updateViewProjectionMatrix = true;
                ForceRedraw();
            }
        }
    }
}
