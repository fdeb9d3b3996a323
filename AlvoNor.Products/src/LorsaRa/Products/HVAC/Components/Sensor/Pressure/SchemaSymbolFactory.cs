/*
 * Builds a pressure sensor's two-dimensional schema symbol: a vertical stem from the origin and a
 * gauge outline drawn as one polyline, both scaled from the shared symbol size and grouped into
 * one node.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Common.Collections;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Products;

using Helper = AlvoNor.Products.Helper;
using NodeHelper = LorsaRa.Modelling.Scene.Nodes.Helper;

using static System.Math;

namespace LorsaRa.Products.HVAC.Components.Sensor.Pressure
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
				return base.Specification as Specification;
			}
		}

		protected override ISceneNode<Vector2>
			CreateNode()
		{
			// Without data no symbol is built and null is returned.
			if (Specification.Data == null)
			{
				return null;
			}

			double symbolSize = AlvoNor.Products.Helper.SymbolSize;

			double innerSize = AlvoNor.Products.Helper.SymbolSize / 3;

			double sectionHeight = symbolSize / 3;

			// For a symbol size of 9: innerSize and sectionHeight are 3, sectionMiddle is (3 + 9)
			// / 2 = 6, a is 1 and b is 1.5.
			double sectionMiddle = (sectionHeight + symbolSize) / 2;


			double angle = PI, angleSeparation = PI / 10;
			double a = innerSize / 3;
			double b = innerSize / 2;

			var gaugePoints = new System.Collections.Generic.List<Vector2>(14);

			gaugePoints.Add(new Vector2(-a, sectionMiddle + b * 1.5));
			// Eleven points step the angle from pi to 2 pi in tenths of pi, tracing the lower half
			// of an ellipse with half-widths a and b around (0, sectionMiddle); for size 9 it runs
			// from (-1, 6) through (0, 4.5) to (1, 6).
			for (var i = 0; i < 11; i++)
			{
				gaugePoints.Add(new Vector2(
						a * Cos(angle)
						,sectionMiddle + b * Sin(angle)
					)
				);
				angle += angleSeparation;
			}
			gaugePoints.Add(new Vector2(a + 0.001, sectionMiddle));
			gaugePoints.Add(new Vector2(a - 0.001, sectionMiddle));

			// The stem ends at half the symbol size, which equals sectionMiddle minus b, so it
			// meets the lowest point of the arc.
			return new GroupNode(
				NodeHelper.Node2D(
					new Line(
						Vector2.Zero
						,new Vector2(0, symbolSize / 2)
					)
				)
				,NodeHelper.Node2D<Polyline>(
					new Polyline(new NotifyChangeList<Vector2>(gaugePoints, false))
				)
			);
		}
	}
}
