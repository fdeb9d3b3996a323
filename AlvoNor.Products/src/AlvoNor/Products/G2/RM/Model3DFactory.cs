/*
 * Builds the 3D scene model of a unit from its specification data and attaches its dimension
 * annotations. CreateNode picks one of two layouts by unit size. Each layout builder does three
 * things: it writes a position and direction onto the input and output ports, it assembles a group
 * node (main box, port parts, optional bracket cylinders, manipulation-space volumes, feet), and
 * it returns that node. CreateNode then passes the same ports and node to SetBranchLinePoints.
 * AddDimensionsData later collects port, water-port and bounding-box dimension entries from the
 * node and the same data.
 */
using System;
using System.Collections.Generic;

using LorsaRa.Common.Collections;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;

using static LorsaRa.Products.Helper;

using SceneHelper = LorsaRa.Modelling.Scene.Nodes.Helper;

namespace AlvoNor.Products.G2.RM;

public class Model3DFactory : LorsaRa.Products.Model3DFactory
{
	public Model3DFactory(Specification specification)
	    : base(specification, true)
	{
	}
	
	/// <summary>
	/// The threshold is inclusive: a UnitSize of 2400 takes the big layout and 2399 the small one.
	/// Both builders write port orientations before SetBranchLinePoints receives the ports.
	/// </summary>
	protected override ISceneNode<Vector3> CreateNode()
	{
		var data = Specification.Data as Data;
		ISceneNode<Vector3> result = null;
		
		if (data.Specification.UnitSize >= 2400)
			result = CreateBigShapeNode(data);
		else
			result = CreateSmallShapeNode(data);
		
		Helper.SetBranchLinePoints(data.Input, data.Output, result);
		return result;
	}
	
	/// <summary>
	/// Dimension entries are measured from the main box corners. The input port is flagged true and
	/// the output port false. The water-port label is added only when a heater reports a non-blank
	/// description; a missing heater yields null and skips it.
	/// </summary>
	public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
	{
		base.AddDimensionsData(sceneNode);

		var data = Specification.Data as Data;
		var p0 = Helper.MainBoxCorners(sceneNode);
		var dimensionData = new List<IDimensionData<Vector3>>();
		var ports = new List<PortDimensionData>();
		ports.Add(Helper.CreatePortDimensionData(data.Input, true, p0));
		ports.Add(Helper.CreatePortDimensionData(data.Output, false, p0));
		var dim = data.Heater?.WaterPortDescription();
		
		if (!string.IsNullOrWhiteSpace(dim))
		{
			var d = data.ShapeDescription;
			// Mirrors the label along X for Right orientation, as the big layout's bracket
			// cylinders are mirrored.
			var m = data.Specification.Orientation == Orientation.Right ? -1.0 : 1.0;
			Vector3 p;
			Vector3[] directions;
			
			// The C/E swap follows CreateSmallShapeNode, where Left uses width C and height E.
			// Example: Left with C=1.0, E=0.6 and B=0.8 puts the label at (0.35, 0.23, 0.5), just
			// beyond the front face.
			if (data.Specification.UnitSize < 2400)
			{
				double x, y, z;
				
				if (data.Specification.ManipulationSpacePosition == ManipulationSpacePositions.Left)
				{
					x = d.C;
					y = d.E;
				}
				else
				{
					x = d.E;
					y = d.C;
				}

				z = d.B;
				
				p = new Vector3(x * 0.35, y * 0.35 + 0.02, z / 2 + 0.1);
				directions = new Vector3[] { Vector3.E1, Vector3.E1Negated, Vector3.E2, Vector3.E2Negated, Vector3.E3Negated };
			}
			else
			{
				var x = d.A;
				var y = d.C;
				var z = d.B;

				// The anchor sits 0.06 outside the side face, near the bracket cylinders. Example:
				// A=2.0, C=1.0, B=0.8 with Right orientation gives (-1.06, 0.35, 0.32).
				p = new Vector3(m * (x / 2 + 0.06), y * 0.35, z * 0.4);
				directions = new Vector3[] { Vector3.E2, Vector3.E2Negated, Vector3.E3, Vector3.E3Negated, Vector3.E1 * m };
			}
			
			var waterPorts = new Dimension1Data<Vector3>()
			{
				Tag = Helper.WaterPortsGroup,
				Value = $"2x{dim}",
				Positions = { new Dimension1Position<Vector3>(p, directions) }
			};

			dimensionData.Add(waterPorts);
		}
		
		Helper.AddPortsDimensionsData(
			dimensionData,
			ports,
			Helper.ValueDelegate,
			Helper.EllipseValueDelegate,
			Helper.ValueDelegate);
		
		Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensionData, true, true, true);
		sceneNode.SetDimensionData(dimensionData);
	}
	
	private ISceneNode<Vector3> CreateBigShapeNode(Data data)
	{
		var s = data.ShapeDescription;
		double x, y, z;
		
		// The open boxes sit 0.01 inside the back and front faces. The port points add the 0.01
		// back, so the ports land exactly at z = -B/2 and z = +B/2.
		const double ZCorrection = 0.01;

		var pos = data.Specification.ManipulationSpacePosition;

		// The main box is A wide, C high and B deep.
		double a = s.A, 
		       b = s.C, 
		       c = s.B;
		
		switch (pos)
		{
			case ManipulationSpacePositions.Left:
				// Centres the port openings from the box edge using offsets F and G and half of D
				// and E. Example: A=2.4, F=0.2 and D=0.4 give x=0.8. Both cases compute the same
				// values.
				x = s.A / 2 - s.F - s.D / 2;
				y = s.C / 2 - s.G - s.E / 2;
				z = s.B / 2 - ZCorrection;
				break;
			default:
				x = s.A / 2 - s.F - s.D / 2;
				y = s.C / 2 - s.G - s.E / 2;
				z = s.B / 2 - ZCorrection;
				break;
		}

		var p1 = new Vector3(x, y, -z);
		var p2 = new Vector3(x, y, z);
		
		data.Input.AditionalPortProperties[Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(p1 - new Vector3(0, 0, ZCorrection), Vector3.E3);
		data.Output.AditionalPortProperties[Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(p2 + new Vector3(0, 0, ZCorrection), Vector3.E3);
		
		// parti mobili dell'oggetto
		var box = new Cuboid(new Size3(a, b, c));
		var node = SceneHelper.Node3D(box);
		Helper.SetBoundingBoxDimesionsGroup(node, Helper.BoundingBoxGroup);
		var result = new GroupNode(node);
		// The opening is half of D by half of E and 0.01 thick. One geometry is used for both
		// faces, each translated to its own z.
		var pm = Helper.CreateOpenBoxNode(new Size3(s.D / 2, s.E / 2, ZCorrection));
		var node1 = SceneHelper.Node3D(pm);

		node1.Transform(MatrixD3.Translation(x, y, -z));
		
		var node2 = SceneHelper.Node3D(pm);
		node2.Transform(MatrixD3.Translation(x, y, z));

		result.Children.Add(node1);
		result.Children.Add(node2);

		// staffa
		if (data.Heater?.Specification is AlvoNor.Products.G2.RM.Heater.Water.Specification)
		{
			// The cylinder is turned about Z before it is wrapped, so both bracket nodes share
			// that turn. They sit 0.02 outside the side face, mirrored by m, at different heights
			// and depths.
			var cylinder = new Cylinder(0.0256, 0.04, true);
			
			cylinder.Transform(MatrixD3.Rotation(Vector3.E3, Math.PI / 2));
			
			var m = data.Specification.Orientation == Orientation.Right ? -1 : 1;
			var scn = SceneHelper.Node3D(cylinder);
			scn.Transform(MatrixD3.Translation(m * (a / 2 + 0.02), b * 0.35, c * 0.4));
			result.Children.Add(scn);
			
			scn = SceneHelper.Node3D(cylinder);
			scn.Transform(MatrixD3.Translation(m * (a / 2 + 0.02), -b * 0.35, c * 0.35));
			result.Children.Add(scn);
		}
		
		// piastra di spinta
		if (data.Specification.ManipulationSpacePosition == ManipulationSpacePositions.Left)
		{
			// A copy of the main box is offset by its full height along -Y, so the two boxes meet
			// at the -Y face.
			var node3 = SceneHelper.Node3D(box);
			node3.Material = Helper.CreateManipulationSpaceMaterial();
			node3.Layer = Helper.CreateManipulationSpaceLayer();
			node3.Transformation = MatrixD3.Translation(0, -b, 0);
			result.Children.Add(node3);
			
			var thickness = 0.30;
			// Centering the 0.30 plate at (a + 0.30) / 2 puts its inner face flush with the box
			// side. Example: a=2.4 gives a centre at x=1.35, or -1.35 for Right orientation.
			var node4 = SceneHelper.Node3D(new Cuboid(new Size3(thickness, b, c)));
			node4.Material = Helper.CreateManipulationSpaceMaterial();
			node4.Layer = Helper.CreateManipulationSpaceLayer();

			if (data.Specification.Orientation == Orientation.Right)
				node4.Transformation = MatrixD3.Translation(-(a + thickness) / 2, 0, 0);
			else
				node4.Transformation = MatrixD3.Translation((a + thickness) / 2, 0, 0);
			
			result.Children.Add(node4);
		}
		else
		{
			var thickness = 0.30;
			var node4 = SceneHelper.Node3D(new Cuboid(new Size3(thickness, b, c)));
			node4.Material = Helper.CreateManipulationSpaceMaterial();
			node4.Layer = Helper.CreateManipulationSpaceLayer();

			if (data.Specification.Orientation == Orientation.Right)
				node4.Transformation = MatrixD3.Translation(-(a + thickness) / 2, 0, 0);
			else
				node4.Transformation = MatrixD3.Translation((a + thickness) / 2, 0, 0);

			result.Children.Add(node4);
		}

		AddFeetNodes(result, a, b, c);

		return result;
	}

	private ISceneNode<Vector3> CreateSmallShapeNode(Data data)
	{
		var s = data.ShapeDescription;
		double w, h, depth, xOffset, yOffset, zOffset;

		var dim = data.Specification.ManipulationSpacePosition;

		// The ports sit A beyond each face, at z = ±(B/2 + A). Left uses width C and height E, the
		// other position swaps them, and F and G set the in-plane offsets.
		if (dim == ManipulationSpacePositions.Left)
		{
			w = s.C;
			h = s.E;
			depth = s.B;
			xOffset = s.C / 2 - s.G;
			yOffset = -s.E / 2 + s.F;
			zOffset = s.B / 2 + s.A;
		}
		else
		{
			w = s.E;
			h = s.C;
			depth = s.B;
			xOffset = -s.E / 2 + s.F;
			yOffset = -s.C / 2 + s.G;
			zOffset = s.B / 2 + s.A;
		}

		var p1 = new Vector3(xOffset, yOffset, -zOffset);
		var p2 = new Vector3(xOffset, yOffset, zOffset);
		
		data.Input.AditionalPortProperties[Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(p1, Vector3.E3);
		data.Output.AditionalPortProperties[Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(p2, Vector3.E3);
		
		// parti mobili dell'oggetto
		var box = new Cuboid(new Size3(w, h, depth));
		var node = SceneHelper.Node3D(box);
		Helper.SetBoundingBoxDimesionsGroup(node, Helper.BoundingBoxGroup);
		var result = new GroupNode(node);

		// tubi
		var cylinder = new Cylinder(s.D,  s.A, true);
		// The quarter turn about X lays the tube along Z.
		var r = MatrixD3.Rotation(Vector3.E1, Math.PI / 2);
		
		cylinder.Transform(r);
		
		var tube1 = SceneHelper.Node3D(cylinder);
		// Each tube centre lies A/2 inward from its port, halfway between the port and the box
		// face. Example: B=0.8 and A=0.2 give zOffset=0.6 and centres at ±0.5.
		tube1.Transform(MatrixD3.Translation(xOffset, yOffset, -zOffset + s.A / 2));
		result.Children.Add(tube1);
		
		var tube2 = SceneHelper.Node3D(cylinder);
		tube2.Transform(MatrixD3.Translation(xOffset, yOffset, zOffset - s.A / 2));
		result.Children.Add(tube2);
		
		// staffa
		if (data.Heater?.Specification is AlvoNor.Products.G2.RM.Heater.Water.Specification)
		{
			var cyl = new Cylinder(0.0256, 0.08, true);
			
			cyl.Transform(MatrixD3.Rotation(Vector3.E1, Math.PI / 2));
			
			// Both brackets sit 0.04 beyond the front face. Left spreads them along X at +0.35h;
			// the other position spreads them along Y at +0.35w.
			if (dim == ManipulationSpacePositions.Left)
			{
				var scn = SceneHelper.Node3D(cyl);
				scn.Transform(MatrixD3.Translation(w * 0.35, h * 0.35, depth / 2 + 0.04));
				result.Children.Add(scn);
				
				scn = SceneHelper.Node3D(cyl);
				scn.Transform(MatrixD3.Translation(-w * 0.35, h * 0.35, depth / 2 + 0.04));
				result.Children.Add(scn);
			}
			else
			{
				var scn = SceneHelper.Node3D(cyl);
				scn.Transform(MatrixD3.Translation(w * 0.35, h * 0.35, depth / 2 + 0.04));
				result.Children.Add(scn);
				
				scn = SceneHelper.Node3D(cyl);
				scn.Transform(MatrixD3.Translation(w * 0.35, -h * 0.35, depth / 2 + 0.04));
				result.Children.Add(scn);
			}
		}

		// piastra di spinta
		if (data.Specification.ManipulationSpacePosition == ManipulationSpacePositions.Left)
		{
			// The Left layout adds a box copy below along -Y. It also adds a 0.2 slab whose centre
			// at (depth + 0.2) / 2 makes it flush with the front face.
			var node3 = SceneHelper.Node3D(box);
			node3.Material = Helper.CreateManipulationSpaceMaterial();
			node3.Layer = Helper.CreateManipulationSpaceLayer();
			node3.Transformation = MatrixD3.Translation(0, -h, 0);
			result.Children.Add(node3);
			
			var node4 = SceneHelper.Node3D(new Cuboid(new Size3(w, h, 0.2)));
			node4.Material = Helper.CreateManipulationSpaceMaterial();
			node4.Layer = Helper.CreateManipulationSpaceLayer();
			node4.Transformation = MatrixD3.Translation(0, 0, (depth + 0.2) / 2);
			result.Children.Add(node4);
		}
		else
		{
			var node4 = SceneHelper.Node3D(new Cuboid(new Size3(w, h, depth)));
			node4.Material = Helper.CreateManipulationSpaceMaterial();
			node4.Layer = Helper.CreateManipulationSpaceLayer();
			// (w + w) / 2 equals w, so this full-size volume sits flush against the -X face.
			node4.Transformation = MatrixD3.Translation(-(w + w) / 2, 0, 0);
			result.Children.Add(node4);
		}
		
		AddFeetNodes(result, w, h, depth);

		return result;
	}

	/// <summary>
	/// Places one foot at each bottom corner, at y = -height/2 + 0.05. The copies are turned about
	/// Y by 0, -90, -180 and 90 degrees before translation, so each turns in place. Example: width
	/// 2, height 1 and depth 1 put the feet at (±1, -0.45, ±0.5).
	/// </summary>
	private void AddFeetNodes(ISceneNode<Vector3> sceneNode, double width, double height, double depth)
	{
		var foot = Helper.CreateFeetGeometry2(0.12, 0.01, 0.05);
		var scn = SceneHelper.Node3D(foot);
		scn.Transform(MatrixD3.Translation(new Vector3(width / -2, height / -2 + 0.05, depth / -2)));

		var scn1 = SceneHelper.Node3D(foot);
		scn1.Transform(MatrixD3.Rotation(Vector3.E2, Math.PI / -2));
		scn1.Transform(MatrixD3.Translation(new Vector3(width / 2, height / -2 + 0.05, depth / -2)));

		var scn2 = SceneHelper.Node3D(foot);
		scn2.Transform(MatrixD3.Rotation(Vector3.E2, Math.PI / -1));
		scn2.Transform(MatrixD3.Translation(new Vector3(width / 2, height / -2 + 0.05, depth / 2)));

		var scn3 = SceneHelper.Node3D(foot);
		scn3.Transform(MatrixD3.Rotation(Vector3.E2, Math.PI / 2));
		scn3.Transform(MatrixD3.Translation(new Vector3(width / -2, height / -2 + 0.05, depth / 2)));

		sceneNode.Children.Add(scn1);
		sceneNode.Children.Add(scn3);
		sceneNode.Children.Add(scn2);
		sceneNode.Children.Add(scn);
	}
}
