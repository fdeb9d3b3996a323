/*
 * Draws the 2D schema symbol for the mount. It first records schema port orientations, with the
 * input at the left symbol position and the output at the right, both pointing along E1. It then
 * groups a symbol border with a centred rectangle half as wide as the symbol size.
 */
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Products.Specifications;
using LorsaRa.Products;
using static AlvoNor.Products.Helper;

namespace AlvoNor.Products.G3.DuoventCompact2018.Mount
{
	public class SchemaSymbolFactory : LorsaRa.Products.SchemaSymbolFactory
	{
		public SchemaSymbolFactory(Specification specification) : base(specification)
		{
		}

		protected override ISceneNode<Vector2> CreateNode()
		{
			var data = this.Specification.Data as Data;
			data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(SymbolLeftPortPosition, Vector2.E1);
			data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(SymbolRightPortPosition, Vector2.E1);

			var size = SymbolSize;
			var size_2 = size / 2;
			// For a symbol size of 1 the rectangle is 0.5 wide and 1 tall. The border spans -0.25
			// to 0.25, matching the rectangle's width.
			var rect = new Rectangle(new Size2(size_2, size), OriginLocation.Center) { Mode = GeometryWithBorderModes.OutlyingBorder };
			var rectNode = new GeometryNode<Rectangle>(rect);

			return new GroupNode(
				CreateSymbolBorderNode(-size_2 / 2, size_2 / 2),
				rectNode
				);
		}
	}
}
