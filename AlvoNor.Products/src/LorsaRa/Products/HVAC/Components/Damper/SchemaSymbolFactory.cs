/*
 * Builds the 2D schema symbol for a damper from the damper data held by the specification.
 * CreateNode first writes left and right orientations into the air input and output port data, so
 * it changes the data it reads. It then draws a bordered ellipse of a quarter symbol size and a
 * diagonal line cut into two segments with a gap around the centre. Finally it groups both with a
 * symbol border node.
 */
#region Using Directives

using LorsaRa.Products.Specifications;

using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;

using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Common.Collections;

#endregion

namespace LorsaRa.Products.HVAC.Components.Damper 
{
	/// <summary>
	///		Creates the schema symbol for a damper.
	/// </summary>
	public class SchemaSymbolFactory : LorsaRa.Products.SchemaSymbolFactory
	{
		public SchemaSymbolFactory(
			Specification specification )
			: base( specification )
		{

		}

		protected override ISceneNode<Vector2> CreateNode()
		{
			// Specification.Data must be a damper Data with Air set; otherwise the next statement
			// dereferences null.
			Data
				specData = Specification.Data as Data;

            // Input sits at the left and output at the right, both facing along E1, so air is
            // drawn flowing left to right.
            specData.Air.InputPortData.AditionalPortProperties[
                Helper.AppearanceSchemaSymbolPortDataProperty] =
                new PortOrientation<Vector2>(
                    AlvoNor.Products.Helper.SymbolLeftPortPosition,
                    Vector2.E1);

            specData.Air.OutputPortData.AditionalPortProperties[
                Helper.AppearanceSchemaSymbolPortDataProperty] =
                new PortOrientation<Vector2>(
                    AlvoNor.Products.Helper.SymbolRightPortPosition,
                    Vector2.E1);

            // With SymbolSize 40, size is 10: the ellipse is 10 by 10, and the polyline points are
            // (-15,-15), (-5,-5), (5,5) and (15,15).
            double
				size = AlvoNor.Products.Helper.SymbolSize / 4.0;

			Ellipse
				border = new Ellipse(new Size2(size, size) );

			border.Mode = LorsaRa.Math.LinearAlgebra.Geometry.GeometryWithBorderModes.Border;

			GeometryNode<Ellipse>
				ellipse = border.Node2D( );

			PolylineMesh
				polyline = new PolylineMesh( );

			polyline.Points.Add( new Vector2( -size*1.5, -size*1.5 ) );
			polyline.Points.Add( new Vector2( -size*0.5, -size*0.5 ) );
			polyline.Points.Add( new Vector2( size*0.5, size*0.5 ) );
			polyline.Points.Add( new Vector2( size*1.5, size*1.5 ) );

			// Indexing points 0–1 and 2–3 as separate polylines leaves the stretch between points
			// 1 and 2 undrawn, so the diagonal stops short of the centre.
			polyline.ChildrenIndexes.Add(
				new LorsaRa.Math.LinearAlgebra.Geometry.IndexPolyline( 0, 1 ) );
			polyline.ChildrenIndexes.Add(
				new LorsaRa.Math.LinearAlgebra.Geometry.IndexPolyline( 2, 3 ) );

			// The border node spans -size/2 to size/2, e.g. -5 to 5 for size 10.
			GroupNode
				groupNode = new GroupNode(
					AlvoNor.Products.Helper.CreateSymbolBorderNode(
						-size / 2.0, size / 2.0 ),
					ellipse,
					polyline.Node2D( ) );
			
			return groupNode;
		}
	}
}
