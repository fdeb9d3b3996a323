using System;
using System.Collections.Generic;
using System.Linq;

namespace LorsaRa.Math.LinearAlgebra.Geometry.D2
{
    /// <summary>
    /// A rectangle in the plane.
    /// </summary>
    public partial class Rectangle : Rectangle<Vector2>
    {
        public Rectangle(Size2 size, OriginLocation positionOrigin = OriginLocation.Center, GeometryWithBorderModes borderMode = GeometryWithBorderModes.Fill, ITransformation<Vector2, double> transformation = null)
            : base(size, positionOrigin, borderMode, transformation)
        {
        }

        /// <summary>The outline as one closed polyline.</summary>
        public new PolylineMesh ToPolylines(ICurveMeshParameters<Vector2> parameters = null) => (PolylineMesh)base.ToPolylines(parameters);

        protected override PolylineMesh<Vector2> CreatePolylineMesh() => new PolylineMesh();

        public Rectangle(double width, double height, OriginLocation originLocation)
            : base(new Size2(width, height), originLocation)
        {
        }

        public Rectangle(double width, double height, OriginLocation positionOrigin = OriginLocation.Center, GeometryWithBorderModes borderMode = GeometryWithBorderModes.Fill, ITransformation<Vector2, double> transformation = null)
            : base(new Size2(width, height), positionOrigin, borderMode, transformation)
        {
        }

        /// <summary>True when <paramref name="point"/> (placed coordinates) lies in the rectangle or on its border.</summary>
        public bool Contains(Vector2 point) => Polygon.SurfaceContains(Corners.ToList(), point, 0);
    }

    /// <summary>
    /// An ellipse in the plane.
    /// </summary>
    public partial class Ellipse : Ellipse<Vector2>
    {
        /// <summary>A circle of <paramref name="diameter"/>.</summary>
        public Ellipse(double diameter, GeometryWithBorderModes borderMode = GeometryWithBorderModes.Fill)
            : base(new Size2(diameter), borderMode)
        {
        }

        /// <summary>The outline as one closed polyline.</summary>
        public new PolylineMesh ToPolylines(ICurveMeshParameters<Vector2> parameters = null) => (PolylineMesh)base.ToPolylines(parameters);

        protected override PolylineMesh<Vector2> CreatePolylineMesh() => new PolylineMesh();

        public Ellipse(Size2 size, GeometryWithBorderModes borderMode = GeometryWithBorderModes.Fill)
            : base(size, borderMode)
        {
        }

        /// <summary>An arc from <paramref name="startAngle"/> to <paramref name="endAngle"/> (radians).</summary>
        public Ellipse(Size2 size, double startAngle, double endAngle, GeometryWithBorderModes borderMode = GeometryWithBorderModes.Border)
            : base(size, borderMode)
        {
            StartAngle = startAngle;
            EndAngle = endAngle;
        }
    }

    /// <summary>
    /// A straight segment from <see cref="Start"/> to <see cref="End"/>.
    /// </summary>
    public class Line : Polyline<Vector2>
    {
        public Line(Vector2 start, Vector2 end)
            : base(new[] { start, end })
        {
        }

        public Vector2 Start
        {
            get => Points[0];
            set => Points[0] = value;
        }

        public Vector2 End
        {
            get => Points[1];
            set => Points[1] = value;
        }

        /// <summary>End minus start.</summary>
        public Vector2 Direction => End - Start;
    }

    /// <summary>
    /// An open polyline in the plane.
    /// </summary>
    public class Polyline : Polyline<Vector2>
    {
        public Polyline()
        {
        }

        public Polyline(IEnumerable<Vector2> points)
            : base(points)
        {
        }

        public Polyline(params Vector2[] points)
            : base(points)
        {
        }
    }

    /// <summary>
    /// A closed polygon in the plane.
    /// </summary>
    public class Polygon : Polygon<Vector2>, IRegion
    {
        public Polygon()
        {
        }

        public Polygon(IEnumerable<Vector2> points)
            : base(points)
        {
        }

        public Polygon(params Vector2[] points)
            : base(points)
        {
        }

        /// <summary>Signed area by the shoelace formula: positive for counter-clockwise points.</summary>
        public static double SignedArea(IList<Vector2> points)
        {
            double sum = 0;
            for (int i = 0, j = points.Count - 1; i < points.Count; j = i++)
            {
                sum += points[j].X1 * points[i].X2 - points[i].X1 * points[j].X2;
            }
            return sum / 2;
        }

        /// <summary>Area enclosed by the points (in the polygon's own frame).</summary>
        public double Area => System.Math.Abs(SignedArea(Points));

        /// <summary>True when <paramref name="point"/> (placed coordinates) lies in the polygon or within <paramref name="tolerance"/> of its border.</summary>
        public bool Contains(Vector2 point, double tolerance = 0) => SurfaceContains(Points.Select(p => Place(p)).ToList(), point, tolerance);

        /// <summary>
        /// True when <paramref name="point"/> lies inside the closed polygon <paramref name="points"/>
        /// (even-odd rule) or within <paramref name="tolerance"/> of its border.
        /// </summary>
        public static bool SurfaceContains(IList<Vector2> points, Vector2 point, double tolerance)
        {
            var inside = false;
            for (int i = 0, j = points.Count - 1; i < points.Count; j = i++)
            {
                Vector2 a = points[j], b = points[i];
                if (SegmentDistance(a, b, point) <= tolerance)
                {
                    return true;
                }
                if ((a.X2 > point.X2) != (b.X2 > point.X2) && point.X1 < (b.X1 - a.X1) * (point.X2 - a.X2) / (b.X2 - a.X2) + a.X1)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        /// <summary>Distance of <paramref name="p"/> from the segment a-b.</summary>
        public static double SegmentDistance(Vector2 a, Vector2 b, Vector2 p)
        {
            var ab = b - a;
            var t = ab.NormSquared == 0 ? 0 : System.Math.Max(0, System.Math.Min(1, (p - a).DotProduct(ab) / ab.NormSquared));
            return (a + ab * t - p).Norm;
        }
    }

    /// <summary>
    /// A triangle in the plane.
    /// </summary>
    public class Triangle : Triangle<Vector2>
    {
        public Triangle(Vector2 point1, Vector2 point2, Vector2 point3)
            : base(point1, point2, point3)
        {
        }
    }

    /// <summary>
    /// A single point drawn as a marker.
    /// </summary>
    public class Point : GeometryWithTransformation<Vector2>
    {
        public Point(Vector2 position)
        {
            Position = position;
        }

        public Vector2 Position { get; set; }

        public override IBoundingBox<Vector2> BoundingBox => new BoundingBox(new[] { Place(Position) });
    }

    /// <summary>
    /// Polylines in the plane.
    /// </summary>
    public class PolylineMesh : PolylineMesh<Vector2>
    {
        public PolylineMesh()
        {
        }

        public PolylineMesh(IEnumerable<Vector2> points, IEnumerable<IndexPolyline> polylines)
            : base(points, polylines)
        {
        }
    }

    /// <summary>
    /// Polygons in the plane.
    /// </summary>
    public class PolygonMesh : PolygonMesh<Vector2>
    {
        public PolygonMesh()
        {
        }

        public PolygonMesh(IEnumerable<Vector2> points, IEnumerable<IndexPolygon> polygons)
            : base(points, polygons)
        {
        }

        public new PolylineMesh ToPolylines(ICurveMeshParameters<Vector2> parameters) => (PolylineMesh)base.ToPolylines(parameters);

        protected override PolylineMesh<Vector2> CreatePolylineMesh() => new PolylineMesh();
    }

    /// <summary>
    /// An axis-aligned box in the plane.
    /// </summary>
    public class BoundingBox : BoundingBox<Vector2>
    {
        public BoundingBox()
        {
        }

        public BoundingBox(Vector2 position, Vector2 halfSize)
            : base(position, halfSize)
        {
        }

        public BoundingBox(IEnumerable<Vector2> points)
            : base(points)
        {
        }

        /// <summary>The smallest box holding the points.</summary>
        public static BoundingBox FromPoints(IEnumerable<Vector2> points) => new BoundingBox(points);

        /// <summary>The box with the two opposite corners.</summary>
        public static BoundingBox FromCorners(Vector2 corner1, Vector2 corner2) => new BoundingBox(new[] { corner1, corner2 });

        protected override BoundingBox<Vector2> CreateEmpty() => new BoundingBox();
    }

    /// <summary>
    /// Splits plane curves into a fixed number of segments a turn.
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
    /// The vertex channels of plane meshes.
    /// </summary>
    public static class CommonChannelsD2
    {
        public static readonly Channel Position = new Channel("Position");
        public static readonly Channel TextureCoordinate = new Channel("TextureCoordinate");
    }
}
