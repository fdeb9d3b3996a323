using System;
using System.Collections.Generic;
using System.Linq;

namespace LorsaRa.Math.LinearAlgebra.Geometry
{
    /// <summary>
    /// The part of a texture shown on a rectangle (u and v run 0..1).
    /// </summary>
    public class TextureCoordinates
    {
        public TextureCoordinates(double uMin, double vMin, double uMax, double vMax)
        {
            UMin = uMin;
            VMin = vMin;
            UMax = uMax;
            VMax = vMax;
        }

        public double UMin { get; }

        public double VMin { get; }

        public double UMax { get; }

        public double VMax { get; }
    }

    /// <summary>
    /// A plane shape lying in the X1-X2 plane of its own frame.
    /// </summary>
    public abstract class PlaneShape<T> : SurfaceGeometry<T>, IRegion
        where T : struct, IVector<T, double>
    {
        /// <summary>Area of the shape in its own frame.</summary>
        public abstract double Area { get; }

        /// <summary>The outline in the shape's own frame, counter-clockwise.</summary>
        public abstract IList<Vector2> GetOutline(ICurveMeshParameters<T> parameters);

        /// <summary>The outline, placed.</summary>
        public IList<T> GetPlacedOutline(ICurveMeshParameters<T> parameters) => GetOutline(parameters).Select(p => Place(VectorOperations<T>.Create(p.X1, p.X2))).ToList();

        protected override PolygonMesh<T> CreateLocalMesh(ISurfaceMeshParameters<T> parameters)
        {
            var outline = GetOutline(parameters);
            return new PolygonMesh<T>(outline.Select(p => VectorOperations<T>.Create(p.X1, p.X2)), new[] { new IndexPolygon(Enumerable.Range(0, outline.Count)) });
        }

        /// <summary>The border in the shape's own frame, and whether it closes; the outline by default.</summary>
        protected virtual (IList<Vector2> points, bool closed) GetBorder(ICurveMeshParameters<T> parameters) => (GetOutline(parameters), true);

        /// <summary>The border as one polyline, placed.</summary>
        public PolylineMesh<T> ToPolylines(ICurveMeshParameters<T> parameters = null)
        {
            var (points, closed) = GetBorder(parameters);
            var mesh = CreatePolylineMesh();
            mesh.Points.AddRange(points.Select(p => Place(VectorOperations<T>.Create(p.X1, p.X2))));
            var indexes = Enumerable.Range(0, points.Count);
            mesh.ChildrenIndexes.Add(new IndexPolyline(closed ? indexes.Concat(new[] { 0 }) : indexes));
            return mesh;
        }

        /// <summary>An empty polyline mesh of the shape's dimension.</summary>
        protected virtual PolylineMesh<T> CreatePolylineMesh() => new PolylineMesh<T>();

        public override PolylineMesh<T> GetPolylineMesh(ICurveMeshParameters<T> parameters) => ToPolylines(parameters);
    }

    /// <summary>
    /// A rectangle of <see cref="Size"/>, centred on its origin or with its lower-left corner there.
    /// </summary>
    public abstract partial class Rectangle<T> : PlaneShape<T>
        where T : struct, IVector<T, double>
    {
        protected Rectangle(Size2 size, OriginLocation positionOrigin = OriginLocation.Center, GeometryWithBorderModes borderMode = GeometryWithBorderModes.Fill, ITransformation<T, double> transformation = null)
        {
            Size = size;
            Origin = positionOrigin;
            Mode = borderMode;
            Transformation = transformation?.Clone();
        }

        public Size2 Size { get; set; }

        public Size2 HalfSize => Size / 2;

        public OriginLocation Origin { get; set; }

        /// <summary>The part of a texture shown on the rectangle; null for the whole texture.</summary>
        public TextureCoordinates TextureCoordinates { get; set; }

        /// <summary>The centre in the rectangle's own frame.</summary>
        public T NonTransformMiddle => Origin == OriginLocation.Corner ? VectorOperations<T>.Create(Size.Width / 2, Size.Height / 2) : default;

        /// <summary>The centre, placed.</summary>
        public T Middle => Place(NonTransformMiddle);

        public override double Area => Size.Width * Size.Height;

        /// <summary>The four corners, placed, counter-clockwise from the lower left.</summary>
        public IEnumerable<T> Corners => GetPlacedOutline(null);

        public override IList<Vector2> GetOutline(ICurveMeshParameters<T> parameters)
        {
            double x0 = Origin == OriginLocation.Corner ? 0 : -Size.Width / 2, y0 = Origin == OriginLocation.Corner ? 0 : -Size.Height / 2;
            return new[] { new Vector2(x0, y0), new Vector2(x0 + Size.Width, y0), new Vector2(x0 + Size.Width, y0 + Size.Height), new Vector2(x0, y0 + Size.Height) };
        }
    }

    /// <summary>
    /// An ellipse (or its arc from <see cref="StartAngle"/> to <see cref="EndAngle"/>) of
    /// <see cref="Size"/> (the two diameters), centred on its origin.
    /// </summary>
    public abstract partial class Ellipse<T> : PlaneShape<T>
        where T : struct, IVector<T, double>
    {
        protected Ellipse(Size2 size, GeometryWithBorderModes borderMode = GeometryWithBorderModes.Fill)
        {
            Size = size;
            Mode = borderMode;
            EndAngle = 2 * System.Math.PI;
        }

        /// <summary>The diameters along X1 and X2.</summary>
        public Size2 Size { get; set; }

        public Size2 HalfSize => Size / 2;

        /// <summary>X1 of the point of an ellipse of half width <paramref name="halfWidth"/> at the angle whose cosine is <paramref name="cos"/>.</summary>
        public static double PositionX1(double halfWidth, double cos) => halfWidth * cos;

        /// <summary>X2 of the point of an ellipse of half height <paramref name="halfHeight"/> at the angle whose sine is <paramref name="sin"/>.</summary>
        public static double PositionX2(double halfHeight, double sin) => halfHeight * sin;

        /// <summary>Start of the arc (radians from X1).</summary>
        public double StartAngle { get; set; }

        /// <summary>End of the arc (radians from X1).</summary>
        public double EndAngle { get; set; }

        /// <summary>True when only part of the ellipse is drawn.</summary>
        public bool IsArc => System.Math.Abs(EndAngle - StartAngle) < 2 * System.Math.PI - 1e-12;

        /// <summary>True when both diameters are equal.</summary>
        public bool IsCircle => System.Math.Abs(Size.Width - Size.Height) <= 1e-12 * System.Math.Max(1, System.Math.Abs(Size.Width));

        public override double Area => System.Math.PI * Size.Width * Size.Height / 4 * System.Math.Min(1, System.Math.Abs(EndAngle - StartAngle) / (2 * System.Math.PI));

        /// <summary>An arc's border is the open arc; a full ellipse's is its closed outline.</summary>
        protected override (IList<Vector2> points, bool closed) GetBorder(ICurveMeshParameters<T> parameters)
        {
            var outline = GetOutline(parameters);
            return IsArc ? (outline.Skip(1).ToList(), false) : (outline, true);
        }

        /// <summary>The outline counter-clockwise; for an arc, the pie from the centre.</summary>
        public override IList<Vector2> GetOutline(ICurveMeshParameters<T> parameters)
        {
            var sweep = EndAngle - StartAngle;
            var turn = SurfaceMeshParameters<T>.SegmentsOfTurn(parameters);
            var count = System.Math.Max(3, (int)System.Math.Ceiling(turn * System.Math.Abs(sweep) / (2 * System.Math.PI) - 1e-9));
            var points = new List<Vector2>();
            if (IsArc)
            {
                points.Add(Vector2.Zero);
                for (int i = 0; i <= count; i++)
                {
                    var a = StartAngle + sweep * i / count;
                    points.Add(new Vector2(HalfSize.Width * System.Math.Cos(a), HalfSize.Height * System.Math.Sin(a)));
                }
                return points;
            }
            for (int i = 0; i < count; i++)
            {
                var a = StartAngle + sweep * i / count;
                points.Add(new Vector2(HalfSize.Width * System.Math.Cos(a), HalfSize.Height * System.Math.Sin(a)));
            }
            return points;
        }
    }

    /// <summary>
    /// Points joined by straight segments.
    /// </summary>
    public abstract partial class PolylineBase<T> : GeometryWithTransformation<T>, IMeshable<ICurveMeshParameters<T>, T>
        where T : struct, IVector<T, double>
    {
        protected PolylineBase()
        {
            Points = new List<T>();
        }

        protected PolylineBase(IEnumerable<T> points)
        {
            Points = new List<T>(points ?? Enumerable.Empty<T>());
        }

        /// <summary>The points, in the geometry's own frame.</summary>
        public IList<T> Points { get; set; }

        /// <summary>True when the last point joins the first.</summary>
        public abstract bool IsClosed { get; }

        public override Geometry<T> Clone()
        {
            var clone = (PolylineBase<T>)base.Clone();
            clone.Points = new List<T>(Points);
            return clone;
        }

        public override IBoundingBox<T> BoundingBox => new BoundingBox<T>(Points.Select(Place));

        public virtual PolygonMesh<T> GetPolygonMesh(ISurfaceMeshParameters<T> parameters) => new PolygonMesh<T>();

        public PolylineMesh<T> GetPolylineMesh(ICurveMeshParameters<T> parameters)
        {
            var indexes = Enumerable.Range(0, Points.Count);
            if (IsClosed && Points.Count > 0)
            {
                indexes = indexes.Concat(new[] { 0 });
            }
            return new PolylineMesh<T>(Points.Select(Place), new[] { new IndexPolyline(indexes) });
        }

        /// <summary>Total length of the segments.</summary>
        public double Length
        {
            get
            {
                double length = 0;
                for (int i = 1; i < Points.Count; i++)
                {
                    length += System.Math.Sqrt(VectorOperations<T>.DistanceSquared(Points[i - 1], Points[i]));
                }
                if (IsClosed && Points.Count > 2)
                {
                    length += System.Math.Sqrt(VectorOperations<T>.DistanceSquared(Points[Points.Count - 1], Points[0]));
                }
                return length;
            }
        }
    }

    /// <summary>
    /// An open polyline.
    /// </summary>
    public class Polyline<T> : PolylineBase<T>
        where T : struct, IVector<T, double>
    {
        public Polyline()
        {
        }

        public Polyline(IEnumerable<T> points)
            : base(points)
        {
        }

        public override bool IsClosed => false;
    }

    /// <summary>
    /// A closed plane polygon.
    /// </summary>
    public abstract class Polygon<T> : PolylineBase<T>, IMeshable<ISurfaceMeshParameters<T>, T>
        where T : struct, IVector<T, double>
    {
        protected Polygon()
        {
        }

        protected Polygon(IEnumerable<T> points)
            : base(points)
        {
        }

        public override bool IsClosed => true;

        /// <summary>Which of interior and border the polygon shows.</summary>
        public GeometryWithBorderModes Mode { get; set; } = GeometryWithBorderModes.Fill;

        public override PolygonMesh<T> GetPolygonMesh(ISurfaceMeshParameters<T> parameters) =>
            new PolygonMesh<T>(Points.Select(Place), new[] { new IndexPolygon(Enumerable.Range(0, Points.Count)) });
    }

    /// <summary>
    /// A triangle.
    /// </summary>
    public abstract class Triangle<T> : GeometryWithTransformation<T>, IMeshable<ISurfaceMeshParameters<T>, T>
        where T : struct, IVector<T, double>
    {
        protected Triangle(T point1, T point2, T point3)
        {
            Point1 = point1;
            Point2 = point2;
            Point3 = point3;
        }

        public T Point1 { get; set; }

        public T Point2 { get; set; }

        public T Point3 { get; set; }

        /// <summary>Which of interior and border the triangle shows.</summary>
        public GeometryWithBorderModes Mode { get; set; } = GeometryWithBorderModes.Fill;

        /// <summary>The three corners, placed.</summary>
        public IList<T> BorderCorners => new[] { Place(Point1), Place(Point2), Place(Point3) };

        public override IBoundingBox<T> BoundingBox => new BoundingBox<T>(BorderCorners);

        public PolygonMesh<T> GetPolygonMesh(ISurfaceMeshParameters<T> parameters) => new PolygonMesh<T>(BorderCorners, new[] { new IndexPolygon(0, 1, 2) });

        public PolylineMesh<T> GetPolylineMesh(ICurveMeshParameters<T> parameters) => new PolylineMesh<T>(BorderCorners, new[] { new IndexPolyline(0, 1, 2, 0) });
    }

    /// <summary>
    /// Static helpers of the geometries.
    /// </summary>
    public static partial class Helper
    {
        /// <summary>The point at <paramref name="factor"/> along <paramref name="direction"/> from <paramref name="start"/>.</summary>
        public static Vector3 LinePoint(double factor, Vector3 start, Vector3 direction) => start + direction * factor;

        /// <summary>The point at <paramref name="factor"/> along <paramref name="direction"/> from <paramref name="start"/>.</summary>
        public static Vector2 LinePoint(double factor, Vector2 start, Vector2 direction) => start + direction * factor;

        /// <summary>True when the mode shows the interior.</summary>
        public static bool IsInterior(this GeometryWithBorderModes mode) => (mode & GeometryWithBorderModes.Fill) != 0;

        /// <summary>True when the mode shows the border.</summary>
        public static bool IsBorder(this GeometryWithBorderModes mode) => (mode & GeometryWithBorderModes.Border) != 0;
    }
}
