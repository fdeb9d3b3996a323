/*
 * Renders 2D line geometry nodes as a WPF LineGeometry stroked with the node's material and never
 * filled. Compatibility needs the base checks plus a Line geometry.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using LorsaRa.Common;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Views;
using LorsaRa.Modelling.WPF.Scene.Views.D2;
using LorsaRa.Modelling.WPF.Views.D2;
using Point = System.Windows.Point;

namespace LorsaRa.Modelling.WPF.Scene.Viewers.D2
{
  public class LineGeometryViewer : GeometryViewer
  {
    #region IGeometryViewer Members

    public override bool IsCompatible(ISceneNodeView<Math.LinearAlgebra.Vector2> sceneNodeView)
    {
      if (!base.IsCompatible(sceneNodeView))
        return false;

      if (!(sceneNodeView.SceneNode is IGeometryNode<Math.LinearAlgebra.Vector2> geometryNode))
        return false;
      return geometryNode.Geometry is Math.LinearAlgebra.Geometry.D2.Line;
    }

    protected override System.Windows.Media.Geometry CreateGeometry(ISceneNodeView<Math.LinearAlgebra.Vector2> nodeView)
    {
      Math.LinearAlgebra.Geometry.D2.Line line = ((nodeView.SceneNode as IGeometryNode<Math.LinearAlgebra.Vector2>).Geometry as Math.LinearAlgebra.Geometry.D2.Line);
      Point start = line.Start.Convert();
      Point end = line.End.Convert();

      // When a line is exactly vertical or horizontal, its end is nudged by 1e-6 across the line,
      // so its bounding box gets a non-zero extent on that axis. For start (0, 0) and end (0, 5),
      // the end becomes (1e-6, 5).
      Math.LinearAlgebra.Vector2 direction = line.Direction;
      if (direction.X1 == 0)
        end.X += 1e-6f;
      else if (direction.X2 == 0)
        end.Y += 1e-6f;

      System.Windows.Media.Geometry res = new LineGeometry(start, end);
      
      return res;
    }

    protected override void FillMaterialData(Path path, ISceneNodeView<Math.LinearAlgebra.Vector2> nodeView)
    {
      Math.LinearAlgebra.Geometry.D2.Line line = ((nodeView.SceneNode as IGeometryNode<Math.LinearAlgebra.Vector2>).Geometry as Math.LinearAlgebra.Geometry.D2.Line);
      // Fill is disabled, so even a surface material contributes only its wire stroke.
      SetupMaterialData(path, (nodeView as LorsaRa.Modelling.WPF.Scene.Views.D2.GeometryNodeView).ActualMaterial, false);
    }
    #endregion IGeometryViewer Members
  }
}
