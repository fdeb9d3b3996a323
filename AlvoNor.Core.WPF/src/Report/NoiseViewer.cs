/*
 * Extends the base noise chart so a second noise spectrum can be drawn over the first one as an
 * extra column series. Changing either OtherNoise or OtherNoiseDataStyle calls Setup again, which
 * rebuilds the base chart and then appends the extra series. The static constructor makes this
 * viewer's main series red by default, and the second series is blue. Every instance gets a white
 * plot area.
 */
using LorsaRa.Physics.Noises;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Data;
using System.Windows.Media;

namespace AlvoNor.Core.WPF.Report
{
    public class NoiseViewer : LorsaRa.Physics.WPF.NoiseViewer
    {
        #region Other noise property
        /// <summary>
        /// Setting this property rebuilds the chart through Setup, so assigning null removes the
        /// extra series on the next rebuild.
        /// </summary>
        public static readonly DependencyProperty OtherNoiseProperty = DependencyProperty.Register("OtherNoise", typeof(Noise), typeof(NoiseViewer), new PropertyMetadata(OnOtherNoiseChanged));

        public Noise OtherNoise
        {
            get { return (Noise)GetValue(OtherNoiseProperty); }
            set { SetValue(OtherNoiseProperty, value); }
        }

        /// <summary>
        /// OtherNoiseDataStyleProperty also uses this callback, so a new style reaches an existing
        /// chart through the same rebuild.
        /// </summary>
        private static void OnOtherNoiseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as NoiseViewer).Setup();
        }
        #endregion

        /// <summary>
        /// The default Style is one object held in the metadata and used by every instance that
        /// does not set its own style.
        /// </summary>
        public static readonly DependencyProperty OtherNoiseDataStyleProperty = DependencyProperty.Register("OtherNoiseDataStyle", typeof(Style), typeof(NoiseViewer), new PropertyMetadata(new Style() { Setters = { new Setter(Control.BackgroundProperty, Brushes.Transparent), new Setter(Control.BorderBrushProperty, Brushes.Blue), new Setter(Control.BorderThicknessProperty, new Thickness(2)) } }, OnOtherNoiseChanged));

        static NoiseViewer() 
        {
            // Overrides only this subclass's default for NoiseDataStyle. The base type's default
            // is unchanged.
            NoiseDataStyleProperty.OverrideMetadata(typeof(NoiseViewer), new PropertyMetadata(new Style() 
            { Setters = { new Setter(Control.BackgroundProperty, Brushes.Transparent), new Setter(Control.BorderBrushProperty, Brushes.Red), new Setter(Control.BorderThicknessProperty, new Thickness(2)) } }));
        }

        private static Style _defaultPlotAreaStyle = new Style(typeof(Panel)) { Setters = { new Setter(Control.BackgroundProperty, Brushes.White) } };

        public NoiseViewer()
        {
            base.Chart.PlotAreaStyle = _defaultPlotAreaStyle;
        }

        public Style OtherNoiseDataStyle
        {
            get { return (Style)GetValue(OtherNoiseDataStyleProperty); }
            set { SetValue(OtherNoiseDataStyleProperty, value); }
        }

        /// <summary>
        /// base.Setup runs first so the base chart and its series exist before the extra series is
        /// added after them. With no OtherNoise, the chart matches the base viewer apart from the
        /// styles.
        /// </summary>
        protected override void Setup()
        {
            base.Setup();
            Noise otherNoise = OtherNoise;
            if (otherNoise != null)
            {
                ColumnSeries dataSerie = new ColumnSeries();
                // Collapsing the legend item keeps the comparison series out of the legend.
                dataSerie.LegendItemStyle = new Style() { Setters = { new Setter(Control.VisibilityProperty, Visibility.Collapsed) } };
                dataSerie.DataPointStyle = OtherNoiseDataStyle;
                dataSerie.ItemsSource = otherNoise.AcousticData.NoiseData;
                // Columns are keyed by octave band so they line up with the main series. Bar
                // height is AcousticPower.
                dataSerie.IndependentValueBinding = new Binding("OctaveBandwidth");
                dataSerie.DependentValueBinding = new Binding("AcousticPower");

                Chart.Series.Add(dataSerie);
            }
        }
    }
}
