/*
 * Air-side processor for a direct evaporation coil. Process reads the state stored for the context
 * and finds the coupled refrigerant connection by its flow connection tag. It then asks the
 * characteristic for the gradient at that state, with the air input and the refrigerant input. The
 * gradient and the immediate power are scaled by the magnitude of the state. The gradient is
 * recorded for the context and added to the input temperature to give the output temperature.
 * Whenever something is missing, the method returns true without touching the output flow.
 */
#region Using Directives

using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Physics.Flows.Connections;

#endregion

namespace LorsaRa.Physics.Flows.Characteristics.DirectEvaporation
{
    /// <summary>
    /// The air side of a direct-expansion coil: in the state s the air changes by |s| times the
    /// full-output gradient for the refrigerant flow of the coil (the connection of the same owner
    /// tagged <see cref="Flows.Helper.DirectEvaporationConditionTag"/>). The state is kept on the
    /// connection, per context.
    /// </summary>
    public class Processor : FlowProcessor
    {
        #region Fields

        /// <summary>
        /// The default is 0.0, so a coil stays off until a state is set.
        /// </summary>
        public static readonly DynamicProperty DirectEvaporationStateProperty = DynamicProperty.Register<double>("DirectEvaporationState", 0.0);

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

        public static double DirectEvaporationState(IHaveDynamicProperties connection, string context)
        {
            return GetState(connection, DirectEvaporationStateProperty, context);
        }

        public static void SetDirectEvaporationState(IHaveDynamicProperties connection, string context, double state)
        {
            SetState(connection, DirectEvaporationStateProperty, context, state);
        }

        public override bool Process(IConnection connection, string context, Flow inputFlow, Flow outputFlow, IList<PropertyValue> propertyValues)
        {
            double state = DirectEvaporationState(connection, context);
            // A zero state, or no characteristic, means there is nothing to change; this exit,
            // like every exit below, returns true.
            if (_characteristic == null || state == 0.0)
            {
                return true;
            }
            IConnection liquidConnection = FlowConnectionReactor.FindCoupledConnection(connection, c => c.FlowConnectionTag() == Flows.Helper.DirectEvaporationConditionTag);
            Flow liquidInput = liquidConnection?.Input.GetFlow(context);
            if (liquidInput == null)
            {
                return true;
            }
            ICharacteristicData data = _characteristic.VolumeFlowToTemperatureGradient(state, inputFlow, liquidInput);
            if (data == null || double.IsNaN(data.TemperatureGradient))
            {
                return true;
            }
            // Abs means the sign of the state does not flip the gradient: states 0.5 and -0.5 with
            // a characteristic gradient of -8 K both give -4 K.
            double gradient = System.Math.Abs(state) * data.TemperatureGradient;
            // The gradient is stored for the context before the output temperature changes.
            this.SetTemperatureGradient(context, gradient);
            ChangeTemperature(outputFlow, inputFlow.Temperature() + gradient);
            // The power is scaled the same way; a null list simply receives nothing.
            propertyValues?.Add(new PropertyValue("ImmediateInputPower", System.Math.Abs(state) * data.ImmediatePower));
            return true;
        }

        #endregion
    }
}
