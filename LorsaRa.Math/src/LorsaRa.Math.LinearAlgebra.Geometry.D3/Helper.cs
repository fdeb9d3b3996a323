using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Math.Geometry;

namespace LorsaRa.Math.LinearAlgebra.Geometry.D3
{
    /// <summary>
    /// Mesh construction and boolean operations in space.
    /// </summary>
    public static class Helper
    {
        #region Polygons

        /// <summary>Newell's vector of a polygon: along its normal, twice its area long.</summary>
        public static Vector3 NewellsVector(IList<Vector3> points)
        {
            double x = 0, y = 0, z = 0;
            for (int i = 0, j = points.Count - 1; i < points.Count; j = i++)
            {
                Vector3 a = points[j], b = points[i];
                x += (a.X2 - b.X2) * (a.X3 + b.X3);
                y += (a.X3 - b.X3) * (a.X1 + b.X1);
                z += (a.X1 - b.X1) * (a.X2 + b.X2);
            }
            return new Vector3(x, y, z);
        }

        /// <summary>The unit normal of a plane polygon by Newell's method (zero for a degenerate one).</summary>
        public static Vector3 NewellsNormal(IList<Vector3> points) => NewellsVector(points).Normalized;

        /// <summary>
        /// True when <paramref name="point"/> lies within <paramref name="tolerance"/> of the plane of the
        /// polygon <paramref name="points"/> and inside it or on its border.
        /// </summary>
        public static bool SurfaceContains(IList<Vector3> points, Vector3 point, double tolerance)
        {
            if (points.Count < 3)
            {
                return false;
            }
            var normal = NewellsNormal(points);
            if (normal.IsZero || System.Math.Abs(normal.DotProduct(point - points[0])) > tolerance)
            {
                return false;
            }
            // Drop the axis the normal is closest to and test in the remaining plane.
            var axis = normal.AbsMaxComponentIndex;
            Vector2 Project(Vector3 v) => axis == 0 ? new Vector2(v.X2, v.X3) : axis == 1 ? new Vector2(v.X3, v.X1) : new Vector2(v.X1, v.X2);
            return D2.Polygon.SurfaceContains(points.Select(Project).ToList(), Project(point), tolerance);
        }

        #endregion

        #region Construction

        /// <summary>The geometry's surface as polygons, placed.</summary>
        public static PolygonMesh ToPolygons(IGeometry geometry, ISurfaceMeshParameters<Vector3> parameters) => geometry.ToPolygons(parameters);

        /// <summary>
        /// The solid swept by the plane polygon <paramref name="outline"/> along <paramref name="vector"/>:
        /// side walls, and both ends when <paramref name="closeEnds"/>; faces point outward.
        /// </summary>
        public static PolygonMesh Extrude(IList<Vector3> outline, Vector3 vector, bool closeEnds)
        {
            var points = outline.ToList();
            if (NewellsVector(points).DotProduct(vector) < 0)
            {
                points.Reverse();
            }
            var n = points.Count;
            var all = points.Concat(points.Select(p => p + vector)).ToList();
            var polygons = new List<IndexPolygon>();
            for (int i = 0; i < n; i++)
            {
                int j = (i + 1) % n;
                polygons.Add(new IndexPolygon(i, j, n + j, n + i));
            }
            if (closeEnds)
            {
                polygons.Add(new IndexPolygon(Enumerable.Range(0, n).Reverse()));
                polygons.Add(new IndexPolygon(Enumerable.Range(n, n)));
            }
            return new PolygonMesh(all, polygons);
        }

        /// <summary>
        /// A box of half sizes <paramref name="halfWidth"/>, <paramref name="halfHeight"/>,
        /// <paramref name="halfDepth"/> whose edges and corners are cut off <paramref name="slant"/> deep.
        /// </summary>
        public static PolygonMesh CreateCuboidWithSlantEdges(double halfWidth, double halfHeight, double halfDepth, double slant)
        {
            var h = new[] { halfWidth, halfHeight, halfDepth };
            var points = new List<Vector3>();
            // Each corner gets three points, one on each of its three faces (index: corner * 3 + axis).
            for (int corner = 0; corner < 8; corner++)
            {
                for (int axis = 0; axis < 3; axis++)
                {
                    var p = default(Vector3);
                    for (int k = 0; k < 3; k++)
                    {
                        var sign = (corner & (1 << k)) == 0 ? -1 : 1;
                        p[k] = sign * (k == axis ? h[k] : h[k] - slant);
                    }
                    points.Add(p);
                }
            }
            var faces = new List<int[]>();
            for (int axis = 0; axis < 3; axis++)
            {
                for (int side = 0; side < 2; side++)
                {
                    // The main face: the points on that face of the four corners on that side.
                    faces.Add(Enumerable.Range(0, 8).Where(c => ((c >> axis) & 1) == side).Select(c => c * 3 + axis).ToArray());
                }
                // The four chamfers along this axis: the two corners of each edge, on the two other faces.
                int a1 = (axis + 1) % 3, a2 = (axis + 2) % 3;
                for (int s1 = 0; s1 < 2; s1++)
                {
                    for (int s2 = 0; s2 < 2; s2++)
                    {
                        var corners = Enumerable.Range(0, 8).Where(c => ((c >> a1) & 1) == s1 && ((c >> a2) & 1) == s2);
                        faces.Add(corners.SelectMany(c => new[] { c * 3 + a1, c * 3 + a2 }).ToArray());
                    }
                }
            }
            for (int corner = 0; corner < 8; corner++)
            {
                faces.Add(new[] { corner * 3, corner * 3 + 1, corner * 3 + 2 });
            }
            return new PolygonMesh(points, faces.Select(f => new IndexPolygon(OrderConvexFace(points, f))));
        }

        /// <summary>
        /// A rectangular tube along E3 from 0 to <paramref name="length"/>: its outer section goes from
        /// half sizes (<paramref name="startHalfWidth"/>, <paramref name="startHalfHeight"/>) to
        /// (<paramref name="endHalfWidth"/>, <paramref name="endHalfHeight"/>), its walls are
        /// <paramref name="wallWidth"/> (sides) and <paramref name="wallHeight"/> (top and bottom) thick.
        /// </summary>
        public static PolygonMesh CreateRectangleTubeMesh(double startHalfWidth, double startHalfHeight, double endHalfWidth, double endHalfHeight, double wallWidth, double wallHeight, double length)
        {
            IEnumerable<Vector3> Section(double hw, double hh, double z) => new[] { new Vector3(-hw, -hh, z), new Vector3(hw, -hh, z), new Vector3(hw, hh, z), new Vector3(-hw, hh, z) };
            var points = new List<Vector3>();
            points.AddRange(Section(startHalfWidth, startHalfHeight, 0));                               // 0..3 outer start
            points.AddRange(Section(endHalfWidth, endHalfHeight, length));                              // 4..7 outer end
            points.AddRange(Section(startHalfWidth - wallWidth, startHalfHeight - wallHeight, 0));      // 8..11 inner start
            points.AddRange(Section(endHalfWidth - wallWidth, endHalfHeight - wallHeight, length));     // 12..15 inner end
            var polygons = new List<IndexPolygon>();
            for (int i = 0; i < 4; i++)
            {
                int j = (i + 1) % 4;
                polygons.Add(new IndexPolygon(i, j, 4 + j, 4 + i));               // outer wall, outward
                polygons.Add(new IndexPolygon(8 + i, 12 + i, 12 + j, 8 + j));     // inner wall, towards the axis
                polygons.Add(new IndexPolygon(i, 8 + i, 8 + j, j));               // start ring, towards -E3
                polygons.Add(new IndexPolygon(4 + i, 4 + j, 12 + j, 12 + i));     // end ring, towards +E3
            }
            return new PolygonMesh(points, polygons);
        }

        /// <summary>The indexes of a convex face of a solid around the origin, counter-clockwise seen from outside.</summary>
        private static IEnumerable<int> OrderConvexFace(IList<Vector3> points, int[] face)
        {
            var center = Average(face.Select(i => points[i]));
            var outward = center.Normalized;
            var e1 = points[face[0]] - center;
            e1 = (e1 - outward * e1.DotProduct(outward)).Normalized;
            var e2 = outward.CrossProduct(e1);
            return face.OrderBy(i => System.Math.Atan2((points[i] - center).DotProduct(e2), (points[i] - center).DotProduct(e1)));
        }

        private static Vector3 Average(IEnumerable<Vector3> points) => LinearAlgebra.Helper.Average(points);

        #endregion

        #region Boolean operations

        /// <summary>
        /// Removes the volume of <paramref name="solid"/> from the closed solid <paramref name="mesh"/>
        /// (in place); points closer than <paramref name="tolerance"/> are merged afterwards.
        /// </summary>
        public static void DoSubtract(this PolygonMesh mesh, Intersectable solid, double tolerance = 1e-6)
        {
            var result = Csg.Subtract(Csg.FromMesh(mesh), Csg.FromMesh(solid.Mesh), Csg.DefaultEpsilon);
            Csg.ToMesh(result, mesh, tolerance);
        }

        /// <summary>Adds the volume of <paramref name="solid"/> to the closed solid <paramref name="mesh"/> (in place).</summary>
        public static void DoUnion(this PolygonMesh mesh, Intersectable solid, double tolerance = 1e-6)
        {
            var result = Csg.Union(Csg.FromMesh(mesh), Csg.FromMesh(solid.Mesh), Csg.DefaultEpsilon);
            Csg.ToMesh(result, mesh, tolerance);
        }

        /// <summary>Keeps of the closed solid <paramref name="mesh"/> only the volume inside <paramref name="solid"/> (in place).</summary>
        public static void DoIntersect(this PolygonMesh mesh, Intersectable solid, double tolerance = 1e-6)
        {
            var result = Csg.Intersect(Csg.FromMesh(mesh), Csg.FromMesh(solid.Mesh), Csg.DefaultEpsilon);
            Csg.ToMesh(result, mesh, tolerance);
        }

        /// <summary>
        /// Splits the polygons of <paramref name="mesh"/> along the planes of the polygons of
        /// <paramref name="other"/> that cross them (their bounding boxes overlapping), so the
        /// intersection lines of the two surfaces become edges of <paramref name="mesh"/>; the
        /// surface itself does not change. With <paramref name="splitOther"/> the other mesh is
        /// split the same way; <paramref name="polygonFilter"/> (when given) picks the polygons of
        /// <paramref name="mesh"/> to split; <paramref name="optimize"/> merges the points afterwards.
        /// </summary>
        public static void IntersectPolygonPolygon(this PolygonMesh mesh, PolygonMesh other, double tolerance = 1e-6, bool splitOther = false, Func<IndexPolygon, bool> polygonFilter = null, bool optimize = true)
        {
            if (splitOther)
            {
                var copy = mesh.CloneMesh();
                Imprint(other, copy, tolerance, null, optimize);
            }
            Imprint(mesh, other, tolerance, polygonFilter, optimize);
        }

        private static void Imprint(PolygonMesh mesh, PolygonMesh other, double tolerance, Func<IndexPolygon, bool> polygonFilter, bool optimize)
        {
            var cutters = Csg.FromMesh(other).Select(p => (p, box: new BoundingBox(p.Vertices))).ToList();
            var points = VectorOperations<Vector3>.TransformPoints(mesh.Points, mesh.Transformation);
            var result = new List<Csg.CsgPolygon>();
            var kept = new List<IndexPolygon>();
            foreach (var index in mesh.ChildrenIndexes)
            {
                var vertices = index.Data.Select(i => points[i]).ToList();
                var plane = vertices.Count >= 3 ? Csg.Plane.FromPoints(vertices) : null;
                if (plane == null || (polygonFilter != null && !polygonFilter(index)))
                {
                    result.Add(new Csg.CsgPolygon(vertices, plane));
                    continue;
                }
                var pieces = Csg.ConvexPieces(vertices, plane).ToList();
                var box = new BoundingBox(vertices);
                foreach (var (cutter, cutterBox) in cutters)
                {
                    if (!box.Intersects(cutterBox))
                    {
                        continue;
                    }
                    var next = new List<Csg.CsgPolygon>();
                    foreach (var piece in pieces)
                    {
                        cutter.Plane.SplitPolygon(piece, next, next, next, next, System.Math.Max(tolerance * 1e-3, Csg.DefaultEpsilon));
                    }
                    pieces = next;
                }
                result.AddRange(pieces);
            }
            var transformation = mesh.Transformation;
            Csg.ToMesh(result, mesh, optimize ? tolerance : 0);
            if (transformation != null && !transformation.IsIdentity)
            {
                // Keep the mesh in its own frame.
                transformation.Inverse.TransformPoints(mesh.Points);
                mesh.Transformation = transformation;
            }
        }

        /// <summary>
        /// A plane polygon as convex pieces: itself when it is convex (or degenerate), else its
        /// triangles.
        /// </summary>
        public static IEnumerable<List<Vector3>> ConvexPieces(IList<Vector3> polygon)
        {
            var plane = polygon.Count > 3 ? Csg.Plane.FromPoints(polygon) : null;
            return plane == null ? new[] { polygon.ToList() } : Csg.ConvexPieces(polygon.ToList(), plane).Select(p => p.Vertices);
        }

        #endregion
    }
}
