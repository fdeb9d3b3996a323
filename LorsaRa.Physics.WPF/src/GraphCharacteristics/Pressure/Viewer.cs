/*
 * Extends the base characteristic graph with three items: an operation point at (VolumeFlow,
 * StaticPressure), a requested point at (RequestedVolumeFlow, RequestedPressureGradient), and a
 * system curve through the requested point. The curve is drawn only when ShowSystemFunction is set
 * and the characteristic is a GraphCharacteristic. Each listed property change calls Setup.
 * DoSetup then removes the items it added last time from the base Lines, Points and Functions,
 * converts the SI inputs into the characteristic's axis units, builds new items and adds them. The
 * _addedItems list records what this class placed there, so other entries in those collections are
 * left alone.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using LorsaRa.Common.Qualities;

namespace LorsaRa.Physics.WPF.GraphCharacteristics.Pressure;

/// <summary>
/// Represents the pressure graph viewer for flow characteristics.
/// </summary>
public class Viewer : GraphCharacteristics.Viewer
{
    /// <summary>
    /// All four coordinates default to 0, so both points start at zero flow and zero pressure.
    /// </summary>
    public static readonly DependencyProperty VolumeFlowProperty = DependencyProperty.Register(nameof(VolumeFlow), typeof(double), typeof(Viewer), new PropertyMetadata(0.0, OnPropertyChanged));

    public static readonly DependencyProperty StaticPressureProperty = DependencyProperty.Register(nameof(StaticPressure), typeof(double), typeof(Viewer), new PropertyMetadata(0.0, OnPropertyChanged));

    public static readonly DependencyProperty RequestedVolumeFlowProperty = DependencyProperty.Register(nameof(RequestedVolumeFlow), typeof(double), typeof(Viewer), new PropertyMetadata(0.0, OnPropertyChanged));

    public static readonly DependencyProperty RequestedPressureGradientProperty = DependencyProperty.Register(nameof(RequestedPressureGradient), typeof(double), typeof(Viewer), new PropertyMetadata(0.0, OnPropertyChanged));

    /// <summary>
    /// Defaults to true, so the system curve is drawn whenever the characteristic qualifies.
    /// </summary>
    public static readonly DependencyProperty ShowSystemFunctionProperty = DependencyProperty.Register(nameof(ShowSystemFunction), typeof(bool), typeof(Viewer), new PropertyMetadata(true, OnPropertyChanged));

    public static readonly DependencyProperty LinesStyleProperty = DependencyProperty.Register(nameof(LinesStyle), typeof(Style), typeof(Viewer), new(new Style(typeof(Path))
    {
        Setters =
        {
            new Setter(Shape.StrokeProperty, Brushes.Green),
            new Setter(Shape.StrokeThicknessProperty, 1.5),
            new Setter(Shape.StrokeDashArrayProperty, new DoubleCollection(new double[] { 4, 4 }))
        },
        Triggers =
        {
            new DataTrigger(){Binding = new Binding(){Path = new PropertyPath("IsMouseOver"), RelativeSource = RelativeSource.Self}, Value = true, Setters =
            {
                new Setter(Shape.StrokeThicknessProperty, 2.5)
            }}
        }
    }));
    
    /// <summary>
    /// The default is one Style, created at registration and shared by every viewer that sets none:
    /// a red curve that thickens to 2.5 under the mouse.
    /// </summary>
    public static readonly DependencyProperty PolynomialStyleProperty = DependencyProperty.Register(nameof(PolynomialStyle), typeof(Style), typeof(Viewer), new(new Style(typeof(Path))
    {
        Setters =
        {
            new Setter(Shape.StrokeProperty, Brushes.Red),
        },
        Triggers =
        {
            new DataTrigger(){Binding = new Binding(){Path = new PropertyPath("IsMouseOver"), RelativeSource = RelativeSource.Self}, Value = true, Setters =
            {
                new Setter(Shape.StrokeThicknessProperty, 2.5)
            }}
        }
    }));
    
    /// <summary>
    /// A filled circle of radius 3 centred on the Path origin, which grows to radius 5 while the
    /// mouse is over it.
    /// </summary>
    public static readonly DependencyProperty OperationPointStyleProperty = DependencyProperty.Register(nameof(OperationPointStyle), typeof(Style), typeof(Viewer), new(new Style(typeof(Path))
    {
        Setters =
        {
            new Setter(Shape.StrokeProperty, Brushes.Firebrick),
            new Setter(Shape.FillProperty, Brushes.Firebrick),
            new Setter(Path.DataProperty, new EllipseGeometry(new Point(0, 0), 3, 3)),
        },
        Triggers =
        {
            new DataTrigger(){Binding = new Binding(){Path = new PropertyPath("IsMouseOver"), RelativeSource = RelativeSource.Self}, Value = true, Setters =
            {
                new Setter(Path.DataProperty, new EllipseGeometry(new Point(0, 0), 5, 5)),
            }}
        }
    }));

    /// <summary>
    /// Same size and hover growth as the operation point, but the transparent fill leaves a ring,
    /// which sets the requested point apart from the filled operation point.
    /// </summary>
    public static readonly DependencyProperty RequestedPointStyleProperty = DependencyProperty.Register(nameof(RequestedPointStyle), typeof(Style), typeof(Viewer), new(new Style(typeof(Path))
    {
        Setters =
        {
            new Setter(Shape.StrokeProperty, Brushes.Firebrick),
            new Setter(Shape.StrokeThicknessProperty, 1.0),
            new Setter(Shape.FillProperty, Brushes.Transparent),
            new Setter(Path.DataProperty, new EllipseGeometry(new Point(0, 0), 3, 3)),
        },
        Triggers =
        {
            new DataTrigger(){Binding = new Binding(){Path = new PropertyPath("IsMouseOver"), RelativeSource = RelativeSource.Self}, Value = true, Setters =
            {
                new Setter(Path.DataProperty, new EllipseGeometry(new Point(0, 0), 5, 5)),
            }}
        }
    }));

    /// <summary>
    /// Defines whether the viewer should find the intersection with a given characteristic.
    /// </summary>
    public static readonly DependencyProperty IntersectWithCharacteristicProperty = DependencyProperty.Register(nameof(IntersectWithCharacteristic), typeof(bool), typeof(Viewer), new PropertyMetadata(false, OnPropertyChanged));

    /// <summary>
    /// Holds exactly the items added by the last full DoSetup; it is emptied after they are removed
    /// and refilled before new items are added.
    /// </summary>
    private List<Math.WPF.GraphItem> _addedItems = new();

    /// <summary>
    /// Gets or sets a current volume flow.
    /// </summary>
    public double VolumeFlow
    {
        get => (double)GetValue(VolumeFlowProperty);
        set => SetValue(VolumeFlowProperty, value);
    }

    /// <summary>
    /// Gets or sets a current static pressure.
    /// </summary>
    public double StaticPressure
    {
        get => (double)GetValue(StaticPressureProperty);
        set => SetValue(StaticPressureProperty, value);
    }

    /// <summary>
    /// Gets or sets a requested volume flow.
    /// </summary>
    public double RequestedVolumeFlow
    {
        get => (double)GetValue(RequestedVolumeFlowProperty);
        set => SetValue(RequestedVolumeFlowProperty, value);
    }

    /// <summary>
    /// Gets or sets a requested pressure gradient.
    /// </summary>
    public double RequestedPressureGradient
    {
        get => (double)GetValue(RequestedPressureGradientProperty);
        set => SetValue(RequestedPressureGradientProperty, value);
    }

    /// <summary>
    /// Gets or sets requested pressure transient lines style.
    /// </summary>
    public Style? LinesStyle
    {
        get => GetValue(LinesStyleProperty) as Style;
        set => SetValue(LinesStyleProperty, value);
    }

    /// <summary>
    /// Gets or sets requested pressure transient point style.
    /// </summary>
    public Style? RequestedPointStyle
    {
        get => GetValue(RequestedPointStyleProperty) as Style;
        set => SetValue(RequestedPointStyleProperty, value);
    }

    /// <summary>
    /// Gets or sets the current operation pressure transient point style.
    /// </summary>
    public Style? OperationPointStyle
    {
        get => GetValue(OperationPointStyleProperty) as Style;
        set => SetValue(OperationPointStyleProperty, value);
    }

    /// <summary>
    /// Gets or sets the style of the system function graph.
    /// </summary>
    public Style? PolynomialStyle
    {
        get => GetValue(PolynomialStyleProperty) as Style;
        set => SetValue(PolynomialStyleProperty, value);
    }

    /// <summary>
    /// Gets or sets whether the viewer should find the intersection with a given characteristic.
    /// </summary>
    public bool IntersectWithCharacteristic
    {
        get => (bool)GetValue(IntersectWithCharacteristicProperty);
        set => SetValue(IntersectWithCharacteristicProperty, value);
    }

    /// <summary>
    /// Gets or sets whether the system pressure should be added to the graph.
    /// </summary>
    public bool ShowSystemFunction
    {
        get => (bool)GetValue(ShowSystemFunctionProperty);
        set => SetValue(ShowSystemFunctionProperty, value);
    }

    protected override void DoSetup()
    {
        // The base setup runs before this class touches Lines, Points and Functions.
        base.DoSetup();

        // Nothing to do.
        if (AxesCanvas == null)
        {
            // Returning here skips the removal, so items from an earlier run stay in the
            // collections and in _addedItems until a later call finds an AxesCanvas.
            return;
        }

        // Clear old content.
        foreach (var item in _addedItems)
        {
            // The type dispatch mirrors the add loop below, so each added item is removed from the
            // same collection it went into.
            if (item is Math.WPF.GraphItemLine itemLine)
            {
                Lines.Remove(itemLine); 
            }
            else if (item is Math.WPF.GraphItemPoint itemPoint)
            {
                Points.Remove(itemPoint);
            }
            else if (item is Math.WPF.GraphItemFunction itemFunction)
            {
                Functions.Remove(itemFunction);
            }
        }

        _addedItems.Clear();

        // Return if characteristic is missing.
        var characteristic = Characteristic;
        if (characteristic == null)
        {
            // The old items are already gone, so clearing the characteristic leaves no points and
            // no curve.
            return;
        }

        // Define points manually.
        var operationPoint = new Math.LinearAlgebra.Vector2(VolumeFlow.Convert<double>(Common.Qualities.SI.Derived.CubicMeterPerSecond, Characteristic.XAxisQuality), StaticPressure.Convert<double>(Common.Qualities.SI.Derived.PascalDifference, Characteristic.YAxisQuality));
        // Both points are converted from the SI units into the characteristic's axis qualities so
        // they share its scale. Example: 0.5 m³/s would become 1800 if the X axis quality were
        // m³/h.
        var requestedPoint = new Math.LinearAlgebra.Vector2(RequestedVolumeFlow.Convert<double>(Common.Qualities.SI.Derived.CubicMeterPerSecond, Characteristic.XAxisQuality), RequestedPressureGradient.Convert<double>(Common.Qualities.SI.Derived.PascalDifference, Characteristic.YAxisQuality));

        // Points enter _addedItems before the optional curve; the strings name each item.
        _addedItems.Add(new Math.WPF.GraphItemPoint(new Point(operationPoint.X1, operationPoint.X2), "OperationPoint", OperationPointStyle));
        _addedItems.Add(new Math.WPF.GraphItemPoint(new Point(requestedPoint.X1, requestedPoint.X2), "RequestedPoint", RequestedPointStyle));

        // Setup system pressure.
        if (ShowSystemFunction == true)
        {
            // The requested point's coordinates, already in axis units, define the system curve; a
            // characteristic that is not a GraphCharacteristic gets no system curve.
            var systemFunctionShape = characteristic is Physics.Flows.Characteristics.GraphCharacteristic graphCharacteristic ? CreateSystemFunction(graphCharacteristic, requestedPoint.X1, requestedPoint.X2) : null;
            // No curve is added when CreateSystemFunction yields null.
            if (systemFunctionShape != null)
            {
                _addedItems.Add(systemFunctionShape);
            }
        }

        // Add new content.
        foreach (var item in _addedItems)
        {
            // Adds each new item to the collection of its type, matching the removal loop above.
            if (item is Math.WPF.GraphItemLine itemLine)
            {
                Lines.Add(itemLine);
            }
            else if (item is Math.WPF.GraphItemPoint itemPoint)
            {
                Points.Add(itemPoint);
            }
            else if (item is Math.WPF.GraphItemFunction itemFunction)
            {
                Functions.Add(itemFunction);
            }
        }
    }

    protected virtual void OnVolumeFlowChanged(double oldValue, double newValue)
    {      
    }

    /// <summary>
    /// Only these properties trigger a rebuild; the style properties are not listed, so changing
    /// them shows up only on the next rebuild caused by another property.
    /// </summary>
    protected virtual void OnDependecyPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
        // Each matching change calls Setup once, so setting VolumeFlow and then StaticPressure
        // runs two rebuilds.
        if (e.Property == CharacteristicProperty || e.Property == RequestedVolumeFlowProperty || e.Property == RequestedPressureGradientProperty || e.Property == VolumeFlowProperty || e.Property == StaticPressureProperty || e.Property == StateProperty || e.Property == IntersectWithCharacteristicProperty || e.Property == ShowSystemFunctionProperty)
        {
            Setup();
        }
    }

    /// <summary>
    /// Takes the requested point in axis units and maps both coordinates through the axes'
    /// GetValue. It passes them, with a static pressure value, to
    /// FlowConnectionReactor.CreateSystemFunction. A returned function is wrapped with the
    /// "SystemFunction" resource label and the PolynomialStyle current at this call; otherwise the
    /// result is null.
    /// </summary>
    private Math.WPF.GraphItemFunction? CreateSystemFunction(Physics.Flows.Characteristics.GraphCharacteristic characteristic, double volumeFlow, double pressure)
    {
        // Set various values.
        var staticPressure = characteristic.XAxis.Function.Evaluate(0);
        volumeFlow = characteristic.XAxis.GetValue(volumeFlow);
        pressure = characteristic.YAxis.GetValue(pressure);

        // Create function if possible.
        var function = Physics.Flows.Connections.FlowConnectionReactor.CreateSystemFunction(volumeFlow, pressure, staticPressure);
        if (function != null)
        {
            return new Math.WPF.GraphItemFunction(function, Common.Collections.ResourceValue<string>.GetValue("SystemFunction"), PolynomialStyle);
        }
        return null;
    }

    /// <summary>
    /// d is always a Viewer or a subclass, since Viewer owns every property registered with this
    /// callback.
    /// </summary>
    private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (d as Viewer)!.OnDependecyPropertyChanged(e);
    }
}
