using System.Windows;
using LorsaRa.Math.Functions;
using LorsaRa.Math.LinearAlgebra;

namespace LorsaRa.Math.WPF
{
    /// <summary>
    /// Something drawn on a graph canvas, in the values of the canvas axes.
    /// </summary>
    public abstract class GraphItem
    {
        protected GraphItem(string info, Style style)
        {
            Info = info;
            Style = style;
        }

        /// <summary>A name or description of the item; shown as its tool tip.</summary>
        public object Info { get; set; }

        /// <summary>The style of the item's <see cref="System.Windows.Shapes.Path"/>; null for the canvas default.</summary>
        public Style Style { get; set; }
    }

    /// <summary>
    /// A function y = f(x) drawn as a curve.
    /// </summary>
    public class GraphItemFunction : GraphItem
    {
        public GraphItemFunction(IFunction1<double, double> function, string info = null, Style style = null)
            : base(info, style)
        {
            Function = function;
        }

        public IFunction1<double, double> Function { get; set; }
    }

    /// <summary>
    /// A straight line between two points.
    /// </summary>
    public class GraphItemLine : GraphItem
    {
        public GraphItemLine(Point from, Point to, string info = null, Style style = null)
            : base(info, style)
        {
            From = from;
            To = to;
        }

        public Point From { get; set; }

        public Point To { get; set; }
    }

    /// <summary>
    /// A point, drawn as the geometry of its style (a small circle by default).
    /// </summary>
    public class GraphItemPoint : GraphItem
    {
        public GraphItemPoint(Point point, string info = null, Style style = null)
            : base(info, style)
        {
            Point = point;
        }

        public GraphItemPoint(Vector2 point)
            : this(new Point(point.X1, point.X2))
        {
        }

        public Point Point { get; set; }
    }
}
