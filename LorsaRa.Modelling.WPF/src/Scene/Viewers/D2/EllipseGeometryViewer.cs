/*
 * Renders 2D ellipse geometry nodes as WPF geometry for the shared GeometryViewer pipeline. A full
 * ellipse becomes a rounded rectangle centred on the origin. An arc is sampled into polylines with
 * a fixed-count mesher and converted by PolylineMeshGeometryViewer. Fill is applied only when the
 * ellipse's mode counts as interior, and the stroke comes from the material.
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
using Ellipse = LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse;

namespace LorsaRa.Modelling.WPF.Scene.Viewers.D2
{
  public class EllipseGeometryViewer : GeometryViewer
  {
    SurfaceMeshParameters<Math.LinearAlgebra.Vector2> _surfaceMeshParameters;

    public EllipseGeometryViewer()
    {
      // Both mesher slots use a fixed count of 25, whatever the ellipse's size, so large arcs are
      // sampled as coarsely as small ones.
      SimpleMesher mesher = SimpleMesher.FixedCount(25);
      _surfaceMeshParameters = new SurfaceMeshParameters<Math.LinearAlgebra.Vector2>(mesher, mesher,
        new ChannelSetDeclaration<Math.LinearAlgebra.Vector2>(CommonChannelsD2.Position),
        new ChannelSetDeclaration<Math.LinearAlgebra.Vector2>(CommonChannelsD2.Position), 2);
    }

    #region IGeometryViewer Members

    public override bool IsCompatible(ISceneNodeView<Math.LinearAlgebra.Vector2> sceneNodeView)
    {
      if (!base.IsCompatible(sceneNodeView))
        return false;

      if (!(sceneNodeView.SceneNode is IGeometryNode<Math.LinearAlgebra.Vector2> geometryNode))
        return false;
      return geometryNode.Geometry is Ellipse;
    }

    protected override Geometry CreateGeometry(ISceneNodeView<Math.LinearAlgebra.Vector2> nodeView)
    {
      Ellipse ellipse = ((nodeView.SceneNode as IGeometryNode<Math.LinearAlgebra.Vector2>).Geometry as Ellipse);
      if (ellipse.IsArc)
        return GenerateArc(ellipse, MatrixD2.Identity);

      Size2 halfSize = ellipse.HalfSize;
      double width = halfSize.Width * 2.0;
      double height = halfSize.Height * 2.0;
      // RectangleGeometry limits corner radii to half the side lengths, so radii equal to the full
      // width and height make the corners meet as an ellipse. For a HalfSize of 3 by 2, the rect
      // is (-3, -2, 6, 4) with radii 6 and 4.
      return new RectangleGeometry() { RadiusX = width, RadiusY = height, Rect = new Rect(-width / 2, -height / 2, width, height) };
    }

    Geometry GenerateArc(Ellipse ellipse, MatrixD2 transformation)
    {
      PolylineMesh mesh = ellipse.ToPolylines(_surfaceMeshParameters);
      mesh.Transform(transformation);
      return PolylineMeshGeometryViewer.CreateGeometry(mesh);
    }

    protected override void FillMaterialData(Path path, ISceneNodeView<Math.LinearAlgebra.Vector2> nodeView)
    {
      Ellipse ellipse = ((nodeView.SceneNode as IGeometryNode<Math.LinearAlgebra.Vector2>).Geometry as Ellipse);
      SetupMaterialData(path, (nodeView as LorsaRa.Modelling.WPF.Scene.Views.D2.GeometryNodeView).ActualMaterial, ellipse.Mode.IsInterior());
    }

    #endregion IGeometryViewer Members
  }
}
