/*
 * Renders a scene node whose geometry is a Triangle as a closed WPF path, reusing
 * PolygonGeometryViewer's static builder on the triangle's border corners. Compatibility requires
 * the base check and a Triangle geometry. The material's interior flag comes from the triangle's
 * mode, as it does for polygons.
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

namespace LorsaRa.Modelling.WPF.Scene.Viewers.D2
{
    /// <summary>
    /// class for viewing 2d scene triangle nodes
    /// </summary>
    public class TriangleGeometryViewer : GeometryViewer
    {
        ///<inheritdoc cref="ISceneViewer{Vector2}.IsCompatible(ISceneNodeView{Vector2})"/>
        public override bool IsCompatible(ISceneNodeView<Vector2> sceneNodeView)
        {
            // A view the base viewer rejects is refused before its node is inspected.
            if (!base.IsCompatible(sceneNodeView))
            {
                return false;
            }

            var geometryNode = sceneNodeView.SceneNode as IGeometryNode<Vector2>;
            return geometryNode != null && geometryNode.Geometry is Triangle;
        }

        ///<inheritdoc cref="Scene.Viewers.GeometryViewer.CreateGeometry(ISceneNodeView{Vector2})"/>
        protected override System.Windows.Media.Geometry CreateGeometry(ISceneNodeView<Vector2> nodeView)
        {
            // The builder appends the first corner again, so corners A, B, C give start A and
            // segment B, C, A.
            return PolygonGeometryViewer.CreateGeometry(((nodeView.SceneNode as IGeometryNode<Vector2>).Geometry as Triangle).BorderCorners);
        }

        ///<inheritdoc cref="Scene.Viewers.GeometryViewer.FillMaterialData(Path,ISceneNodeView{Vector2})"/>
        protected override void FillMaterialData(Path path, ISceneNodeView<Vector2> nodeView)
        {
            var shape = (nodeView.SceneNode as IGeometryNode<Vector2>).Geometry as Triangle;
            // The interior flag comes from Helper.IsInterior applied to the triangle's mode.
            SetupMaterialData(path, (nodeView as GeometryNodeView).ActualMaterial, Math.LinearAlgebra.Geometry.Helper.IsInterior(shape.Mode));
        }
    }
}
