namespace LorsaRa.Physics.Flows.Characteristics.Heating.Water
{
    /// <summary>
    /// What a water heater does at an operating point; all zero when it is off.
    /// </summary>
    public class CharacteristicData : ICharacteristicData
    {
        public double TemperatureGradient { get; set; }

        public double ImmediatePower { get; set; }

        public double WaterVolumeFlow { get; set; }

        public double WaterPressureGradient { get; set; }

        public double WaterTempeartureGradient { get; set; }
    }
}
