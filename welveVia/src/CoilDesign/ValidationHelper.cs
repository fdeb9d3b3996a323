/*
 * Text-to-number checks, unit conversion, configuration lookup and input validation for coil
 * design, as static helpers that keep no state of their own. The parsing helpers replace two
 * string-table entries with the culture's decimal separator before parsing. The string
 * CompareValues overload parses text and passes the number to the numeric overload, which picks a
 * PsychrometricConverter method by the (from, to) unit pair. The path-taking ReadConfigValue and
 * LoadXmlValues search the JSON held by the ParameterCache singleton first and read XML only when
 * that yields nothing. ValidateInputs checks a Variables object, fills some defaults in place and
 * returns the concatenated messages.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Text;
using System.Globalization;
namespace CoilDesign
{
    /// <summary>
    /// Holds only static members; instances carry nothing.
    /// </summary>
    class ValidationHelper
    {
        public ValidationHelper()
        {
        }
        internal static bool IsDecimalText(string text)
        {
            // Entries 2032 and 2029 are both mapped onto GetDecimalSeparator's result, but parsing
            // then uses the invariant format with NumberStyles.Any, so the outcome depends on the
            // current culture as well as on the text.
            text = text.Replace(StringTable.GetString(2032), ValidationHelper.GetDecimalSeparator());
            text = text.Replace(StringTable.GetString(2029), ValidationHelper.GetDecimalSeparator());
            // TryParse reports failure as false rather than throwing; a null text fails earlier,
            // at Replace.
            return double.TryParse(text, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out var _);
        }
        internal static bool IsIntegerText(string text)
        {
            try
            {
                // Only a FormatException becomes false; int.Parse throws others, such as
                // OverflowException for a value outside the int range or ArgumentNullException for
                // null, and those reach the caller.
                int.Parse(text);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
        internal static bool IsDoubleText(string text)
        {
            try
            {
                text = text.Replace(StringTable.GetString(2032), ValidationHelper.GetDecimalSeparator());
                text = text.Replace(StringTable.GetString(2029), ValidationHelper.GetDecimalSeparator());
                // Unlike IsDecimalText, double.Parse here uses the current culture's format and
                // default styles; the parsed value is discarded and only success matters.
                double parsed = double.Parse(text);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
        internal static bool IsOdd(int number)
        {
            // In C# the remainder keeps the dividend's sign, so -3 % 2 is -1; testing for non-zero
            // rather than for 1 keeps negative odd numbers odd.
            return number % 2 != 0;
        }
        internal static string GetDecimalSeparator()
        {
            try
            {
                string separator = "";
                // With UseUserOverride set, the current culture's number decimal separator is
                // used; otherwise the currency decimal separator is used. Both branches read the
                // current thread's culture.
                if (CultureInfo.CurrentCulture.UseUserOverride)
                {

                    separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                }
                else
                {
                    separator = NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator;
                }
                return separator;
            }
            catch (FormatException)
            {
                // The fallback is entry 2032, the same entry IsDecimalText replaces.
                return StringTable.GetString(2032);
            }
        }
        internal static bool CompareValues(string unitFrom, string text, string unitTo, ref double result)
        {
            try
            {
                double value = 0;
                bool isDecimal = ValidationHelper.IsDecimalText(text);
                // Any source unit other than entry 20298 requires decimal text; for that unit,
                // non-decimal text can still reach the fractional parser below.
                if (unitFrom != StringTable.GetString(20298))
                    if (!isDecimal) return false;
                PsychrometricConverter converter = new PsychrometricConverter();

                Exception parseError = null;
                if (unitFrom == StringTable.GetString(20298) && unitTo == StringTable.GetString(2495))
                    if (!isDecimal)
                    {
                        // Only the 20298-to-2495 pair sends non-decimal text to
                        // ParseFractionalInchesToMillimeters; parseError is not inspected, and
                        // true is returned with the converter's result.
                        result = converter.ParseFractionalInchesToMillimeters(text, out parseError);
                        return true;
                    }
                // Any other pair with non-decimal text ends here with false and result unchanged.
                if (!isDecimal) return false;
                value = 
                    ValidationHelper.ParseDecimal(text);
                // Decimal text is parsed by ParseDecimal and converted by the numeric overload,
                // which fills the same ref result.
                return ValidationHelper.CompareValues(unitFrom, value, unitTo, ref result);
            }
            catch (FormatException)
            {
                return false;
            }

        }
        internal static bool CompareValues(string unitFrom, double value, string unitTo, ref double result)
        {
            try
            {
                // Equal units, or the -999999 marker this code uses for an unset number, pass the
                // value straight through, so the marker is not converted into an ordinary-looking
                // number.
                if (unitFrom == unitTo || value == -999999)
                {
                    result = value;
                    return true;
                }
                // Setting result first means a pair matching no branch below still returns true
                // with the value unchanged.
                result = value;
                PsychrometricConverter converter = new PsychrometricConverter();
                // Pairs are tested in order and the first match wins; because each test names both
                // units, one source unit can map to several targets, as entry 7833 does to 7780
                // and to 7982.
                if (unitFrom == StringTable.GetString(7974) && unitTo == StringTable.GetString(2495)) 
                { 
                    result = converter.MetersToMillimeters(value); 
                }
                else if (unitFrom == StringTable.GetString(7977) && unitTo == StringTable.GetString(2495)) 
                {
                    result = converter.FeetToMillimeters(value); 
                }
                else if (unitFrom == StringTable.GetString(20298) && unitTo == StringTable.GetString(2495)) 
                {
                    result = converter.InchesToMillimeters(value); 
                }
                else if (unitFrom == StringTable.GetString(20305)  && unitTo == StringTable.GetString(7775))
                {
                    result = converter.FahrenheitToCelsius(value); 
                }
                else if (unitFrom == StringTable.GetString(7802) && unitTo == StringTable.GetString(7780))
                {
                    result = converter.PerSecondToPerHour(value); 
                }
                else if (unitFrom == StringTable.GetString(7982) && unitTo == StringTable.GetString(7780))
                {
                    result = converter.GramsToKilograms(value); 
                }
                else if (unitFrom == StringTable.GetString(7989) && unitTo == StringTable.GetString(7780))
                {
                    result = converter.MetersPerSecondToKilometersPerHour(value); 
                }
                else if (unitFrom == StringTable.GetString(7789) && unitTo == StringTable.GetString(7780))
                {
                    result = converter.PerSecondToPerMinute(value); 
                }
                else if (unitFrom == StringTable.GetString(7822) && unitTo == StringTable.GetString(7780))
                {
                    result = converter.CubicFeetToCubicMeters(value); 
                }
                else if (unitFrom == StringTable.GetString(7833) && unitTo == StringTable.GetString(7780))
                {
                    result = converter.KilopascalsToMmWater(value); 
                }
                else if (unitFrom == StringTable.GetString(7815) && unitTo == StringTable.GetString(7780))
                {
                    result = converter.ScaledOnePointSixNineOneOneOne(value); 
                }
                else if (unitFrom == StringTable.GetString(20310) && unitTo == StringTable.GetString(7744))
                {
                    result = converter.ScaledOverEightThirtyThree(value); 
                }
                else if (unitFrom == StringTable.GetString(7764) && unitTo == StringTable.GetString(7744))
                {
                    result = converter.ScaledOverThreeThousandFourteen(value); 
                }
                else if (unitFrom == StringTable.GetString(7844) && unitTo == StringTable.GetString(7910))
                {
                    result = converter.PerHourToPerSecond(value); 
                }
                else if (unitFrom == StringTable.GetString(7853) && unitTo == StringTable.GetString(7910))
                {
                    result = converter.PerMinuteToPerSecond(value); 
                }
                else if (unitFrom == StringTable.GetString(7879) && unitTo == StringTable.GetString(7910))
                {
                    result = converter.KilogramsFromPounds(value); 
                }
                else if (unitFrom == StringTable.GetString(20323)  && unitTo == StringTable.GetString(7910))
                {
                    result = converter.ScaledOneThirtyTwoPointTwoSeven(value); 
                }
                else if (unitFrom == StringTable.GetString(8014) && unitTo == StringTable.GetString(7910))
                {
                    result = converter.ScaledSevenNineThreeSix(value); 
                }
                else if (unitFrom == StringTable.GetString(7926) && unitTo == StringTable.GetString(7919))
                {
                    result = converter.FeetToMetersDirect(value);
                }
                else if (unitFrom == StringTable.GetString(7780) && unitTo == StringTable.GetString(7982))
                {
                    result = converter.KilometersToMeters(value );
                }
                else if (unitFrom == StringTable.GetString(7989) && unitTo == StringTable.GetString(7982))
                {
                    result = converter.ScaledByThousandSixHundred(value );
                }
                else if (unitFrom == StringTable.GetString(7996) && unitTo == StringTable.GetString(7982))
                {
                    result = converter.ScaledBy227Point1247(value );
                }
                else if (unitFrom == StringTable.GetString(8003) && unitTo == StringTable.GetString(7982))
                {
                    result = converter.ScaledBy1699Point01(value );
                }
                else if (unitFrom == StringTable.GetString(7833) && unitTo == StringTable.GetString(7982))
                {
                    result = converter.ScaledBy101940Point6(value );
                }
                else if (unitFrom == StringTable.GetString(20336) && unitTo == StringTable.GetString(8285))
                {
                    result = converter.ScaledSixteenths(value);
                }
                else if (unitFrom == StringTable.GetString(8296) && unitTo == StringTable.GetString(8285))
                {
                    result = converter.LitersToCubicMeters(value );
                }
                else if (unitFrom == StringTable.GetString(8285) && unitTo == StringTable.GetString(8296))
                {
                    result = converter.CubicMetersToLiters(value );
                }
                else if (unitFrom == StringTable.GetString(8030) && unitTo == StringTable.GetString(8023))
                {
                    result = converter.PsiToKilopascals(value );
                }
                else if (unitFrom == StringTable.GetString(8037) && unitTo == StringTable.GetString(8023))
                {
                    result = converter.WaterColumnMetersFromKilopascals(value );
                }
                else if (unitFrom == StringTable.GetString(8048) && unitTo == StringTable.GetString(8023))
                {
                    result = converter.InchesOfWaterFromKilopascals(value );
                }
                else if (unitFrom == StringTable.GetString(7948) && unitTo == StringTable.GetString(7963))
                {
                    result = converter.PoundsPerCubicFootToKgPerCubicMeter(value );
                }
                // Returns true whenever no FormatException occurs, whether or not a branch
                // matched.
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
        internal static double ParseDecimal(string text)
        {
            try
            {
                double parsed = 0;
                if (ValidationHelper.IsDecimalText(text))
                {
                    // This replaces entry 2029 with entry 2032 and parses invariantly, while the
                    // check above replaced towards the culture separator; if TryParse fails,
                    // parsed stays 0.
                    double.TryParse(text.Replace(StringTable.GetString(2029), StringTable.GetString(2032)), NumberStyles.Any, NumberFormatInfo.InvariantInfo, out parsed);
                    return parsed;
                }
                // Text rejected by IsDecimalText yields 0, indistinguishable from a parsed zero.
                return 0;
            }
            catch (FormatException)
            {
                return 0;
            }

        }
        internal static double GetFractionalPart(double number)
        {
            try
            {
                // Math.Truncate rounds toward zero, so 3.75 gives 0.75 and -3.75 gives -0.75; the
                // fraction keeps the input's sign.
                return number - Math.Truncate(number);
            }
            catch (FormatException)
            {
                return 0;
            }
        }
        internal static string ReadConfigValue(string configPath, string key)
        {
            try
            {
                string value = "";
                // A non-empty cached JSON is searched first, and a non-empty value found there
                // wins over the XML.
                if (ParameterCache.GetInstance().ConfigJson != "")
                {
                    FindJsonValue(ParameterCache.GetInstance().ConfigJson, key, ref value);
                    if (value != "") return value;
                }

                XmlDocument document = new XmlDocument();
                // The XML comes from the embedded PropertyResources.config text, encoded as UTF-8
                // into a stream.
                MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(PropertyResources.config));
                document.Load(stream);
                // The XPath is entry 20391 followed by the key, evaluated from the document
                // element.
                XmlNode node = document.DocumentElement.SelectSingleNode(StringTable.GetString(20391) + key);
                if (node == null) return "";
                if (node.FirstChild == null) return "";
                // Only the first child's Value is read: for a text child that is its text, while
                // an element child has a null Value and gives an empty string.
                value = node.FirstChild.Value == null ? "" : node.FirstChild.Value;
                return value;
            }
            catch
            {
                // Any failure, such as malformed JSON or XML, yields an empty string, the same as
                // a missing key.
                return "";
            }
        }

        internal static string ReadConfigValue(String key)
        {
            try
            {
                string value = "";
                // Searches only the cached JSON, with no XML fallback; an empty string means not
                // found or failed.
                return FindJsonValue(ParameterCache.GetInstance().ConfigJson, key, ref value);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Depth-first search for key that writes the first match into value. An empty string
        /// stands for nothing found, so a key whose value is itself empty counts as absent and the
        /// search goes on.
        /// </summary>
        private static String FindJsonValue(String json, String key, ref String value)
        {
            try
            {


                // A value already set by an earlier recursive call ends the search at every level,
                // so the first match found wins.
                if (value != "")
                {
                    return value;
                }

                // DeserializeObject<JObject> needs a JSON object at the top; an array or scalar
                // throws, and the catch returns an empty string.
                var jsonObject = JsonConvert.DeserializeObject<JObject>(json);
                foreach (var property in jsonObject)
                {
                    if (value != "")
                    {
                        return value;
                    }
                    // Keys are compared with exact, case-sensitive string equality. ToString gives
                    // a JSON string's text without quotes and an object or array as JSON text.
                    if (property.Key == key)
                    {
                        value = property.Value.ToString();
                        return value;
                    }
                    else if (property.Value.Type.ToString() == StringTable.GetString(20416))
                    {
                        // Only properties whose token type name equals entry 20416 are searched
                        // again, by re-serialising them; the return value is ignored because a hit
                        // arrives through the ref value.
                        FindJsonValue(property.Value.ToString(), key, ref value);
                    }
                }
            }
            catch
            {
                // An exception at this level returns an empty string and leaves the ref value as
                // it was.
                return "";
            }
            // Reached when this level's loop ends without returning, giving whatever value holds,
            // possibly set by a nested call.
            return value;
        }
        internal static List<String> ParseCommaSeparatedList(String json, String key)
        {
            List<String> values = new List<string>();
            try
            {
                string found = "";
                // With nothing found, the list comes back empty rather than null.
                FindJsonValue(json, key, ref found);
                if (found != "")
                {
                    foreach (string item in found.Split(','))
                    {
                        // Each item keeps only the text after its first colon and before any
                        // second one, minus entries 3503, 20429 and 7712 and trimmed: "k1: v1, k2:
                        // v2" gives v1 and v2 when those entries do not occur. An item without a
                        // colon makes parts[1] throw, so the whole call returns null.
                        String[] parts = item.Split(':');
                        values.Add(parts[1].Replace(StringTable.GetString(3503), "").Replace(StringTable.GetString(20429), "").Replace(StringTable.GetString(7712), "").Trim());
                    }
                }
                return values;
            }
            catch
            {
                // Failure gives null, not an empty list.
                return null;
            }
        }
        internal static List<String> LoadXmlValues(String path, String xpath, String attributeName)
        {
            List<String> values = new List<string>();
            try
            {
                if (ParameterCache.GetInstance().ConfigJson != "")
                {
                    // attributeName serves as the JSON key, and JSON values are not upper-cased as
                    // the XML ones below are. A null from ParseCommaSeparatedList makes
                    // values.Count throw, so the method returns null.
                    values = ValidationHelper.ParseCommaSeparatedList(ParameterCache.GetInstance().ConfigJson, attributeName);
                    if (values.Count != 0)
                    {
                        return values;
                    }
                }
                XmlDocument document = new XmlDocument();
                // A missing or malformed file throws, and the method returns null.
                document.Load(path);
                // If the XPath selects nothing, the list is returned empty.
                XmlNode node = document.DocumentElement.SelectSingleNode(xpath);

                if (node != null)
                {
                    for (int i = 0; i < node.ChildNodes.Count; i++)
                    {
                        // Every child must carry attributeName; one without it, or a non-element
                        // child such as a comment whose Attributes is null, throws and the result
                        // becomes null. ToUpper uses the current culture.
                        values.Add(node.ChildNodes[i].Attributes[attributeName].Value.ToUpper());
                    }
                }
                return values;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns every failed rule's message, concatenated in check order; an empty string means
        /// no problem was found. Defaults are written into input, so callers see a changed object.
        /// Three checks return at once with only their own message, dropping the rest: NumberR
        /// outside CALCOLO_VERIFICA, the DM_FH pitch check, and TH_ELH when TH_REFR equals entry
        /// 1756 in CALC_TYPE 3.
        /// </summary>
        internal static string ValidateInputs(welveVia.Variables input, string mode)
        {
            string errors = "";
            // The marker becomes 0 for ThTubFf and ThFinFf; because this comes first, the ThFinFf
            // range check further down always applies.
            if (input.ThTubFf == -999999)  input.ThTubFf = 0;
            if (input.ThFinFf == -999999)  input.ThFinFf = 0;
            // A BATCH of zero or less becomes 1.
            if (input.BATCH <= 0)   input.BATCH = 1;
            // Among whole numbers, CALC_TYPE may be 1, 3, 4, 5, 7 or 8; only 1, 3, 4 and 5 have
            // their own block below, so 7 and 8 get the shared checks alone.
            if (input.CALC_TYPE <= 0 || input.CALC_TYPE > 8 || input.CALC_TYPE == 2 || input.CALC_TYPE == 6) errors += StringTable.GetString(20434);
            // This returns before the defaults further down are applied.
            if (!input.CALCOLO_VERIFICA && input.NumberR > 0)
                return StringTable.GetString(20460) ;
            if (input.TH_EXCH_TYP != 1 && input.TH_EXCH_TYP != 2) errors += StringTable.GetString(20471) ;
            // Outside CALCOLO_VERIFICA at least one of TH_LAT_DB_RQ and TH_TOT_PW_NOM must be set.
            if (!input.CALCOLO_VERIFICA && input.TH_LAT_DB_RQ == -999999 && input.TH_TOT_PW_NOM == -999999)
                errors += StringTable.GetString(20484) ;
            // Most range checks here follow one pattern: skipped when the field holds the marker,
            // otherwise inclusive bounds, so a TH_TOT_PW_NOM of exactly 0.1 or 1000 passes.
            if (input.TH_TOT_PW_NOM != -999999)
                if (input.TH_TOT_PW_NOM < 0.1 || input.TH_TOT_PW_NOM > 1000) errors += StringTable.GetString(20497) ;
            if (input.TH_OVR_PW_RQ != -999999)
                if (input.TH_OVR_PW_RQ < 0 || input.TH_OVR_PW_RQ > 30) errors += StringTable.GetString(20510) ;
            // The default follows the range check, so an unset TH_OVR_PW_RQ is not reported and
            // then becomes 0.
            if (input.TH_OVR_PW_RQ == -999999) input.TH_OVR_PW_RQ = 0;
            if (input.TH_OVERSURF != -999999)
                if (input.TH_OVERSURF < 0 || input.TH_OVERSURF > 30) errors += StringTable.GetString(20523) ;
            if (input.TH_OVERSURF == -999999)
                input.TH_OVERSURF = 0;
            // Only when SURF differs from entry 906 must both the press table and the fin table
            // hold a match; each empty lookup adds its own message.
            if (input.SURF != StringTable.GetString(906))
            {
                if (welveVia.XML_T_PRESSE.GetInstance().FindPressesByGeomSurf(input.GEOM, input.SURF).Count == 0)
                    errors += StringTable.GetString(20536) ;
                if (welveVia.XML_T_ALETTE.GetInstance().FindMatchingFins(input.PLANT, input.GEOM, input.OperationOption02, input.SURF).Count == 0)
                    errors += StringTable.GetString(20549);
            }
            // A mode equal to entry 1257 picks the overload without OptionTubeSurface; any other
            // mode, null included, adds it as a filter. The chosen tube is stored on input either
            // way.
            if (mode == StringTable.GetString(1257))
            {
                input.TUBO_SCAMBIO = welveVia.XML_T_TUBI_SCAMBIO.GetInstance().FindLowestPressureTube(input.COIL_USE, input.GEOM, input.OperationOption01, input.OperationOption09, input.OP_68);
            }
            else
            {
                input.TUBO_SCAMBIO = welveVia.XML_T_TUBI_SCAMBIO.GetInstance().FindLowestPressureTube(input.COIL_USE, input.GEOM, input.OperationOption01, input.OperationOption09, input.OptionTubeSurface, input.OP_68);
            }
            // A tube ID of 0 is reported as no tube found.
            if (input.TUBO_SCAMBIO.ID == 0)
                errors += StringTable.GetString(20562);
            // At least one of TurnsNt, DM_FH, DM_FH_MAX and DM_HFT must be positive, and likewise
            // one of DM_FL and DM_LG_TOT on the next line; the marker counts as not positive.
            if (input.TurnsNt <= 0 && input.DM_FH <= 0 && input.DM_FH_MAX <= 0 && input.DM_HFT <= 0) errors += StringTable.GetString(20575) ;
            if (input.DM_FL <= 0 && input.DM_LG_TOT <= 0) errors += StringTable.GetString(20588) ;
            if (input.CALCOLO_VERIFICA)
            {
                if (input.NumberR <= 0) errors += StringTable.GetString(20601) ;
                // PA may be missing only when OP_45 is 2 and SURF equals entry 906 at once;
                // failing either condition alone still reports PA.
                if (input.PA <= 0 && (input.OP_45 != 2 || input.SURF != StringTable.GetString(906))) errors += StringTable.GetString(20614) ;
                // CoilCount gets its default of 1 only in this branch.
                if (input.CoilCount <= 0) input.CoilCount = 1;
                if (input.NV <= 0 && input.NumberP <= 0) errors += StringTable.GetString(20627) ;
                // OP_35 1 needs an odd NumberP and OP_35 2 an even one, both reporting entry
                // 20640. The cast truncates, so 3.7 counts as 3, odd; an unset NumberP skips both.
                if (input.OP_35 == 1)
                    if (input.NumberP != -999999)
                        if (!CoilDesign.ValidationHelper.IsOdd((int)input.NumberP))
                            errors += StringTable.GetString(20640) ;
                if (input.OP_35 == 2 && input.NumberP != -999999)
                    if (CoilDesign.ValidationHelper.IsOdd((int)input.NumberP))
                        errors += StringTable.GetString(20640) ;
            }
            // Rejects a fin height that is not a whole multiple of the tube pitch, returning only
            // this message and dropping any errors gathered so far. With a pitch of 25 and DM_FH
            // 100, 100/25 = 4 and both roundings agree. With DM_FH 110, 4.4 rounds to 4.4 but
            // to the nearest whole number 4, so it fails. Rounding to three places lets float noise such as
            // 3.9999999 pass only when it rounds up to a whole number.
            if (input.DM_FH != -999999)
                if (Math.Round(input.DM_FH / input.GEOMETRIA.DM_PAS_TU, 3) != Math.Round(input.DM_FH / input.GEOMETRIA.DM_PAS_TU))
                    return StringTable.GetString(20653) ;
            // TH_REF_AP and a positive TH_REF_SLM cannot both be given.
            if (input.TH_REF_AP != -999999 && input.TH_REF_SLM > 0) errors += StringTable.GetString(20664) ;
            if (input.TH_REF_AP != -999999)
                if (input.TH_REF_AP < 80000 || input.TH_REF_AP > 130000) errors += StringTable.GetString(20677) ;
            if (input.TH_REF_SLM != -999999)
                if (input.TH_REF_SLM < 0 || input.TH_REF_SLM > 3000) errors += StringTable.GetString(20690) ;
            // TH_REF_AD_DEN and TH_REF_AD_DEN_D are exclusive, and each is then limited to 1
            // through 1.5.
            if (input.TH_REF_AD_DEN != -999999)
                if (input.TH_REF_AD_DEN_D != -999999)
                    errors += StringTable.GetString(20703) ;
            if (input.TH_REF_AD_DEN != -999999)
                if (input.TH_REF_AD_DEN < 1 || input.TH_REF_AD_DEN > 1.5) errors += StringTable.GetString(20716) ;
            if (input.TH_REF_AD_DEN_D != -999999)
                if (input.TH_REF_AD_DEN_D < 1 || input.TH_REF_AD_DEN_D > 1.5) errors += StringTable.GetString(20729) ;
            if (input.TH_REF_AD != -999999)
                if (input.TH_REF_AD < 1 || input.TH_REF_AD > 7) errors += StringTable.GetString(20742) ;
            // TH_EAT_DB has no marker test, so an unset -999999 fails this range and is reported.
            if (input.TH_EAT_DB < -50 || input.TH_EAT_DB > 100) errors += StringTable.GetString(20755) ;
            // The upper bound is TH_EAT_DB itself: with TH_EAT_DB 27, a TH_EAT_WB of 28 is
            // reported.
            if (input.TH_EAT_WB != -999999)
                if (input.TH_EAT_WB < -50 || input.TH_EAT_WB > input.TH_EAT_DB) errors += StringTable.GetString(20768) ;
            if (input.TH_EAU_ABS != -999999)
                if (input.TH_EAU_ABS < 0 || input.TH_EAU_ABS > 30) errors += StringTable.GetString(20781) ;
            if (input.TH_EAU_REL != -999999)
                if (input.TH_EAU_REL < 0 || input.TH_EAU_REL > 100) errors += StringTable.GetString(20794) ;
            // With OP_VENT 0, one of TH_VOL_A_FL, TH_AIR_SPD, TH_MAS_DA_FL and TH_MAS_MA_FL must
            // be set.
            if (input.OP_VENT == 0d)
                if (input.TH_VOL_A_FL == -999999 && input.TH_AIR_SPD == -999999 && input.TH_MAS_DA_FL == -999999 && input.TH_MAS_MA_FL == -999999)
                    errors += StringTable.GetString(20807) ;
            if (input.TH_VOL_A_FL != -999999)
                if (input.TH_VOL_A_FL < 0 || input.TH_VOL_A_FL > 500000) errors += StringTable.GetString(20820) ;
            if (input.TH_MAS_DA_FL != -999999)
                if (input.TH_MAS_DA_FL < 0 || input.TH_MAS_DA_FL > 100) errors += StringTable.GetString(20833) ;
            if (input.TH_MAS_MA_FL != -999999)
                if (input.TH_MAS_MA_FL < 0 || input.TH_MAS_MA_FL > 100) errors += StringTable.GetString(20846) ;
            if (input.TH_AIR_SPD != -999999)
                if (input.TH_AIR_SPD < 0.1 || input.TH_AIR_SPD > 10) errors += StringTable.GetString(20859) ;
            // OP_VENT 1 or 2 with ID_FAN 9999 needs all of Q_MAX, Q_MIN, K0, K1 and K2; one unset
            // value triggers the message.
            if (input.OP_VENT == 1d || input.OP_VENT == 2d)
                if (input.ID_FAN == 9999)
                    if (input.Q_MAX == -999999 || input.Q_MIN == -999999 || input.K0 == -999999 || input.K1 == -999999 || input.K2 == -999999)
                        errors += StringTable.GetString(20872) ;
            // Because of the default at the top, an unset ThFinFf arrives here as 0 and passes.
            if (input.ThFinFf != -999999)
                if (input.ThFinFf < 0 || input.ThFinFf > 0.001) errors += StringTable.GetString(20885) ;
            if (input.CALC_TYPE == 1)
            {
                // ILIQ may be 1 through 5 or exactly 99; 99 also needs TH_DL, TH_RMUL, TH_CTL and
                // TH_CPL all set.
                if (input.ILIQ != -999999)
                    if (input.ILIQ < 1 || (input.ILIQ > 5 && input.ILIQ != 99)) errors += StringTable.GetString(20898) ;
                if (input.ILIQ == 99 && (input.TH_DL == -999999 || input.TH_RMUL == -999999 || input.TH_CTL == -999999 || input.TH_CPL == -999999)) errors += StringTable.GetString(20911) ;
                if (input.TH_DL != -999999)
                    if (input.TH_DL < 1 || input.TH_DL > 2000) errors += StringTable.GetString(20924) ;
                if (input.TH_RMUL != -999999)
                    if (input.TH_RMUL < 0 || input.TH_RMUL > 5) errors += StringTable.GetString(20937) ;
                if (input.TH_CTL != -999999)
                    if (input.TH_CTL < 0 || input.TH_CTL > 100000) errors += StringTable.GetString(20950) ;
                if (input.TH_CPL != -999999)
                    if (input.TH_CPL < 0 || input.TH_CPL > 100000) errors += StringTable.GetString(20963) ;
                // For ILIQ strictly between 1 and 5, exactly one of TH_FL_PERC_V and TH_FL_PERC
                // must be set: neither gives entry 20976, both give 20989. They share the 10 to 60
                // range and message 21002.
                if (input.ILIQ > 1 && input.ILIQ < 5 && input.TH_FL_PERC_V == -999999 && input.TH_FL_PERC == -999999)
                    errors += StringTable.GetString(20976) ;
                if (input.ILIQ > 1 && input.ILIQ < 5 && input.TH_FL_PERC_V != -999999 && input.TH_FL_PERC != -999999)
                    errors += StringTable.GetString(20989) ;
                if (input.TH_FL_PERC_V != -999999)
                    if (input.TH_FL_PERC_V < 10 || input.TH_FL_PERC_V > 60) errors += StringTable.GetString(21002) ;
                if (input.TH_FL_PERC != -999999)
                    if (input.TH_FL_PERC < 10 || input.TH_FL_PERC > 60) errors += StringTable.GetString(21002) ;
                if (input.ILIQ == 5 && input.TH_FP == -999999) errors += StringTable.GetString(21015) ;
                // An unset TH_FP is not above 600000, so the upper test needs no marker check; a
                // set value must exceed 1 and be at most 600000.
                if ((input.TH_FP != -999999 && input.TH_FP <= 1) || input.TH_FP > 600000) errors += StringTable.GetString(21028) ;
                // TH_EFT is required in CALC_TYPE 1 for every ILIQ.
                if (input.TH_EFT == -999999) errors += StringTable.GetString(21041) ;
                if (input.TH_EFT != -999999 && input.ILIQ == 1 &&
                    (input.TH_EFT < 0.1 || input.TH_EFT > 95))
                    errors += StringTable.GetString(21054) ;
                // For ILIQ 5 the upper bound grows with TH_FP: with TH_FP 100000, 5.4828 ×
                // 80000^0.2528 ≈ 5.4828 × 17.36 ≈ 95.2. With TH_FP unset, the power of a negative
                // base is NaN, so only the 0.1 lower bound can trigger this message.
                if (input.TH_EFT != -999999 && input.ILIQ == 5 &&
                    (input.TH_EFT < 0.1 || input.TH_EFT > 5.4828 * Math.Pow(input.TH_FP * 0.8, .2528)))
                    errors += StringTable.GetString(21067) ;
                // At least one of TH_VOL_F_FL, TH_MAS_F_FL and TH_LFT must be set.
                if (input.TH_VOL_F_FL == -999999 && input.TH_MAS_F_FL == -999999 && input.TH_LFT == -999999)
                    errors += StringTable.GetString(21080) ;
                if (input.TH_VOL_F_FL != -999999)
                    if (input.TH_VOL_F_FL < 0.1 || input.TH_VOL_F_FL > 500) errors += StringTable.GetString(21093) ;
                if (input.TH_MAS_F_FL != -999999)
                    if (input.TH_MAS_F_FL < 0.01 || input.TH_MAS_F_FL > 500) errors += StringTable.GetString(21106) ;
                // With TH_LFT set and TH_EXCH_TYP 1, a TH_EFT below TH_EAT_DB requires
                // TH_LAT_DB_RQ not below TH_EFT; the next block mirrors this for TH_EFT above
                // TH_EAT_DB.
                if (input.TH_LFT != -999999)
                    if (input.TH_EXCH_TYP == 1)
                    {
                        if (input.TH_LAT_DB_RQ != -999999 && input.TH_EFT < input.TH_EAT_DB && input.TH_LAT_DB_RQ < input.TH_EFT)
                            errors += StringTable.GetString(21119) ;
                    }
                if (input.TH_LFT != -999999 && input.TH_EXCH_TYP == 1 && input.TH_LAT_DB_RQ != -999999)
                {
                    if (input.TH_EFT > input.TH_EAT_DB && input.TH_LAT_DB_RQ > input.TH_EFT)
                        errors += StringTable.GetString(21132) ;
                }
                // TH_LFT must not pass TH_EFT on the side away from TH_EAT_DB: with TH_EFT 7 and
                // TH_EAT_DB 27, a TH_LFT of 5 is reported; with TH_EFT 60 and TH_EAT_DB 20, a
                // TH_LFT of 65 fails the next test. Equal TH_EFT and TH_EAT_DB skip both.
                if (input.TH_LFT != -999999)
                    if (input.TH_EFT < input.TH_EAT_DB && input.TH_LFT < input.TH_EFT) errors += StringTable.GetString(21145) ;
                if (input.TH_LFT != -999999)
                    if (input.TH_EFT > input.TH_EAT_DB && input.TH_LFT > input.TH_EFT) errors += StringTable.GetString(21158) ;
                // For TH_EXCH_TYP 2 the same two-sided test compares TH_LAT_DB_RQ with TH_LFT
                // instead of TH_EFT.
                if (input.TH_LFT != -999999 && input.TH_EXCH_TYP == 2)
                {
                    if (input.TH_LAT_DB_RQ != -999999 && input.TH_EFT < input.TH_EAT_DB && input.TH_LAT_DB_RQ < input.TH_LFT)
                        errors += StringTable.GetString(21171) ;
                }
                if (input.TH_LFT != -999999 && input.TH_EXCH_TYP == 2 && input.TH_LAT_DB_RQ != -999999)
                {
                    if (input.TH_EFT > input.TH_EAT_DB && input.TH_LAT_DB_RQ > input.TH_LFT) errors += StringTable.GetString(21184) ;
                }
                // TH_FPD_RQ may reach 300 here; CALC_TYPE 3 and 4 cap it at 100.
                if (input.TH_FPD_RQ != -999999)
                    if (input.TH_FPD_RQ < 1 || input.TH_FPD_RQ > 300) errors += StringTable.GetString(21197) ;
                // With none of TH_EAT_WB, TH_EAU_ABS and TH_EAU_REL set, a TH_EFT below TH_EAT_DB
                // adds entry 21210; CALC_TYPE 3 demands one of them in every case.
                if (input.TH_EAT_WB == -999999 && input.TH_EAU_ABS == -999999 && input.TH_EAU_REL == -999999)
                    if (input.TH_EFT < input.TH_EAT_DB) errors += StringTable.GetString(21210) ;
            }
            else if (input.CALC_TYPE == 3)
            {
                if (input.TH_EAT_WB == -999999 && input.TH_EAU_ABS == -999999 && input.TH_EAU_REL == -999999)
                    errors += StringTable.GetString(21210);
                // ThSuperheatHtg and TH_DT_SUB are defaulted before their range checks, so those
                // checks always run and an unset value passes as 0.
                if (input.ThSuperheatHtg == -999999) input.ThSuperheatHtg = 0;
                if (input.TH_DT_SUB == -999999) input.TH_DT_SUB = 0;
                if (input.ThSuperheatHtg != -999999)
                    if (input.ThSuperheatHtg < 0 || input.ThSuperheatHtg > 25) errors += StringTable.GetString(21223) ;
                if (input.TH_DT_SUB != -999999)
                    if (input.TH_DT_SUB < 0 || input.TH_DT_SUB > 10) errors += StringTable.GetString(21236) ;
                // Exactly one of ThEvapPressureSg and ThStartSuctionSg must be set: both give
                // entry 21249, neither gives 21262.
                if (input.ThEvapPressureSg != -999999)
                    if (input.ThStartSuctionSg != -999999) errors += StringTable.GetString(21249) ;
                if (input.ThEvapPressureSg == -999999)
                    if (input.ThStartSuctionSg == -999999) errors += StringTable.GetString(21262) ;
                // A TH_ELH outside 100000 to 300000, unset included, returns only this message.
                if (input.TH_REFR == StringTable.GetString(1756))
                    if (input.TH_ELH < 100000 || input.TH_ELH > 300000) return StringTable.GetString(21275);
                // Any other TH_REFR must leave TH_ELH unset or 0, and needs ThermalTc set, nonzero
                // and between 30 and 80.
                if (input.TH_REFR != StringTable.GetString(1756))
                    if (input.TH_ELH != -999999)
                        if (input.TH_ELH != 0) errors += StringTable.GetString(21286);
                if (input.ThEvapPressureSg != -999999)
                    if (input.ThEvapPressureSg < 10000 || input.ThEvapPressureSg > 5000000) errors += StringTable.GetString(21299) ;
                if (input.ThStartSuctionSg != -999999)
                    if (input.ThStartSuctionSg < -50 || input.ThStartSuctionSg > 20) errors += StringTable.GetString(21312) ;
                if (input.TH_REFR != StringTable.GetString(1756) && (input.ThermalTc == -999999 || input.ThermalTc == 0))
                    errors += StringTable.GetString(21325) ;
                if (input.TH_REFR != StringTable.GetString(1756) && input.ThermalTc != -999999)
                    if (input.ThermalTc < 30 || input.ThermalTc > 80) errors += StringTable.GetString(21338) ;
                // TH_EAT_DB must be at least ThStartSuctionSg plus ThSuperheatHtg: with 5 and 5, a
                // TH_EAT_DB of 9 is reported. With ThStartSuctionSg unset the sum is near -999999,
                // so the test does not fire.
                if (input.TH_EXCH_TYP == 1)
                    if (input.TH_EAT_DB < input.ThStartSuctionSg + input.ThSuperheatHtg) errors += StringTable.GetString(21351) ;
                // TH_EXCH_TYP 2 applies the same floor to TH_LAT_DB_RQ, only when it is set.
                if (input.TH_EXCH_TYP == 2 && input.TH_LAT_DB_RQ != -999999)
                    if (input.TH_LAT_DB_RQ < input.ThStartSuctionSg + input.ThSuperheatHtg) errors += StringTable.GetString(21364) ;
                if (input.TH_FPD_RQ != -999999)
                    if (input.TH_FPD_RQ < 1 || input.TH_FPD_RQ > 100) errors += StringTable.GetString(21377) ;
                if (input.TH_PERC_RPD_OK != -999999)
                    if (input.TH_PERC_RPD_OK < 0 || input.TH_PERC_RPD_OK > 100) errors += StringTable.GetString(21390) ;
            }
            else if (input.CALC_TYPE == 4)
            {
                // As in CALC_TYPE 3, the defaults come before the range checks, though TH_DT_SUB
                // may reach 20 here.
                if (input.ThermalDtSurge == -999999) input.ThermalDtSurge = 0;
                if (input.TH_DT_SUB == -999999) input.TH_DT_SUB = 0;
                if (input.ThermalDtSurge != -999999)
                    if (input.ThermalDtSurge < 0 || input.ThermalDtSurge > 100) errors += StringTable.GetString(21403) ;
                if (input.TH_DT_SUB != -999999)
                    if (input.TH_DT_SUB < 0 || input.TH_DT_SUB > 20) errors += StringTable.GetString(21416) ;
                // ThStartSuctionHg, TH_CD_T_MID and ThermalCpHg are exclusive: each set pair adds
                // entry 21429, so all three set add it three times, and the check after these
                // requires at least one.
                if (input.ThStartSuctionHg != -999999 && input.TH_CD_T_MID != -999999) errors += StringTable.GetString(21429) ;
                if (input.ThermalCpHg != -999999 && input.ThStartSuctionHg != -999999) errors += StringTable.GetString(21429) ;
                if (input.ThermalCpHg != -999999 && input.TH_CD_T_MID != -999999) errors += StringTable.GetString(21429) ;
                if (input.ThermalCpHg == -999999)
                    if (input.TH_CD_T_MID == -999999 && input.ThStartSuctionHg == -999999) errors += StringTable.GetString(21442) ;
                if (input.ThermalCpHg != -999999)
                    if (input.ThermalCpHg < 100000 || input.ThermalCpHg > 10000000) errors += StringTable.GetString(21455) ;
                // ThStartSuctionHg and TH_CD_T_MID share the 25 to 100 range and message 21468.
                if (input.ThStartSuctionHg != -999999)
                    if (input.ThStartSuctionHg < 25 || input.ThStartSuctionHg > 100) errors += StringTable.GetString(21468) ;
                if (input.TH_CD_T_MID != -999999)
                    if (input.TH_CD_T_MID < 25 || input.TH_CD_T_MID > 100) errors += StringTable.GetString(21468) ;
                if (input.TH_FPD_RQ != -999999)
                    if (input.TH_FPD_RQ < 1 || input.TH_FPD_RQ > 100) errors += StringTable.GetString(21481) ;
                if (input.TH_PERC_RPD_OK != -999999)
                    if (input.TH_PERC_RPD_OK < 0 || input.TH_PERC_RPD_OK > 100) errors += StringTable.GetString(21494) ;
            }
            else if (input.CALC_TYPE == 5)
            {
                // CALC_TYPE 5 requires TH_EGP, TH_EGT and TH_LGT, range-checks each, and accepts
                // only the TH_REFR equal to entry 1756.
                if (input.TH_EGP == -999999) errors += StringTable.GetString(21507);
                if (input.TH_EGT == -999999) errors += StringTable.GetString(21520);
                if (input.TH_LGT == -999999) errors += StringTable.GetString(21533);
                if (input.TH_EGP != -999999)
                    if (input.TH_EGP < 8000000 || input.TH_EGP > 120000000) errors += StringTable.GetString(21546) ;
                if (input.TH_EGT != -999999)
                    if (input.TH_EGT < 0 || input.TH_EGT > 200) errors += StringTable.GetString(21559) ;
                if (input.TH_LGT != -999999)
                    if (input.TH_LGT < 0 || input.TH_LGT > 100) errors += StringTable.GetString(21572) ;
                if (input.TH_REFR != StringTable.GetString(1756)) errors += StringTable.GetString(21585) ;
            }
            // No separator is added between messages here, so any spacing comes from the
            // string-table text itself.
            return errors;
        }
    }
}
