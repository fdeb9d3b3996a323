/*
 * Builds the 2D schematic symbol for this water cooler and, as a side step, fixes where its air
 * ports sit on that symbol. Before drawing, it writes a port orientation into the input and output
 * air port data, at the shared left and right symbol positions and both facing E1. It then groups
 * a border, a filled rectangle body, a diagonal flow line through the origin, a short action line
 * and a filled ellipse centred on that line. Every dimension is derived from the shared
 * SymbolSize.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Products.Specifications;
using System;

namespace LorsaRa.Products.HVAC.Components.Cooler.Water
{
    public class SchemaSymbolFactory : LorsaRa.Products.SchemaSymbolFactory
    {
        public SchemaSymbolFactory(Specification specification)
            : base(specification)
        { }

        protected override ISceneNode<Vector2> CreateNode()
        {
            // Specification.Data must be this namespace's Data with air data set, since the cast
            // result is used without a null check.
            Data data = Specification.Data as Data;
            var airData = data.Air;
            // This overwrites the entry under the same key on every call, so the port data always
            // reflects the latest symbol.
            airData.InputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(AlvoNor.Products.Helper.SymbolLeftPortPosition, Vector2.E1);
            airData.OutputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(AlvoNor.Products.Helper.SymbolRightPortPosition, Vector2.E1);

            var size = AlvoNor.Products.Helper.SymbolSize;
            // With a SymbolSize of 10, smallSize is 5, so the body's two dimensions are 5 and 10.
            var smallSize = size / 2d;

            var body = new GeometryNode<Rectangle>(new Rectangle(new Size2(smallSize, size))
            {
                Mode = LorsaRa.Math.LinearAlgebra.Geometry.GeometryWithBorderModes.FillAndBorder
            });

            // With size 10, direction is (2.5, 5) and oposite is (-2.5, -5), so the flow line
            // crosses the body corner to corner through the origin.
            var direction = new Vector2(smallSize / 2, size / 2);
            var oposite = direction.Clone() * -1;
            var flow = new Line(direction, oposite);

            // With size 10 the action line runs from about (-1.667, 3.333) to (0, 3.333), so its
            // length is about 1.667 and the ellipse size is about 2.5.
            var action = new Line(new Vector2(-smallSize / 3, size / 3), new Vector2(0, size / 3));
            var actionSize = action.Direction.Norm * 1.5;
            var ellipse = new LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse(actionSize)
            {
                Mode = LorsaRa.Math.LinearAlgebra.Geometry.GeometryWithBorderModes.FillAndBorder
            };

            // Start plus half the direction is the line's midpoint, about (-0.833, 3.333) for size
            // 10.
            ellipse.Transform(MatrixD2.Translation(action.Start + (action.Direction / 2)));

            return new GroupNode(new ISceneNode<Vector2>[]
            {
                AlvoNor.Products.Helper.CreateSymbolBorderNode(-smallSize/ 2, smallSize / 2),
                body,
                flow.Node2D(),
                action.Node2D(),
                ellipse.Node2D()
            });
        }
    }
}
