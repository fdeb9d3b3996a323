/*
 * Plots an IGraphCharacteristic as curves on a stack of canvases: an axes canvas that a new Graphs
 * already holds, plus a points canvas and a functions canvas added by this control. A change to
 * Characteristic, to State or to the control's size calls Setup. Setup runs only once the control
 * has a non-zero size. It rebuilds the function list inside deferred item creation, sets axis
 * labels, ranges and grid steps, and then recreates the items on each canvas. The Graphs is placed
 * into the template's "_border" element, and PointsOverFunctions decides which overlay canvas is
 * stacked after the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using LorsaRa.Math;
using LorsaRa.Math.Functions.Interpolations;
using LorsaRa.Math.WPF;
using LorsaRa.Physics.Flows.Characteristics;
using LorsaRa.UI.WPF;
using LorsaRa.Common.Qualities;
using LorsaRa.Common;
using LorsaRa.Common.Containments;
using LorsaRa.Common.Collections;

namespace LorsaRa.Physics.WPF.GraphCharacteristics;

public class Viewer : Control
{
    public static readonly DependencyProperty CharacteristicProperty = DependencyProperty.Register("Characteristic", typeof(IGraphCharacteristic), typeof(Viewer),
        new FrameworkPropertyMetadata(OnCharacteristicChanged));

    public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(double), typeof(Viewer),
        new PropertyMetadata(1d, OnStateChanged));
        
    /// <summary>
    /// The lambda runs once, so every Viewer that keeps the default shares one Style. It draws a
    /// blue 1.5 stroke that grows to 2.5 while the mouse is over the path.
    /// </summary>
    public static readonly DependencyProperty FunctionStyleProperty = DependencyProperty.Register("FunctionStyle", typeof(Style), typeof(Viewer), new PropertyMetadata(new Func<Style>(() =>
    {
        var style = new Style(typeof(Path));
        style.Setters.Add(new Setter(Path.StrokeProperty, Brushes.Blue));
        style.Setters.Add(new Setter(Path.StrokeThicknessProperty, 1.5));
        var trigger1 = new DataTrigger { Binding = new Binding("IsMouseOver") { RelativeSource = new RelativeSource(RelativeSourceMode.Self) }, Value = true };
        trigger1.Setters.Add(new Setter(Path.StrokeThicknessProperty, 2.5));

        style.Triggers.Add(trigger1);
        return style;
    })()));

    public static readonly DependencyProperty PointsOverFunctionsProperty = DependencyProperty.Register("PointsOverFunctions", typeof(bool), typeof(Viewer), 
        new FrameworkPropertyMetadata(OnPointsOverFunctionsChanged));

    private GraphCanvasFunctions _functions;
    private GraphCanvasPoints _points;
    private GraphCanvasAxes _axes;
    private Graphs _graphs;
    /// <summary>
    /// Reversed, so GetLinearStep tries the largest step first, from 100000 down to 0.1.
    /// </summary>
    private static IEnumerable<double> _steps = new double[] { 0.1, 0.2, 0.5, 1, 2, 5, 10, 20, 50, 100, 200, 500, 1000, 2000, 5000, 10000, 50000, 100000 }.Reverse<double>();

    static Viewer()
    {
        FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Viewer), new FrameworkPropertyMetadata(typeof(Viewer)));
    }

    public Viewer()
    {
        MinWidth = 50;
        MinHeight = 50;
        ClipToBounds = true;

        _graphs = new Graphs();
        _points = new GraphCanvasPoints();
        _functions = new GraphCanvasFunctions();
        _points.Background = Brushes.Transparent;
        _functions.Background = Brushes.Transparent;
        // First() throws unless the new Graphs already contains an axes canvas.
        _axes = _graphs.Canvases.OfType<GraphCanvasAxes>().First();

        _graphs.Canvases.Add(_points);
        _graphs.Canvases.Add(_functions);

        _axes.XTextTemplate = LorsaRa.UI.WPF.Helper.FindDataTemplate(typeof(Viewer), "XTextTemplate");
        _axes.YTextTemplate = LorsaRa.UI.WPF.Helper.FindDataTemplate(typeof(Viewer), "YTextTemplate");
        
        // Keeps the functions canvas style in step with later changes to FunctionStyle.
        FunctionsCanvas.SetBinding(GraphCanvasFunctions.FunctionStyleProperty, new Binding("FunctionStyle") { Source = this });

        SizeChanged += new SizeChangedEventHandler(OnSizeChanged);
    }

    public Style FunctionStyle
    {
        set { SetValue(FunctionStyleProperty, value); }
        get { return GetValue(FunctionStyleProperty) as Style; }
    }
    
    public IGraphCharacteristic Characteristic
    {
        set { SetValue(CharacteristicProperty, value); }
        get { return GetValue(CharacteristicProperty) as IGraphCharacteristic; }
    }

    public double State
    {
        set { SetValue(StateProperty, value); }
        get { return (double)GetValue(StateProperty); }
    }
    
    public bool PointsOverFunctions
    {
        set { SetValue(PointsOverFunctionsProperty, value); }
        get { return (bool)GetValue(PointsOverFunctionsProperty); }
    }

    /// <summary>
    /// Lines, Points and Functions hand out the canvases' own lists rather than copies. DoSetup
    /// clears Functions on every call, so functions added from outside are lost at the next Setup.
    /// </summary>
    public IList<GraphItemLine> Lines
    {
        get { return _axes.Lines; }
    }

    public IList<GraphItemPoint> Points
    {
        get { return _points.Points; }
    }

    public IList<GraphItemFunction> Functions
    {
        get { return _functions.Functions; }
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        (LorsaRa.UI.WPF.Helper.FindChild(this, "_border", null, true) as Border).Child = _graphs;
    }

    protected GraphCanvasFunctions FunctionsCanvas
    {
        get { return _functions; }
    }

    protected GraphCanvasAxes AxesCanvas
    {
        get { return _axes; }
    }

    protected GraphCanvasPoints PointsCanvas
    {
        get { return _points; }
    }

    protected virtual bool CanSetup
    {
        get
        {
            // Keeps Setup from running before the canvases exist or while the control has no size,
            // which would also make the step calculation divide by a zero size.
            return _functions != null && ActualHeight != 0 && ActualWidth != 0;
        }
    }

    protected Graphs Graphs
    {
        get { return _graphs; }
    }

    protected void Setup()
    {
        if (CanSetup)
        {
            // The three deferral scopes are nested and closed before the explicit CreateItems
            // calls, so the items are built after DoSetup has set both functions and axes.
            using (AxesCanvas.DeferCreateItems())
                using (FunctionsCanvas.DeferCreateItems())
                    using (PointsCanvas.DeferCreateItems())
                        DoSetup();
            AxesCanvas.CreateItems();
            FunctionsCanvas.CreateItems();
            FunctionsCanvas.CreateItems();
            PointsCanvas.CreateItems();
        }
    }

    protected virtual void DoSetup()
    {
        _functions.Functions.Clear();
        var characteristic = Characteristic;
        // Hidden rather than Collapsed, so the control keeps its layout space while it has nothing
        // to show.
        if (characteristic == null || characteristic.SplineSetInterpolation == null || characteristic.SplineSetInterpolation.Items.Count == 0)
        {
            Visibility = Visibility.Hidden;
            return;
        }
        Visibility = Visibility.Visible;
        // State 0 plots every spline of the set. Any other State plots only the item whose Value
        // equals it exactly. With the default State of 1 and no item valued 1, no curve is drawn,
        // but the axes are still set.
        if (State == 0)
        {
            foreach (var i in characteristic.SplineSetInterpolation.Items)
                _functions.Functions.Add(new GraphItemFunction(i.Spline, characteristic.Name, FunctionStyle));
        }
        else
        {
            var i = characteristic.SplineSetInterpolation.Items.FirstOrDefault(i => i.Value == State);
            if (i != null)
                _functions.Functions.Add(new GraphItemFunction(i.Spline, characteristic.Name, FunctionStyle));
        }

        // The functions canvas gets fixed 0 to 1 axes on both sides, independent of the
        // characteristic's own axes.
        Axis functionsCanvasXAxis = new Axis(null, new Interval<double>(0, true, 1, true));
        Axis functionsCanvasYAxis = new Axis(null, new Interval<double>(0, true, 1, true));
        _axes.XText = new Tuple<string, IQuality>(characteristic.XAxisName, characteristic.XAxisQuality);
        _axes.YText = new Tuple<string, IQuality>(characteristic.YAxisName, characteristic.YAxisQuality);
        // SetAxisSteps reads its ranges from _axes, so the steps match these axes only when _axes
        // is the canvas at index 0.
        Graphs.Canvases[0].XAxis = characteristic.XAxis;
        Graphs.Canvases[0].YAxis = characteristic.YAxis;
        SetAxisSteps();
        _functions.XAxis = functionsCanvasXAxis;
        _functions.YAxis = functionsCanvasYAxis;
    }

    /// <summary>
    /// Steps are computed only for linear axes: either no Function, or a SplineInterpolation with
    /// exactly two points. Otherwise the step stays 0, and the lines canvases keep their existing
    /// XCount and XStep. The targets are about 150 px per x step and 70 px per y step.
    /// </summary>
    private void SetAxisSteps()
    {
        double xStep = 0, yStep = 0;
        if (_axes.XAxis.Function == null)
        {
            xStep = GetLinearStep(_axes.XAxis.Range, ActualWidth, 150);
        }
        else if (_axes.XAxis.Function is SplineInterpolation && (_axes.XAxis.Function as SplineInterpolation).Points.Count == 2)
        {
            xStep = GetLinearStep(_axes.XAxis.Range, ActualWidth, 150);
        }
        if (_axes.YAxis.Function == null)
        {
            yStep = GetLinearStep(_axes.YAxis.Range, ActualHeight, 70);
        }
        else if (_axes.YAxis.Function is SplineInterpolation && (_axes.YAxis.Function as SplineInterpolation).Points.Count == 2)
        {
            yStep = GetLinearStep(_axes.YAxis.Range, ActualHeight, 70);
        }
        foreach (var canvas in Graphs.Canvases.OfType<GraphCanvasLines>())
        {
            if (xStep > 0)
            {
                // The count is cleared to 0 before the computed step is applied.
                canvas.XCount = 0;
                canvas.XStep = xStep;
            }
            if (yStep > 0)
            {
                canvas.YCount = 0;
                canvas.YStep = yStep;
            }
        }
    }

    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        Setup();
    }

    /// <summary>
    /// Divides the range length by the number of minStep-sized slots in size. Values above 50 are
    /// passed through CeilingToMultiple with 50. The result is the largest entry of _steps that
    /// does not exceed this value. Example: range length 10, size 300, minStep 150 gives 10 / 2 =
    /// 5, which is not above 50, so 5 is returned. A value below 0.1 matches no entry and is
    /// returned unchanged.
    /// </summary>
    private static double GetLinearStep(IInterval<double> range, double size, double minStep)
    {
        var min = range.Length() / (size / minStep);
        if (min > 50)
            min = LorsaRa.Common.Helper.CeilingToMultiple(min, 50);
        foreach (var i in _steps)
        {
            if (min >= i)
                return i;
        }
        return min;
    }

    private static void OnCharacteristicChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (d as Viewer).Setup();
    }

    private static void OnStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (d as Viewer).Setup();
    }

    /// <summary>
    /// Both overlay canvases are removed and added back in a new order. True adds the points canvas
    /// after the functions canvas, and false does the reverse. This callback does not run Setup.
    /// </summary>
    private static void OnPointsOverFunctionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        Viewer viewer = d as Viewer;
        viewer._graphs.Canvases.Remove(viewer.PointsCanvas);
        viewer._graphs.Canvases.Remove(viewer.FunctionsCanvas);

        if ((bool)e.NewValue)
        {
            viewer._graphs.Canvases.Add(viewer.FunctionsCanvas);
            viewer._graphs.Canvases.Add(viewer.PointsCanvas);
        }
        else
        {
            viewer._graphs.Canvases.Add(viewer.PointsCanvas);
            viewer._graphs.Canvases.Add(viewer.FunctionsCanvas);
        }
    }
}
