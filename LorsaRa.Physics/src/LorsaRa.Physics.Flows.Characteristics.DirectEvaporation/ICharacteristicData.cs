namespace LorsaRa.Physics.Flows.Characteristics.DirectEvaporation
{
    /// <summary>
    /// What a direct-expansion coil does at full output.
    /// </summary>
    public interface ICharacteristicData
    {
        /// <summary>Air temperature gradient [K], output minus input.</summary>
        double TemperatureGradient { get; }

        /// <summary>Heat flow [W].</summary>
        double ImmediatePower { get; }
    }
}
