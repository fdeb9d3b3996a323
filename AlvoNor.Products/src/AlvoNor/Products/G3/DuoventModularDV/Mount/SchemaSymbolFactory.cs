/*
 * Draws the mount's 2D schematic symbol: a filled, bordered rectangle half as wide as it is tall,
 * inside a symbol border spanning that width. CreateNode also records where the input and output
 * ports attach on the symbol.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Products;

namespace AlvoNor.Products.G3.DuoventModularDV.Mount
{
    public class SchemaSymbolFactory : LorsaRa.Products.SchemaSymbolFactory
    {
        public SchemaSymbolFactory(Specification specification) :
            base(specification)
        {
        }

        protected override LorsaRa.Modelling.Scene.Nodes.ISceneNode<Vector2> CreateNode()
        {
            // Assumes the specification's data is the Mount Data type, otherwise the port writes
            // below throw.
            Data data = this.Specification.Data as Data;

            // Add AppearanceSchemaSymbolPortDataProperty to input and output port data.
            data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(Helper.SymbolLeftPortPosition, Vector2.E1);
            data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(Helper.SymbolRightPortPosition, Vector2.E1);

            // Example: a SymbolSize of 1 gives a 0.5 × 1 rectangle and a border from -0.25 to
            // 0.25.
            double length = Helper.SymbolSize;
            double width = length / 2;
            LorsaRa.Math.LinearAlgebra.Geometry.D2.Rectangle rectangle = new LorsaRa.Math.LinearAlgebra.Geometry.D2.Rectangle(new Size2(width, length))
            {
                Mode = LorsaRa.Math.LinearAlgebra.Geometry.GeometryWithBorderModes.BorderAndFill,
            };
            LorsaRa.Modelling.Scene.Nodes.D2.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D2.Rectangle> rectangleNode = new LorsaRa.Modelling.Scene.Nodes.D2.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D2.Rectangle>(rectangle);

            return new LorsaRa.Modelling.Scene.Nodes.D2.GroupNode(
                new LorsaRa.Modelling.Scene.Nodes.ISceneNode<Vector2>[]
                {
                    Helper.CreateSymbolBorderNode(-width / 2, width / 2),
                    rectangleNode,
                }
                );
        }
    }
}
