using System.Linq;
using System.Windows;
using LorsaRa.Common.Containments;
using LorsaRa.Math.Functions;
using LorsaRa.Math.Functions.Interpolations;

namespace LorsaRa.Math.WPF
{
    /// <summary>
    /// Shows a <see cref="SplineSetsWithAxesPage"/>: each placed graph gets, in its rectangle of
    /// the page, an axes canvas (its X axis and first Y axis) and the curves of all its spline sets.
    /// The page spans the placed rectangles from the origin.
    /// </summary>
    public class GraphsSplineSetsWithAxesPageEditor : Graphs
    {
        public static readonly DependencyProperty PageProperty = DependencyProperty.Register(nameof(Page), typeof(SplineSetsWithAxesPage), typeof(GraphsSplineSetsWithAxesPageEditor),
            new PropertyMetadata((d, e) => ((GraphsSplineSetsWithAxesPageEditor)d).Setup()));

        public SplineSetsWithAxesPage Page
        {
            get => (SplineSetsWithAxesPage)GetValue(PageProperty);
            set => SetValue(PageProperty, value);
        }

        private void Setup()
        {
            Canvases.Clear();
            var items = Page?.Items ?? Enumerable.Empty<PlacedSplineSetsWithAxes>().ToList();
            double width = items.Select(i => i.Origin.X1 + i.Size.Width).DefaultIfEmpty(1).Max();
            double height = items.Select(i => i.Origin.X2 + i.Size.Height).DefaultIfEmpty(1).Max();
            var unit = new DoubleInterval(0, true, 1, true);
            foreach (var item in items)
            {
                var x = new Placed(item.XAxis, item.Origin.X1 / width, item.Size.Width / width);
                var yAxis = item.YAxes.Values.FirstOrDefault();
                var y = new Placed(yAxis, item.Origin.X2 / height, item.Size.Height / height);
                Canvases.Add(new GraphCanvasAxes { XAxis = new Axis(x, item.XAxis?.Range), YAxis = new Axis(y, yAxis?.Range) });
                // The splines run from positions on the X axis to positions on the Y axis of their set.
                foreach (var set in item.SplineSets.Values)
                {
                    var canvas = new GraphCanvasFunctions { XAxis = new Axis(new Placed(null, x.Offset, x.Scale), unit), YAxis = new Axis(new Placed(null, y.Offset, y.Scale), unit) };
                    foreach (var spline in set.Items)
                    {
                        canvas.Functions.Add(new GraphItemFunction(spline.Spline, spline.Name ?? spline.Value.ToString()));
                    }
                    Canvases.Add(canvas);
                }
            }
        }

        /// <summary>A value's place on the page: its position on the axis, scaled into the graph's rectangle.</summary>
        private sealed class Placed : IFunction1<double, double>
        {
            public Placed(Axis axis, double offset, double scale)
            {
                Axis = axis;
                Offset = offset;
                Scale = scale;
            }

            public Axis Axis { get; }

            public double Offset { get; }

            public double Scale { get; }

            public IContainment<double> Domain => DoubleInterval.Full;

            public double Evaluate(double x) => Offset + Scale * GraphCanvas.Position(Axis, x);
        }
    }
}
