/*
 * Builds the EHR 480 3D scene: an enclosure box, four short duct stubs, a small marker cylinder,
 * and manipulation-space boxes whose layout depends on the floor or non-floor construction design.
 * While it builds, CreateNode writes each port's position and flow direction into the Data port
 * properties, using the same coordinates as the stubs. AddDimensionsData then adds port and
 * bounding-box dimension annotations to a scene node. The origin is the centre of the enclosure,
 * and Z runs along its depth.
 */
using System;
using System.Collections.Generic;

using LorsaRa.Common;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;

using NodeHelper = LorsaRa.Modelling.Scene.Nodes.Helper;
using ProductHelper = LorsaRa.Products.Helper;

namespace AlvoNor.Products.G3.EHR480 {
  public class Model3DFactory : LorsaRa.Products.Model3DFactory {

    public Model3DFactory(Specification specification)
      : base(specification, true) {
    }

    public override void AddDimensionsData(ISceneNode<Vector3> sceneNode) {
      base.AddDimensionsData(sceneNode);

      Data data = Specification.Data as Data;

      // The corners of the main box are the reference for placing the port dimensions.
      Vector3[] corners = Helper.MainBoxCorners(sceneNode);

      var allDimensionData = new List<IDimensionData<Vector3>>();

      var list = new List<PortDimensionData>(4);

      // The boolean passed with each port is true for input ports and false for output ports.
      list.Add(Helper.CreatePortDimensionData(data.AirInletInputPortData, true, corners));
      list.Add(Helper.CreatePortDimensionData(data.AirInletOutputPortData, false, corners));
      list.Add(Helper.CreatePortDimensionData(data.AirExhaustInputPortData, true, corners));
      list.Add(Helper.CreatePortDimensionData(data.AirExhaustOutputPortData, false, corners));

      Helper.AddPortsDimensionsData(
        allDimensionData,
        list,
        Helper.ValueDelegate,
        Helper.EllipseValueDelegate,
        Helper.ValueDelegate,
        null);

      // The bounding-box dimensions are added to the same list as the port dimensions, and that
      // one list is set on the node at the end.
      Helper.GenerateAllBoundingBoxDimensionData(sceneNode, allDimensionData, true, true, true);

      sceneNode.SetDimensionData(allDimensionData);
    }

    protected override ISceneNode<Vector3> CreateNode() {
      Data data = Specification.Data as Data;

      Specification specification = Specification as Specification;

      const double hoseConnectionDiameter = 0.150;

      GroupNode result = new GroupNode();

      // The enclosure width is fixed at 0.700 here, while height and depth are read from Data.
      // With Data, height is 0.284 and depth is 1.304, so halfDepth is 0.652.
      double width = 0.700;
      double height = specification.Data.Height;
      double depth = specification.Data.Depth;
      double halfWidth = width / 2;
      double halfDepth = depth / 2;
      // This gives the two X positions of the connections. mountingWidth is -0.35 + 0.295 =
      // -0.055, and the opposite position is -0.055 + 0.290 = 0.235.
      double mountingWidth = -halfWidth + 0.295;
      double opppsiteMountingWidth = mountingWidth + 0.290;
      // The stub centres sit 0.021 beyond each end face, at Z = ±0.673.
      double connectionHeight = halfDepth + 0.021;


      var enclosure = NodeHelper.Node3D(new Cuboid(width, height, depth));
      Helper.SetBoundingBoxDimesionsGroup(enclosure, Helper.BoundingBoxGroup);

      var pipe = new Cylinder(
        new Size2(hoseConnectionDiameter),
        0.042,
        true);
      // The pipe is turned a quarter turn about the X axis once. All four stubs are made from this
      // same geometry and differ only in their translation.
      pipe.Transform(MatrixD3.Rotation(Vector3.E1, Math.PI / 2));

      var elbow1 = new GeometryNode<Cylinder>(pipe);
      var elbow2 = new GeometryNode<Cylinder>(pipe);
      var elbow3 = new GeometryNode<Cylinder>(pipe);
      var elbow4 = new GeometryNode<Cylinder>(pipe);

      // The stubs are arranged as follows: elbow1 is the inlet output, elbow2 the exhaust input,
      // elbow3 the inlet input and elbow4 the exhaust output. These pairings match the port
      // positions set below.
      elbow3.Transform(MatrixD3.Translation(new Vector3(opppsiteMountingWidth, 0, connectionHeight)));
      elbow1.Transform(MatrixD3.Translation(new Vector3(opppsiteMountingWidth, 0, -connectionHeight)));
      elbow2.Transform(MatrixD3.Translation(new Vector3(mountingWidth, 0, -connectionHeight)));
      elbow4.Transform(MatrixD3.Translation(new Vector3(mountingWidth, 0, connectionHeight)));

      var sign = NodeHelper.Node3D(new Cylinder(new Size2(0.0250 / 2), 0.04, true));
      // The marker is centred at Y = (-0.284 - 0.040) / 2 = -0.162, which is 0.020 below the
      // bottom face, and at Z = 0.673 × 0.8 ≈ 0.538.
      sign.Transform(MatrixD3.Translation(new Vector3(mountingWidth, (-height - 0.040) / 2, connectionHeight * 0.8)));
      result.Children.Add(sign);

      // The exhaust ports sit at mountingWidth and point along +Z. The inlet ports sit at the
      // opposite X and point along -Z. Each input is at the opposite end from its output, so the
      // two air streams cross the unit in opposite directions.
      data.AirExhaustInputPortData.AditionalPortProperties[ProductHelper.Appearance3DModelPortDataProperty] =
        new PortOrientation<Vector3>(new Vector3(mountingWidth, 0, -connectionHeight), Vector3.E3);
      data.AirExhaustOutputPortData.AditionalPortProperties[ProductHelper.Appearance3DModelPortDataProperty] =
        new PortOrientation<Vector3>(new Vector3(mountingWidth, 0, connectionHeight), Vector3.E3);
      data.AirInletInputPortData.AditionalPortProperties[ProductHelper.Appearance3DModelPortDataProperty] =
        new PortOrientation<Vector3>(new Vector3(opppsiteMountingWidth, 0, connectionHeight), Vector3.E3Negated);
      data.AirInletOutputPortData.AditionalPortProperties[ProductHelper.Appearance3DModelPortDataProperty] =
        new PortOrientation<Vector3>(new Vector3(opppsiteMountingWidth, 0, -connectionHeight), Vector3.E3Negated);

      result.Children.Add(enclosure);
      result.Children.Add(elbow2);
      result.Children.Add(elbow4);
      result.Children.Add(elbow3);
      result.Children.Add(elbow1);

      // Any design other than FloorDesign takes the else branch.
      if (specification.ConstructionDesign == AlvoNor.Products.ConstructionDesign.FloorDesign) {
        const double constructionWidth = 0.200; // 20 cm
        const double constructionHeight = 0.400; // 40 cm
        const double constructionDepth = 1.300; // 130 cm

        var rightSpacing = new Cuboid(constructionWidth, constructionHeight, constructionDepth);
        var rightSpacingNode = NodeHelper.Node3D(rightSpacing);
        // With X = ±(0.35 + 0.100) = ±0.45, the inner face of each 0.2-wide side box touches the
        // enclosure. The Y offset of -(0.4 - 0.284) / 2 = -0.058 puts the box top at 0.142, level
        // with the enclosure top, so the extra height hangs below.
        rightSpacingNode.Transform(MatrixD3.Translation(halfWidth + 0.100, -(constructionHeight - height) / 2, 0));
        rightSpacingNode.Material = Helper.CreateManipulationSpaceMaterial();
        rightSpacingNode.Layer = Helper.CreateManipulationSpaceLayer();
        result.Children.Add(rightSpacingNode);

        // The left box reuses the right box's cuboid shape and differs only in its translation.
        var leftSpacingNode = NodeHelper.Node3D(rightSpacing);
        leftSpacingNode.Transform(MatrixD3.Translation(-halfWidth - 0.100, -(constructionHeight - height) / 2, 0));
        leftSpacingNode.Material = Helper.CreateManipulationSpaceMaterial();
        leftSpacingNode.Layer = Helper.CreateManipulationSpaceLayer();
        result.Children.Add(leftSpacingNode);

        const double topSpacerWidth = 0.700; // 700 mm
        const double topSpacerHeight = 0.400; // 400 mm
        const double topSpacerDepth = 0.900; //900 mm
        var topSpecerShape = new Cuboid(topSpacerWidth, topSpacerHeight, topSpacerDepth);
        var topSpacerNode = NodeHelper.Node3D(topSpecerShape);
        // The top box is centred at Y = (0.4 + 0.284) / 2 = 0.342, so it rests on the top face at
        // 0.142. At Z = (1.304 - 0.9) / 2 = 0.202 its back face lines up with the enclosure's +Z
        // face at 0.652.
        topSpacerNode.Transform(MatrixD3.Translation(0, (constructionHeight + height) / 2, (depth - topSpacerDepth) / 2));
        topSpacerNode.Material = Helper.CreateManipulationSpaceMaterial();
        topSpacerNode.Layer = Helper.CreateManipulationSpaceLayer();
        result.Children.Add(topSpacerNode);
      } else {
        const double constructionWidth = 0.200; // 20 cm
        const double constructionHeight = 0.280; // 28 cm
        const double constructionDepth = 1.300; // 130 cm

        var rightSpacing = new Cuboid(constructionWidth, constructionHeight, constructionDepth);
        var rightSpacingNode = NodeHelper.Node3D(rightSpacing);
        // In this branch the 0.28-high side box is centred vertically on the enclosure.
        rightSpacingNode.Transform(MatrixD3.Translation(halfWidth + 0.100, 0, 0));
        rightSpacingNode.Material = Helper.CreateManipulationSpaceMaterial();
        rightSpacingNode.Layer = Helper.CreateManipulationSpaceLayer();
        result.Children.Add(rightSpacingNode);

        rightSpacing = new Cuboid(0.550, constructionHeight, constructionDepth);
        rightSpacingNode = NodeHelper.Node3D(rightSpacing);

        // This is a wider 0.550 box on the -X side. Its centre at -(0.35 + 0.275) = -0.625 puts
        // its inner face against the enclosure.
        rightSpacingNode.Transform(MatrixD3.Translation(-(halfWidth + 0.550 / 2), 0, 0));
        rightSpacingNode.Material = Helper.CreateManipulationSpaceMaterial();
        rightSpacingNode.Layer = Helper.CreateManipulationSpaceLayer();
        result.Children.Add(rightSpacingNode);

        const double topSpacerWidth2 = 0.700; // 700 mm
        const double topSpacerHeight2 = 0.400; // 400 mm
        const double topSpacerDepth2 = 0.900; //900 mm
        var topSpecerShape2 = new Cuboid(topSpacerWidth2, topSpacerHeight2, topSpacerDepth2);
        var topSpacerNode2 = NodeHelper.Node3D(topSpecerShape2);
        // Despite its name, this box is placed beneath the enclosure. At Y = -0.342 its top
        // touches the bottom face at -0.142, and it keeps the same Z offset as in the floor
        // design.
        topSpacerNode2.Transform(MatrixD3.Translation(0, -(topSpacerHeight2 + height) / 2, (depth - topSpacerDepth2) / 2));
        topSpacerNode2.Material = Helper.CreateManipulationSpaceMaterial();
        topSpacerNode2.Layer = Helper.CreateManipulationSpaceLayer();
        result.Children.Add(topSpacerNode2);
      }


      return result;
    }
  }
}
