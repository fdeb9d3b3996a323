/*
 * Builds a flow-document table that shows a scene in one or more viewer cells for a report. When
 * the report signals the document is ready, RegenerateContent measures the scene's bounding box in
 * view space. If InverseRatio is set, it tiles the scene into a grid of cameras at a fixed scale
 * of 1:InverseRatio. Otherwise it fits the whole scene into a single viewer. Each cell gets its
 * own scene viewer host, whose camera is stored under CameraProperty and handed to the render
 * window once the host adds one. Subclasses supply the dimension-specific parts: size and center
 * extraction, the view transformation, the camera, and the concrete viewer and container types.
 */
using System;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.WPF.Scene;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.UI.WPF.Reports;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.D2;
using LorsaRa.Modelling.Scene.D3;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Modelling.Scene.Nodes.D3;

namespace LorsaRa.Modelling.WPF.Reports
{
    using Helper = LorsaRa.Common.Helper;

    public abstract class SceneViewerContainer<V> : Table, IReportControl
        where V : struct, IVector<V, double>
    {
        /// <summary>
        /// Holds, on each viewer host, the camera built for that cell, so OnRenderWindowAdded can
        /// assign it once a render window exists.
        /// </summary>
        public static readonly DynamicProperty CameraProperty = DynamicProperty.Register<ICameraNode<V>>(@"Camera", null, true);

        public static readonly DependencyProperty SceneProperty = DependencyProperty.Register(@"Scene", typeof(ISceneNode<V>), typeof(SceneViewerContainer<V>));

        /// <summary>
        /// The default Size.Empty means no content is generated until a size is set.
        /// </summary>
        public static readonly DependencyProperty SingleViewerSizeProperty = DependencyProperty.Register(@"SingleViewerSize", typeof(Size), typeof(SceneViewerContainer<V>), new PropertyMetadata(Size.Empty));

        /// <summary>
        /// NaN selects the single fit-to-viewer layout; any other value selects the tiled layout at
        /// scale 1:InverseRatio.
        /// </summary>
        public static readonly DependencyProperty InverseRatioProperty = DependencyProperty.Register(@"InverseRatio", typeof(double), typeof(SceneViewerContainer<V>), new PropertyMetadata(double.NaN));

        /// <summary>
        /// Vertical swaps the tile camera's width and height and rotates the scale label by 90
        /// degrees.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(@"Orientation", typeof(Orientation), typeof(SceneViewerContainer<V>), new PropertyMetadata(Orientation.Horizontal));

        /// <summary>
        /// Passed to each render window container, which hands it to the render window factory.
        /// </summary>
        public static readonly DependencyProperty RenderWindowContextProperty = DependencyProperty.Register(@"RenderWindowContext", typeof(string), typeof(SceneViewerContainer<V>), new PropertyMetadata(@"Report"));

        /// <summary>
        /// Set only after rows have been added, so content is built once; the early returns leave
        /// it false, so a later call can retry.
        /// </summary>
        private bool _contentRegenerated;



        /// <summary>
        /// Returns the scene's extent in the two view-plane axes, from a box already transformed
        /// into view space.
        /// </summary>
        protected abstract Vector2 GetSceneSize(IBoundingBox<V> sceneBoundingBox);

        protected abstract Vector2 GetSceneCenter(IBoundingBox<V> sceneBoundingBox);

        protected abstract ICameraNode<V> CreateCamera(double width, double x, double y, ITransformation<V, double> view);

        protected abstract SceneViewerHost<V> CreateSceneViewer();

        /// <summary>
        /// May return null, in which case the bounding box is measured untransformed.
        /// </summary>
        protected abstract ITransformation<V, double> GetViewTransformation(ISceneNode<V> scene);

        protected abstract RenderWindowContainerBase<V> CreateRenderWindowContainer(ISceneViewerHost<V> viewer, string context);



        public SceneViewerContainer()
            : base()
        {
            // Registers with the report so that OnFlowDocumentReady and the page callbacks are
            // delivered.
            Report.AddReportControl(this);
            CellSpacing = 0;
        }



        public ISceneNode<V> Scene
        {
            get => (ISceneNode<V>)GetValue(SceneProperty);
            set => SetValue(SceneProperty, value);
        }

        public Size SingleViewerSize
        {
            get => (Size)GetValue(SingleViewerSizeProperty);
            set => SetValue(SingleViewerSizeProperty, value);
        }

        public double InverseRatio
        {
            get => (double)GetValue(InverseRatioProperty);
            set => SetValue(InverseRatioProperty, value);
        }

        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        public string RenderWindowContext
        {
            get => (string)GetValue(RenderWindowContextProperty);
            set => SetValue(RenderWindowContextProperty, value);
        }



        public virtual void OnFlowDocumentReady()
        {
            RegenerateContent();
        }

        public virtual void OnPageConnected()
        {
        }

        public virtual void OnPageDisconnected()
        {
        }

        protected virtual void OnRenderWindowAdded(object sender, EventArgs e)
        {
            SceneViewerHost<V> viewer = sender as SceneViewerHost<V>;
            viewer.CurrentRenderWindow.SceneViewer.Camera = viewer.GetValue(CameraProperty, true) as ICameraNode<V>;
        }

        /// <summary>
        /// Only this node is measured for layout; every viewer still renders Scene.
        /// </summary>
        protected virtual ISceneNode<V> GetContentNode()
        {
            return Scene;
        }

        private void RegenerateContent()
        {
            if (_contentRegenerated) return;

            Size size = SingleViewerSize;
            if (size.IsEmpty) return;

            Thickness borderThickness = BorderThickness;
            // Shrinks the viewer so it fits inside the border, e.g. a 400-point width with 1-point
            // left and right borders leaves 398.
            size.Width -= (borderThickness.Left + borderThickness.Right);
            size.Height -= (borderThickness.Top + borderThickness.Bottom);

            ISceneNode<V> scene = GetContentNode();
            if (TypeHelper.IsNull(scene) || size.Width <= 0 || size.Height <= 0)return;

            ITransformation<V, double> view = GetViewTransformation(scene);

            IBoundingBox<V> boundingBox = scene.GlobalBoundingBox;
            if (boundingBox == null)
            {
                return;
            }

            if (view != null)
            {
                // Transforms the box into view space before measuring, so size and center are
                // taken along the viewer's axes.
                boundingBox = boundingBox.TransformClone(view);
            }

            Vector2 sceneSize = GetSceneSize(boundingBox);
            if (sceneSize.IsZero)
            {
                return;
            }
            // A flat axis gets 0.001 so that the later divisions for tile counts and the aspect
            // ratio stay finite.
            if (sceneSize.X1 <= 0)
            {
                sceneSize.X1 = 0.001;
            }
            else if (sceneSize.X2 <= 0)
            {
                sceneSize.X2 = 0.001;
            }

            Vector2 sceneCenter = GetSceneCenter(boundingBox);
            // This is the top-left corner of the scene: minimum X and maximum Y.
            Vector2 sceneOrigin = new Vector2(sceneCenter.X1 - sceneSize.X1 / 2, sceneCenter.X2 + sceneSize.X2 / 2);

            double inverseRatio = InverseRatio;
            double cameraWidth, cameraHeight;

            if (!double.IsNaN(inverseRatio))
            {
                // Converts the printed viewer size into world units at the chosen scale, so each
                // tile covers InverseRatio times its printed size.
                cameraWidth = size.Width * Helper.WPFPointToMeter * inverseRatio;
                cameraHeight = size.Height * Helper.WPFPointToMeter * inverseRatio;
                // Keeps the unswapped full width; every tile's camera uses it, even after the
                // single-tile shrink below.
                double cameraWidthMax = cameraWidth;

                if (Orientation == Orientation.Vertical)
                {
                    Helper.Swap(ref cameraWidth, ref cameraHeight);
                }
                // Counts tiles per axis, e.g. a scene 25 wide with cameras 10 wide gives 3
                // columns.
                int widthCount = (int)System.Math.Ceiling(sceneSize.X1 / cameraWidth);
                int heightCount = (int)System.Math.Ceiling(sceneSize.X2 / cameraHeight);

                // With a single tile on an axis, that axis uses the scene's extent, so
                // ComputeOrigin places the tile on the scene's center.
                if (heightCount == 1) cameraHeight = sceneSize.X2;
                if (widthCount == 1) cameraWidth = sceneSize.X1;

                ComputeOrigin(sceneSize, sceneOrigin, cameraWidth, cameraHeight, widthCount, heightCount, out double originX, out double originY);
                TableRowGroup rowGroup = new TableRowGroup();

                // Each tile becomes its own row, with w in the outer loop, so rows run column by
                // column.
                for (int w = 0; w < widthCount; w++)
                {
                    for (int h = 0; h < heightCount; h++)
                    {
                        // Tile centers step right by cameraWidth per column and down by
                        // cameraHeight per row from the first tile's center.
                        RenderWindowContainerBase<V> renderWindowContainer = CreateRenderWindowContainer(view, new Vector2(originX + cameraWidth * w, originY - cameraHeight * h), cameraWidthMax, size);

                        StackPanel stackPanel = new StackPanel();
                        stackPanel.Orientation = Orientation.Horizontal;
                        stackPanel.HorizontalAlignment = HorizontalAlignment.Left;
                        stackPanel.VerticalAlignment = VerticalAlignment.Bottom;
                        stackPanel.Margin = new Thickness(5, 5, 0, 0);
                        // The position indicator is shown only when the scene spans more than one
                        // tile.
                        if (widthCount > 1 || heightCount > 1)
                        {
                            SceneViewerPositionControl control = new SceneViewerPositionControl();
                            control.WidthCount = widthCount;
                            control.HeightCount = heightCount;
                            control.WidthIndex = w;
                            control.HeightIndex = h;
                            stackPanel.Children.Add(control);
                        }
                        string scaleText = @"1:" + inverseRatio;
                        if (Orientation == Orientation.Horizontal)
                        {
                            stackPanel.Children.Add(new TextBlock { Text = scaleText, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(5, 0, 0, 0) });
                        }
                        else
                        {
                            stackPanel.Children.Add(new TextBlock { Text = scaleText, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Bottom, LayoutTransform = new RotateTransform(90) });
                        }

                        // The grid overlays the indicator and scale label at the bottom left of
                        // the viewer.
                        Grid grid = new Grid();
                        grid.Children.Add(renderWindowContainer);
                        grid.Children.Add(stackPanel);

                        TableRow row = new TableRow();
                        TableCell cell = new TableCell();
                        cell.Blocks.Add(new BlockUIContainer(grid));
                        row.Cells.Add(cell);
                        rowGroup.Rows.Add(row);
                    }
                }

                RowGroups.Add(rowGroup);
            }
            else
            {
                cameraWidth = sceneSize.X1;
                cameraHeight = sceneSize.X2;
                double sceneRatio = cameraWidth / cameraHeight;
                double viewerRatio = size.Width / size.Height;
                // If the viewer is relatively wider than the scene, the camera is widened so the
                // scene's height fits. For example, scene ratio 2 and viewer ratio 3 turn a width
                // of 10 into 15.
                if (sceneRatio < viewerRatio)
                {
                    cameraWidth *= viewerRatio / sceneRatio;
                }

                // The camera never covers less than one meter per point of viewer width.
                double minimumWidth = size.Width * Helper.WPFPointToMeter;
                if (cameraWidth < minimumWidth)
                {
                    cameraWidth = minimumWidth;
                }

                RenderWindowContainerBase<V> renderWindowContainer = CreateRenderWindowContainer(view, sceneCenter, cameraWidth, size);

                TableRow row = new TableRow();
                TableCell cell = new TableCell();
                cell.Blocks.Add(new BlockUIContainer(renderWindowContainer));
                row.Cells.Add(cell);

                TableRowGroup rowGroup = new TableRowGroup();
                rowGroup.Rows.Add(row);
                RowGroups.Add(rowGroup);
            }

            _contentRegenerated = true;
        }

        /// <summary>
        /// Creates one cell's viewer host, with the camera centered on sceneCenter and cameraWidth
        /// units wide, wired to this container's handlers.
        /// </summary>
        private RenderWindowContainerBase<V> CreateRenderWindowContainer(ITransformation<V, double> view, Vector2 sceneCenter, double cameraWidth, Size viewerSize)
        {
            SceneViewerHost<V> viewer= CreateSceneViewer();

            var camera = CreateCamera(cameraWidth, sceneCenter.X1, sceneCenter.X2, view);
            viewer.SetValue(CameraProperty, camera);
            viewer.RenderWindowAdded += OnRenderWindowAdded;
            viewer.Disposed += OnDisposed;
            viewer.Scene = Scene;

            var renderWindowContainer = CreateRenderWindowContainer(viewer, RenderWindowContext);
            renderWindowContainer.Width = viewerSize.Width;
            renderWindowContainer.Height = viewerSize.Height;
            return renderWindowContainer;
        }

        /// <summary>
        /// Detaches both handlers that were attached in CreateRenderWindowContainer.
        /// </summary>
        private void OnDisposed(object sender, EventArgs e)
        {
            (sender as SceneViewerHost<V>).Disposed -= OnDisposed;
            (sender as SceneViewerHost<V>).RenderWindowAdded -= OnRenderWindowAdded;
        }

        /// <summary>
        /// Computes the center of the first (top-left) tile. When a grid of several tiles overhangs
        /// the scene, the grid is shifted so it stays centered. For example, a scene 25 wide with 3
        /// tiles 10 wide gives left + 5 + (25 - 30) * 0.5 = left + 2.5, leaving 2.5 of overhang on
        /// each side.
        /// </summary>
        private static void ComputeOrigin(Vector2 sceneSize, Vector2 sceneOrigin, double cameraWidth, double cameraHeight, int widthCount, int heightCount, out double originX, out double originY)
        {
            originX = sceneOrigin.X1 + cameraWidth / 2d;
            originY = sceneOrigin.X2 - cameraHeight / 2d;
            if (widthCount > 1)
            {
                originX += (sceneSize.X1 - cameraWidth * widthCount) * 0.5;
            }
            if (heightCount > 1)
            {
                originY -= (sceneSize.X2 - cameraHeight * heightCount) * 0.5;
            }
        }
    }
}
