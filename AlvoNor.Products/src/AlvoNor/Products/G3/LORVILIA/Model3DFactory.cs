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
      // Dimension data set by the base class is added first. The port and bounding-box dimensions
      // below go into a new list.
      base.AddDimensionsData(sceneNode);
      Data data = this.Specification.Data as Data;
      // The main box corners are the reference that each port dimension is measured from.
      LorsaRa.Math.LinearAlgebra.Vector3[] vector3Array = Helper.MainBoxCorners(sceneNode);
      List<LorsaRa.Modelling.Dimensions.IDimensionData<LorsaRa.Math.LinearAlgebra.Vector3>> dimDataList = new List<LorsaRa.Modelling.Dimensions.IDimensionData<LorsaRa.Math.LinearAlgebra.Vector3>>();
      // The bool marks input ports (true) against output ports (false). The list order pairs inlet
      // input/output, then exhaust input/output.
      List<PortDimensionData> portData1 = new List<PortDimensionData>()
      {
        Helper.CreatePortDimensionData(data.AirInletInputPortData, true, vector3Array),
        Helper.CreatePortDimensionData(data.AirInletOutputPortData, false, vector3Array),
        Helper.CreatePortDimensionData(data.AirExhaustInputPortData, true, vector3Array),
        Helper.CreatePortDimensionData(data.AirExhaustOutputPortData, false, vector3Array)
      };
      Func<double, string> fieldValue = Helper.ValueDelegate;
      Func<double, string> ellipseFieldValue = Helper.EllipseValueDelegate;
      // Rectangular openings use the same value formatter as plain fields. Only elliptic ones get
      // their own.
      Func<double, string> rectFieldValue = Helper.ValueDelegate;
      // No tolerance text getter is supplied, so none is passed on.
      string unitTolTextGetter = null;
      Helper.AddPortsDimensionsData(dimDataList, portData1, fieldValue, ellipseFieldValue, rectFieldValue, unitTolTextGetter);
      // The bounding-box dimensions are appended to the same list after the port dimensions, and
      // the whole list is then stored on the node.
      Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimDataList, true, true, true);
      LorsaRa.Modelling.Scene.Nodes.Helper.SetDimensionData<LorsaRa.Math.LinearAlgebra.Vector3>(sceneNode, dimDataList);
    }

    /// <inheritdoc />
    protected override LorsaRa.Modelling.Scene.Nodes.ISceneNode<LorsaRa.Math.LinearAlgebra.Vector3> CreateNode()
    {
      // Returns null when the specification is not this product's type, or when it carries no
      // data, so callers get no node rather than an exception.
      if (!(this.Specification is Specification specification))
        return null;
      Data data = specification.Data;
      if (data == null)
        return null;
      LorsaRa.Modelling.Scene.Nodes.D3.GroupNode groupNode1 = new LorsaRa.Modelling.Scene.Nodes.D3.GroupNode();
      // num1 is the length of every round duct stub, and also the gap between a body face and the
      // recorded port point, so the port lies at the outer end of the stub.
      double num1 = 0.1;
      // num2 is taken off the body height; the horizontal build also uses it to shift the
      // connection heights down.
      double num2 = 0.1;
      // Anything other than Horizontal falls to the vertical branch. Both branches centre the body
      // at the origin and put the service space on the -X side, so the port coordinates below rely
      // on that layout.
      if (specification.Construction == Construction.Horizontal)
      {
        Data.HorizontalShape horizontalShape1 = data.ShapeDescription.HorizontalShape;
        double b = horizontalShape1.B;
        // Body height is C less num2. For example, C = 1.0 gives height 0.9, so the body spans y =
        // -0.45 to 0.45.
        double height = horizontalShape1.C - num2;
        double a = horizontalShape1.A;
        double x = 0.0;
        // Service space width is a fixed total footprint per unit size, less the body width. For
        // example, size 1300 with b = 0.9 gives x = 0.55. Any other UnitSize leaves x at 0, so the
        // service-space cuboid has zero width.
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
        // The inlet pair sits at height G, measured from -C/2 - num2. For example, C = 1.0 and G =
        // 0.3 give num4 = -0.5 - 0.1 + 0.3 = -0.3.
        double num4 = (-horizontalShape1.C / 2.0 - num2) + horizontalShape1.G;
        // The exhaust pair uses H in the same way. The large-unit branch below overwrites this
        // value.
        double num5 = (-horizontalShape1.C / 2.0 - num2) + horizontalShape1.H;
        // The ports sit on the two faces normal to Z, at z = -a/2 ("top") and z = +a/2 ("bottom").
        double top = -a / 2.0;
        double bottom = -top;
        // This main body is the only node tagged as the bounding-box group. The service space and
        // duct stubs get no group tag.
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid> groupNode2 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid>(new LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid(new LorsaRa.Math.LinearAlgebra.Size3(b, height, a)), null);
        Helper.SetBoundingBoxDimesionsGroup(groupNode2, Helper.BoundingBoxGroup);
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid> groupNode3 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid>(new LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid(new LorsaRa.Math.LinearAlgebra.Size3(x, height, a)), null);
        // The shift is -(x + b)/2, so the space's +X face touches the body's -X face at -b/2. With
        // b = 0.9 and x = 0.55, the space spans -1.0 to -0.45, and the total footprint is 1.45.
        groupNode3.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(-(x + b) / 2.0, 0.0, 0.0)));
        groupNode3.Layer = Helper.CreateManipulationSpaceLayer();
        groupNode3.Material = Helper.CreateManipulationSpaceMaterial();
        // The roof mount point is the centre of the body's top face and points up (E2).
        data.RoofMountPointPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, height / 2.0, 0.0), LorsaRa.Math.LinearAlgebra.Vector3.E2);
        LorsaRa.Modelling.Scene.Nodes.IGeometryNode<LorsaRa.Math.LinearAlgebra.Vector3> groupNode4;
        LorsaRa.Modelling.Scene.Nodes.IGeometryNode<LorsaRa.Math.LinearAlgebra.Vector3> groupNode5;
        LorsaRa.Modelling.Scene.Nodes.IGeometryNode<LorsaRa.Math.LinearAlgebra.Vector3> groupNode6;
        LorsaRa.Modelling.Scene.Nodes.IGeometryNode<LorsaRa.Math.LinearAlgebra.Vector3> groupNode7;
        // Units below size 6000 get round stubs of diameter D. Sizes 6000 and 8000 get flat
        // rectangular openings.
        if (specification.UnitSize < 6000)
        {
          // One cylinder instance is shared by all four stub nodes, so the rotation below applies
          // to every stub. The rotation about E1 turns its axis onto Z, the direction the ports
          // face.
          LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder cylinder = new LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder(new LorsaRa.Math.LinearAlgebra.Size2(horizontalShape1.D, horizontalShape1.D), num1, true);
          cylinder.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E1, Math.PI / 2.0));
          groupNode4 = new LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder>(cylinder);
          // The centre is set half a stub length outside the face, so the stub runs from the face
          // to top - num1, where the port point is recorded.
          groupNode4.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, num4, top - num1 / 2.0)));
          groupNode5 = new LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder>(cylinder);
          groupNode5.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, num4, bottom + num1 / 2.0)));
          groupNode6 = new LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder>(cylinder);
          groupNode6.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, num5, bottom + num1 / 2.0)));
          groupNode7 = new LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder>(cylinder);
          groupNode7.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, num5, top - num1 / 2.0)));
          // The inlet ports point along +Z and the exhaust ports along -Z, which gives the two air
          // streams opposite directions through the unit.
          data.AirInletInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, num4, top - num1), LorsaRa.Math.LinearAlgebra.Vector3.E3);
          data.AirInletOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, num4, bottom + num1), LorsaRa.Math.LinearAlgebra.Vector3.E3);
          data.AirExhaustInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, num5, bottom + num1), LorsaRa.Math.LinearAlgebra.Vector3.E3Negated);
          data.AirExhaustOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, num5, top - num1), LorsaRa.Math.LinearAlgebra.Vector3.E3Negated);
        }
        else
        {
          // The opening centre is F plus half the opening height I, from the same base as num4.
          // For example, C = 1.0, F = 0.2 and I = 0.4 give -0.6 + 0.2 + 0.2 = -0.2.
          double num6 = (-horizontalShape1.C / 2.0 - num2) + horizontalShape1.F + horizontalShape1.I / 2.0;
          // The exhaust centre is recomputed with the I/2 term, so here H is measured to the
          // opening's lower edge rather than to its centre.
          num5 = (-horizontalShape1.C / 2.0 - num2) + horizontalShape1.H + horizontalShape1.I / 2.0;
          LorsaRa.Math.LinearAlgebra.Geometry.D3.Rectangle zxGeometry = new LorsaRa.Math.LinearAlgebra.Geometry.D3.Rectangle(new LorsaRa.Math.LinearAlgebra.Size2(horizontalShape1.J, horizontalShape1.I));
          groupNode4 = new LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Rectangle>(zxGeometry);
          groupNode4.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, num6, top)));
          groupNode5 = new LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Rectangle>(zxGeometry);
          groupNode5.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, num6, bottom)));
          groupNode6 = new LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Rectangle>(zxGeometry);
          groupNode6.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, num5, bottom)));
          groupNode7 = new LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Rectangle>(zxGeometry);
          groupNode7.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, num5, top)));
          data.AirInletInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, num6, top - num1), LorsaRa.Math.LinearAlgebra.Vector3.E3);
          data.AirInletOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, num6, bottom + num1), LorsaRa.Math.LinearAlgebra.Vector3.E3);
          data.AirExhaustInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, num5, bottom + num1), LorsaRa.Math.LinearAlgebra.Vector3.E3Negated);
          data.AirExhaustOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(0.0, num5, top - num1), LorsaRa.Math.LinearAlgebra.Vector3.E3Negated);
        }
        // num7 insets each foot from the body's vertical edges.
        double num7 = 0.022;
        // One feet geometry is shared by all four foot nodes.
        LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector feetGeometry2 = Helper.CreateFeetGeometry2(0.152, 0.1, num7);
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector> groupNode8 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector>(feetGeometry2, null);
        // The foot sits at the body's lower face, at the (-X, -Z) corner. This foot needs no
        // rotation.
        groupNode8.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(b / -2.0 + num7, height / -2.0, a / -2.0 + num7)));
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector> groupNode9 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector>(feetGeometry2, null);
        // Each rotation about Y comes before its translation, so the foot turns about its own
        // origin and then moves to its corner. Swapping the two steps would swing the foot around
        // the body centre.
        groupNode9.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, -(Math.PI / 2.0)));
        groupNode9.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(b / 2.0 - num7, height / -2.0, a / -2.0 + num7)));
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector> groupNode10 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector>(feetGeometry2, null);
        groupNode10.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, -Math.PI));
        groupNode10.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(b / 2.0 - num7, height / -2.0, a / 2.0 - num7)));
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector> groupNode11 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector>(feetGeometry2, null);
        groupNode11.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, Math.PI / 2.0));
        groupNode11.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(b / -2.0 + num7, height / -2.0, a / 2.0 - num7)));
        // Tagging the feet as a separate group lets the dimension pass treat them apart from the
        // body box.
        Helper.SetBoundingBoxDimesionsGroup(groupNode8, Helper.FeetGroup);
        Helper.SetBoundingBoxDimesionsGroup(groupNode9, Helper.FeetGroup);
        Helper.SetBoundingBoxDimesionsGroup(groupNode10, Helper.FeetGroup);
        Helper.SetBoundingBoxDimesionsGroup(groupNode11, Helper.FeetGroup);
        groupNode1.Children.Add(groupNode2);
        groupNode1.Children.Add(groupNode3);
        groupNode1.Children.Add(groupNode6);
        groupNode1.Children.Add(groupNode7);
        groupNode1.Children.Add(groupNode4);
        groupNode1.Children.Add(groupNode5);
        groupNode1.Children.Add(groupNode9);
        groupNode1.Children.Add(groupNode11);
        groupNode1.Children.Add(groupNode10);
        groupNode1.Children.Add(groupNode8);
        // This runs after all four port orientations are written, because it reads them from the
        // port data. The last argument is true when the unit has circulation or air mixing.
        Helper.GenerateInletOutletBranchLinePoints(data.AirInletInputPortData, data.AirInletOutputPortData, data.AirExhaustInputPortData, data.AirExhaustOutputPortData, groupNode1, Helper.HasCirculation(specification) || Helper.HasAirMixing(specification));
      }
      else
      {
        Data.VerticalShape verticalShape = data.ShapeDescription.VerticalShape;
        double b = verticalShape.B;
        // num8 is half the body width, which is the +X face coordinate.
        double num8 = b / 2.0;
        // In the vertical build, the body height is F less both num2 and one stub length num1,
        // which leaves room for the stubs on the top face inside F.
        double length1 = verticalShape.F - num2 - num1;
        double length2 = verticalShape.A;
        // The connections are set in from the +X face. num10 is N in from that face, and num9 is a
        // further G in.
        double num9 = num8 - verticalShape.N - verticalShape.G;
        double num10 = num8 - verticalShape.N;
        double x1 = num10;
        double x2 = num9;
        // num11 places the stub centre half a stub length above the top face (length1/2). For
        // example, length1 = 1.0 and num1 = 0.1 give 0.55.
        double num11 = (length1 + num1) / 2.0;
        double num12 = length2 / 2.0 - verticalShape.O;
        double y1 = num12 - verticalShape.H;
        double num13 = y1 - verticalShape.I;
        double y2 = num13 - verticalShape.H;
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid> groupNode12 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid>(new LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid(new LorsaRa.Math.LinearAlgebra.Size3(b, length1, length2)), null);
        Helper.SetBoundingBoxDimesionsGroup(groupNode12, Helper.BoundingBoxGroup);
        // This uses the same per-size footprint table as the horizontal build. An unlisted size
        // again leaves x3 at 0.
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
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid> groupNode13 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid>(new LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid(new LorsaRa.Math.LinearAlgebra.Size3(x3, length1, length2)), null);
        groupNode13.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(-(x3 + b) / 2.0, 0.0, 0.0)));
        groupNode13.Layer = Helper.CreateManipulationSpaceLayer();
        groupNode13.Material = Helper.CreateManipulationSpaceMaterial();
        // The cylinder here is not rotated, so its axis stays vertical and the stubs stand on the
        // top face.
        LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder cylinder = new LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder(new LorsaRa.Math.LinearAlgebra.Size2(verticalShape.D, verticalShape.D), num1, true);
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder> groupNode14 = new LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder>(cylinder);
        groupNode14.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(x2, num11, y2)));
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder> groupNode15 = new LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder>(cylinder);
        groupNode15.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(num10, num11, num12)));
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder> groupNode16 = new LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder>(cylinder);
        groupNode16.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(x2, num11, y1)));
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder> groupNode17 = new LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder>(cylinder);
        groupNode17.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(x1, num11, num13)));
        // num14 is the stub tip, length1/2 + num1, where all four port points are recorded.
        double num14 = num11 + num1 / 2.0;
        // In the vertical build, the input ports point down (-Y) and the output ports point up
        // (E2). All four sit on the top face.
        data.AirInletInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(num9, num14, y2), new LorsaRa.Math.LinearAlgebra.Vector3(0.0, -1.0, 0.0));
        data.AirInletOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(num10, num14, num12), LorsaRa.Math.LinearAlgebra.Vector3.E2);
        data.AirExhaustInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(x2, num14, y1), new LorsaRa.Math.LinearAlgebra.Vector3(0.0, -1.0, 0.0));
        data.AirExhaustOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(x1, num14, num13), LorsaRa.Math.LinearAlgebra.Vector3.E2);
        // The feet use the same size and inset as in the horizontal build, placed at the vertical
        // body's lower face.
        double num15 = 0.022;
        LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector feetGeometry2 = Helper.CreateFeetGeometry2(0.152, 0.1, num15);
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector> groupNode19 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector>(feetGeometry2, null);
        groupNode19.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(b / -2.0 + num15, length1 / -2.0, length2 / -2.0 + num15)));
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector> groupNode20 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector>(feetGeometry2, null);
        groupNode20.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, -(Math.PI / 2.0)));
        groupNode20.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(b / 2.0 - num15, length1 / -2.0, length2 / -2.0 + num15)));
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector> groupNode21 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector>(feetGeometry2, null);
        groupNode21.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, -Math.PI));
        groupNode21.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(b / 2.0 - num15, length1 / -2.0, length2 / 2.0 - num15)));
        LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector> groupNode22 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector>(feetGeometry2, null);
        groupNode22.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, Math.PI / 2.0));
        groupNode22.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(b / -2.0 + num15, length1 / -2.0, length2 / 2.0 - num15)));
        Helper.SetBoundingBoxDimesionsGroup(groupNode19, Helper.FeetGroup);
        Helper.SetBoundingBoxDimesionsGroup(groupNode20, Helper.FeetGroup);
        Helper.SetBoundingBoxDimesionsGroup(groupNode21, Helper.FeetGroup);
        Helper.SetBoundingBoxDimesionsGroup(groupNode22, Helper.FeetGroup);
        groupNode1.Children.Add(groupNode12);
        groupNode1.Children.Add(groupNode13);
        groupNode1.Children.Add(groupNode16);
        groupNode1.Children.Add(groupNode17);
        groupNode1.Children.Add(groupNode14);
        groupNode1.Children.Add(groupNode15);
        groupNode1.Children.Add(groupNode20);
        groupNode1.Children.Add(groupNode22);
        groupNode1.Children.Add(groupNode21);
        groupNode1.Children.Add(groupNode19);
        // The vertical build passes a branch line height of 80 % of the body height. For example,
        // length1 = 1.0 gives 0.8.
        Helper.SetInletOutletBranchLinePoints(data.AirInletInputPortData, data.AirInletOutputPortData, data.AirExhaustInputPortData, data.AirExhaustOutputPortData, groupNode1, length1 * 0.8);
      }
      return groupNode1;
    }
  }
}
