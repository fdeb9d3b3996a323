/*
 * Builds a 3D scene for one unit: a box 0.7 wide, with height and depth taken from the
 * specification, four port stubs on its front and back faces, a small ring under the box, and
 * manipulation-space boxes laid out by construction design. Besides building the scene, CreateNode
 * writes a position and direction entry into each of the four port data objects. AddDimensionsData
 * reads those same port data objects, together with the main box corners, to build the port and
 * bounding-box dimension annotations. The port data objects in the specification are the state the
 * two methods share.
 */
using System;
using System.Collections.Generic;
using LorsaRa.Common.Collections;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.Specifications;
using Cuboid = LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid;


namespace AlvoNor.Products.G3.EHR300
{
	
public class Model3DFactory: LorsaRa.Products.Model3DFactory
{
	public Model3DFactory(Specification specification) : base(specification, true)
	{
	}
	/// <summary>
	/// Calls the base first, then gathers port dimension data for the four ports: each inlet, then
	/// each exhaust, with input flagged true and output false. It then adds the bounding-box
	/// dimensions and hands the whole list to the scene node.
	/// </summary>
	public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
	{
		base.AddDimensionsData(sceneNode);

		// Specification.Data must be this product's Data type. For any other type the cast gives
		// null, and the first port access throws.
		var data = Specification.Data as Data;
		
		var corners = Helper.MainBoxCorners(sceneNode);

		var dimensionsData = new List<IDimensionData<Vector3>>();
		var portDimensionDatas = new List<PortDimensionData>(4);
		
		portDimensionDatas.Add(Helper.CreatePortDimensionData(data.AirInletInputPortData, true, corners));
		portDimensionDatas.Add(Helper.CreatePortDimensionData(data.AirInletOutputPortData, false, corners));
		
		portDimensionDatas.Add(Helper.CreatePortDimensionData(data.AirExhaustInputPortData, true, corners));
		portDimensionDatas.Add(Helper.CreatePortDimensionData(data.AirExhaustOutputPortData, false, corners));

		Helper.AddPortsDimensionsData(dimensionsData, portDimensionDatas, Helper.ValueDelegate, 
			Helper.EllipseValueDelegate, Helper.ValueDelegate);
		
		Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensionsData);
		
		sceneNode.SetDimensionData(dimensionsData);
	}

	protected override ISceneNode<Vector3> CreateNode()
	{
		var data = Specification.Data as Data;

		var specification = this.Specification as Specification;

		// All lengths below share one unit; the width and port values are fixed, and only h and d
		// come from the specification.
		var portDiametar = 0.15;
		
		var group = new GroupNode();
		
		var w = 0.7;
		
		double h = specification.Data.Height;
		double d = specification.Data.Depth;
		
		var wHalf = w / 2;
		var dHalf = d / 2;
		
		// With w = 0.7, wHalf is 0.35, so input ports sit at x = -0.055 and output ports at x =
		// 0.235. The z offset dHalf + 0.021 adds half the 0.042 stub length to the face position.
		var xPortInputCenterDistance = -wHalf + 0.295;
		var xPortOutputCenterDistance = xPortInputCenterDistance + 0.29;
		var zPortCenterDistance = dHalf + 0.021;
		
		var boxNode = new Cuboid(w, h, d).Node3D();
		Helper.SetBoundingBoxDimesionsGroup(boxNode, Helper.BoundingBoxGroup);
		
		var cylinder = new Cylinder(new Size2(portDiametar), 0.042, true);
		// A quarter turn about the X axis, applied once, so that every stub node built from this
		// cylinder gets the same orientation before its own translation.
		cylinder.Transform(MatrixD3.Rotation(Vector3.E1, Math.PI / 2));
		var portCylinder = new GeometryNode<Cylinder>(cylinder);
		var portCylinder1 = new GeometryNode<Cylinder>(cylinder);
		var portCylinder2 = new GeometryNode<Cylinder>(cylinder);
		var portCylinder3 = new GeometryNode<Cylinder>(cylinder);
		
		// Output-x stubs go on both the +z and -z faces, and so do input-x stubs, which gives one
		// stub per port.
		portCylinder2.Transform(MatrixD3.Translation(new Vector3(xPortOutputCenterDistance, 0, zPortCenterDistance)));
		portCylinder.Transform(MatrixD3.Translation(new Vector3(xPortOutputCenterDistance, 0, -zPortCenterDistance)));
		
		portCylinder1.Transform(MatrixD3.Translation(new Vector3(xPortInputCenterDistance, 0, -zPortCenterDistance)));
		portCylinder3.Transform(MatrixD3.Translation(new Vector3(xPortInputCenterDistance, 0, zPortCenterDistance)));

		var fanRing = new Cylinder(new Size2(0.0125), 0.04, true).Node3D();
		
		// y = (-h - 0.04) / 2 equals -h/2 - 0.02, which puts the 0.04-high ring's centre half its
		// height below the box's bottom face. It sits at 0.8 of the +z port offset.
		fanRing.Transform(MatrixD3.Translation(new Vector3(xPortInputCenterDistance, (-h - 0.04) / 2,zPortCenterDistance * 0.8)));
		
		group.Children.Add(fanRing);
		
		// Exhaust ports use the input x column and point along +Z. Inlet ports use the output x
		// column and point along -Z. These centres match the stub translations above.
		data.AirExhaustInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(xPortInputCenterDistance, 0, -zPortCenterDistance), Vector3.E3);
		data.AirExhaustOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(xPortInputCenterDistance, 0, zPortCenterDistance), Vector3.E3);
		data.AirInletInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(xPortOutputCenterDistance, 0, zPortCenterDistance), Vector3.E3Negated);
		data.AirInletOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(xPortOutputCenterDistance, 0, -zPortCenterDistance), Vector3.E3Negated);

		group.Children.Add(boxNode);
		group.Children.Add(portCylinder1);
		group.Children.Add(portCylinder3);
		group.Children.Add(portCylinder2);
		group.Children.Add(portCylinder);

		// Horizontal: 0.2-wide side boxes centred 0.1 beyond each side face, so each is flush with
		// it. y = h/2 - 0.2 aligns their tops with the box top. A third box sits on top, and z =
		// (d - 0.9)/2 puts its edge flush with the +z face.
		if (specification.ConstructionDesign == ConstructionDesign.Horizontal)
		{
			var manipulationBox = new Cuboid(0.2, 0.4, 1.3);
			var b = manipulationBox.Node3D();
			b.Transform(MatrixD3.Translation(wHalf + 0.1, -(0.4 - h) / 2, 0));
			b.Material = Helper.CreateManipulationSpaceMaterial();
			b.Layer = Helper.CreateManipulationSpaceLayer();
			group.Children.Add(b);

			b = manipulationBox.Node3D();
			b.Transform(MatrixD3.Translation(-wHalf - 0.1, -(0.4 - h) / 2, 0));
			b.Material = Helper.CreateManipulationSpaceMaterial();
			b.Layer = Helper.CreateManipulationSpaceLayer();
			group.Children.Add(b);

			b = new Cuboid(0.7, 0.4, 0.9).Node3D();
			b.Transform(MatrixD3.Translation(0, (0.4 + h) / 2 , (d - 0.9) / 2));
			b.Material = Helper.CreateManipulationSpaceMaterial();
			b.Layer = Helper.CreateManipulationSpaceLayer();
			group.Children.Add(b);
		}
		else
		{
			// Other designs: a 0.2-wide box flush against the +x face and a 0.55-wide one against
			// the -x face, both centred on y = 0. A 0.4-high box sits below the bottom face,
			// aligned to the +z face as above.
			var manipulationBox = new Cuboid(0.2, 0.28, 1.3).Node3D();
			manipulationBox.Transform(MatrixD3.Translation(wHalf + 0.1, 0, 0));
			manipulationBox.Material = Helper.CreateManipulationSpaceMaterial();
			manipulationBox.Layer = Helper.CreateManipulationSpaceLayer(); 
			group.Children.Add(manipulationBox);

			manipulationBox = new Cuboid(0.55, 0.28, 1.3).Node3D();
			manipulationBox.Transform(MatrixD3.Translation(-(wHalf + 0.275), 0, 0));
			manipulationBox.Material = Helper.CreateManipulationSpaceMaterial();
			manipulationBox.Layer = Helper.CreateManipulationSpaceLayer(); 
			group.Children.Add(manipulationBox);

			manipulationBox = new Cuboid(0.7, 0.4, 0.9).Node3D();
			manipulationBox.Transform(MatrixD3.Translation(0, -(0.4 + h) / 2 , (d - 0.9) / 2));
			manipulationBox.Material = Helper.CreateManipulationSpaceMaterial();
			manipulationBox.Layer = Helper.CreateManipulationSpaceLayer(); 
			group.Children.Add(manipulationBox);
		}
		
		return group;
	}
}
}
