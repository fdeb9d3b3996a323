/*
 * Builds the 2D schema symbol for the recuperator. It first tags the inlet and exhaust ports with
 * positions and directions on the symbol, then draws two side-by-side polylines for the inlet and
 * exhaust air paths and a closed hexagon for the exchanger body. A bypass adds a damped branch to
 * the inlet path. Circulation or air mixing in the enclosing unit's specification adds a damped
 * line beside the exhaust path. All sizes derive from Helper.SymbolSize.
 */
#region using

using LorsaRa.Common.Collections;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using System;
using System.Linq;
using static LorsaRa.Modelling.Scene.Nodes.Helper;
using LorsaRa.Math.LinearAlgebra.Geometry;

#endregion

namespace AlvoNor.Products.G3.DuoventCompactDVTop2018.Recuperator
{
  public class SchemaSymbolFactory : LorsaRa.Products.HVAC.Components.Recuperator.SchemaSymbolFactory
  {
    public SchemaSymbolFactory(Specification specification) : base(specification)
    { }

    /// <summary>
    /// Casts to this unit's recuperator specification, which CreateNode relies on for Data and
    /// HasBypass.
    /// </summary>
    public new Specification Specification => base.Specification as Specification;

    protected override LorsaRa.Modelling.Scene.Nodes.ISceneNode<Vector2> CreateNode()
    {
      var data = Specification.Data;
      // Without component data there is nothing to draw.
      if (data is null)
        return null;

      var node = new GroupNode();
      // Damper size is one fifth of the symbol size, and it is also the gap left in the damper
      // lines.
      var airDamper = Helper.SymbolSize / 5.0;

      // port connection points
      data.AirInlet.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(Helper.DoubleSymbolTopRightPortPosition, -Vector2.E1);
      data.AirInlet.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(Helper.DoubleSymbolBottomLeftPortPosition, -Vector2.E1);
      data.AirExhaust.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(Helper.DoubleSymbolBottomRightPortPosition, Vector2.E1);
      data.AirExhaust.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(Helper.DoubleSymbolTopLeftPortPosition, Vector2.E1);

      double squareRootOfTwo = 2.0.Sqrt(), halfOfSquareDiagonalPosiblySourceSymbolSize = Helper.SymbolSize * 2.0 / squareRootOfTwo;
      // This simplifies to SymbolSize: with S = 1, the previous line gives √2, and √(2·2)/2 = 1. S
      // is the horizontal offset of the bends next to the ports.
      var halfXYSizeOfSquareBoundingBoxForCirceForUpperLeftExhaustSourceSymbol = (2.0 * halfOfSquareDiagonalPosiblySourceSymbolSize.Power(2.0)).Sqrt() / 2.0;
      var halfSymbolSize = Helper.SymbolSize / 2;
      var bodyHalfSymbolSizeNiceHeight = halfXYSizeOfSquareBoundingBoxForCirceForUpperLeftExhaustSourceSymbol / 1.5;
      var smallGapBetweenApexOfInportLinesAndMainSquareBody = 0.002;
      var bodyWidth = Helper.SymbolSize / 1.5;
      // Y of the top-left port, used with both signs for the bends next to the upper and lower
      // ports.
      var cross = Helper.DoubleSymbolTopLeftPortPosition.X2;

      // Inlet path from its outlet port to its inlet port, running vertically at x = -gap through
      // the body. Points 0 to 5 must keep this order because the bypass branch indexes them.
      var mesh = new PolylineMesh();
      mesh.Points.Add(Helper.DoubleSymbolBottomLeftPortPosition);
      mesh.Points.Add(new Vector2(-halfXYSizeOfSquareBoundingBoxForCirceForUpperLeftExhaustSourceSymbol, -cross));
      mesh.Points.Add(new Vector2(-smallGapBetweenApexOfInportLinesAndMainSquareBody, -halfSymbolSize));
      mesh.Points.Add(new Vector2(-smallGapBetweenApexOfInportLinesAndMainSquareBody, halfSymbolSize));
      mesh.Points.Add(new Vector2(halfXYSizeOfSquareBoundingBoxForCirceForUpperLeftExhaustSourceSymbol - smallGapBetweenApexOfInportLinesAndMainSquareBody, cross));
      mesh.Points.Add(Helper.DoubleSymbolTopRightPortPosition);
      mesh.ChildrenIndexes.Add(new IndexPolyline(0, 1, 2, 3, 4, 5));

      // Exhaust path, the mirror of the inlet path, running vertically at x = +gap so both paths
      // sit side by side in the body.
      var mesh1 = new PolylineMesh();
      mesh1.Points.Add(Helper.DoubleSymbolTopLeftPortPosition);
      mesh1.Points.Add(new Vector2(smallGapBetweenApexOfInportLinesAndMainSquareBody - halfXYSizeOfSquareBoundingBoxForCirceForUpperLeftExhaustSourceSymbol, cross));
      mesh1.Points.Add(new Vector2(smallGapBetweenApexOfInportLinesAndMainSquareBody, halfSymbolSize));
      mesh1.Points.Add(new Vector2(smallGapBetweenApexOfInportLinesAndMainSquareBody, -halfSymbolSize));
      mesh1.Points.Add(new Vector2(halfXYSizeOfSquareBoundingBoxForCirceForUpperLeftExhaustSourceSymbol, -cross));
      mesh1.Points.Add(Helper.DoubleSymbolBottomRightPortPosition);
      mesh1.ChildrenIndexes.Add(new IndexPolyline(0, 1, 2, 3, 4, 5));

      var suportNode = new GroupNode();
      suportNode.Children.Add(Node2D(mesh, null));
      var supportNode1 = new GroupNode();
      supportNode1.Children.Add(Node2D(mesh1, null));

      node.Children.Add(suportNode);
      node.Children.Add(supportNode1);

      // Exchanger body: a hexagon with apexes at y = ±1.25S and side corners at (±S/1.5, ±S/1.5),
      // closed by repeating the first point.
      var pathAfterRecouperator = new Polyline(Array.Empty<Vector2>());
      pathAfterRecouperator.Points.Add(new Vector2(0, halfXYSizeOfSquareBoundingBoxForCirceForUpperLeftExhaustSourceSymbol * 1.25));
      pathAfterRecouperator.Points.Add(new Vector2(bodyWidth, bodyHalfSymbolSizeNiceHeight));
      pathAfterRecouperator.Points.Add(new Vector2(bodyWidth, -bodyHalfSymbolSizeNiceHeight));
      pathAfterRecouperator.Points.Add(new Vector2(0, -halfXYSizeOfSquareBoundingBoxForCirceForUpperLeftExhaustSourceSymbol * 1.25));
      pathAfterRecouperator.Points.Add(new Vector2(-bodyWidth, -bodyHalfSymbolSizeNiceHeight));
      pathAfterRecouperator.Points.Add(new Vector2(-bodyWidth, bodyHalfSymbolSizeNiceHeight));
      pathAfterRecouperator.Points.Add(pathAfterRecouperator.Points.First());

      node.Children.Add(Node2D(pathAfterRecouperator, null));

      if (Specification.HasBypass)
      {
        var lowerExhaustInportDampFirstLineEndsYPos = halfXYSizeOfSquareBoundingBoxForCirceForUpperLeftExhaustSourceSymbol;
        // With S = 1: -1.25 - (1 - 0.667) ≈ -1.583, a little below the body's bottom apex.
        var lowerExhaustInportDampFirstLineSecondPointYPos = -halfXYSizeOfSquareBoundingBoxForCirceForUpperLeftExhaustSourceSymbol * 1.25 - (lowerExhaustInportDampFirstLineEndsYPos - bodyWidth);

        mesh.Points.Add(new Vector2(lowerExhaustInportDampFirstLineEndsYPos, cross));
        mesh.Points.Add(new Vector2(lowerExhaustInportDampFirstLineEndsYPos, airDamper / 2.0));
        mesh.Points.Add(new Vector2(lowerExhaustInportDampFirstLineEndsYPos, -(airDamper / 2.0)));
        mesh.Points.Add(new Vector2(lowerExhaustInportDampFirstLineEndsYPos, -bodyHalfSymbolSizeNiceHeight));
        mesh.Points.Add(new Vector2(0, lowerExhaustInportDampFirstLineSecondPointYPos));
        mesh.Points.Add(new Vector2(-halfXYSizeOfSquareBoundingBoxForCirceForUpperLeftExhaustSourceSymbol, lowerExhaustInportDampFirstLineSecondPointYPos));

        // Points 6 to 11 sit at x = S; this top stub runs down to the damper, leaving a gap of
        // airDamper around y = 0.
        mesh.ChildrenIndexes.Add(new IndexPolyline(6, 7));
        // Runs from below the damper, under the body, to point 1, so the bypass rejoins the inlet
        // path at its lower-left bend.
        mesh.ChildrenIndexes.Add(new IndexPolyline(8, 9, 10, 11, 1));

        // Built at the origin and shifted onto the bypass line at y = 0, into the gap between
        // points 7 and 8.
        var damp = CreateDamperNode(airDamper, false);
        damp.Transform(MatrixD2.Translation(new Vector2(lowerExhaustInportDampFirstLineEndsYPos, 0.0)));
        suportNode.Children.Add(damp);


      }

      // Null-conditional access skips this when there is no owner or container, or the container's
      // specification is another type.
      if (Specification?.Owner?.Container?.Specification is DuoventCompactDVTop2018.Specification specification)
      {
        if (Helper.HasCirculation(specification) || Helper.HasAirMixing(specification))
        {
          var upperExhaustInportDampLineEndXPos = -halfXYSizeOfSquareBoundingBoxForCirceForUpperLeftExhaustSourceSymbol - smallGapBetweenApexOfInportLinesAndMainSquareBody;

          mesh1.Points.Add(new Vector2(upperExhaustInportDampLineEndXPos, cross));
          mesh1.Points.Add(new Vector2(upperExhaustInportDampLineEndXPos, airDamper / 2.0));
          mesh1.Points.Add(new Vector2(upperExhaustInportDampLineEndXPos, -(airDamper / 2.0)));
          mesh1.Points.Add(new Vector2(upperExhaustInportDampLineEndXPos, -cross));
          // Two vertical segments from ±cross toward y = 0, leaving the damper gap between them.
          mesh1.ChildrenIndexes.Add(new IndexPolyline(6, 7));
          mesh1.ChildrenIndexes.Add(new IndexPolyline(8, 9));

          var damp = CreateDamperNode(airDamper, false);
          damp.Transform(MatrixD2.Translation(new Vector2(upperExhaustInportDampLineEndXPos, 0.0)));
          supportNode1.Children.Add(damp);
        }
      }
      return node;
    }
  }
}
