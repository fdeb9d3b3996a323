/*
 * Air-side processor for a water cooling coil that leaves all of the flow work to the shared coil
 * routine of the heating air processor. Process reads the state stored on the connection for the
 * context and passes a callback. The callback asks the characteristic for its data and repacks the
 * gradient, water volume flow, water pressure gradient and immediate power as a CoilResult. When
 * there is no characteristic or no data, it returns null. WaterCoolingState and
 * SetWaterCoolingState read and write that state for each context.
 */
#region Using Directives

using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Physics.Flows.Connections;

#endregion

namespace LorsaRa.Physics.Flows.Characteristics.Cooling.Water
{
    /// <summary>
    /// The air side of a water cooler: the air leaves cooler by the characteristic's temperature
    /// gradient, keeping its humidity ratio until it saturates (the rest condenses). The state is
    /// kept on the connection, per context.
    /// </summary>
    public class AirProcessor : FlowProcessor
    {
        #region Fields

        /// <summary>
        /// The default is 1.0, unlike the direct evaporation state, whose default is 0.0.
        /// </summary>
        public static readonly DynamicProperty WaterCoolingStateProperty = DynamicProperty.Register<double>("WaterCoolingState", 1.0);

        private readonly ICharacteristic _characteristic;

        #endregion

        #region Constructors

        public AirProcessor(ICharacteristic characteristic)
        {
            _characteristic = characteristic;
        }

        #endregion

        #region Properties

        public ICharacteristic Characteristic => _characteristic;

        protected override object CharacteristicObject => _characteristic;

        #endregion

        #region Methods

        public static double WaterCoolingState(IHaveDynamicProperties connection, string context)
        {
            return GetState(connection, WaterCoolingStateProperty, context);
        }

        public static void SetWaterCoolingState(IHaveDynamicProperties connection, string context, double state)
        {
            SetState(connection, WaterCoolingStateProperty, context, state);
        }

        public override bool Process(IConnection connection, string context, Flow inputFlow, Flow outputFlow, IList<PropertyValue> propertyValues)
        {
            // The lambda only converts the characteristic's data; the coil routine supplies the
            // state, the air and water flows and the gradient.
            return Heating.Water.AirProcessor.ProcessCoil(connection, context, inputFlow, outputFlow, propertyValues, WaterCoolingState(connection, context),
                (state, air, water, gradient) => _characteristic?.VolumeFlowToTemperatureGradient(state, air, water, gradient) is ICharacteristicData d
                    ? new Heating.Water.AirProcessor.CoilResult(d.TemperatureGradient, d.WaterVolumeFlow, d.WaterPressureGradient, d.ImmediatePower)
                    : null);
        }

        #endregion
    }
}
