namespace LorsaRa.Physics.Flows.Characteristics.Heating.Water
{
    /// <summary>
    /// What a water heater does at an operating point.
    /// </summary>
    public interface ICharacteristicData
    {
        /// <summary>Air temperature gradient [K], output minus input.</summary>
        double TemperatureGradient { get; }

        /// <summary>Heat flow into the air [W].</summary>
        double ImmediatePower { get; }

        /// <summary>Water volume flow [m³/s].</summary>
        double WaterVolumeFlow { get; }

        /// <summary>Water-side pressure drop [Pa].</summary>
        double WaterPressureGradient { get; }

        /// <summary>Water temperature gradient [K], output minus input.</summary>
        double WaterTempeartureGradient { get; }
    }
}
