/*
 * An h-x diagram that is also a graph characteristic. Its pressure can be edited with change
 * notification and is written out after the base graph data. It computes enthalpy and humidity
 * ratio with the same formulas as FormulaHxDiagram, but reads the current field, so a later
 * pressure change affects every following result. The nested Activator rebuilds it from the
 * pressure and Y-axis quality, falling back to standard pressure and Celsius.
 */
#region Using Directives

using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Qualities;
using LorsaRa.Common.XML;

#endregion

namespace LorsaRa.Physics.Flows.Characteristics.HxDiagram
{
    /// <summary>
    /// An h-x diagram drawn on a page (usually over a background image): the X axis maps the
    /// humidity ratio [g/kg], the Y axis the temperature [<see cref="GraphCharacteristic.YAxisQuality"/>].
    /// Its values come from the moist-air formulas at its atmospheric pressure.
    /// </summary>
    public class GraphHxDiagram : GraphCharacteristic, IHxDiagram
    {
        #region Fields

        /// <summary>
        /// Property descriptor for AtmosphericPressure, for code that addresses the property
        /// generically.
        /// </summary>
        public static readonly IProperty AtmosphericPressureProperty = Common.PropertyDefinitions.Helper.PropertyOf<GraphHxDiagram>(nameof(AtmosphericPressure));

        private double _atmosphericPressure;

        #endregion

        #region Constructors

        /// <summary>
        /// Without arguments the diagram uses the standard atmospheric pressure and a Celsius Y
        /// axis.
        /// </summary>
        public GraphHxDiagram()
            : this(Flows.Helper.StandardAtmosphericPressure)
        {
        }

        /// <summary>
        /// A null Y-axis quality falls back to Celsius, so the base always gets a quality.
        /// </summary>
        public GraphHxDiagram(double atmosphericPressure, IQuality<double> yAxisQuality = null)
            : base(null, yAxisQuality ?? SI.Derived.Celsius)
        {
            _atmosphericPressure = atmosphericPressure;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Key under which the base stores the Y axis.
        /// </summary>
        protected override string YAxisKey => "Temperature";

        public double AtmosphericPressure
        {
            get => _atmosphericPressure;
            // SetValue gets the change flag, so assigning the current pressure again reports no
            // change.
            set => SetValue(nameof(AtmosphericPressure), _atmosphericPressure != value, value, ref _atmosphericPressure);
        }

        #endregion

        #region Methods

        public double ComputeEnthalpy(double temperature, double relativeHumidity)
        {
            // Reads the pressure at call time, so results follow the current AtmosphericPressure.
            return temperature.EnthalpyOf1kgMoistAir(ComputeHumidityRatio(temperature, relativeHumidity), _atmosphericPressure);
        }

        public double ComputeHumidityRatio(double temperature, double relativeHumidity)
        {
            return relativeHumidity.HumidityRatioOfMoistAir(_atmosphericPressure, temperature);
        }

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            // Written after the base data under the property name that the Activator reads back.
            data.AddValueType(_atmosphericPressure, nameof(AtmosphericPressure));
        }

        #endregion

        #region Nested Types

        public new class Activator : GraphCharacteristic.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                // A missing pressure falls back to standard pressure; a missing quality comes in
                // as null and the constructor turns it into Celsius.
                return new GraphHxDiagram(data.GetPropertyValue(nameof(AtmosphericPressure), Flows.Helper.StandardAtmosphericPressure),
                                          data.GetPropertyValue<IQuality<double>>(nameof(YAxisQuality), null));
            }
        }

        #endregion
    }
}
