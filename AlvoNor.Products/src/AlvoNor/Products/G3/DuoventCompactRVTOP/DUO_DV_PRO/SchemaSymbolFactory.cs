/*
 * Draws the 2D schema symbol. It records both port positions and orientations on the air port
 * data, then returns a filled rectangle half as wide as the symbol size, grouped with a border of
 * the same width.
 */
using System;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;


namespace AlvoNor.Products.G3.DuoventCompactRVTOP.DUO_DV_PRO
{
    [Serializable()]
    public class SchemaSymbolFactory : LorsaRa.Products.SchemaSymbolFactory
    {
        public SchemaSymbolFactory(AlvoNor.Products.G3.DuoventCompactRVTOP.DUO_DV_PRO.Specification specification)
            : base(specification)
        {
        }

        protected override ISceneNode<Vector2> CreateNode()
        {
            Data data = Specification.Data as Data;

            // Both ports point along +X (E1), left port for input and right port for output.
            data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(Helper.SymbolLeftPortPosition, Vector2.E1);
            data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(Helper.SymbolRightPortPosition, Vector2.E1);

            double size = Helper.SymbolSize;
            double width = size / 2;
            // The object initializer runs after the constructor, so the final mode is
            // FullInterior, not FullBorder. If SymbolSize were 20, the rectangle would be 10 wide
            // and 20 tall, centred, and the border would run from -5 to 5.
            Rectangle flange = new Rectangle(new Size2(width, size), OriginLocation.Middle, GeometryWithBorderModes.FullBorder) { Mode = GeometryWithBorderModes.FullInterior };
            GeometryNode<Rectangle> symbol = new GeometryNode<Rectangle>(flange);

            return new GroupNode(
                Helper.CreateSymbolBorderNode(-width / 2, width / 2),
                symbol
            );
        }
    }
}
