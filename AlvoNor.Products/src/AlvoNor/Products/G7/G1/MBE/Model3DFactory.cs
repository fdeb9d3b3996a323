/*
 * Builds the scene graph for the MBE heater's 3D appearance from the shape dimensions A, C, D and
 * E held in the specification's data. CreateNode first stores the air input and output port
 * positions on the Z axis. It then groups three nodes: a closure of a rotated cylinder and a box,
 * a thin plate, and a separately layered manipulation-space box, and finally marks bounding-box
 * members and branch line points. AddDimensionsData runs the base step and then sets a list of
 * port and bounding-box dimensions on the node.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G7.G1.MBE
{
    public class Model3DFactory: LorsaRa.Products.Model3DFactory
    {
        public Model3DFactory(Specification specification):
            base(specification, true)
        {
            return;
        }

        protected override ISceneNode<Vector3> CreateNode()
        {
            // Precondition: Specification.Data must be this namespace's Data, because the as-cast
            // result is dereferenced without a check.
            Data data = Specification.Data as Data;
            Data.Shape shape = data.ShapeDescription;
            double boundingBoxGap = 0.005;

            // Port anchors sit at each end of the body along Z, half the length C from the origin,
            // both facing +Z; e.g. C = 0.5 gives z = -0.25 and z = +0.25.
            data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] =
                new PortOrientation<Vector3>(new Vector3(0, 0, -shape.C / 2), Vector3.E3);
            data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] =
                new PortOrientation<Vector3>(new Vector3(0, 0, shape.C / 2), Vector3.E3);

            // The box and plate are 0.7 of the diameter wide; e.g. A = 0.2 gives shapeA = 0.14.
            double shapeA = shape.A * 0.7;
            // With A = 0.2 and E = 0.3: (0.14 + 0.295) / 2 = 0.2175.
            double ctrlDeltaY = (shapeA + shape.E - boundingBoxGap) / 2.0;
            // With the same numbers: 0.07 + 0.3 - 0.0025 = 0.3675.
            double toController = shapeA / 2.0 + shape.E - boundingBoxGap / 2;

            // Box depth is the body length less three times D; the geometry itself is translated,
            // and the closure below is built from this moved box.
            Cuboid manipulationCuboid = new Cuboid(new Size3(shapeA, shape.E - boundingBoxGap, shape.C - shape.D * 3));
            manipulationCuboid.Transform(MatrixD3.Translation(new Vector3(0, ctrlDeltaY, 0)));

            // The plate is one gap thick and one gap larger than the box in both width and depth.
            Cuboid controlCuboid = new Cuboid(new Size3(shapeA + boundingBoxGap, boundingBoxGap, shape.C - shape.D * 3 + boundingBoxGap));
            GeometryNode<Cuboid> controlerNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(controlCuboid);
            controlerNode.Transform(MatrixD3.Translation(new Vector3(0, toController, 0)));

            Cylinder cylinder = new Cylinder(new Size2(shape.A, shape.A), shape.C, true);
            cylinder.Transform(MatrixD3.Rotation(Vector3.E1, System.Math.PI / 2));

            // The box was already moved up by ctrlDeltaY, so this shifts the node up by a further box
            // height plus plate thickness, placing the manipulation space above the plate.
            GeometryNode<Cuboid> manipulationSpaceNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(manipulationCuboid, Helper.CreateManipulationSpaceMaterial());
            manipulationSpaceNode.Transform(MatrixD3.Translation(
                new Vector3(0, manipulationCuboid.HalfSize.Height * 2 + controlCuboid.HalfSize.Height * 2, 0)));
            manipulationSpaceNode.Layer = Helper.CreateManipulationSpaceLayer();

            // The body combines the moved box and the cylinder, turned a quarter turn about X,
            // with a Closure operation.
            GeometryNode<CSGeometry> node = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(new CSGeometry(manipulationCuboid, cylinder, CSGOperation.Closure));
            GroupNode nodeGroup = new GroupNode();
            nodeGroup.Children.Add(node);
            nodeGroup.Children.Add(controlerNode);
            nodeGroup.Children.Add(manipulationSpaceNode);

            // Only the body and the plate join the bounding box group; the manipulation space node
            // is not added to it.
            Helper.SetBoundingBoxDimesionsGroup(node, Helper.BoundingBoxGroup);
            Helper.SetBoundingBoxDimesionsGroup(controlerNode, Helper.BoundingBoxGroup);

            // Runs after the port orientations above have been stored in the port data it
            // receives.
            Helper.SetBranchLinePoints(data.Air.InputPortData, data.Air.OutputPortData, nodeGroup);
            return nodeGroup;
        }

        /// <summary>
        /// After the base call, it collects dimensions for the air ports (ellipse delegate in the
        /// second value slot, null in the fourth) and the bounding boxes, then sets the whole list
        /// on the node.
        /// </summary>
        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
        {
            base.AddDimensionsData(sceneNode);
            Data data = Specification.Data as Data;

            var dimensions = new System.Collections.Generic.List<LorsaRa.Modelling.Dimensions.IDimensionData<Vector3>>();
            PortDimensionData[] portDimensionData = Helper.CreatePortDimensionData(data.Air);
            Helper.AddPortsDimensionsData(dimensions, portDimensionData,
                Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate, null);

            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensions, false, true, true);
            sceneNode.SetDimensionData(dimensions);
        }
    }
}
