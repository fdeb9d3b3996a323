/*
 * Builds the LF 3D model from the product's shape lengths as a box with a short cylinder on top of
 * it, and records the shaft port at the origin, pointing along E2.
 */
namespace AlvoNor.Products.G7.G1.Belimo.LF
{
    using LorsaRa.Math.LinearAlgebra;
    using LorsaRa.Math.LinearAlgebra.Geometry.D3;
    using LorsaRa.Modelling.Scene.Nodes;
    using LorsaRa.Modelling.Scene.Nodes.D3;
    using AlvoNor.Products.G7.G1.Belimo.LF;

    using Helper = LorsaRa.Products.Helper;

    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        public Model3DFactory(Specification specification) : base(specification, true) {}

        protected override ISceneNode<Vector3> CreateNode()
        {
            var productData = this.Specification.Data as Data;
            var shape       = productData.ShapeDescription;

            productData.ShaftPortData.AditionalPortProperties[Helper.Appearance3DModelPortDataProperty] =
                new LorsaRa.Products.PortOrientation<Vector3>(Vector3.Zero, Vector3.E2);

            var body = new Cuboid(shape.F, shape.B, shape.G);
            // Places the box's left face at x = -D and its bottom at y = 0, with its centre at F/2
            // - D.
            body.Transform(MatrixD3.Translation(body.HalfSize.Width - shape.D, body.HalfSize.Height, 0.0));

            var connectionPipe = new Cylinder(shape.D * 0.75, 0.0185 * 1, true);
            // The cylinder, 0.0185 tall and sized 0.75 * D, is shifted up by the body's full
            // height B plus half its own height, which puts it above the box.
            connectionPipe.Transform(MatrixD3.Translation(0.0, body.HalfSize.Height * 2 + connectionPipe.Height / 2, 0.0));

            var node = new GroupNode();

            node.Children.Add(body.Node3D());
            node.Children.Add(connectionPipe.Node3D());

            return node;
        }
    }
}
