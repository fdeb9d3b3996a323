/*
 * Computes moist-air enthalpy and humidity ratio from temperature and relative humidity through
 * the shared formulas. The atmospheric pressure is fixed at construction and used in both.
 */
namespace LorsaRa.Physics.Flows.Characteristics.HxDiagram
{
    /// <summary>
    /// The h-x relations of moist air computed from their formulas (see
    /// <see cref="Flows.Helper"/>).
    /// </summary>
    public class FormulaHxDiagram : IHxDiagram
    {
        #region Constructors

        public FormulaHxDiagram(double atmosphericPressure)
        {
            AtmosphericPressure = atmosphericPressure;
        }

        #endregion

        #region Properties

        public double AtmosphericPressure { get; }

        #endregion

        #region Methods

        public double ComputeEnthalpy(double temperature, double relativeHumidity)
        {
            // Derives the humidity ratio first and feeds it, with the same pressure, into the
            // enthalpy formula, so both results rest on one state.
            return temperature.EnthalpyOf1kgMoistAir(ComputeHumidityRatio(temperature, relativeHumidity), AtmosphericPressure);
        }

        public double ComputeHumidityRatio(double temperature, double relativeHumidity)
        {
            return relativeHumidity.HumidityRatioOfMoistAir(AtmosphericPressure, temperature);
        }

        #endregion
    }
}
