/*
 * Plots a recuperation characteristic as a curve of efficiency over volume flow. It can also draw
 * a requested point, with a parabola through the origin and dashed red guide lines, and an actual
 * operating point with dashed blue guide lines. OnApplyTemplate finds the template's
 * GraphCanvasFunctions and its GraphCanvasAxes canvas, then draws for the first time. After that,
 * a change to any of the five dependency properties redraws through SetupCharacteristic, but only
 * once the control is loaded. Each redraw clears the curves and guide lines before adding them
 * again, so they do not pile up.
 */
namespace LorsaRa.Physics.WPF.GraphCharacteristics.Efficiency
{
    using System.Windows;
    using System.Windows.Media;
    using System.Linq;

    using Common;
    using Common.Qualities;
    using Common.Collections;
    using Common.WPF;

    using Math.Functions;
    using Math.Functions.Interpolations;
    using Math.WPF;
    using Math.LinearAlgebra;

    using Physics.Flows.Characteristics;
    using Physics.Flows.Characteristics.Recuperation;

    using UI.WPF;

    public class Viewer : System.Windows.Controls.Control
    {
        #region Fields

        /// <summary>
        /// Supplies the plotted spline, the axis definitions and the axis qualities that the
        /// requested and actual values are converted into.
        /// </summary>
        public static readonly DependencyProperty CharacteristicProperty = DependencyProperty.Register("Characteristic", typeof(Physics.Flows.Characteristics.Recuperation.GraphCharacteristic), typeof(Viewer), new PropertyMetadata(OnPropertyChanged));

        /// <summary>
        /// The four double properties share one change callback and one coercion. A value of 0.0 in
        /// either member of a pair means that pair's point is not drawn.
        /// </summary>
        public static readonly DependencyProperty RequestedVolumeFlowProperty = DependencyProperty.Register("RequestedVolumeFlow", typeof(double), typeof(Viewer), new PropertyMetadata(0.0, OnPropertyChanged, CoerceValue));

        public static readonly DependencyProperty RequestedEfficiencyProperty = DependencyProperty.Register("RequestedEfficiency", typeof(double), typeof(Viewer), new PropertyMetadata(0.0, OnPropertyChanged, CoerceValue));

        public static readonly DependencyProperty VolumeFlowProperty = DependencyProperty.Register("VolumeFlow", typeof(double), typeof(Viewer), new PropertyMetadata(0.0, OnPropertyChanged, CoerceValue));

        public static readonly DependencyProperty EfficiencyProperty = DependencyProperty.Register("Efficiency", typeof(double), typeof(Viewer), new PropertyMetadata(0.0, OnPropertyChanged, CoerceValue));

        /// <summary>
        /// Assigned in OnApplyTemplate and used by every redraw, so drawing cannot happen before
        /// the template is applied.
        /// </summary>
        private GraphCanvasFunctions _functions;

        /// <summary>
        /// The first GraphCanvasAxes among the graph's canvases. It holds the dashed guide lines
        /// and the axis labels.
        /// </summary>
        private GraphCanvasAxes _axes;

        #endregion

        #region Constructors

        static Viewer()
        {
            // Points the control at a theme style keyed by its own type, which must supply the
            // template that OnApplyTemplate searches.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Viewer), new FrameworkPropertyMetadata(typeof(Viewer)));
        }

        public Viewer()
        {
            // Stops curves that run past the axis range from painting outside the control.
            ClipToBounds = true;
        }

        #endregion

        #region Properties

        public Physics.Flows.Characteristics.Recuperation.GraphCharacteristic Characteristic
        {
            get
            {
                return (Physics.Flows.Characteristics.Recuperation.GraphCharacteristic)GetValue(CharacteristicProperty);
            }
            set
            {
                SetValue(CharacteristicProperty, value);
            }
        }

        public double RequestedVolumeFlow
        {
            get
            {
                return (double)GetValue(RequestedVolumeFlowProperty);
            }
            set
            {
                SetValue(RequestedVolumeFlowProperty, value);
            }
        }

        public double RequestedEfficiency
        {
            get
            {
                return (double)GetValue(RequestedEfficiencyProperty);
            }
            set
            {
                SetValue(RequestedEfficiencyProperty, value);
            }
        }

        public double VolumeFlow
        {
            get
            {
                return (double)GetValue(VolumeFlowProperty);
            }
            set
            {
                SetValue(VolumeFlowProperty, value);
            }
        }

        public double Efficiency
        {
            get
            {
                return (double)GetValue(EfficiencyProperty);
            }
            set
            {
                SetValue(EfficiencyProperty, value);
            }
        }

        #endregion

        #region Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must contain a GraphCanvasFunctions whose graph has a GraphCanvasAxes
            // canvas, because First() below throws on an empty match.
            _functions = this.FindChild<GraphCanvasFunctions>(false);

            _axes = _functions.Graphs.Canvases.Where(i => i is GraphCanvasAxes).First() as GraphCanvasAxes;
            // Carries the control's minimum size over to the axes canvas, so the plot area is
            // never smaller than the control's own minimum.
            _axes.MinHeight = MinHeight;
            _axes.MinWidth = MinWidth;

            Style functionStyle = new Style(typeof(System.Windows.Shapes.Path));
            functionStyle.Setters.Add(new Setter(System.Windows.Shapes.Shape.StrokeProperty, System.Windows.Media.Brushes.Blue));
            functionStyle.Setters.Add(new Setter(System.Windows.Shapes.Shape.StrokeThicknessProperty, 2.0));
            _functions.FunctionStyle = functionStyle;

            // Changes made before loading were skipped by OnPropertyChanged, so this first draw
            // picks up whatever values are set at this point.
            SetupCharacteristic();
        }

        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Viewer recuperationEfficiency = d as Viewer;
            // Before loading, the template parts may not have been looked up yet. This call is
            // skipped, and OnApplyTemplate draws instead.
            if (recuperationEfficiency.IsLoaded == false)
                return;

            if (e.Property == CharacteristicProperty ||
                e.Property == RequestedEfficiencyProperty ||
                e.Property == RequestedVolumeFlowProperty ||
                e.Property == VolumeFlowProperty ||
                e.Property == EfficiencyProperty)
            {
                recuperationEfficiency.SetupCharacteristic();
            }
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            if ((value is double) == false)
                throw new System.InvalidOperationException();

            double dValue = (double)value;
            // Checks that the value is at least 0.0, so negative flows or efficiencies are not
            // stored. All four properties report the same argument name.
            dValue.ValidateArgument(0.0, ComparisonOperators.GreaterOrEquals, "RequestedValue");
            return dValue;
        }

        private void AddEfficiencyLossFunction()
        {
            // Only lines are cleared here. The parabola is removed by the Functions.Clear in
            // SetupCharacteristic, which must run before this method.
            _axes.Lines.Clear();

            Style lineStyle = new Style(typeof(System.Windows.Shapes.Path));
            lineStyle.Setters.Add(new Setter(System.Windows.Shapes.Shape.StrokeProperty, System.Windows.Media.Brushes.Red));
            lineStyle.Setters.Add(new Setter(System.Windows.Shapes.Shape.StrokeDashArrayProperty, new DoubleCollection(new double[] { 7.0, 5.0 })));

            Style functionStyle = new Style(typeof(System.Windows.Shapes.Path));
            functionStyle.Setters.Add(new Setter(System.Windows.Shapes.Shape.StrokeProperty, System.Windows.Media.Brushes.Red));

            Style pointStyle = new Style(typeof(System.Windows.Shapes.Path));
            pointStyle.Setters.Add(new Setter(System.Windows.Shapes.Shape.StrokeProperty, System.Windows.Media.Brushes.Blue));
            pointStyle.Setters.Add(new Setter(System.Windows.Shapes.Shape.StrokeDashArrayProperty, new DoubleCollection(new double[] { 7.0, 5.0 })));

            // Both requested values are needed to place the point. A zero flow would also make the
            // coefficient below divide by zero.
            if (RequestedEfficiency != 0.0 && RequestedVolumeFlow != 0.0)
            {
                // Converts from cubic meters per second and effectivity into the characteristic's
                // axis qualities, so the point lands in the plotted units.
                var pointCutOff = new Vector2(RequestedVolumeFlow.Convert(SI.Derived.CubicMeterPerSecond, Characteristic.XAxisQuality), RequestedEfficiency.Convert(SI.Derived.Effectivity, Characteristic.YAxisQuality));
                // The coefficient X2 / X1² makes a curve a·x² pass through the requested point.
                // For example, the point (2, 0.8) gives 0.8 / 4 = 0.2, and 0.2 · 2² = 0.8.
                IFunction1<double, double> eky = new Polynomial(0.0, 0.0, pointCutOff.X2 / (pointCutOff.X1 * pointCutOff.X1));

                _functions.Functions.Add(new GraphItemFunction(eky, null, functionStyle));

                // Draws a vertical guide up from the x-axis to the point. The next line draws a
                // horizontal guide in from the y-axis.
                _axes.Lines.Add(new GraphItemLine(new Point(pointCutOff.X1, 0.0), new Point(pointCutOff.X1, pointCutOff.X2), null, lineStyle));
                _axes.Lines.Add(new GraphItemLine(new Point(0.0, pointCutOff.X2), new Point(pointCutOff.X1, pointCutOff.X2), null, lineStyle));
            }

            // The actual operating point gets the same pair of guides in blue, but no curve.
            if (Efficiency != 0.0 && VolumeFlow != 0.0)
            {
                var point = new Vector2(VolumeFlow.Convert(SI.Derived.CubicMeterPerSecond, Characteristic.XAxisQuality), Efficiency.Convert(SI.Derived.Effectivity, Characteristic.YAxisQuality));

                _axes.Lines.Add(new GraphItemLine(new Point(point.X1, 0.0), new Point(point.X1, point.X2), null, pointStyle));
                _axes.Lines.Add(new GraphItemLine(new Point(0.0, point.X2), new Point(point.X1, point.X2), null, pointStyle));
            }
        }

        private void SetupCharacteristic()
        {
            // Clearing first keeps repeated redraws from stacking copies of the spline and the
            // parabola.
            _functions.Functions.Clear();
            var characteristic = Characteristic;

            SplineSetItem characteristicElement = null;
            // Only the first item of the spline set is plotted; any further items are ignored.
            if (characteristic != null)
                characteristicElement = Characteristic.VolumeFlowToEffectivities.Items.FirstOrDefault();

            if (characteristicElement == null)
            {
                // With no characteristic or no spline, the control is hidden and keeps its layout
                // space. The curves were already cleared above.
                Visibility = System.Windows.Visibility.Hidden;
                return;
            }

            Visibility = System.Windows.Visibility.Visible;

            SplineInterpolation function = characteristicElement.Spline;
            _functions.Functions.Add(new GraphItemFunction(function));

            // set x/y-axe.(quality and unit for labeling)
            _axes.XAxis = Characteristic.XAxis;
            _axes.YAxis = Characteristic.YAxis;
            // Builds a label such as "Q [m3/h] ", with a trailing space, from a localized resource
            // name and the axis quality's shortcut.
            _axes.XText = AxisText(ResourceValue<string>.GetValue("VolumeFlow_Name"), Characteristic.XAxisQuality.Shortcut);
            _axes.YText = AxisText(ResourceValue<string>.GetValue("Efficiency_Name"), Characteristic.YAxisQuality.Shortcut);

            // Gives the function canvas the same axes as the axes canvas, so curves and guide
            // lines share one scale.
            _functions.XAxis = Characteristic.XAxis;
            _functions.YAxis = Characteristic.YAxis;

            // Runs last because it relies on the cleared function list and needs the
            // characteristic's axis qualities for unit conversion.
            AddEfficiencyLossFunction();
        }

        private static string AxisText(string name, string unit)
        {
            return name + " [" + unit + "] ";
        }

        #endregion
    }
}
