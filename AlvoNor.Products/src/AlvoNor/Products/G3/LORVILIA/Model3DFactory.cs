/*
 * Builds a 3D scene model of a unit from its specification data and adds dimension annotations to
 * it. CreateNode reads the shape description and uses Construction to choose a horizontal or
 * vertical build. Either way it assembles one group node holding a body cuboid, a service space
 * cuboid against the body's -X face, four connection nodes and four feet. It also writes each
 * connection's point and direction into the matching port data's additional properties; the
 * horizontal build writes the roof mount point as well. AddDimensionsData works on the same four
 * port data objects, turns them into port dimensions, adds bounding-box dimensions and stores the
 * list on the scene node.
 */
using System;
using System.Collections.Generic;

namespace AlvoNor.Products.G3.LORVILIA
{
  /// <inheritdoc />
public class Model3DFactory : LorsaRa.Products.Model3DFactory
  {
    /// <inheritdoc />
    public Model3DFactory(Specification specification) : base(specification, true)
    {
    }

    /// <inheritdoc />
    public override void AddDimensionsData(
      LorsaRa.Modelling.Scene.Nodes.ISceneNode<LorsaRa.Math.LinearAlgebra.Vector3> sceneNode)
    {
      // The base class adds its dimension data first. This override then builds its own list and
      // hands it to the scene node at the end.
      base.AddDimensionsData(sceneNode);
      // The specification's Data must be this product's Data type. Otherwise the as-cast yields
      // null, and reading the first port data below throws a NullReferenceException.
      Data data = this.Specification.Data as Data;
      // The main box corners are computed once from the scene node and passed to each of the four
      // port dimension entries.
      LorsaRa.Math.LinearAlgebra.Vector3[] mainBoxCorners = Helper.MainBoxCorners(sceneNode);
      List<LorsaRa.Modelling.Dimensions.IDimensionData<LorsaRa.Math.LinearAlgebra.Vector3>> dimDataList = new List<LorsaRa.Modelling.Dimensions.IDimensionData<LorsaRa.Math.LinearAlgebra.Vector3>>();
      // The flag is true for the two input ports and false for the two output ports. It alternates
      // through inlet input, inlet output, exhaust input and exhaust output.
      List<PortDimensionData> portDimensionsData = new List<PortDimensionData>()
      {
        Helper.CreatePortDimensionData(data.AirInletInputPortData, true, mainBoxCorners),
        Helper.CreatePortDimensionData(data.AirInletOutputPortData, false, mainBoxCorners),
        Helper.CreatePortDimensionData(data.AirExhaustInputPortData, true, mainBoxCorners),
        Helper.CreatePortDimensionData(data.AirExhaustOutputPortData, false, mainBoxCorners)
      };
      // Plain and rectangular port values share Helper.ValueDelegate. Only elliptical values use a
      // separate formatter.
      Func<double, string> fieldValue = Helper.ValueDelegate;
      Func<double, string> ellipseFieldValue = Helper.EllipseValueDelegate;
      Func<double, string> rectFieldValue = Helper.ValueDelegate;
      // No tolerance text is supplied to the port dimensions.
      string unitTolTextGetter = null;
      // Port dimensions go into dimDataList first. The bounding-box dimensions from the next call
      // are appended after them.
      Helper.AddPortsDimensionsData(dimDataList, portDimensionsData, fieldValue, ellipseFieldValue, rectFieldValue, unitTolTextGetter);
      Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimDataList, true, true, true);
      // The combined list of port and bounding-box dimensions is set on the scene node in a single
      // call.
      LorsaRa.Modelling.Scene.Nodes.Helper.SetDimensionData<LorsaRa.Math.LinearAlgebra.Vector3>(sceneNode, dimDataList);
    }

    /// <inheritdoc />
    protected override LorsaRa.Modelling.Scene.Nodes.ISceneNode<LorsaRa.Math.LinearAlgebra.Vector3> CreateNode()
    {
      // The pattern match fails when the specification is not this namespace's Specification type.
      // The caller then gets null and no node is built.
      if (!(this.Specification is Specification specification))
        return null;
      Data data = specification.Data;
      // Without shape data nothing can be sized, so the method again returns null.
      if (data == null)
        return null;
      // Every part built below becomes a child of this group, which is the node returned at the
      // end.
      LorsaRa.Modelling.Scene.Nodes.D3.GroupNode unitNode = new LorsaRa.Modelling.Scene.Nodes.D3.GroupNode();
      // stubLength is the length of every round duct stub, and also the gap between a body face and the
      // recorded port point, so the port lies at the outer end of the stub.
      double stubLength = 0.1;
      // heightReduction is taken off the body height; the horizontal build also uses it to shift the
      // connection heights down.
      double heightReduction = 0.1;
      // Any Construction value other than Horizontal falls through to the vertical build.
      if (specification.Construction == Construction.Horizontal)
      {
        Data.HorizontalShape horizontalShape = data.ShapeDescription.HorizontalShape;
        // B sizes the body along X and A sizes it along Z. The cuboid is centred on the origin.
        double b = horizontalShape.B;
        // Body height is C less heightReduction. For example, C = 1.0 gives height 0.9, so the body spans y =
        // -0.45 to 0.45.
        double height = horizontalShape.C - heightReduction;
        double a = horizontalShape.A;
        double x = 0.0;
        // x is the service space width, a fixed total per unit size less the body width B. For
        // example, UnitSize 2500 with B = 1.2 gives x = 0.6. A size not listed leaves x at 0, so
        // the service space has no width.
        switch (specification.UnitSize)
        {
          case 1300:
            x = 1.45 - b;
            break;
          case 1900:
            x = 1.5 - b;
            break;
          case 2500:
            x = 1.8 - b;
            break;
          case 3500:
            x = 2.1 - b;
            break;
          case 6000:
            x = 2.515 - b;
            break;
          case 8000:
            x = 3.015 - b;
            break;
        }
        // The inlet pair sits at height G, measured from -C/2 - heightReduction. For example, C = 1.0 and G =
        // 0.3 give inletY = -0.5 - 0.1 + 0.3 = -0.3.
        double inletY = (-horizontalShape.C / 2.0 - heightReduction) + horizontalShape.G;
        // The exhaust pair uses H from the same base as inletY. For example, C = 1.0 and H = 0.7
        // give -0.6 + 0.7 = 0.1. Large units overwrite this value in their branch.
        double exhaustY = (-horizontalShape.C / 2.0 - heightReduction) + horizontalShape.H;
        // top is the -Z face and bottom the +Z face. For example, A = 0.8 gives top = -0.4 and
        // bottom = 0.4.
        double top = -a / 2.0;
        double bottom = -top;
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid> bodyNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid>(new LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid(new LorsaRa.Math.LinearAlgebra.Size3(b, height, a)), null);
        Helper.SetBoundingBoxDimesionsGroup(bodyNode, Helper.BoundingBoxGroup);
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid> serviceSpaceNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid>(new LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid(new LorsaRa.Math.LinearAlgebra.Size3(x, height, a)), null);
        // Shifting the service space by -(x + b)/2 puts its +X face on the body's -X face. For
        // example, b = 1.2 and x = 0.6 give a centre of -0.9 and a span from -1.2 to -0.6.
        serviceSpaceNode.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(-(x + b) / 2.0, 0.0, 0.0)));
        // The service space gets its own layer and material, so it is kept apart from the body's
        // appearance.
        serviceSpaceNode.Layer = Helper.CreateManipulationSpaceLayer();
        serviceSpaceNode.Material = Helper.CreateManipulationSpaceMaterial();
        // The roof mount point is the centre of the body's top face, y = height/2, and it points
        // along +Y.
        data.RoofMountPointPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, height / 2.0, 0.0), LorsaRa.Math.LinearAlgebra.Vector3.E2);
        LorsaRa.Modelling.Scene.Nodes.IGeometryNode<LorsaRa.Math.LinearAlgebra.Vector3> inletInputNode;
        LorsaRa.Modelling.Scene.Nodes.IGeometryNode<LorsaRa.Math.LinearAlgebra.Vector3> inletOutputNode;
        LorsaRa.Modelling.Scene.Nodes.IGeometryNode<LorsaRa.Math.LinearAlgebra.Vector3> exhaustInputNode;
        LorsaRa.Modelling.Scene.Nodes.IGeometryNode<LorsaRa.Math.LinearAlgebra.Vector3> exhaustOutputNode;
        // Units below size 6000 get round duct stubs. Size 6000 and above get flat rectangular
        // openings instead.
        if (specification.UnitSize < 6000)
        {
          // The stub's diameter is D in both directions and its length is stubLength.
          LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder cylinder = new LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder(new LorsaRa.Math.LinearAlgebra.Size2(horizontalShape.D, horizontalShape.D), stubLength, true);
          // The vertical build stands this same cylinder upright without rotating it. Turning it a
          // quarter turn about X lays its axis along Z, so the stubs stick out of the ±Z faces.
          cylinder.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E1, Math.PI / 2.0));
          inletInputNode = new LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder>(cylinder);
          // The centre is set half a stub length outside the face, so the stub runs from the face
          // to top - stubLength, where the port point is recorded.
          inletInputNode.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, inletY, top - stubLength / 2.0)));
          // The inlet input and exhaust output stubs sit on the -Z face. The inlet output and
          // exhaust input stubs sit on the +Z face.
          inletOutputNode = new LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder>(cylinder);
          inletOutputNode.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, inletY, bottom + stubLength / 2.0)));
          exhaustInputNode = new LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder>(cylinder);
          exhaustInputNode.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, exhaustY, bottom + stubLength / 2.0)));
          exhaustOutputNode = new LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder>(cylinder);
          exhaustOutputNode.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, exhaustY, top - stubLength / 2.0)));
          // Both inlet ports point along +Z and both exhaust ports along -Z. This holds whichever
          // face each port sits on.
          data.AirInletInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, inletY, top - stubLength), LorsaRa.Math.LinearAlgebra.Vector3.E3);
          data.AirInletOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, inletY, bottom + stubLength), LorsaRa.Math.LinearAlgebra.Vector3.E3);
          data.AirExhaustInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, exhaustY, bottom + stubLength), LorsaRa.Math.LinearAlgebra.Vector3.E3Negated);
          data.AirExhaustOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, exhaustY, top - stubLength), LorsaRa.Math.LinearAlgebra.Vector3.E3Negated);
        }
        else
        {
          // The opening centre is F plus half the opening height I, from the same base as inletY.
          // For example, C = 1.0, F = 0.2 and I = 0.4 give -0.6 + 0.2 + 0.2 = -0.2.
          double inletOpeningY = (-horizontalShape.C / 2.0 - heightReduction) + horizontalShape.F + horizontalShape.I / 2.0;
          // For openings, the exhaust centre is H plus half the opening height, replacing the
          // value set earlier. For example, C = 1.0, H = 0.7 and I = 0.4 give -0.6 + 0.7 + 0.2 =
          // 0.3.
          exhaustY = (-horizontalShape.C / 2.0 - heightReduction) + horizontalShape.H + horizontalShape.I / 2.0;
          LorsaRa.Math.LinearAlgebra.Geometry.D3.Rectangle zxGeometry = new LorsaRa.Math.LinearAlgebra.Geometry.D3.Rectangle(new LorsaRa.Math.LinearAlgebra.Size2(horizontalShape.J, horizontalShape.I));
          inletInputNode = new LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Rectangle>(zxGeometry);
          inletInputNode.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, inletOpeningY, top)));
          inletOutputNode = new LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Rectangle>(zxGeometry);
          inletOutputNode.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, inletOpeningY, bottom)));
          exhaustInputNode = new LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Rectangle>(zxGeometry);
          exhaustInputNode.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, exhaustY, bottom)));
          exhaustOutputNode = new LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Rectangle>(zxGeometry);
          exhaustOutputNode.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, exhaustY, top)));
          // The port points still lie one stubLength outside the faces, although this branch draws
          // no stubs. Directions and face assignment match the round-stub branch.
          data.AirInletInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, inletOpeningY, top - stubLength), LorsaRa.Math.LinearAlgebra.Vector3.E3);
          data.AirInletOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, inletOpeningY, bottom + stubLength), LorsaRa.Math.LinearAlgebra.Vector3.E3);
          data.AirExhaustInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, exhaustY, bottom + stubLength), LorsaRa.Math.LinearAlgebra.Vector3.E3Negated);
          data.AirExhaustOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, exhaustY, top - stubLength), LorsaRa.Math.LinearAlgebra.Vector3.E3Negated);
        }
        // feetInset insets each foot from the body's vertical edges.
        double feetInset = 0.022;
        // One feet geometry is built and reused for all four feet.
        LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector feetGeometry2 = Helper.CreateFeetGeometry2(0.152, 0.1, feetInset);
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector> foot1 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector>(feetGeometry2, null);
        // foot1 stands at the -X, -Z corner, inset by feetInset and level with the body's
        // underside, y = -height/2.
        foot1.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(b / -2.0 + feetInset, height / -2.0, a / -2.0 + feetInset)));
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector> foot2 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector>(feetGeometry2, null);
        // Each foot is rotated about Y before it is moved. Done the other way round, the rotation
        // would swing the foot about the origin instead of its own base. foot2 turns -90° and goes
        // to the +X, -Z corner.
        foot2.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, -(Math.PI / 2.0)));
        foot2.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(b / 2.0 - feetInset, height / -2.0, a / -2.0 + feetInset)));
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector> foot3 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector>(feetGeometry2, null);
        // foot3 turns 180° and goes to the +X, +Z corner.
        foot3.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, -Math.PI));
        foot3.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(b / 2.0 - feetInset, height / -2.0, a / 2.0 - feetInset)));
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector> foot4 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector>(feetGeometry2, null);
        // foot4 turns +90° and goes to the -X, +Z corner. The four turns face each foot the same
        // way relative to its corner.
        foot4.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, Math.PI / 2.0));
        foot4.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(b / -2.0 + feetInset, height / -2.0, a / 2.0 - feetInset)));
        // The feet form their own bounding-box group, apart from the body's group.
        Helper.SetBoundingBoxDimesionsGroup(foot1, Helper.FeetGroup);
        Helper.SetBoundingBoxDimesionsGroup(foot2, Helper.FeetGroup);
        Helper.SetBoundingBoxDimesionsGroup(foot3, Helper.FeetGroup);
        Helper.SetBoundingBoxDimesionsGroup(foot4, Helper.FeetGroup);
        // The children are added in a fixed order: body, service space, exhaust nodes, inlet
        // nodes, then feet 2, 4, 3 and 1.
        unitNode.Children.Add(bodyNode);
        unitNode.Children.Add(serviceSpaceNode);
        unitNode.Children.Add(exhaustInputNode);
        unitNode.Children.Add(exhaustOutputNode);
        unitNode.Children.Add(inletInputNode);
        unitNode.Children.Add(inletOutputNode);
        unitNode.Children.Add(foot2);
        unitNode.Children.Add(foot4);
        unitNode.Children.Add(foot3);
        unitNode.Children.Add(foot1);
        // The branch line points are generated from the four port data objects and the finished
        // group. The last argument is true when the specification has circulation or air mixing.
        Helper.GenerateInletOutletBranchLinePoints(data.AirInletInputPortData, data.AirInletOutputPortData, data.AirExhaustInputPortData, data.AirExhaustOutputPortData, unitNode, Helper.HasCirculation(specification) || Helper.HasAirMixing(specification));
      }
      else
      {
        Data.VerticalShape verticalShape = data.ShapeDescription.VerticalShape;
        // B sizes the body along X, length1 along Y and length2 (A) along Z.
        double b = verticalShape.B;
        // halfWidth is half the body width, which is the +X face coordinate.
        double halfWidth = b / 2.0;
        // In the vertical build, the body height is F less both heightReduction and one stubLength,
        // which leaves room for the stubs on the top face inside F.
        double length1 = verticalShape.F - heightReduction - stubLength;
        // For example, F = 1.2 gives length1 = 1.2 - 0.1 - 0.1 = 1.0.
        double length2 = verticalShape.A;
        // The connections are set in from the +X face. outerConnectionX is N in from that face, and innerConnectionX is a
        // further G in.
        double innerConnectionX = halfWidth - verticalShape.N - verticalShape.G;
        // x1 and x2 are aliases for the outer and inner connection X. For example, B = 1.2, N =
        // 0.1 and G = 0.3 give outer 0.5 and inner 0.2.
        double outerConnectionX = halfWidth - verticalShape.N;
        double x1 = outerConnectionX;
        double x2 = innerConnectionX;
        // stubCentreY places the stub centre half a stub length above the top face (length1/2). For
        // example, length1 = 1.0 and stubLength = 0.1 give 0.55.
        double stubCentreY = (length1 + stubLength) / 2.0;
        // The Z positions chain inward from the +Z face. Inlet output is O in, exhaust input a
        // further H, exhaust output a further I, and inlet input a further H. For example, A =
        // 1.6, O = 0.2, H = 0.3 and I = 0.4 give 0.6, 0.3, -0.1 and -0.4.
        double inletOutputZ = length2 / 2.0 - verticalShape.O;
        double exhaustInputZ = inletOutputZ - verticalShape.H;
        double exhaustOutputZ = exhaustInputZ - verticalShape.I;
        double inletInputZ = exhaustOutputZ - verticalShape.H;
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid> bodyNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid>(new LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid(new LorsaRa.Math.LinearAlgebra.Size3(b, length1, length2)), null);
        Helper.SetBoundingBoxDimesionsGroup(bodyNode, Helper.BoundingBoxGroup);
        // The service space width uses the same per-size table as the horizontal build. Unlisted
        // sizes give 0 here too.
        double x3 = 0.0;
        switch (specification.UnitSize)
        {
          case 1300:
            x3 = 1.45 - b;
            break;
          case 1900:
            x3 = 1.5 - b;
            break;
          case 2500:
            x3 = 1.8 - b;
            break;
          case 3500:
            x3 = 2.1 - b;
            break;
          case 6000:
            x3 = 2.515 - b;
            break;
          case 8000:
            x3 = 3.015 - b;
            break;
        }
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid> serviceSpaceNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid>(new LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid(new LorsaRa.Math.LinearAlgebra.Size3(x3, length1, length2)), null);
        // The same -(x3 + b)/2 shift sets the service space flush against the body's -X face.
        serviceSpaceNode.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(-(x3 + b) / 2.0, 0.0, 0.0)));
        serviceSpaceNode.Layer = Helper.CreateManipulationSpaceLayer();
        serviceSpaceNode.Material = Helper.CreateManipulationSpaceMaterial();
        // The cylinder keeps its default upright axis, so all four stubs stand on the top face.
        LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder cylinder = new LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder(new LorsaRa.Math.LinearAlgebra.Size2(verticalShape.D, verticalShape.D), stubLength, true);
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder> inletInputNode = new LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder>(cylinder);
        // The inlet input and exhaust input stubs sit on the inner X line. The inlet output and
        // exhaust output stubs sit on the outer line.
        inletInputNode.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(x2, stubCentreY, inletInputZ)));
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder> inletOutputNode = new LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder>(cylinder);
        inletOutputNode.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(outerConnectionX, stubCentreY, inletOutputZ)));
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder> exhaustInputNode = new LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder>(cylinder);
        exhaustInputNode.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(x2, stubCentreY, exhaustInputZ)));
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder> exhaustOutputNode = new LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder>(cylinder);
        exhaustOutputNode.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(x1, stubCentreY, exhaustOutputZ)));
        // stubTipY is the stub tip, length1/2 + stubLength, where all four port points are recorded.
        double stubTipY = stubCentreY + stubLength / 2.0;
        // Input ports point down along -Y into the unit, while output ports point up along +Y
        // (E2).
        data.AirInletInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(innerConnectionX, stubTipY, inletInputZ), new LorsaRa.Math.LinearAlgebra.Vector3(0.0, -1.0, 0.0));
        data.AirInletOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(outerConnectionX, stubTipY, inletOutputZ), LorsaRa.Math.LinearAlgebra.Vector3.E2);
        data.AirExhaustInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(x2, stubTipY, exhaustInputZ), new LorsaRa.Math.LinearAlgebra.Vector3(0.0, -1.0, 0.0));
        data.AirExhaustOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(x1, stubTipY, exhaustOutputZ), LorsaRa.Math.LinearAlgebra.Vector3.E2);
        // The feet repeat the horizontal layout, with the body's underside at y = -length1/2.
        double feetInset = 0.022;
        LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector feetGeometry2 = Helper.CreateFeetGeometry2(0.152, 0.1, feetInset);
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector> foot1 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector>(feetGeometry2, null);
        foot1.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(b / -2.0 + feetInset, length1 / -2.0, length2 / -2.0 + feetInset)));
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector> foot2 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector>(feetGeometry2, null);
        foot2.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, -(Math.PI / 2.0)));
        foot2.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(b / 2.0 - feetInset, length1 / -2.0, length2 / -2.0 + feetInset)));
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector> foot3 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector>(feetGeometry2, null);
        foot3.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, -Math.PI));
        foot3.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(b / 2.0 - feetInset, length1 / -2.0, length2 / 2.0 - feetInset)));
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector> foot4 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector>(feetGeometry2, null);
        foot4.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, Math.PI / 2.0));
        foot4.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(b / -2.0 + feetInset, length1 / -2.0, length2 / 2.0 - feetInset)));
        Helper.SetBoundingBoxDimesionsGroup(foot1, Helper.FeetGroup);
        Helper.SetBoundingBoxDimesionsGroup(foot2, Helper.FeetGroup);
        Helper.SetBoundingBoxDimesionsGroup(foot3, Helper.FeetGroup);
        Helper.SetBoundingBoxDimesionsGroup(foot4, Helper.FeetGroup);
        unitNode.Children.Add(bodyNode);
        unitNode.Children.Add(serviceSpaceNode);
        unitNode.Children.Add(exhaustInputNode);
        unitNode.Children.Add(exhaustOutputNode);
        unitNode.Children.Add(inletInputNode);
        unitNode.Children.Add(inletOutputNode);
        unitNode.Children.Add(foot2);
        unitNode.Children.Add(foot4);
        unitNode.Children.Add(foot3);
        unitNode.Children.Add(foot1);
        // Here the branch line points are set with a value of 80% of the body height. For example,
        // length1 = 1.0 passes 0.8.
        Helper.SetInletOutletBranchLinePoints(data.AirInletInputPortData, data.AirInletOutputPortData, data.AirExhaustInputPortData, data.AirExhaustOutputPortData, unitNode, length1 * 0.8);
      }
      // Both builds return the same group node, filled with a body, a service space, four
      // connections and four feet.
      return unitNode;
    }
  }
}
