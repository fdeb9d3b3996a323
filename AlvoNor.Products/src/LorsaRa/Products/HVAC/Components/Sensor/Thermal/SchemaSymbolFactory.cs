/*
 * Draws a sensor symbol as a small ellipse moved up to half the symbol height, with a vertical
 * stem from the origin that stops just below it, grouped into one scene node. CreateNode draws
 * without consulting the specification's data.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Products;

using Helper = AlvoNor.Products.Helper;
using NodeHelper = LorsaRa.Modelling.Scene.Nodes.Helper;

using static System.Math;

namespace LorsaRa.Products.HVAC.Components.Sensor.Thermal
{
	public class SchemaSymbolFactory : Products.SchemaSymbolFactory
	{
		public SchemaSymbolFactory(Specification specification)
			: base(specification)
		{
		}

		public new Specification
			Specification
		{
			get
			{
				// The cast yields null when the base holds a specification of another type.
				return base.Specification as Specification;
			}
		}

		protected override ISceneNode<Vector2>
			CreateNode()
		{
			// With SymbolSize 7.5: s = 1 and the ellipse is centred at (0, 3.75); the stem runs
			// from the origin to y = 3.25, stopping s/2 below the centre.
			double symbolSize = AlvoNor.Products.Helper.SymbolSize;
			double s = symbolSize / 7.5;
			Vector2 p = new Vector2(0, symbolSize / 2);

			GeometryNode<Ellipse> ellipseNode =
				NodeHelper.Node2D(new Ellipse(s))
			;

			// The ellipse is built at the origin and only then moved to p.
			ellipseNode.Transform(MatrixD2.Translation(p));

			return
				new GroupNode(
					ellipseNode
					,NodeHelper.Node2D(
						new Line(
							Vector2.Zero
							,new Vector2(0, p.X2 - s / 2)
						)
					)
				)
			;
		}
	}

}
