namespace LorsaRa.Physics.Flows.Characteristics.HxDiagram
{
    /// <summary>
    /// An h-x (Mollier) diagram of moist air at one atmospheric pressure.
    /// </summary>
    public interface IHxDiagram
    {
        /// <summary>
        /// Total pressure of the air [Pa].
        /// </summary>
        double AtmosphericPressure { get; }

        /// <summary>
        /// Specific enthalpy [J/kg dry air] of air at the temperature [K] and relative humidity [%].
        /// </summary>
        double ComputeEnthalpy(double temperature, double relativeHumidity);

        /// <summary>
        /// Humidity ratio [kg/kg dry air] of air at the temperature [K] and relative humidity [%].
        /// </summary>
        double ComputeHumidityRatio(double temperature, double relativeHumidity);
    }
}
