/*
 * Wraps a WPF Path as the visual of a 2D mesh view. The constructor tags the shape with its scene
 * viewer and adds it to the UIElements of the viewer's Canvas2DViewerHost. Dispose removes the
 * shape again before disposing the base view. Both casts assume the render window host is a
 * Canvas2DViewerHost.
 */
using LorsaRa.Common.WPF;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Viewers;
using LorsaRa.Modelling.Scene.Views;

namespace LorsaRa.Modelling.WPF.Views.D2;

public class Mesh : GeometryView<Mesh, Vector2>
{
    public Mesh(
        IMaterial<Vector2> material,
        ISceneNodeView<Vector2> sceneNodeView, 
        IGeometryViewer<Mesh, Vector2> viewer, 
        VertexDeclaration vertexDeclaration,
        System.Windows.Shapes.Path shape)
        : base(material, sceneNodeView, viewer, vertexDeclaration)
    {
        Shape = shape;
        Shape.Tag = sceneNodeView.SceneViewer;
        (sceneNodeView.SceneViewer.RenderWindowHost as Canvas2DViewerHost).UIElements.Add(Shape);
    }

    #region Reference

    public System.Windows.Shapes.Path Shape { get; private set; }

    #endregion

    public override void Dispose()
    {
        (SceneNodeView.SceneViewer.RenderWindowHost as Canvas2DViewerHost).UIElements.Remove(Shape);
        Shape = null;

        base.Dispose();
    }
}
