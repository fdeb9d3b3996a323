/*
 * Builds a flat JSON object of PARAM and OP keys from a coil's input data, serializes it and hands
 * it to a welveVia.Calculation engine, then maps the engine's first result record into a typed
 * result. Each of the four public Compute methods adds its own keys and calls SetCoilParams and
 * SetAirParams for the geometry and air keys they share. Temperatures arrive shifted by 273.15 and
 * are sent as two-decimal invariant-culture strings. A trimmed non-empty string from
 * StartCalculation comes back through the out error and the result's ErrorCode, and only an empty
 * one leads to ReadResults and a result with IsValid set. Every key may be added just once, since
 * JObject.Add throws on a duplicate name.
 */
using AlvoNor.Service.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;

namespace AlvoNor.Service
{
    /// <summary>
    /// DorretixCoil
    /// </summary>
    public class DorretixCoil
    {
        /// <summary>
        /// ComputeWH and ComputeWC both use this instance, calling StartCalculation and then
        /// ReadResults on it; ComputeDE and ComputeDC create their own engine per call instead.
        /// </summary>
        private welveVia.Calculation _calculation = new welveVia.Calculation();

        #region Public Methods

        /// <summary>
        /// goi ham DorretixCoil Goi ham tinh toan
        /// </summary>
        public LeelcoilWHResultData ComputeWH(LeelcoilWHInputData inputData, out string error)
        {
            // Builds the request, runs the engine and maps the OUT_ values; the payload is key for
            // key the same as the one ComputeWC sends, and only the result type differs.
            var jsonData = new JObject();
            jsonData.Add("PARAM3", 1);
            jsonData.Add("PARAM4", true);

            // Both helpers add keys through JObject.Add, so none of their keys may be added again
            // further down or the call throws ArgumentException.
            SetCoilParams(jsonData, inputData);
            // SetAirParams shifts the air temperature by 273.15, so 303.15 goes out as "30.00",
            // and multiplies the volume flow by 3600, so 0.5 becomes "1800.00".
            SetAirParams(jsonData, inputData.AirInletTemperature, inputData.AirInletRelativeHumidity, inputData.AirVolumeFlow);

            jsonData.Add("PARAM49", 7);
            jsonData.Add("PARAM50", -999999);
            jsonData.Add("PARAM51", -999999);
            jsonData.Add("PARAM52", 0);

            // With a positive concentration both the formatted concentration and FluidTypeCode are
            // sent. A zero or negative concentration sends only PARAM43 as 1 and ignores
            // FluidTypeCode, so PARAM43 is added exactly once on either path.
            if (inputData.FluidConcentration > 0)
            {
                jsonData.Add("PARAM42", inputData.FluidConcentration.ToString("F2", CultureInfo.InvariantCulture));
                jsonData.Add("PARAM43", inputData.FluidTypeCode);
            }
            else
            {
                jsonData.Add("PARAM43", 1);
            }

            jsonData.Add("PARAM89", -999999);
            jsonData.Add("PARAM90", -999999);
            jsonData.Add("PARAM91", -999999);
            jsonData.Add("PARAM92", -999999);
            jsonData.Add("PARAM93", -999999);

            // Water temperatures are converted the same way as air temperature, e.g. 280.15
            // becomes "7.00".
            jsonData.Add("PARAM40", (inputData.WaterInletTemperature - 273.15).ToString("F2", CultureInfo.InvariantCulture));
            jsonData.Add("PARAM45", (inputData.WaterOutletTemperature - 273.15).ToString("F2", CultureInfo.InvariantCulture));
            jsonData.Add("PARAM55", -999999);
            jsonData.Add("PARAM47", -999999);
            jsonData.Add("PARAM95", -999999);
            jsonData.Add("PARAM87", 0);

            var jsonString = JsonConvert.SerializeObject(jsonData);

            // The engine reports failure as a message string; after Trim, an empty string is taken
            // as success, so whitespace-only output also counts as success.
            error = _calculation.StartCalculation(jsonString).Trim();

            if (string.IsNullOrEmpty(error))
            {
                var results = _calculation.ReadResults();

                // Only the first record is read. An empty list falls through to the error result,
                // which then has an empty ErrorCode and IsValid left unset.
                if (results.Count > 0)
                {
                    var resultItem = JsonConvert.DeserializeObject(results[0]) as JObject;

                    // Each OUT_ value is parsed from its string form; a failed parse leaves the
                    // variable at 0 and raises no error.
                    double.TryParse(resultItem["OUT_230"].Value<string>(), out double airPressureDrop);
                    double.TryParse(resultItem["OUT_21"].Value<string>(), out double waterPressureDrop);
                    double.TryParse(resultItem["OUT_17"].Value<string>(), out double waterVolumeFlow);
                    double.TryParse(resultItem["OUT_91"].Value<string>(), out double immediatePower);
                    double.TryParse(resultItem["OUT_01"].Value<string>(), out double airTemperatureOut);
                    double.TryParse(resultItem["OUT_05"].Value<string>(), out double airTemperatureIn);

                    // OUT_46 is only written to the console and never reaches the result.
                    Console.WriteLine(resultItem["OUT_46"].Value<string>());

                    // Engine values are rescaled here. Air pressure drop flips sign. Water
                    // pressure drop and power are multiplied by 1000, so 2.5 becomes 2500. Water
                    // flow is divided by 3600, undoing the hourly scaling used for air flow on
                    // input, so 1.8 becomes 0.0005. The gradient is inlet minus outlet air
                    // temperature, e.g. 30 - 18 = 12.
                    return new LeelcoilWHResultData
                    {
                        IsValid = true,
                        AirPressureDrop = -airPressureDrop,
                        AirTemperatureGradient = airTemperatureIn - airTemperatureOut,
                        WaterPressureDrop = waterPressureDrop * 1000,
                        WaterVolumeFlow = waterVolumeFlow / 3600,
                        ImmediatePower = immediatePower * 1000,
                    };
                }
            }

            // Reached on an engine error or an empty result list; error holds the trimmed message,
            // which may be empty.
            return new LeelcoilWHResultData
            {
                ErrorCode = error,
            };
        }

        /// <summary>
        /// Sends exactly the same keys and values as ComputeWH and maps the same outputs with the
        /// same scaling into a LeelcoilWCResultData.
        /// </summary>
        public LeelcoilWCResultData ComputeWC(LeelcoilWCInputData inputData, out string error)
        {
            var jsonData = new JObject();
            jsonData.Add("PARAM3", 1);
            jsonData.Add("PARAM4", true);

            SetCoilParams(jsonData, inputData);
            SetAirParams(jsonData, inputData.AirInletTemperature, inputData.AirInletRelativeHumidity, inputData.AirVolumeFlow);

            jsonData.Add("PARAM49", 7);
            jsonData.Add("PARAM50", -999999);
            jsonData.Add("PARAM51", -999999);
            jsonData.Add("PARAM52", 0);

            if (inputData.FluidConcentration > 0)
            {
                jsonData.Add("PARAM42", inputData.FluidConcentration.ToString("F2", CultureInfo.InvariantCulture));
                jsonData.Add("PARAM43", inputData.FluidTypeCode);
            }
            else
            {
                jsonData.Add("PARAM43", 1);
            }

            jsonData.Add("PARAM89", -999999);
            jsonData.Add("PARAM90", -999999);
            jsonData.Add("PARAM91", -999999);
            jsonData.Add("PARAM92", -999999);
            jsonData.Add("PARAM93", -999999);

            jsonData.Add("PARAM40", (inputData.WaterInletTemperature - 273.15).ToString("F2", CultureInfo.InvariantCulture));
            jsonData.Add("PARAM45", (inputData.WaterOutletTemperature - 273.15).ToString("F2", CultureInfo.InvariantCulture));
            jsonData.Add("PARAM55", -999999);
            jsonData.Add("PARAM47", -999999);
            jsonData.Add("PARAM95", -999999);
            jsonData.Add("PARAM87", 0);

            var jsonString = JsonConvert.SerializeObject(jsonData);

            error = _calculation.StartCalculation(jsonString).Trim();

            if (string.IsNullOrEmpty(error))
            {
                var results = _calculation.ReadResults();

                if (results.Count > 0)
                {
                    var resultItem = JsonConvert.DeserializeObject(results[0]) as JObject;

                    double.TryParse(resultItem["OUT_230"].Value<string>(), out double airPressureDrop);
                    double.TryParse(resultItem["OUT_21"].Value<string>(), out double waterPressureDrop);
                    double.TryParse(resultItem["OUT_17"].Value<string>(), out double waterVolumeFlow);
                    double.TryParse(resultItem["OUT_91"].Value<string>(), out double immediatePower);
                    double.TryParse(resultItem["OUT_01"].Value<string>(), out double airTemperatureOut);
                    double.TryParse(resultItem["OUT_05"].Value<string>(), out double airTemperatureIn);

                    Console.WriteLine(resultItem["OUT_46"].Value<string>());

                    return new LeelcoilWCResultData
                    {
                        IsValid = true,
                        AirPressureDrop = -airPressureDrop,
                        AirTemperatureGradient = airTemperatureIn - airTemperatureOut,
                        WaterPressureDrop = waterPressureDrop * 1000,
                        WaterVolumeFlow = waterVolumeFlow / 3600,
                        ImmediatePower = immediatePower * 1000,
                    };
                }
            }

            return new LeelcoilWCResultData
            {
                ErrorCode = error,
            };
        }

        /// <summary>
        /// Sends PARAM3 as 3 and PARAM49 as 1. In place of the fluid and water keys it sends the
        /// refrigerant, the evaporation and liquid temperatures (each shifted by 273.15) and fixed
        /// OP_ values. It runs on a fresh Calculation instance and returns only air pressure drop,
        /// air temperature gradient and power.
        /// </summary>
        public LeelcoilDEResultData ComputeDE(LeelcoilDEInputData inputData, out string error)
        {
            var jsonData = new JObject();
            jsonData.Add("PARAM3", 3);
            jsonData.Add("PARAM4", true);

            SetCoilParams(jsonData, inputData);
            SetAirParams(jsonData, inputData.AirInletTemperature, inputData.AirInletRelativeHumidity, inputData.AirVolumeFlow);

            jsonData.Add("PARAM49", 1);
            jsonData.Add("PARAM50", -999999);
            jsonData.Add("PARAM51", -999999);
            jsonData.Add("PARAM52", 0);

            jsonData.Add("PARAM69", inputData.Refrigerant);

            // An evaporation temperature of 278.15, for example, goes out as "5.00".
            jsonData.Add("PARAM85", (inputData.EvaporationTemperature - 273.15).ToString("F2", CultureInfo.InvariantCulture));
            jsonData.Add("PARAM86", -999999);
            jsonData.Add("PARAM66", 5);
            jsonData.Add("PARAM68", (inputData.LiquidTemperature - 273.15).ToString("F2", CultureInfo.InvariantCulture));
            jsonData.Add("OP_68", -999999);
            jsonData.Add("PARAM82", 3);

            jsonData.Add("PARAM19", -999999);
            jsonData.Add("OP_08", 1);
            jsonData.Add("OP_67", 1);
            jsonData.Add("OP_66", 1);

            jsonData.Add("PARAM87", 0);
            jsonData.Add("PARAM89", -999999);
            jsonData.Add("PARAM90", -999999);
            jsonData.Add("PARAM91", -999999);
            jsonData.Add("PARAM92", -999999);
            jsonData.Add("PARAM93", -999999);

            jsonData.Add("PARAM55", -999999);
            jsonData.Add("PARAM47", -999999);
            jsonData.Add("PARAM95", -999999);

            // A new engine per call, so this method leaves the shared _calculation field
            // untouched.
            var calculation = new welveVia.Calculation();

            var jsonString = JsonConvert.SerializeObject(jsonData);
            error = calculation.StartCalculation(jsonString).Trim();

            if (string.IsNullOrEmpty(error))
            {
                var results = calculation.ReadResults();

                if (results.Count > 0)
                {
                    var resultItem = JsonConvert.DeserializeObject(results[0]) as JObject;

                    double.TryParse(resultItem["OUT_230"].Value<string>(), out double airPressureDrop);
                    double.TryParse(resultItem["OUT_21"].Value<string>(), out double waterPressureDrop);
                    double.TryParse(resultItem["OUT_17"].Value<string>(), out double waterVolumeFlow);
                    double.TryParse(resultItem["OUT_91"].Value<string>(), out double immediatePower);
                    double.TryParse(resultItem["OUT_01"].Value<string>(), out double airTemperatureOut);
                    double.TryParse(resultItem["OUT_05"].Value<string>(), out double airTemperatureIn);

                    Console.WriteLine(resultItem["OUT_46"].Value<string>());

                    // Scaled like ComputeWH, but no water values are set on this result.
                    return new LeelcoilDEResultData
                    {
                        IsValid = true,
                        AirPressureDrop = -airPressureDrop,
                        AirTemperatureGradient = airTemperatureIn - airTemperatureOut,
                        ImmediatePower = immediatePower * 1000,
                    };
                }
            }
            return new LeelcoilDEResultData
            {
                ErrorCode = error,
            };
        }

        /// <summary>
        /// Sends PARAM3 as 4 and PARAM52 as -999999 rather than 0. It adds the refrigerant, the
        /// condensing temperature shifted by 273.15, and DisuperHeating without that shift, so 5
        /// becomes "5.00". It sends neither the fluid keys nor PARAM89 to PARAM93, uses its own
        /// Calculation instance and returns a LeelcoilDEResultData.
        /// </summary>
        public LeelcoilDEResultData ComputeDC(LeelcoilDCInputData inputData, out string error)
        {
            var jsonData = new JObject();
            jsonData.Add("PARAM3", 4);
            jsonData.Add("PARAM4", true);

            SetCoilParams(jsonData, inputData);
            SetAirParams(jsonData, inputData.AirInletTemperature, inputData.AirInletRelativeHumidity, inputData.AirVolumeFlow);

            jsonData.Add("PARAM49", 1);
            jsonData.Add("PARAM50", -999999);
            jsonData.Add("PARAM51", -999999);
            jsonData.Add("PARAM52", -999999);

            jsonData.Add("PARAM69", inputData.Refrigerant);

            jsonData.Add("PARAM80", -999999);
            jsonData.Add("PARAM84", (inputData.CondensingTemperature - 273.15).ToString("F2", CultureInfo.InvariantCulture));
            jsonData.Add("PARAM67", -999999);
            jsonData.Add("PARAM83", inputData.DisuperHeating.ToString("F2", CultureInfo.InvariantCulture));
            jsonData.Add("PARAM82", 3);

            jsonData.Add("OP_68", -999999);
            jsonData.Add("PARAM19", -999999);

            jsonData.Add("PARAM95", -999999);
            jsonData.Add("PARAM87", 0);

            var calculation = new welveVia.Calculation();

            var jsonString = JsonConvert.SerializeObject(jsonData);
            error = calculation.StartCalculation(jsonString).Trim();

            if (string.IsNullOrEmpty(error))
            {
                var results = calculation.ReadResults();

                if (results.Count > 0)
                {
                    var resultItem = JsonConvert.DeserializeObject(results[0]) as JObject;

                    double.TryParse(resultItem["OUT_230"].Value<string>(), out double airPressureDrop);
                    double.TryParse(resultItem["OUT_21"].Value<string>(), out double waterPressureDrop);
                    double.TryParse(resultItem["OUT_17"].Value<string>(), out double waterVolumeFlow);
                    double.TryParse(resultItem["OUT_91"].Value<string>(), out double immediatePower);
                    double.TryParse(resultItem["OUT_01"].Value<string>(), out double airTemperatureOut);
                    double.TryParse(resultItem["OUT_05"].Value<string>(), out double airTemperatureIn);

                    Console.WriteLine(resultItem["OUT_46"].Value<string>());

                    // Unlike the other three methods, air pressure drop is copied without a sign
                    // change, so an engine value of 120 stays 120 here but would become -120 in
                    // ComputeDE.
                    return new LeelcoilDEResultData
                    {
                        IsValid = true,
                        AirPressureDrop = airPressureDrop,
                        AirTemperatureGradient = airTemperatureIn - airTemperatureOut,
                        ImmediatePower = immediatePower * 1000,
                    };
                }
            }
            return new LeelcoilDEResultData
            {
                ErrorCode = error,
            };

        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Adds the geometry keys shared by all four requests. Counts, fin surface and pattern go
        /// out as given, coil length and fin spacing as two-decimal strings, and the remaining keys
        /// get fixed values.
        /// </summary>
        private static void SetCoilParams(JObject jobject, LeelcoilInputDataBase inputData)
        {
            jobject.Add("PARAM9", -999999);
            jobject.Add("PARAM26", inputData.NumberOfTubes);
            jobject.Add("PARAM57", -999999);
            // Invariant culture keeps a dot as the decimal separator whatever the server locale,
            // and F2 rounds to two places, e.g. 1.234 becomes "1.23".
            jobject.Add("PARAM10", inputData.CoilLenght.ToString("F2", CultureInfo.InvariantCulture));
            jobject.Add("PARAM70", 0);
            jobject.Add("PARAM25", inputData.NumberOfRows);
            jobject.Add("PARAM29", inputData.DistanceBetweenFins.ToString("F2", CultureInfo.InvariantCulture));
            jobject.Add("PARAM22", inputData.NumberOfCircuits);
            jobject.Add("PARAM41", 1);
            jobject.Add("PARAM27", inputData.NumberOfInjections);
            jobject.Add("PARAM33", inputData.SurfaceOfFins);
            jobject.Add("PARAM20", inputData.Pattern);
            jobject.Add("OP_01", 1);
            // TypeOfTube is mapped to OP_09: 0 sends 2, 1 sends 5, and any other value, including
            // negatives, sends 1.
            if (inputData.TypeOfTube == 0)
                jobject.Add("OP_09", 2);
            else if (inputData.TypeOfTube == 1)
                jobject.Add("OP_09", 5);
            else
                jobject.Add("OP_09", 1);
            jobject.Add("OP_03", 1);
            jobject.Add("OP_02", 1);
        }

        /// <summary>
        /// Adds the air inlet keys: temperature shifted by 273.15, relative humidity as given,
        /// volume flow scaled by 3600.
        /// </summary>
        private static void SetAirParams(JObject jobject, double airTemperature, double airRelativeHumidity, double airVolumeFlow)
        {
            jobject.Add("PARAM36", (airTemperature - 273.15).ToString("F2", CultureInfo.InvariantCulture));
            jobject.Add("PARAM37", -999999);
            jobject.Add("PARAM38", -999999);
            jobject.Add("PARAM39", airRelativeHumidity.ToString("F2", CultureInfo.InvariantCulture));
            // Scales the flow from per second to per hour, e.g. 0.75 becomes "2700.00"; the
            // Compute methods divide water flow by 3600 on the way back.
            jobject.Add("PARAM54", (airVolumeFlow * 3600).ToString("F2", CultureInfo.InvariantCulture));
            jobject.Add("PARAM46", -999999);
            jobject.Add("PARAM34", -999999);
            jobject.Add("PARAM97", -999999);
            jobject.Add("PARAM99", 0);
        }

        #endregion Private Methods
    }
}
