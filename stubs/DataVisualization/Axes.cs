// Stand-in for the outside WPF Toolkit charting library (System.Windows.Controls.DataVisualization):
// the chart axes, with the members LorsaRa.Physics.WPF and AlvoNor.Core.WPF use. Not the toolkit's code.
namespace System.Windows.Controls.DataVisualization.Charting
{
    /// <summary>Which direction an axis runs.</summary>
    public enum AxisOrientation
    {
        None,
        X,
        Y,
    }

    /// <summary>An axis with a title and optional grid lines.</summary>
    public class DisplayAxis : Control
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(object), typeof(DisplayAxis));

        public object Title
        {
            get => GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public AxisOrientation Orientation { get; set; }

        public bool ShowGridLines { get; set; }
    }

    /// <summary>A numeric axis; unset bounds follow the data.</summary>
    public class LinearAxis : DisplayAxis
    {
        public double? Minimum { get; set; }

        public double? Maximum { get; set; }

        public double? Interval { get; set; }
    }
}
