#region Using Directives

using LorsaRa.Common.Containments;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Qualities;
using LorsaRa.Common.XML;
using LorsaRa.Math.Functions;
using LorsaRa.Math.Functions.Interpolations;
using LorsaRa.Physics.Flows.Connections;

#endregion

namespace LorsaRa.Physics.Flows.Characteristics.Recuperation
{
    /// <summary>
    /// A recuperator whose temperature effectivity over the supply volume flow is read from a
    /// graph. The effectivity e gives the supply output t2 = t1 + e (t3 - t1) from the supply input
    /// t1 and the extract input t3; the extract output follows from the heat balance. Humidity
    /// ratios stay (no moisture transfer); relative humidities are limited to 100 %.
    /// </summary>
    public class GraphCharacteristic : Characteristics.GraphCharacteristic, IEffectivityCharacteristic
    {
        #region Fields

        public static readonly IProperty VolumeFlowToEffectivitiesProperty = Common.PropertyDefinitions.Helper.PropertyOf<GraphCharacteristic>(nameof(VolumeFlowToEffectivities));

        #endregion

        #region Constructors

        public GraphCharacteristic()
            : this(Common.Qualities.Units.CubicMeterPerHour, SI.Derived.Effectivity)
        {
        }

        public GraphCharacteristic(IQuality<double> xAxisQuality, IQuality<double> yAxisQuality)
            : base(xAxisQuality ?? Common.Qualities.Units.CubicMeterPerHour, yAxisQuality ?? SI.Derived.Effectivity)
        {
        }

        #endregion

        #region Properties

        protected override string YAxisKey => Characteristics.Helper.EffectivityAxisKey;

        /// <summary>
        /// The effectivity curves, one per state.
        /// </summary>
        public SplineSetInterpolation VolumeFlowToEffectivities => SplineSetInterpolation;

        public IContainment<double> ValidStates => GetStates();

        public IEnumerable<IProperty> AvailableProperties
        {
            get
            {
                yield return PageProperty;
                yield return VolumeFlowToEffectivitiesProperty;
            }
        }

        #endregion

        #region Methods

        public IFunction1<double, double> VolumeFlowToEffectivity(double state, Flow inputFlow, Flow outputFlow)
        {
            return new EffectivityFunction(this, state);
        }

        /// <summary>
        /// The effectivity [SI.Derived.Effectivity] in the state at the volume flow [m³/s].
        /// </summary>
        public double Effectivity(double state, double volumeFlow)
        {
            return Evaluate(state, volumeFlow, SI.Derived.CubicMeterPerSecond, SI.Derived.Effectivity);
        }

        public bool Compute(Flow inletInputFlow, Flow outletInputFlow, Flow inletOutputFlow, ref Flow outletOutputFlow, double state, List<PropertyValue> propertyValues)
        {
            if (outletOutputFlow == null)
            {
                outletOutputFlow = (Flow)outletInputFlow.Clone();
            }
            double effectivity = state == 0.0 ? 0.0 : SI.Derived.Effectivity.ToBase(Effectivity(state, inletInputFlow.VolumeFlow()));
            if (double.IsNaN(effectivity))
            {
                return false;
            }
            Apply(effectivity, inletInputFlow, outletInputFlow, inletOutputFlow, outletOutputFlow);
            propertyValues?.Add(new PropertyValue("ImmediateRecuperationEffectivity", SI.Derived.Effectivity.FromBase(effectivity)));
            return true;
        }

        /// <summary>
        /// Applies the temperature effectivity (0 to 1) to the supply flow and balances the
        /// extract flow with the same sensible heat, weighted by the dry-air mass flows.
        /// </summary>
        public static void Apply(double effectivity, Flow inletInputFlow, Flow outletInputFlow, Flow inletOutputFlow, Flow outletOutputFlow)
        {
            double t1 = inletInputFlow.Temperature();
            double t3 = outletInputFlow.Temperature();
            double t2 = t1 + effectivity * (t3 - t1);
            double supplyCapacity = inletInputFlow.DryAirMassFlow() * Flows.Helper.ThermalCapacityOfMoistAir(inletInputFlow.RelativeHumidity().HumidityRatioOfMoistAir(Flows.Helper.StandardAtmosphericPressure, t1));
            double extractCapacity = outletInputFlow.DryAirMassFlow() * Flows.Helper.ThermalCapacityOfMoistAir(outletInputFlow.RelativeHumidity().HumidityRatioOfMoistAir(Flows.Helper.StandardAtmosphericPressure, t3));
            double t4 = extractCapacity > 0.0 ? t3 - supplyCapacity / extractCapacity * (t2 - t1) : t3;
            SetTemperatureKeepingHumidityRatio(inletOutputFlow, inletInputFlow, t2);
            SetTemperatureKeepingHumidityRatio(outletOutputFlow, outletInputFlow, t4);
        }

        private static void SetTemperatureKeepingHumidityRatio(Flow output, Flow input, double temperature)
        {
            double pressure = Flows.Helper.StandardAtmosphericPressure + input.StaticPressure();
            output.SetTemperatureFast(temperature);
            output.SetRelativeHumidityFast(Flows.Helper.RelativeHumidityAfterTemperatureChange(input.RelativeHumidity(), input.Temperature(), temperature, pressure));
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// The effectivity of one state as a function of the volume flow.
        /// </summary>
        private class EffectivityFunction : IFunction1<double, double>
        {
            private readonly GraphCharacteristic _characteristic;

            private readonly double _state;

            public EffectivityFunction(GraphCharacteristic characteristic, double state)
            {
                _characteristic = characteristic;
                _state = state;
            }

            public IContainment<double> Domain => _characteristic.GetDomain(SI.Derived.CubicMeterPerSecond);

            public double Evaluate(double volumeFlow) => _characteristic.Effectivity(_state, volumeFlow);
        }

        public new class Activator : Characteristics.GraphCharacteristic.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new GraphCharacteristic(data.GetPropertyValue<IQuality<double>>(nameof(XAxisQuality), null),
                                               data.GetPropertyValue<IQuality<double>>(nameof(YAxisQuality), null));
            }
        }

        #endregion
    }
}
