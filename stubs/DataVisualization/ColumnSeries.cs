// Stand-in for the outside WPF Toolkit charting library (System.Windows.Controls.DataVisualization):
// the column series, with the members LorsaRa.Physics.WPF and AlvoNor.Core.WPF use. Not the toolkit's code.
using System.Collections;
using System.Windows.Data;

namespace System.Windows.Controls.DataVisualization.Charting
{
    /// <summary>
    /// Items drawn as columns: each item gives its category through
    /// <see cref="IndependentValueBinding"/> and its height through <see cref="DependentValueBinding"/>.
    /// </summary>
    public class ColumnSeries : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(ColumnSeries),
            new PropertyMetadata((d, e) => ((ColumnSeries)d).Owner?.Refresh()));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object Title { get; set; }

        public Style LegendItemStyle { get; set; }

        /// <summary>Style of each column (a <see cref="Border"/>: Background, BorderBrush, BorderThickness).</summary>
        public Style DataPointStyle { get; set; }

        public Binding IndependentValueBinding { get; set; }

        public Binding DependentValueBinding { get; set; }

        /// <summary>The chart that shows this series.</summary>
        internal Chart Owner { get; set; }

        /// <summary>The value <paramref name="binding"/> gives for <paramref name="item"/> (the item itself without a binding).</summary>
        internal static object Evaluate(Binding binding, object item)
        {
            if (binding == null)
            {
                return item;
            }
            var probe = new FrameworkElement { DataContext = item };
            probe.SetBinding(TagProperty, binding);
            return probe.Tag;
        }
    }
}
