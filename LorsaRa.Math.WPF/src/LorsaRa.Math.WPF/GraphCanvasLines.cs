using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using LorsaRa.Common.Containments;

namespace LorsaRa.Math.WPF
{
    /// <summary>
    /// A canvas with a grid over the ranges of its axes and straight <see cref="Lines"/>. The
    /// grid divides a range into <see cref="XCount"/>/<see cref="YCount"/> parts, or, with the
    /// count 0, has a line at each multiple of <see cref="XStep"/>/<see cref="YStep"/> (none for
    /// a step that would give more than 1000 lines).
    /// </summary>
    public class GraphCanvasLines : GraphCanvas
    {
        private int _xCount = 10;
        private int _yCount = 10;
        private double _xStep;
        private double _yStep;

        public GraphCanvasLines()
        {
            Lines.CollectionChanged += (s, e) => Invalidate();
        }

        public ObservableCollection<GraphItemLine> Lines { get; } = new ObservableCollection<GraphItemLine>();

        public int XCount
        {
            get => _xCount;
            set { _xCount = value; Invalidate(); }
        }

        public int YCount
        {
            get => _yCount;
            set { _yCount = value; Invalidate(); }
        }

        public double XStep
        {
            get => _xStep;
            set { _xStep = value; Invalidate(); }
        }

        public double YStep
        {
            get => _yStep;
            set { _yStep = value; Invalidate(); }
        }

        protected override void DoCreateItems()
        {
            foreach (var x in GridValues(XAxis?.Range, XCount, XStep))
            {
                AddGridLine(new Point(ToX(x), 0), new Point(ToX(x), ActualHeight));
            }
            foreach (var y in GridValues(YAxis?.Range, YCount, YStep))
            {
                AddGridLine(new Point(0, ToY(y)), new Point(ActualWidth, ToY(y)));
            }
            foreach (var line in Lines)
            {
                AddPath(new LineGeometry(new Point(ToX(line.From.X), ToY(line.From.Y)), new Point(ToX(line.To.X), ToY(line.To.Y))), line);
            }
        }

        /// <summary>The values of the grid lines in <paramref name="range"/>.</summary>
        protected static IEnumerable<double> GridValues(IInterval<double> range, int count, double step)
        {
            if (range == null || !(range.ToValue > range.FromValue))
            {
                yield break;
            }
            if (count > 0)
            {
                for (int i = 0; i <= count; i++)
                {
                    yield return range.FromValue + (range.ToValue - range.FromValue) * i / count;
                }
            }
            else if (step > 0 && (range.ToValue - range.FromValue) / step <= 1000)
            {
                for (var value = System.Math.Ceiling(range.FromValue / step) * step; value <= range.ToValue; value += step)
                {
                    yield return value;
                }
            }
        }

        private void AddGridLine(Point from, Point to)
        {
            Children.Add(new Line { X1 = from.X, Y1 = from.Y, X2 = to.X, Y2 = to.Y, Stroke = Brushes.LightGray, StrokeThickness = 1 });
        }
    }
}
