using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Math.LinearAlgebra;

namespace LorsaRa.Math.Functions.Interpolations
{
    /// <summary>
    /// A spline that holds for one value of a parameter (e.g. a fan curve for one speed).
    /// </summary>
    public partial class SplineSetItem
    {
        public SplineSetItem(SplineInterpolation spline, double value, string name = null)
        {
            Spline = spline;
            Value = value;
            Name = name;
        }

        public SplineInterpolation Spline { get; set; }

        /// <summary>The parameter value the spline holds for.</summary>
        public double Value { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// A family of splines over a parameter: for a parameter value between two items, the curve
    /// is interpolated linearly between their splines.
    /// </summary>
    public partial class SplineSetInterpolation
    {
        public SplineSetInterpolation()
        {
        }

        public SplineSetInterpolation(IEnumerable<SplineSetItem> items)
        {
            Items.AddRange(items);
        }

        public List<SplineSetItem> Items { get; } = new List<SplineSetItem>();

        /// <summary>Whether the splines extrapolate outside their points.</summary>
        public bool AllowSplineExtrapolation { get; set; } = true;

        /// <summary>Whether a parameter outside the items' values extrapolates (else the nearest item holds).</summary>
        public bool AllowSplineSetExtrapolation { get; set; } = true;

        /// <summary>
        /// The curve at parameter <paramref name="value"/>: the item with that value, or a linear
        /// spline interpolated between the two nearest items (sampled at the knots of both).
        /// </summary>
        public SplineSetItem Evaluate(double value)
        {
            var items = Items.Where(i => i.Spline != null).OrderBy(i => i.Value).ToList();
            if (items.Count == 0)
            {
                return null;
            }
            var exact = items.FirstOrDefault(i => i.Value == value);
            if (exact != null || items.Count == 1)
            {
                return WithExtrapolation(exact ?? items[0]);
            }
            int upper = items.FindIndex(i => i.Value > value);
            if (upper < 0)
            {
                upper = items.Count - 1;
            }
            else if (upper == 0)
            {
                upper = 1;
            }
            SplineSetItem a = items[upper - 1], b = items[upper];
            if (!AllowSplineSetExtrapolation && (value < a.Value || value > b.Value))
            {
                return WithExtrapolation(value < a.Value ? a : b);
            }
            var t = (value - a.Value) / (b.Value - a.Value);
            var xs = a.Spline.Points.Select(p => p.X1).Concat(b.Spline.Points.Select(p => p.X1)).Distinct().OrderBy(x => x).ToList();
            var points = xs.Select(x => new Vector2(x, a.Spline.Evaluate(x) * (1 - t) + b.Spline.Evaluate(x) * t));
            var spline = new LinearSplineInterpolation(points) { AllowExtrapolation = AllowSplineExtrapolation };
            return new SplineSetItem(spline, value, null);
        }

        /// <summary>The item itself, or a copy whose spline does not extrapolate when the set forbids it.</summary>
        private SplineSetItem WithExtrapolation(SplineSetItem item)
        {
            if (AllowSplineExtrapolation || !item.Spline.AllowExtrapolation)
            {
                return item;
            }
            var spline = item.Spline.Clone();
            spline.AllowExtrapolation = false;
            return new SplineSetItem(spline, item.Value, item.Name);
        }
    }
}
