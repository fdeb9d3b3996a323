/*
 * Builds the 3D scene and its dimension annotations for the damper from its shape dimensions A to
 * E. CreateNode builds the same body, flanges, three 45-degree blades and offset manipulation
 * cuboid as the connector model. It records both port positions facing along E3, then sets branch
 * line points between the ports on the finished group. AddDimensionsData, run on a scene node,
 * adds port dimensions for both port regions and bounding box dimensions.
 */
using System;
using System.Collections.Generic;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G7.G1.IJK;

public class Model3DFactory : LorsaRa.Products.Model3DFactory
{
    public Model3DFactory(Specification specification) : base(specification)
    {
    }

    protected override ISceneNode<Vector3> CreateNode()
    {
        // The cast yields null for other data types, and the dereference on the next line then
        // throws.
        var data = Specification.Data as Data;
        var desc = data.ShapeDescription;

        var R = 0.005;
        var halfDepth = (desc.E-R)/2;

        
        var inPD = data.Air.InputPortData;
        // The input sits at −E/2 and the output at +E/2 on the Z axis. With E = 0.3 they sit at
        // ±0.15.
        inPD.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<Vector3>(new Vector3(0,0,-desc.E/2), Vector3.E3);
        var outPD = data.Air.OutputPortData;
        outPD.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<Vector3>(new Vector3(0,0,desc.E/2), Vector3.E3);
        
        // The opening is 2A − C wide and 2B − D high. For example, A = 0.4 and C = 0.45 give a
        // width of 0.35.
        var damperWidth = desc.A - (desc.C - desc.A);
        var damperHeight = desc.B - (desc.D - desc.B);
        
        var box = Helper.CreateOpenBoxNode(new Size3(damperWidth/2, damperHeight/2, desc.E/2));
        var front = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(box);

        // One flange node serves both ends; the two translations place it at ±(E − R)/2.
        var flange = Helper.CreateFlangeNode(damperWidth, damperHeight, desc.C-desc.A, R);
        var outFlange = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(flange);
        outFlange.Transform(MatrixD3.Translation(new Vector3(0, 0, -halfDepth)));
        
        var halfLength = damperHeight / 2.5;
        var sideshift = damperHeight / 3.2;
        
        var side = new Rectangle(new Size2(damperWidth * 0.975, halfLength));
        side.Transform(MatrixD3.Rotation(Vector3.E1, Math.PI / 4));
        var l1 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(side);
        var l2 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(side);
        l2.Transform(MatrixD3.Translation(0,sideshift,0));
        var l3 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(side);
        l3.Transform(MatrixD3.Translation(0,-sideshift,0));
        
        var inFlange = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(flange);
        inFlange.Transform(MatrixD3.Translation(new Vector3(0, 0, halfDepth)));

        var bb = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(new Cuboid(box.Shape.RadiusesAsSize*2), Helper.CreateManipulationSpaceMaterial());
        bb.Transform(MatrixD3.Translation(new Vector3(0, damperHeight, 0)));
        bb.Layer = Helper.CreateManipulationSpaceLayer();

        Helper.SetBoundingBoxDimesionsGroup(front, Helper.BoundingBoxGroup);
        Helper.SetBoundingBoxDimesionsGroup(outFlange, Helper.BoundingBoxGroup);
        Helper.SetBoundingBoxDimesionsGroup(inFlange, Helper.BoundingBoxGroup);
        
        var ret = new GroupNode(front, outFlange, inFlange, l1, l2, l3, bb);
        // Needs the finished group and the data of both ports, so it runs only after the group is
        // built.
        Helper.SetBranchLinePoints(data.Air.InputPortData, data.Air.OutputPortData, ret);

        return ret;
    }

    public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
    {
        // The base dimension data is added first. The list built below is passed to
        // SetDimensionData at the end.
        base.AddDimensionsData(sceneNode);

        var data = Specification.Data as Data;

        var result = new List<LorsaRa.Modelling.Dimensions.IDimensionData<Vector3>>();
        // The regions are read as they are already stored on the ports, and the boolean flag is
        // true only for the input.
        var portsDimensions = new PortDimensionData[]
        {
            new (data.Air.InputPortData.Region, Helper.PortOrientation(data.Air.InputPortData), true),
            new (data.Air.OutputPortData.Region, Helper.PortOrientation(data.Air.OutputPortData), false),
        };
        
        Helper.AddPortsDimensionsData(result, portsDimensions, 
            Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate);
        Helper.GenerateAllBoundingBoxDimensionData(sceneNode, result, true, true, true);

        sceneNode.SetDimensionData(result);
    }
}
