namespace LorsaRa.Physics.Flows.Characteristics.Cooling.Water
{
    /// <summary>
    /// What a water cooler does at an operating point; all zero when it is off.
    /// </summary>
    public class CharacteristicData : ICharacteristicData
    {
        public double TemperatureGradient { get; set; }

        public double ImmediatePower { get; set; }

        public double WaterVolumeFlow { get; set; }

        public double WaterPressureGradient { get; set; }
    }
}
