#region Using Directives

using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Physics.Flows.Connections;

#endregion

namespace LorsaRa.Physics.Flows.Characteristics.Pressure
{
    /// <summary>
    /// Adds the pressure gradient of a pressure characteristic to the static pressure of the flow.
    /// The state is kept on the connection, per context.
    /// </summary>
    public class Processor : FlowProcessor
    {
        #region Fields

        /// <summary>
        /// The pressure state of a connection (e.g. a fan's speed step or a damper's opening).
        /// </summary>
        public static readonly DynamicProperty PressureStateProperty = DynamicProperty.Register<double>("PressureState", 1.0);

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

        public static double PressureState(IHaveDynamicProperties connection, string context)
        {
            return GetState(connection, PressureStateProperty, context);
        }

        public static void SetPressureState(IHaveDynamicProperties connection, string context, double state)
        {
            SetState(connection, PressureStateProperty, context, state);
        }

        public override bool Process(IConnection connection, string context, Flow inputFlow, Flow outputFlow, IList<PropertyValue> propertyValues)
        {
            if (_characteristic == null)
            {
                return true;
            }
            double gradient = _characteristic.FlowToPressureGradient(PressureState(connection, context), inputFlow);
            if (double.IsNaN(gradient))
            {
                return false;
            }
            this.SetPressureGradient(context, gradient);
            outputFlow.SetStaticPressureFast(inputFlow.StaticPressure() + gradient);
            return true;
        }

        #endregion
    }
}
