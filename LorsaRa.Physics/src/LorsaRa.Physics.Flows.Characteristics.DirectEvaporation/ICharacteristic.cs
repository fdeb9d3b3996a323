#region Using Directives

using LorsaRa.Physics.Flows.Characteristics.Pressure;

#endregion

namespace LorsaRa.Physics.Flows.Characteristics.DirectEvaporation
{
    /// <summary>
    /// A direct-expansion coil: its air-side pressure loss and the temperature change it gives the
    /// air, evaporating (state below 0, cooling) or condensing (state above 0, heating).
    /// </summary>
    public interface ICharacteristic : IVolumeFlowDependantCharacteristic
    {
        /// <summary>
        /// The air temperature gradient and power at full output in the mode of the state's sign,
        /// for the air and refrigerant input flows; empty data for state 0, null when it cannot be
        /// computed.
        /// </summary>
        ICharacteristicData VolumeFlowToTemperatureGradient(double state, Flow airInput, Flow liquidInput);
    }
}
