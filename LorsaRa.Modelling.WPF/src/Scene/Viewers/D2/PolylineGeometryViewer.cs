/*
 * Renders a scene node whose geometry is a 2D Polyline as an open WPF path geometry. Compatibility
 * needs the base check plus a Polyline geometry. CreateGeometry builds the figure inline from the
 * polyline's points. FillMaterialData always passes false as the interior flag to
 * SetupMaterialData, whatever the polyline holds.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Viewers;
using LorsaRa.Modelling.Scene.Views;
using LorsaRa.Modelling.WPF.Scene.Views.D2;
using System.Windows.Media;
using System.Windows.Shapes;
using Polyline = LorsaRa.Math.LinearAlgebra.Geometry.D2.Polyline;

namespace LorsaRa.Modelling.WPF.Scene.Viewers.D2
{
    /// <summary>
    /// class for viewing 2d scene polyline geometries
    /// </summary>
    public class PolylineGeometryViewer : GeometryViewer
    {
        /// <summary>
        /// checks compatibility  of sceneNodeView
        /// </summary>
        /// <param name="sceneNodeView"></param>
        /// <returns></returns>
        public override bool IsCompatible(ISceneNodeView<Vector2> sceneNodeView)
        {
            // A view the base viewer rejects is refused before its node is inspected.
            if (!base.IsCompatible(sceneNodeView))
            {
                return false;
            }

            var geometryNode = sceneNodeView.SceneNode as IGeometryNode<Vector2>;
            // A node without a geometry interface, or one whose geometry is not a Polyline,
            // returns false.
            return geometryNode != null && geometryNode.Geometry is Polyline;
        }

        /// <summary>
        /// creates  new geometry
        /// </summary>
        /// <param name="nodeView"></param>
        /// <returns></returns>
        protected override System.Windows.Media.Geometry CreateGeometry(ISceneNodeView<Vector2> nodeView)
        {
            var points = ((nodeView.SceneNode as IGeometryNode<Vector2>).Geometry as Polyline).Points;
            // At least two points are needed to form a segment, so zero or one point returns null.
            if (points.Count > 1)
            {
                var geometry = new PathGeometry();
                var pathFigure = new PathFigure();
                // The first point becomes the figure's start.
                pathFigure.StartPoint = Helper.Convert(points[0]);
                var segment = new PolyLineSegment();
                // The start point is not appended after the loop, so the figure stays open: points
                // A, B, C give start A and segment B, C.
                for (int i = 1; i < points.Count; i++)
                {
                    segment.Points.Add(Helper.Convert(points[i]));
                }
                // The segment and the figure are frozen before insertion, and the returned
                // PathGeometry stays unfrozen.
                segment.Freeze();
                pathFigure.Segments.Add(segment);
                pathFigure.Freeze();
                geometry.Figures.Add(pathFigure);
                return geometry;
            }
            return null;
        }
        /// <summary>
        /// sets up material data  to geometry
        /// </summary>
        /// <param name="path"></param>
        /// <param name="nodeView"></param>
        protected override void FillMaterialData(Path path, ISceneNodeView<Vector2> nodeView)
        {
            var shape = (nodeView.SceneNode as IGeometryNode<Vector2>).Geometry as Polyline;
            // The interior flag is fixed to false for every polyline.
            SetupMaterialData(path, (nodeView as GeometryNodeView).ActualMaterial, false);
        }
    }
}
