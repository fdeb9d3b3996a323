/*
 * Describes a water heating coil by seven stored values and computes its effect on an air flow by
 * handing the work to a coil calculation service. VolumeFlowToTemperatureGradient combines the air
 * and water flows with the stored geometry in a DBCoilsInputData, runs it through
 * ProcessWithService and maps the result to a CharacteristicData, adjusting it when a requested
 * output temperature is present. The nested Activator and Serialize read and write the same seven
 * values under matching names. The pressure-gradient members return zero for every input, and
 * IsActive is always false.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Containments;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Physics;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics;
using LorsaRa.Physics.Flows.Characteristics.Heating.Water;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using AlvoNor.Service.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlvoNor.Core.DmbCoils
{
    public class WaterHeatingCharacteristic : ValidStatesBase<double>, LorsaRa.Physics.Flows.Characteristics.Heating.Water.ICharacteristic
    {
        public class Activator : IObjectActivator
        {
            /// <summary>
            /// Returns an empty instance; FillProperties then supplies the stored values.
            /// </summary>
            public virtual object CreateObject(IDeserializationData data)
            {
                return new WaterHeatingCharacteristic();
            }

            /// <summary>
            /// Writes the backing fields directly, so SetValue is skipped during loading. Each cast
            /// unboxes, so the stored value must be exactly an int for CoilType and a double for
            /// the others, or an InvalidCastException is thrown. An item of another type makes the
            /// as-cast null and throws.
            /// </summary>
            public virtual void FillProperties(IDeserializationData data, object item)
            {
                (item as WaterHeatingCharacteristic)._coilType = (int)data.GetPropertyValue("CoilType");
                (item as WaterHeatingCharacteristic)._finPitch = (double)data.GetPropertyValue("FinPitch");
                (item as WaterHeatingCharacteristic)._coilWidth = (double)data.GetPropertyValue("CoilWidth");
                (item as WaterHeatingCharacteristic)._coilHeight = (double)data.GetPropertyValue("CoilHeight");
                (item as WaterHeatingCharacteristic)._numberOfRows = (double)data.GetPropertyValue("NumberOfRows");
                (item as WaterHeatingCharacteristic)._numberOfTubes = (double)data.GetPropertyValue("NumberOfTubes");
                (item as WaterHeatingCharacteristic)._numberOfCircuits = (double)data.GetPropertyValue("NumberOfCircuits");
            }

            public bool CanFillProperties
            {
                get { return true; }
            }
        }

        /// <summary>
        /// Returns an empty CharacteristicData when state is zero, a filled one when the service
        /// result is valid, and null when it is not, so callers must tell the two non-result cases
        /// apart.
        /// </summary>
        public ICharacteristicData VolumeFlowToTemperatureGradient(double state, Flow airInput, Flow waterInput, double waterTemperatureGradient = double.NaN)
        {
            if (state == 0)
                return new CharacteristicData();

            var input = new DBCoilsInputData();
            // Temperatures are sent offset by ZeroCelsius; the ComputeImmediatePower call below
            // gets them with ZeroCelsius added back.
            input.AirInputTemperature = airInput.Temperature() - LorsaRa.Physics.Flows.Helper.ZeroCelsius;
            input.AirRelativeHumidity = airInput.RelativeHumidity();
            input.AirVolumeFlow = airInput.VolumeFlow();
            input.WaterInputTemperature = waterInput.Temperature() - LorsaRa.Physics.Flows.Helper.ZeroCelsius;
            // With the default NaN gradient, the water output temperature sent to the service is
            // NaN as well.
            input.WaterOutputTemperature = input.WaterInputTemperature + waterTemperatureGradient;
            input.CoilType = this.CoilType;
            input.NumberOfRows = this.NumberOfRows;
            input.NumberOfTubes = this.NumberOfTubes;
            input.FinPitch = this.FinPitch;
            input.NumberOfCircuits = this.NumberOfCircuits;
            input.CoilWidth = this.CoilWidth;

            // The service is called synchronously, once per evaluation.
            var result = input.ProcessWithService<DBCoilsInputData, DBCoilsResultData>();
            var pressureGradient = result.FluidPressureDrop;
            // This is taken from the result before validity is checked, but it is only used when
            // the result is valid.
            var temperatureGradient = result.FluidOutputTemperature - input.WaterInputTemperature;
            if (result.IsValid)
            {
                var immedPwr = result.Capacity;
                var gradient = result.AirOutputTemperature - input.AirInputTemperature;
                var waterVolumeFlow = result.FluidVolumeFlow;

                // Only when the air flow carries a requested output temperature does
                // ComputeImmediatePower get a chance to change the power, the air gradient and the
                // water volume flow through its ref arguments.
                if (airInput.Contains(LorsaRa.Physics.Flows.Helper.RequestedOutputTemperatureProperty))
                {
                    Products.Helper.ComputeImmediatePower(ref immedPwr, input.AirVolumeFlow, airInput.ValueOrDefault(LorsaRa.Physics.Flows.Helper.RequestedOutputTemperatureProperty, double.NaN), LorsaRa.Physics.Flows.Helper.ZeroCelsius + input.AirInputTemperature, LorsaRa.Physics.Flows.Helper.ZeroCelsius + input.AirInputTemperature + gradient, ref gradient, ref waterVolumeFlow, waterTemperatureGradient);
                    // A power reduced to zero means the coil is off, so every gradient and the
                    // water flow are zeroed to match, instead of keeping the service values.
                    if (immedPwr == 0)
                    {
                        gradient = 0;
                        pressureGradient = 0.0;
                        temperatureGradient = 0.0;
                        waterVolumeFlow = 0;
                    }
                }

                return new CharacteristicData() { ImmediatePower = immedPwr, TemperatureGradient = gradient, WaterPressureGradient = pressureGradient, WaterTempeartureGradient = temperatureGradient, WaterVolumeFlow = waterVolumeFlow };
            }

            return null;
        }

        #region PropertyDefintions

        /// <summary>
        /// The full interval accepts every state value.
        /// </summary>
        public override LorsaRa.Common.Containments.IContainment<double> ValidStates
        {
            get
            {
                return LorsaRa.Common.Containments.Interval<double>.Full;
            }
        }

        public string Description
        {
            get { return String.Empty; }
        }

        public string Name
        {
            get { return LorsaRa.Physics.Properties.Resources.WaterHeatingCharacteristic; }
        }

        public IEnumerable<LorsaRa.Common.PropertyDefinitions.IProperty> AvailableProperties
        {
            get
            {
                // No editable properties are exposed, so the seven coil values are not listed to
                // property editors.
                yield break;
            }
        }

        public IContainment<double> Domain
        {
            get { return DoubleInterval.Full; }
        }

        /// <summary>
        /// Each setter passes the property name, whether the value changed and the backing field by
        /// ref to SetValue. Doubles are compared with !=, so assigning NaN always counts as a
        /// change, because NaN != NaN is true.
        /// </summary>
        private int _coilType;
        public int CoilType
        {
            get { return _coilType; }
            set { this.SetValue("CoilType", _coilType != value, value, ref _coilType, false); }
        }

        private double _finPitch;
        public double FinPitch
        {
            get { return _finPitch; }
            set { this.SetValue("FinPitch", _finPitch != value, value, ref _finPitch, false); }
        }

        private double _coilWidth;
        public double CoilWidth
        {
            get { return _coilWidth; }
            set { this.SetValue("CoilWidth", _coilWidth != value, value, ref _coilWidth, false); }
        }

        private double _coilHeight;
        public double CoilHeight
        {
            get { return _coilHeight; }
            set { this.SetValue("CoilHeight", _coilHeight != value, value, ref _coilHeight, false); }
        }

        private double _numberOfRows;
        public double NumberOfRows
        {
            get { return _numberOfRows; }
            set { this.SetValue("NumberOfRows", _numberOfRows != value, value, ref _numberOfRows, false); }
        }

        private double _numberOfTubes;
        public double NumberOfTubes
        {
            get { return _numberOfTubes; }
            set { this.SetValue("NumberOfTubes", _numberOfTubes != value, value, ref _numberOfTubes, false); }
        }

        private double _numberOfCircuits;
        public double NumberOfCircuits
        {
            get { return _numberOfCircuits; }
            set { this.SetValue("NumberOfCircuits", _numberOfCircuits != value, value, ref _numberOfCircuits, false); }
        }

        #endregion PropertyDefintions

        #region IVolumeFlowDependantCharacteristic

        /// <summary>
        /// Both pressure-gradient entry points route to EvaluatePressureGradient, which returns
        /// 0.0, so the reported air-side pressure drop is zero for any state and flow.
        /// </summary>
        public double VolumeFlowToPressureGradient(double state, double volumeFlow)
        {
            return EvaluatePressureGradient(state, volumeFlow);
        }

        public double FlowToPressureGradient(double state, LorsaRa.Physics.Flows.Flow flow)
        {
            return EvaluatePressureGradient(state, flow.VolumeFlow());
        }

        public bool IsActive
        {
            get { return false; }
        }

        private double EvaluatePressureGradient(double state, double volumeFlow)
        {
            return 0.0;
        }

        #endregion IVolumeFlowDependantCharacteristic

        #region ISerializable Implementation

        /// <summary>
        /// The names written here must match the keys read in Activator.FillProperties. CoilType is
        /// written as an int, which the Activator's (int) unbox needs.
        /// </summary>
        public void Serialize(ISerializationData data)
        {
            data.AddValueType<int>(this._coilType, "CoilType");
            data.AddValueType<double>(this._finPitch, "FinPitch");
            data.AddValueType<double>(this._coilWidth, "CoilWidth");
            data.AddValueType<double>(this._coilHeight, "CoilHeight");
            data.AddValueType<double>(this._numberOfRows, "NumberOfRows");
            data.AddValueType<double>(this._numberOfTubes, "NumberOfTubes");
            data.AddValueType<double>(this._numberOfCircuits, "NumberOfCircuits");
        }

        #endregion ISerializable Implementation
    }
}
