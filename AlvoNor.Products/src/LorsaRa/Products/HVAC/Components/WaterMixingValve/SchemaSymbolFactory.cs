/*
 * Builds the 2D schema symbol for a water mixing valve as a group of triangles, an ellipse and
 * line segments, sized from the shared symbol size and spacing. Three triangles share one apex at
 * (size, -SymbolSize/4) and point in three directions. A fourth triangle sits at (size,
 * SymbolSize/2) and is ringed by an ellipse taken from its bounding box. A polyline mesh of five
 * separate two-point segments then joins these shapes to the symbol's edges, using triangle
 * corners and the box as end points, so moving a shape moves the matching line ends.
 */
using System;
using LorsaRa.Common.Collections;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.Specifications;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Products;

namespace LorsaRa.Products.HVAC.Components.WaterMixingValve;

public class SchemaSymbolFactory(Specification specification) : LorsaRa.Products.SchemaSymbolFactory(specification)
{
    public new Specification Specification
    {
        get => base.Specification as Specification;
    }

    protected override ISceneNode<Vector2> CreateNode()
    {
        // With no data there is no symbol, and callers get null rather than an empty group.
        if (Specification.Data == null)
            return null;

        // With a SymbolSize of 12 and a SymbolSpacing of 4, size is 2, arrow is 8, arrowSize is 3
        // and sArrowSize is -3, so the segments below run between y = -8 and y = 8.
        double size = AlvoNor.Products.Helper.SymbolSize / 6;
        double sSize = -size;
        double arrow = (AlvoNor.Products.Helper.SymbolSize + AlvoNor.Products.Helper.SymbolSpacing) / 2;
        GroupNode result = new GroupNode();

        double arrowSize = AlvoNor.Products.Helper.SymbolSize / 4;
        double sArrowSize = -AlvoNor.Products.Helper.SymbolSize / 4;

        var tArrow = CreateTriangle(arrowSize);
        var tArrow1 = CreateTriangle(arrowSize);
        var tArrow2 = CreateTriangle(arrowSize);
        // The rotations happen while the apex is still at the origin, so all three triangles turn
        // about their shared tip before one translation moves them together; tArrow stays at 0
        // degrees, tArrow1 turns 270 and tArrow2 turns 180.
        tArrow1.Transform(MatrixD2.Rotation(System.Math.PI * 1.5));
        tArrow2.Transform(MatrixD2.Rotation(System.Math.PI));

        var m = MatrixD2.Translation(new Vector2(size, sArrowSize));
        tArrow.Transform(m);
        tArrow1.Transform(m);
        tArrow2.Transform(m);
        result.Children.Add(tArrow.Node2D(null));
        result.Children.Add(tArrow1.Node2D(null));
        result.Children.Add(tArrow2.Node2D(null));

        var tCircle = CreateTriangle(arrowSize);

        m = MatrixD2.Translation(new Vector2(size, -sArrowSize * 2));
        tCircle.Transform(m);

        var bb = tCircle.BoundingBox;
        // The length of the bounding box diagonal sets the ellipse size; the mode is switched to
        // CenterDiameters after construction, and the ellipse is then moved by the box position.
        var c = new Ellipse(bb.Size.Norm, GeometryWithBorderModes.LeftTopCorner);
        c.Mode = GeometryWithBorderModes.CenterDiameters;
        var ellipse = c;
        ellipse.Transform(MatrixD2.Translation(bb.Position));

        result.Children.Add(tCircle.Node2D(null));
        result.Children.Add(ellipse.Node2D(null));

        var mainLine = new PolylineMesh();
        //Left
        mainLine.Points.Add(new Vector2(sSize, arrow));
        mainLine.Points.Add(new Vector2(sSize, -arrow));
        // Each pair of points forms its own segment through an IndexPolyline over the two indexes
        // just added, so points and index pairs must be appended together.
        mainLine.ChildrenIndexes.Add(new IndexPolyline(0, 1));
        //left top
        mainLine.Points.Add(new Vector2(sSize, sArrowSize));
        mainLine.Points.Add(new Vector2(tArrow1.Point1.X1, sArrowSize));
        mainLine.ChildrenIndexes.Add(new IndexPolyline(2, 3));
        //top
        mainLine.Points.Add(new Vector2(size, -arrow));
        // Ends at the y of tArrow's first corner, which in the example is -3 - 3 × 0.894 ≈ -5.68,
        // so the line runs from y = -8 to the arrow's base.
        mainLine.Points.Add(new Vector2(size, tArrow.Point1.X2));
        mainLine.ChildrenIndexes.Add(new IndexPolyline(4, 5));
        //bottom
        mainLine.Points.Add(new Vector2(size, arrow));
        // Point3 is the apex, at y = SymbolSize/2 (6 in the example), so this segment stops at the
        // tip of the ringed triangle.
        mainLine.Points.Add(new Vector2(size, tCircle.Point3.X2));
        mainLine.ChildrenIndexes.Add(new IndexPolyline(6, 7));
        //left-center
        mainLine.Points.Add(new Vector2(size, 0));
        // Ends half the ellipse size short of the box position's y.
        mainLine.Points.Add(new Vector2(size, bb.Position.X2 - bb.Size.Norm / 2));
        mainLine.ChildrenIndexes.Add(new IndexPolyline(8, 9));
        result.Children.Add(mainLine.Node2D(null));


        return result;
    }

    private static Triangle CreateTriangle(double size)
    {
        // Both base corners lie at distance size from the apex p3 at the origin, giving an
        // isosceles triangle; for size 3, p1 ≈ (-1.34, -2.68) and p2 ≈ (1.34, -2.68).
        var p1 = new Vector2(-0.5, -1).Normalized * size;
        var p2 = new Vector2(0.5, -1).Normalized * size;
        var p3 = Vector2.Zero;
        return new Triangle(p1, p2, p3)
        {
            Mode = GeometryWithBorderModes.CenterDiameters,
        };
    }
}
