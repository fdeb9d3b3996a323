/*
 * Builds the 3D scene model for this unit and its dimension annotations. CreateNode assembles a
 * group made of a cuboid body, a thin slab, a front outline with a handle, a manipulation-space
 * box and four cylindrical sensors on the top face. It then writes a position and direction for
 * each of the four air ports into the specification's port data, so each port sits over one
 * sensor. For Casing construction the group and all four port orientations are rotated by one
 * shared matrix. AddDimensionsData reads the scene node's first child to add port dimensions
 * (skipped for Casing) and bounding-box dimensions, then stores the list on the node.
 */
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Dimensions.D3;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using System.Collections.Generic;
using System.Linq;

namespace AlvoNor.Products.G3.EHR325
{
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        /// <summary>
        /// The base keeps the specification; both overrides cast it, and its Data, to this
        /// namespace's Specification and Data types.
        /// </summary>
        public Model3DFactory(Specification specification)
            : base(specification, true) { }

        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
        {
            base.AddDimensionsData(sceneNode);

            List<IDimensionData<Vector3>> dimensionsList = new List<IDimensionData<Vector3>>();

            #region PORT ORIENTATION 

            Data data = this.Specification.Data as Data;

            // Port dimensions are built only when the construction is not Casing, which is also
            // the case where CreateNode leaves the group unrotated.
            if ((this.Specification as Specification).Construction != Construction.Casing)
            {
                // The corners of the scene node's first child are the reference that every port
                // dimension is measured against.
                Vector3[] boundingBoxCorners = Helper.MainBoxCorners(
                    sceneNode.Children.First());

                List<PortDimensionData> list = new List<PortDimensionData>(4);

                // The flag is true for the two input ports and false for the two output ports.
                list.Add(Helper.CreatePortDimensionData(
                    data.AirInletInputPortData, true, boundingBoxCorners));

                list.Add(Helper.CreatePortDimensionData(
                    data.AirInletOutputPortData, false, boundingBoxCorners));

                list.Add(Helper.CreatePortDimensionData(
                    data.AirExhaustInputPortData, true, boundingBoxCorners));

                list.Add(Helper.CreatePortDimensionData(
                    data.AirExhaustOutputPortData, false, boundingBoxCorners));

                // The ellipse delegate goes in the second slot, ValueDelegate fills the first and
                // third, and the last argument is null.
                Helper.AddPortsDimensionsData(dimensionsList, list,
                    Helper.ValueDelegate, Helper.EllipseValueDelegate,
                    Helper.ValueDelegate, null);
            }

            #endregion

            // Bounding-box dimensions of the first child are added in every construction, after
            // any port entries.
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode.Children.First(),
                dimensionsList, true, true, true);

            // Only now is the collected list attached to the node, so both kinds of entries go on
            // in one call.
            LorsaRa.Modelling.Scene.Nodes.Helper.SetDimensionData(sceneNode, dimensionsList);
        }

        protected override ISceneNode<Vector3> CreateNode()
        {
            Data data = this.Specification.Data as Data;
            Specification specification = this.Specification as Specification;

            // Diameter shared by all four sensor cylinders.
            const double diameter = 0.148;

            GroupNode group = new GroupNode();

            const double width = 0.745;
            const double height = 0.839;
            const double depth = 0.45999999999999996;

            Cuboid box = new Cuboid(new Size3(width, height, depth));

            GeometryNode<Cuboid> node = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(box, null);
            // The 0.005 shift moves the body to z from -0.225 to 0.235.
            node.Transform(MatrixD3.Translation(0, 0, 0.005));
            Helper.SetBoundingBoxDimesionsGroup(node, Helper.BoundingBoxGroup);

            GeometryNode<Cuboid> bottom = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(
                new Cuboid(new Size3(width, 0.21975, 0.01)), null);
            // The 0.01 thick slab, centred at z = -depth/2 = -0.23, spans -0.235 to -0.225 and so
            // touches the body's -z face.
            bottom.Transform(MatrixD3.Translation(0, 0.32966666666666666, -depth / 2d));
            Helper.SetBoundingBoxDimesionsGroup(bottom, Helper.BoundingBoxGroup);

            // The outline and handle lie at -0.235, the outer face of the slab.
            const double z = -0.235;

            // Outline traced from the bottom-right corner (0.3725, -0.4195) up to y = height/4 =
            // 0.20975. It is cut by a notch 0.19 wide that reaches down to y = -height/8 =
            // -0.104875, and it ends at the bottom-left corner.
            Polygon p = new Polygon();
            p.Points.Add(new Vector3(width / 2d, -height / 2d, z));
            p.Points.Add(new Vector3(width / 2d, height / 4d, z));
            p.Points.Add(new Vector3(0.095, height / 4d, z));
            p.Points.Add(new Vector3(0.095, -height / 8d, z));
            p.Points.Add(new Vector3(-0.095, -height / 8d, z));
            p.Points.Add(new Vector3(-0.095, height / 4d, z));
            p.Points.Add(new Vector3(-width / 2d, height / 4d, z));
            p.Points.Add(new Vector3(-width / 2d, -height / 2d, z));

            // Rectangle 0.13 wide, running from y = height/16 ≈ 0.0524 up to 0.1124, which places
            // it inside the notch.
            Polygon handle = new Polygon();
            handle.Points.Add(new Vector3(0.065, height / 16d, z));
            handle.Points.Add(new Vector3(0.065, height / 16d + 0.06, z));
            handle.Points.Add(new Vector3(-0.065, height / 16d + 0.06, z));
            handle.Points.Add(new Vector3(-0.065, height / 16d, z));

            // Reuses the body's cuboid. Shifting it by -depth puts it at z from -0.69 to -0.23,
            // directly beyond the body's -z face.
            GeometryNode<Cuboid> manipulationSpace = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(box, null);
            manipulationSpace.Layer = Helper.CreateManipulationSpaceLayer();
            manipulationSpace.Material = Helper.CreateManipulationSpaceMaterial();
            manipulationSpace.Transform(MatrixD3.Translation(new Vector3(0, 0, -depth)));

            const double sensorHeight = 0.05d;

            // One Cylinder instance is shared by the four nodes; only their transforms differ.
            Cylinder cylinder = new Cylinder(new Size2(diameter), sensorHeight, true);

            GeometryNode<Cylinder> sensor1 = new GeometryNode<Cylinder>(cylinder);
            GeometryNode<Cylinder> sensor2 = new GeometryNode<Cylinder>(cylinder);
            GeometryNode<Cylinder> sensor3 = new GeometryNode<Cylinder>(cylinder);
            GeometryNode<Cylinder> sensor4 = new GeometryNode<Cylinder>(cylinder);

            // Every sensor sits at y = height/2 + 0.025 = 0.4445, which is half of sensorHeight
            // above the top face at 0.4195.
            sensor3.Transform(MatrixD3.Translation(
                new Vector3(width / 2d - 0.14, height / 2d + 0.025, depth / 2d - 0.121)));
            sensor1.Transform(MatrixD3.Translation(
                new Vector3(-width / 2d + 0.151, height / 2d + 0.025, depth / 2d - 0.111)));
            sensor2.Transform(MatrixD3.Translation(
                new Vector3(width / 2d - 0.14 - 0.233, height / 2d + 0.025, -depth / 2d + 0.165)));
            sensor4.Transform(MatrixD3.Translation(
                new Vector3(-width / 2d + 0.119, height / 2d + 0.025, -depth / 2d + 0.165)));

            // Each port repeats one sensor's x and z, at y = height/2 + sensorHeight = 0.4695. The
            // inlet input sits over sensor3, the inlet output over sensor1, the exhaust input over
            // sensor2 and the exhaust output over sensor4. Inputs point along -E2 and outputs
            // along +E2, so moving a sensor means editing its port too.
            data.AirInletInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty]
                = new PortOrientation<Vector3>(
                    new Vector3(width / 2d - 0.14, height / 2d + sensorHeight, depth / 2d - 0.121),
                    Vector3.E2Negated);

            data.AirInletOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty]
                = new PortOrientation<Vector3>(
                    new Vector3(-width / 2d + 0.151, height / 2d + sensorHeight, depth / 2d - 0.111),
                    Vector3.E2);

            data.AirExhaustInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty]
                = new PortOrientation<Vector3>(
                    new Vector3(width / 2d - 0.14 - 0.233, height / 2d + sensorHeight, -depth / 2d + 0.165),
                    Vector3.E2Negated);

            data.AirExhaustOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty]
                = new PortOrientation<Vector3>(
                    new Vector3(-width / 2d + 0.119, height / 2d + sensorHeight, -depth / 2d + 0.165),
                    Vector3.E2);

            group.Children.Add(node);
            group.Children.Add(bottom);
            group.Children.Add(LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(p, null));
            group.Children.Add(LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(handle, null));
            group.Children.Add(manipulationSpace);
            group.Children.Add(sensor2);
            group.Children.Add(sensor4);
            group.Children.Add(sensor3);
            group.Children.Add(sensor1);

            // The group is wrapped in a root node so that the Casing rotation can be applied to
            // the group alone.
            GroupNode root = new GroupNode(group);

            if (specification.Construction == Construction.Casing)
            {
                // The rotation turns by π about E2, and Append then combines it with -80° about
                // E1.
                MatrixD3 matrix = MatrixD3.Rotation(Vector3.E2, System.Math.PI);
                matrix.Append(MatrixD3.Rotation(Vector3.E1, AngleHelper.DegreeToRadian(-80d)));

                // The port orientations were written in the unrotated frame, so the same matrix is
                // applied to them as well; without this they would no longer match the rotated
                // sensors.
                group.Transform(matrix);

                (data.AirInletInputPortData.AditionalPortProperties
                    [LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] as PortOrientation<Vector3>).Transform(matrix);
                (data.AirInletOutputPortData.AditionalPortProperties
                    [LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] as PortOrientation<Vector3>).Transform(matrix);
                (data.AirExhaustInputPortData.AditionalPortProperties
                    [LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] as PortOrientation<Vector3>).Transform(matrix);
                (data.AirExhaustOutputPortData.AditionalPortProperties
                    [LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] as PortOrientation<Vector3>).Transform(matrix);
            }

            // Branch line points are derived after any rotation, from the final port data, the
            // root and 0.750.
            Helper.SetInletOutletBranchLinePoints(data.AirInletInputPortData,
                data.AirInletOutputPortData, data.AirExhaustInputPortData,
                data.AirExhaustOutputPortData, root, 0.750D);

            return root;
        }
    }
}
