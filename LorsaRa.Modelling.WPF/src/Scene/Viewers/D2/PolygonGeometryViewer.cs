/*
 * Turns a scene node whose geometry is a 2D Polygon into a closed WPF path geometry and applies
 * its material. IsCompatible first defers to the base check and then requires a Polygon geometry.
 * CreateGeometry reads the polygon's points and delegates to the public static builder, which
 * TriangleGeometryViewer also calls. FillMaterialData passes the view's actual material to
 * SetupMaterialData, together with whether the polygon's mode counts as interior.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Viewers;
using LorsaRa.Modelling.Scene.Views;
using LorsaRa.Modelling.WPF.Scene.Views.D2;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Shapes;
using Polygon = LorsaRa.Math.LinearAlgebra.Geometry.D2.Polygon;

namespace LorsaRa.Modelling.WPF.Scene.Viewers.D2
{
    /// <summary>
    /// class for viewing 2d scene polygon geometries
    /// </summary>
    public class PolygonGeometryViewer : GeometryViewer
    {
        /// <summary>
        /// checks compatibility  of sceneNodeView
        /// </summary>
        /// <param name="sceneNodeView"></param>
        /// <returns></returns>
        public override bool IsCompatible(ISceneNodeView<Vector2> sceneNodeView)
        {
            // A view the base viewer rejects is refused before its node or geometry is examined.
            if (!base.IsCompatible(sceneNodeView))
            {
                return false;
            }

            var geometryNode = sceneNodeView.SceneNode as IGeometryNode<Vector2>;
            // The as-cast yields null when the node carries no geometry, and that returns false
            // just like a non-polygon geometry.
            return geometryNode != null && geometryNode.Geometry is Polygon;
        }

        /// <summary>
        /// creates new geometry for view
        /// </summary>
        /// <param name="nodeView"></param>
        /// <returns></returns>
        protected override System.Windows.Media.Geometry CreateGeometry(ISceneNodeView<Vector2> nodeView)
        {
            var points = ((nodeView.SceneNode as IGeometryNode<Vector2>).Geometry as Polygon).Points;
            // Fewer than two points give null instead of a figure, because the static builder
            // indexes points[0] unconditionally.
            return points.Count > 1 ? CreateGeometry(points) : null;
        }

        /// <summary>
        /// creates new geometry for view
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public static PathGeometry CreateGeometry(IList<Vector2> points)
        {
            var geometry = new PathGeometry();
            var pathFigure = new PathFigure();
            // The first point becomes the figure's start, and every later point is appended to a
            // single polyline segment.
            pathFigure.StartPoint = Helper.Convert(points[0]);
            var segment = new PolyLineSegment();
            for (int i = 1; i < points.Count; i++)
            {
                segment.Points.Add(Helper.Convert(points[i]));
            }
            // Appending the start point again closes the outline, so corners A, B, C, D become
            // start A with segment B, C, D, A.
            segment.Points.Add(pathFigure.StartPoint);
            // The segment and the figure are frozen before being added, which makes them
            // unmodifiable, while the outer PathGeometry stays unfrozen.
            segment.Freeze();
            pathFigure.Segments.Add(segment);
            pathFigure.Freeze();
            geometry.Figures.Add(pathFigure);
            return geometry;
        }
        /// <summary>
        /// sets up material data to  created Path geometry
        /// </summary>
        /// <param name="path"></param>
        /// <param name="nodeView"></param>
        protected override void FillMaterialData(Path path, ISceneNodeView<Vector2> nodeView)
        {
            var shape = (nodeView.SceneNode as IGeometryNode<Vector2>).Geometry as Polygon;
            // The interior flag comes from Helper.IsInterior applied to the polygon's mode,
            // whereas the polyline viewers pass false.
            SetupMaterialData(path, (nodeView as GeometryNodeView).ActualMaterial, Math.LinearAlgebra.Geometry.Helper.IsInterior(shape.Mode));
        }
    }
}
