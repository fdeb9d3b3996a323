#region Using Directives

using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Physics.Flows.Connections;

#endregion

namespace LorsaRa.Physics.Flows.Characteristics.Heating.Water
{
    /// <summary>
    /// The water side of a coil: the water leaves with the temperature gradient set on the
    /// processor (<see cref="Characteristics.Helper.SetTemperatureGradient"/>), the volume flow the
    /// air side computed, and its pressure lowered by the water-side pressure drop
    /// (<see cref="Characteristics.Helper.PressureGradient"/>), all per context.
    /// </summary>
    public class WaterProcessor : FlowProcessor
    {
        #region Fields

        /// <summary>
        /// The water volume flow [m³/s] the air side computed, per context.
        /// </summary>
        public static readonly DynamicProperty WaterVolumeFlowProperty = DynamicProperty.Register<double>("WaterVolumeFlow", double.NaN);

        #endregion

        #region Properties

        protected override object CharacteristicObject => null;

        #endregion

        #region Methods

        /// <summary>
        /// Takes the results of the air side in the context; a NaN temperature gradient keeps the
        /// one set.
        /// </summary>
        public void SetResults(string context, double waterVolumeFlow, double pressureDrop, double temperatureGradient = double.NaN)
        {
            SetValueFast(WaterVolumeFlowProperty.ForContext(context), waterVolumeFlow);
            this.SetPressureGradient(context, pressureDrop);
            if (!double.IsNaN(temperatureGradient))
            {
                this.SetTemperatureGradient(context, temperatureGradient);
            }
        }

        public override bool Process(IConnection connection, string context, Flow inputFlow, Flow outputFlow, IList<PropertyValue> propertyValues)
        {
            double temperatureGradient = this.TemperatureGradient(context);
            if (!double.IsNaN(temperatureGradient))
            {
                outputFlow.SetTemperatureFast(inputFlow.Temperature() + temperatureGradient);
            }
            double volumeFlow = Value<double>(WaterVolumeFlowProperty.ForContext(context));
            if (!double.IsNaN(volumeFlow))
            {
                outputFlow.SetValueFast(Flows.Helper.VolumeFlowProperty, volumeFlow);
            }
            outputFlow.SetStaticPressureFast(inputFlow.StaticPressure() - this.PressureGradient(context));
            return true;
        }

        #endregion
    }
}
