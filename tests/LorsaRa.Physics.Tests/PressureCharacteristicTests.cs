using LorsaRa.Math.Functions.Interpolations;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Physics.Flows.Connections;

namespace LorsaRa.Physics.Tests
{
    public class PressureCharacteristicTests
    {
        /// <summary>
        /// A fan curve drawn in the unit square of a page of 0..3600 m³/h and 0..500 Pa: 500 Pa at
        /// no flow, 400 Pa at 1800 m³/h, none at 3600 m³/h.
        /// </summary>
        private static VolumeFlowDependantGraphCharacteristic Fan()
        {
            var fan = new VolumeFlowDependantGraphCharacteristic();
            fan.Page = fan.CreatePage(3600.0, 500.0, 0.0, 0.0);
            var curve = new LinearSplineInterpolation(new Vector2(0.0, 1.0), new Vector2(0.5, 0.8), new Vector2(1.0, 0.0));
            fan.SplineSetInterpolation.Items.Add(new SplineSetItem(curve, 1.0, null));
            return fan;
        }

        [Fact]
        public void PressureGradient_IsInterpolatedFromTheGraphInSIUnits()
        {
            VolumeFlowDependantGraphCharacteristic fan = Fan();

            // 0.25 m³/s is 900 m³/h, a quarter of the X axis: halfway between 500 Pa and 400 Pa.
            Assert.Equal(450.0, fan.VolumeFlowToPressureGradient(1.0, 0.25), 9);
            Assert.Equal(0.0, fan.VolumeFlowToPressureGradient(1.0, 1.0), 9);
            Assert.True(fan.IsActive);
        }

        [Fact]
        public void OperatingPoint_IsWhereTheFanCurveMeetsTheSystemCurve()
        {
            VolumeFlowDependantGraphCharacteristic fan = Fan();
            // The system needs 200 Pa at 0.5 m³/s, and its loss grows with the square of the flow.
            double x0 = fan.XAxis.GetValue(0.5 * 3600.0);
            double y0 = fan.YAxis.GetValue(200.0);
            var system = FlowConnectionReactor.CreateSystemFunction(x0, y0, fan.XAxis.Function.Evaluate(0.0));

            IList<double> points = fan.SplineSetInterpolation.Evaluate(1.0).Spline.Intersect(system, 0.0, 1.0);

            double volumeFlow = fan.XAxis.GetInverseValue(Assert.Single(points)) / 3600.0;
            // In the unit square: 1.6 x² = 1.6 - 1.6 x, so x = (sqrt 5 - 1) / 2.
            Assert.Equal((System.Math.Sqrt(5.0) - 1.0) / 2.0, volumeFlow, 6);
            Assert.Equal(200.0 * System.Math.Pow(volumeFlow / 0.5, 2.0), fan.VolumeFlowToPressureGradient(1.0, volumeFlow), 4);
            Assert.Null(FlowConnectionReactor.CreateSystemFunction(0.0, y0, 0.0));
        }

        [Fact]
        public void FanInAStateFollowsTheFanLaws_AndTheSystemCurveMeetsItOnlyAtPositiveFlow()
        {
            VolumeFlowDependantGraphCharacteristic fan = Fan();

            // At half speed: half the flow and a quarter of the pressure of the full-speed curve.
            Assert.Equal(0.25 * 450.0, fan.VolumeFlowToPressureGradient(0.5, 0.125), 9);
            Assert.Equal(0.0, fan.VolumeFlowToPressureGradient(0.5, 0.5), 9);

            // Zero flow at 0.3 of the X axis: left of it there is no system pressure to meet.
            var flatFan = new LinearSplineInterpolation(new Vector2(0.0, 0.5), new Vector2(1.0, 0.0));
            var system = FlowConnectionReactor.CreateSystemFunction(0.5, 0.3, 0.3);
            Assert.True(Assert.Single(flatFan.Intersect(system, 0.0, 1.0)) > 0.3);
        }
    }
}
