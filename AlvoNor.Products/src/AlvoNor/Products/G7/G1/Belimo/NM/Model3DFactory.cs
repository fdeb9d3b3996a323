/*
 * Assembles the NM actuator's 3D scene from its shape dimensions: two stacked boxes for the body,
 * a hollow cylinder for the shaft and a rotated flat rectangle, all under one group node. The
 * shaft port is given an upward orientation first, so ShaftPortData must not be null.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using Specification = AlvoNor.Products.G7.G1.Belimo.NM.Specification;

namespace AlvoNor.Products.G7.G1.Belimo.NM;

/// <summary>
/// Model3D Factory for Specification product
/// </summary>
public class Model3DFactory : LorsaRa.Products.Model3DFactory
{
    /// <summary>
    /// Initializes a new instance of the <see cref="Model3DFactory"/> class.
    /// </summary>
    /// <param name="specification">ProductItem Specification</param>
    public Model3DFactory(Specification specification) : base(specification, fullyparametric: true)
    {
    }


    /// <inheritdoc/>
    protected override ISceneNode<Vector3> CreateNode()
    {
        // Any other Data type casts to null and makes the next lines throw.
        Data data = Specification.Data as Data;
        Data.Shape shape = data.ShapeDescription;

        data.ShaftPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(Vector3.Zero, Vector3.E2);

        Cuboid cuboid1 = new Cuboid(shape.E, shape.B * 0.3, shape.C);
        // With the default E=.124, D=.025, B=.062 the box is .0186 high, centred at x=.037,
        // y=.0093: it spans x -.025 to .099 and rests on y=0.
        cuboid1.Transform(MatrixD3.Translation(new Vector3(shape.E / 2 - shape.D, cuboid1.HalfSize.Height, 0)));

        Cuboid cuboid2 = new Cuboid(shape.E / 2, shape.B * 0.7, shape.C);
        // Sits on the lower box: x=.124-.025-.031=.068, y=.0186+.0217=.0403 with defaults, so both
        // boxes end at x=.099.
        cuboid2.Transform(MatrixD3.Translation(shape.E - shape.D - cuboid2.HalfSize.Width, cuboid1.HalfSize.Height * 2 + cuboid2.HalfSize.Height, 0));

        Cylinder cylinder1 = new Cylinder(shape.D * 0.9d, shape.A);
        Cylinder cylinder2 = new Cylinder(0.02D, cylinder1.Height * 2D);
        CSGeometry cSGeometry = new CSGeometry(cylinder1, cylinder2, CSGOperation.Subtract);
        cSGeometry.Transform(MatrixD3.Translation(0, cylinder1.Height / 2, 0));

        GroupNode sceneNode = new GroupNode();


        sceneNode.Children.Add(cuboid1.Node3D());
        sceneNode.Children.Add(cuboid2.Node3D());
        sceneNode.Children.Add(cSGeometry.Node3D());


        Rectangle rec = new Rectangle(new Size2(shape.D * 1.3, shape.D*0.5));
        rec.Transform(MatrixD3.Rotation(Vector3.E1, MathHelper.PIOver2));
        rec.Transform(MatrixD3.Rotation(Vector3.E2, MathHelper.PIOver4));
        // Turned upright, then 45° about Y, and raised to 0.7·A (.042 with default A=.06).
        rec.Transform(MatrixD3.Translation(0,  shape.A * 0.7, 0));

        sceneNode.Children.Add(rec.Node3D());

        return sceneNode;
    }
}
