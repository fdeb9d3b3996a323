using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LorsaRa.Math.WPF
{
    /// <summary>
    /// A canvas of a <see cref="WPF.Graphs"/> that draws its items in the values of its axes: a
    /// value goes through <see cref="Axis.GetValue"/> to a position in the axis'
    /// <see cref="Axis.InverseRange"/>, which spans the canvas (Y grows upwards). A canvas
    /// without its own axes uses those of the first canvas of its graphs.
    /// </summary>
    public abstract class GraphCanvas : Canvas
    {
        private Axis _xAxis;
        private Axis _yAxis;
        private int _deferCount;

        protected GraphCanvas()
        {
            SizeChanged += (s, e) => Invalidate();
        }

        /// <summary>The graphs this canvas belongs to.</summary>
        public Graphs Graphs { get; internal set; }

        public Axis XAxis
        {
            get => _xAxis ?? Graphs?.Canvases.FirstOrDefault(c => c != this)?._xAxis;
            set
            {
                _xAxis = value;
                Invalidate();
            }
        }

        public Axis YAxis
        {
            get => _yAxis ?? Graphs?.Canvases.FirstOrDefault(c => c != this)?._yAxis;
            set
            {
                _yAxis = value;
                Invalidate();
            }
        }

        /// <summary>Holds back the redrawing that changes cause until the result is disposed.</summary>
        public IDisposable DeferCreateItems()
        {
            _deferCount++;
            return new Deferral(this);
        }

        /// <summary>Draws the items again.</summary>
        public void CreateItems()
        {
            Children.Clear();
            if (ActualWidth > 0 && ActualHeight > 0)
            {
                DoCreateItems();
            }
        }

        protected abstract void DoCreateItems();

        /// <summary>Redraws unless redrawing is deferred.</summary>
        protected void Invalidate()
        {
            if (_deferCount == 0)
            {
                CreateItems();
            }
        }

        protected double ToX(double value) => Position(XAxis, value) * ActualWidth;

        protected double ToY(double value) => (1 - Position(YAxis, value)) * ActualHeight;

        /// <summary>The X value at the canvas coordinate <paramref name="x"/>.</summary>
        protected double FromX(double x)
        {
            var axis = XAxis;
            var range = axis?.InverseRange;
            var position = x / ActualWidth;
            position = range == null ? position : range.FromValue + position * (range.ToValue - range.FromValue);
            return axis == null ? position : axis.GetInverseValue(position);
        }

        /// <summary>Adds a path; without a style it gets a black stroke.</summary>
        protected Path AddPath(System.Windows.Media.Geometry data, GraphItem item, Style defaultStyle = null)
        {
            var path = new Path { Data = data, Style = item?.Style ?? defaultStyle, ToolTip = item?.Info };
            if (path.Style == null)
            {
                path.Stroke = Brushes.Black;
            }
            Children.Add(path);
            return path;
        }

        /// <summary>The place of <paramref name="value"/> along <paramref name="axis"/>, 0 at its start and 1 at its end.</summary>
        internal static double Position(Axis axis, double value)
        {
            if (axis == null)
            {
                return value;
            }
            var position = axis.GetValue(value);
            var range = axis.InverseRange;
            return range == null ? position : (position - range.FromValue) / (range.ToValue - range.FromValue);
        }

        private sealed class Deferral : IDisposable
        {
            private GraphCanvas _canvas;

            public Deferral(GraphCanvas canvas)
            {
                _canvas = canvas;
            }

            public void Dispose()
            {
                if (_canvas != null)
                {
                    _canvas._deferCount--;
                    _canvas = null;
                }
            }
        }
    }
}
