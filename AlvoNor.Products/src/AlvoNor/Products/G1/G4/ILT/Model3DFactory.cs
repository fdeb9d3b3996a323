/*
 * Builds the 3D scene for the fan section from its Shape measures and attaches dimension
 * annotations. CreateNode takes depth A and the opening B by C. It tags the inlet port at z = -A/2
 * and the outlet at +A/2, both facing along E3, and groups an open box, two flanges and a lower
 * rectangle. AddDimensionsData then reads the main box corners of the node to add port and
 * bounding-box dimensions.
 */
using System.Collections.Generic;

using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G1.G4.ILT
{
  /// <summary>
  /// Factory to generate 3D model.
  /// </summary>
  public class Model3DFactory : LorsaRa.Products.Model3DFactory
  {
    public Model3DFactory(Specification specification)
      : base(specification, true)
    {
    }

    protected override ISceneNode<Vector3> CreateNode()
    {
      // Needs the ILT Data type; any other Data casts to null and the next line throws.
      Data data = Specification.Data as Data;

      Data.Shape shape = data.ShapeDescription;
      // A fixed flange thickness, also passed to CreateFlangeNode below.
      double flangeWidth = 0.005;

      // Gives each flange's offset along z; for example, A = 0.605 gives (0.605 - 0.005) / 2 =
      // 0.3.
      double helpValue = (shape.A - flangeWidth) / 2;

      // Building the node writes port orientations into the Data as a side effect; the inlet sits
      // at -A/2.
      data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] =
      new PortOrientation<Vector3>(new Vector3(0, 0, -(shape.A / 2)), Vector3.E3);

      data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] =
      new PortOrientation<Vector3>(new Vector3(0, 0, shape.A / 2), Vector3.E3);

      // Box
      double width = shape.B;
      double height = shape.C;

      // Halved B, C and A are passed; for example, B 0.6, C 0.4 and A 0.6 give 0.3, 0.2 and 0.3.
      Size3 boxSize = new Size3(width / 2, height / 2, shape.A / 2);

      var boxNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(Helper.CreateOpenBoxNode(boxSize, 0.02), null);

      // The third argument is half the gap between F and B; for example, F 0.7 and B 0.6 give
      // 0.05. Both flanges share this geometry.
      var fangeGeometry = Helper.CreateFlangeNode(width, height, (shape.F - shape.B) / 2, flangeWidth);

      //First flange
      var sceneFilterFlangeNode1 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(fangeGeometry);
      // The two flanges mirror each other at -helpValue and +helpValue.
      sceneFilterFlangeNode1.Transform(MatrixD3.Translation(new Vector3(0, 0, -helpValue)));

      //Second flange
      var sceneFilterFlangeNode2 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(fangeGeometry);
      sceneFilterFlangeNode2.Transform(MatrixD3.Translation(new Vector3(0, 0, helpValue)));

      var bottomRectangle = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(new Rectangle(new Size2(width, height / 4)));
      // The strip is a quarter of the height tall and is centred at height/2 - height/8, so C 0.4
      // gives 0.15. It sits 0.85 of boxSize.Depth, which was set from A/2, along -z.
      bottomRectangle.Transform(MatrixD3.Translation(0, height / 2 - height / 8, -boxSize.Depth * 0.85));

      // All four parts go into one bounding-box dimension group.
      Helper.SetBoundingBoxDimesionsGroup(boxNode, Helper.BoundingBoxGroup);
      Helper.SetBoundingBoxDimesionsGroup(sceneFilterFlangeNode1, Helper.BoundingBoxGroup);
      Helper.SetBoundingBoxDimesionsGroup(sceneFilterFlangeNode2, Helper.BoundingBoxGroup);
      Helper.SetBoundingBoxDimesionsGroup(bottomRectangle, Helper.BoundingBoxGroup);

      return new GroupNode(boxNode, bottomRectangle, sceneFilterFlangeNode1, sceneFilterFlangeNode2);
    }

    /// <summary>
    /// Adds the base dimensions first, then inlet (true) and outlet (false) port dimensions
    /// measured against the main box corners, then the bounding-box dimensions. The collected list
    /// is set on the node.
    /// </summary>
    public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
    {
      base.AddDimensionsData(sceneNode);

      Data data = Specification.Data as Data;
      var corners = Helper.MainBoxCorners(sceneNode);

      List<IDimensionData<Vector3>> dimensionsData = new List<IDimensionData<Vector3>>();

      var portsDimensionsData = new List<PortDimensionData>();
      portsDimensionsData.Add(Helper.CreatePortDimensionData(data.Air.InputPortData, true, corners));
      portsDimensionsData.Add(Helper.CreatePortDimensionData(data.Air.OutputPortData, false, corners));
      Helper.AddPortsDimensionsData(dimensionsData, portsDimensionsData, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate, null);

      Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensionsData, true, true, true);
      sceneNode.SetDimensionData(dimensionsData);
    }
  }
}
