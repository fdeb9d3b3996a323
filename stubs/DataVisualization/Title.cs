// Stand-in for the outside WPF Toolkit charting library (System.Windows.Controls.DataVisualization):
// the chart title control, with the members LorsaRa.Physics.WPF and AlvoNor.Core.WPF use. Not the toolkit's code.
namespace System.Windows.Controls.DataVisualization
{
    /// <summary>The title of a chart; a plain content control.</summary>
    public class Title : ContentControl
    {
    }
}
