/*
 * Builds the 2D schema symbol of a unit with a heater. It groups the symbol node of each part
 * product under one GroupNode, in ProductContent order, and skips parts that produce no node.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Products.Specifications;
using LorsaRa.Physics.Flows.Conditions;
using LorsaRa.Products;

namespace LorsaRa.Products.HVAC.Units.UnitWithHeater
{
	public class SchemaSymbolFactory : LorsaRa.Products.SchemaSymbolFactory
	{
		public SchemaSymbolFactory(Specification specification)
			: base(specification)
		{ }

		/// <summary>
		/// CreateNode reads Data from this, so the factory must be built with a UnitWithHeater
		/// specification; any other type makes this null.
		/// </summary>
		public new Specification Specification
		{
			get
			{
				return base.Specification as Specification;
			}
		}

		protected override ISceneNode<Vector2> CreateNode()
		{
			UnitWithHeater.Data data = Specification.Data;
			GroupNode root = new GroupNode();
			foreach (Product product in data.ProductContent)
			{
				var node = product.SchemaSymbolNode();
				if (node != null)
					root.Children.Add(node);
			}
			return root;
		}

		protected override IMultiCulture<string> CreateDefaultAppearanceName()
		{
			return new ResourceValue<string>("AppearanceCompoundSchemaSymbol");
		}
	}
}
