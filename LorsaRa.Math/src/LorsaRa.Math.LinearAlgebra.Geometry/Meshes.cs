using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Math.Geometry;

namespace LorsaRa.Math.LinearAlgebra.Geometry
{
    /// <summary>
    /// The indexes of the points of one polygon of a <see cref="PolygonMesh{T}"/>, in order.
    /// </summary>
    public class IndexPolygon
    {
        public IndexPolygon()
        {
            Data = new List<int>();
        }

        public IndexPolygon(params int[] indexes)
        {
            Data = new List<int>(indexes);
        }

        public IndexPolygon(IEnumerable<int> indexes)
        {
            Data = new List<int>(indexes);
        }

        /// <summary>The point indexes.</summary>
        public List<int> Data { get; set; }

        public int Count => Data.Count;

        public int this[int index]
        {
            get => Data[index];
            set => Data[index] = value;
        }

        public IndexPolygon Clone() => new IndexPolygon(Data);

        /// <summary>Replaces the content of <paramref name="buffer"/> by the points the indexes select from <paramref name="points"/>.</summary>
        public void GetValues<T>(IList<T> points, IList<T> buffer)
        {
            buffer.Clear();
            foreach (var index in Data)
            {
                buffer.Add(points[index]);
            }
        }

        public override string ToString() => string.Join(" ", Data);
    }

    /// <summary>
    /// The indexes of the points of one polyline of a <see cref="PolylineMesh{T}"/>, in order.
    /// </summary>
    public class IndexPolyline : IndexPolygon
    {
        public IndexPolyline()
        {
        }

        public IndexPolyline(params int[] indexes)
            : base(indexes)
        {
        }

        public IndexPolyline(IEnumerable<int> indexes)
            : base(indexes)
        {
        }

        public new IndexPolyline Clone() => new IndexPolyline(Data);
    }

    /// <summary>
    /// The indexes of the three points of a triangle.
    /// </summary>
    public struct IndexTriangle
    {
        public IndexTriangle(int index1, int index2, int index3)
        {
            Index1 = index1;
            Index2 = index2;
            Index3 = index3;
        }

        public int Index1 { get; set; }

        public int Index2 { get; set; }

        public int Index3 { get; set; }
    }

    /// <summary>
    /// The index lists of a mesh.
    /// </summary>
    public class IndexList<TIndex> : List<TIndex>
        where TIndex : IndexPolygon
    {
        public IndexList()
        {
        }

        public IndexList(IEnumerable<TIndex> items)
            : base(items ?? Enumerable.Empty<TIndex>())
        {
        }

        /// <summary>A deep copy.</summary>
        public IndexList<TIndex> Clone() => new IndexList<TIndex>(this.Select(i => (TIndex)(i is IndexPolyline l ? l.Clone() : i.Clone())));
    }

    /// <summary>
    /// Points and index lists over them.
    /// </summary>
    public abstract class Mesh<TIndex, T> : GeometryWithTransformation<T>
        where TIndex : IndexPolygon
        where T : struct, IVector<T, double>
    {
        protected Mesh()
        {
            Points = new List<T>();
            ChildrenIndexes = new IndexList<TIndex>();
        }

        protected Mesh(IEnumerable<T> points, IEnumerable<TIndex> childrenIndexes)
        {
            Points = new List<T>(points ?? Enumerable.Empty<T>());
            ChildrenIndexes = new IndexList<TIndex>(childrenIndexes);
        }

        /// <summary>The points, in the mesh's own frame.</summary>
        public List<T> Points { get; private set; }

        /// <summary>The children (polygons or polylines) as indexes into <see cref="Points"/>.</summary>
        public IndexList<TIndex> ChildrenIndexes { get; private set; }

        public override Geometry<T> Clone()
        {
            var clone = (Mesh<TIndex, T>)base.Clone();
            clone.Points = new List<T>(Points);
            clone.ChildrenIndexes = ChildrenIndexes.Clone();
            return clone;
        }

        public override IBoundingBox<T> BoundingBox => new BoundingBox<T>(Points.Select(Place));

        /// <summary>Moves the points by the transformation and resets it to identity.</summary>
        public void ApplyTransformation()
        {
            if (Transformation != null)
            {
                if (!Transformation.IsIdentity)
                {
                    Transformation.TransformPoints(Points);
                }
                Transformation = null;
            }
        }

        /// <summary>Adds the points and children of <paramref name="mesh"/> (placed in this mesh's frame).</summary>
        public void Add(Mesh<TIndex, T> mesh)
        {
            var offset = Points.Count;
            var points = VectorOperations<T>.TransformPoints(mesh.Points, mesh.Transformation);
            if (Transformation != null && !Transformation.IsIdentity)
            {
                Transformation.Inverse.TransformPoints(points);
            }
            Points.AddRange(points);
            foreach (var child in mesh.ChildrenIndexes)
            {
                var copy = (TIndex)(child is IndexPolyline ? new IndexPolyline(child.Data.Select(i => i + offset)) : new IndexPolygon(child.Data.Select(i => i + offset)));
                ChildrenIndexes.Add(copy);
            }
        }

        /// <summary>Adds a child over the points of <paramref name="indexes"/>.</summary>
        public void Add(params int[] indexes) => ChildrenIndexes.Add((TIndex)(typeof(TIndex) == typeof(IndexPolyline) ? new IndexPolyline(indexes) : new IndexPolygon(indexes)));

        public void RemoveChild(int index) => ChildrenIndexes.RemoveAt(index);

        public void RemoveChild(TIndex child) => ChildrenIndexes.Remove(child);

        /// <summary>
        /// Merges points closer than the tolerance (when asked), drops repeated consecutive indexes
        /// and, when asked, the points no child uses.
        /// </summary>
        public virtual void Optimize(MeshOptimizationParameters parameters)
        {
            var tolerance = parameters?.Tolerances?.Distance ?? 0;
            if (parameters == null || parameters.MergePoints)
            {
                MergePoints(tolerance);
            }
            foreach (var child in ChildrenIndexes)
            {
                RemoveRepeatedIndexes(child.Data, IsClosed);
            }
            if (parameters != null && parameters.RemoveUnusedPoints)
            {
                RemoveUnusedPoints();
            }
        }

        /// <summary>True when a child's last point joins its first (polygons).</summary>
        protected abstract bool IsClosed { get; }

        private void MergePoints(double tolerance)
        {
            var map = new int[Points.Count];
            var kept = new List<T>();
            var cells = new Dictionary<(long, long, long), List<int>>();
            var cell = System.Math.Max(tolerance, 1e-12) * 2;
            for (int i = 0; i < Points.Count; i++)
            {
                var p = Points[i];
                var key = ((long)System.Math.Floor(p[0] / cell), VectorOperations<T>.Dimension > 1 ? (long)System.Math.Floor(p[1] / cell) : 0, VectorOperations<T>.Dimension > 2 ? (long)System.Math.Floor(p[2] / cell) : 0);
                var found = -1;
                for (long dx = -1; dx <= 1 && found < 0; dx++)
                {
                    for (long dy = -1; dy <= 1 && found < 0; dy++)
                    {
                        for (long dz = -1; dz <= 1 && found < 0; dz++)
                        {
                            if (cells.TryGetValue((key.Item1 + dx, key.Item2 + dy, key.Item3 + dz), out var list))
                            {
                                found = list.FirstOrDefault(k => VectorOperations<T>.Equal(kept[k], p, tolerance), -1);
                            }
                        }
                    }
                }
                if (found < 0)
                {
                    found = kept.Count;
                    kept.Add(p);
                    if (!cells.TryGetValue(key, out var list))
                    {
                        cells[key] = list = new List<int>();
                    }
                    list.Add(found);
                }
                map[i] = found;
            }
            Points.Clear();
            Points.AddRange(kept);
            foreach (var child in ChildrenIndexes)
            {
                for (int i = 0; i < child.Data.Count; i++)
                {
                    child.Data[i] = map[child.Data[i]];
                }
            }
        }

        private static void RemoveRepeatedIndexes(List<int> data, bool closed)
        {
            for (int i = data.Count - 1; i > 0; i--)
            {
                if (data[i] == data[i - 1])
                {
                    data.RemoveAt(i);
                }
            }
            if (closed && data.Count > 1 && data[0] == data[data.Count - 1])
            {
                data.RemoveAt(data.Count - 1);
            }
        }

        /// <summary>Drops the points no child uses and renumbers the children.</summary>
        public void RemoveUnusedPoints()
        {
            var map = Enumerable.Repeat(-1, Points.Count).ToArray();
            var kept = new List<T>();
            foreach (var child in ChildrenIndexes)
            {
                for (int i = 0; i < child.Data.Count; i++)
                {
                    var index = child.Data[i];
                    if (map[index] < 0)
                    {
                        map[index] = kept.Count;
                        kept.Add(Points[index]);
                    }
                    child.Data[i] = map[index];
                }
            }
            Points.Clear();
            Points.AddRange(kept);
        }
    }

    /// <summary>
    /// Polygons over shared points.
    /// </summary>
    public class PolygonMesh<T> : Mesh<IndexPolygon, T>, IMeshable<ISurfaceMeshParameters<T>, T>
        where T : struct, IVector<T, double>
    {
        public PolygonMesh()
        {
        }

        public PolygonMesh(IEnumerable<T> points, IEnumerable<IndexPolygon> polygons)
            : base(points, polygons)
        {
        }

        protected override bool IsClosed => true;

        /// <summary>Which of interior and border the mesh shows.</summary>
        public GeometryWithBorderModes Mode { get; set; } = GeometryWithBorderModes.Fill;

        /// <summary>As the base; for surface parameters asking so, also drops the polygons with fewer than three distinct points.</summary>
        public override void Optimize(MeshOptimizationParameters parameters)
        {
            base.Optimize(parameters);
            if (parameters is SurfaceMeshOptimizationParameters surface && surface.RemoveDegeneratePolygons)
            {
                ChildrenIndexes.RemoveAll(p => p.Data.Distinct().Count() < 3);
            }
        }

        /// <summary>Removes the polygons with fewer than three distinct points.</summary>
        public void RemoveInvalidParts(double tolerance)
        {
            Optimize(new MeshOptimizationParameters(true, false, new Tolerances(tolerance, 0, 0)));
            ChildrenIndexes.RemoveAll(p => p.Data.Distinct().Count() < 3);
            RemoveUnusedPoints();
        }

        /// <summary>The edges of every polygon as closed polylines.</summary>
        public PolylineMesh<T> ToPolylines(ICurveMeshParameters<T> parameters)
        {
            var result = CreatePolylineMesh();
            result.Points.AddRange(Points);
            foreach (var polygon in ChildrenIndexes)
            {
                if (polygon.Data.Count > 1)
                {
                    result.ChildrenIndexes.Add(new IndexPolyline(polygon.Data.Concat(new[] { polygon.Data[0] })));
                }
            }
            result.Transformation = Transformation?.Clone();
            return result;
        }

        /// <summary>An empty polyline mesh of the same dimension.</summary>
        protected virtual PolylineMesh<T> CreatePolylineMesh() => new PolylineMesh<T>();

        public PolygonMesh<T> GetPolygonMesh(ISurfaceMeshParameters<T> parameters)
        {
            var mesh = new PolygonMesh<T>(Points, ChildrenIndexes.Clone()) { Transformation = Transformation?.Clone() };
            mesh.ApplyTransformation();
            return mesh;
        }

        public PolylineMesh<T> GetPolylineMesh(ICurveMeshParameters<T> parameters)
        {
            var mesh = ToPolylines(parameters);
            mesh.ApplyTransformation();
            return mesh;
        }
    }

    /// <summary>
    /// Polylines over shared points.
    /// </summary>
    public class PolylineMesh<T> : Mesh<IndexPolyline, T>, IMeshable<ICurveMeshParameters<T>, T>
        where T : struct, IVector<T, double>
    {
        public PolylineMesh()
        {
        }

        public PolylineMesh(IEnumerable<T> points, IEnumerable<IndexPolyline> polylines)
            : base(points, polylines)
        {
        }

        protected override bool IsClosed => false;

        /// <summary>Removes the inner points of straight runs of every polyline.</summary>
        public void RemoveColinearEdges(double tolerance = 1e-9)
        {
            foreach (var line in ChildrenIndexes)
            {
                var d = line.Data;
                for (int i = d.Count - 2; i > 0; i--)
                {
                    if (IsColinear(Points[d[i - 1]], Points[d[i]], Points[d[i + 1]], tolerance))
                    {
                        d.RemoveAt(i);
                    }
                }
            }
        }

        private static bool IsColinear(T a, T b, T c, double tolerance)
        {
            // |ab|·|bc| = ab·bc exactly when b lies on the straight run from a to c.
            var ab = VectorOperations<T>.Subtract(b, a);
            var bc = VectorOperations<T>.Subtract(c, b);
            double dot = 0, n1 = 0, n2 = 0;
            for (int i = 0; i < VectorOperations<T>.Dimension; i++)
            {
                dot += ab[i] * bc[i];
                n1 += ab[i] * ab[i];
                n2 += bc[i] * bc[i];
            }
            return n1 == 0 || n2 == 0 || dot > 0 && System.Math.Abs(System.Math.Sqrt(n1 * n2) - dot) <= tolerance * System.Math.Sqrt(n1 * n2);
        }

        /// <summary>
        /// Splits the polylines into their segments and keeps each segment once (either direction).
        /// </summary>
        public static void RemoveDuplicateLines(IList<IndexPolyline> polylines)
        {
            var seen = new HashSet<(int, int)>();
            var segments = new List<IndexPolyline>();
            foreach (var line in polylines)
            {
                for (int i = 0; i + 1 < line.Data.Count; i++)
                {
                    int a = line.Data[i], b = line.Data[i + 1];
                    if (a != b && seen.Add((System.Math.Min(a, b), System.Math.Max(a, b))))
                    {
                        segments.Add(new IndexPolyline(a, b));
                    }
                }
            }
            polylines.Clear();
            foreach (var s in segments)
            {
                polylines.Add(s);
            }
        }

        public PolygonMesh<T> GetPolygonMesh(ISurfaceMeshParameters<T> parameters) => new PolygonMesh<T>();

        public PolylineMesh<T> GetPolylineMesh(ICurveMeshParameters<T> parameters)
        {
            var mesh = new PolylineMesh<T>(Points, ChildrenIndexes.Clone()) { Transformation = Transformation?.Clone() };
            mesh.ApplyTransformation();
            return mesh;
        }
    }
}

namespace LorsaRa.Math.LinearAlgebra.Geometry
{
    /// <summary>
    /// The bytes that identify the parameters of a generated geometry, with the type that generates it.
    /// </summary>
    public class GeometryValueHash : IEquatable<GeometryValueHash>
    {
        public GeometryValueHash(Type generator)
        {
            Generator = generator;
        }

        public Type Generator { get; }

        /// <summary>The identifying bytes; callers append to it.</summary>
        public List<byte> ValueHashCodes { get; } = new List<byte>();

        public bool Equals(GeometryValueHash other) => other != null && Generator == other.Generator && ValueHashCodes.SequenceEqual(other.ValueHashCodes);

        public override bool Equals(object obj) => Equals(obj as GeometryValueHash);

        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(Generator);
            foreach (var b in ValueHashCodes)
            {
                hash.Add(b);
            }
            return hash.ToHashCode();
        }
    }

    /// <summary>
    /// Key of a cached mesh: the geometry's value hash, the mesh parameters' hash and the mesh type.
    /// </summary>
    public sealed class GeometryValueHashCacheKey : IEquatable<GeometryValueHashCacheKey>
    {
        public GeometryValueHashCacheKey(GeometryValueHash geometryHash, int meshParametersHash, Type meshType)
        {
            GeometryHash = geometryHash;
            MeshParametersHash = meshParametersHash;
            MeshType = meshType;
        }

        public GeometryValueHash GeometryHash { get; }

        public int MeshParametersHash { get; }

        public Type MeshType { get; }

        public bool Equals(GeometryValueHashCacheKey other) =>
            other != null && Equals(GeometryHash, other.GeometryHash) && MeshParametersHash == other.MeshParametersHash && MeshType == other.MeshType;

        public override bool Equals(object obj) => Equals(obj as GeometryValueHashCacheKey);

        public override int GetHashCode() => HashCode.Combine(GeometryHash, MeshParametersHash, MeshType);
    }
}

namespace LorsaRa.Math.LinearAlgebra.Geometry
{
    /// <summary>
    /// Meshes generated once and reused, by the key of the parameters they were generated from.
    /// The cache keeps the instance it is given; callers clone what they change.
    /// </summary>
    public sealed class MeshCache<TMesh>
        where TMesh : class
    {
        private readonly System.Collections.Concurrent.ConcurrentDictionary<GeometryValueHashCacheKey, TMesh> _meshes = new System.Collections.Concurrent.ConcurrentDictionary<GeometryValueHashCacheKey, TMesh>();

        private MeshCache()
        {
        }

        public static MeshCache<TMesh> Instance { get; } = new MeshCache<TMesh>();

        /// <summary>The mesh stored under <paramref name="key"/>; null when none is.</summary>
        public TMesh GetCachedMesh(GeometryValueHashCacheKey key) => _meshes.TryGetValue(key, out var mesh) ? mesh : null;

        /// <summary>Stores <paramref name="mesh"/> under <paramref name="key"/> (replacing an older one).</summary>
        public void Add(GeometryValueHashCacheKey key, TMesh mesh) => _meshes[key] = mesh;

        public void Clear() => _meshes.Clear();
    }
}
