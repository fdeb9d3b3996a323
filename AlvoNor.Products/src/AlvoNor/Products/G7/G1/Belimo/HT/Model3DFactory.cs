/*
 * Builds the HT 3D model as a single box of the product's width, height and depth, and marks the
 * shaft port at the origin, pointing along E2.
 */
namespace AlvoNor.Products.G7.G1.Belimo.HT
{
    using LorsaRa.Math.LinearAlgebra;
    using LorsaRa.Math.LinearAlgebra.Geometry.D2;
    using LorsaRa.Math.LinearAlgebra.Geometry.D3;
    using LorsaRa.Modelling.Scene.Nodes;
    using LorsaRa.Modelling.Scene.Nodes.D3;
    using LorsaRa.Products;
    using LorsaRa.Products.Electrical.Components.Actuator;
    using LorsaRa.Products.Specifications;

    using AlvoNor.Products.G7.G1.Belimo.LF;

    using Helper = LorsaRa.Products.Helper;

    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        public Model3DFactory(Specification specification) : base(specification, true) {}

        protected override ISceneNode<Vector3> CreateNode()
        {
            // Data resolves to HT Data, because types of the enclosing namespace take precedence
            // over the LF and Actuator using directives. The cast gives null for other data.
            var productData = this.Specification.Data as Data;
            productData.ShaftPortData.AditionalPortProperties[Helper.Appearance3DModelPortDataProperty] =
                new LorsaRa.Products.PortOrientation<Vector3>(Vector3.Zero, Vector3.E2);

            var body = new Cuboid(productData.Width, productData.Height, productData.Depth);
            // Lifts the box by half its height, 0.04525, so that its bottom rests at y = 0.
            body.Transform(MatrixD3.Translation(0.0, body.HalfSize.Height, 0.0));

            var node = new GroupNode();

            node.Children.Add(body.Node3D());

            return node;
        }
    }
}
