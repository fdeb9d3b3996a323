/*
 * Electric heater characteristic whose temperature gradient is read from a graph over volume flow.
 * Whenever null is given, the axes default to cubic meters per hour and kelvin difference, and the
 * Activator relies on this when deserialized data lacks a quality. FlowToTemperatureGradient
 * evaluates the graph for a state at the flow's volume flow.
 */
#region Using Directives

using LorsaRa.Common.Containments;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Qualities;
using LorsaRa.Common.XML;

#endregion

namespace LorsaRa.Physics.Flows.Characteristics.Heating.Electric
{
    /// <summary>
    /// An electric heater whose temperature gradient over the volume flow is read from a graph.
    /// </summary>
    public class GraphCharacteristic : Characteristics.GraphCharacteristic, ICharacteristic
    {
        #region Constructors

        public GraphCharacteristic()
            : this(Common.Qualities.Units.CubicMeterPerHour, SI.Derived.KelvinDifference)
        {
        }

        public GraphCharacteristic(IQuality<double> xAxisQuality, IQuality<double> yAxisQuality)
            : base(xAxisQuality ?? Common.Qualities.Units.CubicMeterPerHour, yAxisQuality ?? SI.Derived.KelvinDifference)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The y values are stored under the shared temperature gradient key.
        /// </summary>
        protected override string YAxisKey => Characteristics.Helper.TemperatureGradientAxisKey;

        public IContainment<double> ValidStates => GetStates();

        public IEnumerable<IProperty> AvailableProperties
        {
            // The page property is the only property exposed.
            get { yield return PageProperty; }
        }

        #endregion

        #region Methods

        public double FlowToTemperatureGradient(double state, Flow flow)
        {
            // State 0 gives 0 without reading the graph. Otherwise the volume flow is passed in
            // cubic meters per second and the result is asked for in kelvin difference, whatever
            // units the axes show.
            return state == 0.0 ? 0.0 : Evaluate(state, flow.VolumeFlow(), SI.Derived.CubicMeterPerSecond, SI.Derived.KelvinDifference);
        }

        #endregion

        #region Nested Types

        public new class Activator : Characteristics.GraphCharacteristic.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                // A missing quality comes back as null, and the constructor then uses the default
                // unit for that axis.
                return new GraphCharacteristic(data.GetPropertyValue<IQuality<double>>(nameof(XAxisQuality), null),
                                               data.GetPropertyValue<IQuality<double>>(nameof(YAxisQuality), null));
            }
        }

        #endregion
    }
}
