/*
 * Supplies the 2D WPF view for geometry scene nodes by wrapping each node in a GeometryNodeView
 * tied to this viewer and the scene viewer.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Viewers;
using LorsaRa.Modelling.Scene.Views;
using LorsaRa.Modelling.WPF.Scene.Views.D2;
using LorsaRa.Modelling.WPF.Views.D2;

namespace LorsaRa.Modelling.WPF.Scene.Viewers.D2
{
  public class GeometryNodeViewer : LorsaRa.Modelling.Scene.Viewers.GeometryNodeViewer<Vector2>
  {
    #region IGeometryNodeViewer Members

    public override ISceneNodeView<Vector2> CreateView(ISceneNode<Vector2> node, ISceneViewer<Vector2> sceneViewer)   
    {
      // A node that is not an IGeometryNode is passed on as null.
      return new Views.D2.GeometryNodeView((node as IGeometryNode<Vector2>), this, sceneViewer);
    }

    #endregion IGeometryNodeViewer Members
  }
}
