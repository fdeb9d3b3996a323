/*
 * Builds the 3D scene for the IDEO 450 unit and its dimension annotations. CreateNode groups the
 * main cuboid body, a same-sized manipulation space beside it and four thin cylinders at the air
 * connections, and it stores each port's position and direction on the unit data.
 * AddDimensionsData reads the same four port data objects to add port and bounding-box dimensions
 * to the scene node.
 */
using System.Collections.Generic;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.IDEO450
{
    /// <summary>
    /// Factory for generating 3D model for <see cref="Specification">Ideo 450</see> unit.
    /// </summary>
    public class Model3DFactory
        : LorsaRa.Products.Model3DFactory
    {
        #region Constructor

        /// <summary>
        /// Creates a new instance of the <see cref="Model3DFactory"/>.
        /// </summary>
        /// <param name="specification"> The <see cref="Specification">specification</see> of
        /// unit. </param>
        public Model3DFactory(Specification specification)
            : base(specification, true)
        {
        }
        #endregion

        public override void AddDimensionsData(
            ISceneNode<Vector3> sceneNode)
        {
            base.AddDimensionsData(sceneNode);
            // Expects Specification.Data to be the unit's Data type; otherwise the as-cast gives
            // null and the port accesses below throw.
            Data data = Specification.Data as Data;
            Vector3[] corners;
            IList<IDimensionData<Vector3>> dimensionDatas =
                new List<IDimensionData<Vector3>>();
            List<PortDimensionData> portDimensionsDataList = new(4);

            corners = Helper.MainBoxCorners(sceneNode);

            // Ports are added input then output, first for inlet and then for exhaust; the boolean
            // is true for the two input ports and false for the two output ports.
            portDimensionsDataList.Add(Helper.CreatePortDimensionData(
                data.AirInletInputPortData, true, corners));
            portDimensionsDataList.Add(Helper.CreatePortDimensionData(
                data.AirInletOutputPortData, false, corners));
            portDimensionsDataList.Add(Helper.CreatePortDimensionData(
                data.AirExhaustInputPortData, true, corners));
            portDimensionsDataList.Add(Helper.CreatePortDimensionData(
                data.AirExhaustOutputPortData, false, corners));

            Helper.AddPortsDimensionsData(dimensionDatas, portDimensionsDataList,
                Helper.ValueDelegate, Helper.EllipseValueDelegate,
                Helper.ValueDelegate);

            // Bounding-box dimensions go into the same list as the port dimensions, all three
            // flags set, before the whole list is attached to the node.
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensionDatas,
                true, true, true);

            sceneNode.SetDimensionData(dimensionDatas);
        }

        protected override ISceneNode<Vector3> CreateNode()
        {
            Data data = Specification.Data as Data;
            // Port regions are refreshed before the port orientations below are written into the
            // same port data.
            data.UpdatePortRegions();

            var specification = Specification;
            double height = 0.16;
            // Unit IDEO450
            GroupNode groupNode = new GroupNode();
            double length = 0.5, width = 0.9, depth = 0.7;
            double boxResolution = 0.03;

            // With length 0.5, inZ = 0.25 - 0.145 - 0.06 = 0.045 and outZ = -0.25 + 0.205 - 0.06 =
            // -0.105; both are used as the first coordinate of cylinder and port positions.
            double inZ = length / 2 - 0.145 - 0.06;
            double outZ = -length / 2 + 0.205 - 0.06;

            // (0.9 + 0.03) / 2 = 0.465, the second coordinate of every cylinder.
            double centerY = (width + boxResolution) / 2;

            // With depth 0.7 these give third coordinates leftX = -0.244, rightInX = -0.088,
            // rightExX = 0.088 and rightOutX = 0.244, two pairs mirrored about zero.
            double leftX = -depth / 2 + 0.106;
            double rightInX = depth / 2 - 0.106 - 0.332;
            double rightExX = -depth / 2 + 0.106 + 0.332;
            double rightOutX = depth / 2 - 0.106;

            Cuboid cuboid = new(length, width, depth);
            GeometryNode<Cuboid> unitMainGeometry = new(cuboid);

            Helper.SetBoundingBoxDimesionsGroup(unitMainGeometry, Helper.BoundingBoxGroup);

            GeometryNode<Cuboid> manipulationSpaceGeometry = new(cuboid);
            // Shifted by -length, this copy of the body sits 0.5 along the negative first axis.
            manipulationSpaceGeometry.Transform(MatrixD3.Translation(-length, 0, 0));
            manipulationSpaceGeometry.Material = Helper.CreateManipulationSpaceMaterial();
            manipulationSpaceGeometry.Layer = Helper.CreateManipulationSpaceLayer();

            // One cylinder shape, built from height 0.16 and boxResolution 0.03, is shared by all
            // four nodes, which differ only in their translations.
            Cylinder cylinderSmall = new(new(height), boxResolution, true);
            GeometryNode<Cylinder> cylinderOut = new(cylinderSmall),
                cylinderIn = new(cylinderSmall),
                cylinderOutMoved = new(cylinderSmall),
                cylinderInMoved = new(cylinderSmall);
            cylinderIn.Transform(MatrixD3.Translation(new(outZ, centerY, rightInX)));
            cylinderOut.Transform(MatrixD3.Translation(new(inZ, centerY, leftX)));
            cylinderOutMoved.Transform(MatrixD3.Translation(new(inZ, centerY, rightExX)));
            cylinderInMoved.Transform(MatrixD3.Translation(new(outZ, centerY, rightOutX)));

            centerY += boxResolution / 2; // so it is at the bottom even with new cylinders

            // Each port reuses one cylinder's first and third coordinates with centerY now 0.48;
            // the input ports face E2Negated and the output ports face E2.
            data.AirInletInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new(outZ, centerY, rightOutX), Vector3.E2Negated);
            data.AirInletOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new(outZ, centerY, rightInX), Vector3.E2);
            data.AirExhaustInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new(inZ, centerY, rightExX), Vector3.E2Negated);
            data.AirExhaustOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new(inZ, centerY, leftX), Vector3.E2);
            groupNode.Children.Add(unitMainGeometry);
            groupNode.Children.Add(manipulationSpaceGeometry);
            groupNode.Children.Add(cylinderInMoved);
            groupNode.Children.Add(cylinderOutMoved);
            groupNode.Children.Add(cylinderOut);
            groupNode.Children.Add(cylinderIn);

            // Runs after every child node and port orientation is in place, and passes the unit
            // width 0.9.
            Helper.SetInletOutletBranchLinePoints(data.AirInletInputPortData, data.AirInletOutputPortData,
                data.AirExhaustInputPortData, data.AirExhaustOutputPortData, groupNode, width);

            return groupNode;
        }
    }
}
