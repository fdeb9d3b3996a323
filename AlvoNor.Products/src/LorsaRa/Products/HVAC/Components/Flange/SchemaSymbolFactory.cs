/*
 * Creates the schema symbol for a flange. It writes left and right port orientations, both facing
 * along Vector2.E1, into the air section's input and output port data. It then returns an empty
 * group node, so the flange draws no shape of its own but its ports are still placed.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;

namespace LorsaRa.Products.HVAC.Components.Flange
{
    public class SchemaSymbolFactory : LorsaRa.Products.SchemaSymbolFactory
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SchemaSymbolFactory"/> class.
        /// </summary>
        /// <param name="specification">The specification.</param>
        public SchemaSymbolFactory(Specification specification) : base(specification)
        {
        }

        #endregion Constructors

        #region SchemaSymbolFactory

        protected override ISceneNode<Vector2> CreateNode()
        {
            // The cast expects filter-free flange Data with Air set, or the port assignments below
            // throw.
            var data = Specification.Data as Data;
            data.Air.InputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty] =
                new PortOrientation<Vector2>(AlvoNor.Products.Helper.SymbolLeftPortPosition, Vector2.E1);
            data.Air.OutputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty] =
                new PortOrientation<Vector2>(AlvoNor.Products.Helper.SymbolRightPortPosition, Vector2.E1);

            // The group has no children, so nothing is drawn.
            return new GroupNode();
        }

        #endregion SchemaSymbolFactory
    }
}
