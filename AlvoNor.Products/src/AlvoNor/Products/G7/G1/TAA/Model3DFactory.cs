using LorsaRa.Common.Collections;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlvoNor.Products.G7.G1.TAA
{
	public class Model3DFactory : global::LorsaRa.Products.Model3DFactory
	{
		public Model3DFactory(Specification specification) :
			// When specification is created in the constructor of base class, 
			// this instance will not exist when creating the Model3D.
			// Therefore CreateModel3DFactory method must be overriden in specification class
			// to return the instance of this class after Specification instance exists
			base(specification, true)
		{
		}

		protected override ISceneNode<Vector3> CreateNode()
		{
			//// GET THIS PRODUCT DATA
			Data data = Specification.Data as Data;

			//// GET THIS PRODUCT SHAPE DESCRIPTION
			Data.Shape shape = data.ShapeDescription;

			//// SHAPE DESCRIPTION VALUES
			double depth = shape.A;                             // EXTERNAL DEPTH TOTAL

			//// WRITE PORTS ORIENTATION - THIS INFORMATION CAN BE USED TO CORRECTLY CONNECT PORTS
			////Air - INPUT
			(data.Air.InputPortData.AditionalPortProperties)[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, -depth / 2), new Vector3(0, 0, 1));
			////Air - OUTPUT
			(data.Air.OutputPortData.AditionalPortProperties)[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, depth / 2), new Vector3(0, 0, 1));

			////Set standard flange type
			(data.Air.InputPortData.AditionalPortProperties)[Helper.FlangeTypeProperty] = FlangeType.WithEdge;
			(data.Air.OutputPortData.AditionalPortProperties)[Helper.FlangeTypeProperty] = FlangeType.WithEdge;

			// The body spans the full depth A minus one flange width B at each end, so with A =
			// 0.5 and B = 0.05 it is 0.4 long and meets both flanges.
			GeometryNode <Cylinder> body = new GeometryNode<Cylinder>(new Cylinder(new Size2(shape.D, shape.D), shape.A - shape.B * 2, true));
			// A quarter turn about the x axis lays the cylinder along z, the axis the port
			// orientations above use.
			body.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Rotation(Vector3.E1, (Math.PI) / 2));
			GeometryNode <Cylinder> leftFlange = new GeometryNode<Cylinder>(new Cylinder(new Size2(shape.d, shape.d), shape.B, true));
			GeometryNode <Cylinder> rightFlange = new GeometryNode<Cylinder>(new Cylinder(new Size2(shape.d, shape.d), shape.B, true));
			leftFlange.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Rotation(Vector3.E1, (Math.PI) / 2));
			rightFlange.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Rotation(Vector3.E1, (Math.PI) / 2));
			// Each flange centre sits half a flange width in from the end: (A - B) / 2, so with A
			// = 0.5 and B = 0.05 it is at 0.225.
			leftFlange.Transform(MatrixD3.Translation(new Vector3(0, 0, (shape.A - (shape.B)) / 2)));
			rightFlange.Transform(MatrixD3.Translation(new Vector3(0, 0, -(shape.A - (shape.B)) / 2)));

			// One plate cylinder is shared by both plate nodes, so it is rotated once here and
			// each node then applies only its own translation.
			Cylinder plateCylinder = new Cylinder(shape.E, Helper.PlateWidth, true);
			plateCylinder.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Rotation(Vector3.E1, (Math.PI) / 2));

			GeometryNode<Cylinder> leftPlate = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(plateCylinder);
			Helper.SetBoundingBoxDimesionsGroup(leftPlate, Helper.BoundingBoxGroup);
			// The plate is pushed out until its outer face lies on the end plane at A / 2.
			leftPlate.Transform(MatrixD3.Translation(new Vector3(0, 0, (shape.A - Helper.PlateWidth) / 2)));
			GeometryNode<Cylinder> rightPlate = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(plateCylinder);
			Helper.SetBoundingBoxDimesionsGroup(rightPlate, Helper.BoundingBoxGroup);
			rightPlate.Transform(MatrixD3.Translation(new Vector3(0, 0, -(shape.A - Helper.PlateWidth) / 2)));

			//create a group of all parts
			GroupNode unit = new GroupNode();
			unit.Children.Add(body);
			unit.Children.Add(leftFlange);
			unit.Children.Add(rightFlange);
			unit.Children.Add(leftPlate);
			unit.Children.Add(rightPlate);

			// Body and both plates are tagged with the bounding-box group, so only they set the
			// overall dimensions and the flanges do not.
			Helper.SetBoundingBoxDimesionsGroup(body, Helper.BoundingBoxGroup);

			// The branch line points use the port data written above, so this call must come after
			// the port orientations are set.
			Helper.SetBranchLinePoints(data.Air.InputPortData, data.Air.OutputPortData, unit);
			return unit;
		}

		/// <summary>
		/// Adds port dimensions plus one cylinder dimension taken from the union of the tagged
		/// nodes' bounding boxes.
		/// </summary>
		public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
		{
			base.AddDimensionsData(sceneNode);
			Data data = Specification.Data as Data;
			var dimensionsData = new List<IDimensionData<Vector3>>();

			var portDimensionsData = Helper.CreatePortDimensionData(data.Air);

			// write ports positions and parameters
			Helper.AddPortsDimensionsData(dimensionsData, portDimensionsData, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate, null);

			var toProcess = sceneNode.ThisAndAllChildren().ToArray();
			BoundingBox boundingBox = null;
			// Only nodes tagged in CreateNode take part; the flanges are skipped.
			foreach (SceneNode<Vector3> node in toProcess.Where(n => string.Equals(Helper.BoundingBoxGroup, Helper.BoundingBoxDimesionsGroup(n))))
			{
				// BoundingBox already carries the node's transform, so all boxes share the group's frame.
				var nodeBoundingBox = node.BoundingBox;
				if (nodeBoundingBox == null)
				{
					continue;
				}

				if (boundingBox == null)
				{
					// The first box is cloned so that Include on later boxes does not change the
					// node's own box.
					boundingBox = nodeBoundingBox.Clone() as BoundingBox;
					continue;
				}

				boundingBox.Include(nodeBoundingBox);
			}

		// If no tagged node has a box, boundingBox is still null here.
		Helper.AddCylinderDimensionData(dimensionsData, boundingBox, Helper.BoundingBoxGroup);
			sceneNode.SetDimensionData(dimensionsData);
		}
	}
}
