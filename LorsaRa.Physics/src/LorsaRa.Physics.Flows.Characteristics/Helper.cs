#region Using Directives

using LorsaRa.Common.Collections;

#endregion

namespace LorsaRa.Physics.Flows.Characteristics
{
    /// <summary>
    /// Keys of the graphs of characteristics, the per-context results processors keep, and the
    /// heat-flow formulas of air treatment.
    /// </summary>
    public static class Helper
    {
        #region Constants

        /// <summary>Key of the pressure-gradient axis and curves of a pressure graph.</summary>
        public const string PressureGradientAxisKey = "PressureGradient";

        /// <summary>Key of the power axis and curves of a fan graph.</summary>
        public const string PowerAxisKey = "Power";

        /// <summary>Key of the temperature-gradient axis and curves of a heater graph.</summary>
        public const string TemperatureGradientAxisKey = "TemperatureGradient";

        /// <summary>Key of the effectivity axis and curves of a recuperator graph.</summary>
        public const string EffectivityAxisKey = "Effectivity";

        #endregion

        #region Properties

        /// <summary>
        /// Pressure gradient [Pa] a processor computed, per context.
        /// </summary>
        public static readonly DynamicProperty PressureGradientProperty = DynamicProperty.Register<double>("PressureGradient", 0.0);

        /// <summary>
        /// Temperature gradient [K] (output minus input) of a processor, per context; 0 while none
        /// is set: a unit reads a new coil's water temperatures as equal (no drop) and then gives
        /// it the first pair its product offers (AlvoNor.Core WaterHeaterData, WaterCoolerData). A coil is
        /// asked with NaN (its own drop) until one is set.
        /// </summary>
        public static readonly DynamicProperty TemperatureGradientProperty = DynamicProperty.Register<double>("TemperatureGradient", 0.0);

        #endregion

        #region Methods

        public static double PressureGradient(this DynamicProperties processor, string context)
        {
            return processor.Value<double>(PressureGradientProperty.ForContext(context));
        }

        public static void SetPressureGradient(this DynamicProperties processor, string context, double pressureGradient)
        {
            processor.SetValue(PressureGradientProperty.ForContext(context), pressureGradient);
        }

        public static double TemperatureGradient(this DynamicProperties processor, string context)
        {
            return processor.Value<double>(TemperatureGradientProperty.ForContext(context));
        }

        public static void SetTemperatureGradient(this DynamicProperties processor, string context, double temperatureGradient)
        {
            processor.SetValue(TemperatureGradientProperty.ForContext(context), temperatureGradient);
        }

        /// <summary>
        /// Total (sensible and latent) heat flow [W] that air of the volume flow [m³/s] and
        /// density [kg/m³] takes up when its specific enthalpy changes from
        /// <paramref name="inputEnthalpy"/> to <paramref name="outputEnthalpy"/> [J/kg]. The
        /// thermal capacity is not needed for it and is kept for symmetry with
        /// <see cref="ComputePerceptibleCoolingPower"/>.
        /// </summary>
        public static double ComputeCoolingPower(double volumeFlow, double thermalCapacity, double density, double outputEnthalpy, double inputEnthalpy)
        {
            return volumeFlow * density * (outputEnthalpy - inputEnthalpy);
        }

        /// <summary>
        /// Sensible heat flow [W] that air of the volume flow [m³/s], thermal capacity
        /// [J/(kg K)] and density [kg/m³] takes up when warmed from
        /// <paramref name="inputTemperature"/> to <paramref name="outputTemperature"/>.
        /// </summary>
        public static double ComputePerceptibleCoolingPower(double volumeFlow, double thermalCapacity, double density, double outputTemperature, double inputTemperature)
        {
            return volumeFlow * density * thermalCapacity * (outputTemperature - inputTemperature);
        }

        #endregion
    }
}
