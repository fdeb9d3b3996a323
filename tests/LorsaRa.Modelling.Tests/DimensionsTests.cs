/*
 * Places dimension labels for a box in the 2D overlay of a render window that has no real drawing
 * surface. The window gets a fixed-size surface, two viewers that keep transformations but draw
 * nothing, and a text measurement that sizes text from its character count. The host then
 * auto-zooms, the dimensions helper deploys a batch built from cuboid dimension data, and the
 * check reads the overlay scene. The expected result is that each label shows the right value and
 * lies clear of the projected box and of the other label. Deploying a second time must leave the
 * overlay with the same number of nodes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using LorsaRa.Common.Colors;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Materials;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Modelling.Scene.Viewers;

namespace LorsaRa.Modelling.Tests
{
    public class DimensionsTests
    {
        /// <summary>A window surface of a fixed size that draws nothing.</summary>
        private sealed class Surface : IRenderWindowHost
        {
            public event EventHandler Rendering;
            public event EventHandler BeforeRendering;
            public event EventHandler AfterRendering;
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// The fixed 800 by 400 size is what the viewport transformation and the 2D camera
            /// width are taken from.
            /// </summary>
            public Size2 Size { get; } = new Size2(800, 400);
            public double AspectRatio => Size.Width / Size.Height;
            public bool HasSize => true;
            public bool IsReady => true;
            public double DPI { get; set; } = 96;
            public IColor BackgroundColor { get; set; }
            public bool NeedsRedraw { get; set; }
            public bool RenderingEnabled { get; set; }
            public bool CanBeAsync { get; set; }
            /// <summary>
            /// Setting the viewer's host is what lets CreateHomogeneousToViewport read the surface
            /// size through RenderWindowHost.
            /// </summary>
            public void AddSceneViewer(ISceneViewer sceneViewer) => sceneViewer.RenderWindowHost = this;
            public void RemoveSceneViewer(ISceneViewer sceneViewer) => sceneViewer.RenderWindowHost = null;
            public void Dispose() { }
        }

        /// <summary>A viewer that keeps views and transformations but draws nothing.</summary>
        private sealed class Viewer<V> : SceneViewer<V>
            where V : struct, IVector<V, double>
        {
            public Viewer() : base(new SceneViewMode<V>()) { }
            public override Size2 GetSizeOfCurrentView() => Size2.Zero;
            public override void OnRendering(object sender, EventArgs e) { }
            protected override void DisposeViewersCache() { }
            /// <summary>
            /// V is only ever Vector2 or Vector3 here. The cast goes through object because a
            /// concrete matrix type cannot be cast to a generic interface type directly.
            /// </summary>
            protected override ITransformation<V, double> CreateDefaultTransformation() => (ITransformation<V, double>)(object)(typeof(V) == typeof(Vector2) ? MatrixD2.Identity : MatrixD3.Identity);
            protected override ITransformation<V, double> CreateHomogeneousToViewport()
            {
                var size = RenderWindowHost.Size;
                if (typeof(V) == typeof(Vector2))
                {
                    return (ITransformation<V, double>)(object)MatrixD2.HomogenousToViewport(size);
                }
                // Does in 3D what the 2D viewport map does: for 800 by 400 it scales by
                // (400,-200,1) and then moves by (400,200,0). So (-1,-1,z) lands at (0,400,z) and
                // (1,1,z) at (800,0,z), with y flipped and depth kept.
                var m = MatrixD3.Scaling(size.Width / 2, -size.Height / 2, 1);
                m.Append(MatrixD3.Translation(size.Width / 2, size.Height / 2, 0));
                return (ITransformation<V, double>)(object)m;
            }
        }

        /// <summary>Texts measure half their font size per character, one font size high, in points.</summary>
        private sealed class Measurement : ITextMeasurement
        {
            /// <summary>
            /// For example, "1000" at font size 10 measures 4·10/2 = 20 by 10 points before it is
            /// converted to metres.
            /// </summary>
            public Size2 Measure(string text, string fontFamily, double fontSize, FontWeights fontWeight, FontStyles fontStyle, double dpi = 0, double fontRatio = 1)
                => new Size2(text.Length * fontSize / 2, fontSize) * Common.Helper.WPFPointToMeter;
        }

        private sealed class Host : Scene.D3.SceneViewerHost
        {
            public Host() : base(null) { }
            /// <summary>
            /// Makes the protected AutoZoom callable from the test.
            /// </summary>
            public void Zoom(RenderWindow<Vector3> window) => AutoZoom(window);
            protected override void AutoZoom(RenderWindow<Vector3> renderWindow)
            {
                base.AutoZoom(renderWindow);
                // After the base zoom, the 2D camera width is updated using the surface's 800
                // width, so the overlay and the 3D view line up.
                Update2DCameraWidth(renderWindow, renderWindow.Host.Size.Width);
            }
        }

        [Fact]
        public void DimensionsOfABoxArePutIntoTheOverlayOffTheBoxAndOffEachOther()
        {
            // The measurement is static, so it has to be set before deploying and applies to every
            // text node.
            TextNode<Vector2>.TextMeasurement = new Measurement();
            var box = new Cuboid(new Size3(1, 0.5, 0.5)).Node3D();
            var host = new Host { Scene = new GroupNode(box) };
            var window = new RenderWindow<Vector3>(new Surface(), new Viewer<Vector3>(), new Viewer<Vector2>());
            // The camera looks along -E3 from z = 5 with E2 as up, so the box is seen face on.
            window.SceneViewer.Camera = new OrthographicCameraNode(new Vector3(0, 0, 5), Vector3.E3Negated, Vector3.E2, 1, 0.125, 1000);
            window.SceneViewer2D.Camera = new Scene.Nodes.D2.CameraNode(1);
            host.AddRenderWindow(window);
            host.Zoom(window);

            var lineMaterial = new SurfaceMaterial<Vector2>(SurfaceModes.Fill, new ColorBrush(Colors.Black), null, new CurveMaterial<Vector2>(1, new ColorBrush(Colors.Black)));
            // The expected labels 1000 and 500 are the box's full sides of 1 and 0.5 under the
            // v·1000 formatter, while the size passed here is half of each side. With depth off,
            // only two dimensions are made.
            var measures = Dimensions.D3.Helper.CuboidDimensionsData(new Size3(0.5, 0.25, 0.25), v => (v * 1000).ToString("0"), null, "box", depth: false).ToList();
            var batch = DimensionDataBatch<Vector3>.CreateDimension2Batch();
            batch.DimensionsData = measures;
            batch.TextMaterial = new TextMaterial<Vector2>("Arial", 10);
            batch.Material = lineMaterial;
            var helper = new Scene.D3.DimensionsHelper(window, new ISceneNode<Vector3>[] { box });
            helper.DimensionBatches.Add(new[] { batch });

            helper.DeployDimensions();

            var overlay = window.SceneViewer2D.SceneManager.Scene;
            var texts = overlay.Children.OfType<TextNode<Vector2>>().ToList();
            Assert.Equal(new[] { "1000", "500" }, texts.Select(t => t.Value));

            // Both texts are off the box as seen in the overlay, and off each other.
            var seenBox = new BoundingBox<Vector2>(box.GlobalBoundingBox.Corners.Select(c =>
            {
                // Projects each box corner to the 3D viewport and keeps x and y. The 2D viewer's
                // inverse map then brings them into overlay coordinates, where the labels live.
                var p = window.SceneViewer.WorldToViewport.TransformPoint(c);
                return window.SceneViewer2D.ViewportToWorld.TransformPoint(new Vector2(p.X1, p.X2));
            }));
            Assert.All(texts, t => Assert.False(Overlap(seenBox, t.BoundingBox)));
            Assert.False(Overlap(texts[0].BoundingBox, texts[1].BoundingBox));

            // Deploying again replaces the dimensions rather than adding more.
            var count = overlay.Children.Count;
            helper.DeployDimensions();
            Assert.Equal(count, overlay.Children.Count);
        }

        /// <summary>
        /// Axis-aligned overlap test on both axes. The inequalities are strict, so boxes that only
        /// touch at an edge do not count as overlapping.
        /// </summary>
        private static bool Overlap(IBoundingBox<Vector2> a, IBoundingBox<Vector2> b)
        {
            return a.MinCorner.X1 < b.MaxCorner.X1 && b.MinCorner.X1 < a.MaxCorner.X1
                && a.MinCorner.X2 < b.MaxCorner.X2 && b.MinCorner.X2 < a.MaxCorner.X2;
        }
    }
}
