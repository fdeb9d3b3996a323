/*
 * Supplies the 3D parts of the scene report container. It measures only the X and Y extent and
 * position of the bounding box, and places an orthographic camera by mapping the view-space center
 * back through the inverse view. The view transformation is always identity, so Orientation
 * affects only the base class's tile sizing and label.
 */
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Modelling.WPF.Scene;
using System.Windows.Controls;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.D3;

namespace LorsaRa.Modelling.WPF.Reports
{
    public class SceneViewerContainer3D : SceneViewerContainer<Vector3>
    {
        protected override Vector2 GetSceneSize(IBoundingBox<Vector3> sceneBoundingBox)
        {
            // Z is dropped; layout uses only the X-Y footprint.
            return sceneBoundingBox.Size.X12;
        }

        protected override Vector2 GetSceneCenter(IBoundingBox<Vector3> sceneBoundingBox)
        {
            return sceneBoundingBox.Position.X12;
        }

        protected override SceneViewerHost<Vector3> CreateSceneViewer()
        {
            // Unlike the 2D viewer, no scene manager is passed in.
            LorsaRa.Modelling.Scene.D3.SceneViewerHost viewer = new LorsaRa.Modelling.Scene.D3.SceneViewerHost(null);
            viewer.CursorNode = null;
            return viewer;
        }

        protected override ICameraNode<Vector3> CreateCamera(double width, double x, double y, ITransformation<Vector3, double> view)
        {
            var camera = new OrthographicCameraNode(Vector3.Zero, Vector3.E3, Vector3.E2, 0.5, 0.125, 1000)
            {
                Width = width,
            };
            ITransformation<Vector3, double> transform = view.Inverse;
            // Appends a translation to the view-space center, mapped through the inverse view, to
            // the inverse view itself.
            camera.Transformation = transform.Append(MatrixD3.Translation(transform.TransformPoint(new Vector3(x, y, 0))));
            return camera;
        }

        protected override ITransformation<Vector3, double> GetViewTransformation(ISceneNode<Vector3> scene)
        {
            // Identity regardless of Orientation, so the bounding box is measured untransformed.
            return MatrixD3.Identity;
        }

        protected override RenderWindowContainerBase<Vector3> CreateRenderWindowContainer(ISceneViewerHost<Vector3> viewer, string context)
        {
            return new SingleRenderWindowContainer3D(context) { SceneViewerHost = viewer };
        }
    }
}
