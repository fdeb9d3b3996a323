/*
 * Builds the fan's 2D schema symbol: a filled circle the size of the symbol, two line segments
 * across it, and a border node, all grouped together. Before drawing, it records the left and
 * right symbol port positions on the air input and output port data, so connections attach to the
 * sides of the symbol.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Products.Specifications;
using System;
using StatePressures = LorsaRa.Physics.Flows.Characteristics.Pressure;

namespace LorsaRa.Products.HVAC.Components.Fan
{
    public class SchemaSymbolFactory : Products.SchemaSymbolFactory
    {
        #region Constructors and Destructors
        public SchemaSymbolFactory(Specification specification)
            : base(specification)
        {
        }
        #endregion Constructors and Destructors

        #region Overridden methods
        protected override ISceneNode<Vector2> CreateNode()
        {
            var data = Specification.Data as Data;
            // Both ports get the orientation Vector2.E1, so the left input and the right output
            // point the same way along the flow.
            data.Air.InputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(AlvoNor.Products.Helper.SymbolLeftPortPosition, Vector2.E1);
            data.Air.OutputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(AlvoNor.Products.Helper.SymbolRightPortPosition, Vector2.E1);

            // Half the symbol size is the circle's radius, so the four points below, taken at
            // fixed angles in radians, lie on the ellipse's outline.
            var size = AlvoNor.Products.Helper.SymbolSize / 2.0;
            var ellipse = new Ellipse(new Size2(AlvoNor.Products.Helper.SymbolSize)) { Mode = LorsaRa.Math.LinearAlgebra.Geometry.GeometryWithBorderModes.Fill };
            var ellipseNode = new GeometryNode<Ellipse>(ellipse);

            var polyline = new PolylineMesh();
            polyline.Points.Add(new Vector2(size * System.Math.Cos(0.523598776), size * System.Math.Sin(0.523598776)));
            polyline.Points.Add(new Vector2(size * System.Math.Cos(2.0943951), size * System.Math.Sin(2.0943951)));
            polyline.Points.Add(new Vector2(size * System.Math.Cos(4.27605667), size * System.Math.Sin(4.27605667)));
            polyline.Points.Add(new Vector2(size * System.Math.Cos(5.84685299), size * System.Math.Sin(5.84685299)));
            // The segments join points 0–1 and 2–3, so the two lines do not touch each other.
            polyline.ChildrenIndexes.Add(new Math.LinearAlgebra.Geometry.IndexPolyline(0, 1));
            polyline.ChildrenIndexes.Add(new Math.LinearAlgebra.Geometry.IndexPolyline(2, 3));

            return new GroupNode(AlvoNor.Products.Helper.CreateSymbolBorderNode(-size, size), ellipseNode, polyline.Node2D());
        }
        #endregion Overridden methods
    }
}
