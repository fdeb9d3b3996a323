namespace LorsaRa.Physics.Noises.Characteristics
{
    /// <summary>
    /// The noise a component emits, depending on its state.
    /// </summary>
    public interface ICharacteristic
    {
        /// <summary>
        /// The sound-power levels in the state.
        /// </summary>
        INoise AcousticData(double state);
    }
}
