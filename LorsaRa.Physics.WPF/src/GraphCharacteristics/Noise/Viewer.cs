/*
 * Draws each noise of a characteristic as a column series in a chart that the control builds
 * itself and places inside a Border from its template. The constructor creates the chart once,
 * with a hidden legend and a Y axis fixed at 0 to 120. Every Characteristic change clears all
 * series and adds one per noise, plotting AcousticPower against OctaveBandwidth. The shared Y axis
 * title follows each noise's weighting filter in turn, so the last noise decides it.
 */
using LorsaRa.Physics.Noises.Characteristics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Data;

namespace LorsaRa.Physics.WPF.GraphCharacteristics.Noise;

/// <summary>
/// Represents the viewer of noises in noise characteristics.
/// </summary>
public class Viewer : Control
{
    /// <summary>
    /// Defines the <see cref="Characteristic"/> property.
    /// </summary>
    public static readonly DependencyProperty CharacteristicProperty = DependencyProperty.Register(nameof(Characteristic), typeof(Characteristic), typeof(Viewer), new PropertyMetadata(OnCharacteristicChanged));

    /// <summary>
    /// Gets or sets a <see cref="Noises.Characteristics.Characteristic"/>.
    /// </summary>
    public Characteristic? Characteristic
    {
        get => GetValue(CharacteristicProperty) as Characteristic;
        set => SetValue(CharacteristicProperty, value);
    }

    static Viewer()
    {
        FrameworkPropertyMetadata frameworkPropertyMetadata = new FrameworkPropertyMetadata(typeof(Viewer));
        // Keys the default style on Viewer so the template, which must hold the Border, comes from
        // the theme.
        FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Viewer), frameworkPropertyMetadata);
    }

    public Viewer()
    {
        _chart = new Chart();
        var columnSeries = new ColumnSeries();
        // This first series lasts only until the first Characteristic change, which clears every
        // series.
        columnSeries.SetBinding(ColumnSeries.ItemsSourceProperty, new Binding("Data") { RelativeSource = RelativeSource.TemplatedParent });
        _chart.Series.Add(columnSeries);

        // Collapsing the legend and dropping its border leave the plot area to the columns.
        _chart.LegendStyle = new Style()
        {
            Setters =
            {
                new Setter
                {
                    Property = VisibilityProperty,
                    Value = Visibility.Collapsed
                },
                new Setter
                {
                    Property = Border.BorderThicknessProperty,
                    Value = new Thickness(0),
                },
                new Setter
                {
                    Property = Border.BorderBrushProperty,
                    Value = null,
                },
            }
        };

        // The limits are fixed, so the axis does not rescale to the data; gridlines fall every 20
        // units.
        _dependentAxis = new LinearAxis
        {
            Orientation = AxisOrientation.Y,
            Minimum = 0,
            Maximum = 120,
            Interval = 20,
            ShowGridLines = true,
            Title = "[dB(A)]"
        };
        _chart.Axes.Add(_dependentAxis);
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // Set chart.
        var border = UI.WPF.Helper.FindChild<Border>(this, false);
        // The template is expected to contain a Border; the chart becomes its child and replaces
        // whatever it held.
        border!.Child = _chart;
    }

    private void OnCharacteristicChanged(DependencyPropertyChangedEventArgs e)
    {
        // Clearing first means that a null characteristic, or one with no Noises, leaves an empty
        // chart.
        _chart.Series.Clear();

        if (e.NewValue != null && Characteristic!.Noises != null)
        {
            foreach (var keyValue in Characteristic.Noises)
            {
                var dataSeries = new ColumnSeries()
                {
                };

                // Set dependent axis title.
                switch (keyValue.Value.AcousticData.CorrectionFilterType)
                {
                    case Physics.Noises.WeightFilter.None:
                        _dependentAxis.Title = "[dB]";
                        break;
                    case Physics.Noises.WeightFilter.A:
                        _dependentAxis.Title = "[dB(A)]";
                        break;
                    case Physics.Noises.WeightFilter.B:
                        _dependentAxis.Title = "[dB(B)]";
                        break;
                    case Physics.Noises.WeightFilter.C:
                        _dependentAxis.Title = "[dB(C)]";
                        break;
                    case Physics.Noises.WeightFilter.D:
                        _dependentAxis.Title = "[dB(D)]";
                        break;
                    case Physics.Noises.WeightFilter.Z:
                        _dependentAxis.Title = "[dB(Z)]";
                        break;
                }

                // Setup sereies before it title will inform changing which causes ViewChanged event.
                dataSeries.LegendItemStyle = new Style()
                {
                    Setters =
                    {
                        new Setter
                        {
                            Property = VisibilityProperty,
                            Value = Visibility.Collapsed
                        }
                    }
                };
                // The key is the noise's state, formatted in the current culture; for example, 1.0
                // shows as "1".
                dataSeries.Title = keyValue.Key.ToString();
                dataSeries.ItemsSource = keyValue.Value.AcousticData.NoiseData;

                // These bindings resolve by name on each NoiseData item, so those items need
                // OctaveBandwidth and AcousticPower properties.
                dataSeries.IndependentValueBinding = new Binding("OctaveBandwidth");
                dataSeries.DependentValueBinding = new Binding("AcousticPower");

                // Add to graph.
                _chart.Series.Add(dataSeries);
            }
        }
    }

    /// <summary>
    /// d is always a Viewer or a subclass, since Viewer owns the registered property.
    /// </summary>
    private static void OnCharacteristicChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (d as Viewer)!.OnCharacteristicChanged(e);
    }

    /// <summary>
    /// The chart and axis live as long as the control; only their series and the axis title change.
    /// </summary>
    private Chart _chart;
    private LinearAxis _dependentAxis;
}
