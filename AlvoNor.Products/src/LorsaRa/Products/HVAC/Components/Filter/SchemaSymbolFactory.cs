/*
 * Builds the 2D schema symbol of a filter from the specification's data. CreateNode first stores a
 * port orientation for the air input and output in their additional port properties. The input is
 * placed at the left symbol port position and the output at the right, both facing along
 * Vector2.E1. It then draws a centered rectangle half as wide as the symbol and an arrow-shaped
 * open polyline, and groups them with the shared border node.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;

namespace LorsaRa.Products.HVAC.Components.Filter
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
            // The cast expects the specification's data to be a filter Data with Air set.
            // Otherwise the next line throws.
            var data = Specification.Data as Data;
            data.Air.InputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty] =
                new PortOrientation<Vector2>(AlvoNor.Products.Helper.SymbolLeftPortPosition, Vector2.E1);
            data.Air.OutputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty] =
                new PortOrientation<Vector2>(AlvoNor.Products.Helper.SymbolRightPortPosition, Vector2.E1);
            double symbolSize = AlvoNor.Products.Helper.SymbolSize;
            // With a SymbolSize of 10, portSize is 5, so the rectangle gets the size (5, 10)
            // around the origin.
            double portSize = symbolSize / 2;
            var center = new LorsaRa.Math.LinearAlgebra.Geometry.D2.Rectangle(new LorsaRa.Math.LinearAlgebra.Size2(portSize, symbolSize),
                OriginLocation.Center, LorsaRa.Math.LinearAlgebra.Geometry.GeometryWithBorderModes.Both);
            // The constructor was given Both, and Mode is switched to Net before the node is built
            // from the rectangle.
            center.Mode = GeometryWithBorderModes.Net;

            GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D2.Rectangle> centerNode = new GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D2.Rectangle>(center);

            LorsaRa.Math.LinearAlgebra.Geometry.D2.PolylineMesh polylineMesh = new LorsaRa.Math.LinearAlgebra.Geometry.D2.PolylineMesh();
            // The three points run from (0.3p, s/2) through the tip (0.5p, 0) to (0.3p, -s/2).
            // With s = 10 and p = 5, that is (1.5, 5), (2.5, 0) and (1.5, -5).
            polylineMesh.Points.Add(new Vector2(portSize * 0.3, symbolSize * 0.5));
            polylineMesh.Points.Add(new Vector2(portSize * 0.5, 0.0));
            polylineMesh.Points.Add(new Vector2(portSize * 0.3, symbolSize * -0.5));
            // One polyline through indexes 0, 1 and 2 joins the three points in that order,
            // leaving the shape open.
            polylineMesh.ChildrenIndexes.Add(new IndexPolyline(0, 1, 2));

            var polylineNode = polylineMesh.Node2D();

            // The children are grouped as border, rectangle, then polyline. The border spans -p/2
            // to p/2, for example -2.5 to 2.5 with p = 5, which is the same horizontal extent as
            // the centered rectangle.
            return new GroupNode(new ISceneNode<Vector2>[] {

                AlvoNor.Products.Helper.CreateSymbolBorderNode(-portSize / 2, portSize/2),
                centerNode,
                polylineNode
            });
        }

        #endregion SchemaSymbolFactory
    }
}
