/*
 * Builds the 3D scene model of a roof from its specification. CreateNode first records the mount
 * point port orientation, then picks the vertical or horizontal builder by the Construction
 * setting. Both builders read named sizes from the universal shape description and assemble a
 * GroupNode of meshes and primitives placed with translation matrices. The vertical form is an
 * open box with a possibly tilted far face, two wall rectangles and four cylinders; the horizontal
 * form is a flat three-band sheet with two connector blocks. For roof type B, each form also adds
 * a cuboid below the unit.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using System.Collections.Generic;
using static LorsaRa.Products.HVAC.Components.Roof.Data;

namespace AlvoNor.Products.G3.DuoventCompact2018.Roof
{
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        public Model3DFactory(Specification specification) : base(specification, true)
        {
        }

        protected override ISceneNode<Vector3> CreateNode()
        {
            // The cast assumes the factory was built with this roof Specification; any other type
            // gives null and the next line throws.
            Specification specification = Specification as Specification;
            Data data = specification.Data;
            // Before any geometry is built, the mount point port gets an orientation at the origin
            // pointing along E2 (+Y), stored under the helper's appearance-model property key.
            // This is set again on every call.
            data.MountPointPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(Vector3.Zero, Vector3.E2);
            // Any construction other than Vertical, including Horizontal, takes the horizontal
            // branch.
            if (specification.Construction == Construction.Vertical)
            {
                return CreateVerticalShapeNode(specification, data.ShapeDescription);
            }
            else
            {
                return CreateHorizontalShapeNode(specification, data.ShapeDescription);
            }
        }

        private static ISceneNode<Vector3> CreateVerticalShapeNode(Specification specification, UniversalShapeDescription shape)
        {
            double A = shape["A"];
            double A1 = shape["A1"];
            double B1 = shape["B1"];
            double B2 = shape["B2"];
            double L1 = shape["L1"];
            double L2 = shape["L2"];

            // Heights are taken relative to UnitHeight; for example, B1 = 0.9, B2 = 1.1 and
            // UnitHeight = 0.6 give offsetB1 = 0.3 and offsetB2 = 0.5.
            double offsetB1 = B1 - shape["UnitHeight"];
            double offsetB2 = B2 - shape["UnitHeight"];

            GroupNode res = new GroupNode();

            // Indices 0–3 form an A by L1 rectangle at y = 0. Indices 4–7 repeat it at the offset
            // heights, with the x = -A/2 edge at offsetB2 and the x = +A/2 edge at offsetB1, so
            // unequal B values tilt that face.
            List<Vector3> borderPoints = new List<Vector3>()
            {
                new Vector3(-A/2.0, 0, -L1/2.0),
                new Vector3(A/2.0, 0, -L1/2.0),
                new Vector3(A/2.0, 0, L1/2.0),
                new Vector3(-A/2.0, 0, L1/2.0),

                new Vector3(-A/2.0, offsetB2, -L1/2.0),
                new Vector3(A/2.0, offsetB1, -L1/2.0),
                new Vector3(A/2.0, offsetB1, L1/2.0),
                new Vector3(-A/2.0, offsetB2, L1/2.0)
            };

            // Polygons refer to borderPoints by index, so the point order above must not change.
            // No face joins points 0–3, which leaves the y = 0 side open.
            List<IndexPolygon> polygons = new List<IndexPolygon>()
            {
                // Long sides
                new IndexPolygon(1, 5, 6, 2), // Right
                new IndexPolygon(3, 7, 4, 0), // Left

                // Short sides
                new IndexPolygon(0, 4, 5, 1), // Front
                new IndexPolygon(2, 6, 7, 3), // Back

                // Bottom
                new IndexPolygon(4, 7, 6, 5) // Bottom
            };

            GeometryNode<PolygonMesh> borderNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<PolygonMesh>(new PolygonMesh(borderPoints, polygons), null);
            res.Children.Add(borderNode);

            // Indentation

            var indent = new Rectangle(L1 / 4.0, offsetB2 * 3.0 / 4.0);
            // The rectangle is L1/4 by three quarters of offsetB2; for example, L1 = 2.0 and
            // offsetB2 = 0.5 give 0.5 by 0.375. Each node is rotated from E3 onto E1 to lie in the
            // x = -A/2 wall, then placed at half of offsetB2.
            var indentNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<Rectangle>(indent, null);
            indentNode.Transform(MatrixD3.RotationFromE3(Vector3.E1));
            // The two rectangles are centred at plus and minus 1.2 half-widths along Z; for
            // example, ±0.3 when the half-width is 0.25.
            indentNode.Transform(MatrixD3.Translation(-A / 2.0, offsetB2 * 0.5, indent.HalfSize.Width * 1.2));
            res.Children.Add(indentNode);

            indentNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<Rectangle>(indent, null);
            indentNode.Transform(MatrixD3.RotationFromE3(Vector3.E1));
            indentNode.Transform(MatrixD3.Translation(-A / 2.0, offsetB2 * 0.5, -indent.HalfSize.Width * 1.2));
            res.Children.Add(indentNode);

            // The cylinder is rotated twice before the four port nodes are made from it, and each
            // node then gets only its own translation.
            Cylinder c1 = new Cylinder(0.08, 0.03, true);
            c1.Transform(MatrixD3.RotationFromE3(Vector3.E2));
            c1.Transform(MatrixD3.RotationFromE3(Vector3.E1));
            GeometryNode<Cylinder> port1 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<Cylinder>(c1, null);
            // An X of -(A + height)/2 moves the cylinder half its height beyond the x = -A/2 wall.
            // Ports come in pairs at ±0.41·L1 (half of offsetB2 high) and ±0.38·L1 (a quarter of
            // offsetB2 high).
            port1.Transform(MatrixD3.Translation(-(A + c1.Height) / 2.0, offsetB2 * 0.5, -L1 * 0.41));
            res.Children.Add(port1);

            port1 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<Cylinder>(c1, null);
            port1.Transform(MatrixD3.Translation(-(A + c1.Height) / 2.0, offsetB2 * 0.25, -L1 * 0.38));
            res.Children.Add(port1);

            port1 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<Cylinder>(c1, null);
            port1.Transform(MatrixD3.Translation(-(A + c1.Height) / 2.0, offsetB2 * 0.5, L1 * 0.41));
            res.Children.Add(port1);

            port1 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<Cylinder>(c1, null);
            port1.Transform(MatrixD3.Translation(-(A + c1.Height) / 2.0, offsetB2 * 0.25, L1 * 0.38));
            res.Children.Add(port1);


            // Type B adds a cuboid 0.35 high, A1 wide and L2 long. The 0.175 term is half that
            // height, so its top face ends at y = -UnitHeight.
            if (specification.RoofType == RoofType.B)
            {

                Cuboid c = new Cuboid(A1, 0.35, L2);
                var cNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<Cuboid>(c, null);
                cNode.Transform(MatrixD3.Translation(0.0, -(shape["UnitHeight"] + 0.0 + 0.175), 0));
                res.Children.Add(cNode);
            }

            return res;
        }

        private static ISceneNode<Vector3> CreateHorizontalShapeNode(Specification specification, UniversalShapeDescription shape)
        {
            double A = shape["A"];
            double A1 = shape["A1"];
            double B1 = shape["B1"];
            double B2 = shape["B2"];
            double L1 = shape["L1"];
            double L2 = shape["L2"];

            // The horizontal model's geometry is sized only from B1, L1, L2, UnitHeight and the
            // sheet thickness.
            double offsetB1 = shape["UnitHeight"];
            double offsetB2 = shape["UnitHeight"];

            // Thickness of the sheet
            double thickness = 7.0 / 1000.0;

            GroupNode res = new GroupNode();

            // All eight points lie in the plane y = thickness. Points 0–3 are the B1 by L1 outline
            // corners, and 4–7 are inner corners at z = ±L1/4.
            List<Vector3> borderPoints = new List<Vector3>()
            {
                new Vector3(-B1/2.0, thickness, -L1/2.0),
                new Vector3(B1/2.0, thickness, -L1/2.0),
                new Vector3(B1/2.0, thickness, L1/2.0),
                new Vector3(-B1/2.0, thickness, L1/2.0),

                new Vector3(-B1/2.0, thickness, -L1/4.0),
                new Vector3(B1/2.0, thickness, -L1/4.0),
                new Vector3(B1/2.0, thickness, L1/4.0),
                new Vector3(-B1/2.0, thickness, L1/4.0),
            };

            // The faces split the flat outline into three bands along Z: -L1/2 to -L1/4, -L1/4 to
            // L1/4, and L1/4 to L1/2. For example, L1 = 2.0 gives bands 0.5, 1.0 and 0.5 long.
            List<IndexPolygon> polygons = new List<IndexPolygon>()
            {
                // Dent
                new IndexPolygon(0, 4, 5, 1), // Left
                new IndexPolygon(4, 7, 6, 5), // Bottom
                new IndexPolygon(7, 3, 2, 6) // Right
            };

            PolygonMesh pm = new PolygonMesh(borderPoints, polygons);

            ISceneNode<Vector3> borderNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<PolygonMesh>(pm, null);
            res.Children.Add(borderNode);

            // Connectors
            Cuboid cr = new Cuboid(0.15, 0.05, 0.075);
            GeometryNode<Cuboid> conNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<Cuboid>(cr, null);
            // Each connector rests on the sheet, its centre being the thickness plus half its
            // height above y = 0. The two sit at z = ∓L1/3.5, about ±0.571 for L1 = 2.0.
            conNode.Transform(MatrixD3.Translation(0,thickness + cr.HalfSize.Height, (-L1 / 3.5)));
            res.Children.Add(conNode);

            conNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<Cuboid>(cr, null);
            conNode.Transform(MatrixD3.Translation(0, thickness + cr.HalfSize.Height, (L1 / 3.5)));
            res.Children.Add(conNode);

            // This is the same type-B cuboid as in the vertical form, but B1 wide instead of A1.
            if (specification.RoofType == RoofType.B)
            {

                Cuboid c = new Cuboid(B1, 0.35, L2);
                var cNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<Cuboid>(c, null);
                cNode.Transform(MatrixD3.Translation(0.0, -(shape["UnitHeight"] + 0.0 + 0.175), 0));
                res.Children.Add(cNode);
            }
            return res;
        }
    }
}
