/*
 * Builds the 2D schema symbol of a recuperator unit by turning each part of the unit's
 * ProductContent into a symbol node and grouping the results in one GroupNode.
 */
using System.Collections.Generic;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Products;

namespace LorsaRa.Products.HVAC.Units.Recuperator {
    public class SchemaSymbolFactory : Products.SchemaSymbolFactory {
        public SchemaSymbolFactory(Specification specification) : base(specification) {
        }

        /// <summary>
        /// Casts the base specification to this unit's Specification type, and is null when the
        /// cast fails.
        /// </summary>
        public new Specification Specification => base.Specification as Specification;

        /// <summary>
        /// Nodes follow the order of ProductContent, and parts for which Helper.SchemaSymbolNode
        /// returns null are left out of the group.
        /// </summary>
        protected override ISceneNode<Vector2> CreateNode() {
            Data data = Specification.Data;
            List<ISceneNode<Vector2>> nodes = new List<ISceneNode<Vector2>>();
            foreach(Product product in data.ProductContent) {
                ISceneNode<Vector2> node = Helper.SchemaSymbolNode(product);
                if(node != null) {
                    nodes.Add(node);
                }
            }
            return new GroupNode(nodes);
        }

        protected override IMultiCulture<string> CreateDefaultAppearanceName() {
            return new ResourceValue<string>("AppearanceCompoundSchemaSymbol");
        }
    }
}
