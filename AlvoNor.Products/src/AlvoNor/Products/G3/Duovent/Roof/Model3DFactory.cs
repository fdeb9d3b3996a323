/*
 * Builds the 3D scene for a Duovent roof from the current shape in its data: two sloped panels
 * forming a gable, plus a flat plate along the ridge. Before any geometry is made, the mount point
 * gets a port orientation at the origin along E2. When there is no current shape, the result is an
 * empty group. AddDimensionsData adds nothing to the scene.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Roof;
using LorsaRa.Products.Specifications;
using System;

namespace AlvoNor.Products.G3.Duovent.Roof
{
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        public Model3DFactory(Specification specification)
            : base(specification, true) {}

        protected override ISceneNode<Vector3> CreateNode()
        {
            var data = this.Specification.Data as Data;
            var currentShape = data.CurrentShape;

            data.MountPointPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty]
                = new PortOrientation<Vector3>(Vector3.Zero, Vector3.E2);

            GroupNode product = new GroupNode();
            if (currentShape != null)
            {
                // Each panel's slant length is the hypotenuse of H and half of P. For P = 1 and H
                // = 0.5, that is about 0.707, and the slope angle below is atan(0.5 / 0.5) = 45
                // degrees.
                var halfPitch = currentShape.P / 2;
                Rectangle roofRectHalf1 = new Rectangle(new Size2(Math.Sqrt(currentShape.H * currentShape.H + halfPitch * halfPitch), currentShape.L));
                roofRectHalf1.Transform(MatrixD3.Rotation(Vector3.E1, Math.PI / 2));

                // The ridge plate runs L long and is 50 / 1000 = 0.05 thick.
                Rectangle plateRect = new Rectangle(new Size2(currentShape.L, 50 / 1000.0));
                plateRect.Transform(MatrixD3.Rotation(Vector3.E2, Math.PI / 2));

                GeometryNode<Rectangle> roofHalf1 = roofRectHalf1.Node3D();
                GeometryNode<Rectangle> roofHalf2 = roofRectHalf1.Node3D();
                GeometryNode<Rectangle> plate = plateRect.Node3D();

                var angle = Math.Atan(currentShape.H / halfPitch);
                roofHalf1.Transform(MatrixD3.Rotation(Vector3.E3, angle));
                // The panels are tilted by plus and minus the slope angle and centred at x = -P/4
                // and x = P/4, both at y = H/2. Each therefore runs from the eave at y = 0 up to
                // the shared ridge point (0, H).
                roofHalf1.Transform(MatrixD3.Translation(-halfPitch / 2, currentShape.H / 2, 0));
                roofHalf2.Transform(MatrixD3.Rotation(Vector3.E3, -angle));
                roofHalf2.Transform(MatrixD3.Translation(halfPitch / 2, currentShape.H / 2, 0));
                // The plate is lifted by half its own height above H, so it sits on the ridge
                // rather than cutting through it.
                plate.Transform(MatrixD3.Translation(0, currentShape.H + plateRect.HalfSize.Height, 0));

                product.Children.Add(roofHalf1);
                product.Children.Add(roofHalf2);
                product.Children.Add(plate);
            }

            return product;
        }

        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
        {
        }
    }
}
