/*
 * Builds the 2D schema symbol for a recuperator and records where its ports sit on that symbol.
 * CreateNode reads the specification's Data and stores a PortOrientation for the inlet and exhaust
 * input and output ports. It then draws one of three layouts chosen by Data.Type: Rotational,
 * CounterFlow, or any other type. Each layout puts the air paths into separate polyline meshes
 * under one root GroupNode. Bypass or mixing options add extra lines to those meshes, plus dampers
 * from CreateDamperNode, which are built around the origin and then translated into place.
 */
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Products.Specifications;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Common.Collections;
using System;
using System.Linq;

namespace LorsaRa.Products.HVAC.Components.Recuperator
{
    /// <summary>Factory tvorby recuperator symbolu</summary>
    public class SchemaSymbolFactory : LorsaRa.Products.SchemaSymbolFactory
    {
        /// <summary>Inicializuje instanci tridy SchemaSymbolFactory</summary>
        /// <param name="specification">Specifikace</param>
        public SchemaSymbolFactory(Specification specification)
            : base(specification)
        {
        }

        /// <summary>Specifikace</summary>
        public new Specification Specification
        {
            get
            {
                // The `as` cast gives null when the base specification is not a recuperator
                // Specification.
                return base.Specification as Specification;
            }
        }

        /// <summary>Vytvori node</summary>
        protected override ISceneNode<Vector2> CreateNode()
        {
            // Without data, no port orientation is written and no symbol is produced.
            Data data = Specification.Data;
            if (data == null)
            {
                return null;
            }

            // Root group that every branch adds to; it is the method's single non-null result.
            GroupNode node = new GroupNode();

            // A fifth of the symbol size, used as the damper size passed to CreateDamperNode and
            // as the gap left in bypass lines around a damper. For example, SymbolSize 1 gives a
            // step of 0.2.
            double step = AlvoNor.Products.Helper.SymbolSize / 5;
            if (data.Type == Type.Rotational)
            {
                // top right (1)
                data.AirInlet.InputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty] =
                    new PortOrientation<Vector2>(AlvoNor.Products.Helper.DoubleSymbolTopRightPortPosition, new Vector2(-1, 0));
                // In this layout, inlet air enters top right and leaves top left, and exhaust air
                // enters bottom left and leaves bottom right. Each port gets a position and a
                // direction vector under the same property key.
                data.AirInlet.OutputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty] =
                    new PortOrientation<Vector2>(AlvoNor.Products.Helper.DoubleSymbolTopLeftPortPosition, new Vector2(-1, 0));
                data.AirExhaust.InputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty] =
                    new PortOrientation<Vector2>(AlvoNor.Products.Helper.DoubleSymbolBottomLeftPortPosition, Vector2.E1);
                data.AirExhaust.OutputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty] =
                    new PortOrientation<Vector2>(AlvoNor.Products.Helper.DoubleSymbolBottomRightPortPosition, Vector2.E1);

                // The vertical coordinate of the top-left port. The top air line is drawn at this
                // height and the bottom line at its negative.
                double fan = AlvoNor.Products.Helper.DoubleSymbolTopLeftPortPosition.X2;
                double width = AlvoNor.Products.Helper.SymbolSize / 2;

                // The mesh holds the top air line and mesh2 the mirrored bottom line. Each runs
                // from its ports inward to x = ±width, leaving the middle free for the filled
                // block.
                PolylineMesh mesh = new PolylineMesh();
                PolylineMesh mesh2 = new PolylineMesh();

                mesh.Points.Add(AlvoNor.Products.Helper.DoubleSymbolTopRightPortPosition);
                mesh.Points.Add(new Vector2(width, fan));
                mesh.Points.Add(new Vector2(-width, fan));
                mesh.Points.Add(AlvoNor.Products.Helper.DoubleSymbolTopLeftPortPosition);
                // Segments are index pairs into Points, so the top line is two separate pieces
                // with no segment between points 1 and 2.
                mesh.Add(new int[] { 0, 1 });
                mesh.Add(new int[] { 2, 3 });


                // Mirror of the top line at -fan, starting from the bottom-right port.
                mesh2.Points.Add(AlvoNor.Products.Helper.DoubleSymbolBottomRightPortPosition);
                mesh2.Points.Add(new Vector2(width, -fan));
                mesh2.Points.Add(new Vector2(-width, -fan));
                mesh2.Points.Add(AlvoNor.Products.Helper.DoubleSymbolBottomLeftPortPosition);
                mesh2.Add(new int[] { 0, 1 });
                mesh2.Add(new int[] { 2, 3 });

                GroupNode m = new GroupNode();
                GroupNode m2 = new GroupNode();


                m.Children.Add(mesh.Node2D());
                m2.Children.Add(mesh2.Node2D());



                node.Children.Add(m);
                node.Children.Add(m2);

                // vnitrni stred
                var yy = node.Children;
                // Filled block between the two lines, 2·width wide and 3·fan tall; with SymbolSize
                // 1 it is 1 unit wide.
                var ssss = new Rectangle(new Size2(width * 2, fan * 3))
                {
                    Mode = GeometryWithBorderModes.Filled
                };
                yy.Add(ssss.Node2D());


                // Mixing or circulation adds a damper and a vertical link at x = -2·width, which
                // is -SymbolSize.
                if (Specification.UnitHasMixingOrCirculation)
                {

                    var damperNode = CreateDamperNode(step, false);
                    // The damper is created at the origin and shifted left onto the link's gap.
                    damperNode.Transform(MatrixD2.Translation(-width * 2, 0));
                    node.Children.Add(damperNode);

                    // These points are appended to mesh2 after its four line points, so they
                    // occupy indices 4 to 7. The vertical link runs from fan down to step/2 and
                    // from -step/2 to -fan, leaving a gap of one step around the damper at y = 0.
                    mesh2.Points.Add(new Vector2(-width * 2, fan));
                    mesh2.Points.Add(new Vector2(-width * 2, step * 0.5));
                    mesh2.Points.Add(new Vector2(-width * 2, -step * 0.5));
                    mesh2.Points.Add(new Vector2(-width * 2, -fan));

                    mesh2.Add(new int[] { 4, 5 });
                    mesh2.Add(new int[] { 6, 7 });

                }
            }
            else if (data.Type == Type.CounterFlow)

            {
                // top right (1)
                data.AirInlet.InputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty] =
                    new PortOrientation<Vector2>(AlvoNor.Products.Helper.DoubleSymbolTopRightPortPosition, new Vector2(-1, 0));
                // In the counter-flow layout, the inlet runs from top right to bottom left and the
                // exhaust from top left to bottom right, so the two paths cross the centre.
                data.AirInlet.OutputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty] =
                    new PortOrientation<Vector2>(AlvoNor.Products.Helper.DoubleSymbolBottomLeftPortPosition, new Vector2(-1, 0));
                // top left (2)
                data.AirExhaust.OutputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty] =
                    new PortOrientation<Vector2>(AlvoNor.Products.Helper.DoubleSymbolBottomRightPortPosition, Vector2.E1);
                data.AirExhaust.InputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty] =
                    new PortOrientation<Vector2>(AlvoNor.Products.Helper.DoubleSymbolTopLeftPortPosition, Vector2.E1);

                // symbolWidth is SymbolSize·√2, so dCon = √(2·symbolWidth²)/2 works out to
                // SymbolSize. With SymbolSize 1: symbolWidth ≈ 1.414 and dCon = √4/2 = 1.
                double diag = System.Math.Sqrt(2);
                double symbolWidth = AlvoNor.Products.Helper.SymbolSize * 2 / diag;

                double dCon = System.Math.Sqrt(2 * symbolWidth * symbolWidth) / 2;
                double width = AlvoNor.Products.Helper.SymbolSize / 2;
                // cverc sets the height of the hexagon's side corners; with SymbolSize 1 it is
                // about 0.667.
                double cverc = dCon / 1.5;
                // Small horizontal offset, so that the supply and exhaust paths run through the
                // centre side by side, 0.004 apart, instead of on top of each other.
                double tilesWidth = 0.002;
                double arrowLengthExhaust = AlvoNor.Products.Helper.SymbolSize / 1.5;
                double fan = AlvoNor.Products.Helper.DoubleSymbolTopLeftPortPosition.X2;
                // left - supply


                PolylineMesh mesh = new PolylineMesh();
                PolylineMesh mesh2 = new PolylineMesh();

                // The supply path goes from the bottom-left port out to x = -dCon, slants to the
                // centre, rises from -width to width, and slants out to the top-right port.
                mesh.Points.Add(AlvoNor.Products.Helper.DoubleSymbolBottomLeftPortPosition);
                mesh.Points.Add(new Vector2(-dCon, -fan));
                mesh.Points.Add(new Vector2(-tilesWidth, -width));
                mesh.Points.Add(new Vector2(-tilesWidth, width));
                mesh.Points.Add(new Vector2((dCon - tilesWidth), fan));
                mesh.Points.Add(AlvoNor.Products.Helper.DoubleSymbolTopRightPortPosition);
                // One polyline through all six points, so the supply path is drawn unbroken.
                mesh.ChildrenIndexes.Add(new IndexPolyline(0, 1, 2, 3, 4, 5));

                // right - exhaust
                mesh2.Points.Add(AlvoNor.Products.Helper.DoubleSymbolTopLeftPortPosition);
                // The exhaust path mirrors the supply path, starting from the top-left port and
                // ending at the bottom-right port.
                mesh2.Points.Add(new Vector2(tilesWidth - dCon, fan));
                mesh2.Points.Add(new Vector2(tilesWidth, width));
                mesh2.Points.Add(new Vector2(tilesWidth, -width));
                mesh2.Points.Add(new Vector2(dCon, -fan));
                mesh2.Points.Add(AlvoNor.Products.Helper.DoubleSymbolBottomRightPortPosition);
                mesh2.ChildrenIndexes.Add(new IndexPolyline(0, 1, 2, 3, 4, 5));



                GroupNode m1 = new GroupNode();
                GroupNode m2 = new GroupNode();

                m1.Children.Add(mesh.Node2D());
                m2.Children.Add(mesh2.Node2D());

                node.Children.Add(m1);
                node.Children.Add(m2);

                // vnitrni stred
                var trojuhC = new Polyline();
                // Hexagon around the crossing, with corners at (0, ±1.25·dCon) and
                // (±arrowLengthExhaust, ±cverc). It is closed by adding the first point again at
                // the end.
                trojuhC.Points.Add(new Vector2(0, dCon * 1.25));
                trojuhC.Points.Add(new Vector2(arrowLengthExhaust, cverc));
                trojuhC.Points.Add(new Vector2(arrowLengthExhaust, -cverc));
                trojuhC.Points.Add(new Vector2(0, -dCon * 1.25));
                trojuhC.Points.Add(new Vector2(-arrowLengthExhaust, -cverc));
                trojuhC.Points.Add(new Vector2(-arrowLengthExhaust, cverc));
                trojuhC.Points.Add(trojuhC.Points.First());
                node.Children.Add(trojuhC.Node2D());


                // Only a ByPassOnInlet value of true puts the bypass on the supply side; any other
                // value draws it on the exhaust side.
                if (Specification.HasBypass)
                {
                    // ByPass on inlet
                    if (Specification.ByPassOnInlet == true)
                    {
                        double xxxx = dCon;
                        // Height of the bypass's bottom run, below the hexagon. With SymbolSize 1:
                        // -1.25 - (1 - 0.667) ≈ -1.583.
                        double yyyLine = (-dCon * 1.25) - (xxxx - arrowLengthExhaust);
                        // These six points follow the supply path's six points, at indices 6 to
                        // 11. They form a vertical run at x = dCon with a gap of one step at y =
                        // 0.
                        mesh.Points.Add(new Vector2(xxxx, fan));
                        mesh.Points.Add(new Vector2(xxxx, step / 2));
                        mesh.Points.Add(new Vector2(xxxx, -step / 2));
                        mesh.Points.Add(new Vector2(xxxx, -cverc));
                        mesh.Points.Add(new Vector2(0, yyyLine));
                        mesh.Points.Add(new Vector2(-dCon, yyyLine));

                        // The first piece goes from the path's height down to the gap. The second
                        // goes from below the gap, under the hexagon, and back to point 1 at
                        // (-dCon, -fan), so the bypass rejoins the supply path.
                        mesh.ChildrenIndexes.Add(new IndexPolyline(6, 7));
                        mesh.ChildrenIndexes.Add(new IndexPolyline(8, 9, 10, 11, 1));

                        var damperNode = CreateDamperNode(step, false);
                        // The damper is centred in the gap at (dCon, 0).
                        damperNode.Transform(MatrixD2.Translation(new Vector2(xxxx, 0)));
                        m1.Children.Add(damperNode);
                    }
                    else
                    {
                        double zzzz = dCon;
                        double zzzyLine = (-dCon * 1.25) - (zzzz - arrowLengthExhaust);
                        // Mirror of the inlet bypass at x = -dCon. It rejoins the exhaust path at
                        // its point 4, (dCon, -fan).
                        mesh2.Points.Add(new Vector2(-zzzz, fan));
                        mesh2.Points.Add(new Vector2(-zzzz, step / 2));
                        mesh2.Points.Add(new Vector2(-zzzz, -step / 2));
                        mesh2.Points.Add(new Vector2(-zzzz, -cverc));
                        mesh2.Points.Add(new Vector2(0, zzzyLine));
                        mesh2.Points.Add(new Vector2(dCon, zzzyLine));

                        mesh2.ChildrenIndexes.Add(new IndexPolyline(6, 7));
                        mesh2.ChildrenIndexes.Add(new IndexPolyline(8, 9, 10, 11, 4));

                        var damperNode = CreateDamperNode(step, false);
                        damperNode.Transform(MatrixD2.Translation(new Vector2(-zzzz, 0)));
                        m2.Children.Add(damperNode);
                    }
                }
            }
            else
            {


                // top right (1)
                data.AirInlet.InputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty] =
                    new PortOrientation<Vector2>(AlvoNor.Products.Helper.DoubleSymbolTopRightPortPosition, new Vector2(-1, 0));
                // Same port placement as the counter-flow layout; only the drawing below differs.
                data.AirInlet.OutputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty] =
                    new PortOrientation<Vector2>(AlvoNor.Products.Helper.DoubleSymbolBottomLeftPortPosition, new Vector2(-1, 0));
                // top left (2)
                data.AirExhaust.OutputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty] =
                    new PortOrientation<Vector2>(AlvoNor.Products.Helper.DoubleSymbolBottomRightPortPosition, Vector2.E1);
                data.AirExhaust.InputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty] =
                    new PortOrientation<Vector2>(AlvoNor.Products.Helper.DoubleSymbolTopLeftPortPosition, Vector2.E1);

                double diag = System.Math.Sqrt(2);
                double symbolWidth = AlvoNor.Products.Helper.SymbolSize * 2 / diag;

                double dCon = System.Math.Sqrt(2 * symbolWidth * symbolWidth) / 2;

                // Diamond corners in the order top, right, bottom, left, each at distance dCon
                // from the origin.
                Vector2[] pointsHalf = new Vector2[] { new Vector2(0, dCon), new Vector2(dCon, 0), new Vector2(0, -dCon), new Vector2(-dCon, 0) };
                double fan = AlvoNor.Products.Helper.DoubleSymbolTopLeftPortPosition.X2;
                // left - supply
                var ox = (pointsHalf[0] + (pointsHalf[1] - pointsHalf[0]) / 2);
                // Edge midpoints of the diamond: ox is on the top-right edge at (dCon/2, dCon/2),
                // diff on the top-left edge, bleft on the bottom-left edge, and aright on the
                // bottom-right edge.
                var diff = (pointsHalf[3] + (pointsHalf[0] - pointsHalf[3]) / 2);
                var bleft = (pointsHalf[2] + (pointsHalf[3] - pointsHalf[2]) / 2);
                var aright = (pointsHalf[1] + (pointsHalf[2] - pointsHalf[1]) / 2);

                PolylineMesh mesh = new PolylineMesh();
                PolylineMesh mesh2 = new PolylineMesh();

                // Supply legs: from the bottom-left port to the bottom-left edge midpoint, and
                // from the top-right port to the top-right edge midpoint. Each leg first steps out
                // to x = ±dCon at the port height.
                mesh.Points.Add(AlvoNor.Products.Helper.DoubleSymbolBottomLeftPortPosition);
                mesh.Points.Add(new Vector2(-dCon, -fan));
                mesh.Points.Add(bleft);
                mesh.ChildrenIndexes.Add(new IndexPolyline(0, 1, 2));

                mesh.Points.Add(AlvoNor.Products.Helper.DoubleSymbolTopRightPortPosition);
                mesh.Points.Add(new Vector2(dCon, fan));
                mesh.Points.Add(ox);
                mesh.ChildrenIndexes.Add(new IndexPolyline(3, 4, 5));

                // The mesh draws the top-right and bottom-left diamond edges, and mesh2 draws the
                // other two, so together they outline the whole diamond.
                mesh.Points.Add(pointsHalf[0]);
                mesh.Points.Add(pointsHalf[1]);
                mesh.ChildrenIndexes.Add(new IndexPolyline(6, 7));
                mesh.Points.Add(pointsHalf[2]);
                mesh.Points.Add(pointsHalf[3]);
                mesh.ChildrenIndexes.Add(new IndexPolyline(8, 9));


                // Exhaust legs: from the top-left port to diff, and from the bottom-right port to
                // aright.
                mesh2.Points.Add(AlvoNor.Products.Helper.DoubleSymbolTopLeftPortPosition);
                mesh2.Points.Add(new Vector2(-dCon, fan));
                mesh2.Points.Add(diff);
                mesh2.ChildrenIndexes.Add(new IndexPolyline(0, 1, 2));

                mesh2.Points.Add(AlvoNor.Products.Helper.DoubleSymbolBottomRightPortPosition);
                mesh2.Points.Add(new Vector2(dCon, -fan));
                mesh2.Points.Add(aright);
                mesh2.ChildrenIndexes.Add(new IndexPolyline(3, 4, 5));

                mesh2.Points.Add(pointsHalf[1]);
                mesh2.Points.Add(pointsHalf[2]);
                mesh2.ChildrenIndexes.Add(new IndexPolyline(6, 7));
                mesh2.Points.Add(pointsHalf[3]);
                mesh2.Points.Add(pointsHalf[0]);
                mesh2.ChildrenIndexes.Add(new IndexPolyline(8, 9));


                GroupNode m1 = new GroupNode();
                GroupNode m2 = new GroupNode();

                m1.Children.Add(mesh.Node2D());
                m2.Children.Add(mesh2.Node2D());

                node.Children.Add(m1);
                node.Children.Add(m2);

                // BY PASS
                if (Specification.HasBypass)
                {
                    // ByPass on Supply
                    if (Specification.ByPassOnInlet == true)
                    {
                        // diffb is half the way from ox to the leg corner at (dCon, fan). The
                        // bypass leaves the leg at dif, runs to ov right of the diamond, and turns
                        // below it. For example, with dCon 1 and fan 0.5: diffb = (0.25, 0),
                        // lenDif ≈ 0.354, dif = (0.75, 0.5) and ov ≈ (1.354, 0).
                        var diffb = (mesh.Points[4] - ox) / 2;
                        var lenDif = diffb.Norm;
                        lenDif *= System.Math.Sqrt(2);
                        var dif = ox + diffb;
                        var ov = new Vector2(dCon + lenDif, 0);
                        var o = ov - dif;
                        var bypassDamperPoint = o.Normalized;

                        // These are indices 10 to 15. Points 11 and 12 lie half a step either side
                        // of the spot 80% of the way from dif to ov, which opens a gap for the
                        // damper.
                        mesh.Points.Add(dif);
                        mesh.Points.Add(dif + o * 0.8 - bypassDamperPoint * (step / 2));
                        mesh.Points.Add(dif + o * 0.8 + bypassDamperPoint * (step / 2));
                        mesh.Points.Add(ov);
                        mesh.Points.Add(new Vector2(0, -(dCon + lenDif)));
                        // bleft - diffb equals -dif, so the bypass rejoins the lower supply leg at
                        // the point that mirrors, through the origin, where it left. In the
                        // example this is (-0.75, -0.5).
                        mesh.Points.Add(bleft + diffb.Negated);
                        mesh.ChildrenIndexes.Add(new IndexPolyline(10, 11));
                        mesh.ChildrenIndexes.Add(new IndexPolyline(12, 13, 14, 15));

                        // add damper
                        var damperNode = CreateDamperNode(step, false);
                        // The damper sits at the gap centre, dif + 0.8·o; in the example this is
                        // about (1.233, 0.1).
                        damperNode.Transform(MatrixD2.Translation(dif + o * 0.8));
                        m1.Children.Add(damperNode);


                    }
                    else
                    {
                        // ByPass on Exhaust
                        var diffb = (mesh2.Points[1] - diff) / 2;
                        var lenDif = diffb.Norm;
                        lenDif *= System.Math.Sqrt(2);
                        // Mirror of the supply bypass: it starts from the exhaust's top-left leg,
                        // swings left of the diamond, and rejoins at aright - diffb, which equals
                        // -dif.
                        var dif = diff + diffb;
                        var ov = new Vector2(-(dCon + lenDif), 0);
                        var o = ov - dif;
                        var bypassDamperPoint = o.Normalized;

                        mesh2.Points.Add(dif);
                        mesh2.Points.Add(dif + o * 0.8 - bypassDamperPoint * (step / 2));
                        mesh2.Points.Add(dif + o * 0.8 + bypassDamperPoint * (step / 2));
                        mesh2.Points.Add(ov);
                        mesh2.Points.Add(new Vector2(0, -(dCon + lenDif)));
                        mesh2.Points.Add(aright + diffb.Negated);
                        mesh2.ChildrenIndexes.Add(new IndexPolyline(10, 11));
                        mesh2.ChildrenIndexes.Add(new IndexPolyline(12, 13, 14, 15));

                        // add damper
                        var damperNode = CreateDamperNode(step, true);
                        // Passing true tilts the damper's blade the other way, to match this
                        // mirrored side.
                        damperNode.Transform(MatrixD2.Translation(dif + o * 0.8));
                        m2.Children.Add(damperNode);
                    }
                }
            }

            // In every branch, the geometry is built around the origin, with ports at the shared
            // symbol port positions.
            return node;
        }


        /// <summary>Vytvori node klapky</summary>
        protected ISceneNode<Vector2> CreateDamperNode(double step, bool left)
        {

            // Filled round body of the damper, step by step in size and centred at the origin.
            var damper = new Ellipse(new Size2(step, step));
            damper.Mode = GeometryWithBorderModes.Filled;
            var damperNodee = damper.Node2D();


            var mesh2 = new PolylineMesh();
            // The blade is a diagonal through the centre. With left true it falls from upper left
            // to lower right; otherwise it rises.
            if (left == true)
            {
                mesh2.Points.Add(new Vector2(-step * 1.2, step * 1.2));
                mesh2.Points.Add(new Vector2(-step * 0.5, step * 0.5));
                mesh2.Points.Add(new Vector2(step * 0.5, -step * 0.5));
                mesh2.Points.Add(new Vector2(step * 1.2, -step * 1.2));
            }
            else
            {
                mesh2.Points.Add(new Vector2(-step * 1.2, -step * 1.2));
                mesh2.Points.Add(new Vector2(-step * 0.5, -step * 0.5));
                mesh2.Points.Add(new Vector2(step * 0.5, step * 0.5));
                mesh2.Points.Add(new Vector2(step * 1.2, step * 1.2));
            }

            // Two segments, from ±0.5·step to ±1.2·step, so the blade shows only outside the
            // filled body. With a step of 0.2, each piece runs from 0.1 to 0.24 along each axis.
            mesh2.ChildrenIndexes.Add(new IndexPolyline(0, 1));
            mesh2.ChildrenIndexes.Add(new IndexPolyline(2, 3));

            // The damper is returned centred at the origin, so callers must translate it to its
            // gap.
            return new GroupNode(damperNodee, mesh2.Node2D());
        }
    }
}
