// Stand-in for the outside WPF Toolkit charting library (System.Windows.Controls.DataVisualization):
// a plain column chart with the members LorsaRa.Physics.WPF and AlvoNor.Core.WPF use, drawn with plain WPF elements (a title
// and a canvas of borders, lines and text). Not the toolkit's code.
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using System.Windows.Shapes;

namespace System.Windows.Controls.DataVisualization.Charting
{
    /// <summary>
    /// A chart of column series over a value axis (the first Y <see cref="LinearAxis"/> of
    /// <see cref="Axes"/>); the categories of all series share the horizontal axis.
    /// </summary>
    public class Chart : ContentControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(object), typeof(Chart),
            new PropertyMetadata((d, e) => ((Chart)d)._title.Content = e.NewValue));

        private const double Left = 40, Bottom = 20, Top = 20;
        private readonly Title _title = new Title { HorizontalAlignment = HorizontalAlignment.Center };
        private readonly Canvas _plot = new Canvas { ClipToBounds = true };

        public Chart()
        {
            var panel = new DockPanel();
            DockPanel.SetDock(_title, Dock.Top);
            panel.Children.Add(_title);
            panel.Children.Add(_plot);
            Content = panel;
            _plot.SizeChanged += (s, e) => Refresh();
            Series.CollectionChanged += (s, e) =>
            {
                foreach (var series in Series)
                {
                    series.Owner = this;
                }
                Refresh();
            };
            Axes.CollectionChanged += (s, e) => Refresh();
        }

        public object Title
        {
            get => GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public Style TitleStyle
        {
            get => _title.Style;
            set => _title.Style = value;
        }

        /// <summary>Kept for the callers; this chart draws no legend.</summary>
        public Style LegendStyle { get; set; }

        /// <summary>Style of the plot area (a <see cref="Panel"/>).</summary>
        public Style PlotAreaStyle
        {
            get => _plot.Style;
            set => _plot.Style = value;
        }

        public ObservableCollection<DisplayAxis> Axes { get; } = new ObservableCollection<DisplayAxis>();

        /// <summary>
        /// This stub takes only ColumnSeries, unlike the toolkit's Chart, whose Series collection
        /// accepts other series kinds such as line or pie series.
        /// </summary>
        public ObservableCollection<ColumnSeries> Series { get; } = new ObservableCollection<ColumnSeries>();

        /// <summary>Draws the axis, its grid and the columns again.</summary>
        internal void Refresh()
        {
            _plot.Children.Clear();
            double width = _plot.ActualWidth - Left, height = _plot.ActualHeight - Top - Bottom;
            if (width <= 0 || height <= 0)
            {
                return;
            }
            var points = Series.Select(s => (s.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
                .Select(i => (Category: ColumnSeries.Evaluate(s.IndependentValueBinding, i), Value: Convert.ToDouble(ColumnSeries.Evaluate(s.DependentValueBinding, i))))
                .ToList()).ToList();
            var categories = points.SelectMany(p => p).Select(p => p.Category).Distinct().ToList();
            // Only the first Y-oriented LinearAxis is read here, for its bounds, interval, grid
            // lines and title; any other axis, including an X axis, is ignored, whereas the
            // toolkit lays out and draws every axis it is given.
            var axis = Axes.OfType<LinearAxis>().FirstOrDefault(a => a.Orientation == AxisOrientation.Y);
            double min = axis?.Minimum ?? 0;
            double max = axis?.Maximum ?? points.SelectMany(p => p).Select(p => p.Value).DefaultIfEmpty(min + 1).Max();
            if (max <= min)
            {
                max = min + 1;
            }
            double Y(double value) => Top + height * (1 - (Math.Clamp(value, min, max) - min) / (max - min));

            double interval = axis?.Interval ?? (max - min) / 5;
            for (double v = min; interval > 0 && v <= max + interval * 1e-9; v += interval)
            {
                if (axis?.ShowGridLines == true)
                {
                    _plot.Children.Add(new Line { X1 = Left, X2 = Left + width, Y1 = Y(v), Y2 = Y(v), Stroke = Brushes.LightGray, StrokeThickness = 1 });
                }
                Add(new TextBlock { Text = v.ToString("0.##") }, 0, Y(v) - 8);
            }
            Add(new TextBlock { Text = axis?.Title?.ToString() }, 0, 0);
            _plot.Children.Add(new Line { X1 = Left, X2 = Left, Y1 = Top, Y2 = Top + height, Stroke = Brushes.Black, StrokeThickness = 1 });
            _plot.Children.Add(new Line { X1 = Left, X2 = Left + width, Y1 = Top + height, Y2 = Top + height, Stroke = Brushes.Black, StrokeThickness = 1 });

            // Each category gets one slot; the series stand side by side in 80 % of it.
            double slot = width / Math.Max(1, categories.Count), columnWidth = slot * 0.8 / Math.Max(1, points.Count);
            for (int c = 0; c < categories.Count; c++)
            {
                Add(new TextBlock { Text = categories[c]?.ToString() }, Left + slot * c + slot * 0.1, Top + height + 2);
            }
            for (int s = 0; s < points.Count; s++)
            {
                foreach (var point in points[s])
                {
                    var column = new Border { Width = columnWidth, Height = Y(min) - Y(point.Value), Style = Series[s].DataPointStyle };
                    if (column.Style == null)
                    {
                        column.Background = Brushes.SteelBlue;
                    }
                    Add(column, Left + slot * categories.IndexOf(point.Category) + slot * 0.1 + columnWidth * s, Y(point.Value));
                }
            }
        }

        private void Add(UIElement element, double left, double top)
        {
            Canvas.SetLeft(element, left);
            Canvas.SetTop(element, top);
            _plot.Children.Add(element);
        }
    }
}
