/*
 * Builds the 3D scene for the EASY220 unit and annotates it with dimensions. CreateNode groups a
 * main box with a maintenance box, a regulator box and four port cylinders. It also writes a
 * position and direction into each of the four air ports' additional properties, then generates
 * branch line points from those ports. AddDimensionsData reads the same four ports to build port
 * dimensions, then adds bounding-box dimensions. Both methods cast Specification.Data to the
 * EASY220 Data, so they require that data type.
 */
#region Using Directives

using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using System.Collections.Generic;

#endregion

namespace AlvoNor.Products.G3.EASY220
{

	public class Model3DFactory : LorsaRa.Products.Model3DFactory
	{

		/// <summary>
		/// Taking the EASY220 Specification lets CreateNode cast Specification back to it and read
		/// ConstructionDesign.
		/// </summary>
		public Model3DFactory(Specification specification) :	base(specification, true)
		{
		}

		/// <summary>
		/// Base dimensions are added first. Port and bounding-box dimensions then go into a fresh
		/// list, which is set on the node at the end. Specification.Data must be EASY220 Data,
		/// because the port reads dereference the cast result.
		/// </summary>
		public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
		{
			base.AddDimensionsData(sceneNode);

			var data = Specification.Data as Data;

			// The corners of the main box are passed to every port dimension so each port is
			// measured against the same box.
			var corners = Helper.MainBoxCorners(sceneNode);
			var dimensionsData = new List<IDimensionData<Vector3>>();

			// The capacity of 4 matches the four air ports. true marks the two input ports and
			// false the two output ports.
			var ports = new List<PortDimensionData>(4)
			{
				Helper.CreatePortDimensionData(data.AirInletInputPortData, true, corners),
				Helper.CreatePortDimensionData(data.AirInletOutputPortData, false, corners),
				Helper.CreatePortDimensionData(data.AirExhaustInputPortData, true, corners),
				Helper.CreatePortDimensionData(data.AirExhaustOutputPortData, false, corners)
			};

			Helper.AddPortsDimensionsData
			(
				dimensionsData,
				ports,
				Helper.ValueDelegate,			//	Right Delegate
				Helper.EllipseValueDelegate,	//	HorizontalCenter Delegate
				Helper.ValueDelegate,			//	VerticalCenter Delegate
				null	                        //	Left Delegate
			);

			// Bounding-box dimensions are appended after the port dimensions, into the same list.
			Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensionsData, true, true, true);
			sceneNode.SetDimensionData(dimensionsData);
		}

		/// <summary>
		/// The order of steps matters. Port regions are updated first, then the boxes and cylinders
		/// are built, then the port orientations are written. Branch line generation reads those
		/// orientations, so it runs last.
		/// </summary>
		protected override ISceneNode<Vector3> CreateNode()
		{
			var data = Specification.Data as Data;
			var specification = Specification as Specification;


			data.UpdatePortRegions();

			var regulatorClearance = 0.16;

			var mainNode = new GroupNode();

            var mainMinimumX = 0.55;

            var minimumY = 0.25;
            var mainMaximumZ = 0.9;
            var mainMinimumZ = 0.03;

            var tagOffset = 0.16;

            var y = 0.0;
            // z = (0.9 + 0.03) / 2 = 0.465 is the distance along Z of each port cylinder's centre.
            var z = (mainMaximumZ + mainMinimumZ) / 2.0;

            // The cuboid is built from 0.55, 0.25 and 0.9. The main node and the maintenance node
            // share this one cuboid.
            var cuboid = new Cuboid(mainMinimumX, minimumY, mainMaximumZ);

            var node3D = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(cuboid, null);
            Helper.SetBoundingBoxDimesionsGroup(node3D, Helper.BoundingBoxGroup);

            var maintenanceNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(cuboid, null);

            // The maintenance box is shifted by 0.25 along Y: +0.25 for FloorDesign, and -0.25 for
            // any other design, including CeilingDesign.
            if (specification.ConstructionDesign == ConstructionDesign.FloorDesign) 
            {
                maintenanceNode.Transform(MatrixD3.Translation(0.0, minimumY, 0.0));
            }
            else
            {
                maintenanceNode.Transform(MatrixD3.Translation(0.0, -minimumY, 0.0));
            }

			maintenanceNode.Material = Helper.CreateManipulationSpaceMaterial();
			maintenanceNode.Layer = Helper.CreateManipulationSpaceLayer();

			// The 0.3 offset is half of the regulator box's 0.6, and 0.275 is half of
			// mainMinimumX, giving 0.575 along X. If both boxes are centred on their origins, the
			// regulator box therefore meets the main box's +X side.
			var regulatorNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(new Cuboid(0.6, minimumY, mainMaximumZ), null);
            regulatorNode.Transform(MatrixD3.Translation(0.3 + mainMinimumX / 2.0, 0.0, 0.0));
            regulatorNode.Material = Helper.CreateManipulationSpaceMaterial();
            regulatorNode.Layer = Helper.CreateManipulationSpaceLayer();


            // A single cylinder of size 0.16 and length 0.03 is turned from XY into XZ and shared
            // by four nodes, each with its own translation.
            var cylinder = new Cylinder(new Size2(regulatorClearance), mainMinimumZ, true);
			cylinder.Transform(MatrixD3.XYToXZ);
            var cylinderNode1 = new GeometryNode<Cylinder>(cylinder);
            var cylinderNode2 = new GeometryNode<Cylinder>(cylinder);
            var cylinderNode3 = new GeometryNode<Cylinder>(cylinder);
            var cylinderNode4 = new GeometryNode<Cylinder>(cylinder);

            // Resulting (x, z) centres: node 1 (-0.16, -0.465), node 2 (0.16, -0.465), node 3
            // (0.16, 0.465), node 4 (-0.16, 0.465).
            cylinderNode3.Transform(MatrixD3.Translation(new Vector3(tagOffset, y, z)));
            cylinderNode1.Transform(MatrixD3.Translation(new Vector3(-tagOffset, y, -z)));
            cylinderNode2.Transform(MatrixD3.Translation(new Vector3(tagOffset, y, -z)));
            cylinderNode4.Transform(MatrixD3.Translation(new Vector3(-tagOffset, y,  z)));

            // z becomes 0.465 + 0.015 = 0.48, half a cylinder length beyond the centres. Inlet
            // input then sits at (0.16, 0, 0.48) facing -Z by cylinder 3, and inlet output at
            // (-0.16, 0, -0.48) facing -Z by cylinder 1. Exhaust input sits at (0.16, 0, -0.48)
            // facing +Z by cylinder 2, and exhaust output at (-0.16, 0, 0.48) facing +Z by
            // cylinder 4.
            z += mainMinimumZ / 2.0;

            (data.AirInletInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty]) = new PortOrientation<Vector3>(new Vector3(tagOffset, y,  z), Vector3.E3Negated);
            (data.AirInletOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty]) = new PortOrientation<Vector3>(new Vector3(-tagOffset, y, -z), Vector3.E3Negated);
            (data.AirExhaustInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty]) = new PortOrientation<Vector3>(new Vector3(tagOffset, y, -z), Vector3.E3);
            (data.AirExhaustOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty]) = new PortOrientation<Vector3>(new Vector3(-tagOffset, y, z), Vector3.E3);

			mainNode.Children.Add(node3D);
            mainNode.Children.Add(maintenanceNode);
            mainNode.Children.Add(regulatorNode);
            mainNode.Children.Add(cylinderNode2);
            mainNode.Children.Add(cylinderNode4);
            mainNode.Children.Add(cylinderNode3);
            mainNode.Children.Add(cylinderNode1);
 
			// The final flag is true when the specification has circulation or air mixing.
			Helper.GenerateInletOutletBranchLinePoints
			(
				data.AirInletInputPortData, 
				data.AirInletOutputPortData, 
				data.AirExhaustInputPortData, 
				data.AirExhaustOutputPortData, 
				mainNode, 
				Helper.HasCirculation(specification) || Helper.HasAirMixing(specification)
			);

			return mainNode;
		}
	}
}
