#region Using Directives

using LorsaRa.Common.Collections;

#endregion

namespace LorsaRa.Physics.Flows
{
    /// <summary>
    /// The dynamic properties a <see cref="Flow"/> carries, the flow-condition tags that tell the
    /// flows of a unit apart, and the accessors of both.
    /// </summary>
    public static partial class Helper
    {
        #region Flow Tags

        /// <summary>Tag of the supply-air flow (outside air into the building).</summary>
        public const string AirInletFlowConditionTag = "AirInlet";

        /// <summary>Tag of the extract-air flow (room air out of the building).</summary>
        public const string AirOutletFlowConditionTag = "AirOutlet";

        /// <summary>Tag of the heating-water flow of a water heater.</summary>
        public const string WaterFlowConditionTag = "Water";

        /// <summary>Tag of the chilled-water flow of a water cooler.</summary>
        public const string WaterCoolingFlowConditionTag = "WaterCooling";

        /// <summary>Tag of the refrigerant flow of a direct evaporator.</summary>
        public const string DirectEvaporationConditionTag = "DirectEvaporation";

        #endregion

        #region Properties

        /// <summary>Temperature [K].</summary>
        public static readonly DynamicProperty TemperatureProperty = DynamicProperty.Register<double>("Temperature", ZeroCelsius + 20.0, true);

        /// <summary>Relative humidity [%], 0 to 100.</summary>
        public static readonly DynamicProperty RelativeHumidityProperty = DynamicProperty.Register<double>("RelativeHumidity", 50.0, true);

        /// <summary>Volume flow [m³/s].</summary>
        public static readonly DynamicProperty VolumeFlowProperty = DynamicProperty.Register<double>("VolumeFlow", 0.0, true);

        /// <summary>Static pressure [Pa], relative to the surroundings.</summary>
        public static readonly DynamicProperty StaticPressureProperty = DynamicProperty.Register<double>("StaticPressure", 0.0, true);

        /// <summary>Total pressure [Pa], relative to the surroundings.</summary>
        public static readonly DynamicProperty TotalPressureProperty = DynamicProperty.Register<double>("TotalPressure", 0.0, true);

        /// <summary>Cross-section [m²] the flow passes through at its port; NaN when unknown.</summary>
        public static readonly DynamicProperty AreaProperty = DynamicProperty.Register<double>("Area", double.NaN);

        /// <summary>Density [kg/m³].</summary>
        public static readonly DynamicProperty AirDensityProperty = DynamicProperty.Register<double>("AirDensity", 1.2, true);

        /// <summary>Specific heat capacity [J/(kg K)].</summary>
        public static readonly DynamicProperty ThermalCapacityProperty = DynamicProperty.Register<double>("ThermalCapacity", DryAirThermalCapacity, true);

        /// <summary>Temperature [K] that regulated heaters and coolers aim the flow at.</summary>
        public static readonly DynamicProperty RequestedOutputTemperatureProperty = DynamicProperty.Register<double>("RequestedOutputTemperature", double.NaN, true);

        /// <summary>
        /// Operating state of a component or processor (0 off, 1 full), kept per context.
        /// </summary>
        public static readonly DynamicProperty StateProperty = DynamicProperty.Register<double>("State", 1.0, true);

        #endregion

        #region Methods

        public static double Temperature(this DynamicProperties flow) => flow.Value<double>(TemperatureProperty);

        public static void SetTemperature(this DynamicProperties flow, double temperature) => flow.SetValue(TemperatureProperty, temperature);

        public static void SetTemperatureFast(this DynamicProperties flow, double temperature) => flow.SetValueFast(TemperatureProperty, temperature);

        public static double RelativeHumidity(this DynamicProperties flow) => flow.Value<double>(RelativeHumidityProperty);

        public static void SetRelativeHumidity(this DynamicProperties flow, double relativeHumidity) => flow.SetValue(RelativeHumidityProperty, relativeHumidity);

        public static void SetRelativeHumidityFast(this DynamicProperties flow, double relativeHumidity) => flow.SetValueFast(RelativeHumidityProperty, relativeHumidity);

        public static double VolumeFlow(this DynamicProperties flow) => flow.Value<double>(VolumeFlowProperty);

        public static void SetVolumeFlow(this DynamicProperties flow, double volumeFlow) => flow.SetValue(VolumeFlowProperty, volumeFlow);

        public static double StaticPressure(this DynamicProperties flow) => flow.Value<double>(StaticPressureProperty);

        public static void SetStaticPressure(this DynamicProperties flow, double staticPressure) => flow.SetValue(StaticPressureProperty, staticPressure);

        public static void SetStaticPressureFast(this DynamicProperties flow, double staticPressure) => flow.SetValueFast(StaticPressureProperty, staticPressure);

        /// <summary>
        /// Mean speed [m/s] of the flow through its cross-section; NaN when the cross-section is
        /// unknown.
        /// </summary>
        public static double Speed(this DynamicProperties flow)
        {
            double area = flow.Value<double>(AreaProperty);
            return area > 0.0 ? flow.VolumeFlow() / area : double.NaN;
        }

        public static void SetTotalPressure(this DynamicProperties flow, double totalPressure) => flow.SetValue(TotalPressureProperty, totalPressure);

        /// <summary>
        /// Marks the flow's values as differences (output minus input) rather than states.
        /// </summary>
        public static void SetIsDifference(this DynamicProperties flow, bool isDifference) => flow.SetValue(LorsaRa.Math.Helper.IsDifferenceProperty, isDifference);

        /// <summary>
        /// Mass flow of the dry air [kg/s] of a moist-air flow, from its volume flow, temperature,
        /// humidity and the given total pressure [Pa].
        /// </summary>
        public static double DryAirMassFlow(this DynamicProperties flow, double pressure = StandardAtmosphericPressure)
        {
            double t = flow.Temperature();
            double phi = flow.RelativeHumidity();
            double x = phi.HumidityRatioOfMoistAir(pressure, t);
            return flow.VolumeFlow() * t.DensityOfMoistAir(pressure, phi) / (1.0 + x);
        }

        /// <summary>
        /// The state of <paramref name="owner"/> in the context (null for its default state).
        /// </summary>
        public static double State(this IHaveDynamicProperties owner, string context = null)
        {
            return owner.DP.Value<double>(StateProperty.ForContext(context));
        }

        /// <summary>
        /// Sets the state of <paramref name="owner"/> in the context (null for its default state).
        /// </summary>
        public static void SetState(this IHaveDynamicProperties owner, string context, double state)
        {
            owner.DP.SetValue(StateProperty.ForContext(context), state);
        }

        #endregion
    }
}
