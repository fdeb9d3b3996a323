#region Using Directives

using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;

#endregion

namespace LorsaRa.Physics.Flows.Connections
{
    /// <summary>
    /// Base of the processors: a processor keeps its results per context in its dynamic
    /// properties.
    /// </summary>
    public abstract class FlowProcessor : DynamicProperties, IFlowProcessor
    {
        #region Properties

        object IFlowProcessor.Characteristic => CharacteristicObject;

        /// <summary>
        /// The characteristic the processor evaluates, or null.
        /// </summary>
        protected abstract object CharacteristicObject { get; }

        #endregion

        #region Methods

        public abstract bool Process(IConnection connection, string context, Flow inputFlow, Flow outputFlow, IList<PropertyValue> propertyValues);

        /// <summary>
        /// Reads a state kept on <paramref name="owner"/> under <paramref name="property"/> in the
        /// context.
        /// </summary>
        protected static double GetState(IHaveDynamicProperties owner, DynamicProperty property, string context)
        {
            return owner == null ? 0.0 : owner.DP.Value<double>(property.ForContext(context));
        }

        /// <summary>
        /// Keeps a state on <paramref name="owner"/> under <paramref name="property"/> in the
        /// context.
        /// </summary>
        protected static void SetState(IHaveDynamicProperties owner, DynamicProperty property, string context, double state)
        {
            owner.DP.SetValue(property.ForContext(context), state);
        }

        /// <summary>
        /// Sets the temperature of <paramref name="flow"/>, keeping its humidity ratio: the
        /// relative humidity follows the new temperature, limited to 100 %.
        /// </summary>
        protected static void ChangeTemperature(Flow flow, double temperature)
        {
            double pressure = Flows.Helper.StandardAtmosphericPressure + flow.StaticPressure();
            double relativeHumidity = Flows.Helper.RelativeHumidityAfterTemperatureChange(flow.RelativeHumidity(), flow.Temperature(), temperature, pressure);
            flow.SetTemperatureFast(temperature);
            flow.SetRelativeHumidityFast(relativeHumidity);
        }

        #endregion
    }
}
