/*
 * Binds the generic geometry node view to WPF Mesh geometry views in 2D, which is the view type
 * the D2 viewers check for before reading its geometry and effective material.
 */
using System.Windows;
using LorsaRa.Common.WPF;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Materials;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Viewers;
using LorsaRa.Modelling.WPF.Scene.Viewers.D2;
using LorsaRa.Modelling.WPF.Views.D2;

namespace LorsaRa.Modelling.WPF.Scene.Views.D2
{
  public class GeometryNodeView : LorsaRa.Modelling.Scene.Views.GeometryNodeView<Mesh, Vector2>
  {
    public GeometryNodeView(IGeometryNode<Vector2> geometryNode, ISceneNodeViewer<Vector2> sceneNodeViewer, ISceneViewer<Vector2> sceneViewer) : base(geometryNode, sceneNodeViewer, sceneViewer) { }

    /// <summary>
    /// Builds a view from an explicitly given geometry and material instead of taking them from a
    /// geometry node.
    /// </summary>
    public GeometryNodeView(ISceneNode<Vector2> sceneNode, IGeometry<Vector2> geometry, IMaterial<Vector2> material, ISceneNodeViewer<Vector2> sceneNodeViewer, ISceneViewer<Vector2> sceneViewer) : base(sceneNode, geometry, material, sceneNodeViewer, sceneViewer) { }
  }
}
