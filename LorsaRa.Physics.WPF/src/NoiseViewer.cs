/*
 * Renders a Noise as a column chart, with one column per octave band. The control builds a Chart
 * and its Y axis in its constructor. When the template is applied, it places that chart into the
 * first Border of the template. Each change of Noise or NoiseDataStyle runs Setup, which rebuilds
 * the single series and binds the axis title to the noise's weighting filter. Title and TitleStyle
 * are forwarded straight to the chart. ShowLegend swaps the chart's legend style between the one
 * captured at initialization and a collapsed one.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Data;
using LorsaRa.Common.WPF.Converters;
using LorsaRa.Physics.Noises;

namespace LorsaRa.Physics.WPF
{
    public class NoiseViewer : Control
    {
        /// <summary>
        /// Turns a WeightFilter into the unit text shown as the Y axis title.
        /// </summary>
        public class WeightFilterToNoiseUnitConverter : IValueConverter
        {
            public static WeightFilterToNoiseUnitConverter Instance = new WeightFilterToNoiseUnitConverter();

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Any value outside the listed cases is returned unchanged rather than turned into
                // text.
                switch ((WeightFilter)value)
                {
                    case WeightFilter.None:
                        return "[dB]";
                    case WeightFilter.A:
                        return "[dB(A)]";
                    case WeightFilter.B:
                        return "[dB(B)]";
                    case WeightFilter.C:
                        return "[dB(C)]";
                    case WeightFilter.D:
                        return "[dB(D)]";
                    case WeightFilter.Z:
                        return "[dB(Z)]";
                }

                return value;
            }

            /// <summary>
            /// The axis binding in Setup is OneWay, so only Convert is called there.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }

        #region Properties

        /// <summary>
        /// The change callback rebuilds the chart series whenever a different Noise object is
        /// assigned.
        /// </summary>
        public static readonly DependencyProperty NoiseProperty = DependencyProperty.Register(
            nameof(Noise),
            typeof(Noise),
            typeof(NoiseViewer),
            new PropertyMetadata(OnNoiseChanged)
        );

        public Noise Noise
        {
            get => (Noise)GetValue(NoiseProperty);
            set => SetValue(NoiseProperty, value);
        }

        /// <summary>
        /// The default is true, so the change callback runs only once the property is first set to
        /// false, or later changed.
        /// </summary>
        public static readonly DependencyProperty ShowLegendProperty = DependencyProperty.Register(
            nameof(ShowLegend),
            typeof(bool),
            typeof(NoiseViewer),
            new PropertyMetadata(true, OnShowLegendChanged)
        );

        public bool ShowLegend
        {
            get => (bool)GetValue(ShowLegendProperty);
            set => SetValue(ShowLegendProperty, value);
        }

        /// <summary>
        /// This shares OnNoiseChanged with Noise, because the style is applied to a newly built
        /// series and cannot be changed on an existing one.
        /// </summary>
        public static readonly DependencyProperty NoiseDataStyleProperty = DependencyProperty.Register(
            nameof(NoiseDataStyle),
            typeof(Style),
            typeof(NoiseViewer),
            new PropertyMetadata(OnNoiseChanged)
        );

        public Style NoiseDataStyle
        {
            get => (Style)GetValue(NoiseDataStyleProperty);
            set => SetValue(NoiseDataStyleProperty, value);
        }
        
        /// <summary>
        /// The callback writes directly to _chart, which the constructor has already created, so
        /// this works before the template is applied.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
                    nameof(Title), typeof(object),
                    typeof(NoiseViewer),
                    new PropertyMetadata(null,
            (d, e) => ((NoiseViewer)d)._chart.Title = e.NewValue));

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly DependencyProperty TitleStyleProperty = DependencyProperty.Register(nameof(TitleStyle), typeof(Style), typeof(NoiseViewer), new PropertyMetadata(null, (d, e) => ((NoiseViewer)d)._chart.TitleStyle = (Style)e.NewValue));

        public Style TitleStyle
        {
            get { return (Style)GetValue(TitleStyleProperty); }
            set { SetValue(TitleStyleProperty, value); }
        }

        /// <summary>
        /// The legend style that the chart had when the control was initialized, restored when
        /// ShowLegend becomes true again.
        /// </summary>
        private Style _legendStyle;
        private LinearAxis _dependentAxis;
        private Chart _chart;
        /// <summary>
        /// A shared style, built once in the static constructor, that hides the legend and removes
        /// its border. Every instance starts with it.
        /// </summary>
        private static Style _defaultLegendStyle;

        #endregion

        /// <summary>
        /// Gives derived classes, which may override Setup, access to the chart.
        /// </summary>
        protected Chart Chart => _chart;

        static NoiseViewer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NoiseViewer), new FrameworkPropertyMetadata(typeof(NoiseViewer)));

            _defaultLegendStyle = new Style()
            {
                Setters =
                {
                    new Setter() { Property = VisibilityProperty, Value = Visibility.Collapsed},
                    new Setter() { Property = Border.BorderThicknessProperty, Value = new Thickness(0)},
                    new Setter() { Property = Border.BorderBrushProperty, Value = null}
                }
            };
        }

        public NoiseViewer()
        {
            // The chart is built here, not in the template, so it exists for the property
            // callbacks and survives reapplying the template.
            _chart = new Chart();
            _chart.BorderBrush = null;
            _chart.BorderThickness = new Thickness(0);
            _chart.LegendStyle = _defaultLegendStyle;

            // The Y axis range is fixed at 0 to 100 with a step of 10, giving eleven grid lines.
            // Values outside that range are not rescaled.
            this._dependentAxis = new LinearAxis()
            {
                Orientation = AxisOrientation.Y,
                Minimum = 0,
                Maximum = 100,
                Interval = 10,
                ShowGridLines = true
            };
            this._chart.Axes.Add(_dependentAxis);
            // The legend style is captured on Initialized. It is still _defaultLegendStyle at that
            // point unless it was changed during initialization.
            this.Initialized += OnNoiseViewerInitialized;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The chart is moved into the first Border that the helper finds in the template. A
            // template without a Border cannot host the chart.
            UI.WPF.Helper.FindChild<Border>(this).Child = _chart;
        }

        /// <summary>
        /// Clearing the series first keeps repeated calls from stacking series. With a null Noise
        /// the chart is left empty, and the axis keeps any earlier title binding.
        /// </summary>
        protected virtual void Setup()
        {
            this._chart.Series.Clear();
            var noise = this.Noise;

            if (noise != null)
            {
                #region Binding Path Dependent axis (obor závisle proměnné)

                Binding bindingNoiseUnit = new Binding
                {
                    Source = noise,
                    Path = new PropertyPath(nameof(Noise.WeightFilter)),
                    Converter = WeightFilterToNoiseUnitConverter.Instance,
                    Mode = BindingMode.OneWay
                };

                // Because the binding's source is the noise itself, the axis title follows later
                // changes to WeightFilter without another call to Setup.
                this._dependentAxis.SetBinding(DisplayAxis.TitleProperty, bindingNoiseUnit);

                #endregion

                // The series' own legend entry is collapsed, whatever the chart's legend style is.
                var bsData = new ColumnSeries()
                {
                    LegendItemStyle = new Style()
                    {
                        Setters =
                        {
                            new Setter()
                            {
                                Property = VisibilityProperty, Value = Visibility.Collapsed
                            }
                        }
                    },
                    DataPointStyle = this.NoiseDataStyle,
                    ItemsSource = noise.AcousticData.NoiseData,
                    IndependentValueBinding = new Binding() { Path = new PropertyPath(nameof(OctaveData.OctaveBandwidth)) },
                    DependentValueBinding = new Binding() 
                    { 
                        Path = new PropertyPath(nameof(OctaveData.AcousticPower)),
                        Converter = new DelegateConverter(value=>System.Math.Round((double)value,1),null)
                    }

            };

                this._chart.Series.Add(bsData);
            }
        }

        private void OnNoiseViewerInitialized(object sender, EventArgs e)
        {
            this._legendStyle = this._chart.LegendStyle;
        }

        /// <summary>
        /// When true, this restores the style captured at initialization. When false, it uses a new
        /// style that collapses the legend and shrinks it to zero size, so it takes no room in the
        /// chart layout.
        /// </summary>
        private static void OnShowLegendChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var noiseViewer = d as NoiseViewer;

            if ((bool)e.NewValue)
            {
                noiseViewer._chart.LegendStyle = noiseViewer._legendStyle;
            }
            else
            {
                noiseViewer._chart.LegendStyle = new Style()
                {
                    Setters =
                    {
                        new Setter(VisibilityProperty, Visibility.Collapsed),
                        new Setter(WidthProperty, 0.0),
                        new Setter(HeightProperty, 0.0)
                    }
                };
            }
        }

        /// <summary>
        /// Any change of Noise or NoiseDataStyle rebuilds everything through Setup, which derived
        /// classes may override.
        /// </summary>
        private static void OnNoiseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as NoiseViewer).Setup();
        }
    }
}
