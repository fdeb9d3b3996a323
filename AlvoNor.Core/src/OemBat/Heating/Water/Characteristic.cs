/*
 * Water heating coil characteristic backed by an external coil calculation service.
 * VolumeFlowToTemperatureGradient delegates to EvaluateWaterHeating, which builds a
 * LeelcoilWHInputData from the base class and the air and water flows, calls the service and
 * passes the raw figures to CreateCharacteristicData. That step can rework power, air temperature
 * gradient and water flow when the air flow requests a specific output temperature.
 * EvaluatePressureGradient uses fixed conditions, so its air pressure drop depends only on volume
 * flow and base data.
 */
using System;

using AlvoNor.Service.Common;

using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;


namespace AlvoNor.Core.OemBat.Heating.Water
{
    public class Characteristic : CharacteristicBase, LorsaRa.Physics.Flows.Characteristics.Heating.Water.ICharacteristic
    {
        public Characteristic(string lloydType) : base(lloydType)
        {
        }

        public Characteristic()
        {
        }

        public override string Name
        {
            get { return LorsaRa.Physics.Properties.Resources.WaterHeatingCharacteristic; }
        }

        public LorsaRa.Physics.Flows.Characteristics.Heating.Water.ICharacteristicData VolumeFlowToTemperatureGradient(double state, LorsaRa.Physics.Flows.Flow airInput, LorsaRa.Physics.Flows.Flow waterInput, double waterTemperatureGradient = double.NaN)
        {
            // All work, including the zero-state and failure results, happens in
            // EvaluateWaterHeating.
            return EvaluateWaterHeating(state, airInput, waterInput, waterTemperatureGradient);
        }

        protected override double EvaluatePressureGradient(double state, double volumeFlow)
        {
            if (state == 0)
                return 0;

            var inputData = new LeelcoilWHInputData();

            FillInputData(inputData);

            // Fixed air and water temperatures. Humidity is not set here and keeps whatever
            // FillInputData or the input type's default gives it. A zero state or a failed call
            // returns 0.
            inputData.AirInletTemperature = 273.15f;
            inputData.WaterInletTemperature = 353.15f;
            inputData.WaterOutletTemperature = 333.15f;
            inputData.AirVolumeFlow = (float)volumeFlow;

            var resultData = AlvoNor.Service.Common.Helper.ProcessWithService<LeelcoilWHInputData, LeelcoilWHResultData>(inputData);
            if (resultData == null || !resultData.IsValid)
                return 0;

            return resultData.AirPressureDrop;
        }

        private LorsaRa.Physics.Flows.Characteristics.Heating.Water.ICharacteristicData EvaluateWaterHeating(
            double state, LorsaRa.Physics.Flows.Flow airInputFlow, LorsaRa.Physics.Flows.Flow waterInputFlow,
            double waterTemperatureGradient)
        {
            // A zero state gives empty data, while a failed or invalid service result gives null.
            if (state == 0.0)
                return new LorsaRa.Physics.Flows.Characteristics.Heating.Water.CharacteristicData();

            var inputData = new LeelcoilWHInputData();

            FillInputData(inputData);

            inputData.AirVolumeFlow = (float)LorsaRa.Physics.Flows.Helper.VolumeFlow(airInputFlow);
            inputData.AirInletTemperature = (float)LorsaRa.Physics.Flows.Helper.Temperature(airInputFlow);
            inputData.AirInletRelativeHumidity = (float)LorsaRa.Physics.Flows.Helper.RelativeHumidity(airInputFlow);
            inputData.WaterInletTemperature = (float)LorsaRa.Physics.Flows.Helper.Temperature(waterInputFlow);
            // Outlet is inlet plus the gradient, e.g. inlet 350 with gradient -20 gives 330; the
            // default NaN makes the outlet NaN.
            inputData.WaterOutletTemperature = inputData.WaterInletTemperature + (float)waterTemperatureGradient;                               
            inputData.FluidTypeCode = GetFluidTypeCodeDorretixCoil(waterInputFlow.DP.Value<AlvoNor.Products.FluidType>(AlvoNor.Products.Helper.FluidTypeProperty));
            // Concentration is sent only when the water flow carries it.
            if (waterInputFlow.DP.Contains(AlvoNor.Products.Helper.GlycolConcentrationProperty))
                inputData.FluidConcentration = (float)waterInputFlow.DP.Value<double>(AlvoNor.Products.Helper.GlycolConcentrationProperty);

            var resultData =
                AlvoNor.Service.Common.Helper.ProcessWithService<LeelcoilWHInputData, LeelcoilWHResultData>(inputData);
            
            if (resultData == null || !resultData.IsValid)
                return null;

            // Passes the float values actually sent to the service, so post-processing works on
            // the same inputs the service used.
            return CreateCharacteristicData(airInputFlow, inputData.AirVolumeFlow, inputData.AirInletTemperature, 
                                            inputData.WaterInletTemperature, inputData.WaterOutletTemperature, 
                                            resultData.WaterPressureDrop, resultData.AirTemperatureGradient, 
                                            resultData.WaterVolumeFlow, resultData.ImmediatePower);
        }

        private static LorsaRa.Physics.Flows.Characteristics.Heating.Water.ICharacteristicData CreateCharacteristicData(LorsaRa.Physics.Flows.Flow airInputFlow,
                                             float volumeFlow, float airInletTemperature, float waterInletTemperature, float waterOutletTemperature,
                                             double waterPressureDrop, double temperatureGradient, double waterVolumeFlow, double immediatePower)                                         
        {
            // Without a requested output temperature, the service figures are returned unchanged.
            if (airInputFlow.DP.Contains(LorsaRa.Physics.Flows.Helper.RequestedOutputTemperatureProperty))
            {
                // Power, air temperature gradient and water volume flow go in by ref and may be
                // changed. The call also receives the air outlet temperature as inlet plus
                // gradient and the water temperature drop as inlet minus outlet, e.g. 350 and 330
                // give 20.
                AlvoNor.Products.Helper.ComputeImmediatePower(ref immediatePower,
                                                                  volumeFlow,
                                                                  airInputFlow.DP.Value<double>(LorsaRa.Physics.Flows.Helper
                                                                                                .RequestedOutputTemperatureProperty),
                                                                  airInletTemperature,
                                                                  airInletTemperature + temperatureGradient,
                                                                  ref temperatureGradient, ref waterVolumeFlow,
                                                                  waterInletTemperature - waterOutletTemperature);
                // When the recomputed power is exactly zero the other figures are cleared too, so
                // the result describes an idle coil instead of mixing zero power with service
                // values.
                if (immediatePower == 0)
                {
                    temperatureGradient = 0;
                    waterVolumeFlow = 0;
                    waterPressureDrop = 0;
                }
            }
            return new LorsaRa.Physics.Flows.Characteristics.Heating.Water.CharacteristicData()
                {
                    TemperatureGradient = temperatureGradient,
                    WaterVolumeFlow = waterVolumeFlow,
                    ImmediatePower = immediatePower,
                    WaterPressureGradient = waterPressureDrop
                };
        }
        
        /// <summary>
        /// No FillProperties override is added, so deserialization restores only what the base
        /// Activator handles.
        /// </summary>
        public class Activator : CharacteristicBase.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Characteristic();
            }
        }
    }
}
