/*
 * Builds the recuperator's 2D schema symbol: two crossing polylines for the two air streams, a
 * closed hexagon in the middle, and optional bypass lines that carry damper symbols. Before
 * drawing, it stores a position and direction on each of the four AirInlet and AirExhaust ports so
 * connections meet the line ends. The first stream gets a bypass when the specification has one.
 * The second stream gets one when the owner's container specification is a DuoventCompact2018 one
 * with circulation or air mixing. It returns null when there is no data.
 */
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products;
using System.Linq;

namespace AlvoNor.Products.G3.DuoventCompact2018.Recuperator
{
    public class SchemaSymbolFactory : LorsaRa.Products.HVAC.Components.Recuperator.SchemaSymbolFactory
    {
        public SchemaSymbolFactory(Specification specification) : base(specification)
        {
        }

        public new Specification Specification => base.Specification as Specification;

        protected override ISceneNode<Vector2> CreateNode()
        {
            LorsaRa.Products.HVAC.Components.Recuperator.Data data = this.Specification.Data;
            if (data is null)
                return null;

            GroupNode group = new();

            // Damper symbols are a fifth of the symbol size, and half of that sets where the
            // bypass lines break around them.
            double damperSize = Helper.SymbolSize / 5;

            data.AirInlet.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(Helper.DoubleSymbolTopRightPortPosition, new Vector2(-1, 0));
            data.AirInlet.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<Vector2>(Helper.DoubleSymbolBottomLeftPortPosition, new Vector2(-1, 0));

            data.AirExhaust.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] =
                new PortOrientation<Vector2>(Helper.DoubleSymbolBottomRightPortPosition, Vector2.E1);

            data.AirExhaust.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] =
                new PortOrientation<Vector2>(Helper.DoubleSymbolTopLeftPortPosition, Vector2.E1);

            double circleRadius = System.Math.Sqrt(2);
            // circleRadius is √2, so side is √2·SymbolSize and the square's half diagonal equals
            // SymbolSize; for example, SymbolSize 0.1 gives side ≈ 0.1414 and halfDiagonal 0.1.
            double side = Helper.SymbolSize * 2 / circleRadius;

            double halfDiagonal = System.Math.Sqrt(2 * side * side) / 2;
            double halfSymbolSize = Helper.SymbolSize / 2;
            // Two thirds of halfDiagonal; this is the y at which the hexagon's sloping edges meet
            // its vertical sides.
            double intersection = halfDiagonal / 1.5;

            // This gap keeps the two stream lines apart where they run vertically through the
            // centre.
            double linesDistance = 0.002;
            double pointX = Helper.SymbolSize / 1.5;

            // X2 of the top-left port; the streams bend at ±height where x is about ±halfDiagonal.
            double height = Helper.DoubleSymbolTopLeftPortPosition.X2;

            // The first stream runs from the bottom-left port to the top-right port, just left of
            // x = 0. Indexes 0–5 form one polyline, and the bypass points added later start at
            // index 6.
            PolylineMesh mesh = new PolylineMesh();
            mesh.Points.Add(Helper.DoubleSymbolBottomLeftPortPosition);
            mesh.Points.Add(new Vector2(-halfDiagonal, -height));
            mesh.Points.Add(new Vector2(-linesDistance, -halfSymbolSize));
            mesh.Points.Add(new Vector2(-linesDistance, halfSymbolSize));
            mesh.Points.Add(new Vector2(halfDiagonal - linesDistance, height));
            mesh.Points.Add(Helper.DoubleSymbolTopRightPortPosition);
            mesh.ChildrenIndexes.Add(new(0, 1, 2, 3, 4, 5));

            // This is the mirror path, from the top-left port to the bottom-right port, just right
            // of x = 0.
            PolylineMesh secondMesh = new PolylineMesh();
            secondMesh.Points.Add(Helper.DoubleSymbolTopLeftPortPosition);
            secondMesh.Points.Add(new Vector2(linesDistance - halfDiagonal, height));
            secondMesh.Points.Add(new Vector2(linesDistance, halfSymbolSize));
            secondMesh.Points.Add(new Vector2(linesDistance, -halfSymbolSize));
            secondMesh.Points.Add(new Vector2(halfDiagonal, -height));
            secondMesh.Points.Add(Helper.DoubleSymbolBottomRightPortPosition);
            secondMesh.ChildrenIndexes.Add(new(0, 1, 2, 3, 4, 5));
            
            // Each stream gets its own group so that a damper can later be added next to its line.
            var doubleNode = new GroupNode();
            doubleNode.Children.Add(LorsaRa.Modelling.Scene.Nodes.Helper.Node2D(mesh));
            var rightNode = new GroupNode();
            rightNode.Children.Add(LorsaRa.Modelling.Scene.Nodes.Helper.Node2D(secondMesh));
            group.Children.Add(doubleNode);
            group.Children.Add(rightNode);

            Polyline poly = new Polyline();

            // The hexagon has its top and bottom vertices at ±1.25·halfDiagonal and vertical sides
            // at ±pointX between ±intersection; repeating the first point closes it.
            poly.Points.Add(new Vector2(0, halfDiagonal * 1.25));
            poly.Points.Add(new Vector2(pointX, intersection));
            poly.Points.Add(new Vector2(pointX, -intersection));
            poly.Points.Add(new Vector2(0, -halfDiagonal * 1.25));
            poly.Points.Add(new Vector2(-pointX, -intersection));
            poly.Points.Add(new Vector2(-pointX, intersection));
            poly.Points.Add(poly.Points.First());

            group.Children.Add(LorsaRa.Modelling.Scene.Nodes.Helper.Node2D(poly));

            if (Specification.HasBypass)
            {
                double bypassOffset = halfDiagonal;
                // With SymbolSize 0.1, halfDiagonal is 0.1 and pointX ≈ 0.0667, so this is −0.125
                // − 0.0333 ≈ −0.158, below the hexagon's bottom vertex.
                double arrowHeight = -halfDiagonal * 1.25 - ((bypassOffset - pointX));

                mesh.Points.Add(new Vector2(bypassOffset, height));
                mesh.Points.Add(new Vector2(bypassOffset, damperSize / 2));
                mesh.Points.Add(new Vector2(bypassOffset, -damperSize / 2));
                mesh.Points.Add(new Vector2(bypassOffset, -intersection));
                mesh.Points.Add(new Vector2(0, arrowHeight));
                mesh.Points.Add(new Vector2(-halfDiagonal, arrowHeight));
                // Indexes 6–7 run from the top down to the damper. Indexes 8–11 run from below it
                // down and across, then reuse point 1 to rejoin the stream.
                mesh.ChildrenIndexes.Add(new(6, 7));
                mesh.ChildrenIndexes.Add(new(8, 9, 10, 11, 1));

                var damperNode = CreateDamperNode(damperSize, false);
                // The damper is built at the origin and moved onto the bypass line, into the gap
                // between points 7 and 8.
                damperNode.Transform(MatrixD2.Translation(new Vector2(bypassOffset, 0)));
                doubleNode.Children.Add(damperNode);
            }

            // The chain goes through the owner's container, so a recuperator without an owner or
            // container, or inside another product, never gets the second bypass.
            if ((Specification?.Owner?.Container?.Specification as Products.G3.DuoventCompact2018.Specification) is not null)
            {
                Products.G3.DuoventCompact2018.Specification compact = this.Specification.Owner.Container.Specification as Products.G3.DuoventCompact2018.Specification;

                if (Helper.HasCirculation(compact) || Helper.HasAirMixing(compact))
                {
                    // This sits just outside the second stream's left bend. Indexes 6–7 and 8–9
                    // draw the line above and below the damper across the full height.
                    double bypassOffset = -halfDiagonal - linesDistance;

                    secondMesh.Points.Add(new Vector2(bypassOffset, height));
                    secondMesh.Points.Add(new Vector2(bypassOffset, damperSize / 2));
                    secondMesh.Points.Add(new Vector2(bypassOffset, -damperSize / 2));
                    secondMesh.Points.Add(new Vector2(bypassOffset, -height));

                    secondMesh.ChildrenIndexes.Add(new(6, 7));
                    secondMesh.ChildrenIndexes.Add(new(8, 9));


                    var damperNode = CreateDamperNode(damperSize, false);
                    damperNode.Transform(MatrixD2.Translation(new Vector2(bypassOffset, 0)));
                    rightNode.Children.Add(damperNode);
                }
            }

            return group;
        }
    }
}
