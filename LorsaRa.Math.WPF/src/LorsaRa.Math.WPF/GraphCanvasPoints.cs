using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace LorsaRa.Math.WPF
{
    /// <summary>
    /// A canvas that draws <see cref="Points"/>: the geometry of each point's style is placed with
    /// its origin on the point; a point without a style is a small black circle.
    /// </summary>
    public class GraphCanvasPoints : GraphCanvas
    {
        public GraphCanvasPoints()
        {
            Points.CollectionChanged += (s, e) => Invalidate();
        }

        public ObservableCollection<GraphItemPoint> Points { get; } = new ObservableCollection<GraphItemPoint>();

        protected override void DoCreateItems()
        {
            foreach (var point in Points)
            {
                var path = AddPath(null, point);
                if (point.Style == null)
                {
                    path.Data = new EllipseGeometry(new Point(0, 0), 3, 3);
                    path.Fill = Brushes.Black;
                }
                SetLeft(path, ToX(point.Point.X));
                SetTop(path, ToY(point.Point.Y));
            }
        }
    }
}
