/*
 * Builds the 3D scene for the connector from its shape dimensions. The scene has an open box body,
 * a flange near each end, three tilted blades inside and an offset cuboid on the
 * manipulation-space layer. It also records where each air port sits in the model, with both ports
 * facing +Z. The opening size uses the same 2A − C and 2B − D rule as the port regions in Data, so
 * the model and the ports agree.
 */
using System;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G7.G1.IFS;

public class Model3DFactory : LorsaRa.Products.Model3DFactory
{
    public Model3DFactory(Specification specification) : base(specification)
    {
    }

    protected override ISceneNode<Vector3> CreateNode()
    {
        // If the specification holds another data type, data is null and the next line throws.
        var data = Specification.Data as Data;
        var desc = data.ShapeDescription;

        var R = 0.005;
        // With E = 0.2 the flanges sit at z = ±0.0975, which is half of R inside the box ends at
        // ±0.1.
        var halfDepth = (desc.E-R)/2;

        var inPD = data.Air.InputPortData;
        inPD.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<Vector3>(new Vector3(0,0,-desc.E/2), new Vector3(0,0,1));
        var outPD = data.Air.OutputPortData;
        outPD.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<Vector3>(new Vector3(0,0,desc.E/2), new Vector3(0,0,1));
        var damperWidth = desc.A - (desc.C - desc.A);
        var damperHeight = desc.B - (desc.D - desc.B);
        var box = Helper.CreateOpenBoxNode(new Size3(damperWidth/2, damperHeight/2, desc.E/2));
        var front = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(box);

        var flange = Helper.CreateFlangeNode(damperWidth, damperHeight, desc.C-desc.A, R);
        var outFlange = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(flange);
        outFlange.Transform(MatrixD3.Translation(new Vector3(0, 0, -halfDepth)));
        
        // Blade length and spacing scale with the opening height. With a height of 0.25, each
        // blade is 0.1 long and the outer two sit 0.078125 above and below the centre.
        var halfLength = damperHeight / 2.5;
        var sideshift = damperHeight / 3.2;
        
        var side = new Rectangle(new Size2(damperWidth * 0.975, halfLength));
        // A rotation of a quarter pi about the X axis tilts the blades by 45 degrees.
        side.Transform(MatrixD3.Rotation(Vector3.E1, Math.PI / 4));
        var l1 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(side);
        var l2 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(side);
        l2.Transform(MatrixD3.Translation(0,sideshift,0));
        var l3 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(side);
        l3.Transform(MatrixD3.Translation(0,-sideshift,0));
        
        var inFlange = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(flange);
        inFlange.Transform(MatrixD3.Translation(new Vector3(0, 0, halfDepth)));

        // The cuboid size is twice the box half-sizes, which is the full body, and it is lifted by
        // one opening height.
        var bb = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(new Cuboid(box.Shape.RadiusesAsSize*2), Helper.CreateManipulationSpaceMaterial());
        bb.Transform(MatrixD3.Translation(new Vector3(0, damperHeight, 0)));
        bb.Layer = Helper.CreateManipulationSpaceLayer();

        // Only the body and the two flanges join the bounding box group; the blades and the cuboid
        // stay out of it.
        Helper.SetBoundingBoxDimesionsGroup(front, Helper.BoundingBoxGroup);
        Helper.SetBoundingBoxDimesionsGroup(outFlange, Helper.BoundingBoxGroup);
        Helper.SetBoundingBoxDimesionsGroup(inFlange, Helper.BoundingBoxGroup);

        return new GroupNode(front, outFlange, inFlange, l1, l2, l3, bb);
    }
}
