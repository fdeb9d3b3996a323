using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace LorsaRa.Math.WPF
{
    /// <summary>
    /// A canvas that draws <see cref="Functions"/> as curves, sampled every
    /// <see cref="PathIncrement"/> pixels across its width within each function's domain.
    /// </summary>
    public class GraphCanvasFunctions : GraphCanvas
    {
        public static readonly DependencyProperty FunctionStyleProperty = DependencyProperty.Register(nameof(FunctionStyle), typeof(Style), typeof(GraphCanvasFunctions),
            new PropertyMetadata((d, e) => ((GraphCanvasFunctions)d).Invalidate()));

        private bool _checkPointsPositions;
        private double _pathIncrement = 2;

        public GraphCanvasFunctions()
        {
            Functions.CollectionChanged += (s, e) => Invalidate();
        }

        public ObservableCollection<GraphItemFunction> Functions { get; } = new ObservableCollection<GraphItemFunction>();

        /// <summary>The style of a function that has none of its own.</summary>
        public Style FunctionStyle
        {
            get => (Style)GetValue(FunctionStyleProperty);
            set => SetValue(FunctionStyleProperty, value);
        }

        /// <summary>When true, a curve is broken where it leaves the canvas, instead of being drawn past its edges.</summary>
        public bool CheckPointsPositions
        {
            get => _checkPointsPositions;
            set { _checkPointsPositions = value; Invalidate(); }
        }

        /// <summary>The distance in pixels between the sampled points of a curve.</summary>
        public double PathIncrement
        {
            get => _pathIncrement;
            set { _pathIncrement = value; Invalidate(); }
        }

        protected override void DoCreateItems()
        {
            var step = PathIncrement > 0 ? PathIncrement : 1;
            foreach (var item in Functions)
            {
                var geometry = new PathGeometry();
                PathFigure figure = null;
                for (double x = 0; x <= ActualWidth + step / 2; x += step)
                {
                    var value = FromX(x);
                    var y = item.Function?.Domain?.Contains(value) == false ? double.NaN : ToY(item.Function?.Evaluate(value) ?? double.NaN);
                    if (!double.IsFinite(y) || (CheckPointsPositions && (y < 0 || y > ActualHeight)))
                    {
                        figure = null;
                        continue;
                    }
                    if (figure == null)
                    {
                        figure = new PathFigure { StartPoint = new Point(x, y) };
                        figure.Segments.Add(new PolyLineSegment());
                        geometry.Figures.Add(figure);
                    }
                    else
                    {
                        ((PolyLineSegment)figure.Segments[0]).Points.Add(new Point(x, y));
                    }
                }
                AddPath(geometry, item, FunctionStyle);
            }
        }
    }
}
