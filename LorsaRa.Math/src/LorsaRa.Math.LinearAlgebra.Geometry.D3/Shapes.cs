using System;
using System.Collections.Generic;
using System.Linq;

namespace LorsaRa.Math.LinearAlgebra.Geometry.D3
{
    /// <summary>
    /// A geometry in space.
    /// </summary>
    public interface IGeometry : IGeometry<Vector3>
    {
        /// <summary>The surface as polygons, placed.</summary>
        PolygonMesh ToPolygons(ISurfaceMeshParameters<Vector3> parameters);
    }

    /// <summary>
    /// A closed solid prepared for boolean operations (see <see cref="Helper.DoSubtract"/>).
    /// </summary>
    public sealed class Intersectable
    {
        internal Intersectable(PolygonMesh mesh)
        {
            Mesh = mesh;
        }

        /// <summary>The solid's surface, placed.</summary>
        public PolygonMesh Mesh { get; }
    }

    /// <summary>
    /// A closed solid in space, meshed by <see cref="CreateLocalMesh"/>.
    /// </summary>
    public abstract class Solid : SurfaceGeometry<Vector3>, IGeometry
    {
        public PolygonMesh ToPolygons(ISurfaceMeshParameters<Vector3> parameters) => PolygonMesh.From(GetPolygonMesh(parameters ?? SurfaceMeshParameters<Vector3>.Default));

        /// <summary>The solid, meshed with the default parameters, for boolean operations.</summary>
        public Intersectable CreateIntersectable() => new Intersectable(ToPolygons(null));

        /// <summary>The solid, meshed with <paramref name="parameters"/>, for boolean operations.</summary>
        public Intersectable CreateIntersectable(ISurfaceMeshParameters<Vector3> parameters) => new Intersectable(ToPolygons(parameters));
    }

    /// <summary>
    /// An axis-aligned box of <see cref="Size"/> centred on its origin.
    /// </summary>
    public class Cuboid : Solid
    {
        public Cuboid(Size3 size)
        {
            Size = size;
        }

        public Cuboid(double width, double height, double depth)
            : this(new Size3(width, height, depth))
        {
        }

        public Size3 Size { get; set; }

        public Size3 HalfSize => Size / 2;

        public double Volume => Size.Width * Size.Height * Size.Depth;

        protected override PolygonMesh<Vector3> CreateLocalMesh(ISurfaceMeshParameters<Vector3> parameters)
        {
            var h = HalfSize;
            var points = new List<Vector3>();
            for (int i = 0; i < 8; i++)
            {
                points.Add(new Vector3((i & 1) == 0 ? -h.Width : h.Width, (i & 2) == 0 ? -h.Height : h.Height, (i & 4) == 0 ? -h.Depth : h.Depth));
            }
            // Every face counter-clockwise seen from outside.
            return new PolygonMesh(points, new[]
            {
                new IndexPolygon(0, 4, 6, 2), new IndexPolygon(1, 3, 7, 5),
                new IndexPolygon(0, 1, 5, 4), new IndexPolygon(2, 6, 7, 3),
                new IndexPolygon(0, 2, 3, 1), new IndexPolygon(4, 5, 7, 6),
            });
        }
    }

    /// <summary>
    /// An elliptic cylinder with its axis along E2, centred on its origin, of
    /// <see cref="BaseSize"/> (diameters along E1 and E3) and <see cref="Height"/>.
    /// </summary>
    public class Cylinder : Solid
    {
        /// <param name="data">The base size: diameters along E1 and E3 (a number gives a circular base).</param>
        /// <param name="capped">True when the two bases are part of the surface.</param>
        public Cylinder(Size2 data, double height, bool capped = true)
        {
            BaseSize = data;
            Height = height;
            IsClosed = capped;
        }

        public Size2 BaseSize { get; set; }

        public Size2 HalfBaseSize => BaseSize / 2;

        public double Height { get; set; }

        public bool IsClosed { get; set; }

        public double Volume => System.Math.PI * BaseSize.Width * BaseSize.Height / 4 * Height;

        protected override PolygonMesh<Vector3> CreateLocalMesh(ISurfaceMeshParameters<Vector3> parameters)
        {
            var n = SurfaceMeshParameters<Vector3>.SegmentsOfTurn(parameters);
            var points = new List<Vector3>();
            for (int i = 0; i < n; i++)
            {
                var a = 2 * System.Math.PI * i / n;
                double x = HalfBaseSize.Width * System.Math.Cos(a), z = -HalfBaseSize.Height * System.Math.Sin(a);
                points.Add(new Vector3(x, -Height / 2, z));
                points.Add(new Vector3(x, Height / 2, z));
            }
            var polygons = new List<IndexPolygon>();
            for (int i = 0; i < n; i++)
            {
                int j = (i + 1) % n;
                polygons.Add(new IndexPolygon(2 * i, 2 * j, 2 * j + 1, 2 * i + 1));
            }
            if (IsClosed)
            {
                polygons.Add(new IndexPolygon(Enumerable.Range(0, n).Select(i => 2 * i + 1)));
                polygons.Add(new IndexPolygon(Enumerable.Range(0, n).Select(i => 2 * (n - 1 - i))));
            }
            return new PolygonMesh(points, polygons);
        }
    }

    /// <summary>
    /// A plane polygon in space extruded by <see cref="Length"/> along its normal (the direction
    /// from which its points run counter-clockwise), or against it when <see cref="FlipDirection"/>.
    /// </summary>
    public class ExtrudedGeometryVector : Solid
    {
        public ExtrudedGeometryVector(Polygon polygon, double length, bool flipDirection = false)
        {
            Polygon = polygon;
            Length = length;
            FlipDirection = flipDirection;
        }

        public Polygon Polygon { get; set; }

        public double Length { get; set; }

        public bool FlipDirection { get; set; }

        /// <summary>The extrusion vector.</summary>
        public Vector3 Vector => Polygon.Normal * (FlipDirection ? -Length : Length);

        protected override PolygonMesh<Vector3> CreateLocalMesh(ISurfaceMeshParameters<Vector3> parameters) =>
            Helper.Extrude(Polygon.Points.Select(p => Polygon.Transformation == null ? p : Polygon.Transformation.TransformPoint(p)).ToList(), Vector, true);

        /// <summary>
        /// A plane shape swept along <see cref="Vector"/>: its outline gives the side walls; a
        /// shape that shows its interior also closes both ends.
        /// </summary>
        public class ExtrudedSurface : Solid
        {
            public ExtrudedSurface(PlaneShape<Vector3> shape, Vector3 vector)
            {
                Shape = shape;
                Vector = vector;
            }

            public PlaneShape<Vector3> Shape { get; set; }

            public Vector3 Vector { get; set; }

            protected override PolygonMesh<Vector3> CreateLocalMesh(ISurfaceMeshParameters<Vector3> parameters) =>
                Helper.Extrude(Shape.GetPlacedOutline(parameters), Vector, Geometry.Helper.IsInterior(Shape.Mode));
        }
    }

    /// <summary>
    /// The boolean operation of a <see cref="CSGeometry"/>.
    /// </summary>
    public enum CSGOperation
    {
        Union,
        Difference,
        Intersection,
        Subtract = Difference,
        Substraction = Difference,
        InclusiveDisjunction = Union,
        Closure = Intersection,
    }

    /// <summary>
    /// The union, difference or intersection of two solids.
    /// </summary>
    public class CSGeometry : Solid
    {
        public CSGeometry(IGeometry geometry1, IGeometry geometry2, CSGOperation operation)
        {
            Geometry1 = geometry1;
            Geometry2 = geometry2;
            Operation = operation;
        }

        public IGeometry Geometry1 { get; }

        public IGeometry Geometry2 { get; }

        public CSGOperation Operation { get; set; }

        protected override PolygonMesh<Vector3> CreateLocalMesh(ISurfaceMeshParameters<Vector3> parameters)
        {
            var a = Csg.FromMesh(Geometry1.ToPolygons(parameters));
            var b = Csg.FromMesh(Geometry2.ToPolygons(parameters));
            var result = Operation switch
            {
                CSGOperation.Union => Csg.Union(a, b, Csg.DefaultEpsilon),
                CSGOperation.Intersection => Csg.Intersect(a, b, Csg.DefaultEpsilon),
                _ => Csg.Subtract(a, b, Csg.DefaultEpsilon),
            };
            var mesh = new PolygonMesh();
            Csg.ToMesh(result, mesh, 1e-9);
            return mesh;
        }
    }

    /// <summary>
    /// A rectangle in the X1-X2 plane of its frame, in space.
    /// </summary>
    public partial class Rectangle : Rectangle<Vector3>, IGeometry
    {
        public Rectangle(Size2 size, OriginLocation positionOrigin = OriginLocation.Center, GeometryWithBorderModes borderMode = GeometryWithBorderModes.Fill, ITransformation<Vector3, double> transformation = null)
            : base(size, positionOrigin, borderMode, transformation)
        {
        }

        /// <summary>The outline as one closed polyline.</summary>
        public new PolylineMesh ToPolylines(ICurveMeshParameters<Vector3> parameters = null) => (PolylineMesh)base.ToPolylines(parameters);

        protected override PolylineMesh<Vector3> CreatePolylineMesh() => new PolylineMesh();

        public Rectangle(double width, double height, OriginLocation originLocation)
            : base(new Size2(width, height), originLocation)
        {
        }

        public Rectangle(double width, double height, OriginLocation positionOrigin = OriginLocation.Center, GeometryWithBorderModes borderMode = GeometryWithBorderModes.Fill, ITransformation<Vector3, double> transformation = null)
            : base(new Size2(width, height), positionOrigin, borderMode, transformation)
        {
        }

        public PolygonMesh ToPolygons(ISurfaceMeshParameters<Vector3> parameters) => PolygonMesh.From(GetPolygonMesh(parameters ?? SurfaceMeshParameters<Vector3>.Default));
    }

    /// <summary>
    /// An ellipse in the X1-X2 plane of its frame, in space.
    /// </summary>
    public partial class Ellipse : Ellipse<Vector3>, IGeometry
    {
        public Ellipse(double diameter, GeometryWithBorderModes borderMode = GeometryWithBorderModes.Fill)
            : base(new Size2(diameter), borderMode)
        {
        }

        /// <summary>The outline as one closed polyline.</summary>
        public new PolylineMesh ToPolylines(ICurveMeshParameters<Vector3> parameters = null) => (PolylineMesh)base.ToPolylines(parameters);

        protected override PolylineMesh<Vector3> CreatePolylineMesh() => new PolylineMesh();

        public Ellipse(Size2 size, GeometryWithBorderModes borderMode = GeometryWithBorderModes.Fill)
            : base(size, borderMode)
        {
        }

        public PolygonMesh ToPolygons(ISurfaceMeshParameters<Vector3> parameters) => PolygonMesh.From(GetPolygonMesh(parameters ?? SurfaceMeshParameters<Vector3>.Default));
    }

    /// <summary>
    /// An open polyline in space.
    /// </summary>
    public class Polyline : Polyline<Vector3>
    {
        public Polyline()
        {
        }

        public Polyline(IEnumerable<Vector3> points)
            : base(points)
        {
        }

        public Polyline(params Vector3[] points)
            : base(points)
        {
        }
    }

    /// <summary>
    /// A closed plane polygon in space.
    /// </summary>
    public class Polygon : Polygon<Vector3>, IGeometry
    {
        public Polygon()
        {
        }

        public Polygon(IEnumerable<Vector3> points)
            : base(points)
        {
        }

        public Polygon(params Vector3[] points)
            : base(points)
        {
        }

        /// <summary>The unit normal (counter-clockwise points look at it), placed.</summary>
        public Vector3 Normal => Helper.NewellsNormal(Points.Select(Place).ToList());

        /// <summary>Area of the polygon.</summary>
        public double Area => Helper.NewellsVector(Points).Norm / 2;

        /// <summary>True when <paramref name="point"/> (placed coordinates) lies on the polygon's surface within <paramref name="tolerance"/>.</summary>
        public bool SurfaceContains(Vector3 point, double tolerance = 1e-9) => Helper.SurfaceContains(Points.Select(Place).ToList(), point, tolerance);

        public PolygonMesh ToPolygons(ISurfaceMeshParameters<Vector3> parameters) => PolygonMesh.From(GetPolygonMesh(parameters));
    }

    /// <summary>
    /// A triangle in space.
    /// </summary>
    public class Triangle : Triangle<Vector3>, IGeometry
    {
        public Triangle(Vector3 point1, Vector3 point2, Vector3 point3)
            : base(point1, point2, point3)
        {
        }

        public PolygonMesh ToPolygons(ISurfaceMeshParameters<Vector3> parameters) => PolygonMesh.From(GetPolygonMesh(parameters));
    }

    /// <summary>
    /// Polygons in space over shared points.
    /// </summary>
    public class PolygonMesh : PolygonMesh<Vector3>, IGeometry
    {
        public PolygonMesh()
        {
        }

        public PolygonMesh(IEnumerable<Vector3> points, IEnumerable<IndexPolygon> polygons)
            : base(points, polygons)
        {
        }

        /// <summary>The same mesh as a <see cref="PolygonMesh"/> (the instance itself when it is one).</summary>
        public static PolygonMesh From(PolygonMesh<Vector3> mesh) =>
            mesh as PolygonMesh ?? new PolygonMesh(mesh.Points, mesh.ChildrenIndexes) { Transformation = mesh.Transformation };

        public PolygonMesh ToPolygons(ISurfaceMeshParameters<Vector3> parameters) => From(GetPolygonMesh(parameters));

        public new PolylineMesh ToPolylines(ICurveMeshParameters<Vector3> parameters) => (PolylineMesh)base.ToPolylines(parameters);

        protected override PolylineMesh<Vector3> CreatePolylineMesh() => new PolylineMesh();

        /// <summary>The box around the placed mesh.</summary>
        public BoundingBox Shape => new BoundingBox(VectorOperations<Vector3>.TransformPoints(Points, Transformation));

        /// <summary>A deep copy.</summary>
        public PolygonMesh CloneMesh() => new PolygonMesh(Points, ChildrenIndexes.Clone()) { Transformation = Transformation?.Clone(), Mode = Mode };
    }

    /// <summary>
    /// Polylines in space over shared points.
    /// </summary>
    public class PolylineMesh : PolylineMesh<Vector3>
    {
        public PolylineMesh()
        {
        }

        public PolylineMesh(IEnumerable<Vector3> points, IEnumerable<IndexPolyline> polylines)
            : base(points, polylines)
        {
        }
    }

    /// <summary>
    /// Triangles in space over shared points.
    /// </summary>
    public class TriangleMesh : GeometryWithTransformation<Vector3>
    {
        public TriangleMesh()
        {
        }

        public TriangleMesh(IEnumerable<Vector3> points, IEnumerable<IndexTriangle> triangles)
        {
            Points.AddRange(points);
            ChildrenIndexes.AddRange(triangles);
        }

        public List<Vector3> Points { get; } = new List<Vector3>();

        public List<IndexTriangle> ChildrenIndexes { get; } = new List<IndexTriangle>();

        public override IBoundingBox<Vector3> BoundingBox => new BoundingBox(Points.Select(Place));

        /// <summary>The polygons of <paramref name="mesh"/> split into fans of triangles.</summary>
        public static TriangleMesh FromPolygons(PolygonMesh<Vector3> mesh)
        {
            var result = new TriangleMesh(mesh.Points, Enumerable.Empty<IndexTriangle>()) { Transformation = mesh.Transformation?.Clone() };
            foreach (var polygon in mesh.ChildrenIndexes)
            {
                for (int i = 1; i + 1 < polygon.Data.Count; i++)
                {
                    result.ChildrenIndexes.Add(new IndexTriangle(polygon.Data[0], polygon.Data[i], polygon.Data[i + 1]));
                }
            }
            return result;
        }
    }

    /// <summary>
    /// An axis-aligned box in space.
    /// </summary>
    public class BoundingBox : BoundingBox<Vector3>
    {
        public BoundingBox()
        {
        }

        public BoundingBox(Vector3 position, Vector3 halfSize)
            : base(position, halfSize)
        {
        }

        public BoundingBox(IEnumerable<Vector3> points)
            : base(points)
        {
        }

        /// <summary>The smallest box holding the points.</summary>
        public static BoundingBox FromPoints(IEnumerable<Vector3> points) => new BoundingBox(points);

        /// <summary>The box with the two opposite corners.</summary>
        public static BoundingBox FromCorners(Vector3 corner1, Vector3 corner2) => new BoundingBox(new[] { corner1, corner2 });

        /// <summary>The half size as a size (the box's radii along the axes).</summary>
        public Size3 RadiusesAsSize => new Size3(HalfSize);

        protected override BoundingBox<Vector3> CreateEmpty() => new BoundingBox();
    }

    /// <summary>
    /// Splits curved surfaces into a fixed number of segments a turn.
    /// </summary>
    public class SimpleMesher : Mesher
    {
        private SimpleMesher(int count, double tolerance)
            : base(count, tolerance)
        {
        }

        public static SimpleMesher FixedCount(int count, double tolerance = 1e-6) => new SimpleMesher(count, tolerance);
    }

    /// <summary>
    /// The vertex channels of meshes in space.
    /// </summary>
    public static class CommonChannelsD3
    {
        public static readonly Channel Position = new Channel("Position");
        public static readonly Channel PolygonNormal = new Channel("PolygonNormal");
    }
}
