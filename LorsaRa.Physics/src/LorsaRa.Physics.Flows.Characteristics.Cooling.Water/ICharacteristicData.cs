namespace LorsaRa.Physics.Flows.Characteristics.Cooling.Water
{
    /// <summary>
    /// What a water cooler does at an operating point.
    /// </summary>
    public interface ICharacteristicData
    {
        /// <summary>Air temperature gradient [K], output minus input (negative).</summary>
        double TemperatureGradient { get; }

        /// <summary>Heat flow out of the air [W].</summary>
        double ImmediatePower { get; }

        /// <summary>Water volume flow [m³/s].</summary>
        double WaterVolumeFlow { get; }

        /// <summary>Water-side pressure drop [Pa].</summary>
        double WaterPressureGradient { get; }
    }
}
