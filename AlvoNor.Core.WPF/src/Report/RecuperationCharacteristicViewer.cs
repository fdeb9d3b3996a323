/*
 * Draws a recuperation characteristic chart and marks two operating points on it: winter in blue,
 * then summer in red. Both flows are given in cubic metres per second. Each point takes its
 * effectivity from the characteristic's curve at that flow, and its X position is converted into
 * the units of the chart's X axis. The points are added only when the characteristic is a
 * GraphCharacteristic and Tag holds a UnitData.
 */
using LorsaRa.Common.Collections;
using static LorsaRa.Common.Qualities.SI.Derived;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.WPF;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Recuperation;
using LorsaRa.Physics.WPF.GraphCharacteristics;
using LorsaRa.UI.WPF;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace AlvoNor.Core.WPF.Report
{
    public class RecuperationCharacteristicViewer : Viewer
    {
        #region SummerVolumeFlow property
        /// <summary>
        /// This value is read only during DoSetup and has no change callback. A new value appears
        /// only after the viewer is set up again.
        /// </summary>
        public static readonly DependencyProperty SummerVolumeFlowProperty = DependencyProperty.Register("SummerVolumeFlow", typeof(double), typeof(RecuperationCharacteristicViewer));

        public double SummerVolumeFlow
        {
            get { return (double)GetValue(SummerVolumeFlowProperty); }
            set { SetValue(SummerVolumeFlowProperty, value); }
        }
        #endregion

        #region WinterVolumeFlow property
        public static readonly DependencyProperty WinterVolumeFlowProperty = DependencyProperty.Register("WinterVolumeFlow", typeof(double), typeof(RecuperationCharacteristicViewer));

        public double WinterVolumeFlow
        {
            get { return (double)GetValue(WinterVolumeFlowProperty); }
            set { SetValue(WinterVolumeFlowProperty, value); }
        }
        #endregion


        /// <summary>
        /// Both point styles are static, so every viewer draws the same 3-unit-radius red and blue
        /// dots.
        /// </summary>
        private static Style _summerPointStyle = new Style(typeof(Path)) { Setters = { 
            new Setter(Shape.StrokeProperty, Brushes.Red),
            new Setter(Shape.FillProperty, Brushes.Red),
            new Setter(Path.DataProperty, new EllipseGeometry() { RadiusX = 3, RadiusY = 3 }) } };

        private static Style _winterPointStyle = new Style(typeof(Path)) { Setters = {
            new Setter(Shape.StrokeProperty, Brushes.Blue),
            new Setter(Shape.FillProperty, Brushes.Blue),
            new Setter(Path.DataProperty, new EllipseGeometry() { RadiusX = 3, RadiusY = 3 }) } };

        public RecuperationCharacteristicViewer()
        {
            // Enabled together with a black 1.5-thick curve style so the coloured dots stand out
            // against the curve.
            PointsOverFunctions = true;
            FunctionStyle = new Style(typeof(Path)) { Setters = {
            new Setter(Shape.StrokeProperty, Brushes.Black),
            new Setter(Shape.StrokeThicknessProperty, 1.5) } };
        }

        /// <summary>
        /// base.DoSetup draws the characteristic first, and the two points are added after it. If
        /// either type check fails, the chart shows only the base content.
        /// </summary>
        protected override void DoSetup()
        {
            base.DoSetup();
            if (Characteristic is GraphCharacteristic gc && Tag is AlvoNor.Core.Project.UnitData unitData)
            {
                // One Flow object is reused for both points and given a new volume flow before
                // each evaluation.
                Flow flow = new Flow();
                double vf = WinterVolumeFlow;
                LorsaRa.Physics.Flows.Helper.SetVolumeFlow(flow, vf);
                // The same flow is passed as both flow arguments. The function this call returns
                // is evaluated at the volume flow to read the effectivity.
                double eff = gc.VolumeFlowToEffectivity(1, flow, flow).Evaluate(vf);
                // The effectivity is used as is for Y. Only X is converted from cubic metres per
                // second into the characteristic's X-axis quality.
                Vector2 v = new Vector2(LorsaRa.Common.Qualities.Helper.Convert(vf, CubicMeterPerSecond, Characteristic.XAxisQuality), eff);
                double cvf = gc.XAxis.GetValue(vf);
                double ceff = gc.YAxis.GetValue(eff);
                Points.Add(new GraphItemPoint(v) { Style = _winterPointStyle });

                // Repeats the winter steps for the summer flow. Because it is added second, the
                // red summer point comes after the blue one in Points.
                vf = SummerVolumeFlow;
                LorsaRa.Physics.Flows.Helper.SetVolumeFlow(flow, vf);
                eff = gc.VolumeFlowToEffectivity(1, flow, flow).Evaluate(vf);
                v = new Vector2(LorsaRa.Common.Qualities.Helper.Convert(vf, CubicMeterPerSecond, Characteristic.XAxisQuality), eff);
                cvf = gc.XAxis.GetValue(vf);
                ceff = gc.YAxis.GetValue(eff);
                Points.Add(new GraphItemPoint(v) { Style = _summerPointStyle });
            }
        }
    }
}
