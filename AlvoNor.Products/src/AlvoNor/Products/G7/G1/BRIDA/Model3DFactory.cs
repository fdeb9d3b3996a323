/*
 * Builds the 3D scene for a flange connector from its shape data: a hollow cylindrical body and a
 * thinner ring-shaped end plate, each made by subtracting a bore cylinder, then grouped together.
 * Before building any geometry it writes the input and output port orientations and the output
 * flange type into the port data, so building the node also changes the Data it reads.
 */
using System;
using LorsaRa.Products;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.Specifications;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using static LorsaRa.Modelling.Scene.Nodes.Helper;
using LorsaRa.Modelling.Scene.Materials;

namespace AlvoNor.Products.G7.G1.BRIDA
{
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        public Model3DFactory(Specification specification)
            : base(specification, doDisposeMode: true)
        { }

        protected override ISceneNode<Vector3> CreateNode()
        {
            var data = Specification.Data as Data;
            var shape = data.ShapeDescription;

            // Both ports sit at the same point, half of B along Z, and differ only in direction:
            // the input faces negative Z and the output faces positive Z.
            data.ConnectionData.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, shape.B / 2), Vector3.E3Negated);
            data.ConnectionData.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, shape.B / 2), Vector3.E3);
            data.ConnectionData.OutputPortData.AditionalPortProperties[Helper.FlangeTypeProperty] = FlangeType.WithEdge;

            // The cutter on the next line has the full Depth, one PlateWidth more than this shell,
            // so subtracting it opens both ends of the shell.
            var body = new Cylinder(shape.D + Helper.PlateWidth * 2, data.Depth - Helper.PlateWidth, true);
            var body2 = new Cylinder(shape.D, data.Depth, true);

            var bodyGeom = new CSGeometry(body, body2, CSGOperation.Subtract);
            var bodyNode = Node3D(bodyGeom);

            bodyNode.SetBoundingBoxDimesionsGroup(Helper.BoundingBoxGroup);
            // The Y shift comes before the quarter turn about X, which lays the cylinder axis and
            // this offset along Z, the axis the ports face.
            bodyNode.Transform(MatrixD3.Translation(0, Helper.PlateWidth / 2, 0));
            bodyNode.Transform(MatrixD3.Rotation(Vector3.E1, Math.PI / 2));

            var endPlate = new Cylinder(shape.A, Helper.PlateWidth, true);
            // The cutter is three plates thick so it passes right through the plate, leaving a
            // ring from D out to A.
            var endPlate2 = new Cylinder(shape.D, Helper.PlateWidth * 3, true);

            var endPlateGeom = new CSGeometry(endPlate, endPlate2, CSGOperation.Subtract);
            var endPlateNode = Node3D(endPlateGeom);

            // Example: with B = 0.1 and PlateWidth = 0.002 the plate centre moves 0.049, so the
            // centred plate spans 0.048 to 0.05 and its outer face lands at B/2, where the ports
            // are placed.
            endPlateNode.Transform(MatrixD3.Translation(0, (shape.B - Helper.PlateWidth) / 2, 0));
            endPlateNode.Transform(MatrixD3.Rotation(Vector3.E1, Math.PI / 2));
            endPlateNode.SetBoundingBoxDimesionsGroup(Helper.BoundingBoxGroup);

            return new GroupNode(bodyNode, endPlateNode);
        }

        /// <summary>
        /// The empty override replaces the base behaviour without calling it, so no dimension data
        /// is attached to the scene node.
        /// </summary>
        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
        {
            // decided not to add any dimensions for now
        }
    }
}
