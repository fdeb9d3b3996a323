/*
 * Builds flow intervals from a material interval and a closed range of volume flows. It checks
 * that a flow is contained only while both its volume flow and its temperature are in range. It
 * then intersects two intervals and checks that the ranges are cut and that a bound present in
 * only one interval carries over.
 */
using LorsaRa.Common.Containments;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Intervals;
using LorsaRa.Physics.Materials.Intervals;

namespace LorsaRa.Physics.Tests
{
    public class FlowIntervalTests
    {
        /// <summary>
        /// Holds an empty material interval and the closed range [from, to] of volume flows.
        /// </summary>
        private static FlowInterval VolumeFlows(double from, double to)
        {
            var interval = new FlowInterval(new MaterialInterval());
            interval.Children.Add(Flows.Helper.VolumeFlowProperty.ToFlowContainment(new Interval<double>(from, true, to, true)));
            return interval;
        }

        [Fact]
        public void FlowInterval_ContainsTheFlowsOfItsMaterialAndVolumeFlows_AndIntersects()
        {
            FlowInterval interval = VolumeFlows(0.2, 1.0);
            ((MaterialInterval)interval.MaterialInterval).Children.Add(Materials.Intervals.Helper.ToMaterialContainment(Flows.Helper.TemperatureProperty, new Interval<double>(0.0, true, 313.15, true)));
            var flow = new Flow();
            flow.SetVolumeFlow(0.5);

            Assert.True(interval.Contains(flow));
            flow.SetTemperature(323.15);
            // 323.15 is above the upper temperature bound of 313.15, so containment fails even
            // though the volume flow still fits.
            Assert.False(interval.Contains(flow));

            // [0.2, 1.0] cut with [0.0, 0.8] gives [0.2, 0.8]. The temperature bound exists only
            // in the first interval and is kept.
            IFlowInterval both = interval.Intersects(VolumeFlows(0.0, 0.8));
            IInterval<double> volumeFlows = both.Interval<double>(Flows.Helper.VolumeFlowProperty);
            Assert.Equal((0.2, 0.8), (volumeFlows.FromValue, volumeFlows.ToValue));
            Assert.Equal(313.15, both.Interval<double>(Flows.Helper.TemperatureProperty).ToValue);
        }
    }
}
