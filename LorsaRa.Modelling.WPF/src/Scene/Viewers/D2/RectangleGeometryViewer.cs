/*
 * Renders a scene node whose geometry is a Rectangle as a WPF RectangleGeometry and applies its
 * material, mapping optional texture coordinates onto a tile brush. CreateGeometry builds the rect
 * from the rectangle's untransformed middle and half size. FillMaterialData first lets
 * SetupMaterialData set the path's fill, and then adjusts that fill's Viewbox when texture
 * coordinates exist.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Views;
using LorsaRa.Modelling.WPF.Scene.Views.D2;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Rectangle = LorsaRa.Math.LinearAlgebra.Geometry.D2.Rectangle;
using Point = System.Windows.Point;

namespace LorsaRa.Modelling.WPF.Scene.Viewers.D2
{
    /// <summary>
    /// class for viewing rectnangle geometries
    /// </summary>
    public class RectangleGeometryViewer : GeometryViewer
    {
        /// <summary>
        /// checks compatibility  of sceneNodeView
        /// </summary>
        /// <param name="sceneNodeView"></param>
        /// <returns></returns>
        public override bool IsCompatible(LorsaRa.Modelling.Scene.Views.ISceneNodeView<Vector2> sceneNodeView)
        {
            // A view the base viewer rejects is refused before its node is inspected.
            if (!base.IsCompatible(sceneNodeView))
            {
                return false;
            }

            var geometryNode = sceneNodeView.SceneNode as IGeometryNode<Vector2>;
            // Only a node whose geometry is a Rectangle is accepted.
            return geometryNode != null && geometryNode.Geometry is Rectangle;
        }
        /// <summary>
        /// creates new geometry for view
        /// </summary>
        /// <param name="nodeView"></param>
        /// <returns></returns>
        protected override System.Windows.Media.Geometry CreateGeometry(LorsaRa.Modelling.Scene.Views.ISceneNodeView<Vector2> nodeView)
        {
            var rectangle = (nodeView.SceneNode as IGeometryNode<Vector2>).Geometry as Rectangle;
            var halfSize = rectangle.HalfSize;
            var center = rectangle.NonTransformMiddle;
            // The top-left corner is the center minus the half size, and the extent is twice the
            // half size: center (5, 3) with half size 2 by 1 gives Rect(3, 2, 4, 2).
            Rect r = new Rect(center.X1 - halfSize.Width, center.X2 - halfSize.Height, halfSize.Width * 2, halfSize.Height * 2);
            return new RectangleGeometry(r);
        }
        /// <summary>
        /// sets up material data to path geometry
        /// </summary>
        /// <param name="path"></param>
        /// <param name="nodeView"></param>
        protected override void FillMaterialData(Path path, ISceneNodeView<Vector2> nodeView)
        {
            var rectangle = (nodeView.SceneNode as IGeometryNode<Vector2>).Geometry as Rectangle;
            // This must run first, because the texture block below reads the path.Fill that it
            // sets.
            SetupMaterialData(path, (nodeView as GeometryNodeView).ActualMaterial, Math.LinearAlgebra.Geometry.Helper.IsInterior(rectangle.Mode));
            if (rectangle.TextureCoordinates != null)
            {
                // Only a TileBrush fill has a Viewbox, so any other fill leaves the texture
                // coordinates unapplied.
                var brush = path.Fill as TileBrush;
                if (brush != null)
                {
                    // The UV range becomes the Viewbox corners (UMin, VMin) and (UMax, VMax),
                    // which selects that part of the brush content.
                    brush.Viewbox = new Rect(new Point(rectangle.TextureCoordinates.UMin, rectangle.TextureCoordinates.VMin), new Point(rectangle.TextureCoordinates.UMax, rectangle.TextureCoordinates.VMax));
                }
            }
        }
    }
}
