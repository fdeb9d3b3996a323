using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LorsaRa.Math.WPF
{
    /// <summary>
    /// The grid canvas that also draws the axes: the left and bottom edges, the value of each grid
    /// line, and the texts of the axes (<see cref="XText"/> at the bottom right, <see cref="YText"/>
    /// at the top left), each shown through its template.
    /// </summary>
    public class GraphCanvasAxes : GraphCanvasLines
    {
        private object _xText;
        private object _yText;

        public object XText
        {
            get => _xText;
            set { _xText = value; Invalidate(); }
        }

        public object YText
        {
            get => _yText;
            set { _yText = value; Invalidate(); }
        }

        public DataTemplate XTextTemplate { get; set; }

        public DataTemplate YTextTemplate { get; set; }

        protected override void DoCreateItems()
        {
            base.DoCreateItems();
            Children.Add(new Line { X1 = 0, Y1 = 0, X2 = 0, Y2 = ActualHeight, Stroke = Brushes.Black, StrokeThickness = 1 });
            Children.Add(new Line { X1 = 0, Y1 = ActualHeight, X2 = ActualWidth, Y2 = ActualHeight, Stroke = Brushes.Black, StrokeThickness = 1 });
            foreach (var x in GridValues(XAxis?.Range, XCount, XStep))
            {
                Add(new TextBlock { Text = x.ToString("G4") }, ToX(x) + 2, null, null, 2);
            }
            foreach (var y in GridValues(YAxis?.Range, YCount, YStep))
            {
                Add(new TextBlock { Text = y.ToString("G4") }, 2, ToY(y), null, null);
            }
            Add(new ContentPresenter { Content = XText, ContentTemplate = XTextTemplate }, null, null, 2, 16);
            Add(new ContentPresenter { Content = YText, ContentTemplate = YTextTemplate }, 24, 2, null, null);
        }

        private void Add(UIElement element, double? left, double? top, double? right, double? bottom)
        {
            SetLeft(element, left ?? double.NaN);
            SetTop(element, top ?? double.NaN);
            SetRight(element, right ?? double.NaN);
            SetBottom(element, bottom ?? double.NaN);
            Children.Add(element);
        }
    }
}
