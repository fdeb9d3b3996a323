/*
 * Builds the TF actuator model from its Shape: a box F by B by G with a short cylinder standing on
 * its top face, grouped together. The shaft port is set at the origin facing positive Y, the axis
 * the cylinder is centred on.
 */
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.Specifications;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using static LorsaRa.Modelling.Scene.Nodes.Helper;

namespace AlvoNor.Products.G7.G1.Belimo.TF
{
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        public Model3DFactory(Specification specification)
            : base(specification, doDisposeMode: true) { }

        protected override ISceneNode<Vector3> CreateNode()
        {
            var data = Specification.Data as Data;
            var shape = data.ShapeDescription;

            data.ShaftPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] =
               new PortOrientation<Vector3>(Vector3.Zero, Vector3.E2);

            var column = new Cuboid(shape.F, shape.B, shape.G);
            // The box starts centred; this shift puts its base at Y = 0 and its X range at minus D
            // to F minus D, which with the defaults is -0.02 to 0.064.
            column.Transform(MatrixD3.Translation(column.HalfSize.Width - shape.D, column.HalfSize.Height, 0));

            // With the defaults the first argument is 0.75 times 0.02, or 0.015; the centre goes
            // to B plus half of 0.0185, so the cylinder spans Y = 0.061 to 0.0795.
            var bottom = new Cylinder(shape.D * 0.75, 0.0185, true);
            bottom.Transform(MatrixD3.Translation(0, column.HalfSize.Height * 2 + bottom.Height / 2, 0));

            var group = new GroupNode();

            group.Children.Add(Node3D(column));
            group.Children.Add(Node3D(bottom));

            return group;
        }
    }
}
