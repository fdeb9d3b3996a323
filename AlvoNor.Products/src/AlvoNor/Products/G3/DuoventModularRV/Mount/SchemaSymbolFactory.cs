/*
 * Draws the mount's 2D schematic symbol: a bordered rectangle half as wide as it is tall, framed
 * by the common symbol border. The input sits on the left and the output on the right, both
 * oriented along E1.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;

using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;

using LorsaRa.Products;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.DuoventModularRV.Mount
{
    public class SchemaSymbolFactory : LorsaRa.Products.SchemaSymbolFactory
    {
        #region Constructors

        public SchemaSymbolFactory(Specification specification) : base(specification)
        {
        }

        #endregion

        #region Methods

        protected override ISceneNode<Vector2> CreateNode()
        {
            Data data = Specification.Data as Data;

            // Writes the schema port orientations into the shared Data, as the 3D factory does
            // under its own property key.
            data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] =
            new PortOrientation<Vector2>(Helper.SymbolLeftPortPosition, Vector2.E1);

            data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] =
            new PortOrientation<Vector2>(Helper.SymbolRightPortPosition, Vector2.E1);

            double size = Helper.SymbolSize;

            // Example: a SymbolSize of 1 gives a 0.5 by 1 rectangle and border arguments of -0.25
            // and 0.25.
            double squareSize = size / 2d;

            ISceneNode<Vector2> node = new GeometryNode<Rectangle>(new Rectangle(new Size2(squareSize, size))
                                                                        {
                                                                            Mode = GeometryWithBorderModes.Visible,
                                                                        });

            return new GroupNode(Helper.CreateSymbolBorderNode(-squareSize / 2d, squareSize / 2d),
                                 node);
        }
        #endregion
    }
}
