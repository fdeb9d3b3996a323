/*
 * Builds the 2D schema symbol: a tall rectangle inside a symbol border, with both air ports placed
 * at the symbol's left and right positions and oriented along E1. Unlike the 3D model, nothing
 * here depends on InputOutputSwapped.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Products;

namespace AlvoNor.Products.G3.DuoventModularDV.DUO_DV_PRO
{
	#region Public Classes

	public class SchemaSymbolFactory : LorsaRa.Products.SchemaSymbolFactory
	{
		public SchemaSymbolFactory(Specification specification) : base(specification)
		{
		}

		protected override ISceneNode<Vector2> CreateNode()
		{
			var specification = Specification.Data as Data;

			specification.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(Helper.SymbolLeftPortPosition, Vector2.E1);
			specification.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(Helper.SymbolRightPortPosition, Vector2.E1);

			var symbolSize = Helper.SymbolSize;
			var halfSymbolSize = symbolSize / 2;

			// For symbol size s, the Size2 is built from s/2 and s, and the border node gets −s/4
			// and s/4.
			var rectangle = new Rectangle(new Size2(halfSymbolSize, symbolSize)) { Mode = GeometryWithBorderModes.WithBorder };
			var rectangleNode = new GeometryNode<Rectangle>(rectangle);

			return new GroupNode(Helper.CreateSymbolBorderNode(-halfSymbolSize / 2, halfSymbolSize / 2), rectangleNode);
		}
	}
	#endregion
}
