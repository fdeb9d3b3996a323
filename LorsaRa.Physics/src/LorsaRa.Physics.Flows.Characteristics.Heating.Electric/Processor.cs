/*
 * Turns an electric heating characteristic into a temperature rise on a flow. Process reads the
 * heating state kept on the connection under the given context and asks the characteristic for the
 * temperature gradient at that state and input flow. It records that gradient for the context and
 * writes the input temperature plus the gradient to the output flow. Without a characteristic the
 * output is left as it is and the step still succeeds; a NaN gradient fails the step before
 * anything is recorded or written.
 */
#region Using Directives

using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Physics.Flows.Connections;

#endregion

namespace LorsaRa.Physics.Flows.Characteristics.Heating.Electric
{
    /// <summary>
    /// Raises the flow's temperature by the gradient of an electric heating characteristic; the
    /// humidity ratio stays. The state is kept on the connection, per context.
    /// </summary>
    public class Processor : FlowProcessor
    {
        #region Fields

        /// <summary>
        /// Registered with a default of 1.0, so a connection with no state set for a context reads
        /// as 1.0.
        /// </summary>
        public static readonly DynamicProperty ElectricHeatingStateProperty = DynamicProperty.Register<double>("ElectricHeatingState", 1.0);

        private readonly ICharacteristic _characteristic;

        #endregion

        #region Constructors

        public Processor(ICharacteristic characteristic)
        {
            _characteristic = characteristic;
        }

        #endregion

        #region Properties

        public ICharacteristic Characteristic => _characteristic;

        protected override object CharacteristicObject => _characteristic;

        #endregion

        #region Methods

        public static double ElectricHeatingState(IHaveDynamicProperties connection, string context)
        {
            return GetState(connection, ElectricHeatingStateProperty, context);
        }

        public static void SetElectricHeatingState(IHaveDynamicProperties connection, string context, double state)
        {
            SetState(connection, ElectricHeatingStateProperty, context, state);
        }

        public override bool Process(IConnection connection, string context, Flow inputFlow, Flow outputFlow, IList<PropertyValue> propertyValues)
        {
            // No characteristic means no heating: the output flow is left untouched and the step
            // counts as done.
            if (_characteristic == null)
            {
                return true;
            }
            double gradient = _characteristic.FlowToTemperatureGradient(ElectricHeatingState(connection, context), inputFlow);
            // Returning false here leaves both the stored gradient and the output temperature
            // unchanged for this call.
            if (double.IsNaN(gradient))
            {
                return false;
            }
            // Recorded for the context before the output is changed; only the temperature is set
            // here, so other values of the output flow are not touched.
            this.SetTemperatureGradient(context, gradient);
            // For example, an input of 20 °C and a gradient of 5 give an output of 25 °C.
            ChangeTemperature(outputFlow, inputFlow.Temperature() + gradient);
            return true;
        }

        #endregion
    }
}
