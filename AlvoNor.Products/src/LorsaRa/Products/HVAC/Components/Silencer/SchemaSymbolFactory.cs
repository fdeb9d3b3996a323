/*
 * Builds a silencer's schema symbol from its Air data: it pins the air input and output ports to
 * the symbol's left and right port positions, then groups a border, a filled half-width rectangle
 * and three short line segments, all sized from the shared symbol size.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Products;

using Helper = AlvoNor.Products.Helper;
using NodeHelper = LorsaRa.Modelling.Scene.Nodes.Helper;

namespace LorsaRa.Products.HVAC.Components.Silencer
{
	public class SchemaSymbolFactory : Products.SchemaSymbolFactory
	{
		public SchemaSymbolFactory(Specification specification)
			: base(specification)
		{
		}

		protected override ISceneNode<Vector2>
			CreateNode()
		{
			Data data = Specification.Data as Data;

			// Each call writes into the data itself, overwriting both entries: input on the left,
			// output on the right, both facing along E1.
			data.Air.InputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(AlvoNor.Products.Helper.SymbolLeftPortPosition, Vector2.E1);
			data.Air.OutputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(AlvoNor.Products.Helper.SymbolRightPortPosition, Vector2.E1);

			double size = AlvoNor.Products.Helper.SymbolSize;
			double halfSize = size / 2;
			// For a symbol size of 8: halfSize is 4, separation is 1, quarterSize is 2, and the
			// rectangle is 4 wide and 8 high.
			double separation = halfSize/4;
			double quarterSize = halfSize / 2;

			Rectangle outRectangle = new Rectangle(new Size2(halfSize, size));
			outRectangle.Mode = GeometryWithBorderModes.Fill;


			PolylineMesh inMesh = new PolylineMesh();

			inMesh.Points.Add(Vector2.Zero + new Vector2(-quarterSize, halfSize - separation));
			inMesh.Points.Add(Vector2.E1 * separation + new Vector2(-quarterSize, halfSize - separation));
			// Each IndexPolyline refers to positions in Points, so the indices must follow the
			// order the points are added; for size 8 the segments are (-2, 3)-(-1, 3), (-2,
			// -3)-(-1, -3) and (1, 0)-(2, 0).
			inMesh.ChildrenIndexes.Add(new IndexPolyline(0, 1));

			inMesh.Points.Add(Vector2.Zero + new Vector2(-quarterSize, -halfSize + separation));
			inMesh.Points.Add(Vector2.E1 * separation + new Vector2(-quarterSize, -halfSize + separation));
			inMesh.ChildrenIndexes.Add(new IndexPolyline(2, 3));

			inMesh.Points.Add(Vector2.Zero + new Vector2(quarterSize - separation, 0));
			inMesh.Points.Add(Vector2.E1 * separation + new Vector2(quarterSize - separation, 0));
			inMesh.ChildrenIndexes.Add(new IndexPolyline(4, 5));


			return new GroupNode(
				AlvoNor.Products.Helper.CreateSymbolBorderNode(-halfSize / 2, halfSize / 2),
				NodeHelper.Node2D(outRectangle)
				,NodeHelper.Node2D(inMesh)
			);
		}
	}
}
