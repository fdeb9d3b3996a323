/*
 * Builds the 3D scene for an air handling unit and the dimension annotations placed on it.
 * CreateNode reads Construction and ConstructionDesign from the specification and assembles one
 * group: a cuboid body, manipulation-space boxes, four port cylinders, two tilted rectangles and a
 * support cylinder. It also writes each port's position and direction into the four port data
 * objects of the specification's Data. AddDimensionsData reads those same four port data objects
 * to build port dimensions. When Construction holds its default value, the whole group and the
 * recorded port orientations are tilted together by 5 degrees.
 */
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;

using System.Collections.Generic;

namespace AlvoNor.Products.G3.EHR140;

/// <summary>
/// 3D model factory for the air handling unit.
/// </summary>
public class Model3DFactory : LorsaRa.Products.Model3DFactory
{
    /// <summary>
    /// Initializes a new instance of the <see cref="AlvoNor.Products.G3.EHR140.Model3DFactory"/> class.
    /// </summary>
    /// <param name="specification">The specification.</param>
    public Model3DFactory(Specification specification) : base(specification, true)
    {
    }

    /// <summary>
    /// Adds the dimensions data for the node.
    /// </summary>
    /// <param name="sceneNode">The scene node.</param>
    public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
    {
        // The base dimensions are added first; the list built below is then handed to
        // SetDimensionData.
        base.AddDimensionsData(sceneNode);
        var data = this.Specification.Data as Data;
        // The corners are only used by the port dimensions in the first branch.
        var mainBoxCorners = Helper.MainBoxCorners(sceneNode);
        var linearDimensionDatas = new List<IDimensionData<Vector3>>();
        var specification = this.Specification as Specification;
        // Port dimensions are produced only for vertical units or ceiling design. Every other
        // layout gets bounding-box dimensions alone.
        if (specification.Construction == Construction.Vertical || specification.ConstructionDesign == ConstructionDesign.CeilingDesign)
        {
            // Input ports are passed true and output ports false.
            var portDataList = new List<PortDimensionData>(4)
                               {
                                   Helper.CreatePortDimensionData(data.AirInletInputPortData, true, mainBoxCorners),
                                   Helper.CreatePortDimensionData(data.AirInletOutputPortData, false, mainBoxCorners),
                                   Helper.CreatePortDimensionData(data.AirExhaustInputPortData, true, mainBoxCorners),
                                   Helper.CreatePortDimensionData(data.AirExhaustOutputPortData, false, mainBoxCorners)
                               };
            // Port dimensions and the bounding-box dimensions from the next call go into the same
            // list, so a single SetDimensionData call receives both.
            Helper.AddPortsDimensionsData(linearDimensionDatas, portDataList, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate, null);
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, linearDimensionDatas, true, true, true);
        }
        else
        {
            // When the node is the one CreateNode returns, Children[0] is the body cuboid. If
            // CreateNode applied its 5 degree tilt, Children[0] is instead the inner tilted group.
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode.Children[0], linearDimensionDatas, true, true, true);
        }

        sceneNode.SetDimensionData(linearDimensionDatas);
    }

    /// <summary>
    /// Creates the node.
    /// </summary>
    /// <returns></returns>
    protected override ISceneNode<Vector3> CreateNode()
    {
        var data = this.Specification.Data as Data;
        // Port regions are refreshed before this method writes the appearance properties into the
        // same port data objects.
        data.UpdatePortRegions();

        var specification = this.Specification as Specification;
        // 122 mm, i.e. 0.122 m, shared by all four ports in both layouts.
        var portDiameter = 122.0 * MathConstants.MillimeterToMeterFactor;
        var groupNode = new GroupNode();
        // Both branches set this to 0.76 m, and it is passed to SetInletOutletBranchLinePoints at
        // the end, so the 0.0 is never used.
        var height = 0.0;

        if (specification.Construction == Construction.Vertical)
        {
            // Vertical layout: 280 mm along X, 760 mm along Y and 597 mm along Z. The offsets
            // below treat the faces as lying at half these sizes from the origin.
            var width = 280.0 * MathConstants.MillimeterToMeterFactor;
            height = 760.0 * MathConstants.MillimeterToMeterFactor;
            var depth = 597.0 * MathConstants.MillimeterToMeterFactor;

            // The port length is 0.026 m (26 mm).
            var portLength = 0.026000000000000023;
            var portOffset = 66.0 * MathConstants.MillimeterToMeterFactor;
            // (0.760 + 0.026) / 2 = 0.393 m. A port centred there spans 0.380 to 0.406 m, starting
            // exactly on the +Y face of the body.
            var legOffset = (760.0 * MathConstants.MillimeterToMeterFactor + portLength) / 2.0;
            // The ports sit at x = ±0.066 m and z = ±0.2125 m.
            var supportOffset = 212.5 * MathConstants.MillimeterToMeterFactor;

            // Only the body is tagged with the bounding-box group, keeping the manipulation
            // spaces, ports and support out of it.
            var topAndBotton = new Cuboid(width, height, depth).Node3D(null);
            topAndBotton.SetBoundingBoxDimesionsGroup(Helper.BoundingBoxGroup);

            // The order matters: the quarter turn about Y lays the rectangle in the YZ plane, the
            // translation moves it to the -X face, and the final rotation about the X axis through
            // the origin tilts it and also swings its position.
            var rectangle = new Rectangle(new Size2(0.2, 0.05)).Node3D(null);
            rectangle.Transform(MatrixD3.Rotation(Vector3.E2, System.Math.PI / 2.0));
            rectangle.Transform(MatrixD3.Translation(-width / 2.0, 0.1, -0.1));
            rectangle.Transform(MatrixD3.Rotation(Vector3.E1, AngleHelper.DegreeToRadian(-15.0)));

            // Same sequence as the first rectangle, with a different offset and a -70 degree tilt.
            var rectangle2 = new Rectangle(new Size2(0.2, 0.05)).Node3D(null);
            rectangle2.Transform(MatrixD3.Rotation(Vector3.E2, System.Math.PI / 2.0));
            rectangle2.Transform(MatrixD3.Translation(-width / 2.0, -0.15, -0.15));
            rectangle2.Transform(MatrixD3.Rotation(Vector3.E1, AngleHelper.DegreeToRadian(-70.0)));

            var topAndBottonManipulationSpace = new Cuboid(width, height, depth).Node3D(null);
            // Shifting by the full width places this copy at x = -0.42 to -0.14 m, flush against
            // the body's -X face.
            topAndBottonManipulationSpace.Transform(MatrixD3.Translation(-width, 0.0, 0.0));
            topAndBottonManipulationSpace.Material = Helper.CreateManipulationSpaceMaterial();
            topAndBottonManipulationSpace.Layer = Helper.CreateManipulationSpaceLayer();

            var bottomManipulationSpace = new Cuboid(2.0 * width, 0.15, depth).Node3D(null);
            // The slab is 0.56 m wide, centred at x = -0.14, so it spans -0.42 to 0.14 m under
            // both the body and the side space. It is centred at y = -(0.76 + 0.15) / 2 = -0.455,
            // so it spans -0.53 to -0.38 m, just below the bottom face.
            bottomManipulationSpace.Transform(MatrixD3.Translation(-width / 2.0, -(height + 0.15) / 2.0, 0.0));
            bottomManipulationSpace.Material = Helper.CreateManipulationSpaceMaterial();
            bottomManipulationSpace.Layer = Helper.CreateManipulationSpaceLayer();

            // One Cylinder instance backs all four nodes; each node's own translation places it.
            var port = new Cylinder(new Size2(portDiameter), portLength, true);
            var port1 = new GeometryNode<Cylinder>(port);
            var port2 = new GeometryNode<Cylinder>(port);
            var port3 = new GeometryNode<Cylinder>(port);
            var port4 = new GeometryNode<Cylinder>(port);
            port3.Transform(MatrixD3.Translation(new Vector3(-portOffset, legOffset, supportOffset)));
            port1.Transform(MatrixD3.Translation(new Vector3(-portOffset, legOffset, -supportOffset)));
            port2.Transform(MatrixD3.Translation(new Vector3(portOffset, legOffset, -supportOffset)));
            port4.Transform(MatrixD3.Translation(new Vector3(portOffset, legOffset, supportOffset)));
            // This moves the recorded point from the port centre at 0.393 m to its outer end at
            // 0.406 m.
            legOffset += portLength / 2.0;

            // Inputs point along -E2, into the body from above, and outputs along +E2. The inlet
            // input, inlet output, exhaust input and exhaust output points coincide with the
            // centres of port4, port2, port1 and port3 respectively.
            data.AirInletInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(portOffset, legOffset, supportOffset), Vector3.E2Negated);
            data.AirInletOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(portOffset, legOffset, -supportOffset), Vector3.E2);
            data.AirExhaustInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(-portOffset, legOffset, -supportOffset), Vector3.E2Negated);
            data.AirExhaustOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(-portOffset, legOffset, supportOffset), Vector3.E2);

            var support = new Cylinder(10.0 * MathConstants.MillimeterToMeterFactor, 110.0 * MathConstants.MillimeterToMeterFactor, true).Node3D(null);
            // x = -(0.28 - 0.01) / 2 = -0.135 and y = -(0.76 + 0.11) / 2 = -0.435, so the 110 mm
            // support spans y = -0.49 to -0.38 m, touching the bottom face near the -X side.
            support.Transform(MatrixD3.Translation(-(width - 10.0 * MathConstants.MillimeterToMeterFactor) / 2.0, -(height + (110.0 * MathConstants.MillimeterToMeterFactor)) / 2.0, 0.0));

            // The body is added first, so it is Children[0] of this group.
            groupNode.Children.Add(topAndBotton);
            groupNode.Children.Add(topAndBottonManipulationSpace);
            groupNode.Children.Add(bottomManipulationSpace);
            groupNode.Children.Add(port2);
            groupNode.Children.Add(port4);
            groupNode.Children.Add(port3);
            groupNode.Children.Add(port1);
            groupNode.Children.Add(rectangle);
            groupNode.Children.Add(rectangle2);
            groupNode.Children.Add(support);
        }
        else
        {
            // Horizontal layout: the Cuboid arguments are reordered, giving 597 mm along X, 280 mm
            // along Y and 760 mm along Z.
            var depth = 280.0 * MathConstants.MillimeterToMeterFactor;
            height = 760.0 * MathConstants.MillimeterToMeterFactor;
            var width = 597.0 * MathConstants.MillimeterToMeterFactor;

            var portLength = 0.026000000000000023;
            var portOffset = 66.0 * MathConstants.MillimeterToMeterFactor;
            var legOffset = (760.0 * MathConstants.MillimeterToMeterFactor + portLength) / 2.0;
            var supportOffset = 212.5 * MathConstants.MillimeterToMeterFactor;

            var topAndBotton = new Cuboid(width, depth, height).Node3D(null);
            topAndBotton.SetBoundingBoxDimesionsGroup(Helper.BoundingBoxGroup);

            var topAndBottonManipulationSpace = new Cuboid(width, depth, height).Node3D(null);
            topAndBottonManipulationSpace.Material = Helper.CreateManipulationSpaceMaterial();
            topAndBottonManipulationSpace.Layer = Helper.CreateManipulationSpaceLayer();

            // The full-size space is shifted by the whole 0.28 m depth: to the -Y side for ceiling
            // design and to the +Y side otherwise, flush against the body either way.
            if (specification.ConstructionDesign == ConstructionDesign.CeilingDesign)
            {
                topAndBottonManipulationSpace.Transform(MatrixD3.Translation(0.0, -depth, 0.0));
            }
            else
            {
                topAndBottonManipulationSpace.Transform(MatrixD3.Translation(0.0, depth, 0.0));
            }

            var port = new Cylinder(new Size2(portDiameter), portLength, true);
            // The two quarter turns reorient the shared geometry itself before it is wrapped, so
            // all four nodes carry the rotated port, which here stands out along Z.
            port.Transform(MatrixD3.Rotation(Vector3.E3, System.Math.PI / 2.0));
            port.Transform(MatrixD3.Rotation(Vector3.E2, System.Math.PI / 2.0));
            var port1 = new GeometryNode<Cylinder>(port);
            var port2 = new GeometryNode<Cylinder>(port);
            var port3 = new GeometryNode<Cylinder>(port);
            var port4 = new GeometryNode<Cylinder>(port);
            // The ports sit at x = ±0.2125 m and y = ±0.066 m, centred at z = -0.393 m, so they
            // span -0.406 to -0.380 m on the -Z face.
            port3.Transform(MatrixD3.Translation(new Vector3(-supportOffset, portOffset, -legOffset)));
            port1.Transform(MatrixD3.Translation(new Vector3(supportOffset, portOffset, -legOffset)));
            port2.Transform(MatrixD3.Translation(new Vector3(-supportOffset, -portOffset, -legOffset)));
            port4.Transform(MatrixD3.Translation(new Vector3(supportOffset, -portOffset, -legOffset)));
            // The flat ports sit at -legOffset. Adding half a port length to legOffset moves the recorded
            // point to the outer end at -(0.393 + 0.013) = -0.406 m.
            legOffset += portLength / 2.0;

            // Inputs point along +E3, into the body from the -Z face, and outputs along -E3. The
            // inlet input, inlet output, exhaust input and exhaust output points coincide with
            // port3, port1, port4 and port2.
            data.AirInletInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(-supportOffset, portOffset, -legOffset), Vector3.E3);
            data.AirInletOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(supportOffset, portOffset, -legOffset), Vector3.E3Negated);
            data.AirExhaustInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(supportOffset, -portOffset, -legOffset), Vector3.E3);
            data.AirExhaustOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(-supportOffset, -portOffset, -legOffset), Vector3.E3Negated);

            // The rectangles are laid in the XZ plane, moved to the +Y face at y = 0.14 m, then
            // tilted about Y, which also swings their position.
            var rectangle = new Rectangle(new Size2(0.2, 0.05)).Node3D(null);
            rectangle.Transform(MatrixD3.Rotation(Vector3.E1, System.Math.PI / 2.0));
            rectangle.Transform(MatrixD3.Translation(-0.1, depth / 2.0, -0.1));
            rectangle.Transform(MatrixD3.Rotation(Vector3.E2, AngleHelper.DegreeToRadian(15.0)));

            var rectangle2 = new Rectangle(new Size2(0.2, 0.05)).Node3D(null);
            rectangle2.Transform(MatrixD3.Rotation(Vector3.E1, System.Math.PI / 2.0));
            rectangle2.Transform(MatrixD3.Translation(-0.15, depth / 2.0, 0.15));
            rectangle2.Transform(MatrixD3.Rotation(Vector3.E2, AngleHelper.DegreeToRadian(70.0)));

            var supportCylinder = new Cylinder(10.0 * MathConstants.MillimeterToMeterFactor, 110.0 * MathConstants.MillimeterToMeterFactor, true);
            // The quarter turn about X turns the support upright along Z. It is then placed at y =
            // 0.135 m and z = 0.435 m, spanning 0.38 to 0.49 m beyond the +Z face.
            supportCylinder.Transform(MatrixD3.Rotation(Vector3.E1, System.Math.PI / 2.0));
            var support = supportCylinder.Node3D(null);
            support.Transform(MatrixD3.Translation(0.0, (depth - 10.0 * MathConstants.MillimeterToMeterFactor) / 2.0, (height + 110.0 * MathConstants.MillimeterToMeterFactor) / 2.0));

            // The body is added first here too, so it stays Children[0].
            groupNode.Children.Add(topAndBotton);
            groupNode.Children.Add(topAndBottonManipulationSpace);
            groupNode.Children.Add(port2);
            groupNode.Children.Add(port4);
            groupNode.Children.Add(port3);
            groupNode.Children.Add(port1);
            groupNode.Children.Add(rectangle);
            groupNode.Children.Add(rectangle2);
            groupNode.Children.Add(support);
        }

        // This compares with the enum's default value, not with a named member.
        if (specification.Construction == default(Construction))
        {
            // The same 5 degree rotation about X is applied to the group and to all four port
            // orientations below, so the recorded port points stay on the tilted ports. The two
            // must change together.
            groupNode.Transform(MatrixD3.Rotation(Vector3.E1, AngleHelper.DegreeToRadian(5.0)));
            // Wrapping keeps the tilt on the inner group, and the returned node becomes a new
            // outer group holding it.
            groupNode = new GroupNode(groupNode);
            (data.AirInletInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] as PortOrientation<Vector3>).Transform(MatrixD3.Rotation(Vector3.E1, AngleHelper.DegreeToRadian(5.0)));
            (data.AirInletOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] as PortOrientation<Vector3>).Transform(MatrixD3.Rotation(Vector3.E1, AngleHelper.DegreeToRadian(5.0)));
            (data.AirExhaustInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] as PortOrientation<Vector3>).Transform(MatrixD3.Rotation(Vector3.E1, AngleHelper.DegreeToRadian(5.0)));
            (data.AirExhaustOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] as PortOrientation<Vector3>).Transform(MatrixD3.Rotation(Vector3.E1, AngleHelper.DegreeToRadian(5.0)));
        }

        // This is called last, after any tilt, so it sees the final port orientations and the node
        // that is returned. The height passed is 0.76 m in both layouts.
        Helper.SetInletOutletBranchLinePoints(
            data.AirInletInputPortData,
            data.AirInletOutputPortData,
            data.AirExhaustInputPortData,
            data.AirExhaustOutputPortData,
            groupNode,
            height);
        // When the tilt applied, this is the outer wrapper rather than the group built in the
        // branches.
        return groupNode;
    }
}
