/*
 * Base for the 2D WPF viewers that turn a geometry scene node into a Path wrapped in a Mesh.
 * Create asks the subclass for a WPF Geometry and brush settings, then builds the
 * world-to-viewport matrix from the node's transformations and the scene viewer's projection.
 * Subclasses decide compatibility by geometry type and map materials through SetupMaterialData.
 * The base Update returns false.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using LorsaRa.Common.WPF;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Materials;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Viewers;
using LorsaRa.Modelling.Scene.Views;
using LorsaRa.Modelling.WPF.Scene.Views.D2;
using LorsaRa.Modelling.WPF.Views.D2;

namespace LorsaRa.Modelling.WPF.Scene.Viewers.D2
{
  public abstract class GeometryViewer : IGeometryViewer<Mesh, Vector2>
  {
    public GeometryViewer() { }

    #region IGeometryViewer Members

    public Predicate<ISceneNodeView<Vector2>> IsSuitable { get; set; }

    /// <summary>
    /// Only GeometryNodeView&lt;Mesh, Vector2&gt; views qualify, and only when the protected
    /// overload accepts their geometry and effective material; by default, both must be non-null.
    /// </summary>
    public virtual bool IsCompatible(ISceneNodeView<Vector2> sceneNodeView)
    {
      if (sceneNodeView is GeometryNodeView<Mesh, Vector2> geometryNodeView)
      {
        IGeometry<Vector2> geometry = geometryNodeView.Geometry;
        IMaterial<Vector2> material = geometryNodeView.ActualMaterial;
        return IsCompatible(geometry, material);
      }
      return false;
    }

    public Mesh Create(ISceneNodeView<Vector2> view) 
    {
      Geometry geometry = CreateGeometry(view);
      // No mesh is produced when the subclass returns no geometry for the node or the bounds are
      // empty, so callers must handle a null result.
      if (geometry == null || geometry.Bounds.IsEmpty)
        return null;

      Path path = new Path();
      path.Data = geometry;
      FillMaterialData(path, view);

      Mesh mesh = new WPF.Views.D2.Mesh(null, view, this, null, path);
      // The transform is set before the brushes are frozen, because ApplyTransform reads the Fill
      // type to choose where the matrix goes.
      EnqueParametersBlockUpdate(mesh);

      if (path.Fill != null && path.Fill.CanFreeze)
        path.Fill.Freeze();
      if (path.Stroke != null && path.Stroke.CanFreeze)
        path.Stroke.Freeze();

      return mesh;
    }

    IGeometryView<Vector2> IGeometryViewer<Vector2>.Create(ISceneNodeView<Vector2> view)
    {
      return Create(view);
    }

    public bool Update(IGeometryView<Vector2> viewGeometry)
    {
      return Update(viewGeometry as WPF.Views.D2.Mesh);
    }

    public virtual bool OnMaterialPropertyChanged(PropertyChangedEventArgs e) { return false; }

    public virtual bool Update(WPF.Views.D2.Mesh geometryView)
    {
      return false;
    }
    #endregion

    protected abstract Geometry CreateGeometry(ISceneNodeView<Vector2> nodeView);
    protected abstract void FillMaterialData(Path path, ISceneNodeView<Vector2> nodeView);

    protected virtual bool IsCompatible(IGeometry<Vector2> geometry, IMaterial<Vector2> material)
    {
      return (geometry != null && material != null);
    }

    /// <summary>
    /// A surface material sets the stroke from its wire material and, only when canAddFill is true,
    /// a solid or image fill. A curve material sets only the stroke, and any other material leaves
    /// the Path without brushes.
    /// </summary>
    protected static void SetupMaterialData(Path path, IMaterial<Vector2> material, bool canAddFill)
    {
      if (material is SurfaceMaterial<Vector2>)
      {
        SurfaceMaterial<Vector2> surfaceMat = (material as SurfaceMaterial<Vector2>);
        SetupCurveMaterialData(path, surfaceMat.Wire);

        if (canAddFill)
        {
          if (surfaceMat.Fill is ColorBrush colorBrush)
          {
            path.Fill = new SolidColorBrush(Helper.Convert(colorBrush.Color)) { Opacity = surfaceMat.Fill.Opacity };
          }
          else if (surfaceMat.Fill is ImageSourceBrush sourceBrush)
          {
            // The image brush is mirrored vertically about its centre in brush-relative
            // coordinates.
            path.Fill = new ImageBrush(sourceBrush.ImageSource.ToImageSource()) { Opacity = surfaceMat.Fill.Opacity, RelativeTransform = new ScaleTransform(1, -1, 0.5, 0.5) };
          }
        }
      }
      else if (material is CurveMaterial<Vector2>)
      {
        CurveMaterial<Vector2> wireMat = (material as CurveMaterial<Vector2>);

        if (wireMat != null)
          SetupCurveMaterialData(path, wireMat);
      }
    }

    private static void SetupCurveMaterialData(Path path, CurveMaterial<Vector2> curveMaterial)
    {
      if (curveMaterial == null)
        return;

      if (curveMaterial.Fill is ColorBrush colorBrush)
      {
        path.Stroke = new SolidColorBrush(Helper.Convert(colorBrush.Color)) { Opacity = curveMaterial.Fill.Opacity };
        path.Stroke.Freeze();
      }

      // Thickness is applied even when the curve's fill is not a ColorBrush and so no stroke brush
      // is set.
      path.StrokeThickness = curveMaterial.Thickness;

      CurveDashStyle dashStyle = curveMaterial.Style;
      // A dash pattern is used only when it is not solid, its dashes sum to more than 1 and every
      // dash is at least 0.001. For example, {4, 2} is applied, while {4, 0} leaves the line
      // solid.
      if (dashStyle != null && !dashStyle.IsSolid() && dashStyle.DashesSum() > 1)
      {
        bool np = true;
        foreach (double d in dashStyle.Dashes)
        {
          if (d < 0.001)
          {
            np = false;
            break;
          }
        }

        if (np)
        {
          path.StrokeDashOffset = dashStyle.Offset;
          var dashes = new DoubleCollection(dashStyle.Dashes);
          dashes.Freeze();
          path.StrokeDashArray = dashes;
        }
      }
    }

    #region IViewer Members

    public void EnqueParametersBlockUpdate(IGeometryView<Vector2> geometryView)
    {
      if (geometryView is WPF.Views.D2.Mesh mesh )
      {
        ISceneNodeView<Vector2> nodeView = geometryView.SceneNodeView;
        ISceneNode<Vector2> node = geometryView.SceneNodeView.SceneNode;

        // The node's global transformation is extended with the geometry's own transformation when
        // the geometry carries one; when neither exists, the identity matrix is used.
        ITransformation<Vector2, double> nTrans = node.GlobalTransformation;

        IGeometryWithTransformation<Vector2> geometry = (node as IGeometryNode<Vector2>)?.Geometry as
          IGeometryWithTransformation<Vector2>;
        ITransformation<Vector2, double> gTrans = geometry?.Transformation;

        nTrans = Math.LinearAlgebra.Helper.AppendIfNotNull(nTrans, gTrans);

        Matrix trans;
        if (nTrans != null)
        {
          trans = nTrans.Convert();
        }
        else
        {
          trans = Matrix.Identity;
        }

        if (nodeView.SceneNode is TextNode<Vector2> textNode)
        {
            var textSize = textNode.SizeWithContentBox / 2d;
            var offset = Materials.Helper.GetTextGeometryOffset(textNode.Material.Box.Anchor,
                textNode.Material.Box.HorizontalAlignment, textSize);

            // For text, the prepended steps act on points before the node transformation. Points
            // are first scaled from points to metres with Y flipped, then shifted by the anchor
            // and alignment offset computed from half the content box size.
            trans.TranslatePrepend(offset.X1, offset.X2);
            trans.ScalePrepend(Common.Helper.WPFPointToMeter, -Common.Helper.WPFPointToMeter);
        }

        Matrix viewportTrans = (nodeView.SceneViewer as SceneViewer).WPFViewProjection;
        // With WPF's row-vector convention, the node transformation is applied first and the
        // viewer's projection second. The scene viewer must be a SceneViewer for this cast.
        Matrix worldToViewportTransformation = trans * viewportTrans;
        ApplyTransform(mesh, worldToViewportTransformation);
      }
    }

    protected virtual void ApplyTransform(WPF.Views.D2.Mesh mesh, Matrix worldToViewportTransformation)
    {
      // Image-filled shapes are transformed as a whole element, so the image brush follows the
      // geometry. Otherwise only the geometry is transformed, which leaves the stroke thickness
      // unscaled by the view matrix.
      if (mesh.Shape.Fill is ImageBrush)
        mesh.Shape.RenderTransform =
          new MatrixTransform(worldToViewportTransformation);
      else
        mesh.Shape.Data.Transform =
          new MatrixTransform(worldToViewportTransformation);
    }

    public void Clear(IRenderWindowHost sceneViewerHost)
    {

    }

    #endregion IViewer Members
  }
}
