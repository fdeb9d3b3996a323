#region Using Directives

using LorsaRa.Common.Containments;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Qualities;
using LorsaRa.Common.XML;

#endregion

namespace LorsaRa.Physics.Flows.Characteristics.Pressure
{
    /// <summary>
    /// A pressure characteristic read from a graph of pressure gradient over volume flow, one
    /// curve per state (e.g. per fan speed).
    /// </summary>
    public class VolumeFlowDependantGraphCharacteristic : GraphCharacteristic, IVolumeFlowDependantCharacteristic
    {
        #region Constructors

        public VolumeFlowDependantGraphCharacteristic()
            : this(Common.Qualities.Units.CubicMeterPerHour, SI.Derived.PascalDifference)
        {
        }

        public VolumeFlowDependantGraphCharacteristic(IQuality<double> xAxisQuality, IQuality<double> yAxisQuality)
            : base(xAxisQuality ?? Common.Qualities.Units.CubicMeterPerHour, yAxisQuality ?? SI.Derived.PascalDifference)
        {
        }

        #endregion

        #region Properties

        protected override string YAxisKey => Characteristics.Helper.PressureGradientAxisKey;

        /// <summary>
        /// The volume flows [m³/s] of the graph's X range.
        /// </summary>
        public IContainment<double> Domain => GetDomain(SI.Derived.CubicMeterPerSecond);

        public IContainment<double> ValidStates => GetStates();

        /// <summary>
        /// True when the curve of the highest state raises the pressure in the middle of the
        /// domain, i.e. the characteristic is a fan's.
        /// </summary>
        public bool IsActive
        {
            get
            {
                Interval<double> domain = GetDomain(SI.Derived.CubicMeterPerSecond);
                double middle = double.IsInfinity(domain.ToValue) ? domain.FromValue : 0.5 * (domain.FromValue + domain.ToValue);
                return VolumeFlowToPressureGradient(GetStates().ToValue, middle) > 0.0;
            }
        }

        public IEnumerable<IProperty> AvailableProperties
        {
            get { yield return PageProperty; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// A characteristic in m³/h and Pa with a unit page and no curves.
        /// </summary>
        public static VolumeFlowDependantGraphCharacteristic CreateInitialized()
        {
            var characteristic = new VolumeFlowDependantGraphCharacteristic();
            characteristic.Page = characteristic.CreatePage(1.0, 1.0, 0.0, 0.0);
            return characteristic;
        }

        /// <summary>
        /// The pressure gradient in the state at the volume flow. A fan follows the fan laws: in a
        /// state no curve is given for, each of the nearest given curves is scaled to the state
        /// (flow by the ratio of the states, pressure by its square) and the two are blended.
        /// </summary>
        public double VolumeFlowToPressureGradient(double state, double volumeFlow)
        {
            var states = SplineSetInterpolation?.Items.Select(i => i.Value).Where(v => v > 0.0).OrderBy(v => v).ToList();
            if (states == null || states.Count == 0 || !(state > 0.0) || states.Contains(state) || !IsActive)
            {
                return Evaluate(state, volumeFlow, SI.Derived.CubicMeterPerSecond, SI.Derived.PascalDifference);
            }
            double lower = states.LastOrDefault(v => v < state, states[0]), upper = states.FirstOrDefault(v => v > state, states[^1]);
            double t = upper == lower ? 0.0 : (state - lower) / (upper - lower);
            return (1.0 - t) * ScaledToState(lower, state, volumeFlow) + t * ScaledToState(upper, state, volumeFlow);
        }

        /// <summary>The curve given for <paramref name="given"/> scaled to <paramref name="state"/> by the fan laws.</summary>
        private double ScaledToState(double given, double state, double volumeFlow)
        {
            double ratio = state / given;
            return ratio * ratio * Evaluate(given, volumeFlow / ratio, SI.Derived.CubicMeterPerSecond, SI.Derived.PascalDifference);
        }

        public double FlowToPressureGradient(double state, Flow flow)
        {
            return VolumeFlowToPressureGradient(state, flow.VolumeFlow());
        }

        #endregion

        #region Nested Types

        public new class Activator : GraphCharacteristic.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new VolumeFlowDependantGraphCharacteristic(data.GetPropertyValue<IQuality<double>>(nameof(XAxisQuality), null),
                                                                  data.GetPropertyValue<IQuality<double>>(nameof(YAxisQuality), null));
            }
        }

        #endregion
    }
}
