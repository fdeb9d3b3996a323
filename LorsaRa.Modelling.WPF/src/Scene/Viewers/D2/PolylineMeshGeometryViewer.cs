/*
 * Draws a mesh of polylines that share one point list as a single WPF path geometry, with one open
 * figure per child polyline. Each entry of ChildrenIndexes is a list of indexes into Points. The
 * static CreateGeometry resolves those indexes into coordinates, and the instance override only
 * pulls the mesh out of the node and delegates to it. Material is set with the interior flag fixed
 * to false.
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

namespace LorsaRa.Modelling.WPF.Scene.Viewers.D2
{
    /// <summary>
    /// class for viewing  polyline mesh geometries
    /// </summary>
    public class PolylineMeshGeometryViewer : GeometryViewer
    {
        /// <summary>
        /// check compatibility  of sceneNodeView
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
            // Only a node whose geometry is a PolylineMesh is accepted.
            return geometryNode != null && geometryNode.Geometry is PolylineMesh;
        }
        /// <summary>
        /// creates geometry 
        /// </summary>
        /// <param name="polylineMesh"></param>
        /// <returns></returns>
        public static System.Windows.Media.Geometry CreateGeometry(PolylineMesh polylineMesh)
        {
            var geometry = new PathGeometry();
            IList<Vector2> points = polylineMesh.Points;
            // Children with zero or one index are skipped, so the result may hold fewer figures
            // than there are children, or none at all.
            foreach (var polylineIndexes in polylineMesh.ChildrenIndexes)
            {
                if (polylineIndexes.Count > 1)
                {
                    var pathFigure = new PathFigure();
                    // Indexes are looked up in the shared point list, so a child [2, 0, 3] gives
                    // start Points[2] and segment Points[0], Points[3].
                    pathFigure.StartPoint = Helper.Convert(points[polylineIndexes[0]]);
                    var segment = new PolyLineSegment();
                    for (int i = 1; i < polylineIndexes.Count; i++)
                    {
                        segment.Points.Add(Helper.Convert(points[polylineIndexes[i]]));
                    }
                    // No closing point is appended, so each figure stays open, and the segment and
                    // figure are frozen before being added.
                    segment.Freeze();
                    pathFigure.Segments.Add(segment);
                    pathFigure.Freeze();
                    geometry.Figures.Add(pathFigure);
                }
            }
            // The result is always a PathGeometry, possibly empty, and never null.
            return geometry;
        }

        /// <summary>
        /// creates new geometry  for  view
        /// </summary>
        /// <param name="nodeView"></param>
        /// <returns></returns>
        protected override System.Windows.Media.Geometry CreateGeometry(ISceneNodeView<Vector2> nodeView)
        {
            var polylineMesh = (nodeView.SceneNode as IGeometryNode<Vector2>).Geometry as PolylineMesh;
            // No point-count check happens here, because all filtering is done per child in the
            // static builder.
            return CreateGeometry(polylineMesh);
        }

        /// <summary>
        /// sets up material data, to instance of Path class
        /// </summary>
        /// <param name="path"></param>
        /// <param name="nodeView"></param>
        protected override void FillMaterialData(Path path, ISceneNodeView<Vector2> nodeView)
        {
            // The interior flag is fixed to false for meshes.
            SetupMaterialData(path, (nodeView as GeometryNodeView).ActualMaterial, false);
        }
    }
}
