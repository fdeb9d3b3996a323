#region Using Directives

using LorsaRa.Common;
using LorsaRa.Common.Containments;
using LorsaRa.Common.Events;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Qualities;
using LorsaRa.Common.XML;
using LorsaRa.Math;
using LorsaRa.Math.Functions.Interpolations;
using LorsaRa.Math.LinearAlgebra;

#endregion

namespace LorsaRa.Physics.Flows.Characteristics
{
    /// <summary>
    /// Base of the graph characteristics: a <see cref="SplineSetsWithAxesPage"/> whose graph holds the X axis,
    /// the Y axis and the curves under <see cref="YAxisKey"/>. Values are read by mapping the
    /// physical x through the X axis into the unit square, evaluating the curve of the state there
    /// and mapping the result back through the Y axis.
    /// </summary>
    public class GraphCharacteristic : NotifyPropertyChange, IGraphCharacteristic, ISerializable
    {
        #region Fields

        public static readonly IProperty PageProperty = Common.PropertyDefinitions.Helper.PropertyOf<GraphCharacteristic>(nameof(Page));

        private SplineSetsWithAxesPage _page;

        private IQuality<double> _xAxisQuality;

        private IQuality<double> _yAxisQuality;

        private string _name;

        #endregion

        #region Constructors

        public GraphCharacteristic()
        {
        }

        public GraphCharacteristic(IQuality<double> xAxisQuality, IQuality<double> yAxisQuality)
        {
            _xAxisQuality = xAxisQuality;
            _yAxisQuality = yAxisQuality;
        }

        #endregion

        #region Properties

        public SplineSetsWithAxesPage Page
        {
            get => _page;
            set => SetValue(nameof(Page), !ReferenceEquals(_page, value), value, ref _page);
        }

        /// <summary>
        /// The graph of the page.
        /// </summary>
        public PlacedSplineSetsWithAxes Graph => _page?.SingleItem;

        public Axis XAxis => Graph?.XAxis;

        public Axis YAxis => Graph != null && Graph.YAxes.TryGetValue(YAxisKey, out Axis axis) ? axis : null;

        public SplineSetInterpolation SplineSetInterpolation => Graph != null && Graph.SplineSets.TryGetValue(YAxisKey, out SplineSetInterpolation set) ? set : null;

        public IQuality<double> XAxisQuality
        {
            get => _xAxisQuality;
            set => SetValue(nameof(XAxisQuality), !Equals(_xAxisQuality, value), value, ref _xAxisQuality);
        }

        public IQuality<double> YAxisQuality
        {
            get => _yAxisQuality;
            set => SetValue(nameof(YAxisQuality), !Equals(_yAxisQuality, value), value, ref _yAxisQuality);
        }

        public virtual string Name
        {
            get => _name;
            set => SetValue(nameof(Name), _name != value, value, ref _name);
        }

        public virtual string Description => null;

        public virtual string XAxisName => _xAxisQuality?.Name;

        public virtual string YAxisName => _yAxisQuality?.Name;

        /// <summary>
        /// Key of the Y axis and of the curves in the graph.
        /// </summary>
        protected virtual string YAxisKey => "Y";

        #endregion

        #region Methods

        /// <summary>
        /// A page whose X axis maps [<paramref name="xFrom"/>, <paramref name="xTo"/>] and whose Y
        /// axis maps [<paramref name="yFrom"/>, <paramref name="yTo"/>] linearly onto [0, 1], with
        /// an empty set of curves.
        /// </summary>
        public SplineSetsWithAxesPage CreatePage(double xTo, double yTo, double xFrom, double yFrom)
        {
            var graph = new PlacedSplineSetsWithAxes
            {
                XAxis = CreateAxis(xFrom, xTo),
                XRange = new Interval<double>(System.Math.Min(xFrom, xTo), true, System.Math.Max(xFrom, xTo), true),
                YRange = new Interval<double>(System.Math.Min(yFrom, yTo), true, System.Math.Max(yFrom, yTo), true)
            };
            graph.YAxes[YAxisKey] = CreateAxis(yFrom, yTo);
            graph.SplineSets[YAxisKey] = new SplineSetInterpolation();
            return new SplineSetsWithAxesPage(graph);
        }

        private static Axis CreateAxis(double from, double to)
        {
            if (from == to)
            {
                to = from + 1.0;
            }
            return new Axis(new LinearSplineInterpolation(new Vector2(from, 0.0), new Vector2(to, 1.0)),
                            new Interval<double>(System.Math.Min(from, to), true, System.Math.Max(from, to), true));
        }

        /// <summary>
        /// The value [SI of <paramref name="yQuality"/>] of the curve of the state at x [SI of
        /// <paramref name="xQuality"/>].
        /// </summary>
        protected double Evaluate(double state, double x, IQuality xQuality, IQuality yQuality)
        {
            SplineSetInterpolation set = SplineSetInterpolation;
            if (set == null || set.Items.Count == 0 || XAxis == null || YAxis == null)
            {
                return double.NaN;
            }
            double xAxisValue = _xAxisQuality == null ? x : x.Convert(xQuality, _xAxisQuality);
            double yUnit = set.Evaluate(state).Spline.Evaluate(XAxis.GetValue(xAxisValue));
            double y = YAxis.GetInverseValue(yUnit);
            return _yAxisQuality == null ? y : y.Convert(_yAxisQuality, yQuality);
        }

        /// <summary>
        /// The X range of the graph [SI of <paramref name="xQuality"/>].
        /// </summary>
        protected Interval<double> GetDomain(IQuality xQuality)
        {
            IInterval<double> range = XAxis?.Range ?? Graph?.XRange;
            if (range == null)
            {
                return new Interval<double>(0.0, true, double.PositiveInfinity, false);
            }
            double from = _xAxisQuality == null ? range.FromValue : range.FromValue.Convert(_xAxisQuality, xQuality);
            double to = _xAxisQuality == null ? range.ToValue : range.ToValue.Convert(_xAxisQuality, xQuality);
            return new Interval<double>(System.Math.Min(from, to), true, System.Math.Max(from, to), true);
        }

        /// <summary>
        /// The states the curves are given for, from the lowest to the highest.
        /// </summary>
        protected Interval<double> GetStates()
        {
            SplineSetInterpolation set = SplineSetInterpolation;
            if (set == null || set.Items.Count == 0)
            {
                return new Interval<double>(0.0, true, 1.0, true);
            }
            return new Interval<double>(set.Items.Min(i => i.Value), true, set.Items.Max(i => i.Value), true);
        }

        public IName GetStateName(double state)
        {
            return new NameDescription(state.ToString(System.Globalization.CultureInfo.CurrentCulture));
        }

        public virtual void Serialize(ISerializationData data)
        {
            data.Add(_name, nameof(Name));
            data.Add(_xAxisQuality, nameof(XAxisQuality));
            data.Add(_yAxisQuality, nameof(YAxisQuality));
            data.Add(_page, nameof(Page));
        }

        #endregion

        #region Nested Types

        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => true;

            public virtual object CreateObject(IDeserializationData data)
            {
                return new GraphCharacteristic(data.GetPropertyValue<IQuality<double>>(nameof(XAxisQuality), null),
                                               data.GetPropertyValue<IQuality<double>>(nameof(YAxisQuality), null));
            }

            public virtual void FillProperties(IDeserializationData data, object item)
            {
                var characteristic = (GraphCharacteristic)item;
                characteristic._name = data.GetPropertyValue<string>(nameof(Name), null);
                characteristic._page = data.GetPropertyValue<SplineSetsWithAxesPage>(nameof(Page), null);
            }
        }

        #endregion
    }
}
