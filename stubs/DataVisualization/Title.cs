// Stand-in for the outside WPF Toolkit charting library (System.Windows.Controls.DataVisualization):
// the chart title control, with the members 001 and 008 use. Not the toolkit's code.
namespace System.Windows.Controls.DataVisualization
{
    /// <summary>The title of a chart; a plain content control.</summary>
    public class Title : ContentControl
    {
    }
}
