namespace LorsaRa.Physics.Flows.Characteristics.Pressure
{
    /// <summary>
    /// A pressure characteristic that depends on the flow speed through the component's face.
    /// </summary>
    public interface IFlowSpeedDependantCharacteristic : ICharacteristic
    {
        /// <summary>
        /// Pressure gradient [Pa] (output minus input) in the state at the flow speed [m/s].
        /// </summary>
        double FlowSpeedToPressureGradient(double state, double flowSpeed);
    }
}
