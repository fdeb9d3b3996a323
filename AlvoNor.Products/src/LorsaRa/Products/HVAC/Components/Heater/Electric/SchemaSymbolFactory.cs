/*
 * Builds the two-dimensional schema symbol of an electric heater. It also places the air input
 * port on the symbol's left and the air output port on its right. The drawing uses w = h / 2 and
 * combines a filled w-by-h rectangle, a diagonal from (w/2, h/2) to (-w/2, -h/2), a four-point
 * zigzag, and two crossed segments with a filled ellipse at their midpoint. Everything is grouped
 * with a border node spanning -w/2 to +w/2.
 */
using LorsaRa.Physics;

using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Math.LinearAlgebra;

using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;

namespace LorsaRa.Products.HVAC.Components.Heater.Electric;

public class SchemaSymbolFactory : LorsaRa.Products.SchemaSymbolFactory
{
    public SchemaSymbolFactory(Specification specification) : base(specification) { }

    protected override ISceneNode<Vector2> CreateNode()
    {
        Data data = Specification.Data as Data;
        // Writes into the port data of Specification.Data.Air, so Data must be of this namespace's
        // type and Air must be set before CreateNode runs. Both ports point along Vector2.E1.
        data.Air.InputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(AlvoNor.Products.Helper.SymbolLeftPortPosition, Vector2.E1);
        data.Air.OutputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(AlvoNor.Products.Helper.SymbolRightPortPosition, Vector2.E1);

        double h = AlvoNor.Products.Helper.SymbolSize;
        double w = h / 2;

        Rectangle rect = new(new Size2(w, h))
        {
            Mode = GeometryWithBorderModes.Filled
        };

        PolylineMesh polylines = new();
        polylines.Points.Add(new Vector2(w / 2, h / 2));
        polylines.Points.Add(new Vector2(-w / 2, -h / 2));
        polylines.ChildrenIndexes.Add(new IndexPolyline(0, 1));

        // The zigzag points are fractions of the half-width and half-height, for example (0.7 *
        // w/2, 0.5 * h/2) first.
        polylines.Points.Add(new Vector2(w / 2 * 0.7, h / 2 * 0.5));
        polylines.Points.Add(new Vector2(w / 2 * 0.2, h / 2 * -0.1));
        polylines.Points.Add(new Vector2(w / 2 * 0.7, h / 2 * -0.1));
        polylines.Points.Add(new Vector2(w / 2 * 0.2, h / 2 * -0.6));
        polylines.ChildrenIndexes.Add(new IndexPolyline(2, 3, 4, 5));

        polylines.Points.Add(new Vector2(-w / 3, h / 3));
        polylines.Points.Add(new Vector2(0, h / 3));
        polylines.ChildrenIndexes.Add(new IndexPolyline(6, 7));

        // For example, if SymbolSize were 2, then w = 1, side = (1/3, 0) and center = (-1/6, 2/3).
        // Rotating the same two points a quarter turn about that midpoint gives a crossing segment
        // of equal length.
        Vector2 side = polylines.Points[7] - polylines.Points[6];
        Vector2 center = polylines.Points[6] + side / 2;
        MatrixD2 transform = MatrixD2.Rotation(System.Math.PI / 2, center);

        polylines.Points.Add(transform.TransformPoint(new Vector2(-w / 3, h / 3)));
        polylines.Points.Add(transform.TransformPoint(new Vector2(0, h / 3)));
        polylines.ChildrenIndexes.Add(new IndexPolyline(8, 9));

        // In that example the ellipse gets side.Norm * 1.5 = 0.5, that is w / 2. It is then moved
        // from the origin to center.
        Ellipse ellipse = new(side.Norm * 1.5)
        {
            Mode = GeometryWithBorderModes.Filled
        };
        ellipse.Transform(MatrixD2.Translation(center));

        return new GroupNode(AlvoNor.Products.Helper.CreateSymbolBorderNode(-w / 2, +w / 2),
                             rect.Node2D(),
                             polylines.Node2D(),
                             ellipse.Node2D());
    }
}
