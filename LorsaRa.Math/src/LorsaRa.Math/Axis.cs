using LorsaRa.Common.Collections;
using LorsaRa.Common.Containments;
using LorsaRa.Common.XML;
using LorsaRa.Math.Functions;
using LorsaRa.Math.Functions.Interpolations;
using LorsaRa.Math.LinearAlgebra;

namespace LorsaRa.Math
{
    /// <summary>
    /// An axis of a graph: the values in <see cref="Range"/> are placed along it by
    /// <see cref="Function"/> onto <see cref="InverseRange"/> (0..1 by default, the axis length).
    /// </summary>
    public class Axis : ISerializable
    {
        /// <summary>The range of values (see <see cref="Range"/>).</summary>
        public static readonly DynamicProperty RangeProperty = DynamicProperty.RegisterUnset<IInterval<double>>("Range", typeof(Axis), false, true);

        public Axis()
            : this(null, new DoubleInterval(0, true, 1, true))
        {
        }

        /// <param name="function">Value → position; null places the range linearly on 0..1.</param>
        public Axis(IFunction1<double, double> function, IInterval<double> range)
        {
            Range = range;
            Function = function ?? (range == null ? null : new LinearSplineInterpolation(new Vector2(range.FromValue, 0), new Vector2(range.ToValue, 1)));
            InverseRange = new DoubleInterval(0, true, 1, true);
        }

        /// <summary>Value → position on the axis.</summary>
        public IFunction1<double, double> Function { get; set; }

        /// <summary>The values the axis shows.</summary>
        public IInterval<double> Range { get; set; }

        /// <summary>The positions the range is placed on.</summary>
        public IInterval<double> InverseRange { get; set; }

        /// <summary>Text of the axis (quantity and unit).</summary>
        public string Title { get; set; }

        /// <summary>The position of <paramref name="value"/>.</summary>
        public double GetValue(double value) => Function == null ? value : Function.Evaluate(value);

        /// <summary>
        /// The value at <paramref name="position"/>: exact for a linear spline, else found by
        /// bisection within <see cref="Range"/> (the function must be monotonous there).
        /// </summary>
        public double GetInverseValue(double position)
        {
            switch (Function)
            {
                case null:
                    return position;
                case LinearSplineInterpolation linear:
                    return linear.Invert().Evaluate(position);
            }
            double a = Range?.FromValue ?? 0, b = Range?.ToValue ?? 1;
            double fa = Function.Evaluate(a) - position, fb = Function.Evaluate(b) - position;
            if (fa == 0)
            {
                return a;
            }
            if (fb == 0 || System.Math.Sign(fa) == System.Math.Sign(fb))
            {
                return fb == 0 ? b : double.NaN;
            }
            for (int i = 0; i < 200 && b - a > 1e-15 * System.Math.Max(1, System.Math.Abs(a)); i++)
            {
                var m = (a + b) / 2;
                var fm = Function.Evaluate(m) - position;
                if (System.Math.Sign(fm) == System.Math.Sign(fa))
                {
                    a = m;
                    fa = fm;
                }
                else
                {
                    b = m;
                }
            }
            return (a + b) / 2;
        }

        public void Serialize(ISerializationData data)
        {
            data.AddReferenceType(Function, nameof(Function));
            data.AddReferenceType(Range, RangeProperty.Name);
            data.AddReferenceType(InverseRange, nameof(InverseRange));
            data.AddReferenceType(Title, nameof(Title));
        }

        /// <summary>Builds an axis from its stored values.</summary>
        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => true;

            public virtual object CreateObject(IDeserializationData data) => new Axis(null, null);

            public virtual void FillProperties(IDeserializationData data, object item)
            {
                var axis = (Axis)item;
                axis.Range = data.GetPropertyValue(RangeProperty.Name, (object)null) as IInterval<double>;
                axis.Function = data.GetPropertyValue(nameof(Function), (object)null) as IFunction1<double, double>;
                axis.InverseRange = data.GetPropertyValue(nameof(InverseRange), (object)null) as IInterval<double> ?? new DoubleInterval(0, true, 1, true);
                axis.Title = data.GetPropertyValue<string>(nameof(Title), null);
            }
        }
    }
}
