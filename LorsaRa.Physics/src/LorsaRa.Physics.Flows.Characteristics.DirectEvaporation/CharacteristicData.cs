namespace LorsaRa.Physics.Flows.Characteristics.DirectEvaporation
{
    /// <summary>
    /// What a direct-expansion coil does at full output; zero when it is off.
    /// </summary>
    public class CharacteristicData : ICharacteristicData
    {
        public double TemperatureGradient { get; set; }

        public double ImmediatePower { get; set; }
    }
}
