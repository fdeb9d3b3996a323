/*
 * Reads a delimited block of key:unit pairs out of a larger text. It records in the shared
 * valueCache field which unit each known quantity was given in, and passes the matching value in
 * the caller's Variables through ValidationHelper.CompareValues. The text between the
 * latInputJsonStart and latInputJsonEnd markers is cut out and stripped of braces. It is then
 * split on commas, and each pair is split on colons, with the first part as key and the second as
 * unit token. A fresh UnitConfiguration replaces valueCache on every parse that finds the start
 * marker. Errors come back as the returned string instead of being thrown.
 */
using System;
using CoilDesign;

namespace welveVia
{
    public partial class Calculation
    {
        /// <summary>
        /// Returns an empty string when the start marker is absent or every pair has been handled,
        /// and the exception message when any step throws. Because v is passed by ref, each value
        /// written to it is visible to the caller. A field holding -999999 is skipped and keeps
        /// that value. Work done before an exception is not rolled back: valueCache and v keep
        /// whatever the pairs before the failing one set.
        /// </summary>
        private string ParseMeasureRecord(string lat, ref Variables v)
        {
            // The whole parse sits in one try, so every failure ends up as the returned message
            // instead of reaching the caller. That covers a missing end marker, a recognised key
            // with no colon after it, and any exception raised inside CompareValues.
            try
            {

                // String.IndexOf(string) uses a culture-sensitive comparison and finds the first
                // occurrence of the start marker.
                int i_start = lat.IndexOf(latInputJsonStart);
                // With no start marker there is nothing to parse. The method returns the same
                // empty string as a successful parse and leaves valueCache and v untouched.
                if (i_start < 0) return "";
                // The end marker is searched from position 0, not from i_start. If it is absent
                // (-1) or appears before the start marker, the length i_end - i_start is negative.
                // Substring then throws, and the catch turns that into the returned message.
                int i_end = lat.IndexOf(latInputJsonEnd);
                // The cut runs from the start marker up to, but not including, the end marker. The
                // Replace calls then remove every copy of either marker inside it. For example, a
                // start marker, then "{TH_TOT_PW:KW, PA:MM}", then the end marker leaves
                // jsonstring as "{TH_TOT_PW:KW, PA:MM}".
                string jsonstring = lat.Substring(i_start, i_end - i_start).Replace(latInputJsonStart,"").Replace(latInputJsonEnd, "");
                // In the example, splitting on '{' gives ["", "TH_TOT_PW:KW, PA:MM}"], so element
                // 1 holds the pairs and anything before the first brace is dropped.
                string[] sps = jsonstring.Split('{');
               
                // Without any '{' the split has a single element, and the block is used as it is,
                // including any '}' it contains.
                if(sps.Length>1)
                {
                    // Only element 1 is kept, so text after a second '{' is discarded. Removing
                    // every '}' turns the example into "TH_TOT_PW:KW, PA:MM".
                    jsonstring= sps[1].Replace("}","");

                }
                // Pairs are separated by commas only; the example yields "TH_TOT_PW:KW" and "
                // PA:MM". Keys and tokens are compared after Trim, so surrounding spaces are fine.
                // A quoted key such as "\"PA\"" keeps its quotes and matches no branch.
                sps=jsonstring.Split(',');
                // valueCache is replaced on every parse that gets this far. Any quantity whose key
                // is absent from the block keeps whatever the UnitConfiguration constructor sets,
                // not the unit chosen by an earlier call.
                valueCache = new UnitConfiguration();
                // Pairs are handled one at a time and independently. A key that appears twice is
                // processed twice: its valueCache field ends with the later token, and its v field
                // goes through CompareValues again, starting from the value the first pass
                // produced.
                foreach (string s in sps)
                {
                    // ds[0] is the key and ds[1] the unit token; text after a second colon is
                    // ignored. A pair with no colon gives a one-element array. That is harmless
                    // for an unknown key, because ds[1] is only read inside a matching branch, but
                    // a known key then throws IndexOutOfRangeException.
                    string[] ds = s.Split(':');
                    // d is reset to 0 for every pair and handed to CompareValues by ref. Whatever
                    // it holds after that call replaces the v field, so the stored value comes
                    // only from that call.
                    double d = 0;

                    // Keys are matched with ordinal, case-sensitive string equality in one else-if
                    // chain. A key that matches no branch falls through and changes nothing.
                    if (ds[0].Trim() == "TH_TOT_PW")
                    {
                        // Only the listed tokens set ActivePowerMeasure. Any other token leaves
                        // that field as the new UnitConfiguration set it, but the value is still
                        // passed to CompareValues together with that raw token.
                        if (ds[1].Trim() == "KW")
                        {
                            valueCache.ActivePowerMeasure = UnitConfiguration.PowerUnit.Kilowatt;
                        }
                        else if (ds[1].Trim() == "KBTU/H")
                        {
                            valueCache.ActivePowerMeasure = UnitConfiguration.PowerUnit.KilocaloriePerHour;
                        }
                        else if (ds[1].Trim() == "COUNT/M")
                        {
                            valueCache.ActivePowerMeasure = UnitConfiguration.PowerUnit.BtuPerHour;
                        }
                        // A v field equal to -999999 is left alone. Any other value goes to
                        // CompareValues with the trimmed token, the current value and a fixed unit
                        // literal chosen per branch, here "KW". The result written back is d.
                        if (v.TH_TOT_PW_NOM != -999999)
                        {
                            bool t = ValidationHelper.CompareValues(ds[1].Trim(), v.TH_TOT_PW_NOM, "KW", ref d);
                            v.TH_TOT_PW_NOM = d;
                        }
                    }
                    else if (ds[0].Trim() == "TH_LAT_DB_RQ")
                    {
                        // Each temperature key writes its own ActiveTemperatureMeasure_ field, so
                        // the unit of TH_LAT_DB_RQ, TH_EAT_DB and the other temperature quantities
                        // is tracked separately in valueCache.
                        if (ds[1].Trim() == "C ")
                        {
                            valueCache.ActiveTemperatureMeasure_TH_LAT_DB_RQ = UnitConfiguration.TemperatureUnit.Celsius;
                        }
                        else if (ds[1].Trim() == "F ")
                        {
                            valueCache.ActiveTemperatureMeasure_TH_LAT_DB_RQ = UnitConfiguration.TemperatureUnit.Fahrenheit;
                        }
                        // The sentinel check reads the v field as it stands before this pair. A
                        // value still at -999999 therefore gets its valueCache unit field set by
                        // the code above, but is not converted.
                        if (v.TH_LAT_DB_RQ != -999999)
                        {
                            bool t = ValidationHelper.CompareValues(ds[1].Trim(), v.TH_LAT_DB_RQ, "KW", ref d);
                            v.TH_LAT_DB_RQ = d;
                        }
                    }
                    else if (ds[0].Trim() == "TH_EAT_DB")
                    {
                        if (ds[1].Trim() == "C ")
                        {
                            valueCache.ActiveTemperatureMeasure_TH_EAT_DB = UnitConfiguration.TemperatureUnit.Celsius;
                        }
                        else if (ds[1].Trim() == "F ")
                        {
                            valueCache.ActiveTemperatureMeasure_TH_EAT_DB = UnitConfiguration.TemperatureUnit.Fahrenheit;
                        }
                        if (v.TH_EAT_DB != -999999)
                        {
                            bool t = ValidationHelper.CompareValues(ds[1].Trim(), v.TH_EAT_DB, "KW", ref d);
                            v.TH_EAT_DB = d;
                        }
                    }
                    else if (ds[0].Trim() == "TH_EAT_WB")
                    {
                        if (ds[1].Trim() == "C ")
                        {
                            valueCache.ActiveTemperatureMeasure_TH_EAT_WB = UnitConfiguration.TemperatureUnit.Celsius;
                        }
                        else if (ds[1].Trim() == "F ")
                        {
                            valueCache.ActiveTemperatureMeasure_TH_EAT_WB = UnitConfiguration.TemperatureUnit.Fahrenheit;
                        }
                        if (v.TH_EAT_WB != -999999)
                        {
                            bool t = ValidationHelper.CompareValues(ds[1].Trim(), v.TH_EAT_WB, "KW", ref d);
                            v.TH_EAT_WB = d;
                        }
                    }
                    else if (ds[0].Trim() == "TH_EFT")
                    {
                        if (ds[1].Trim() == "C ")
                        {
                            valueCache.ActiveTemperatureMeasure_TH_EFT = UnitConfiguration.TemperatureUnit.Celsius;
                        }
                        else if (ds[1].Trim() == "F ")
                        {
                            valueCache.ActiveTemperatureMeasure_TH_EFT = UnitConfiguration.TemperatureUnit.Fahrenheit;
                        }
                        if (v.TH_EFT != -999999)
                        {
                            bool t = ValidationHelper.CompareValues(ds[1].Trim(), v.TH_EFT, "KW", ref d);
                            v.TH_EFT = d;
                        }
                    }
                    else if (ds[0].Trim() == "TH_LFT")
                    {
                        if (ds[1].Trim() == "C ")
                        {
                            valueCache.ActiveTemperatureMeasure_TH_LFT = UnitConfiguration.TemperatureUnit.Celsius;
                        }
                        else if (ds[1].Trim() == "F ")
                        {
                            valueCache.ActiveTemperatureMeasure_TH_LFT = UnitConfiguration.TemperatureUnit.Fahrenheit;
                        }
                        if (v.TH_LFT != -999999)
                        {
                            bool t = ValidationHelper.CompareValues(ds[1].Trim(), v.TH_LFT, "KW", ref d);
                            v.TH_LFT = d;
                        }
                    }
                    else if (ds[0].Trim() == "TH_ST_SG")
                    {
                        if (ds[1].Trim() == "C ")
                        {
                            valueCache.ActiveTemperatureMeasure_TH_ST_SG = UnitConfiguration.TemperatureUnit.Celsius;
                        }
                        else if (ds[1].Trim() == "F ")
                        {
                            valueCache.ActiveTemperatureMeasure_TH_ST_SG = UnitConfiguration.TemperatureUnit.Fahrenheit;
                        }
                        // From here on several keys write to v members whose names differ from the
                        // key; TH_ST_SG, for example, updates ThStartSuctionSg. Renaming the key
                        // text or the member means changing both the comparison and the two v
                        // references in the branch.
                        if (v.ThStartSuctionSg != -999999)
                        {
                            bool t = ValidationHelper.CompareValues(ds[1].Trim(), v.ThStartSuctionSg, "KW", ref d);
                            v.ThStartSuctionSg = d;
                        }
                    }
                    else if (ds[0].Trim() == "TH_ST_HG")
                    {
                        if (ds[1].Trim() == "C ")
                        {
                            valueCache.ActiveTemperatureMeasure_TH_ST_HG = UnitConfiguration.TemperatureUnit.Celsius;
                        }
                        else if (ds[1].Trim() == "F ")
                        {
                            valueCache.ActiveTemperatureMeasure_TH_ST_HG = UnitConfiguration.TemperatureUnit.Fahrenheit;
                        }
                        if (v.ThStartSuctionHg != -999999)
                        {
                            bool t = ValidationHelper.CompareValues(ds[1].Trim(), v.ThStartSuctionHg, "KW", ref d);
                            v.ThStartSuctionHg = d;
                        }
                    }
                    else if (ds[0].Trim() == "TH_SUP_HTG")
                    {
                        if (ds[1].Trim() == "C ")
                        {
                            valueCache.ActiveTemperatureMeasure_TH_SUP_HTG = UnitConfiguration.TemperatureUnit.Celsius;
                        }
                        else if (ds[1].Trim() == "F ")
                        {
                            valueCache.ActiveTemperatureMeasure_TH_SUP_HTG = UnitConfiguration.TemperatureUnit.Fahrenheit;
                        }
                        if (v.ThSuperheatHtg != -999999)
                        {
                            bool t = ValidationHelper.CompareValues(ds[1].Trim(), v.ThSuperheatHtg, "KW", ref d);
                            v.ThSuperheatHtg = d;
                        }
                    }
                    else if (ds[0].Trim() == "TH_TC")
                    {
                        if (ds[1].Trim() == "C ")
                        {
                            valueCache.ActiveTemperatureMeasure_TH_TC = UnitConfiguration.TemperatureUnit.Celsius;
                        }
                        else if (ds[1].Trim() == "F ")
                        {
                            valueCache.ActiveTemperatureMeasure_TH_TC = UnitConfiguration.TemperatureUnit.Fahrenheit;
                        }
                        // As in the neighbouring branches, the key TH_TC reads and writes
                        // v.ThermalTc. The valueCache field follows the key name instead, as
                        // ActiveTemperatureMeasure_TH_TC.
                        if (v.ThermalTc != -999999)
                        {
                            bool t = ValidationHelper.CompareValues(ds[1].Trim(), v.ThermalTc, "KW", ref d);
                            v.ThermalTc = d;
                        }
                    }
                    else if (ds[0].Trim() == "TH_DT_SUB")
                    {
                        if (ds[1].Trim() == "C ")
                        {
                            valueCache.ActiveTemperatureMeasure_TH_DT_SUB = UnitConfiguration.TemperatureUnit.Celsius;
                        }
                        else if (ds[1].Trim() == "F ")
                        {
                            valueCache.ActiveTemperatureMeasure_TH_DT_SUB = UnitConfiguration.TemperatureUnit.Fahrenheit;
                        }
                        if (v.TH_DT_SUB != -999999)
                        {
                            bool t = ValidationHelper.CompareValues(ds[1].Trim(), v.TH_DT_SUB, "KW", ref d);
                            v.TH_DT_SUB = d;
                        }
                    }
                    else if (ds[0].Trim() == "TH_DT_SUR")
                    {
                        if (ds[1].Trim() == "C ")
                        {
                            valueCache.ActiveTemperatureMeasure_TH_DT_SUR = UnitConfiguration.TemperatureUnit.Celsius;
                        }
                        else if (ds[1].Trim() == "F ")
                        {
                            valueCache.ActiveTemperatureMeasure_TH_DT_SUR = UnitConfiguration.TemperatureUnit.Fahrenheit;
                        }
                        if (v.ThermalDtSurge != -999999)
                        {
                            bool t = ValidationHelper.CompareValues(ds[1].Trim(), v.ThermalDtSurge, "KW", ref d);
                            v.ThermalDtSurge = d;
                        }
                    }
                    else if (ds[0].Trim() == "TH_VOL_A_FL")
                    {
                        // Volume-flow tokens carry an HW or LW suffix after a space. Trim removes
                        // only outer whitespace, so the inner single space must match exactly, as
                        // in "GAL/M HW". This branch also passes "GAL/M HW" to CompareValues as
                        // its fixed literal.
                        if (ds[1].Trim() == "GAL/M HW")
                        {
                            valueCache.ActiveFlowMeasure = UnitConfiguration.VolumeFlowUnit.CubicMeterPerHour;
                        }
                        else if (ds[1].Trim() == "GAL/M LW")
                        {
                            valueCache.ActiveFlowMeasure = UnitConfiguration.VolumeFlowUnit.CubicMeterPerMinute;
                        }
                        else if (ds[1].Trim() == "L/MIN HW")
                        {
                            valueCache.ActiveFlowMeasure = UnitConfiguration.VolumeFlowUnit.CubicMeterPerSecond;
                        }
                        else if (ds[1].Trim() == "L/MIN LW")
                        {
                            valueCache.ActiveFlowMeasure = UnitConfiguration.VolumeFlowUnit.CubicFeetPerMinute;
                        }
                        else if (ds[1].Trim() == "GAL/S HW")
                        {
                            valueCache.ActiveFlowMeasure = UnitConfiguration.VolumeFlowUnit.CubicFootPerHour;
                        }
                        else if (ds[1].Trim() == "GAL/S LW")
                        {
                            valueCache.ActiveFlowMeasure = UnitConfiguration.VolumeFlowUnit.CubicFootPerSecond;
                        }
                        if (v.TH_VOL_A_FL != -999999)
                        {
                            bool t = ValidationHelper.CompareValues(ds[1].Trim(), v.TH_VOL_A_FL, "GAL/M HW", ref d);
                            v.TH_VOL_A_FL = d;
                        }
                    }
                    else if (ds[0].Trim() == "TH_MAS_DA_FL")
                    {
                        // The two air mass-flow keys share one token list and the "MASS FLOW"
                        // literal. TH_MAS_DA_FL writes ActiveAirMassFlowMeasure, while
                        // TH_MAS_MA_FL writes ActiveAirMassMaFlowMeasure, so each quantity keeps
                        // its own unit.
                        if (ds[1].Trim() == "KG/H")
                        {
                            valueCache.ActiveAirMassFlowMeasure = UnitConfiguration.AirMassFlowUnit.KilogramPerHour;
                        }
                        else if (ds[1].Trim() == "LB/H")
                        {
                            valueCache.ActiveAirMassFlowMeasure = UnitConfiguration.AirMassFlowUnit.KilogramPerMinute;
                        }
                        else if (ds[1].Trim() == "KG/S")
                        {
                            valueCache.ActiveAirMassFlowMeasure = UnitConfiguration.AirMassFlowUnit.KilogramPerSecond;
                        }
                        else if (ds[1].Trim() == "LB/S")
                        {
                            valueCache.ActiveAirMassFlowMeasure = UnitConfiguration.AirMassFlowUnit.PoundPerSecond;
                        }
                        else if (ds[1].Trim() == "KG/M")
                        {
                            valueCache.ActiveAirMassFlowMeasure = UnitConfiguration.AirMassFlowUnit.PoundPerMinute;
                        }
                        else if (ds[1].Trim() == "LB/M")
                        {
                            valueCache.ActiveAirMassFlowMeasure = UnitConfiguration.AirMassFlowUnit.PoundPerHour;
                        }
                        if (v.TH_MAS_DA_FL != -999999)
                        {
                            bool t = ValidationHelper.CompareValues(ds[1].Trim(), v.TH_MAS_DA_FL, "MASS FLOW", ref d);
                            v.TH_MAS_DA_FL = d;
                        }
                    }
                    else if (ds[0].Trim() == "TH_MAS_MA_FL")
                    {
                        if (ds[1].Trim() == "KG/H")
                        {
                            valueCache.ActiveAirMassMaFlowMeasure = UnitConfiguration.AirMassFlowUnit.KilogramPerHour;
                        }
                        else if (ds[1].Trim() == "LB/H")
                        {
                            valueCache.ActiveAirMassMaFlowMeasure = UnitConfiguration.AirMassFlowUnit.KilogramPerMinute;
                        }
                        else if (ds[1].Trim() == "KG/S")
                        {
                            valueCache.ActiveAirMassMaFlowMeasure = UnitConfiguration.AirMassFlowUnit.KilogramPerSecond;
                        }
                        else if (ds[1].Trim() == "LB/S")
                        {
                            valueCache.ActiveAirMassMaFlowMeasure = UnitConfiguration.AirMassFlowUnit.PoundPerSecond;
                        }
                        else if (ds[1].Trim() == "KG/M")
                        {
                            valueCache.ActiveAirMassMaFlowMeasure = UnitConfiguration.AirMassFlowUnit.PoundPerMinute;
                        }
                        else if (ds[1].Trim() == "LB/M")
                        {
                            valueCache.ActiveAirMassMaFlowMeasure = UnitConfiguration.AirMassFlowUnit.PoundPerHour;
                        }
                        if (v.TH_MAS_MA_FL != -999999)
                        {
                            bool t = ValidationHelper.CompareValues(ds[1].Trim(), v.TH_MAS_MA_FL, "MASS FLOW", ref d);
                            v.TH_MAS_MA_FL = d;
                        }
                    }
                    else if (ds[0].Trim() == "TH_AIR_SPD")
                    {
                        // TH_AIR_SPD recognises only "M/S" and "FT/S" for ActiveVelocityMeasure,
                        // and passes "M/S" as the fixed literal.
                        if (ds[1].Trim() == "M/S")
                        {
                            valueCache.ActiveVelocityMeasure = UnitConfiguration.VelocityUnit.MeterPerSecond;
                        }
                        else if (ds[1].Trim() == "FT/S")
                        {
                            valueCache.ActiveVelocityMeasure = UnitConfiguration.VelocityUnit.FootPerSecond;
                        }
                        if (v.TH_AIR_SPD != -999999)
                        {
                            bool t = ValidationHelper.CompareValues(ds[1].Trim(), v.TH_AIR_SPD, "M/S", ref d);
                            v.TH_AIR_SPD = d;
                        }
                    }
                    else if (ds[0].Trim() == "TH_REF_AD_DEN")
                    {
                        // The pound-per-cubic-foot token contains the superscript character ³.
                        // Because matching is ordinal, input written with a plain 3 does not
                        // select it.
                        if (ds[1].Trim() == "KG/L")
                        {
                            valueCache.ActiveAirDensityMaMeasure = UnitConfiguration.AirDensityUnit.KilogramPerCubicMeter;
                        }
                        else if (ds[1].Trim() == "LB/FT³")
                        {
                            valueCache.ActiveAirDensityMaMeasure = UnitConfiguration.AirDensityUnit.PoundPerCubicFoot;
                        }
                        if (v.TH_REF_AD_DEN != -999999)
                        {
                            // Both density branches pass the same non-ASCII literal as the third
                            // argument. Only CompareValues interprets it; nothing in this method
                            // compares against it.
                            bool t = ValidationHelper.CompareValues(ds[1].Trim(), v.TH_REF_AD_DEN, "未作改动", ref d);
                            v.TH_REF_AD_DEN = d;
                        }
                    }
                    else if (ds[0].Trim() == "TH_REF_AD_DEN_D")
                    {
                        // Because keys are compared for full equality, the earlier TH_REF_AD_DEN
                        // test does not capture TH_REF_AD_DEN_D. This key updates
                        // ActiveAirDensityDaMeasure and v.TH_REF_AD_DEN_D instead.
                        if (ds[1].Trim() == "KG/L")
                        {
                            valueCache.ActiveAirDensityDaMeasure = UnitConfiguration.AirDensityUnit.KilogramPerCubicMeter;
                        }
                        else if (ds[1].Trim() == "LB/FT³")
                        {
                            valueCache.ActiveAirDensityDaMeasure = UnitConfiguration.AirDensityUnit.PoundPerCubicFoot;
                        }
                        if (v.TH_REF_AD_DEN_D != -999999)
                        {
                            bool t = ValidationHelper.CompareValues(ds[1].Trim(), v.TH_REF_AD_DEN_D, "未作改动", ref d);
                            v.TH_REF_AD_DEN_D = d;
                        }
                    }
                    else if (ds[0].Trim() == "TH_REF_SLM")
                    {
                        // TH_REF_SLM accepts "M" and "FT" for ActiveAltitudeMeasure and passes "M"
                        // as the fixed literal.
                        if (ds[1].Trim() == "M")
                        {
                            valueCache.ActiveAltitudeMeasure = UnitConfiguration.AltitudeUnit.Meter;
                        }
                        else if (ds[1].Trim() == "FT")
                        {
                            valueCache.ActiveAltitudeMeasure = UnitConfiguration.AltitudeUnit.Foot;
                        }
                        if (v.TH_REF_SLM != -999999)
                        {
                            bool t = ValidationHelper.CompareValues(ds[1].Trim(), v.TH_REF_SLM, "M", ref d);
                            v.TH_REF_SLM = d;
                        }
                    }
                    else if (ds[0].Trim() == "TH_VOL_F_FL")
                    {
                        // Fluid volume flow uses FluidFlowUnit in ActiveFluidFlowMeasure, separate
                        // from ActiveFlowMeasure written by TH_VOL_A_FL. Its token list also
                        // differs from the air one, for example "L/M LW" here against "L/MIN LW"
                        // there, so a token accepted for one key may select nothing for the other.
                        if (ds[1].Trim() == "GAL/M HW")
                        {
                            valueCache.ActiveFluidFlowMeasure = UnitConfiguration.FluidFlowUnit.CubicMeterPerHour;
                        }
                        else if (ds[1].Trim() == "L/M LW")
                        {
                            valueCache.ActiveFluidFlowMeasure = UnitConfiguration.FluidFlowUnit.LiterPerHour;
                        }
                        else if (ds[1].Trim() == "L/M HW")
                        {
                            valueCache.ActiveFluidFlowMeasure = UnitConfiguration.FluidFlowUnit.LiterPerSecond;
                        }
                        else if (ds[1].Trim() == "L/S HW")
                        {
                            valueCache.ActiveFluidFlowMeasure = UnitConfiguration.FluidFlowUnit.GallonPerMinute;
                        }
                        else if (ds[1].Trim() == "L/S LW")
                        {
                            valueCache.ActiveFluidFlowMeasure = UnitConfiguration.FluidFlowUnit.CubicFootPerMinute;
                        }
                        else if (ds[1].Trim() == "GAL/S LW")
                        {
                            valueCache.ActiveFluidFlowMeasure = UnitConfiguration.FluidFlowUnit.CubicFootPerSecond;
                        }
                        if (v.TH_VOL_F_FL != -999999)
                        {
                            bool t = ValidationHelper.CompareValues(ds[1].Trim(), v.TH_VOL_F_FL, "GAL/M HW", ref d);
                            v.TH_VOL_F_FL = d;
                        }
                    }
                    else if (ds[0].Trim() == "TH_MAS_F_FL")
                    {
                        // This token list includes "MASS FLOW", the same text this branch passes
                        // to CompareValues as its literal.
                        if (ds[1].Trim() == "KG/H")
                        {
                            valueCache.ActiveFluidMassFlowMeasure = UnitConfiguration.FluidMassFlowUnit.KilogramPerHour;
                        }
                        else if (ds[1].Trim() == "MASS FLOW")
                        {
                            valueCache.ActiveFluidMassFlowMeasure = UnitConfiguration.FluidMassFlowUnit.KilogramPerSecond;
                        }
                        else if (ds[1].Trim() == "KG/S")
                        {
                            valueCache.ActiveFluidMassFlowMeasure = UnitConfiguration.FluidMassFlowUnit.PoundPerHour;
                        }
                        else if (ds[1].Trim() == "LB/S")
                        {
                            valueCache.ActiveFluidMassFlowMeasure = UnitConfiguration.FluidMassFlowUnit.PoundPerSecond;
                        }
                        if (v.TH_MAS_F_FL != -999999)
                        {
                            bool t = ValidationHelper.CompareValues(ds[1].Trim(), v.TH_MAS_F_FL, "MASS FLOW", ref d);
                            v.TH_MAS_F_FL = d;
                        }
                    }
                    else if (ds[0].Trim() == "TH_FPD_RQ")
                    {
                        // TH_FPD_RQ sets ActivePressureMeasure and passes "BAR" as the fixed
                        // literal. The token "PA" here is ds[1], so it never collides with the key
                        // "PA" matched against ds[0] further down.
                        if (ds[1].Trim() == "BAR")
                        {
                            valueCache.ActivePressureMeasure = UnitConfiguration.PressureUnit.Kilopascal;
                        }
                        else if (ds[1].Trim() == "KPA")
                        {
                            valueCache.ActivePressureMeasure = UnitConfiguration.PressureUnit.PoundPerSquareInch;
                        }
                        else if (ds[1].Trim() == "IN WG")
                        {
                            valueCache.ActivePressureMeasure = UnitConfiguration.PressureUnit.MeterWaterColumn;
                        }
                        else if (ds[1].Trim() == "PA")
                        {
                            valueCache.ActivePressureMeasure = UnitConfiguration.PressureUnit.FootWaterColumn;
                        }
                        if (v.TH_FPD_RQ != -999999)
                        {
                            bool t = ValidationHelper.CompareValues(ds[1].Trim(), v.TH_FPD_RQ, "BAR", ref d);
                            v.TH_FPD_RQ = d;
                        }
                    }
                    else if (ds[0].Trim() == "DM_FL")
                    {
                        // The four linear-dimension keys, DM_FL, DM_FH_MAX, PA and DM_LG_CAP,
                        // share the tokens MM, M, FT and IN and the "MM" literal. Each writes its
                        // own ActiveLinearMeasure_ field and its own v member.
                        if (ds[1].Trim() == "MM")
                        {
                            valueCache.ActiveLinearMeasure_DM_FL = UnitConfiguration.LinearUnit.Millimeter;
                        }
                        else if (ds[1].Trim() == "M")
                        {
                            valueCache.ActiveLinearMeasure_DM_FL = UnitConfiguration.LinearUnit.Meter;
                        }
                        else if (ds[1].Trim() == "FT")
                        {
                            valueCache.ActiveLinearMeasure_DM_FL = UnitConfiguration.LinearUnit.Foot;
                        }
                        else if (ds[1].Trim() == "IN")
                        {
                            valueCache.ActiveLinearMeasure_DM_FL = UnitConfiguration.LinearUnit.Inch;
                        }
                        if (v.DM_FL != -999999)
                        {
                            bool t = ValidationHelper.CompareValues(ds[1].Trim(), v.DM_FL, "MM", ref d);
                            v.DM_FL = d;
                        }
                    }
                    else if (ds[0].Trim() == "DM_FH_MAX")
                    {
                        if (ds[1].Trim() == "MM")
                        {
                            valueCache.ActiveLinearMeasure_DM_FH_MAX = UnitConfiguration.LinearUnit.Millimeter;
                        }
                        else if (ds[1].Trim() == "M")
                        {
                            valueCache.ActiveLinearMeasure_DM_FH_MAX = UnitConfiguration.LinearUnit.Meter;
                        }
                        else if (ds[1].Trim() == "FT")
                        {
                            valueCache.ActiveLinearMeasure_DM_FH_MAX= UnitConfiguration.LinearUnit.Foot;
                        }
                        else if (ds[1].Trim() == "IN")
                        {
                            valueCache.ActiveLinearMeasure_DM_FH_MAX = UnitConfiguration.LinearUnit.Inch;
                        }
                        if (v.DM_FH_MAX != -999999)
                        {
                            bool t = ValidationHelper.CompareValues(ds[1].Trim(), v.DM_FH_MAX, "MM", ref d);
                            v.DM_FH_MAX = d;
                        }
                    }
                    else if (ds[0].Trim() == "PA")
                    {
                        // The key "PA" reaches this branch only when the whole trimmed key is
                        // exactly PA. It writes ActiveLinearMeasure_PA and v.PA.
                        if (ds[1].Trim() == "MM")
                        {
                            valueCache.ActiveLinearMeasure_PA = UnitConfiguration.LinearUnit.Millimeter;
                        }
                        else if (ds[1].Trim() == "M")
                        {
                            valueCache.ActiveLinearMeasure_PA = UnitConfiguration.LinearUnit.Meter;
                        }
                        else if (ds[1].Trim() == "FT")
                        {
                            valueCache.ActiveLinearMeasure_PA = UnitConfiguration.LinearUnit.Foot;
                        }
                        else if (ds[1].Trim() == "IN")
                        {
                            valueCache.ActiveLinearMeasure_PA = UnitConfiguration.LinearUnit.Inch;
                        }
                        if (v.PA != -999999)
                        {
                            bool t = ValidationHelper.CompareValues(ds[1].Trim(), v.PA, "MM", ref d);
                            v.PA = d;
                        }
                    }
                    else if (ds[0].Trim() == "DM_LG_CAP")
                    {
                        if (ds[1].Trim() == "MM")
                        {
                            valueCache.ActiveLinearMeasure_DM_LG_CAP = UnitConfiguration.LinearUnit.Millimeter;
                        }
                        else if (ds[1].Trim() == "M")
                        {
                            valueCache.ActiveLinearMeasure_DM_LG_CAP = UnitConfiguration.LinearUnit.Meter;
                        }
                        else if (ds[1].Trim() == "FT")
                        {
                            valueCache.ActiveLinearMeasure_DM_LG_CAP = UnitConfiguration.LinearUnit.Foot;
                        }
                        else if (ds[1].Trim() == "IN")
                        {
                            valueCache.ActiveLinearMeasure_DM_LG_CAP = UnitConfiguration.LinearUnit.Inch;
                        }
                        // DM_LG_CAP is the last key in the chain. Any key not listed before this
                        // point is skipped without an error and without touching valueCache or v.
                        if (v.DM_LG_CAP != -999999)
                        {
                            bool t = ValidationHelper.CompareValues(ds[1].Trim(), v.DM_LG_CAP, "MM", ref d);
                            v.DM_LG_CAP = d;
                        }
                    }
                }

                // Reached once every pair is handled. The empty string matches the no-marker case,
                // so the return value alone does not tell a caller whether a block was parsed.
                return "";
            }
            catch (Exception ex)
            {
                // Only the message text is returned; the exception type and stack trace are
                // dropped. valueCache and v keep whatever the pairs before the failure changed.
                return (ex.Message);
            }
        }
    }
}
