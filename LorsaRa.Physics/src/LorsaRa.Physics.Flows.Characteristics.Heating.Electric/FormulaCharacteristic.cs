#region Using Directives

using LorsaRa.Common;
using LorsaRa.Common.Containments;
using LorsaRa.Common.Events;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;

#endregion

namespace LorsaRa.Physics.Flows.Characteristics.Heating.Electric
{
    /// <summary>
    /// An electric heater of a given power: in the state s it adds the heat s P to the flow, so the
    /// temperature rises by s P / (m c), m the dry-air mass flow and c the thermal capacity of the
    /// moist air; the output temperature is limited to the maximal output temperature.
    /// </summary>
    public class FormulaCharacteristic : NotifyPropertyChange, ICharacteristic
    {
        #region Fields

        public static readonly IProperty PowerProperty = Common.PropertyDefinitions.Helper.PropertyOf<FormulaCharacteristic>(nameof(Power));

        public static readonly IProperty MaximalOutputTemperatureProperty = Common.PropertyDefinitions.Helper.PropertyOf<FormulaCharacteristic>(nameof(MaximalOutputTemperature));

        private double _power;

        private double _maximalOutputTemperature = double.PositiveInfinity;

        #endregion

        #region Constructors

        public FormulaCharacteristic()
        {
        }

        public FormulaCharacteristic(double power, double maximalOutputTemperature = double.PositiveInfinity)
        {
            _power = power;
            _maximalOutputTemperature = maximalOutputTemperature;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Heat output at full power [W].
        /// </summary>
        public double Power
        {
            get => _power;
            set => SetValue(nameof(Power), _power != value, value, ref _power);
        }

        /// <summary>
        /// Highest output temperature [K] the heater allows.
        /// </summary>
        public double MaximalOutputTemperature
        {
            get => _maximalOutputTemperature;
            set => SetValue(nameof(MaximalOutputTemperature), _maximalOutputTemperature != value, value, ref _maximalOutputTemperature);
        }

        public string Name => null;

        public string Description => null;

        public IContainment<double> ValidStates => new Interval<double>(0.0, true, 1.0, true);

        public IEnumerable<IProperty> AvailableProperties
        {
            get
            {
                yield return PowerProperty;
                yield return MaximalOutputTemperatureProperty;
            }
        }

        #endregion

        #region Methods

        public double FlowToTemperatureGradient(double state, Flow flow)
        {
            double temperature = flow.Temperature();
            double x = flow.RelativeHumidity().HumidityRatioOfMoistAir(Flows.Helper.StandardAtmosphericPressure + flow.StaticPressure(), temperature);
            double heatCapacityFlow = flow.DryAirMassFlow(Flows.Helper.StandardAtmosphericPressure + flow.StaticPressure()) * Flows.Helper.ThermalCapacityOfMoistAir(x);
            if (!(heatCapacityFlow > 0.0))
            {
                return state > 0.0 && _power > 0.0 ? System.Math.Max(0.0, _maximalOutputTemperature - temperature) : 0.0;
            }
            double gradient = state * _power / heatCapacityFlow;
            return System.Math.Min(gradient, System.Math.Max(0.0, _maximalOutputTemperature - temperature));
        }

        /// <summary>
        /// The state (0 to 1) that brings the flow to the requested temperature [K]. Returns false
        /// when even full power does not reach it; the state is then 1.
        /// </summary>
        public bool ComputeState(Flow inputFlow, double requestedTemperature, out double state)
        {
            double required = requestedTemperature - inputFlow.Temperature();
            if (!(required > 0.0))
            {
                state = 0.0;
                return true;
            }
            double full = FlowToTemperatureGradient(1.0, inputFlow);
            if (!(full > 0.0) || full < required)
            {
                state = 1.0;
                return false;
            }
            // The gradient is linear in the state until the output limit, which lies above the
            // requested temperature here.
            state = required / full;
            return true;
        }

        public IName GetStateName(double state)
        {
            return new NameDescription(state.ToString("P0", System.Globalization.CultureInfo.CurrentCulture));
        }

        public void Serialize(ISerializationData data)
        {
            data.AddValueType(_power, nameof(Power));
            data.AddValueType(_maximalOutputTemperature, nameof(MaximalOutputTemperature));
        }

        #endregion

        #region Nested Types

        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => false;

            public object CreateObject(IDeserializationData data)
            {
                return new FormulaCharacteristic(data.GetPropertyValue(nameof(Power), 0.0),
                                                 data.GetPropertyValue(nameof(MaximalOutputTemperature), double.PositiveInfinity));
            }

            public void FillProperties(IDeserializationData data, object item)
            {
                throw new NotSupportedException();
            }
        }

        #endregion
    }
}
