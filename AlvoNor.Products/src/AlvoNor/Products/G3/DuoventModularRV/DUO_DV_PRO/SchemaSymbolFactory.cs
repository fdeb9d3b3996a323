/*
 * Builds the 2D schema symbol for the transformation piece and stores each air port's symbol
 * orientation. The input sits at the left port position and the output at the right, both facing
 * +X. The symbol is a border node plus a centred rectangle half as wide as it is tall.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Products;

namespace AlvoNor.Products.G3.DuoventModularRV.DUO_DV_PRO;

public class SchemaSymbolFactory : LorsaRa.Products.SchemaSymbolFactory
{
	public SchemaSymbolFactory(Specification specification) : base(specification)
	{
	}

	protected override ISceneNode<Vector2> CreateNode()
	{
		var data = Specification.Data as Data;
		var inputPort = data.Air.InputPortData;
		var outputPort = data.Air.OutputPortData;

		// These orientations do not depend on InputOutputSwapped.
		inputPort.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(Helper.SymbolLeftPortPosition, Vector2.E1);
		outputPort.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(Helper.SymbolRightPortPosition, Vector2.E1);

		var symbolSize = Helper.SymbolSize;
		var halfSymbolSize = symbolSize / 2.0;

		// For a symbol size of 1 the rectangle is 0.5 wide and 1 tall, and its mode is then
		// changed to exclude its bounds.
		var rectangle = new Rectangle(new Size2(halfSymbolSize, symbolSize),
			OriginLocation.Center, GeometryWithBorderModes.IncludeBounds);
		rectangle.Mode = GeometryWithBorderModes.ExcludeBounds;

		var symbol = new GeometryNode<Rectangle>(rectangle);

		// The border spans a quarter of the symbol size on each side of the centre, from -0.25 to
		// 0.25 for size 1.
		return new GroupNode(Helper.CreateSymbolBorderNode(-halfSymbolSize / 2, halfSymbolSize / 2), symbol);
	}
}
