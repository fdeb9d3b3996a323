/*
 * Computes the outputs of an air recuperator from two input flows by handing the work to an
 * exchanger calculation service. Compute makes the warmer input flow the warm side and converts
 * both flows to temperature, mass flow and absolute moisture. It then calls ProcessWithService,
 * writes temperatures and relative humidities back to the output flows and appends three
 * effectivity values. ComputeAbsoluteMoisture and ComputeRelativeHumidity are inverse conversions,
 * used on the way in and on the way out. Four configuration values have static property
 * descriptors set in the static constructor, and Serialize and the nested Activator round-trip
 * them under the same names.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Containments;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Physics;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Recuperation;
using AlvoNor.Service.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlvoNor.Core.Heatex
{
    public class RecuperationCharacteristic : ValidStatesBase<double>, ICharacteristic
    {
        #region .ctors

        /// <summary>
        /// Runs before the type is first used, so the readonly descriptors are set before
        /// AvailableProperties yields them.
        /// </summary>
        static RecuperationCharacteristic()
        {
            ExchangerKeyProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<RecuperationCharacteristic>(nameof(ExchangerKey));
            TotalWidthProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<RecuperationCharacteristic>(nameof(TotalWidth));
            NumberOfStepsProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<RecuperationCharacteristic>(nameof(NumberOfSteps));
            BypassCodeProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<RecuperationCharacteristic>(nameof(BypassCode));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns true on success or when state is zero, and false when the service result is
        /// invalid. inletOutputFlow is written on success, so it must not be null. outletOutputFlow
        /// is created by cloning when the caller passes null.
        /// </summary>
        public bool Compute(Flow inletInputFlow, Flow outletInputFlow, Flow inletOutputFlow, 
                            ref Flow outletOutputFlow, double state, List<LorsaRa.Physics.Flows.Connections.PropertyValue> propertyValues)
        {
            // A zero state passes the outlet flow through unchanged and reports zero effectivities
            // without calling the service.
            if (state == 0)
            {
                if (outletOutputFlow == null)
                    outletOutputFlow = outletInputFlow.CloneOrDefault();
                AddDefaultPropertyValues(propertyValues);
                return true;
            }

            var input = new HeatexInputData();
            // The standard atmospheric pressure is used instead of any pressure carried by the
            // flows, both for the service and for the moisture conversions.
            input.AtmosphericPressure = LorsaRa.Physics.Flows.Helper.StandardAtmosphericPressure;
            input.ExchangerKey = ExchangerKey;
            input.BypassCode = BypassCode;
            input.TotalWidth = this.TotalWidth;
            input.NumberOfSteps = NumberOfSteps;

            // The outlet input is treated as the warm side. If it is colder, the locals are
            // swapped, so with inlet 30 and outlet 20 the inlet becomes the warm side. The swap
            // only rebinds the parameters, so the caller's flow objects are not exchanged.
            var swapInOut = outletInputFlow.Temperature() < inletInputFlow.Temperature();
            if (swapInOut)
                (outletInputFlow, inletInputFlow) = (inletInputFlow, outletInputFlow);

            input.WarmAirStaticPressure = 0.0;
            input.WarmAirTemperature = outletInputFlow.Temperature();
            // The volume flow is multiplied by a fixed 1.2929 to give the mass flow, so a volume
            // flow of 2 gives 2.5858.
            input.WarmAirMassFlow = outletInputFlow.VolumeFlow() * 1.2929;
            input.WarmAirAbsoluteMoisture = ComputeAbsoluteMoisture(outletInputFlow.RelativeHumidity(), input.WarmAirTemperature, input.AtmosphericPressure);

            input.ColdAirStaticPressure = 0.0;
            input.ColdAirTemperature = inletInputFlow.Temperature();
            input.ColdAirMassFlow = inletInputFlow.VolumeFlow() * 1.2929;
            input.ColdAirAbsoluteMoisture = ComputeAbsoluteMoisture(inletInputFlow.RelativeHumidity(), input.ColdAirTemperature, input.AtmosphericPressure);

            var result = input.ProcessWithService<HeatexInputData, HeatexInteroptResultData>();
            // On an invalid result the caller's outlet output flow is replaced by null,
            // inletOutputFlow is left untouched and zero effectivities are still reported.
            if (result.IsValid == false)
            {
                outletOutputFlow = null;
                AddDefaultPropertyValues(propertyValues);
                return false;
            }

            // After a swap, inletInputFlow holds the original outlet input, so in both branches
            // the outlet output is cloned from the original outlet input. The inlet output gets
            // the warm-side results when the original inlet was the warmer flow.
            if (swapInOut)
            {
                inletOutputFlow.SetTemperature(result.WarmAirTemperature);
                inletOutputFlow.SetRelativeHumidity(ComputeRelativeHumidity(result.WarmAirAbsoluteMoisture, result.WarmAirTemperature, input.AtmosphericPressure));

                if (outletOutputFlow == null)
                    outletOutputFlow = inletInputFlow.CloneOrDefault();
                outletOutputFlow.SetTemperature(result.ColdAirTemperature);
                outletOutputFlow.SetRelativeHumidity(ComputeRelativeHumidity(result.ColdAirAbsoluteMoisture, result.ColdAirTemperature, input.AtmosphericPressure));
            }
            else
            {
                inletOutputFlow.SetTemperature(result.ColdAirTemperature);
                inletOutputFlow.SetRelativeHumidity(ComputeRelativeHumidity(result.ColdAirAbsoluteMoisture, result.ColdAirTemperature, input.AtmosphericPressure));

                if (outletOutputFlow == null)
                    outletOutputFlow = outletInputFlow.CloneOrDefault();
                outletOutputFlow.SetTemperature(result.WarmAirTemperature);
                outletOutputFlow.SetRelativeHumidity(ComputeRelativeHumidity(result.WarmAirAbsoluteMoisture, result.WarmAirTemperature, input.AtmosphericPressure));
            }
            // ColdAirEfficiency is reported as the recuperation effectivity whether or not the
            // sides were swapped.
            if (propertyValues != null)
            {
                propertyValues.Add(new LorsaRa.Physics.Flows.Connections.PropertyValue("ImmediateRecuperationEffectivity", result.ColdAirEfficiency));
                // A plate exchanger passes no moisture (the service returns the cold air's moisture
                // unchanged), so the humidity effectivity is reported as zero.
                propertyValues.Add(new LorsaRa.Physics.Flows.Connections.PropertyValue("ImmediateHumidityEffectivity", 0.0));
                propertyValues.Add(new LorsaRa.Physics.Flows.Connections.PropertyValue("ImmediateRecuperationEffectivityWithoutCondensation", result.ColdAirEfficiencyWithoutCondensation));
            }

            return true;
        }

        /// <summary>
        /// The names come from nameof and match the keys read in Activator.FillProperties.
        /// ExchangerKey is a string and goes through Add rather than AddValueType.
        /// </summary>
        public void Serialize(ISerializationData data)
        {
            data.Add(ExchangerKey, nameof(ExchangerKey));
            data.AddValueType<double>(TotalWidth, nameof(TotalWidth));
            data.AddValueType<double>(NumberOfSteps, nameof(NumberOfSteps));
            data.AddValueType<double>(BypassCode, nameof(BypassCode));
        }

        /// <summary>
        /// The Math.Exp term depends only on the temperature, converted by subtracting ZeroCelsius.
        /// Scaling it by relativeHumidity/100 (50 gives 0.5) gives a pressure p, and the result is
        /// 0.622·p/(P − p). If p equals the atmospheric pressure, the division yields infinity.
        /// </summary>
        public static double ComputeAbsoluteMoisture(double relativeHumidity, double temperature, double atmosphericPressure)
        {
            var vaporPressure = Math.Exp(23.58 - 4044.2 / (235.6 + temperature - LorsaRa.Physics.Flows.Helper.ZeroCelsius));
            var saturatedVaporPressure = relativeHumidity / 100 * vaporPressure;
            return 0.622 * (saturatedVaporPressure / (atmosphericPressure - saturatedVaporPressure));
        }

        /// <summary>
        /// Inverts ComputeAbsoluteMoisture: with the same temperature term ps, it returns 100·x·P /
        /// ((x + 0.622)·ps).
        /// </summary>
        public static double ComputeRelativeHumidity(double absoluteMoisture, double temperature, double atmosphericPressure)
        {
            var vaporPressure = Math.Exp(23.58 - 4044.2 / (235.6 + temperature - LorsaRa.Physics.Flows.Helper.ZeroCelsius));

            var numerator = absoluteMoisture * atmosphericPressure;
            var denominator = absoluteMoisture * vaporPressure + 0.622 * vaporPressure;
            var result = numerator / denominator;
            result *= 100;
            // Clamped to 0–100, so a raw value of 1.07 (107 after scaling) is reported as 100.
            return Math.Max(0, Math.Min(result, 100));
        }

        /// <summary>
        /// Uses the same three names as the success path, so consumers see the same keys whatever
        /// the outcome. A null list is ignored.
        /// </summary>
        private static void AddDefaultPropertyValues(List<LorsaRa.Physics.Flows.Connections.PropertyValue> propertyValues)
        {
            if (propertyValues == null)
                return;
            propertyValues.Add(new LorsaRa.Physics.Flows.Connections.PropertyValue("ImmediateRecuperationEffectivity", 0.0));
            propertyValues.Add(new LorsaRa.Physics.Flows.Connections.PropertyValue("ImmediateHumidityEffectivity", 0.0));
            propertyValues.Add(new LorsaRa.Physics.Flows.Connections.PropertyValue("ImmediateRecuperationEffectivityWithoutCondensation", 0.0));
        }

        #endregion

        #region Embedded Types

        public class Activator : IObjectActivator
        {
            public object CreateObject(IDeserializationData data)
            {
                return new RecuperationCharacteristic();
            }

            /// <summary>
            /// Uses typed GetPropertyValue&lt;T&gt; and writes the fields directly, bypassing
            /// SetValue.
            /// </summary>
            public void FillProperties(IDeserializationData data, object item)
            {
                (item as RecuperationCharacteristic)._exchangerKey = data.GetPropertyValue<string>("ExchangerKey");
                (item as RecuperationCharacteristic)._totalWidth = data.GetPropertyValue<double>("TotalWidth");
                (item as RecuperationCharacteristic)._numberOfSteps = data.GetPropertyValue<double>("NumberOfSteps");
                (item as RecuperationCharacteristic)._bypassCode = data.GetPropertyValue<double>("BypassCode");
            }

            public bool CanFillProperties
            {
                get { return true; }
            }
        }

        #endregion

        #region ICharacteristic Implementierung

        public string Name
        {
            get { return "Heatex recuperation characteristic"; }
        }

        public string Description
        {
            get { return null; }
        }

        public override IContainment<double> ValidStates
        {
            get
            {
                return Interval<double>.Full;
            }
        }

        #endregion

        #region PropertyDefintions

        /// <summary>
        /// Yields the four descriptors in a fixed order: ExchangerKey, TotalWidth, NumberOfSteps,
        /// BypassCode.
        /// </summary>
        public IEnumerable<IProperty> AvailableProperties
        {
            get
            {
                yield return RecuperationCharacteristic.ExchangerKeyProperty;
                yield return RecuperationCharacteristic.TotalWidthProperty;
                yield return RecuperationCharacteristic.NumberOfStepsProperty;
                yield return RecuperationCharacteristic.BypassCodeProperty;
            }
        }

        private string _exchangerKey;
        public static readonly IProperty ExchangerKeyProperty;
        public string ExchangerKey
        {
            get { return _exchangerKey; }
            // String != compares by value, so assigning an equal string counts as unchanged.
            set { this.SetValue(nameof(ExchangerKey), _exchangerKey != value, value, ref _exchangerKey, true); }
        }

        private double _totalWidth;
        public static readonly IProperty TotalWidthProperty;
        public double TotalWidth
        {
            get { return _totalWidth; }
            set { this.SetValue(nameof(TotalWidth), _totalWidth != value, value, ref _totalWidth, true); }
        }

        private double _numberOfSteps;
        public static readonly IProperty NumberOfStepsProperty;
        public double NumberOfSteps
        {
            get { return _numberOfSteps; }
            set { this.SetValue(nameof(NumberOfSteps), _numberOfSteps != value, value, ref _numberOfSteps, true); }
        }

        private double _bypassCode;
        public static readonly IProperty BypassCodeProperty;
        public double BypassCode
        {
            get { return _bypassCode; }
            set { this.SetValue(nameof(BypassCode), _bypassCode != value, value, ref _bypassCode, true); }
        }

        #endregion
    }
}
