#region Using Directives

using LorsaRa.Physics.Flows.Characteristics.Pressure;

#endregion

namespace LorsaRa.Physics.Flows.Characteristics.Heating.Water
{
    /// <summary>
    /// A water heater: its air-side pressure loss and what it does to the air and water flows.
    /// </summary>
    public interface ICharacteristic : IVolumeFlowDependantCharacteristic
    {
        /// <summary>
        /// The air temperature gradient, power and water-side data in the state for the air and
        /// water input flows and the water temperature gradient [K] (output minus input; NaN for
        /// the characteristic's own). Null when it cannot be computed.
        /// </summary>
        ICharacteristicData VolumeFlowToTemperatureGradient(double state, Flow airInput, Flow waterInput, double waterTemperatureGradient = double.NaN);
    }
}
