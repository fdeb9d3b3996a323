/*
 * Builds the 2D schema symbol of a recuperator as a group of scene nodes: two crossing polylines
 * for the inlet and exhaust air paths, with a hexagon drawn over their crossing. CreateNode also
 * stores a position and direction on each of the four ports, so connections meet the symbol at its
 * corners. Optional branches extend the same polylines and add a damper each: a bypass on the
 * inlet path, and a circulation or mixing branch on the exhaust path. The second branch is only
 * considered when the owner's container specification is a DuoventModularDV specification. All
 * sizes derive from Helper.SymbolSize and the Helper double-symbol port positions.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;
using AlvoNor.Service.Common;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.Specifications;
using System;
using System.Linq;

namespace AlvoNor.Products.G3.DuoventModularDV.Recuperator;

public class SchemaSymbolFactory : LorsaRa.Products.HVAC.Components.Recuperator.SchemaSymbolFactory
{
    public SchemaSymbolFactory(Specification specification) : base(specification) { }

    /// <summary>
    /// The cast yields null when the base specification is of another type.
    /// </summary>
    public new Specification Specification => base.Specification as Specification;
    protected override ISceneNode<Vector2> CreateNode()
    {
      
        // Without data no symbol is built and null is returned.
        var data = this.Specification.Data;
        if (data == null) return null;
        var node = new GroupNode();  
        // widthhalf sets the damper size and the gap left in a branch line for it.
        double widthhalf = Helper.SymbolSize / 5;
        
        // Inlet air enters top right and leaves bottom left, with both ports facing -X; exhaust
        // enters top left and leaves bottom right, with both facing +X.
        data.AirInlet.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(Helper.DoubleSymbolTopRightPortPosition, new Vector2(-1, 0));
        data.AirInlet.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(Helper.DoubleSymbolBottomLeftPortPosition, new Vector2(-1, 0));
        data.AirExhaust.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(Helper.DoubleSymbolBottomRightPortPosition, new Vector2(1, 0));
        data.AirExhaust.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(Helper.DoubleSymbolTopLeftPortPosition, new Vector2(1, 0));

        var sqrt2 = System.Math.Sqrt(2);
        // lengthHalf is 2S/√2, and sideLen = √(2·lengthHalf²)/2 reduces to S; for S = 0.1,
        // lengthHalf ≈ 0.1414 and sideLen = 0.1.
        var lengthHalf = Helper.SymbolSize * 2 / (sqrt2);
        var sideLen = Math.Sqrt(2 * lengthHalf * lengthHalf) / 2;
        var ofset1 = Helper.SymbolSize / 2;
        var ofset2 = sideLen / 1.5;
        // The two paths run their vertical middle segments at x = -0.002 and x = +0.002, so they
        // do not lie on top of each other.
        var tmpOfset = 0.002;
        var bypassZero = Helper.SymbolSize / 1.5;
        // The X2 component of the top-left port is used below as the y of the bend points.
        var ofsetx = Helper.DoubleSymbolTopLeftPortPosition.X2;

        var lineInlet = new PolylineMesh();
        var lineExt = new PolylineMesh();
        lineInlet.Points.Add(Helper.DoubleSymbolBottomLeftPortPosition);
        lineInlet.Points.Add(new Vector2(-sideLen, -ofsetx));
        lineInlet.Points.Add(new Vector2(-tmpOfset, -ofset1));
        lineInlet.Points.Add(new Vector2(-tmpOfset, ofset1));
        lineInlet.Points.Add(new Vector2(sideLen - tmpOfset, ofsetx));
        lineInlet.Points.Add(Helper.DoubleSymbolTopRightPortPosition);
        // Points 0 to 5 are drawn as one stroke; the bypass appends points from index 6 to this
        // same mesh.
        lineInlet.ChildrenIndexes.Add(new IndexPolyline(0, 1, 2, 3, 4, 5));
        
        lineExt.Points.Add(Helper.DoubleSymbolTopLeftPortPosition);
        lineExt.Points.Add(new Vector2(tmpOfset - sideLen, ofsetx));
        lineExt.Points.Add(new Vector2(tmpOfset, ofset1));
        lineExt.Points.Add(new Vector2(tmpOfset, -ofset1));
        lineExt.Points.Add(new Vector2(sideLen, -ofsetx));
        lineExt.Points.Add(Helper.DoubleSymbolBottomRightPortPosition);
        lineExt.ChildrenIndexes.Add(new IndexPolyline(0, 1, 2, 3, 4,5));

        // Each path has its own group, so a branch damper joins the group of the path it belongs
        // to.
        var groupInlet = new GroupNode();
        groupInlet.Children.Add(lineInlet.Node2D());
        var groupExt = new GroupNode();
        groupExt.Children.Add(lineExt.Node2D());
        node.Children.Add(groupInlet);
        node.Children.Add(groupExt);
       
        //draw hexagon
        var hProfile = new Polyline();
        // The top and bottom vertices lie at ±1.25·sideLen, and the sides at x = ±bypassZero
        // between ±ofset2; repeating the first point closes the outline.
        hProfile.Points.Add(new Vector2(0, sideLen * 1.25));
        hProfile.Points.Add(new Vector2(bypassZero, ofset2));
        hProfile.Points.Add(new Vector2(bypassZero, -ofset2));
        hProfile.Points.Add(new Vector2(0, -sideLen * 1.25));
        hProfile.Points.Add(new Vector2(-bypassZero, -ofset2));
        hProfile.Points.Add(new Vector2(-bypassZero, ofset2));
        hProfile.Points.Add(hProfile.Points.First());

        node.Children.Add(hProfile.Node2D());

        if (this.Specification.HasBypass)
        {
            var x1 = sideLen;
            // For S = 0.1, bypassZero ≈ 0.0667, so y1 = -0.125 - 0.0333 ≈ -0.1583, which is below
            // the hexagon's bottom vertex.
            var y1 = -sideLen * 1.25 - (x1 - bypassZero);

            lineInlet.Points.Add(new Vector2(x1, ofsetx));
            lineInlet.Points.Add(new Vector2(x1, widthhalf/2));
            lineInlet.Points.Add(new Vector2(x1, -widthhalf/2));
            lineInlet.Points.Add(new Vector2(x1, -ofset2));
            lineInlet.Points.Add(new Vector2(0, y1));
            lineInlet.Points.Add(new Vector2(-sideLen, y1));
            // Stroke 6–7 ends above the damper gap; stroke 8–11 resumes below it, runs under the
            // hexagon, and rejoins the inlet path at its point 1.
            lineInlet.ChildrenIndexes.Add(new IndexPolyline(6, 7));
            lineInlet.ChildrenIndexes.Add(new IndexPolyline(8, 9, 10, 11, 1));
        
            var damper = CreateDamperNode(widthhalf, false);
            // The damper is built at the origin, and the translation centres it in the gap at x1.
            damper.Transform(MatrixD2.Translation(new Vector2(x1, 0)));
            groupInlet.Children.Add(damper);
        }
        // Without a DuoventModularDV container specification, the symbol is returned without the
        // circulation branch.
        if (!(this.Specification.Owner?.Container?.Specification is DuoventModularDV.Specification spec)) return node;

        if (Helper.HasCirculation(spec) || Helper.HasAirMixing(spec))
        {
            // A vertical line to the left of the exhaust path, split into strokes 6–7 and 8–9
            // around a gap of widthhalf that holds the damper.
            var x = -sideLen - tmpOfset;
            lineExt.Points.Add(new Vector2(x, ofsetx));
            lineExt.Points.Add(new Vector2(x, widthhalf/2));
            lineExt.Points.Add(new Vector2(x, -widthhalf/2));
            lineExt.Points.Add(new Vector2(x, -ofsetx));
            lineExt.ChildrenIndexes.Add(new IndexPolyline(6, 7));
            lineExt.ChildrenIndexes.Add(new IndexPolyline(8, 9));
            
            var damper = CreateDamperNode(widthhalf, false);
            damper.Transform(MatrixD2.Translation(new Vector2(x, 0)));
            groupExt.Children.Add(damper);
        }
        return node;
    }

}
