/*
 * Builds the schema symbol of a conjunction. Besides returning an empty group node, it places the
 * air input port on the symbol's left and the output port on its right by writing orientation
 * entries into the port data.
 */
namespace LorsaRa.Products.HVAC.Components.Conjunction
{
    using LorsaRa.Modelling.Scene;
    using LorsaRa.Modelling.Scene.Nodes.D2;
    using LorsaRa.Math.LinearAlgebra;
    using LorsaRa.Products;
    using Helper = LorsaRa.Products.Helper;

    public class SchemaSymbolFactory :
        LorsaRa.Products.SchemaSymbolFactory
    {
        public SchemaSymbolFactory(Specification specification)
            : base(specification)
        { 
        }

        protected override LorsaRa.Modelling.Scene.Nodes.ISceneNode<Vector2> CreateNode()
        {
            // The specification data must be conjunction Data. Otherwise the as cast gives null
            // and the Air access below throws.
            LorsaRa.Products.HVAC.Components.Conjunction.Data data = Specification.Data as LorsaRa.Products.HVAC.Components.Conjunction.Data;

            // The input port gets the left symbol position and the output port the right one. Both
            // use Vector2.E1 as their direction.
            data.Air.InputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty]
                = new LorsaRa.Products.PortOrientation<Vector2>(
                    AlvoNor.Products.Helper.SymbolLeftPortPosition,
                    Vector2.E1);

            data.Air.OutputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty]
                = new LorsaRa.Products.PortOrientation<Vector2>(
                    AlvoNor.Products.Helper.SymbolRightPortPosition,
                    Vector2.E1);

            // The node has no children. The orientation writes above are the lasting effect of
            // this method and are repeated each time it runs.
            return new GroupNode();
        }
    }
}
