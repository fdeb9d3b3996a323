/*
 * Builds the 3D scene for a Duovent device from its specification data and records where each air
 * port sits and which way it faces. CreateNode assembles a root group. The group holds the device
 * body, made of a main cuboid and two half-width cuboids behind it, plus clearance boxes, four
 * port cylinders and four feet. The layout branches on construction (horizontal or vertical) and
 * on flange configuration. While doing so, it writes a port position and normal into each port
 * data object of the specification. AddDimensionsData later hands these same port data objects,
 * together with the built scene node, to Helper to produce dimension data.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;

namespace AlvoNor.Products.G3.Duovent;

/// <summary>
/// Model 3D Factory for Duovent devices.
/// </summary>
public class Model3DFactory: LorsaRa.Products.Model3DFactory
{
    /// <inheritdoc />
    public Model3DFactory(Specification specification) : base(specification, true)
    {
    }

    /// <inheritdoc />
    protected override ISceneNode<Vector3> CreateNode()
    {
        // Returns default, which is null for this interface type, when the specification is not
        // the Duovent Specification, or below when it carries no data; no geometry is built then.
        if (Specification is not Specification spec)
        {
            return default;
        }

        var data = spec.Data;

        if (data is null)
        {
            return default;
        }

        var node = new GroupNode();

        // Any construction other than Vertical takes the horizontal description here; unknown
        // constructions are only rejected by the check below, after this selection.
        var descr = spec.Construction == Construction.Vertical
            ? data.ShapeDescription.VerticalShapeDescription
            : data.ShapeDescription.HorizontalShapeDesription;

        // Wall or base thickness shared by the port height formula and the feet geometry.
        const double thickness = 0.1;

        if (spec.Construction == Construction.Vertical)
        {
            // The vertical port switch further down handles configurations 1 to 6 only, so 7 and 8
            // are refused here before any node is built.
            if (spec.FlangeConfiguration == TypeOfFlangeConfiguration._7
                || spec.FlangeConfiguration == TypeOfFlangeConfiguration._8)
            {
                throw new NotSupportedException("Current flange configuration is not supported for vertical construction.");
            }
        }
        else if (spec.Construction != Construction.Vertical && spec.Construction != Construction.Horizontal)
        {
            throw new NotSupportedException("Current construction type is not supported.");
        }

        // The main body is C wide along x, A high along y and N deep along z, matching the offsets
        // below, which use C along x and A along y.
        var mainCuboid = new Cuboid(new Size3(descr.C, descr.A, descr.N));
        // The rear part is split into two equal halves of depth M: halved across x for horizontal,
        // across y for vertical. One cuboid instance is shared by both nodes.
        var boundingBoxCuboid = spec.Construction == Construction.Horizontal
            ? new Cuboid(new Size3(descr.C / 2, descr.A, descr.M))
            : new Cuboid(new Size3(descr.C, descr.A / 2, descr.M));

        var mainNode = Helper.Node3D(mainCuboid);
        var boundingBoxNode1 = Helper.Node3D(boundingBoxCuboid);
        // The z offset (N+M)/2 places each M-deep half directly behind the main body's back face.
        // Example: C=1.0, N=0.6, M=0.2 puts the first horizontal half centred at x=0.25, z=0.4,
        // spanning z 0.3 to 0.5.
        var translation1 = spec.Construction == Construction.Horizontal
            ? new Vector3(descr.C / 4, 0, (descr.N + descr.M) / 2)
            : new Vector3(0, descr.A / 4, (descr.N + descr.M) / 2);
        boundingBoxNode1.Transform(MatrixD3.Translation(translation1));

        var boundingBoxNode2 = Helper.Node3D(boundingBoxCuboid);
        // Mirror of translation1 with a negated x (or y) offset, so the two halves together cover
        // the full width C (or height A).
        var translation2 = spec.Construction == Construction.Horizontal
            ? new Vector3(descr.C / -4, 0, (descr.N + descr.M) / 2)
            : new Vector3(0, descr.A / -4, (descr.N + descr.M) / 2);
        boundingBoxNode2.Transform(MatrixD3.Translation(translation2));

        var deviceNode = new GroupNode();
        deviceNode.Children.Add(mainNode);
        deviceNode.Children.Add(boundingBoxNode2);
        deviceNode.Children.Add(boundingBoxNode1);

        // Shifting by -M/2 centres the combined depth N+M on z=0. With N=0.6 and M=0.2, the body
        // spans z -0.4 to 0.4 instead of -0.3 to 0.5.
        deviceNode.Transform(MatrixD3.Translation(new Vector3(0, 0, descr.M / -2)));

        // Only the device group is tagged with Helper.BoundingBoxGroup; clearance boxes, ports and
        // feet are added to the root node instead, outside this group.
        Helper.SetBoundingBoxDimesionsGroup(deviceNode, Helper.BoundingBoxGroup);
        node.Children.Add(deviceNode);

        if (spec.Construction == Construction.Horizontal)
        {
            // The top clearance box sits on the top face at y=(A+D)/2, and its z offset (B-E)/2
            // aligns its far face with z=B/2. Example: A=1.2 and D=0.6 give y=0.9.
            var manipulation = data.ShapeDescription.HorizontalManipulationShape;

            var topManipulationNode = Helper.Node3D(new Cuboid(new Size3(manipulation.F, manipulation.D, manipulation.E)));
            topManipulationNode.Transform(MatrixD3.Translation(new Vector3(0, (descr.A + manipulation.D) / 2, (descr.B - manipulation.E) / 2)));
            topManipulationNode.Layer = Helper.CreateManipulationSpaceLayer();
            topManipulationNode.Material = Helper.CreateManipulationSpaceMaterial();

            // One side cuboid serves both sides; the x offsets ±(C+manipulation.C)/2 put each box
            // flush against a side face, both lowered by 0.05.
            var sideManipulationCuboid = new Cuboid(new Size3(manipulation.C, manipulation.A, manipulation.B));

            var leftManipulationNode = Helper.Node3D(sideManipulationCuboid);
            leftManipulationNode.Transform(MatrixD3.Translation(new Vector3((descr.C + manipulation.C) / -2, -0.05, 0)));
            leftManipulationNode.Layer = Helper.CreateManipulationSpaceLayer();
            leftManipulationNode.Material = Helper.CreateManipulationSpaceMaterial();

            var rightManipulationNode = Helper.Node3D(sideManipulationCuboid);
            rightManipulationNode.Transform(MatrixD3.Translation(new Vector3((descr.C + manipulation.C) / 2, -0.05, 0)));
            rightManipulationNode.Layer = Helper.CreateManipulationSpaceLayer();
            rightManipulationNode.Material = Helper.CreateManipulationSpaceMaterial();

            node.Children.Add(topManipulationNode);
            node.Children.Add(leftManipulationNode);
            node.Children.Add(rightManipulationNode);
        }
        else
        {
            // Vertical units get a fixed 0.4-wide left clearance, while the right side uses the
            // width from the manipulation shape.
            var manipulation = data.ShapeDescription.VerticalManipulationShape;

            var leftManipulationNode = Helper.Node3D(new Cuboid(new Size3(0.4, manipulation.A, manipulation.B)));
            leftManipulationNode.Transform(MatrixD3.Translation(new Vector3((descr.C + 0.4) / -2, -0.05, 0)));
            leftManipulationNode.Layer = Helper.CreateManipulationSpaceLayer();
            leftManipulationNode.Material = Helper.CreateManipulationSpaceMaterial();

            var rightManipulationNode = Helper.Node3D(new Cuboid(new Size3(manipulation.C, manipulation.A, manipulation.B)));
            rightManipulationNode.Transform(MatrixD3.Translation(new Vector3((descr.C + manipulation.C) / 2, -0.05, 0)));
            rightManipulationNode.Layer = Helper.CreateManipulationSpaceLayer();
            rightManipulationNode.Material = Helper.CreateManipulationSpaceMaterial();

            node.Children.Add(leftManipulationNode);
            node.Children.Add(rightManipulationNode);
        }

        // Port cylinders are this long. dy and ty centre them half a length outside the faces at
        // z=-B/2 and z=+B/2. Example: B=0.8 gives dy=-0.4225 and ty=0.4225.
        const double portWidth = 0.045;

        double dy = (descr.B + portWidth) / -2;
        double ty = (descr.B + portWidth) / 2;

        var portCylinder0 = new Cylinder(new Size2(descr.O, descr.O), portWidth, true);

        // p1l and p2l will hold the outer end points of the two ports on the -z face, and p1a and
        // p2a those of the other two ports. The switches copy them into p1p, p2p, p1b and p2b for
        // the four port data entries, with n1 to n4 as their normals. Any value not assigned stays
        // zero.
        var p1a = Vector3.Zero;
        var p1b = Vector3.Zero;
        var p1p = Vector3.Zero;
        var p1l = Vector3.Zero;

        var p2a = Vector3.Zero;
        var p2b = Vector3.Zero;
        var p2p = Vector3.Zero;
        var p2l = Vector3.Zero;

        var n1 = Vector3.Zero;
        var n2 = Vector3.Zero;
        var n3 = Vector3.Zero;
        var n4 = Vector3.Zero;

        // A quarter turn about x takes the cylinder axis from y to z, so these ports stick out of
        // a z face. Unrotated cylinders stay along y and are the ones placed on the top face at
        // y=(A+portWidth)/2.
        var cyl1 = Helper.Node3D(portCylinder0);
        cyl1.Transform(MatrixD3.Rotation(Vector3.E1, Math.PI / 2));

        var cyl2 = Helper.Node3D(portCylinder0);
        cyl2.Transform(MatrixD3.Rotation(Vector3.E1, Math.PI / 2));

        var cyl3 = Helper.Node3D(portCylinder0);
        var cyl4 = Helper.Node3D(portCylinder0);

        if (spec.Construction == Construction.Horizontal)
        {
            // Horizontal ports sit at x=±P/2, and the y formula measures E up from thickness below
            // the bottom face. Example: A=1.2 and E=0.3 give y=-0.6-0.1+0.3=-0.4.
            double x1 = descr.P / 2;
            double x0 = -x1;

            double yInOuter = -descr.A / 2 - thickness + descr.E;

            cyl1.Transform(MatrixD3.Translation(new Vector3(x0, yInOuter, dy)));
            cyl2.Transform(MatrixD3.Translation(new Vector3(x1, yInOuter, dy)));

            // The end points are shifted a further half port width outward from the cylinder
            // centres, giving the point on each port's outer face.
            p1l = new Vector3(x0, yInOuter, dy - portWidth / 2);
            p2l = new Vector3(x1, yInOuter, dy - portWidth / 2);

            ITransformation<Vector3, double> translationOuter = null, translationInner = null;

            // Positions the +z-side cylinders: configurations 1 to 3 put both on the +z face, 4
            // and 5 put the outer one there and the inner one on top, and 6 to 8 put both on top,
            // moved M/2 back toward the body.
            switch (spec.FlangeConfiguration)
            {
                case TypeOfFlangeConfiguration._1:
                case TypeOfFlangeConfiguration._2:
                case TypeOfFlangeConfiguration._3:
                    cyl3.Transform(MatrixD3.Rotation(Vector3.E1, Math.PI / 2));
                    cyl4.Transform(MatrixD3.Rotation(Vector3.E1, Math.PI / 2));

                    translationOuter = MatrixD3.Translation(new Vector3(x0, yInOuter, ty));
                    translationInner = MatrixD3.Translation(new Vector3(x1, yInOuter, ty));

                    p1a = new Vector3(x0, yInOuter, ty + portWidth / 2);
                    p2a = new Vector3(x1, yInOuter, ty + portWidth / 2);
                    break;

                case TypeOfFlangeConfiguration._4:
                case TypeOfFlangeConfiguration._5:
                    cyl3.Transform(MatrixD3.Rotation(Vector3.E1, Math.PI / 2));

                    translationOuter = MatrixD3.Translation(new Vector3(x0, yInOuter, ty));
                    translationInner = MatrixD3.Translation(new Vector3(x1, (descr.A + portWidth) / 2, ty - descr.M / 2));

                    p1a = new Vector3(x0, yInOuter, ty + portWidth / 2);
                    p2a = new Vector3(x1, descr.A / 2 + portWidth, ty - descr.M / 2);
                    break;

                case TypeOfFlangeConfiguration._6:
                case TypeOfFlangeConfiguration._7:
                case TypeOfFlangeConfiguration._8:
                    translationOuter = MatrixD3.Translation(new Vector3(x0, (descr.A + portWidth) / 2, ty - descr.M / 2));
                    translationInner = MatrixD3.Translation(new Vector3(x1, (descr.A + portWidth) / 2, ty - descr.M / 2));

                    p1a = new Vector3(x0, descr.A / 2 + portWidth, ty - descr.M / 2);
                    p2a = new Vector3(x1, descr.A / 2 + portWidth, ty - descr.M / 2);
                    break;
            }

            // Assigns the computed end points to the inlet and exhaust, input and output ports,
            // with a normal for each. E3 and -E3 point along ±z, and E2 points up along +y for
            // ports on the top face.
            switch (spec.FlangeConfiguration)
            {
                case TypeOfFlangeConfiguration._1:
                    n1 = n2 = n3 = n4 = Vector3.E3;
                    p1p = p1l;
                    p2p = p2a;
                    p1b = p2l;
                    p2b = p1a;
                    break;

                case TypeOfFlangeConfiguration._2:
                    n4 = n1 = n2 = n3 = -Vector3.E3;
                    p1p = p2a;
                    p2p = p1l;
                    p1b = p1a;
                    p2b = p2l;
                    break;

                case TypeOfFlangeConfiguration._3:
                    n1 = n2 = Vector3.E3;
                    n3 = n4 = -Vector3.E3;
                    p1p = p1l;
                    p2p = p2a;
                    p1b = p1a;
                    p2b = p2l;
                    break;

                case TypeOfFlangeConfiguration._4:
                    n1 = Vector3.E3;
                    n2 = Vector3.E2;
                    n3 = n4 = -Vector3.E3;
                    p1p = p1l;
                    p2p = p2a;
                    p1b = p1a;
                    p2b = p2l;
                    break;

                case TypeOfFlangeConfiguration._5:
                    n1 = n4 = Vector3.E3;
                    n3 = Vector3.E3;
                    n2 = Vector3.E2;
                    p1p = p1l;
                    p2p = p2a;
                    p1b = p2l;
                    p2b = p1a;
                    break;

                case TypeOfFlangeConfiguration._6:
                    n1 = Vector3.E3;
                    n4 = -Vector3.E3;
                    n3 = -Vector3.E2;
                    n2 = Vector3.E2;
                    p1p = p1l;
                    p2p = p2a;
                    p1b = p1a;
                    p2b = p2l;
                    break;

                case TypeOfFlangeConfiguration._7:
                    n4 = n2 = -Vector3.E3;
                    n1 = n3 = -Vector3.E2;
                    p1p = p2a;
                    p2p = p1l;
                    p1b = p1a;
                    p2b = p2l;
                    break;

                case TypeOfFlangeConfiguration._8:
                    n1 = n3 = Vector3.E3;
                    n2 = n4 = Vector3.E2;
                    p1p = p1l;
                    p2p = p2a;
                    p1b = p2l;
                    p2b = p1a;
                    break;
            }

            // Translations are applied after the rotations set above, so each cylinder is turned
            // about its own centre before being moved. Reversing the order would swing it around
            // the origin.
            cyl3.Transform(translationOuter);
            cyl4.Transform(translationInner);
        }
        else if (spec.Construction == Construction.Vertical)
        {
            // Vertical ports are centred at x=0 and stacked in y, with the inner port raised by F
            // above the outer one.
            double x = 0;
            double yInOuter = -descr.A / 2 - thickness + descr.E;
            double yInInner = yInOuter + descr.F;

            p1l = new Vector3(x, yInOuter, dy - portWidth / 2);
            p2l = new Vector3(x, yInInner, dy - portWidth / 2);

            cyl1.Transform(MatrixD3.Translation(new Vector3(x, yInOuter, dy)));
            cyl2.Transform(MatrixD3.Translation(new Vector3(x, yInInner, dy)));
            cyl3.Transform(MatrixD3.Rotation(Vector3.E1, Math.PI / 2));
            cyl3.Transform(MatrixD3.Translation(new Vector3(x, yInOuter, ty)));

            p1a = new Vector3(x, yInOuter, ty + portWidth / 2);

            // For configurations 4 and 5 the second +z-side port goes on the top face, A/4 back
            // from the +z port plane, and its cylinder stays unrotated along y. Otherwise it
            // mirrors the outer port on the +z face.
            if (spec.FlangeConfiguration == TypeOfFlangeConfiguration._4
                || spec.FlangeConfiguration == TypeOfFlangeConfiguration._5)
            {
                p2a = new Vector3(x, descr.A / 2 + portWidth, ty - descr.A / 4);
            }
            else
            {
                cyl4.Transform(MatrixD3.Rotation(Vector3.E1, Math.PI / 2));
                p2a = new Vector3(x, yInInner, ty + portWidth / 2);
            }

            MatrixD3 translation = spec.FlangeConfiguration == TypeOfFlangeConfiguration._4
                                   || spec.FlangeConfiguration == TypeOfFlangeConfiguration._5
                                       ? MatrixD3.Translation(new Vector3(x, (descr.A + portWidth) / 2, ty - descr.A / 4))
                                       : MatrixD3.Translation(new Vector3(x, yInInner, ty));

            cyl4.Transform(translation);

            // Same pairing of end points and normals as in the horizontal branch, but with the
            // vertical layout's own assignment for configurations 1 to 6.
            switch (spec.FlangeConfiguration)
            {
                case TypeOfFlangeConfiguration._1:
                    n1 = -Vector3.E3;
                    n4 = Vector3.E3;
                    n2 = -Vector3.E3;
                    n3 = Vector3.E3;
                    p1p = p2a;
                    p2p = p1l;
                    p1b = p2l;
                    p2b = p1a;
                    break;

                case TypeOfFlangeConfiguration._2:
                    n3 = -Vector3.E3;
                    n2 = Vector3.E3;
                    n4 = -Vector3.E3;
                    n1 = Vector3.E3;
                    p1p = p1l;
                    p2p = p2a;
                    p1b = p1a;
                    p2b = p2l;
                    break;

                case TypeOfFlangeConfiguration._3:
                    n1 = Vector3.E3;
                    n2 = Vector3.E3;
                    n4 = Vector3.E3;
                    n3 = Vector3.E3;
                    p1p = p1l;
                    p2p = p2a;
                    p1b = p2l;
                    p2b = p1a;
                    break;

                case TypeOfFlangeConfiguration._4:
                    n1 = Vector3.E3;
                    n2 = Vector3.E2;
                    n4 = Vector3.E3;
                    n3 = Vector3.E3;
                    p1p = p1l;
                    p2p = p2a;
                    p1b = p2l;
                    p2b = p1a;
                    break;

                case TypeOfFlangeConfiguration._5:
                    n3 = -Vector3.E3;
                    n2 = Vector3.E2;
                    n4 = -Vector3.E3;
                    n1 = Vector3.E3;
                    p1p = p1l;
                    p2p = p2a;
                    p1b = p1a;
                    p2b = p2l;
                    break;

                case TypeOfFlangeConfiguration._6:
                    n4 = -Vector3.E3;
                    n3 = -Vector3.E3;
                    n2 = -Vector3.E3;
                    n1 = -Vector3.E3;
                    p1p = p2a;
                    p2p = p1l;
                    p1b = p1a;
                    p2b = p2l;
                    break;
            }
        }

        // These assignments write into the specification's port dictionaries, replacing any value
        // left by an earlier call. The roof mount point is the centre of the top face, facing +y.
        data.RoofMountPointPortData.AditionalPortProperties[Helper.Appearance3DModelPortDataProperty] =
            new PortOrientation<Vector3>(new Vector3(0, descr.A / 2, 0), Vector3.E2);

        // Each port's orientation combines the end point and normal picked by the flange switch.
        // Both stay zero for any configuration the switch does not handle.
        data.AirInletInputPortData.AditionalPortProperties[Helper.Appearance3DModelPortDataProperty] =
            new PortOrientation<Vector3>(p1p, n1);
        data.AirInletOutputPortData.AditionalPortProperties[Helper.Appearance3DModelPortDataProperty] =
            new PortOrientation<Vector3>(p2p, n2);

        data.AirExhaustInputPortData.AditionalPortProperties[Helper.Appearance3DModelPortDataProperty] =
            new PortOrientation<Vector3>(p1b, n3);
        data.AirExhaustOutputPortData.AditionalPortProperties[Helper.Appearance3DModelPortDataProperty] =
            new PortOrientation<Vector3>(p2b, n4);

        node.Children.Add(cyl1);
        node.Children.Add(cyl2);
        node.Children.Add(cyl3);
        node.Children.Add(cyl4);

        // One feet geometry is shared by four nodes. The rotations about y of 0, π, π/2 and 3π/2
        // turn each copy to face its own corner.
        var feetGeometry = Helper.CreateFeetGeometry(thickness, 0.045);

        var foot1 = Helper.Node3D(feetGeometry);
        var foot2 = Helper.Node3D(feetGeometry);
        foot2.Transform(MatrixD3.Rotation(Vector3.E2, Math.PI));
        var foot3 = Helper.Node3D(feetGeometry);
        foot3.Transform(MatrixD3.Rotation(Vector3.E2, Math.PI / 2));
        var foot4 = Helper.Node3D(feetGeometry);
        foot4.Transform(MatrixD3.Rotation(Vector3.E2, 3 * Math.PI / 2));

        double x1FeetGeometry = descr.C / 2;
        double yFeetGeometry = descr.A / 2;
        double zFeetGeometry = descr.B / 2;

        // The feet are moved after rotation to the four bottom corners (±C/2, -A/2, ±B/2).
        foot4.Transform(MatrixD3.Translation(new Vector3(-x1FeetGeometry, -yFeetGeometry, -zFeetGeometry)));
        foot2.Transform(MatrixD3.Translation(new Vector3(x1FeetGeometry, -yFeetGeometry, -zFeetGeometry)));
        foot1.Transform(MatrixD3.Translation(new Vector3(-x1FeetGeometry, -yFeetGeometry, zFeetGeometry)));
        foot3.Transform(MatrixD3.Translation(new Vector3(x1FeetGeometry, -yFeetGeometry, zFeetGeometry)));

        node.Children.Add(foot4);
        node.Children.Add(foot1);
        node.Children.Add(foot3);
        node.Children.Add(foot2);

        return node;
    }

    /// <inheritdoc />
    public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
    {
        // Base dimension data is added first; the port and bounding-box dimensions below are then
        // built into a fresh list and set on the node in one call.
        base.AddDimensionsData(sceneNode);

        var specification = Specification.Data as Data;
        // Corner points of the main box, read from the scene node, are the reference that each
        // port dimension is measured against.
        var mainVertexArray = Helper.MainBoxCorners(sceneNode);

        var dimensions = new List<LorsaRa.Modelling.Dimensions.IDimensionData<Vector3>>();
        // The boolean is true for the two input ports and false for the two outputs.
        var portDimensions = new List<PortDimensionData>
        {
            Helper.CreatePortDimensionData(specification.AirInletInputPortData, true, mainVertexArray),
            Helper.CreatePortDimensionData(specification.AirInletOutputPortData, false, mainVertexArray),
            Helper.CreatePortDimensionData(specification.AirExhaustInputPortData, true, mainVertexArray),
            Helper.CreatePortDimensionData(specification.AirExhaustOutputPortData, false, mainVertexArray)
        };
        // The second of the three value delegates is the ellipse variant; the first and third both
        // use the plain value delegate.
        Helper.AddPortsDimensionsData(
            dimensions,
            portDimensions,
            value => Helper.ValueDelegate(value),
            value => Helper.EllipseValueDelegate(value),
            value => Helper.ValueDelegate(value));
        // Bounding-box dimensions are appended to the same list as the port dimensions before the
        // whole list is assigned to the node.
        Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensions, true, true, true);
        sceneNode.SetDimensionData(dimensions);
    }
}
