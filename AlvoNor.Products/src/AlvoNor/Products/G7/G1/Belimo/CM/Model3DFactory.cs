/*
 * Builds the CM 3D model from the product's shape lengths: a cuboid body joined with a cylinder,
 * with a stepped hollow cut out of both, plus a flat rectangle rotated into place above. It also
 * records the shaft port at the origin, pointing along E2.
 */
namespace AlvoNor.Products.G7.G1.Belimo.CM
{
    using LorsaRa.Math;
    using LorsaRa.Math.LinearAlgebra;
    using LorsaRa.Math.LinearAlgebra.Geometry.D3;
    using LorsaRa.Modelling.Scene.Nodes;
    using LorsaRa.Modelling.Scene.Nodes.D3;
    using LorsaRa.Products;

    using Helper = LorsaRa.Products.Helper;

    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        public Model3DFactory(Specification specification) : base(specification, true) {}

        protected override ISceneNode<Vector3> CreateNode()
        {
            // The as cast gives null when the specification holds other data, and the next lines
            // would then throw. ShaftPortData must also be set.
            var productData = this.Specification.Data as Data;
            var shape       = productData.ShapeDescription;

            productData.ShaftPortData.AditionalPortProperties[Helper.Appearance3DModelPortDataProperty] =
                new LorsaRa.Products.PortOrientation<Vector3>(Vector3.Zero, Vector3.E2);

            var body = new Cuboid(shape.F, shape.B, shape.G);
            // Moves the body so its bottom is at y = 0 and its left face at x = D - 0.010. With
            // the defaults the centre goes to x = -0.010 + 0.028 + 0.065 = 0.083 and y = 0.008.
            body.Transform(MatrixD3.Translation(-0.010 + shape.D + body.HalfSize.Width, body.HalfSize.Height, 0.0));

            // Unlike the cutting cylinders below, this one is not shifted up by half its height.
            var connectionPipeCircle = new Cylinder(shape.C, shape.A, true);

            var connectionPipeBody = new CSGeometry(body, connectionPipeCircle, CSGOperation.Union);

            var connectionPipeDubbleWall = new Cylinder(shape.C, shape.B - 0.002, true);
            connectionPipeDubbleWall.Transform(MatrixD3.Translation(0.0, connectionPipeDubbleWall.Height / 2, 0.0));

            // The size lies halfway between C and 0.0127. With C = 0.056 it is 0.5 * 0.0433 +
            // 0.0127 = 0.03435.
            var connectionPipeDubbleSheetMetal = new Cylinder(0.5 * (shape.C - 0.0127) + 0.0127, shape.A, true);
            connectionPipeDubbleSheetMetal.Transform(MatrixD3.Translation(0.0, connectionPipeDubbleSheetMetal.Height / 2, 0.0));

            // The wall cylinder minus the sheet-metal cylinder leaves a ring. The union adds a
            // 0.0127 cylinder of height A + 10B, 0.188 with the defaults, which is long enough to
            // pass through the whole body.
            var connectionPipeDubble = new CSGeometry(
                new CSGeometry(connectionPipeDubbleWall, connectionPipeDubbleSheetMetal, CSGOperation.Difference),
                new Cylinder(0.0127, shape.A + 10.0 * shape.B, true),
                CSGOperation.Union);

            var node = new GroupNode();

            // The final solid is body and pipe minus the stepped cutter built above.
            node.Children.Add(new CSGeometry(connectionPipeBody, connectionPipeDubble, CSGOperation.Difference).Node3D());

            var lPressureGate = new Rectangle(new Size2(0.9 * shape.C, 0.25 * shape.C));
            lPressureGate.Transform(MatrixD3.Rotation(Vector3.E1, MathHelper.PIOver2));
            lPressureGate.Transform(MatrixD3.Rotation(Vector3.E2, System.Math.PI / 4));
            // Both rotations act about the origin before this lift. The rectangle therefore turns
            // first and then rises to 0.75 * A, which is 0.021 with the defaults.
            lPressureGate.Transform(MatrixD3.Translation(0.0, shape.A * 0.75, 0.0));
            node.Children.Add(lPressureGate.Node3D());

            return node;
        }
    }
}
