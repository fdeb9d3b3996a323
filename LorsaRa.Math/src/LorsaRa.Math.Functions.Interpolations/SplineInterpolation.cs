using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common.Containments;
using LorsaRa.Math.Functions;
using LorsaRa.Math.LinearAlgebra;

namespace LorsaRa.Math.Functions.Interpolations
{
    /// <summary>
    /// A function given by points (X1 → X2).
    /// </summary>
    public abstract partial class Interpolation : IFunction1<double, double>
    {
        protected Interpolation(IEnumerable<Vector2> points)
        {
            Points = points?.ToList() ?? new List<Vector2>();
        }

        /// <summary>The points, by growing X1.</summary>
        public IList<Vector2> Points { get; set; }

        public abstract double Evaluate(double x);

        public abstract IContainment<double> Domain { get; }
    }

    /// <summary>
    /// A piecewise polynomial through <see cref="Interpolation.Points"/>: segment i spans
    /// Points[i].X1..Points[i + 1].X1 and is a polynomial in (x - Points[i].X1).
    /// </summary>
    public abstract partial class SplineInterpolation : Interpolation, IFunction1<double, double>
    {
        private Polynomial[] _segments;

        protected SplineInterpolation(IEnumerable<Vector2> points)
            : base(points?.OrderBy(p => p.X1))
        {
        }

        /// <summary>
        /// When false, x outside the points' range is clamped to it; when true, the first and last
        /// segments are extended.
        /// </summary>
        public bool AllowExtrapolation { get; set; } = true;

        /// <summary>The points' range when the spline does not extrapolate, else all numbers.</summary>
        public override IContainment<double> Domain => AllowExtrapolation || Points.Count == 0 ? DoubleInterval.Full : new Interval<double>(MinX, true, MaxX, true, true);

        /// <summary>Smallest X1 of the points.</summary>
        public double MinX => Points.Count == 0 ? double.NaN : Points[0].X1;

        /// <summary>Largest X1 of the points.</summary>
        public double MaxX => Points.Count == 0 ? double.NaN : Points[Points.Count - 1].X1;

        /// <summary>The segment polynomials (in x - Points[i].X1).</summary>
        protected Polynomial[] Segments => _segments ??= CreateSegments();

        /// <summary>Builds the polynomial of each segment.</summary>
        protected abstract Polynomial[] CreateSegments();

        /// <summary>Forgets the segments after <see cref="Interpolation.Points"/> changed.</summary>
        public void Invalidate() => _segments = null;

        /// <summary>A copy with its own points.</summary>
        public SplineInterpolation Clone()
        {
            var clone = (SplineInterpolation)MemberwiseClone();
            clone.Points = new List<Vector2>(Points);
            clone._segments = null;
            return clone;
        }

        /// <summary>Index of the segment that holds <paramref name="x"/> (the first or last outside the range).</summary>
        public int Segment(double x)
        {
            if (Points.Count < 2)
            {
                return 0;
            }
            int lo = 0, hi = Points.Count - 2;
            while (lo < hi)
            {
                int mid = (lo + hi + 1) / 2;
                if (Points[mid].X1 <= x)
                {
                    lo = mid;
                }
                else
                {
                    hi = mid - 1;
                }
            }
            return lo;
        }

        public override double Evaluate(double x)
        {
            if (Points.Count == 0)
            {
                return double.NaN;
            }
            if (Points.Count == 1)
            {
                return Points[0].X2;
            }
            if (!AllowExtrapolation)
            {
                x = System.Math.Max(MinX, System.Math.Min(MaxX, x));
            }
            var i = Segment(x);
            return Segments[i].Evaluate(x - Points[i].X1);
        }

        /// <summary>The x in <paramref name="interval"/> where this function equals <paramref name="other"/>.</summary>
        public IList<double> Intersect(IFunction1<double, double> other, IInterval<double> interval) =>
            Intersect(other, interval?.FromValue ?? MinX, interval?.ToValue ?? MaxX);

        /// <summary>
        /// The x in [<paramref name="from"/>, <paramref name="to"/>] where this function equals
        /// <paramref name="other"/>, by growing x: each sign change of the difference on a fine
        /// grid is refined by bisection.
        /// </summary>
        public IList<double> Intersect(IFunction1<double, double> other, double from, double to)
        {
            var result = new List<double>();
            if (!(to >= from))
            {
                return result;
            }
            double Difference(double x) => Evaluate(x) - other.Evaluate(x);
            var grid = new SortedSet<double> { from, to };
            foreach (var p in Points.Where(p => p.X1 > from && p.X1 < to))
            {
                grid.Add(p.X1);
            }
            const int steps = 64;
            var knots = grid.ToList();
            for (int k = 0; k + 1 < knots.Count; k++)
            {
                for (int s = 0; s < steps; s++)
                {
                    grid.Add(knots[k] + (knots[k + 1] - knots[k]) * s / steps);
                }
            }
            var xs = grid.ToList();
            var tolerance = 1e-12 * System.Math.Max(1, System.Math.Abs(to - from));
            for (int i = 0; i < xs.Count; i++)
            {
                var d = Difference(xs[i]);
                if (d == 0)
                {
                    if (result.Count == 0 || System.Math.Abs(result[result.Count - 1] - xs[i]) > tolerance)
                    {
                        result.Add(xs[i]);
                    }
                    continue;
                }
                if (i + 1 < xs.Count)
                {
                    var dNext = Difference(xs[i + 1]);
                    if (dNext != 0 && System.Math.Sign(d) != System.Math.Sign(dNext))
                    {
                        double a = xs[i], b = xs[i + 1];
                        for (int n = 0; n < 100 && b - a > tolerance; n++)
                        {
                            var m = (a + b) / 2;
                            if (System.Math.Sign(Difference(m)) == System.Math.Sign(d))
                            {
                                a = m;
                            }
                            else
                            {
                                b = m;
                            }
                        }
                        result.Add((a + b) / 2);
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Straight segments between the points.
    /// </summary>
    public partial class LinearSplineInterpolation : SplineInterpolation
    {
        public LinearSplineInterpolation(IEnumerable<Vector2> points)
            : base(points)
        {
        }

        public LinearSplineInterpolation(params Vector2[] points)
            : base(points)
        {
        }

        protected override Polynomial[] CreateSegments()
        {
            var segments = new Polynomial[System.Math.Max(1, Points.Count - 1)];
            for (int i = 0; i + 1 < Points.Count; i++)
            {
                Vector2 a = Points[i], b = Points[i + 1];
                var slope = b.X1 == a.X1 ? 0 : (b.X2 - a.X2) / (b.X1 - a.X1);
                segments[i] = new Polynomial(a.X2, slope);
            }
            return segments;
        }

        /// <summary>The inverse function (X1 and X2 swapped); the points must be monotonous in X2.</summary>
        public LinearSplineInterpolation Invert() => new LinearSplineInterpolation(Points.Select(p => new Vector2(p.X2, p.X1))) { AllowExtrapolation = AllowExtrapolation };
    }

    /// <summary>
    /// Parabolic segments joined with a continuous first derivative; the first segment starts
    /// with the slope of the chord through its first three points (a parabola through three
    /// points is interpolated exactly).
    /// </summary>
    public partial class QuadraticSplineInterpolation : SplineInterpolation
    {
        public QuadraticSplineInterpolation(IEnumerable<Vector2> points)
            : base(points)
        {
        }

        public QuadraticSplineInterpolation(params Vector2[] points)
            : base(points)
        {
        }

        protected override Polynomial[] CreateSegments()
        {
            var n = Points.Count;
            var segments = new Polynomial[System.Math.Max(1, n - 1)];
            if (n < 2)
            {
                segments[0] = new Polynomial(n == 1 ? Points[0].X2 : 0);
                return segments;
            }
            double slope;
            if (n >= 3)
            {
                // Slope at the first point of the parabola through the first three points.
                double h0 = Points[1].X1 - Points[0].X1, h1 = Points[2].X1 - Points[1].X1;
                double d0 = (Points[1].X2 - Points[0].X2) / h0, d1 = (Points[2].X2 - Points[1].X2) / h1;
                slope = d0 - (d1 - d0) * h0 / (h0 + h1);
            }
            else
            {
                slope = (Points[1].X2 - Points[0].X2) / (Points[1].X1 - Points[0].X1);
            }
            for (int i = 0; i + 1 < n; i++)
            {
                var h = Points[i + 1].X1 - Points[i].X1;
                var c = h == 0 ? 0 : ((Points[i + 1].X2 - Points[i].X2) / h - slope) / h;
                segments[i] = new Polynomial(Points[i].X2, slope, c);
                slope += 2 * c * h;
            }
            return segments;
        }
    }

    /// <summary>
    /// The natural cubic spline through the points (continuous second derivative, zero at both ends).
    /// </summary>
    public partial class CubicSplineInterpolation : SplineInterpolation
    {
        public CubicSplineInterpolation(IEnumerable<Vector2> points)
            : base(points)
        {
        }

        public CubicSplineInterpolation(params Vector2[] points)
            : base(points)
        {
        }

        protected override Polynomial[] CreateSegments()
        {
            var n = Points.Count;
            var segments = new Polynomial[System.Math.Max(1, n - 1)];
            if (n < 3)
            {
                return new LinearSplineInterpolation(Points).GetSegments();
            }
            var h = new double[n - 1];
            for (int i = 0; i < n - 1; i++)
            {
                h[i] = Points[i + 1].X1 - Points[i].X1;
            }
            // Tridiagonal system for the second derivatives m (m0 = m(n-1) = 0), Thomas algorithm.
            var m = new double[n];
            var c = new double[n];
            var d = new double[n];
            for (int i = 1; i < n - 1; i++)
            {
                double a = h[i - 1], b = 2 * (h[i - 1] + h[i]), cc = h[i];
                double r = 6 * ((Points[i + 1].X2 - Points[i].X2) / h[i] - (Points[i].X2 - Points[i - 1].X2) / h[i - 1]);
                var denominator = b - a * c[i - 1];
                c[i] = cc / denominator;
                d[i] = (r - a * d[i - 1]) / denominator;
            }
            for (int i = n - 2; i >= 1; i--)
            {
                m[i] = d[i] - c[i] * m[i + 1];
            }
            for (int i = 0; i < n - 1; i++)
            {
                var slope = (Points[i + 1].X2 - Points[i].X2) / h[i] - h[i] * (2 * m[i] + m[i + 1]) / 6;
                segments[i] = new Polynomial(Points[i].X2, slope, m[i] / 2, (m[i + 1] - m[i]) / (6 * h[i]));
            }
            return segments;
        }
    }

    public partial class LinearSplineInterpolation
    {
        internal Polynomial[] GetSegments() => Segments;
    }
}
