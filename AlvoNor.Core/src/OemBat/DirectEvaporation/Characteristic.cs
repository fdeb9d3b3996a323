/*
 * Direct evaporation coil characteristic that computes its behaviour through an external coil
 * calculation service and picks evaporation or condensation by the sign of state.
 * VolumeFlowToTemperatureGradient reads the air conditions and the liquid temperature from the
 * flows and normalises the refrigerant name. It then hands off to EvaporationGradient for a
 * negative state or to CondensationGradient for a positive one, and each maps a valid result to
 * temperature gradient and power. EvaluatePressureGradient queries the service under fixed
 * conditions. TypeOfRefrigerant is written by Serialize and read back by the nested Activator
 * under the same key, so the two key strings must stay identical.
 */
using System;

using AlvoNor.Service.Common;

using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.DirectEvaporation;


namespace AlvoNor.Core.OemBat.DirectEvaporation
{
    public class Characteristic : CharacteristicBase, LorsaRa.Physics.Flows.Characteristics.DirectEvaporation.ICharacteristic
    {
        private short _typeOfRefrigerant;

        public Characteristic()
        {
        }

        public Characteristic(string lloydType) : base(lloydType)
        {
        }

        public override string Name
        {
            get { return LorsaRa.Physics.Properties.Resources.DirectEvaporationCharacteristic; }
        }

        public short TypeOfRefrigerant
        {
            get { return _typeOfRefrigerant; }
            // SetValue is told whether the value actually differs, so assigning the current value
            // is passed on as no change.
            set { SetValue("TypeOfRefrigerant", (value != _typeOfRefrigerant), value, ref _typeOfRefrigerant, false); }
        }
        
        public LorsaRa.Physics.Flows.Characteristics.DirectEvaporation.ICharacteristicData VolumeFlowToTemperatureGradient(double state, Flow airInput, Flow liquidInput)
        {
            // A zero state gives empty data. A NaN state matches none of the three branches and
            // returns null, the same as a failed service call.
            if (state == 0.0)
                return new LorsaRa.Physics.Flows.Characteristics.DirectEvaporation.CharacteristicData();

            float nAirVolumeFlow = (float)LorsaRa.Physics.Flows.Helper.VolumeFlow(airInput);
            float nAirInletTemperature = (float)LorsaRa.Physics.Flows.Helper.Temperature(airInput);
            float nInputRelativeHumidity = (float)LorsaRa.Physics.Flows.Helper.RelativeHumidity(airInput);
            float nLiquidTemperature = (float)LorsaRa.Physics.Flows.Helper.Temperature(liquidInput) ;
            
            LorsaRa.Physics.Flows.Characteristics.DirectEvaporation.ICharacteristicData data = null;

            // Matched case-insensitively, so "r410a" becomes "410A"; any other name, null
            // included, falls back to "407A".
            string sRefrigerant = liquidInput.Value<string>(AlvoNor.Products.Helper.CoolingMediumProperty);

            if (string.Equals(sRefrigerant, "R32", StringComparison.OrdinalIgnoreCase))
                sRefrigerant = "32";
            else if (string.Equals(sRefrigerant, "R410A", StringComparison.OrdinalIgnoreCase))
                sRefrigerant = "410A";
            else sRefrigerant = "407A";

            if (state < 0)
            {
                // The evaporation temperature comes from the air flow's properties, not from the
                // liquid flow.
                var evaporationTemperature = airInput.DP.Value<double>(AlvoNor.Products.Helper.EvaporationTemperatureProperty);

                
                data = EvaporationGradient(nAirVolumeFlow, nAirInletTemperature, nInputRelativeHumidity, 
                                           nLiquidTemperature, (float)evaporationTemperature, sRefrigerant);
            }
            else if (state > 0)
            {
                // The condensation temperature is likewise read from the air flow's properties.
                var condensationTemperature = airInput.DP.Value<double>(AlvoNor.Products.Helper.CondensationTemperatureProperty);
                data = CondensationGradient(nAirVolumeFlow, nAirInletTemperature, nInputRelativeHumidity,
                                            nLiquidTemperature, (float)condensationTemperature, sRefrigerant);
            }

            return data;
        }

        public override void Serialize(LorsaRa.Common.XML.ISerializationData data)
        {
            base.Serialize(data);

            // Written after the base data; Activator.FillProperties reads the same key back.
            data.AddValueType(_typeOfRefrigerant, "TypeOfRefrigerant");
        }

        protected override double EvaluatePressureGradient(double state, double volumeFlow)
        {
            // state is not consulted, so a drop is computed for any state. Conditions and
            // refrigerant are fixed, so only volume flow and base class data vary, and a failed
            // call gives 0.
            var inputData = new LeelcoilDEInputData();

            FillInputData(inputData);

            inputData.AirVolumeFlow = (float)volumeFlow;
            inputData.AirInletTemperature = 295.15f;
            inputData.AirInletRelativeHumidity = 50f;
            inputData.LiquidTemperature = 323.15f;
            inputData.EvaporationTemperature = 278.15f;
            inputData.Refrigerant = "407A";

            var resultData = AlvoNor.Service.Common.Helper.ProcessWithService<LeelcoilDEInputData, LeelcoilDEResultData>(inputData);
            if (resultData == null || !resultData.IsValid)
                return 0;

            return resultData.AirPressureDrop;
        }

        private LorsaRa.Physics.Flows.Characteristics.DirectEvaporation.ICharacteristicData EvaporationGradient(float volumeFlow, float airInputTemperature, 
                                      float inputRelativeHumidity, float liquidTemperature, float evaporationTemperature, string refrigerant)
        {
            var inputData = new LeelcoilDEInputData();

            // Base class fields are set first, so the arguments below overwrite any overlapping
            // ones.
            FillInputData(inputData);

            inputData.AirVolumeFlow = volumeFlow;
            inputData.AirInletTemperature = airInputTemperature;
            inputData.AirInletRelativeHumidity = inputRelativeHumidity;
            inputData.LiquidTemperature = liquidTemperature;
            inputData.EvaporationTemperature = evaporationTemperature;
            inputData.Refrigerant = refrigerant;

            var resultData = AlvoNor.Service.Common.Helper.ProcessWithService<LeelcoilDEInputData, LeelcoilDEResultData>(inputData);
            
            // Null marks a failed or invalid result, and VolumeFlowToTemperatureGradient returns
            // it unchanged.
            if (resultData == null || !resultData.IsValid)
                return null;

            // Only gradient and power are mapped from the result.
            return new  LorsaRa.Physics.Flows.Characteristics.DirectEvaporation.CharacteristicData()
                {
                    TemperatureGradient = resultData.AirTemperatureGradient,
                    ImmediatePower = resultData.ImmediatePower
                };
        }

        private LorsaRa.Physics.Flows.Characteristics.DirectEvaporation.ICharacteristicData CondensationGradient(float volumeFlow, float airInputTemperature,
                                 float inputRelativeHumidity, float liquidTemperature, float condensingTemperature, string refrigerant)
        {
            // Condensation uses its own input type but the evaporation result type, and it sends a
            // fixed desuperheating value instead of a liquid temperature field.
            var inputData = new LeelcoilDCInputData();

            FillInputData(inputData);

            inputData.AirVolumeFlow = volumeFlow;
            inputData.AirInletTemperature = airInputTemperature;
            inputData.AirInletRelativeHumidity = inputRelativeHumidity;
            inputData.DisuperHeating = 20f;
            inputData.CondensingTemperature = condensingTemperature;
            inputData.Refrigerant = refrigerant;

            var resultData = AlvoNor.Service.Common.Helper.ProcessWithService<LeelcoilDCInputData, LeelcoilDEResultData>(inputData);

            if (resultData == null || !resultData.IsValid)
                return null;

            return new LorsaRa.Physics.Flows.Characteristics.DirectEvaporation.CharacteristicData()
                {
                    TemperatureGradient = resultData.AirTemperatureGradient,
                    ImmediatePower = resultData.ImmediatePower
                };
        }

        public class Activator : CharacteristicBase.Activator
        {
            /// <summary>
            /// Returns a default instance; FillProperties then sets its data from the
            /// deserialization data.
            /// </summary>
            public override object CreateObject(IDeserializationData data)
            {
                return new Characteristic();
            }

            public override void FillProperties(IDeserializationData data, object item)
            {
                // Base properties are filled first, then the stored value is cast directly to
                // short, the property's type.
                base.FillProperties(data, item);
                (item as Characteristic).TypeOfRefrigerant = (short)data.GetPropertyValue("TypeOfRefrigerant");
            }
        }
    }
}
