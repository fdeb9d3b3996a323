#region Using Directives

using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Physics.Flows.Connections;

#endregion

namespace LorsaRa.Physics.Flows.Characteristics.Heating.Water
{
    /// <summary>
    /// The air side of a water heater: the air leaves warmer by the characteristic's temperature
    /// gradient for the water flow of the heater's water side (the connection of the same owner
    /// that carries a <see cref="WaterProcessor"/>), which takes the water-side results. The
    /// state is kept on the connection, per context.
    /// </summary>
    public class AirProcessor : FlowProcessor
    {
        #region Fields

        public static readonly DynamicProperty WaterHeatingStateProperty = DynamicProperty.Register<double>("WaterHeatingState", 1.0);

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

        public static double WaterHeatingState(IHaveDynamicProperties connection, string context)
        {
            return GetState(connection, WaterHeatingStateProperty, context);
        }

        public static void SetWaterHeatingState(IHaveDynamicProperties connection, string context, double state)
        {
            SetState(connection, WaterHeatingStateProperty, context, state);
        }

        public override bool Process(IConnection connection, string context, Flow inputFlow, Flow outputFlow, IList<PropertyValue> propertyValues)
        {
            return ProcessCoil(connection, context, inputFlow, outputFlow, propertyValues, WaterHeatingState(connection, context),
                               (state, air, water, gradient) => _characteristic?.VolumeFlowToTemperatureGradient(state, air, water, gradient) is ICharacteristicData d
                                   ? new CoilResult(d.TemperatureGradient, d.WaterVolumeFlow, d.WaterPressureGradient, d.ImmediatePower, d.WaterTempeartureGradient)
                                   : null);
        }

        /// <summary>
        /// The result of a coil computation.
        /// </summary>
        internal record CoilResult(double TemperatureGradient, double WaterVolumeFlow, double WaterPressureGradient, double Power, double WaterTemperatureGradient = double.NaN);

        /// <summary>
        /// Runs a coil's air side: finds the water side, computes and changes the air, and hands
        /// the water-side results on; the coil's power goes to the owner's values. Without a water
        /// flow or a result the air passes unchanged.
        /// </summary>
        internal static bool ProcessCoil(IConnection connection, string context, Flow inputFlow, Flow outputFlow, IList<PropertyValue> propertyValues, double state,
                                         Func<double, Flow, Flow, double, CoilResult> compute)
        {
            IConnection waterConnection = FlowConnectionReactor.FindCoupledConnection(connection, c => c.Processor<WaterProcessor>() != null);
            Flow waterInput = waterConnection?.Input.GetFlow(context);
            if (waterInput == null || state == 0.0)
            {
                return true;
            }
            WaterProcessor water = waterConnection.Processor<WaterProcessor>();
            // Until a drop is set, the coil is asked with NaN and works with its own.
            bool dropSet = water.Contains(Characteristics.Helper.TemperatureGradientProperty.ForContext(context));
            CoilResult result = compute(state, inputFlow, waterInput, dropSet ? water.TemperatureGradient(context) : double.NaN);
            if (result == null || double.IsNaN(result.TemperatureGradient))
            {
                return true;
            }
            ChangeTemperature(outputFlow, inputFlow.Temperature() + result.TemperatureGradient);
            water.SetResults(context, result.WaterVolumeFlow, result.WaterPressureGradient, result.WaterTemperatureGradient);
            propertyValues?.Add(new PropertyValue("ImmediateInputPower", result.Power));
            return true;
        }

        #endregion
    }
}
