/*
 * Implements a WPF pressure chart for a project Branch. It draws the branch's pressure
 * characteristic and operating point, and optionally the fan curve, the regulated curve, a
 * regulation line and an ERP limit curve. Assigning Branch copies the branch's values into the
 * viewer, subscribes weakly to its PropertyChanged events and runs one Setup. Later branch changes
 * either update single values or trigger a full redraw. The _skipSetup flag makes CanSetup return
 * false, so a batch of assignments does not cause repeated redraws. A left click moves the
 * branch's operating point to the clicked chart position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Containments;
using LorsaRa.Common.Qualities;
using static LorsaRa.Common.Qualities.SI.Base;
using static LorsaRa.Common.Qualities.SI.Derived;
using LorsaRa.Math.Functions;
using LorsaRa.Math.WPF;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using AlvoNor.Core.Project;

namespace AlvoNor.Core.WPF {
  /// <summary>
  /// Implements IWeakEventListener so that Branch change notifications go through
  /// PropertyChangedEventManager instead of a direct event handler.
  /// </summary>
  public class PressureViewer : LorsaRa.Physics.WPF.GraphCharacteristics.Pressure.Viewer, System.Windows.IWeakEventListener {
    /// <summary>
    /// Every change, including the reset to null on unload, goes through OnBranchChanged, which
    /// moves the subscription and copies values.
    /// </summary>
    public static readonly DependencyProperty BranchProperty =
      DependencyProperty.Register("Branch", typeof(Branch), typeof(PressureViewer),
      new PropertyMetadata(new PropertyChangedCallback(OnBranchChanged))
    );

    /// <summary>
    /// Defaults to false. When true, CanSetup blocks drawing until the control is loaded, and
    /// OnLoaded then runs the deferred Setup.
    /// </summary>
    public static readonly DependencyProperty DeferSetupOnLoadedProperty =
      DependencyProperty.Register("DeferSetupOnLoaded", typeof(bool), typeof(PressureViewer));

    /// <summary>
    /// Has no change callback and is read only inside DoSetup, so toggling it takes effect at the
    /// next Setup.
    /// </summary>
    public static readonly DependencyProperty ShowFanCharacteristicProperty =
      DependencyProperty.Register("ShowFanCharacteristic", typeof(bool), typeof(PressureViewer), new PropertyMetadata(false));

    /// <summary>
    /// Forwarded to FunctionsCanvas.CheckPointsPositions. DoSetup also sets that canvas flag to
    /// true whenever an ERP curve is drawn, whatever this property says.
    /// </summary>
    public static readonly DependencyProperty CheckPointsPositionsProperty =
      DependencyProperty.Register("CheckPointsPositions", typeof(bool), typeof(PressureViewer), new PropertyMetadata(false, new PropertyChangedCallback(OnCheckPointsPositionsChanged)));

    /// <summary>
    /// While true, CanSetup reports false, so several viewer values can be assigned before one
    /// explicit Setup call.
    /// </summary>
    private bool _skipSetup;
    /// <summary>
    /// Backing field of RegulationLine. The line it holds is also an entry in Lines.
    /// </summary>
    private GraphItemLine _regulationLine;

    private static Style _fanPressureCharacteristicStyle;
    private static Style _regulatedCharacteristicStyle;
    private static Style _regulationLineStyle;
    private static Style _defaultFunctionStyle;
    private static Style _minimalPowerStateStyle;
    private static Style _erpLimitStyle;

    /// <summary>
    /// Builds styles that every instance shares. One mouse-over trigger object, which raises stroke
    /// thickness to 3, is attached to the fan, regulated and default function styles. The
    /// regulation-line and ERP styles have no hover effect.
    /// </summary>
    static PressureViewer() {
      DataTrigger trigger = new DataTrigger();
      trigger.Binding = new Binding("IsMouseOver") { RelativeSource = new RelativeSource(RelativeSourceMode.Self) };
      trigger.Value = true;
      {
        trigger.Setters.Add(new Setter(Shape.StrokeThicknessProperty, 3d));
      }

      _fanPressureCharacteristicStyle = new Style(typeof(Path));
      _fanPressureCharacteristicStyle.Setters.Add(new Setter(Shape.StrokeProperty, Brushes.Black));
      _fanPressureCharacteristicStyle.Setters.Add(new Setter(Shape.StrokeThicknessProperty, 1d));
      _fanPressureCharacteristicStyle.Triggers.Add(trigger);

      _regulatedCharacteristicStyle = new Style(typeof(Path));
      _regulatedCharacteristicStyle.Setters.Add(new Setter(Shape.StrokeProperty, Helper.MARComponentBrush));
      _regulatedCharacteristicStyle.Setters.Add(new Setter(Shape.StrokeThicknessProperty, 1d));
      _regulatedCharacteristicStyle.Triggers.Add(trigger);
      
      _regulationLineStyle = new Style(typeof(Path));
      _regulationLineStyle.Setters.Add(new Setter(Shape.StrokeProperty, Helper.MARComponentBrush));
      _regulationLineStyle.Setters.Add(new Setter(Shape.StrokeThicknessProperty, 1.5));
      _regulationLineStyle.Setters.Add(new Setter(Shape.StrokeDashArrayProperty, new DoubleCollection(new double[] { 6, 4 })));

      _defaultFunctionStyle = new Style(typeof(Path));
      _defaultFunctionStyle.Setters.Add(new Setter(Shape.StrokeProperty, Brushes.Blue));
      _defaultFunctionStyle.Setters.Add(new Setter(Shape.StrokeThicknessProperty, 1d));
      
      _minimalPowerStateStyle = new Style(typeof(Path));
      _minimalPowerStateStyle.Setters.Add(new Setter(Shape.StrokeProperty, Brushes.Blue));
      _minimalPowerStateStyle.Setters.Add(new Setter(Shape.StrokeThicknessProperty, 1d));
      _minimalPowerStateStyle.Setters.Add(new Setter(Shape.StrokeDashArrayProperty, new DoubleCollection(new double[] { 4, 6 })));

      _erpLimitStyle = new Style(typeof(Path));
      _erpLimitStyle.Setters.Add(new Setter(Shape.StrokeProperty, Brushes.DarkGoldenrod));
      _erpLimitStyle.Setters.Add(new Setter(Shape.StrokeThicknessProperty, 1d));
      
      _defaultFunctionStyle.Triggers.Add(trigger);
    }

    /// <summary>
    /// Clicks on the functions canvas are routed to OnMouseUp. ClipToBounds keeps curves from
    /// drawing outside the plot area. Point-position checking stays off until an ERP curve is drawn
    /// or CheckPointsPositions is set.
    /// </summary>
    public PressureViewer() {
      this.FunctionStyle = _defaultFunctionStyle;
      this.FunctionsCanvas.Cursor = Cursors.Hand;
      this.FunctionsCanvas.MouseUp += OnMouseUp;
      this.Loaded += OnLoaded;
      this.Unloaded += OnUnloaded;
      this.FunctionsCanvas.ClipToBounds = true;
      this.FunctionsCanvas.CheckPointsPositions = false;
    }
    
    public Branch Branch { 
      get { return this.GetValue(BranchProperty) as Branch; }
      set { this.SetValue(BranchProperty, value); }
    }

    public bool DeferSetupOnLoaded {
      get { return (bool)this.GetValue(DeferSetupOnLoadedProperty); }
      set { this.SetValue(DeferSetupOnLoadedProperty, value); }
    }

    public bool ShowFanCharacteristic {
      get { return (bool)this.GetValue(ShowFanCharacteristicProperty); }
      set { this.SetValue(ShowFanCharacteristicProperty, value); }
    }

    public bool CheckPointsPositions {
      get { return (bool)this.GetValue(CheckPointsPositionsProperty); }
      set { this.SetValue(CheckPointsPositionsProperty, value); }
    }

    /// <summary>
    /// Handles only PropertyChangedEventManager deliveries. Returning false for any other manager
    /// tells WPF the event was not handled.
    /// </summary>
    public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e) {
      if(managerType == typeof(System.ComponentModel.PropertyChangedEventManager)) {
        this.OnBranchPropertyChanged(sender, e as System.ComponentModel.PropertyChangedEventArgs);
        return true;
      }

      return false;
    }

    /// <summary>
    /// The setter keeps Lines in step: it removes the previous line before storing and adding the
    /// new one. Assigning the current instance changes nothing, and assigning null just removes the
    /// old line.
    /// </summary>
    protected LorsaRa.Math.WPF.GraphItemLine RegulationLine {
      get { return _regulationLine; }
      set {
        if(value == _regulationLine) { return; }
        if(_regulationLine != null) {
          this.Lines.Remove(_regulationLine);
        }

        _regulationLine = value;

        if(_regulationLine != null) {
          this.Lines.Add(_regulationLine);
        }
      }
    }

    /// <summary>
    /// Adds two gates in front of the base check: a batch update in progress, or a deferred setup
    /// on a control that is not yet loaded.
    /// </summary>
    protected override bool CanSetup {
      get {
        if(_skipSetup) { return false; }
        if(this.DeferSetupOnLoaded && !this.IsLoaded) { return false; }
        return base.CanSetup;
      }
    }

    /// <summary>
    /// Leaves the control untouched while there is no branch or while the unit is regenerating
    /// branches. With no characteristic the control is hidden rather than drawn empty.
    /// </summary>
    protected override void DoSetup() {
      var branch = this.Branch;
      if(branch == null || branch.UnitData.RegeneratingBranches) { return; }
      if(this.Characteristic == null) { 
        this.Visibility = Visibility.Hidden;
        return; 
      }

      this.Visibility = Visibility.Visible;
      base.DoSetup();
      // base.DoSetup has just placed the points. If the branch output is invalid, the point tagged
      // "OperationPoint" is removed so that no stale operating point is shown.
      if(!branch.OutputIsValid) {
        this.Points.Remove(i => object.Equals(i.Info, "OperationPoint"));
      }

      // Only the first spline whose Value equals 1 is added, through the break. A characteristic
      // with no such item adds nothing.
      if(this.ShowFanCharacteristic && branch.ContainsPassiveComponents) {
        var pressureCharacteristic = branch.FanPressureCharacteristic as LorsaRa.Physics.Flows.Characteristics.IGraphCharacteristic;
        if(pressureCharacteristic != null) {
          // Draw full pressure characteristic
          foreach(var item in pressureCharacteristic.SplineSetInterpolation.Items) {
            if(item.Value == 1) {
              this.FunctionsCanvas.Functions.Add(new GraphItemFunction(item.Spline, AlvoNor.Core.Properties.Resources.FanPressureCharacteristic, _fanPressureCharacteristicStyle));
              break;
            }
          }
        }
      }

      this.EnsureRegulationLine(branch);      // Has to ge done here, since the line depends on the characteristics
      // Draw regulated pressure characteristic
      var characteristic = branch.GetRegulatedPressureCharacteristic(branch.UnitData.CurrentContext) as LorsaRa.Physics.Flows.Characteristics.IGraphCharacteristic;
      // The regulated curve is drawn only when the regulator state in the current context differs
      // from 1. With no regulator, the state falls back to 1 and nothing is drawn. For example, a
      // state of 0.8 draws the curve, while 1.0 does not.
      if(characteristic != null && branch.OutputIsValid) {
        var regulator = branch.FanSpecification == null ? null : branch.FanSpecification.Regulator;
        if((regulator?.Specification.State(branch.UnitData.CurrentContext) ?? 1d) != 1) {
          foreach(var item in characteristic.SplineSetInterpolation.Items) {
            if(item.Value == 1) {
              this.FunctionsCanvas.Functions.Add(new GraphItemFunction(item.Spline, null, _regulatedCharacteristicStyle));
              break;
            }
          }
        }
      }

      // Get ERP-function from original characteristic 
      var erpCharacteristic = this.Branch.OriginalFanPressureCharacteristic as LorsaRa.Physics.Flows.Characteristics.Pressure.VolumeFlowDependantGraphCharacteristic;
      // The ERP curve is built from the original fan characteristic and limited to the branch's
      // Domain and Range. Drawing it switches point-position checking on for the canvas.
      if(erpCharacteristic != null) {
        var erpSpline = AlvoNor.Core.Helper.GetERPLimitSpline(erpCharacteristic, branch.Domain, branch.Range);
        if(erpSpline != null) {
          this.FunctionsCanvas.Functions.Add(new GraphItemFunction(erpSpline, "Limit ERP 2018", _erpLimitStyle));
          this.FunctionsCanvas.CheckPointsPositions = true;
        }
      }
    }

    /// <summary>
    /// Turns a click position in pixels into axis values, converts them to m³/s and Pa, and applies
    /// them to the branch. The Y value is flipped because WPF measures Y downward. For example,
    /// with Y range 0..500 and a height of 200, a click at Y=50 gives 150/200*500 = 375.
    /// </summary>
    protected void SetBranch(Point point) {
      var branch = this.Branch;
      if(branch == null || this.Characteristic == null) { return; }
      var volumeFlow = GetCoordinate(this.AxesCanvas.XAxis.Range, point.X, this.AxesCanvas.ActualWidth);
      var staticPressure = GetCoordinate(this.AxesCanvas.YAxis.Range, this.AxesCanvas.ActualHeight - point.Y, this.AxesCanvas.ActualHeight);

      // Branch.Set can raise several property changes. Each one updates a viewer value, but setup
      // stays blocked until the single Setup in finally.
      _skipSetup = true;
      try {
        branch.Set(LorsaRa.Common.Qualities.Helper.Convert(volumeFlow, this.Characteristic.XAxisQuality,
          CubicMeterPerSecond.Instance), LorsaRa.Common.Qualities.Helper.Convert(staticPressure, this.Characteristic.YAxisQuality,
          PascalDifference.Instance));
      }
      finally {
        // The flag is cleared before Setup, because otherwise CanSetup would reject the redraw.
        // This also overrides the flag that OnMouseUp set.
        _skipSetup = false;
        this.Setup();
      }
    }

    /// <summary>
    /// Value changes are copied into matching viewer properties without a full redraw. Only a
    /// change of a seasonal regulated characteristic re-runs Setup.
    /// </summary>
    private void OnBranchPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
      if(e.PropertyName == "VolumeFlow") {
        this.VolumeFlow = this.Branch.VolumeFlow;
        return;
      }
      if(e.PropertyName == "OutputPressure") {
        this.StaticPressure = this.Branch.OutputPressure;
        return;
      }
      if(e.PropertyName == "ExternPressureLoss") {
        this.RequestedPressureGradient = this.Branch.ExternPressureLoss;
        return;
      }
      if(e.PropertyName == "RequestedVolumeFlow") {
        this.RequestedVolumeFlow = this.Branch.RequestedVolumeFlow;
        return;
      }

      if(e.PropertyName is "WinterRegulatedPressureCharacteristic" or "SummerRegulatedPressureCharacteristic") {
        this.Setup();
        return;
      }

      // Matching is by substring, so any property name that contains RevolutionControlType
      // rebuilds the regulation line.
      if(e.PropertyName != null && e.PropertyName.Contains("RevolutionControlType")) {
        this.EnsureRegulationLine(this.Branch);
      }
    }

    /// <summary>
    /// A constant-volume-flow regulator gets a line at a fixed X, the branch volume flow. A
    /// constant-pressure regulator gets a line at a fixed Y, the output pressure. Each value is
    /// converted to the axis quality and then passed through the characteristic axis's GetValue.
    /// Any other control type, a failed lookup, no regulator or an invalid output falls through and
    /// removes the line.
    /// </summary>
    private void EnsureRegulationLine(Branch branch) {
      var regulator = branch.FanSpecification == null ? null : branch.FanSpecification.Regulator;
      if(regulator != null && branch.OutputIsValid) {
        var control = Products.Helper.RevolutionControl.Error;
        if(Products.Helper.TryGetFanRevolutionControl(regulator, ref control)) {
          switch(control) {
            case Products.Helper.RevolutionControl.ConstantVolumeFlow: {
                var volumeFlow = LorsaRa.Common.Qualities.Helper.Convert(branch.VolumeFlow, CubicMeterPerSecond.Instance, this.Characteristic.XAxisQuality);
                volumeFlow = (branch.GetPressureCharacteristic(branch.UnitData.CurrentContext) as LorsaRa.Physics.Flows.Characteristics.IGraphCharacteristic).XAxis.GetValue(volumeFlow);
                this.RegulationLine = new GraphItemLine(new Point(volumeFlow, 0), new Point(volumeFlow, 1)) {
                  Style = _regulationLineStyle
                };

                return;
              }
            case Products.Helper.RevolutionControl.ConstantPressure: {
                var pressure = LorsaRa.Common.Qualities.Helper.Convert(branch.OutputPressure, PascalDifference.Instance, this.Characteristic.YAxisQuality);
                pressure = (branch.GetPressureCharacteristic(branch.UnitData.CurrentContext) as LorsaRa.Physics.Flows.Characteristics.IGraphCharacteristic).YAxis.GetValue(pressure);
                this.RegulationLine = new GraphItemLine(new Point(0, pressure), new Point(1, pressure)) {
                  Style = _regulationLineStyle
                };

                return;
              }
          }
        }
      }

      this.RegulationLine = null;
    }

    /// <summary>
    /// The context menu is cleared on every mouse-up, before the button check. Only the left button
    /// moves the operating point, using the position relative to the canvas that raised the event.
    /// </summary>
    private void OnMouseUp(object sender, MouseButtonEventArgs e) {
      this.FunctionsCanvas.ContextMenu = null;
      if(e.ChangedButton != MouseButton.Left) { return; }
      try {
        _skipSetup = true;
        this.SetBranch(e.GetPosition(sender as System.Windows.IInputElement));
      }
      finally {
        _skipSetup = false;
      }
    }

    private void OnLoaded(object sender, System.Windows.RoutedEventArgs e) {
      // A bound Branch cleared on unload is read from its source again.
      BindingOperations.GetBindingExpression(this, BranchProperty)?.UpdateTarget();
      // Setup is needed here because CanSetup refused to draw before the control was loaded while
      // deferral was on.
      if(this.DeferSetupOnLoaded) {
        this.Setup();
      }
    }

    private void OnUnloaded(object sender, RoutedEventArgs e) {
      // Clearing Branch on unload unsubscribes from the branch's change events; the flag stops the
      // value resets from running setups on a control that is no longer shown. SetCurrentValue
      // keeps a binding of Branch, which OnLoaded reads again.
      _skipSetup = true;
      this.SetCurrentValue(BranchProperty, null);
      _skipSetup = false;
    }

    /// <summary>
    /// Moves the weak subscription from the old branch to the new one. An empty property name means
    /// the viewer hears about every property. Values and the characteristic are assigned under
    /// _skipSetup, followed by exactly one Setup.
    /// </summary>
    private static void OnBranchChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      var viewer = d as PressureViewer;

      var branch = e.OldValue as Branch;
      if(branch != null) {
        System.ComponentModel.PropertyChangedEventManager.RemoveListener(branch, viewer, string.Empty);
      }

      branch = e.NewValue as Branch;
      if(branch != null) {
        // PathIncrement is set to 3 each time a non-null branch is assigned.
        viewer.FunctionsCanvas.PathIncrement = 3;
        viewer._skipSetup = true;
        viewer.VolumeFlow = branch.VolumeFlow;
        viewer.RequestedVolumeFlow = branch.RequestedVolumeFlow;
        viewer.StaticPressure = branch.OutputPressure;
        viewer.RequestedPressureGradient = branch.ExternPressureLoss;

        System.ComponentModel.PropertyChangedEventManager.AddListener(branch, viewer, string.Empty);
        viewer.Characteristic = branch.GetPressureCharacteristic(branch.UnitData.CurrentContext) as LorsaRa.Physics.Flows.Characteristics.IGraphCharacteristic;

        viewer._skipSetup = false;
        viewer.Setup();
      }
      else {
        // When Branch is cleared, the four values are reset to 0 and no Setup follows. The
        // previous Characteristic stays assigned.
        viewer._skipSetup = true;
        viewer.VolumeFlow = 0;
        viewer.StaticPressure = 0;
        viewer.RequestedPressureGradient = 0;
        viewer.RequestedVolumeFlow = 0;
        viewer._skipSetup = false;
      }
    }

    /// <summary>
    /// Maps a pixel offset linearly onto an axis interval, so size must be nonzero. For example, a
    /// range of 0..10 with value 30 and size 120 gives 0 + 30/120*10 = 2.5.
    /// </summary>
    private static double GetCoordinate(IInterval<double> range, double value, double size) {
      return range.FromValue + value / size * (range.ToValue - range.FromValue);
    }

    private static void OnCheckPointsPositionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      var value = e.NewValue;
      // Only a boolean new value is applied to the canvas flag. Any other value leaves the canvas
      // unchanged.
      if (value is bool b) {
        (d as PressureViewer).FunctionsCanvas.CheckPointsPositions = b;
      }
    }
  }
}
