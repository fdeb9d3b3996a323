/*
 * Builds the 2D schema symbol for a direct evaporator. CreateNode places the air input port at the
 * left and the air output port at the right, both facing along E1; the liquid ports get no
 * orientation here. It then draws a bordered rectangle half the symbol size wide and the full size
 * tall, crosses it with a diagonal line through the origin, and groups both with a symbol border
 * node.
 */
#region Using Directives

using LorsaRa.Products.Specifications;

using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;

using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Common.Collections;

#endregion

namespace LorsaRa.Products.HVAC.Components.DirectEvaporator 
{
	/// <summary>
	///		Creates the schema symbol for a direct evaporator.
	/// </summary>
	public class SchemaSymbolFactory : LorsaRa.Products.SchemaSymbolFactory
	{
		public SchemaSymbolFactory(
			Specification specification )
			: base( specification )
		{

		}

		protected override ISceneNode<Vector2>   
			CreateNode()
		{
			// Specification.Data must be a direct evaporator Data with Air set, or the port
			// assignments below dereference null.
			Data
				specData = Specification.Data as Data;

			specData.Air.InputPortData.AditionalPortProperties[
				Helper.AppearanceSchemaSymbolPortDataProperty] =
				new PortOrientation<Vector2>(
					AlvoNor.Products.Helper.SymbolLeftPortPosition,
                    Vector2.E1 );

			specData.Air.OutputPortData.AditionalPortProperties[
				Helper.AppearanceSchemaSymbolPortDataProperty] =
				new PortOrientation<Vector2>(
					AlvoNor.Products.Helper.SymbolRightPortPosition,
					Vector2.E1 );

			// With SymbolSize 40, medium is 20 and quarter is 10, giving a 20 by 40 rectangle.
			double
				size = AlvoNor.Products.Helper.SymbolSize,
				medium = size / 2,
				quarter = size / 4;

			Rectangle
				border = new Rectangle( new Size2( medium, size ) );

			border.Mode = LorsaRa.Math.LinearAlgebra.Geometry.GeometryWithBorderModes.Border;

			GeometryNode<Rectangle> 
				radiatorNode = new GeometryNode<Rectangle>(
					border );

			// p2 is the negation of a copy of p1, so for quarter 10 and medium 20 the line runs
			// from (10,20) to (-10,-20).
			Vector2
				p1 = new Vector2( quarter, medium ),
				p2 = p1.Clone( ) * -1;

			Line
				line = new Line( p1, p2 );

			// The border node spans -quarter to quarter, e.g. -10 to 10.
			GroupNode
				groupNode = new GroupNode(
					AlvoNor.Products.Helper.CreateSymbolBorderNode(
						-quarter, quarter ),
					radiatorNode,
					line.Node2D( ) );

			return groupNode;
		}
	}
}
