/*
 * Provides WPF-side helpers for product models: shared brushes and a scene-viewer converter, DXF
 * export of a product's 3D model, 2D-to-3D conversion of materials and transformations, a
 * combo-box editor template and XML activator registration. The static constructor builds the
 * shared state once, before any member is used. For the three-view DXF export, ExportToDxf2D
 * points one orthographic camera in each direction with SetView and walks the model with
 * ConvertNodeTo2D. ConvertNodeTo2D filters geometry with IsNodeVisible and flattens it through the
 * ConvertGeometryNodeTo2D overloads and ProjectPoints. The export then places the three flattened
 * views beside each other before writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.WPF.Converters;
namespace AlvoNor.Core.WPF
{
    using LorsaRa.Common.XML;
    using LorsaRa.Math.Geometry;
    using LorsaRa.Math.LinearAlgebra;
    using LorsaRa.Math.LinearAlgebra.Geometry;
    using LorsaRa.Math.LinearAlgebra.Geometry.D3;
    using LorsaRa.Modelling;
    using LorsaRa.Modelling.IO;
    using LorsaRa.Modelling.Materials;
    using LorsaRa.Modelling.Scene;
    using LorsaRa.Modelling.Scene.Materials;
    using LorsaRa.Modelling.Scene.Nodes;
    using LorsaRa.Modelling.Scene.Nodes.D3;
    using Core.Report;
    using Core.WPF.Report;
    using AlvoNor.Products;
    using static Core.Project.UnitData;
    using Colors = LorsaRa.Common.Colors.Colors;
    using Point = System.Windows.Point;
    using Product = LorsaRa.Products.Product;
    using UIHelper = LorsaRa.UI.WPF.Helper;
    public static class Helper
    {
        /// <summary>
        /// Only set when a WPF Application is running, so it stays null in processes without one;
        /// callers should expect null there.
        /// </summary>
        public static DataTemplate WaterMixingValveViewerTemplate;
        /// <summary>
        /// Frozen in the static constructor, so it can be shared without change notification or
        /// thread affinity.
        /// </summary>
        public static readonly SolidColorBrush InletComponentBrush;
        /// <summary>
        /// Taken from the WPF Brushes class rather than built here, so it is not frozen by the
        /// static constructor.
        /// </summary>
        public static readonly SolidColorBrush OutletComponentBrush;
        public static readonly SolidColorBrush MARComponentBrush;

        /// <summary>
        /// Takes exactly two bound values, a Product and a CameraView, and builds a fresh
        /// ModelSceneViewer; any other input yields null instead of throwing.
        /// </summary>
        public static IMultiValueConverter FlangeSelectorSceneViewerConverter;

        /// <summary>
        /// Shared by both DXF export methods, so the 3D and the 2D export write with the same scene
        /// view mode.
        /// </summary>
        public static readonly ISceneViewMode<Vector3> DXFExportSceneViewMode;
        static Helper()
        {


            // Null is returned for a wrong count or wrong types, so a binding whose sources are
            // not yet available shows nothing rather than failing.
            FlangeSelectorSceneViewerConverter = new DelegateMultiConverter(v =>
            {
                if (v.Length != 2)
                {
                    return null;
                }

                if (!(v[0] is Product) || !(v[1] is CameraView))
                {
                    return null;
                }

                // A new viewer is created on every conversion, so each change of either bound
                // value replaces the whole viewer.
                return new ModelSceneViewer(false)
                {
                    HVACUnit = v[0] as Product,
                    SceneView = (CameraView)v[1],
                    ShowManipulationLayer = false,
                    ShowBranchLines = true,
                    TestUnitWhenAddingPortdescription = false,
                };
            });

            // Created once here and reused by every export call.
            DXFExportSceneViewMode = Core.Helper.CreateModelSceneViewMode();


            InletComponentBrush = new SolidColorBrush(new Color { R = 50, G = 50, B = 255, A = 255 });
            OutletComponentBrush = Brushes.Red;
            MARComponentBrush = new SolidColorBrush(new Color { R = 71, G = 147, B = 147, A = 255 });
            // Freezing is only done when WPF allows it; a frozen brush can no longer be changed
            // but can be shared across threads.
            if (InletComponentBrush.CanFreeze)
            {
                InletComponentBrush.Freeze();
            }
            if (MARComponentBrush.CanFreeze)
            {
                MARComponentBrush.Freeze();
            }

            // WaterMixingValveViewerTemplate is only built when a WPF application exists;
            // elsewhere it is left unassigned.
            if (Application.Current != null)
            {
                WaterMixingValveViewerTemplate = UIHelper.CreateTemplate<TextBlock>(TextBlock.TextProperty,
                    new Binding { Converter = ProductToTextConverter.WaterMixingValveConverter, Mode = BindingMode.OneWay });
            }
        }

        /// <summary>
        /// Writes the product's tagged 3D model appearance to a DXF file in millimetres, after
        /// rotating it a quarter turn about E1 and then a quarter turn about E3. If the appearance
        /// is missing, has no scene node or has no children, it returns without writing anything.
        /// </summary>
        public static void ExportToDxf(Product unit, string path)
        {
            var appear = unit.Appearances.FirstOrDefault(a => (string)a.Tag == "AppearanceTag_3DModel") as SceneNodeAppearance<Vector3>;

            if (appear == null || appear.SceneNode == null || appear.SceneNode.Children.Count == 0)
            {
                return;
            }

            // The second rotation is appended to the first, so the model is turned about E1 before
            // it is turned about E3.
            var tr = MatrixD3.Rotation(Vector3.E1, Math.PI * 0.5);
            tr.Append(MatrixD3.Rotation(Vector3.E3, Math.PI * 0.5));

            // The scene node is cloned so the rotation below does not change the product's own
            // appearance.
            var sn = appear.SceneNode.CloneOrDefault();

            foreach (var n in sn.Children)
            {
                n.Transform(tr);
            }

            Dxf.Write(new Dxf.ExportData(path, sn.Children, DXFExportSceneViewMode,
                LorsaRa.Common.Qualities.Helper.Multiply(LorsaRa.Common.Qualities.SI.Base.Meter, LorsaRa.Common.Qualities.SI.Prefixes.Milli), true));
        }

        /// <summary>
        /// Writes a 2D DXF drawing with three flattened orthographic views of the product:
        /// delineation, elevation and floor plan. The elevation is shifted to the right of the
        /// delineation and the floor plan below it. Like ExportToDxf, it returns silently when the
        /// tagged 3D appearance or its children are missing.
        /// </summary>
        public static void ExportToDxf2D(Product unit, string path, ISurfaceMeshParameters<Vector3> meshParameters)
        {
            var appear = unit.Appearances.FirstOrDefault(a => (string)a.Tag == "AppearanceTag_3DModel") as SceneNodeAppearance<Vector3>;

            if (appear == null || appear.SceneNode == null || appear.SceneNode.Children.Count == 0)
            {
                return;
            }

            var nodesSideView = new List<ISceneNode<Vector3>>();
            var nodesFrontView = new List<ISceneNode<Vector3>>();
            var nodesTopView = new List<ISceneNode<Vector3>>();
            var nodes = new List<ISceneNode<Vector3>>();

            // Merged global box of all visible nodes in the product's bounding-box group;
            // IsNodeVisible tests geometry against it to hide parts that this box covers.
            var bounds = appear.SceneNode.ThisAndAllChildren().Where(n => n.IsVisibleInStructure()).Where(n => 
            n.BoundingBoxDimesionsGroup() == Products.Helper.BoundingBoxGroup).Select(n => n.GlobalBoundingBox).NonNull().Merge();

            // One camera is reused for all three views; each SetView call must come before the
            // loop that projects with it, because the loops read the camera's current view.
            var projectable = new OrthographicCameraNode(Vector3.Zero, Vector3.E3, Vector3.E2, 0.5, 0.125, 1000);

            // The delineation view fills the side list, the elevation view fills the front list
            // and the floor plan view fills the top list.
            var view = Products.Helper.DelineationView(unit.Specification);
            SetView(projectable, view);
            foreach (var n in appear.SceneNode.Children)
            {
                ConvertNodeTo2D(n, projectable, meshParameters, null, nodesSideView, bounds);
            }

            view = Products.Helper.ElevationView(unit.Specification);
            SetView(projectable, view);
            foreach (var n in appear.SceneNode.Children)
            {
                ConvertNodeTo2D(n, projectable, meshParameters, null, nodesFrontView, bounds);
            }

            view = Products.Helper.FloorPlanView(unit.Specification);
            SetView(projectable, view);
            foreach (var n in appear.SceneNode.Children)
            {
                ConvertNodeTo2D(n, projectable, meshParameters, null, nodesTopView, bounds);
            }

            // These boxes are taken after projection, so they describe each flattened view in
            // drawing coordinates; an empty list gives null and skips the matching shift below.
            var bbSideview = nodesSideView.BoundingBox();
            var bbFrontview = nodesFrontView.BoundingBox();
            var bbTopview = nodesTopView.BoundingBox();

            double xDist = 0.1; // 10cm
            MatrixD3 frontToSideView;
            if (bbSideview != null && bbFrontview != null)
            {
                // Shift along X1 = gap + side position − front position + half side width + half
                // front width. Example: side at 0 with width 2, front at 0 with width 1: 0.1 + 0 −
                // 0 + 1 + 0.5 = 1.6, so the front view moves 1.6 to the right.
                frontToSideView = MatrixD3.Translation(
                    new  Vector3(xDist + (bbSideview.Position.X1 - bbFrontview.Position.X1 + bbSideview.Size.X1 * 0.5 + bbFrontview.Size.X1 * 0.5), 0, 0));
                foreach (var n in nodesFrontView)
                {
                    n.Transform(frontToSideView);
                }
            }

            // yDist is 0, so the floor plan gets no sideways shift; only yDist2 separates it
            // vertically from the side view.
            double yDist = 0;
            double yDist2 = 0.1; // 10cm

            MatrixD3 topView;
            if (bbSideview != null && bbTopview != null)
            {
                // The vector is negated, so the floor plan moves toward negative X2. Example: side
                // at 0 with height 1.2, top at 0 with height 0.8: 0.1 + 0 + 0 + 0.6 + 0.4 = 1.1,
                // giving a shift of −1.1 in X2.
                topView = MatrixD3.Translation(-new Vector3(yDist, yDist2 + (-bbSideview.Position.X2 + bbTopview.Position.X2 +
                                                         bbSideview.Size.X2 * 0.5 + bbTopview.Size.X2 * 0.5), 0));

                foreach (var n in nodesTopView)
                {
                    n.Transform(topView);
                }
            }

            // All three views go into a single DXF in this order: side, front, top.
            nodes.AddRange(nodesSideView);
            nodes.AddRange(nodesFrontView);
            nodes.AddRange(nodesTopView);
            Dxf.Write(new Dxf.ExportData(path, nodes, DXFExportSceneViewMode,
                LorsaRa.Common.Qualities.Helper.Multiply(LorsaRa.Common.Qualities.SI.Base.Meter, LorsaRa.Common.Qualities.SI.Prefixes.Milli), true));
        }

        /// <summary>
        /// Maps a CameraView to a look direction and an up vector on the camera; any other enum
        /// value leaves the camera's previous orientation in place.
        /// </summary>
        private static void SetView(OrthographicCameraNode camera, CameraView view)
        {
            switch (view)
            {
                case CameraView.Right:
                    camera.SetView(Vector3.E2Negated, Vector3.E1);
                    break;
                case CameraView.Left:
                    camera.SetView(Vector3.E2, Vector3.E1Negated);
                    break;
                case CameraView.Top:
                    camera.SetView(Vector3.E3, Vector3.E2);
                    break;
                case CameraView.Bottom:
                    camera.SetView(Vector3.E3Negated, Vector3.E2);
                    break;
                case CameraView.Rear:
                    camera.SetView(Vector3.E1Negated, Vector3.E2);
                    break;
                case CameraView.Front:
                    camera.SetView(Vector3.E1, Vector3.E2);
                    break;
            }
        }

        /// <summary>
        /// Decides whether a projected geometry node should be kept. A node without a global
        /// bounding box is dropped. Otherwise each box corner gets a line built from a point 25
        /// units back against the look direction, and the node is kept as soon as one such line
        /// does not intersect the merged product bounds. It returns false only when every corner's
        /// line hits those bounds.
        /// </summary>
        private static bool IsNodeVisible(IBoundingBox<Vector3> bounding, ISceneNode<Vector3> node, ProjectionCameraNode camera)
        {
            // do not hide "shorted" nodes
            if (node.BoundingBoxDimesionsGroup() == Products.Helper.BoundingBoxGroup)
            {
                return true;
            }

            var bb = node.GlobalBoundingBox;

            if (bb == null)
            {
                return false;
            }

            var center = bounding.Position;
            var ld = camera.LookDirection;

            foreach (var c in bb.Corners)
            {
                // Moves back along the look direction toward the camera, so the line runs from in
                // front of the corner up to the corner.
                var p = c + ld.Negated * 25;

                var p1 = c - p;
                p1.Product(0.999999);

                if (!bounding.Intersects(p, p1, LineTypes.Line, 1e-06))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Recursively rebuilds the scene under the camera's projection. Group nodes become new
        /// empty GroupNodes whose children are converted with the accumulated transformation.
        /// Geometry nodes are flattened only if IsNodeVisible accepts them. Node types that are
        /// neither are dropped. A converted node keeps the source's layer and enabled flag and is
        /// added to the given list.
        /// </summary>
        private static void ConvertNodeTo2D(ISceneNode<Vector3> node, ProjectionCameraNode camera,
            ISurfaceMeshParameters<Vector3> meshParameters, ITransformation<Vector3, double> transformation,
            IList<ISceneNode<Vector3>> nodes, IBoundingBox<Vector3> boundingBox)
        {
            ISceneNode<Vector3> clone = null;

            if (node is GroupNode<Vector3>)
            {
                // The group's own transformation is combined with the parents' chain; the new
                // GroupNode has no transformation, so the whole chain is baked into the projected
                // points of its descendants.
                transformation = node.Transformation.AppendIfNotNull(transformation);
                clone = new GroupNode();

                foreach (var s in node.Children)
                {
                    ConvertNodeTo2D(s, camera, meshParameters, transformation, clone.Children, boundingBox);
                }
            }
            else if (node is IGeometryNode<Vector3>)
            {
                if (IsNodeVisible(boundingBox, node, camera))
                {
                    // The camera's view matrix serves as the projection, so points come out in
                    // camera coordinates before their depth is zeroed.
                    clone = ConvertGeometryNodeTo2D(node as IGeometryNode<Vector3>, camera.View.ToMatrixD3(), meshParameters, transformation);
                }
            }

            // A group is added even if all of its children were dropped, while a rejected or
            // unconvertible geometry node gives null and is skipped.
            if (clone != null)
            {
                clone.Layer = node.Layer;
                clone.IsEnabled = node.IsEnabled;
                nodes.Add(clone);
            }
        }

        /// <summary>
        /// Flattens one geometry node. Cylinders whose axis lies along a view axis are replaced by
        /// an exact rectangle or ellipse. All other cylinders and other meshable geometry are
        /// meshed and projected by the overloads below. Geometry that cannot be meshed returns
        /// null.
        /// </summary>
        private static IGeometryNode<Vector3> ConvertGeometryNodeTo2D(IGeometryNode<Vector3> node, MatrixD3 projectionTransformation, ISurfaceMeshParameters<Vector3> meshParameters,
            ITransformation<Vector3, double> transformation)
        {
            if (node == null)
            {
                return null;
            }

            // The combined matrix multiplies cylinder, node, accumulated and projection
            // transformations in that order.
            if (node.Geometry is Cylinder)
            {
                var c = node.Geometry as Cylinder;
                var tr = c.Transformation.ToMatrixD3();
                tr.Append(node.Transformation.ToMatrixD3());
                tr.Append(transformation.ToMatrixD3());
                tr.Append(projectionTransformation);

                var tr1 = node.Transformation.ToMatrixD3();
                tr1.Append(transformation.ToMatrixD3());
                tr1.Append(c.Transformation.ToMatrixD3());


                // The second row of the combined matrix is compared with the view axes. The 0.99
                // dot-product threshold accepts directions within about 8.1 degrees of an axis, in
                // either sense, because Math.Abs is used.
                var vec = tr.R2;

                if (Math.Abs(vec.DotProduct(new Vector4(0, 1, 0, 0))) > 0.99) // this cylinder is flattened in  XY plane
                {
                    // A match with the view Y axis draws a rectangle as wide as the base and as
                    // tall as the cylinder.
                    var node2 =
                        new Rectangle(c.HalfBaseSize.Width * 2, c.Height, OriginLocation.Center)
                            .Node3D(node.Material);
                    // Only the translation of the combined matrix is kept, so the replacement
                    // shape is placed at the cylinder's position without its rotation.
                    node2.Transformation = MatrixD3.Translation(tr.Offset);
                    return node2;
                }

                // A match with the view Z axis (depth) draws an ellipse the size of the cylinder's
                // base.
                if (Math.Abs(vec.DotProduct(new Vector4(0, 0, 1, 0))) > 0.99)
                {
                    var node2 = new Ellipse(c.BaseSize).Node3D(node.Material);
                    node2.Transformation = MatrixD3.Translation(tr.Offset);
                    return node2;
                }

                // A match with the view X axis draws a rectangle with the height along X and the
                // base height across it.
                if (Math.Abs(vec.DotProduct(new Vector4(1, 0, 0, 0))) > 0.99)
                {
                    var node2 =
                        new Rectangle(c.Height, c.HalfBaseSize.Height * 2, OriginLocation.Center)
                            .Node3D(node.Material);
                    node2.Transformation = MatrixD3.Translation(tr.Offset);
                    return node2;
                }
            }

            // Surface geometry that is not handled above is always exported as polylines, not as
            // filled polygons.
            if (node.Geometry is IMeshable<ISurfaceMeshParameters<Vector3>, Vector3>)
            {
                return ConvertGeometryNodeTo2D(node, node.Geometry as IMeshable<ISurfaceMeshParameters<Vector3>, Vector3>, projectionTransformation, meshParameters, transformation, true);
            }

            if (node.Geometry is IMeshable<ICurveMeshParameters<Vector3>, Vector3>)
            {
                return ConvertGeometryNodeTo2D(node, node.Geometry as IMeshable<ICurveMeshParameters<Vector3>, Vector3>, projectionTransformation, meshParameters, transformation);
            }
            return null;
        }

        /// <summary>
        /// Meshes a surface geometry and projects it. The mesh's own transformation comes first,
        /// then the node and parent chain, then the projection. After flattening, vertices are
        /// merged with a 1e-06 tolerance and polygons left with fewer than three distinct vertices
        /// are removed. The method returns null when none remain.
        /// </summary>
        private static IGeometryNode<Vector3> ConvertGeometryNodeTo2D(IGeometryNode<Vector3> node,
            IMeshable<ISurfaceMeshParameters<Vector3>, Vector3> meshable, ITransformation<Vector3, double> projectionTransformation,
            ISurfaceMeshParameters<Vector3> meshParameters,
            ITransformation<Vector3, double> transformation, bool exportAsPolylines)
        {
            if (node == null)
            {
                return null;
            }

            transformation = node.Transformation.AppendIfNotNull(transformation);

            var mesh = meshable.GetPolygonMesh(meshParameters);

            transformation = mesh.Transformation.AppendIfNotNull(transformation);
            transformation = transformation.AppendIfNotNull(projectionTransformation);

            var newMesh = new PolygonMesh(ProjectPoints(transformation, mesh.Points), mesh.ChildrenIndexes.Clone());
            // Merging is done after the depth is zeroed, so vertices that differ only in depth
            // become one.
            newMesh.Optimize(new MeshOptimizationParameters(true, false, new Tolerances(1e-06, 0, 0)));

            var indices = new List<int>();

            var polygons = newMesh.ChildrenIndexes;

            // Iterated backwards so RemoveAt does not shift polygons that have not been checked
            // yet.
            for (int i = polygons.Count - 1; i >= 0; i--)
            {
                indices.Clear();

                var p = polygons[i].Data;
                for (int n = 0; n < p.Count; n++)
                {
                    // Counting stops at three distinct indices. Example: [4, 4, 7, 4] gives only
                    // {4, 7}, so that polygon is removed because it collapsed to a line or point.
                    indices.AddNotContained(p[n]);

                    if (indices.Count > 2)
                    {
                        break;
                    }
                }

                if (indices.Count < 3)
                {
                  polygons.RemoveAt(i);
                }
            }

            if (polygons.Count == 0)
            {
                return null;
            }

            if (exportAsPolylines)
            {
                // Outlines are produced, collinear edges are removed and duplicate lines are
                // dropped, so each edge is written only once.
                var pl = newMesh.ToPolylines(meshParameters);
                pl.RemoveColinearEdges();

                PolylineMesh.RemoveDuplicateLines(pl.ChildrenIndexes);

                return pl.Node3D(node.Material);
            }

            else
            {
                return newMesh.Node3D(node.Material);
            }
        }

        /// <summary>
        /// Curve counterpart of the surface overload: the same transformation chain, projection and
        /// merging, but a polyline survives with two distinct points. It returns null when no
        /// polyline remains.
        /// </summary>
        private static IGeometryNode<Vector3> ConvertGeometryNodeTo2D(IGeometryNode<Vector3> node,
            IMeshable<ICurveMeshParameters<Vector3>, Vector3> meshable, ITransformation<Vector3, double> projectionTransformation,
            ISurfaceMeshParameters<Vector3> meshParameters,
            ITransformation<Vector3, double> transformation)
        {
            if (node == null)
            {
                return null;
            }

            transformation = node.Transformation.AppendIfNotNull(transformation);

            var mesh = meshable.GetPolylineMesh(meshParameters).CloneOrDefault();

            transformation = mesh.Transformation.AppendIfNotNull(transformation);
            transformation = transformation.AppendIfNotNull(projectionTransformation);

            var newMesh = new PolylineMesh(ProjectPoints(transformation, mesh.Points), mesh.ChildrenIndexes.Clone());
            newMesh.Optimize(new MeshOptimizationParameters(true, false, new Tolerances(1e-06, 0, 0)));

            var indices = new List<int>();

            var polylines = newMesh.ChildrenIndexes;

            // Similar degenerate check as for surface meshes, iterated backwards so removals keep the
            // indices valid. Polylines with fewer than two distinct points are dropped.
            for (int i = polylines.Count - 1; i >= 0; i--)
            {
                indices.Clear();

                var p = polylines[i].Data;
                for (int n = 0; n < p.Count; n++)
                {
                    indices.AddNotContained(p[n]);

                    if (indices.Count > 2)
                    {
                        break;
                    }
                }

                // Example: [2, 2, 2] has one distinct index and is removed, while [2, 5] is kept
                // as a segment.
                if (indices.Count < 2)
                {
                    polylines.RemoveAt(i);
                }
            }

            if (polylines.Count == 0)
            {
                return null;
            }

            return newMesh.Node3D(node.Material);
        }

        /// <summary>
        /// The points are copied into a new list, so the source mesh keeps its 3D points. Each copy
        /// is transformed and then flattened onto the drawing plane by setting X3 to zero.
        /// </summary>
        private static IList<Vector3> ProjectPoints(ITransformation<Vector3, double> transformation, IList<Vector3> points)
        {
            points = new List<Vector3>(points);

            for (int i = 0; i < points.Count; i++)
            {
                var p = points[i];
                transformation.TransformPoint(ref p);
                p.X3 = 0;
                points[i] = p;
            }

            return points;
        }


        /// <summary>
        /// Registers a ComboBox editor template for the property described by the metadata. The
        /// combo box lists the tuples, shows each tuple's Item2, and binds the selection through
        /// ItemTupleConverter over the same list. The template is sealed before it is stored, so it
        /// cannot be changed after registration.
        /// </summary>
        public static void SetupListPropertyTemplate<T1, T2>(IList<Tuple<T1, T2>> values,
            MetadataCollection propertyMetada)
        {
            var binding = LorsaRa.UI.WPF.ValueControl.CreateAssigningEditorBinding(null, null);
            binding.Converter = new ItemTupleConverter<T1, T2>(values);
            var itemTemplate = UIHelper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding("Item2") { Mode = BindingMode.OneWay });
            var template = UIHelper.CreateTemplate<ComboBox>(Selector.SelectedItemProperty, binding);
            template.VisualTree.SetValue(ItemsControl.ItemsSourceProperty, values);
            template.VisualTree.SetValue(ItemsControl.ItemTemplateProperty, itemTemplate);
            template.Seal();
            LorsaRa.Common.WPF.Metadata.AssigningEditorTemplate[propertyMetada] = template;
        }

        /// <summary>
        /// Builds a new diagonal brush from top-left to bottom-right. Both colours have a stop at
        /// 0.5, so the brush splits sharply into an inlet half and an outlet half without blending.
        /// A new brush is returned on every call.
        /// </summary>
        public static LinearGradientBrush CreateInletOutletComponentBrush()
        {
            var brush = new LinearGradientBrush
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(1, 1)
            };

            brush.GradientStops.Add(new GradientStop(InletComponentBrush.Color, 0.0));
            brush.GradientStops.Add(new GradientStop(InletComponentBrush.Color, 0.5));
            brush.GradientStops.Add(new GradientStop(OutletComponentBrush.Color, 0.5));
            brush.GradientStops.Add(new GradientStop(OutletComponentBrush.Color, 1));

            return brush;
        }

        /// <summary>
        /// Converts a 2D material to its 3D counterpart. Surface and text materials recurse for
        /// their wire or background material. Null becomes a white curve material of thickness 1,
        /// and point materials keep their size and shape but are given a white brush. Any other
        /// material type throws InvalidOperationException.
        /// </summary>
        public static IMaterial<Vector3> ConvertTo3D(IMaterial<Vector2> material)
        {
            var baseBrush = new ColorBrush(Colors.White);

            if (TypeHelper.IsNull(material))
            {
                return new CurveMaterial<Vector3>(1, baseBrush, null, AlvoNor.Products.Helper.SurfaceMeshParametes);
            }

            if (material is SurfaceMaterial<Vector2>)
            {
                var surf2 = material as SurfaceMaterial<Vector2>;
                return new SurfaceMaterial<Vector3>(surf2.Mode, surf2.Fill, Products.Helper.SurfaceMeshParametes, ConvertTo3D(surf2.Wire) as CurveMaterial<Vector3>);
            }

            if (material is CurveMaterial<Vector2>)
            {
                var curve2 = material as CurveMaterial<Vector2>;
                return new CurveMaterial<Vector3>(curve2.Thickness, curve2.Fill, curve2.Style, AlvoNor.Products.Helper.SurfaceMeshParametes);
            }

            if (material is TextMaterial<Vector2>)
            {
                var tm2 = material as TextMaterial<Vector2>;
                var cb3 = new ContentBox<Vector3>(tm2.Box.Size, tm2.Box.Anchor, tm2.Box.HorizontalAlignment,
                    tm2.Box.VerticalAlignment, tm2.Box.Padding, ConvertTo3D(tm2.Box.Background) as SurfaceMaterial<Vector3>);

                return new TextMaterial<Vector3>(tm2.Family, tm2.Size, tm2.Stretch, tm2.Style, tm2.Weight,
                    tm2.Decoration, null, tm2.Color, cb3);
            }

            if (material is PointMaterial<Vector2>)
            {
                var pm2 = material as PointMaterial<Vector2>;
                return new PointMaterial<Vector3>(pm2.Size, pm2.Shape, baseBrush);
            }

            throw new InvalidOperationException($"Unable to convert to 3d material: {material.GetType().Name}.");
        }

        /// <summary>
        /// Lifts a 2D matrix into 3D. The 2x2 linear part goes into the upper-left of an identity
        /// matrix, so Z is left unchanged, and the 2D offset becomes a translation with zero Z.
        /// Example: a 2D translation (5, 3) becomes (5, 3, 0). Null returns null, and any
        /// transformation that is not a MatrixD2 throws.
        /// </summary>
        public static ITransformation<Vector3, double> ConvertTo3D(ITransformation<Vector2, double> transformation)
        {
            if (TypeHelper.IsNull(transformation))
            {
                return null;
            }
            if (transformation is MatrixD2)
            {
                var trans2 = (MatrixD2)transformation;
                var trans3 = MatrixD3.Identity;
                trans3.M11 = trans2.M11;
                trans3.M12 = trans2.M12;
                trans3.M21 = trans2.M21;
                trans3.M22 = trans2.M22;
                trans3.Translate(new Vector3(trans2.Offset, 0));
                return trans3;
            }

            throw new InvalidOperationException($"Unable to convert to 3D transformation: {transformation.GetType().Name}.");
        }

        /// <summary>
        /// Fills the activator table used to read XML. The legacy ResourceValue&lt;string&gt; entry
        /// is only added for versions below 32, and the remaining entries are added for every
        /// version. The indexer assignments replace any existing activator registered under the
        /// same key.
        /// </summary>
        public static void AddXMLActivators(int version, IDictionary<string, IObjectActivator> activators, IDictionary<string, IXmlParser> parsers)
        {
            if (version < 32)
            {
                activators["AlvoNor.ResourceValue`1[System.String]"] = new ResourceValue<string>.Activator();
            }

            activators.AddDictionaryActivator<string, BranchData[]>();
            activators.AddDictionaryActivator<string, IEnumerable<BranchData>>();

            activators.AddNotifyChangeListActivator<Item>();

            activators["AlvoNor.Heatex.RecuperationCharacteristic"] = new Core.Heatex.RecuperationCharacteristic.Activator();
            activators["AlvoNor.OemBat.DirectEvaporation.Characteristic"] = new Core.OemBat.DirectEvaporation.Characteristic.Activator();
            activators["AlvoNor.OemBat.Cooling.Water.Characteristic"] = new Core.OemBat.Cooling.Water.Characteristic.Activator();
            activators["AlvoNor.OemBat.Heating.Water.Characteristic"] = new Core.OemBat.Heating.Water.Characteristic.Activator();
        }
    }
}
