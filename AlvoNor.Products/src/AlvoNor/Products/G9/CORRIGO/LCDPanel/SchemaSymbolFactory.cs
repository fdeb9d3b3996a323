/*
 * Builds the LCD panel's schema symbol from the base node. When the specification has an owner, it
 * adds the owner's type as text and a border rectangle around it. Both are moved by the same
 * translation.
 */
using System;

using LorsaRa.Common.Collections;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;

using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Sensor.Thermal;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G9.CORRIGO.LCDPanel
{
	public class SchemaSymbolFactory : LorsaRa.Products.HVAC.Components.Sensor.Thermal.SchemaSymbolFactory
	{
		public SchemaSymbolFactory(Specification specification)
			: base(specification)
		{
		}

		protected override ISceneNode<Vector2> CreateNode()
		{
			var specification = Specification;
			// Assumes the base node is a GroupNode. Otherwise node is null and adding children
			// throws.
			var node = base.CreateNode() as GroupNode;
			if (specification != null && specification.Owner != null)
			{
				// Add symbol
				var size = AlvoNor.Products.Helper.SymbolSize;
				var spacing = AlvoNor.Products.Helper.SymbolSpacing;

				// The offset is half the symbol size plus spacing on x, and a quarter of the size
				// on y. Example: size 20 and spacing 4 give (14, 5).
				var m = MatrixD2.Translation(size/2 + spacing, size/4);

				var textNode = new TextNode(specification.Owner.Type.CurrentOrDefault(), new TextMaterial<Vector2>("Arial", 7.5));
				textNode.Transform(m);
				node.Children.Add(textNode);

				// The rectangle is 20% larger than the text's content box and is drawn as a border
				// only.
				var r = new Rectangle(textNode.SizeWithContentBox * 1.2);
				r.Mode = GeometryWithBorderModes.Border;

				var rectangleNode = r.Node2D(null);
				rectangleNode.Transform(m);
				node.Children.Add(rectangleNode);
			}
			return node;
		}
	}
}
