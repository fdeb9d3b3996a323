namespace LorsaRa.Physics.Flows.Characteristics.Pressure
{
    /// <summary>
    /// A pressure characteristic that depends on the volume flow only.
    /// </summary>
    public interface IVolumeFlowDependantCharacteristic : ICharacteristic
    {
        /// <summary>
        /// Pressure gradient [Pa] (output minus input) in the state at the volume flow [m³/s].
        /// </summary>
        double VolumeFlowToPressureGradient(double state, double volumeFlow);
    }
}
