/*
 * Checks the geometry library through areas, containment, bounding boxes and solid meshes. Two
 * helpers judge meshes: one sums signed tetrahedra from the origin to get the volume of a closed
 * mesh, and the other demands that every directed edge has exactly one reversed partner. Solids
 * are built from cuboids, cylinders, extrusions and tubes, combined by CSG difference, union and
 * intersection or by imprinting and then subtracting, and their volumes are compared with values
 * worked out by hand. The last test merges points that lie within a tolerance of each other.
 */
using System.Linq;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using D2 = LorsaRa.Math.LinearAlgebra.Geometry.D2;

namespace LorsaRa.Math.Tests
{
    public class GeometryTests
    {
        /// <summary>Volume of a closed outward mesh by the divergence theorem (fan triangles from the origin).</summary>
        private static double Volume(PolygonMesh<Vector3> mesh)
        {
            // Each polygon is split into a fan from its first point, and each triangle adds a
            // sixth of its triple product, which is the signed volume of its tetrahedron with the
            // origin. Inward-facing faces subtract, so a closed outward mesh gives its positive
            // volume wherever the origin lies.
            double volume = 0;
            foreach (var polygon in mesh.ChildrenIndexes)
            {
                var p = polygon.Data.Select(i => mesh.Points[i]).ToList();
                for (int i = 1; i + 1 < p.Count; i++)
                {
                    volume += p[0].DotProduct(p[i].CrossProduct(p[i + 1])) / 6;
                }
            }
            return volume;
        }

        /// <summary>True when every edge is used once in each direction (a closed, consistently oriented surface).</summary>
        private static bool IsClosed(PolygonMesh<Vector3> mesh)
        {
            // Edges wrap from the last index back to the first. A closed, consistently wound mesh
            // holds each edge's reverse exactly once, so a gap, a flipped face or a doubled face
            // fails the check.
            var edges = mesh.ChildrenIndexes.SelectMany(p => p.Data.Select((a, i) => (a, b: p.Data[(i + 1) % p.Data.Count]))).ToList();
            return edges.All(e => edges.Count(o => o == (e.b, e.a)) == 1);
        }

        [Fact]
        public void Polygon2D_AreaAndContainment()
        {
            // An L of three unit squares.
            var polygon = new D2.Polygon(new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 1), new Vector2(1, 1), new Vector2(1, 2), new Vector2(0, 2));

            // The point (1.5,1.5) lies in the missing upper-right square, while (1.5,1.0) sits on
            // the boundary and counts as inside.
            Assert.Equal(3, polygon.Area, 12);
            Assert.True(polygon.Contains(new Vector2(0.5, 1.5)));
            Assert.False(polygon.Contains(new Vector2(1.5, 1.5)));
            Assert.True(polygon.Contains(new Vector2(1.5, 1.0)));
            // Transform moves the polygon in place, so after a shift of 10 along the first axis
            // the point (0.5,1.5) becomes (10.5,1.5).
            polygon.Transform(MatrixD2.Translation(new Vector2(10, 0)));
            Assert.True(polygon.Contains(new Vector2(10.5, 1.5)));
        }

        [Fact]
        public void BoundingBoxes_Combine()
        {
            // The constructor takes a centre and half-sizes. The first box spans -1..1 on every
            // axis and the second spans 2..4, -2..2 and -1..1, so their union runs from (-1,-2,-1)
            // to (4,2,1).
            var box = new BoundingBox(Vector3.Zero, new Vector3(1, 1, 1));
            box.Include(new BoundingBox(new Vector3(3, 0, 0), new Vector3(1, 2, 1)));

            Assert.Equal(new Vector3(-1, -2, -1), box.MinCorner);
            Assert.Equal(new Vector3(4, 2, 1), box.MaxCorner);
            Assert.Equal(8, box.Corners.Count());
            // A box at 4.5 with half-size 0.5 starts at 4 and touches the maximum face, which
            // counts as intersecting. One at 6 starts at 5.5 and misses.
            Assert.True(box.Intersects(new BoundingBox(new Vector3(4.5, 0, 0), new Vector3(0.5, 0.5, 0.5))));
            Assert.False(box.Intersects(new BoundingBox(new Vector3(6, 0, 0), new Vector3(0.5, 0.5, 0.5))));
            // A quarter turn about E3 maps (x,y) to (-y,x). The x range -1..4 and y range -2..2
            // therefore become x -2..2 and y -1..4, giving the minimum corner (-2,-1,-1).
            var turned = box.TransformClone(MatrixD3.Rotation(Vector3.E3, System.Math.PI / 2));
            Assert.True(new Vector3(-2, -1, -1).Equals(turned.MinCorner, 1e-12));
        }

        [Fact]
        public void BoundingBoxes_MergeIntoANewBoxAndTransformInPlace()
        {
            var first = new BoundingBox(Vector3.Zero, new Vector3(1, 1, 1));
            // The default box is empty and Merge ignores it. The result is a new box, so first
            // keeps its own corner at 1, and merging only empty boxes gives null.
            IBoundingBox<Vector3>[] boxes = { first, new BoundingBox(), new BoundingBox(new Vector3(5, 0, 0), new Vector3(1, 1, 1)) };
            var merged = boxes.Merge();
            Assert.IsType<BoundingBox>(merged);
            Assert.Equal(new Vector3(-1, -1, -1), merged.MinCorner);
            Assert.Equal(new Vector3(6, 1, 1), merged.MaxCorner);
            Assert.Equal(new Vector3(1, 1, 1), first.MaxCorner);
            Assert.Null(new IBoundingBox<Vector3>[] { new BoundingBox() }.Merge());

            IBoundingBox<Vector2> view = new D2.BoundingBox(new Vector2(1, 0), new Vector2(2, 1));
            // Transform changes the box in place. Centre (1,0) with half-sizes (2,1) spans x -1..3
            // and y -1..1, and a quarter turn gives x -1..1 and y -1..3.
            view.Transform(MatrixD2.Rotation(System.Math.PI / 2));
            Assert.True(new Vector2(-1, -1).Equals(view.MinCorner, 1e-12));
            Assert.True(new Vector2(1, 3).Equals(view.MaxCorner, 1e-12));
        }

        [Fact]
        public void CuboidMesh_IsClosedWithSixOutwardFaces()
        {
            // The cuboid is centred on the origin, so after a shift of 5 along x its minimum
            // corner is (5-1, -1.5, -2), and its volume is 2·3·4 = 24.
            var cuboid = new Cuboid(2, 3, 4);
            cuboid.Transform(MatrixD3.Translation(new Vector3(5, 0, 0)));
            var mesh = cuboid.ToPolygons(null);

            Assert.Equal(6, mesh.ChildrenIndexes.Count);
            Assert.True(IsClosed(mesh));
            Assert.Equal(24, Volume(mesh), 9);
            Assert.Equal(new Vector3(4, -1.5, -2), cuboid.BoundingBox.MinCorner);
        }

        [Fact]
        public void CylinderMesh_IsClosedWithSidesAndTwoBases()
        {
            // FixedCount(32) gives 32 side faces plus the two bases. The expected volume uses r² =
            // 1 and h = 3, so the first Cylinder argument here is the diameter 2.
            var parameters = new SurfaceMeshParameters<Vector3>(SimpleMesher.FixedCount(32), SimpleMesher.FixedCount(32), null, null, 100);
            var mesh = new Cylinder(2, 3).ToPolygons(parameters);

            Assert.Equal(32 + 2, mesh.ChildrenIndexes.Count);
            Assert.True(IsClosed(mesh));
            // The inscribed 32-gon prism: 32/2·sin(2π/32)·r²·h.
            Assert.Equal(16 * System.Math.Sin(2 * System.Math.PI / 32) * 3, Volume(mesh), 9);
            // Passing false leaves out both bases, so only the 32 side faces remain.
            var open = new Cylinder(2, 3, false).ToPolygons(parameters);
            Assert.Equal(32, open.ChildrenIndexes.Count);
        }

        [Fact]
        public void Difference_OfFlangePlates_CutsTheOpening()
        {
            // The flange the models build: a plate minus a thicker, smaller box through it.
            var flange = new CSGeometry(new Cuboid(1.4, 1.2, 0.1), new Cuboid(1, 0.8, 0.2), CSGOperation.Difference);
            var mesh = flange.ToPolygons(null);

            // The cutter is 0.2 thick against the plate's 0.1, so it passes right through and
            // removes 1·0.8·0.1 = 0.08 of the plate's 0.168, leaving 0.088.
            Assert.Equal(1.4 * 1.2 * 0.1 - 1 * 0.8 * 0.1, Volume(mesh), 9);
            // The cut leaves the opening's four walls (normals towards the axis) in the plate.
            Assert.Contains(mesh.ChildrenIndexes, p => p.Data.All(i => System.Math.Abs(mesh.Points[i].X1 + 0.5) < 1e-9));
            // The opening's wall lies at x = -0.5, half the cutter's width. The bounding box stays
            // the plate's, with half-sizes 0.7, 0.6 and 0.05.
            Assert.Equal(new Vector3(0.7, 0.6, 0.05), flange.BoundingBox.MaxCorner);
        }

        [Fact]
        public void DoSubtract_AndUnion_GiveTheExpectedVolumes()
        {
            // The 2-sided cuboid spans -1..1, and the corner cube moved by 1 spans 0..2, so they
            // share a 1·1·1 block. Subtracting in place leaves 8 - 1 = 7, the union is 8 + 8 - 1 =
            // 15, and the intersection is 1.
            var box = new Cuboid(2, 2, 2).ToPolygons(null);
            var corner = new Cuboid(2, 2, 2);
            corner.Transform(MatrixD3.Translation(new Vector3(1, 1, 1)));
            box.DoSubtract(corner.CreateIntersectable());
            Assert.Equal(7, Volume(box), 9);

            var union = new CSGeometry(new Cuboid(2, 2, 2), corner, CSGOperation.Union).ToPolygons(null);
            Assert.Equal(15, Volume(union), 9);
            var intersection = new CSGeometry(new Cuboid(2, 2, 2), corner, CSGOperation.Intersection).ToPolygons(null);
            Assert.Equal(1, Volume(intersection), 9);
        }

        [Fact]
        public void Imprint_ThenSubtract_CutsAHoleThroughTheBox()
        {
            // The feet of the models: the box is split along the cutter first, then the cutter is removed.
            var box = new Cuboid(2, 2, 2).ToPolygons(null);
            // The 1 by 1 by 4 cutter is taller than the 2-high box, so it runs through it from
            // face to face.
            var cutter = new Cuboid(1, 1, 4);
            var cutterMesh = cutter.ToPolygons(null);

            // Imprinting only splits the box faces along the cutter, so it adds faces but keeps
            // the volume at 8.
            box.IntersectPolygonPolygon(cutterMesh, 1e-6, false, null, true);
            Assert.True(box.ChildrenIndexes.Count > 6);
            Assert.Equal(8, Volume(box), 9);

            // Subtracting then removes the 1·1·2 column inside the box, leaving 6.
            box.DoSubtract(cutter.CreateIntersectable(), 1e-6);
            Assert.Equal(8 - 2, Volume(box), 9);
        }

        [Fact]
        public void RectangleTube_IsClosed_WithTheVolumeOfItsWalls()
        {
            // The expected volume is the outer 2 by 1 cross-section minus the inner 1.8 by 0.8
            // left by the 0.1 walls, times the length 3: (2 - 1.44)·3 = 1.68.
            var tube = LorsaRa.Math.LinearAlgebra.Geometry.D3.Helper.CreateRectangleTubeMesh(1, 0.5, 1, 0.5, 0.1, 0.1, 3);

            Assert.True(IsClosed(tube));
            Assert.Equal((2 * 1 - 1.8 * 0.8) * 3, Volume(tube), 9);
        }

        [Fact]
        public void Extrusion_OfAnLProfile_GivesAClosedPrismAlongTheNormal()
        {
            // Counter-clockwise seen from +E3, so the profile is extruded towards +E3.
            var profile = new Polygon(new Vector3(0, 0, 1), new Vector3(2, 0, 1), new Vector3(2, 1, 1), new Vector3(1, 1, 1), new Vector3(1, 2, 1), new Vector3(0, 2, 1));
            // The L profile has area 3, sits at height 1 and is extruded by 0.5, so the solid
            // spans 1..1.5 with volume 1.5. With flipDirection it runs from 0.5 to 1 instead.
            var solid = new ExtrudedGeometryVector(profile, 0.5);
            var mesh = solid.ToPolygons(null);

            Assert.True(IsClosed(mesh));
            Assert.Equal(1.5, Volume(mesh), 9);
            Assert.Equal(1.5, solid.BoundingBox.MaxCorner.X3, 12);
            Assert.Equal(0.5, new ExtrudedGeometryVector(profile, 0.5, flipDirection: true).BoundingBox.MinCorner.X3, 12);

            // Its concave end faces are split for the subtraction, which then removes just the hole.
            var hole = new Cuboid(0.5, 0.5, 1);
            // The hole spans 0.25..0.75 in x and y and 0.75..1.75 in z. It overlaps the solid only
            // between 1 and 1.5, taking 0.5·0.5·0.5 = 0.125 from it.
            hole.Transform(MatrixD3.Translation(new Vector3(0.5, 0.5, 1.25)));
            mesh.DoSubtract(hole.CreateIntersectable());
            Assert.Equal(1.5 - 0.125, Volume(mesh), 9);
        }

        [Fact]
        public void CuboidWithSlantEdges_IsClosed_AndSmallerByTheCutOffs()
        {
            // Half-sizes of 1 give a 2³ cube. With the 0.1 cut, each edge prism runs 2 - 2·0.1 =
            // 1.8 between the corner cubes.
            var mesh = LorsaRa.Math.LinearAlgebra.Geometry.D3.Helper.CreateCuboidWithSlantEdges(1, 1, 1, 0.1);

            Assert.Equal(26, mesh.ChildrenIndexes.Count);
            Assert.True(IsClosed(mesh));
            // 12 edge prisms of 0.1²/2·1.8 are cut off the 2³ cube, and of each 0.1³ corner cube only a 0.1³/6 tetrahedron stays.
            Assert.Equal(8 - 12 * 0.005 * 1.8 - 8 * 0.001 * 5 / 6, Volume(mesh), 9);
        }

        [Fact]
        public void Optimize_MergesCoincidentPoints()
        {
            // Point 3 lies 1e-9 from point 0, well within the 1e-6 tolerance, so Optimize merges
            // the two. Five points become four, and both triangles start at the same index.
            var mesh = new PolygonMesh(new[] { Vector3.Zero, Vector3.E1, Vector3.E2, new Vector3(1e-9, 0, 0), Vector3.E1Negated }, new[] { new IndexPolygon(0, 1, 2), new IndexPolygon(3, 2, 4) });
            mesh.Optimize(new MeshOptimizationParameters(true, true, new LorsaRa.Math.Geometry.Tolerances(1e-6, 0, 0)));

            Assert.Equal(4, mesh.Points.Count);
            Assert.Equal(mesh.ChildrenIndexes[0].Data[0], mesh.ChildrenIndexes[1].Data[0]);
        }
    }
}
