/*
 * Draws the schema symbol of the MINIREG remote controller by extending the thermal sensor symbol
 * with a "Minireg" caption and a border-only frame around it. The caption and frame are added only
 * when the specification and its owner both exist.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G9.MINIREG.RemoteControler
{
	public class SchemaSymbolFactory : LorsaRa.Products.HVAC.Components.Sensor.Thermal.SchemaSymbolFactory
	{
		public SchemaSymbolFactory(Specification specification) : base(specification)
		{
		}

		protected override ISceneNode<Vector2> CreateNode()
		{
			LorsaRa.Products.HVAC.Components.Sensor.Thermal.Specification specification = Specification;
			GroupNode res = base.CreateNode() as GroupNode;
			if (specification != null && specification.Owner != null)
			{
				double size = Helper.SymbolSize;
				double spacing = Helper.SymbolSpacing;

				// The caption and the frame share this offset. For example, a symbol size of 10
				// with spacing 2 gives a translation of (7, 2.5).
				MatrixD2 translation = MatrixD2.Translation(size/2.0 + spacing, size/4.0);

				TextNode tn = new TextNode("Minireg", new TextMaterial<Vector2>("Arial", 7.5));
				tn.Transform(translation);
				res.Children.Add(tn);

				// The rectangle is 1.2 times the caption's content box and has its origin at its
				// center, so after the same translation it frames the text with a margin.
				Rectangle r = new Rectangle((tn.SizeWithContentBox) * 1.2, LorsaRa.Math.LinearAlgebra.Geometry.OriginLocation.Center, default(LorsaRa.Math.LinearAlgebra.Geometry.GeometryWithBorderModes));
				r.Mode = LorsaRa.Math.LinearAlgebra.Geometry.GeometryWithBorderModes.BorderOnly;
				GeometryNode<Rectangle> r1 = LorsaRa.Modelling.Scene.Nodes.Helper.Node2D(r, null);
				r1.Transform(translation);
				res.Children.Add(r1);
			}
			return res;
		}
	}
}
