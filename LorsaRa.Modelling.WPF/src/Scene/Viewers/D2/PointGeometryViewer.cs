/*
 * Renders 2D point geometry nodes as a tiny filled circle whose colour comes from a point
 * material.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Viewers;
using LorsaRa.Modelling.Scene.Views;
using LorsaRa.Modelling.WPF.Scene.Views.D2;
using LorsaRa.Modelling.WPF.Views.D2;

namespace LorsaRa.Modelling.WPF.Scene.Viewers.D2
{
  public class PointGeometryViewer : GeometryViewer
  {
    #region IGeometryViewer Members

    public override bool IsCompatible(ISceneNodeView<Math.LinearAlgebra.Vector2> sceneNodeView)
    {
      if (!base.IsCompatible(sceneNodeView))
        return false;

      if (!(sceneNodeView.SceneNode is IGeometryNode<Math.LinearAlgebra.Vector2> geometryNode))
        return false;
      // Compatibility needs the base checks plus a Point geometry.
      return geometryNode.Geometry is Math.LinearAlgebra.Geometry.D2.Point;
    }

    protected override System.Windows.Media.Geometry CreateGeometry(ISceneNodeView<Math.LinearAlgebra.Vector2> nodeView)
    {
      Math.LinearAlgebra.Geometry.D2.Point point = ((nodeView.SceneNode as IGeometryNode<Math.LinearAlgebra.Vector2>).Geometry as Math.LinearAlgebra.Geometry.D2.Point);
      // The circle has radius 1e-3 and is always built at the origin. The point's placement comes
      // only from the node's global transformation applied in EnqueParametersBlockUpdate.
      return new EllipseGeometry(new Point(), 1e-3, 1e-3);
    }

    /// <summary>
    /// Only a PointMaterial with a ColorBrush fill sets a brush, and no stroke is set here. Any
    /// other material leaves the Path with neither fill nor stroke, so nothing is drawn.
    /// </summary>
    protected override void FillMaterialData(Path path, ISceneNodeView<Math.LinearAlgebra.Vector2> nodeView)
    {
      Math.LinearAlgebra.Geometry.D2.Point point = ((nodeView.SceneNode as IGeometryNode<Math.LinearAlgebra.Vector2>).Geometry as Math.LinearAlgebra.Geometry.D2.Point);
      PointMaterial<Math.LinearAlgebra.Vector2> wireMat = ((nodeView as LorsaRa.Modelling.WPF.Scene.Views.D2.GeometryNodeView).ActualMaterial as PointMaterial<Math.LinearAlgebra.Vector2>);
      if (wireMat != null)
      {
        if (wireMat.Fill is LorsaRa.Modelling.Materials.ColorBrush colorBrush)
        {
          path.Fill = new System.Windows.Media.SolidColorBrush(colorBrush.Color.Convert());
          path.Fill.Freeze();
        }
      }
    }
    #endregion IGeometryViewer Members
  }
}
