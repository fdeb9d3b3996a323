/*
 * Builds the 3D scene for one unit from its Specification and attaches dimension annotations to
 * it. CreateNode assembles a group of parts: an extruded rounded housing, an inset outline, a
 * shifted manipulation-space copy and cylinders at housing corners. As a side effect, it writes a
 * position and direction for each of the four air ports into the shared Specification.Data. For
 * Right orientation, the group is turned half a turn about Y, the port orientations are turned
 * with it, and the group is wrapped in a new outer group. AddDimensionsData reads the same port
 * data and picks its bounding-box node to match that wrapping.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.EHR280;

public class Model3DFactory : LorsaRa.Products.Model3DFactory
{
    public Model3DFactory(Specification specification)
        : base(specification, true)
    {
    }

    /// <summary>
    /// Collects port dimensions and bounding-box dimensions into one list after
    /// base.AddDimensionsData has run, then sets the list on the node in a single call.
    /// </summary>
    public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
    {
        base.AddDimensionsData(sceneNode);
        var data = Specification.Data as Data;

        var corners = Helper.MainBoxCorners(sceneNode);
        var list = new List<IDimensionData<Vector3>>();

        // Inputs are passed true and outputs false, in the order inlet input, inlet output,
        // exhaust input, exhaust output.
        var ports = new List<PortDimensionData>(4)
        {
            Helper.CreatePortDimensionData(data.AirInletInputPortData, true, corners),
            Helper.CreatePortDimensionData(data.AirInletOutputPortData, false, corners),
            Helper.CreatePortDimensionData(data.AirExhaustInputPortData, true, corners),
            Helper.CreatePortDimensionData(data.AirExhaustOutputPortData, false, corners)
        };

        Helper.AddPortsDimensionsData(
            list,
            ports,
            rectangleValueDelegate: Helper.ValueDelegate,
            ellipseValueDelegate: Helper.EllipseValueDelegate,
            anchorValueDelegate: Helper.ValueDelegate);

        // For Right, CreateNode nests the rotated group inside a new GroupNode, so the first child
        // is that rotated group; for Left, the returned group holds the parts directly.
        if (((Specification)Specification).Orientation==Orientation.Left)
        {
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, list, true, true, true);
        }
        else
        {
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode.Children.First(), list, true, true, true);
        }
          

        sceneNode.SetDimensionData(list);
    }

    protected override ISceneNode<Vector3> CreateNode()
    {
        // Lengths below are written in thousandths and divided by 1000.
        var specification = (Specification)Specification;

        var outerRadius = 0.15;

        var parentNode = new GroupNode();
        var width = 730.0 / 1000.0;
        var height = 825.0 / 1000.0;
        var length = 472.0 / 1000.0;

        // Offsets of the corner cylinders and ports from the centre: x = 0.236 - 0.123 = 0.113, y
        // = (0.825 - 0.020) / 2 = 0.4025, z = 0.365 - 0.125 = 0.24.
        var x = length / 2.0 - 0.123;
        var y = (height - 20.0 / 1000.0) / 2.0;
        var z = width / 2.0 - 125.0 / 1000.0;
        var halfWidth = width / 2.0;
        var halfHeight = height / 2.0;
        var halfLength = length / 2.0;

        // The 28 points trace a closed outline in the plane Z = -halfLength, symmetric in X and Y.
        // Its corners are cut by stepped fractions of the half sizes, so the profile rounds off
        // between (±halfWidth, 0) and (0, ±halfHeight).
        var polygon = new Polygon();
        polygon.Points.Add(new Vector3(halfWidth, 0.0, -halfLength));
        polygon.Points.Add(new Vector3(halfWidth * 0.90, halfHeight * 0.75, -halfLength));
        polygon.Points.Add(new Vector3(halfWidth * 0.875, halfHeight * 0.8, -halfLength));
        polygon.Points.Add(new Vector3(halfWidth * 0.85, halfHeight * 0.85, -halfLength));
        polygon.Points.Add(new Vector3(halfWidth * 0.80, halfHeight * 0.9, -halfLength));
        polygon.Points.Add(new Vector3(halfWidth * 0.75, halfHeight * 0.95, -halfLength));
        polygon.Points.Add(new Vector3(halfWidth * 0.6, halfHeight * 0.975, -halfLength));
        polygon.Points.Add(new Vector3(0.0, halfHeight, -halfLength));
        polygon.Points.Add(new Vector3(-halfWidth * 0.6, halfHeight * 0.975, -halfLength));
        polygon.Points.Add(new Vector3(-halfWidth * 0.75, halfHeight * 0.95, -halfLength));
        polygon.Points.Add(new Vector3(-halfWidth * 0.80, halfHeight * 0.9, -halfLength));
        polygon.Points.Add(new Vector3(-halfWidth * 0.85, halfHeight * 0.85, -halfLength));
        polygon.Points.Add(new Vector3(-halfWidth * 0.875, halfHeight * 0.8, -halfLength));
        polygon.Points.Add(new Vector3(-halfWidth * 0.90, halfHeight * 0.75, -halfLength));
        polygon.Points.Add(new Vector3(-halfWidth, 0.0, -halfLength));
        polygon.Points.Add(new Vector3(-halfWidth * 0.90, -halfHeight * 0.75, -halfLength));
        polygon.Points.Add(new Vector3(-halfWidth * 0.875, -halfHeight * 0.8, -halfLength));
        polygon.Points.Add(new Vector3(-halfWidth * 0.85, -halfHeight * 0.85, -halfLength));
        polygon.Points.Add(new Vector3(-halfWidth * 0.80, -halfHeight * 0.9, -halfLength));
        polygon.Points.Add(new Vector3(-halfWidth * 0.75, -halfHeight * 0.95, -halfLength));
        polygon.Points.Add(new Vector3(-halfWidth * 0.6, -halfHeight * 0.975, -halfLength));
        polygon.Points.Add(new Vector3(0.0, -halfHeight, -halfLength));
        polygon.Points.Add(new Vector3(halfWidth * 0.6, -halfHeight * 0.975, -halfLength));
        polygon.Points.Add(new Vector3(halfWidth * 0.75, -halfHeight * 0.95, -halfLength));
        polygon.Points.Add(new Vector3(halfWidth * 0.8, -halfHeight * 0.9, -halfLength));
        polygon.Points.Add(new Vector3(halfWidth * 0.85, -halfHeight * 0.85, -halfLength));
        polygon.Points.Add(new Vector3(halfWidth * 0.875, -halfHeight * 0.8, -halfLength));
        polygon.Points.Add(new Vector3(halfWidth * 0.90, -halfHeight * 0.75, -halfLength));
        // A quarter turn about Y orients the profile before it is extruded by length. The polyline
        // below reuses these rotated points, so this step must stay before it.
        polygon.Transform(MatrixD3.Rotation(Vector3.E2, Math.PI / 2));
        var extrusion = new ExtrudedGeometryVector(polygon, length, false);
        var node = extrusion.Node3D(null);
        node.SetBoundingBoxDimesionsGroup(Helper.BoundingBoxGroup);

        // Copies the rotated profile with Y and Z shrunk to 85% to draw an inset outline. X is
        // negated unless Orientation is Left, and appending the first point closes the loop.
        var polyline = new Polyline();
        foreach (var p in polygon.Points)
        {
            polyline.Points.Add(new Vector3(specification.Orientation == Orientation.Left ? p.X1 : -p.X1, p.X2 * 0.85, p.X3 * 0.85));
        }

        polyline.Points.Add(polyline.Points[0]);
        var node1 = polyline.Node3D(null);

        // A second node from the same extrusion is moved one length (0.472) along -X in both
        // orientations and given the manipulation-space material and layer.
        var Node3DHRV = extrusion.Node3D(null);
        if (specification.Orientation == Orientation.Left)
        {
            Node3DHRV.Transform(MatrixD3.Translation(-length, 0, 0));
        }
        else
        {
            Node3DHRV.Transform(MatrixD3.Translation(-length, 0.0, 0.0));
        }

        Node3DHRV.Material = Helper.CreateManipulationSpaceMaterial();
        Node3DHRV.Layer = Helper.CreateManipulationSpaceLayer();

        // One Cylinder instance is shared by six nodes, each placed at a different sign
        // combination of (x, y, z); (x, -y, ±z) is left empty.
        var cylinder = new Cylinder(new Size2(outerRadius), 0.110, true);
        var node2 = new GeometryNode<Cylinder>(cylinder);
        var node3 = new GeometryNode<Cylinder>(cylinder);
        var node4 = new GeometryNode<Cylinder>(cylinder);
        var node5 = new GeometryNode<Cylinder>(cylinder);
        var node6 = new GeometryNode<Cylinder>(cylinder);
        var node7 = new GeometryNode<Cylinder>(cylinder);

        node2.Transform(MatrixD3.Translation(new Vector3(x, y, z)));
        node7.Transform(MatrixD3.Translation(new Vector3(x, y, -z)));
        node3.Transform(MatrixD3.Translation(new Vector3(-x, y, z)));
        node4.Transform(MatrixD3.Translation(new Vector3(-x, -y, z)));
        node5.Transform(MatrixD3.Translation(new Vector3(-x, -y, -z)));
        node6.Transform(MatrixD3.Translation(new Vector3(-x, y, -z)));

        // Places a small cylinder at (-0.236 + 0.015, -0.4025, 0.24 - 0.18) = (-0.221, -0.4025,
        // 0.06); it becomes the group's first child.
        var node8 = new Cylinder(new Size2(25.0 / 1000.0), 50.0 / 1000.0, true).Node3D();
        node8.Transform(MatrixD3.Translation(new Vector3(-halfLength + 15.0 / 1000.0, -y, z - 180.0 / 1000.0)));

        parentNode.Children.Add(node8);
        Data dataModel = (Data)Specification.Data;
        // Each port gets the position of one corner cylinder and a direction along ±Y, stored in
        // the shared Data. A fresh object is assigned on every call, so the Right rotation below
        // is never applied twice.
        dataModel.AirExhaustInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(-x, y, z), -Vector3.E2);
        dataModel.AirExhaustOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(x, y, -z), Vector3.E2);
        dataModel.AirInletInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(x, y, z), -Vector3.E2);
        // Flange configuration D puts the inlet output at the lower corner (-x, -y, -z) facing -Y;
        // otherwise it sits at (-x, y, -z) facing +Y.
        if (specification.FlangeConfiguration==TypeOfFlangeConfiguration.D)
        {
            dataModel.AirInletOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(-x, -y, -z), -Vector3.E2);
        }
        else
        {
            dataModel.AirInletOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(-x, y, -z), Vector3.E2);
        }
          

        parentNode.Children.Add(node);
        parentNode.Children.Add(node1);
        parentNode.Children.Add(Node3DHRV);
        parentNode.Children.Add(node3);
        parentNode.Children.Add(node5);
        parentNode.Children.Add(node4);
        parentNode.Children.Add(node6);
        parentNode.Children.Add(node2);
        parentNode.Children.Add(node7);

        // A half turn about Y maps (x, y, z) to (-x, y, -z), so the inlet input at (0.113, 0.4025,
        // 0.24) ends at (-0.113, 0.4025, -0.24). The port orientations get the same matrix so they
        // stay on their cylinders.
        if (specification.Orientation==Orientation.Right)
        {
            var transformation = MatrixD3.Rotation(Vector3.E2, Math.PI);
            parentNode.Transform(transformation);
            parentNode = new GroupNode(parentNode);
            (dataModel.AirExhaustInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] as PortOrientation<Vector3>).Transform(transformation);
            (dataModel.AirExhaustOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] as PortOrientation<Vector3>).Transform(transformation);
            (dataModel.AirInletInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] as PortOrientation<Vector3>).Transform(transformation);
            (dataModel.AirInletOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] as PortOrientation<Vector3>).Transform(transformation);
        }

        return parentNode;
    }
}
