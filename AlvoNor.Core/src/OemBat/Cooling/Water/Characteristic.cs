/*
 * Water cooling coil characteristic whose performance figures come from an external coil
 * calculation service. VolumeFlowToTemperatureGradient fills a LeelcoilWCInputData from the base
 * class and from the air and water flows, sends it through ProcessWithService and maps a valid
 * result into characteristic data. EvaluatePressureGradient calls the same service under fixed
 * inlet conditions, so only the air volume flow varies. The nested Activator builds an empty
 * instance for deserialization.
 */
using System;

using AlvoNor.Service.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;


namespace AlvoNor.Core.OemBat.Cooling.Water
{
    public class Characteristic : CharacteristicBase, LorsaRa.Physics.Flows.Characteristics.Cooling.Water.ICharacteristic
    {
        public Characteristic()
        {
        }

        public Characteristic(string lloydType) : base(lloydType)
        {
        }

        public override string Name
        {
            get { return LorsaRa.Physics.Properties.Resources.WaterCoolingCharacteristic; }
        }

        public LorsaRa.Physics.Flows.Characteristics.Cooling.Water.ICharacteristicData VolumeFlowToTemperatureGradient(double state, LorsaRa.Physics.Flows.Flow airInput, LorsaRa.Physics.Flows.Flow waterInput, double waterTemperatureGradient = double.NaN)
        {          
            // A switched-off coil yields empty data rather than null; null is reserved for a
            // failed or invalid service result.
            if (state == 0.0)
                return new LorsaRa.Physics.Flows.Characteristics.Cooling.Water.CharacteristicData();

            var inputData = new LeelcoilWCInputData();
            // Runs before the flow values are assigned, so those assignments override any of the
            // same fields it sets.
            FillInputData(inputData);
            
            inputData.AirVolumeFlow = (float)LorsaRa.Physics.Flows.Helper.VolumeFlow(airInput);
            inputData.AirInletTemperature = (float)LorsaRa.Physics.Flows.Helper.Temperature(airInput);
            inputData.AirInletRelativeHumidity = (float)LorsaRa.Physics.Flows.Helper.RelativeHumidity(airInput);
            inputData.WaterInletTemperature = (float)LorsaRa.Physics.Flows.Helper.Temperature(waterInput);
            // Outlet is inlet plus the given gradient, e.g. inlet 280 with gradient 5 gives 285;
            // with the default NaN the outlet becomes NaN as well.
            inputData.WaterOutletTemperature = inputData.WaterInletTemperature + (float)waterTemperatureGradient;
            inputData.FluidTypeCode = GetFluidTypeCodeDorretixCoil(waterInput.DP.Value<AlvoNor.Products.FluidType>(AlvoNor.Products.Helper.FluidTypeProperty));
            // Concentration is sent only when the water flow carries it; otherwise the input
            // object keeps its default.
            if (waterInput.DP.Contains(AlvoNor.Products.Helper.GlycolConcentrationProperty))
                inputData.FluidConcentration = (float)waterInput.DP.Value<double>(AlvoNor.Products.Helper.GlycolConcentrationProperty);

            LeelcoilWCResultData resultData =
                AlvoNor.Service.Common.Helper.ProcessWithService<LeelcoilWCInputData, LeelcoilWCResultData>(inputData);

            if (resultData == null || !resultData.IsValid)
                return null;

            return new  LorsaRa.Physics.Flows.Characteristics.Cooling.Water.CharacteristicData()
                {
                    TemperatureGradient = resultData.AirTemperatureGradient,
                    ImmediatePower = resultData.ImmediatePower,
                    WaterPressureGradient = resultData.WaterPressureDrop,
                    WaterVolumeFlow = resultData.WaterVolumeFlow
                };
        }

        protected override double EvaluatePressureGradient(double state, double volumeFlow)
        {
            if (state == 0)
                return 0;

            var inputData = new LeelcoilWCInputData();

            FillInputData(inputData);

            inputData.AirVolumeFlow = (float)volumeFlow;
            // Fixed reference conditions make the result depend only on the volume flow and on
            // what FillInputData supplies.
            inputData.AirInletTemperature = 295.15f;
            inputData.AirInletRelativeHumidity = 75f;
            inputData.WaterInletTemperature = 281.15f;
            inputData.WaterOutletTemperature = 285.15f;

            var resultData = AlvoNor.Service.Common.Helper.ProcessWithService<LeelcoilWCInputData, LeelcoilWCResultData>(inputData);
            // A failed call reports a drop of 0, the same value a switched-off coil returns.
            if (resultData == null || !resultData.IsValid)
                return 0;

            return resultData.AirPressureDrop;            
        }
        public class Activator : CharacteristicBase.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Characteristic();
            }
        }
    }
}
