/*
 * Draws the 2D schema symbol of the DuoVent PRO piece as an outlined rectangle inside the common
 * symbol border. It also stores the schema-symbol port orientations in the Air port data, with the
 * input on the left and the output on the right.
 */
using LorsaRa.Physics;
using LorsaRa.Products;
using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Collections;
using LorsaRa.Products.Specifications;
using LorsaRa.Physics.Flows;
using LorsaRa.Products.HVAC;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra;
using static LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Products.Specifications.Flows;

namespace AlvoNor.Products.G3.DuoventCompact2018.DUO_DV_PRO
{
    /// <summary>
    /// Class for auto-generated of Schema Symbol
    /// </summary>
    public class SchemaSymbolFactory : LorsaRa.Products.SchemaSymbolFactory
    {
        /// <summary>
        /// Constructor of auto-generated of Schema Symbol class
        /// </summary>
        /// <param name="specification"></param>
        public SchemaSymbolFactory(Specification specification) : base(specification) { }

        /// <inheritdoc />
        protected override ISceneNode<Vector2> CreateNode()
        {
            var data = (Specification.Data as Data);
            // Both ports point along E1, so the symbol reads from left port to right port.
            data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(Helper.SymbolLeftPortPosition, Vector2.E1);
            data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(Helper.SymbolRightPortPosition , Vector2.E1);

            double symbolSize = Helper.SymbolSize;
            double termHalfWidthStart = symbolSize / 2d;

            // The rectangle is half the symbol size in its first dimension and the full size in
            // its second, centred on the origin. It is created with Filling and then switched to
            // LineOnly, so it is drawn as an outline.
            Rectangle rectangle = new Rectangle(new Size2(termHalfWidthStart, symbolSize), OriginLocation.Center, GeometryWithBorderModes.Filling);
            rectangle.Mode = GeometryWithBorderModes.LineOnly;
            var surface = new GeometryNode<Rectangle>(rectangle);

            // The border runs from -symbolSize / 4 to +symbolSize / 4, matching the rectangle's
            // half-width. For example, symbolSize 1 gives a rectangle 0.5 wide and a border from
            // -0.25 to 0.25.
            return new GroupNode(Helper.CreateSymbolBorderNode(-termHalfWidthStart / 2d, termHalfWidthStart / 2d), surface);
        }
    }
}
