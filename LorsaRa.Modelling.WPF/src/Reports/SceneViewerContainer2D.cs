/*
 * Supplies the 2D parts of the scene report container. It uses the bounding box size and position
 * directly, rotates the view by 90 degrees for horizontal orientation, and places the camera by
 * mapping the view-space center back through the inverse view. Each viewer gets a fresh scene
 * manager and no cursor.
 */
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.D2;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Modelling.WPF.Scene;
using System.Windows.Controls;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;

namespace LorsaRa.Modelling.WPF.Reports
{
    public class SceneViewerContainer2D : SceneViewerContainer<Vector2>
    {
        protected override Vector2 GetSceneSize(IBoundingBox<Vector2> sceneBoundingBox)
        {
            return sceneBoundingBox.Size;
        }

        protected override Vector2 GetSceneCenter(IBoundingBox<Vector2> sceneBoundingBox)
        {
            // The box Position is what the base class uses as the scene center.
            return sceneBoundingBox.Position;
        }

        protected override SceneViewerHost<Vector2> CreateSceneViewer()
        {
            LorsaRa.Modelling.Scene.D2.SceneViewerHost viewer = new LorsaRa.Modelling.Scene.D2.SceneViewerHost(new SceneManager());
            // Removes the cursor node, so no cursor is drawn in the report.
            viewer.CursorNode = null;
            return viewer;
        }

        protected override ICameraNode<Vector2> CreateCamera(double width, double x, double y, ITransformation<Vector2, double> view)
        {
            var camera = new CameraNode(width);
            // Starts from the inverse view, then appends a translation to the view-space center
            // mapped back into scene space, which aims the camera at that point.
            MatrixD2 matrix = view.Inverse.ToMatrixD2();
            matrix.Append(MatrixD2.Translation(matrix.TransformPoint(new Vector2(x, y))));
            camera.Transformation = matrix;
            return camera;
        }

        protected override ITransformation<Vector2, double> GetViewTransformation(ISceneNode<Vector2> scene)
        {
            MatrixD2 transformation = MatrixD2.Identity;
            if (Orientation == Orientation.Horizontal)
            {
                // Horizontal orientation turns the view a quarter turn, so the scene's axes are
                // swapped on the page.
                transformation.Rotate(System.Math.PI / 2);
            }
            return transformation;
        }

        protected override RenderWindowContainerBase<Vector2> CreateRenderWindowContainer(ISceneViewerHost<Vector2> viewer, string context)
        {
            return new SingleRenderWindowContainer2D(context) { SceneViewerHost = viewer };
        }
    }
}
