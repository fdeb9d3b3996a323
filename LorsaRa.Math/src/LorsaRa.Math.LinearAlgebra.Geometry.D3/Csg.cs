/*
 * Computes the union, difference and intersection of two solids given as lists of convex polygons,
 * each carrying the plane it lies on. FromMesh turns a mesh into such polygons in world
 * coordinates, splitting concave faces into triangles. Each operation builds a binary space
 * partitioning tree from each list; every Node holds a plane, the polygons lying on it, and front
 * and back subtrees. The operations combine three steps in a fixed order: clipping one tree's
 * polygons by the other, turning trees inside out, and rebuilding. ToMesh then writes the loose
 * result polygons into a mesh and merges duplicate points.
 */
using System.Collections.Generic;
using System.Linq;

namespace LorsaRa.Math.LinearAlgebra.Geometry.D3
{
    /// <summary>
    /// Boolean operations on closed polygon solids with binary space partitioning trees: each
    /// solid's polygons are clipped against the other's tree, so the results are exact for
    /// closed, consistently oriented (outward, counter-clockwise) meshes such as boxes,
    /// cylinders and extrusions. The trees need convex polygons, so concave faces are split into
    /// triangles first. The result is a polygon soup; <see cref="PolygonMesh"/> merges its shared
    /// points again.
    /// </summary>
    internal static class Csg
    {
        /// <summary>
        /// Default for the epsilon arguments below: the largest distance from a plane at which a
        /// vertex still counts as lying on it.
        /// </summary>
        internal const double DefaultEpsilon = 1e-7;

        /// <summary>
        /// Holds the points p with Normal·p = W; the side a point lies on is the sign of Normal·p −
        /// W.
        /// </summary>
        internal sealed class Plane
        {
            public Plane(Vector3 normal, double w)
            {
                Normal = normal;
                W = w;
            }

            public Vector3 Normal { get; private set; }

            public double W { get; private set; }

            public static Plane FromPoints(IList<Vector3> points)
            {
                var normal = Helper.NewellsNormal(points);
                // A zero normal means the points are collinear or coincide, so there is no plane
                // and FromMesh drops the face.
                if (normal.IsZero)
                {
                    return null;
                }
                return new Plane(normal, normal.DotProduct(points[0]));
            }

            /// <summary>
            /// Returns a new plane and leaves this one unchanged, whereas Flip changes this
            /// instance in place.
            /// </summary>
            public Plane Flipped() => new Plane(-Normal, -W);

            public void Flip()
            {
                Normal = -Normal;
                W = -W;
            }

            /// <summary>
            /// Bit flags: a polygon's type is the OR of its vertices' types, so a polygon with both
            /// Front and Back vertices becomes Spanning (1 | 2 = 3).
            /// </summary>
            private const int Coplanar = 0, Front = 1, Back = 2, Spanning = 3;

            /// <summary>Puts <paramref name="polygon"/>, or its pieces split by this plane, into the lists.</summary>
            public void SplitPolygon(CsgPolygon polygon, List<CsgPolygon> coplanarFront, List<CsgPolygon> coplanarBack, List<CsgPolygon> front, List<CsgPolygon> back, double epsilon)
            {
                var polygonType = 0;
                var types = new int[polygon.Vertices.Count];
                for (int i = 0; i < polygon.Vertices.Count; i++)
                {
                    var t = Normal.DotProduct(polygon.Vertices[i]) - W;
                    var type = t < -epsilon ? Back : t > epsilon ? Front : Coplanar;
                    polygonType |= type;
                    types[i] = type;
                }
                // Callers may pass the same list for several arguments; ClipPolygons and Build
                // both do this.
                switch (polygonType)
                {
                    case Coplanar:
                        (Normal.DotProduct(polygon.Plane.Normal) > 0 ? coplanarFront : coplanarBack).Add(polygon);
                        break;
                    case Front:
                        front.Add(polygon);
                        break;
                    case Back:
                        back.Add(polygon);
                        break;
                    default:
                        // Vertices in front of or on the plane go into f, those behind or on it go
                        // into b, and each edge with ends on opposite sides adds its crossing
                        // point to both. For a triangle whose vertices lie front, back, front,
                        // this gives a four-corner front piece and a three-corner back piece.
                        var f = new List<Vector3>();
                        var b = new List<Vector3>();
                        for (int i = 0; i < polygon.Vertices.Count; i++)
                        {
                            int j = (i + 1) % polygon.Vertices.Count;
                            int ti = types[i], tj = types[j];
                            Vector3 vi = polygon.Vertices[i], vj = polygon.Vertices[j];
                            if (ti != Back)
                            {
                                f.Add(vi);
                            }
                            if (ti != Front)
                            {
                                b.Add(vi);
                            }
                            if ((ti | tj) == Spanning)
                            {
                                // t is the fraction along the edge from vi to vj at which the edge
                                // meets the plane. It lies between 0 and 1, and the denominator is
                                // non-zero, because the two ends lie on opposite sides.
                                var t = (W - Normal.DotProduct(vi)) / Normal.DotProduct(vj - vi);
                                var v = vi + (vj - vi) * t;
                                f.Add(v);
                                b.Add(v);
                            }
                        }
                        // Pieces with fewer than three vertices are dropped. Both pieces keep the
                        // original polygon's plane instance, which they then share.
                        if (f.Count >= 3)
                        {
                            front.Add(new CsgPolygon(f, polygon.Plane));
                        }
                        if (b.Count >= 3)
                        {
                            back.Add(new CsgPolygon(b, polygon.Plane));
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// A convex polygon with its vertices in order and the plane they lie on. The plane
        /// instance may be shared with other pieces split from the same face, or with the triangles
        /// cut from it.
        /// </summary>
        internal sealed class CsgPolygon
        {
            public CsgPolygon(List<Vector3> vertices, Plane plane)
            {
                Vertices = vertices;
                Plane = plane;
            }

            public List<Vector3> Vertices { get; }

            public Plane Plane { get; private set; }

            /// <summary>
            /// Reverses the corner order and flips the plane so the polygon faces the other way,
            /// leaving this instance untouched.
            /// </summary>
            public CsgPolygon Flipped()
            {
                var vertices = new List<Vector3>(Vertices);
                vertices.Reverse();
                return new CsgPolygon(vertices, Plane.Flipped());
            }
        }

        /// <summary>
        /// _plane is null only in a node that has never received a polygon. Polygons lying on the
        /// plane stay in _polygons; all others are passed down to the front or back child, which is
        /// created when first needed.
        /// </summary>
        internal sealed class Node
        {
            private Plane _plane;
            private Node _front;
            private Node _back;
            private List<CsgPolygon> _polygons = new List<CsgPolygon>();
            private readonly double _epsilon;

            public Node(IEnumerable<CsgPolygon> polygons, double epsilon)
            {
                _epsilon = epsilon;
                Build(polygons.ToList());
            }

            private Node(double epsilon)
            {
                _epsilon = epsilon;
            }

            /// <summary>Turns the solid inside out.</summary>
            public void Invert()
            {
                // Polygons, plane and subtrees are all flipped, then the children are swapped,
                // because what lay in front of a plane now lies behind the flipped plane.
                _polygons = _polygons.Select(p => p.Flipped()).ToList();
                _plane?.Flip();
                _front?.Invert();
                _back?.Invert();
                (_front, _back) = (_back, _front);
            }

            /// <summary>The parts of <paramref name="polygons"/> outside this solid.</summary>
            public List<CsgPolygon> ClipPolygons(List<CsgPolygon> polygons)
            {
                // A node without a plane is empty, so nothing is clipped away.
                if (_plane == null)
                {
                    return new List<CsgPolygon>(polygons);
                }
                var front = new List<CsgPolygon>();
                var back = new List<CsgPolygon>();
                foreach (var p in polygons)
                {
                    // Polygons lying on the plane go front or back by the direction they face, the
                    // same way as the other polygons.
                    _plane.SplitPolygon(p, front, back, front, back, _epsilon);
                }
                front = _front != null ? _front.ClipPolygons(front) : front;
                // Without a back child, the back region is inside the solid, so those pieces are
                // discarded; without a front child, the front pieces lie outside and are kept.
                back = _back != null ? _back.ClipPolygons(back) : new List<CsgPolygon>();
                front.AddRange(back);
                return front;
            }

            /// <summary>Removes the parts of this tree's polygons inside <paramref name="other"/>.</summary>
            public void ClipTo(Node other)
            {
                // Each node's own polygons are clipped before its subtrees are visited, and every
                // level is clipped against the whole of other.
                _polygons = other.ClipPolygons(_polygons);
                _front?.ClipTo(other);
                _back?.ClipTo(other);
            }

            public List<CsgPolygon> AllPolygons()
            {
                var result = new List<CsgPolygon>(_polygons);
                if (_front != null)
                {
                    result.AddRange(_front.AllPolygons());
                }
                if (_back != null)
                {
                    result.AddRange(_back.AllPolygons());
                }
                return result;
            }

            public void Build(List<CsgPolygon> polygons)
            {
                if (polygons.Count == 0)
                {
                    return;
                }
                // The plane is copied rather than taken from the first polygon, because Invert
                // flips the node's plane in place. A shared instance would also flip the plane of
                // other polygons cut from the same face.
                if (_plane == null)
                {
                    // The polygon the plane is taken from stays here even when a corner of it lies
                    // off its plane by more than epsilon; split, its pieces would be passed down
                    // to new nodes with the same plane for ever.
                    _plane = new Plane(polygons[0].Plane.Normal, polygons[0].Plane.W);
                    _polygons.Add(polygons[0]);
                    polygons = polygons.Skip(1).ToList();
                }
                var front = new List<CsgPolygon>();
                var back = new List<CsgPolygon>();
                foreach (var p in polygons)
                {
                    // When this node already has a plane, as when Union adds b's polygons to a's
                    // tree, polygons lying on it stay in this node whichever way they face.
                    _plane.SplitPolygon(p, _polygons, _polygons, front, back, _epsilon);
                }
                if (front.Count > 0)
                {
                    // An existing child keeps its polygons and receives the new ones on top.
                    _front ??= new Node(_epsilon);
                    _front.Build(front);
                }
                if (back.Count > 0)
                {
                    _back ??= new Node(_epsilon);
                    _back.Build(back);
                }
            }
        }

        /// <summary>The polygons of a mesh with their planes (degenerate polygons are dropped).</summary>
        public static List<CsgPolygon> FromMesh(PolygonMesh<Vector3> mesh)
        {
            // Points are transformed first, so the polygons are in world coordinates and the
            // mesh's transformation plays no further part.
            var points = VectorOperations<Vector3>.TransformPoints(mesh.Points, mesh.Transformation);
            var result = new List<CsgPolygon>();
            foreach (var index in mesh.ChildrenIndexes)
            {
                var vertices = index.Data.Select(i => points[i]).ToList();
                // Faces with fewer than three corners or with a zero normal are skipped.
                var plane = vertices.Count >= 3 ? Plane.FromPoints(vertices) : null;
                if (plane != null)
                {
                    result.AddRange(ConvexPieces(vertices, plane));
                }
            }
            return result;
        }

        /// <summary>The polygon itself when it is convex, else its triangles.</summary>
        public static IEnumerable<CsgPolygon> ConvexPieces(List<Vector3> vertices, Plane plane) =>
            IsConvex(vertices, plane.Normal) ? new[] { new CsgPolygon(vertices, plane) } : Triangulate(vertices, plane.Normal).Select(t => new CsgPolygon(t, plane));

        /// <summary>True when every corner of the plane polygon turns the same way round <paramref name="normal"/>.</summary>
        private static bool IsConvex(IList<Vector3> vertices, Vector3 normal)
        {
            var n = vertices.Count;
            for (int i = 0; i < n; i++)
            {
                // The cross product of two consecutive edges points along the normal at a left
                // turn, so a negative component marks a reflex corner. The small tolerance lets
                // collinear corners count as convex.
                var turn = (vertices[(i + 1) % n] - vertices[i]).CrossProduct(vertices[(i + 2) % n] - vertices[(i + 1) % n]).DotProduct(normal);
                if (turn < -1e-12)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Ear clipping of a simple plane polygon counter-clockwise round <paramref name="normal"/>.</summary>
        private static List<List<Vector3>> Triangulate(IList<Vector3> vertices, Vector3 normal)
        {
            var triangles = new List<List<Vector3>>();
            var rest = vertices.ToList();
            // IsLeft needs a strictly positive turn, so collinear corners are never ears. Inside
            // counts points on the triangle's edges as inside, so an ear that touches another
            // vertex is refused.
            bool IsLeft(Vector3 a, Vector3 b, Vector3 c) => (b - a).CrossProduct(c - b).DotProduct(normal) > 1e-14;
            bool Inside(Vector3 p, Vector3 a, Vector3 b, Vector3 c) =>
                (b - a).CrossProduct(p - a).DotProduct(normal) >= 0 && (c - b).CrossProduct(p - b).DotProduct(normal) >= 0 && (a - c).CrossProduct(p - c).DotProduct(normal) >= 0;
            while (rest.Count > 3)
            {
                var clipped = false;
                // Clips the first ear found, then starts a new pass with one vertex fewer. Every
                // pass removes exactly one vertex, so a polygon of n corners takes n − 3 passes.
                for (int i = 0; i < rest.Count && !clipped; i++)
                {
                    Vector3 a = rest[(i + rest.Count - 1) % rest.Count], b = rest[i], c = rest[(i + 1) % rest.Count];
                    if (!IsLeft(a, b, c))
                    {
                        continue;
                    }
                    // The ear's own three corners are left out of the inside test.
                    if (rest.Where((p, k) => k != i && k != (i + 1) % rest.Count && k != (i + rest.Count - 1) % rest.Count).Any(p => Inside(p, a, b, c)))
                    {
                        continue;
                    }
                    triangles.Add(new List<Vector3> { a, b, c });
                    rest.RemoveAt(i);
                    clipped = true;
                }
                if (!clipped)
                {
                    // Degenerate remainder (collinear corners): drop one corner and go on.
                    rest.RemoveAt(0);
                }
            }
            // The last three corners form a triangle only if they turn left; a collinear remainder
            // adds nothing.
            if (rest.Count == 3 && IsLeft(rest[0], rest[1], rest[2]))
            {
                triangles.Add(rest);
            }
            return triangles;
        }

        /// <summary>
        /// Union first removes a's parts inside b and b's parts inside a. Inverting b, clipping it
        /// to a and inverting it back also removes b's faces that coincide with a face of a and
        /// point the same way, so a shared face is kept once. Finally, b's remaining polygons are
        /// built into a's tree.
        /// </summary>
        public static List<CsgPolygon> Union(List<CsgPolygon> a, List<CsgPolygon> b, double epsilon)
        {
            var na = new Node(a, epsilon);
            var nb = new Node(b, epsilon);
            na.ClipTo(nb);
            nb.ClipTo(na);
            nb.Invert();
            nb.ClipTo(na);
            nb.Invert();
            na.Build(nb.AllPolygons());
            return na.AllPolygons();
        }

        /// <summary>
        /// Computes a minus b as the inverse of the union of inverted a with b; the steps in
        /// between are those of Union.
        /// </summary>
        public static List<CsgPolygon> Subtract(List<CsgPolygon> a, List<CsgPolygon> b, double epsilon)
        {
            var na = new Node(a, epsilon);
            var nb = new Node(b, epsilon);
            na.Invert();
            na.ClipTo(nb);
            nb.ClipTo(na);
            nb.Invert();
            nb.ClipTo(na);
            nb.Invert();
            na.Build(nb.AllPolygons());
            na.Invert();
            return na.AllPolygons();
        }

        /// <summary>
        /// Computes the intersection as the inverse of the union of inverted a with inverted b.
        /// </summary>
        public static List<CsgPolygon> Intersect(List<CsgPolygon> a, List<CsgPolygon> b, double epsilon)
        {
            var na = new Node(a, epsilon);
            var nb = new Node(b, epsilon);
            na.Invert();
            nb.ClipTo(na);
            nb.Invert();
            na.ClipTo(nb);
            nb.ClipTo(na);
            na.Build(nb.AllPolygons());
            na.Invert();
            return na.AllPolygons();
        }

        /// <summary>Polygons back to an indexed mesh, shared points merged within <paramref name="tolerance"/>.</summary>
        public static void ToMesh(IEnumerable<CsgPolygon> polygons, PolygonMesh<Vector3> mesh, double tolerance)
        {
            // The mesh is overwritten entirely. Its transformation is cleared because polygons
            // made by FromMesh already hold world coordinates.
            mesh.Points.Clear();
            mesh.ChildrenIndexes.Clear();
            mesh.Transformation = null;
            foreach (var p in polygons)
            {
                var start = mesh.Points.Count;
                mesh.Points.AddRange(p.Vertices);
                // Each polygon gets its own copies of its corners, so neighbouring polygons share
                // no points until Optimize merges them within the tolerance.
                mesh.ChildrenIndexes.Add(new IndexPolygon(Enumerable.Range(start, p.Vertices.Count)));
            }
            mesh.Optimize(new MeshOptimizationParameters(true, true, new LorsaRa.Math.Geometry.Tolerances(tolerance, 0, 0)));
        }
    }
}
