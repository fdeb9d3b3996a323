using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.Specifications;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using static LorsaRa.Modelling.Scene.Nodes.Helper;

namespace AlvoNor.Products.G7.G1.Belimo.SM
{
    /// <summary>
    /// Builds the actuator model as a box body with a cylinder placed above it, centred on the
    /// shaft.
    /// </summary>
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        public Model3DFactory(Specification specification)
            : base(specification, doDisposeMode: true) { }

        protected override ISceneNode<Vector3> CreateNode()
        {
            var data = Specification.Data as Data;
            var shape = data.ShapeDescription;

            // The shaft port sits at the origin and points along +Y.
            data.ShaftPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(Vector3.Zero, Vector3.E2);

            var body = new Cuboid(shape.E, shape.B, data.Depth);
            // The box is lifted so that its base is at Y=0, as in the other Belimo actuators.
            body.Transform(MatrixD3.Translation(0, body.HalfSize.Height, 0));
            var bottom = new Cylinder(shape.D, 0.03, true);

            // The cylinder's base sits one full box height above the origin, on the box's top face,
            // which puts its centre at that height plus 0.015.
            bottom.Transform(MatrixD3.Translation(0, body.HalfSize.Height * 2 + bottom.Height / 2, 0));

            var group = new GroupNode();

            group.Children.Add(Node3D(body));
            group.Children.Add(Node3D(bottom));

            return group;
        }
    }
}
