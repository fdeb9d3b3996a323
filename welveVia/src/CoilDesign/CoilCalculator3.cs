/*
 * Searches for a coil design that meets a required power and refrigerant pressure drop, then sizes
 * its headers, capillaries, distributors, nozzles, internal volumes and charge. SearchCoilDesign
 * runs InitializeInputs, builds the candidate PA list and the row-count list in the shared static
 * fields, and settles turns and heights through ComputeTubeRows, plus PrepareOperatingPoint in
 * design mode. It then calls SearchPressureCircuits, which reads those fields, sizes each
 * candidate with CoilSegmentSolver and pulls the figures back through CopyResultsToVariables.
 * Accepted candidates are coded and added by SetBatteryCode and then given header dimensions,
 * while ComputeCollectorLayout and ComputePedCategory work only on the shared
 * welveVia.ResultsLANBENOR object. The value -999999 marks an input left blank, and most methods
 * report failure by returning false with text in errorMessage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CoilDesign
{
    /// <summary>
    /// All members are static, so the class keeps no per-instance state. The three static fields
    /// below are shared by every call in the process, and the methods take welveVia.Variables by
    /// ref so that their results land directly in the caller's object.
    /// </summary>
    internal class CoilCalculator3
    {
        /// <summary>
        /// These static lists carry state between SearchCoilDesign and SearchPressureCircuits. They
        /// are rebuilt on every search, so concurrent searches would overwrite each other.
        /// </summary>
        private static List<double> pressureValues = new List<double>();
        /// <summary>
        /// These are the row counts the search may try, in the order SearchCoilDesign added them.
        /// When the row count is free, the list opens with -999999 and closes with 999999, and
        /// SearchPressureCircuits walks it toward lower indexes from CurrentIndex.
        /// </summary>
        private static List<double> rowCandidates = new List<double>();
        /// <summary>
        /// This is where the row walk starts in RowCandidates. It is 0 when the row count is given
        /// and the list has one entry, 1 when the thermal result proposes no row count, and the
        /// IndexOf position of that proposal otherwise, which is -1 when the proposal is not
        /// listed.
        /// </summary>
        private static int currentIndex;

        /// <summary>
        /// These properties read and replace the static fields directly. Assigning a new list
        /// replaces the one every later reader sees, which is how SearchCoilDesign resets the
        /// search state.
        /// </summary>
        internal static List<double> PressureValues { get => pressureValues; set => pressureValues = value; }
        internal static List<double> RowCandidates { get => rowCandidates; set => rowCandidates = value; }
        internal static int CurrentIndex { get => currentIndex; set => currentIndex = value; }

        /// <summary>
        /// Fills in defaults on the caller's variables before a search. Fields still at -999999
        /// become zero, a configured value or a refrigerant value, percentage inputs become
        /// fractions, and a fixed block of option codes is written at the end. Writes go straight
        /// to the ref argument, so if a lookup throws part way, the fields before that point are
        /// already changed when the method returns false with the exception text. Each call divides
        /// the tolerance fields again, so calling it twice on the same variables scales them twice.
        /// </summary>
        internal static bool InitializeInputs(ref welveVia.Variables variables, ref string errorMessage)
        {
            bool result;
            try
            {
                // Option codes 1 and 2 give that many coils, 4 gives 3 and 6 gives 4. Any other
                // code leaves CoilCount unchanged, and any positive code is replaced further down
                // by the NC of the matching circuit record.
                if (variables.OptionCode55 == 1 || variables.OptionCode55 == 2)
                {
                    variables.CoilCount = variables.OptionCode55;
                }
                else if (variables.OptionCode55 == 4)
                {
                    variables.CoilCount = 3;
                }
                else if (variables.OptionCode55 == 6)
                {
                    variables.CoilCount = 4;
                }
                // The refrigerant record found by name supplies the minimum drop here, the design
                // pressure and required drop defaults, and the speed and drop limits copied
                // further down.
                welveVia.XML_T_FREON freon = welveVia.XML_T_FREON_REFRIG.GetInstance().FindFreon(variables.TH_REFR);
                variables.TH_FPD_MIN_EV = freon.DPR_MIN;
                if (variables.TH_OVR_PW_RQ > 0.0)
                {
                    // The overcapacity input is divided by 10 and is later used as a fraction: (1
                    // + value). Example: 1.5 becomes 0.15, which means 15% above nominal. A zero
                    // or negative value means none.
                    variables.TH_OVR_PW_RQ /= 10.0;
                }
                else
                {
                    variables.TH_OVR_PW_RQ = 0.0;
                }
                variables.OP_31 = 1;
                variables.HeadMaterial = StringTable.GetString(1206);
                // OP_35 divides the tube count in SearchCoilDesign and SearchPressureCircuits, and
                // it is also the lowest pass count allowed. Zero or negative therefore defaults to
                // 2. Example: 96 tubes with OP_35 = 2 allow at most 48 passes.
                if (variables.OP_35 <= 0)
                {
                    variables.OP_35 = 2;
                }
                // Here and below, -999999 marks a value the user left blank. These offsets and
                // lengths default to zero rather than staying at the marker, so the arithmetic
                // downstream never sees the marker itself.
                if (variables.DM_Z_IAX_SLAB == -999999.0)
                {
                    variables.DM_Z_IAX_SLAB = 0.0;
                }
                if (variables.DimensionLgC1 == -999999.0)
                {
                    variables.DimensionLgC1 = 0.0;
                }
                if (variables.DimensionLgC2 == -999999.0)
                {
                    variables.DimensionLgC2 = 0.0;
                }
                // Unlike the offsets above, a blank DimensionPgSc takes a named value from the
                // parameter cache instead of zero.
                if (variables.DimensionPgSc == -999999.0)
                {
                    variables.DimensionPgSc = ParameterCache.GetInstance().GetParameterValue(StringTable.GetString(2231));
                }
                // The configuration entry is read twice, first to test that it parses as a decimal
                // and then to parse it. DimensionXSpM is filled only when the entry is numeric and
                // the field is still blank, so a non-numeric entry leaves the marker in place.
                if (ValidationHelper.IsDecimalText(ValidationHelper.ReadConfigValue(ParameterCache.GetInstance().ConfigFilePath, StringTable.GetString(2240))))
                {
                    if (variables.DimensionXSpM == -999999.0)
                    {
                        variables.DimensionXSpM = ValidationHelper.ParseDecimal(ValidationHelper.ReadConfigValue(ParameterCache.GetInstance().ConfigFilePath, StringTable.GetString(2240)));
                    }
                }
                if (variables.NU_TU_SALT == -999999.0)
                {
                    variables.NU_TU_SALT = 0.0;
                }
                // COIL_USE is set on every call, whatever the caller passed. The tube surface
                // lookup further down depends on it, so that lookup must stay after this
                // assignment.
                variables.COIL_USE = StringTable.GetString(909);
                variables.OperationOption08 = welveVia.XML_T_OPTIONS.GetInstance().FindOptionId(StringTable.GetString(1233), StringTable.GetString(1244));
                variables.HeadMaterial = StringTable.GetString(1206);
                // PLANT is derived from the plant ID in the parameter cache. SearchCoilDesign
                // later passes it to the fin lookup that narrows the PA range.
                variables.PLANT = welveVia.XML_T_PLANTS.GetInstance().GetPlantCode(ParameterCache.GetInstance().IDPLANT);
                if (variables.OP_68 == -999999.0)
                {
                    // The design pressure defaults to the refrigerant's evaporator value, or to
                    // its heat-pump value in heating mode. A given value is kept.
                    if (!variables.HEATING)
                    {
                        variables.OP_68 = freon.PS_EV;
                    }
                }
                if (variables.OP_68 == -999999.0 && variables.HEATING)
                {
                    variables.OP_68 = freon.PS_HP;
                }
                if (variables.TH_LOW_PW_OK != -999999.0)
                {
                    // The percent tolerances become fractions. Example: 10 becomes 0.1, so the
                    // minimum power is required * 0.9.
                    variables.TH_LOW_PW_OK /= 100.0;
                }
                else
                {
                    // A blank tolerance becomes zero, which collapses the power window onto the
                    // required power on that side. Example: required 115 with a low tolerance of 0
                    // makes the minimum 115 as well.
                    variables.TH_LOW_PW_OK = 0.0;
                }
                if (variables.TH_HIG_PW_OK != -999999.0)
                {
                    variables.TH_HIG_PW_OK /= 100.0;
                }
                else
                {
                    variables.TH_HIG_PW_OK = 0.0;
                }
                // A blank required drop takes the refrigerant's DPR_OK_EV, or 15 when the record
                // is null. A given value is kept as it is, with no percentage scaling.
                if (variables.TH_FPD_RQ == -999999.0)
                {
                    if (freon == null)
                    {
                        variables.TH_FPD_RQ = 15.0;
                    }
                    else
                    {
                        variables.TH_FPD_RQ = freon.DPR_OK_EV;
                    }
                }
                variables.DPS_SG = freon.DPS_SG;
                variables.VMAX_SG = freon.VMAX_SG;
                variables.VMAX_LQ = freon.VMAX_LQ;
                variables.RDP_C = freon.RDP_C;
                variables.DimensionXaCop = ParameterCache.GetInstance().GetParameterValue(StringTable.GetString(2263));
                variables.DimensionXpCop = ParameterCache.GetInstance().GetParameterValue(StringTable.GetString(2263));
                variables.RANGE = 0;
                // A positive option code selects a circuit record whose NC overrides the coil
                // count set at the top of this method.
                if (variables.OptionCode55 > 0)
                {
                    variables.SUDDCIRC_COLL = welveVia.XML_T_SUDD_CIRCUITI.GetInstance().FindCircuitById(variables.OptionCode55);
                    variables.CoilCount = variables.SUDDCIRC_COLL.NC;
                }
                variables.OP_33 = 1;
                // These flags record which of passes and circuits the user supplied, before later
                // steps fill the fields in.
                if (variables.NumberP != -999999.0)
                {
                    variables.INPUT_NP = true;
                }
                if (variables.NV != -999999.0)
                {
                    variables.INPUT_NV = true;
                }
                if (variables.DimensionCpgCi == -999999.0)
                {
                    variables.DimensionCpgCi = 0.0;
                }
                if (variables.DimensionCpgCs == -999999.0)
                {
                    variables.DimensionCpgCs = 0.0;
                }
                if (variables.DimensionCpgSaSp == -999999.0)
                {
                    variables.DimensionCpgSaSp = 0.0;
                }
                if (variables.OperationOption04 == -999999.0 || variables.OperationOption04 == 0.0)
                {
                    variables.OperationOption04 = welveVia.XML_T_OPTIONS.GetInstance().FindOptionId(StringTable.GetString(2272), StringTable.GetString(2283));
                }
                if (variables.OperationOption05 == -999999.0 || variables.OperationOption05 == 0.0)
                {
                    variables.OperationOption05 = welveVia.XML_T_OPTIONS.GetInstance().FindOptionId(StringTable.GetString(2304), StringTable.GetString(2283));
                }
                // The exchange tube surface is chosen from coil use, geometry and
                // OperationOption09. It reads COIL_USE, so it depends on the assignment made
                // earlier in this method.
                variables.OptionTubeSurface = welveVia.XML_T_TUBI_SCAMBIO.GetInstance().FindTubeSurface(variables.COIL_USE, variables.GEOM, variables.OperationOption09);
                // A header size given as a table ID is turned into its diameter. Empty and the
                // three special entries leave the diameter untouched.
                if (variables.DN_COLL1 != null && !(variables.DN_COLL1 == "") && !(variables.DN_COLL1 == StringTable.GetString(2315)) && !(variables.DN_COLL1 == StringTable.GetString(2334)) && !(variables.DN_COLL1 == StringTable.GetString(2339)))
                {
                    // DN_COLL1 must hold a numeric table ID when it reaches this line.
                    // Convert.ToInt32 throws FormatException on other text, and the catch then
                    // returns false with that message.
                    welveVia.XML_T_TUBO_COLLETT headerTube = welveVia.XML_T_TUBI_COLLETT.GetInstance().FindFirstTubeById(Convert.ToInt32(variables.DN_COLL1));
                    variables.DM_DIA_C1 = headerTube.CoilDiameter;
                }
                // DN_COLL3 follows the same rule and the same excluded entries as DN_COLL1, and
                // only the DM_DIA_C3 diameter is written.
                if (variables.DN_COLL3 != null && !(variables.DN_COLL3 == "") && !(variables.DN_COLL3 == StringTable.GetString(2315)) && !(variables.DN_COLL3 == StringTable.GetString(2334)) && !(variables.DN_COLL3 == StringTable.GetString(2339)))
                {
                    welveVia.XML_T_TUBO_COLLETT headerTube = welveVia.XML_T_TUBI_COLLETT.GetInstance().FindFirstTubeById(Convert.ToInt32(variables.DN_COLL3));
                    variables.DM_DIA_C3 = headerTube.CoilDiameter;
                }
                // These fixed option values are applied last, so they replace anything the earlier
                // lookups set for OperationOption04 and 05.
                variables.OperationOption04 = 1;
                variables.OperationOption05 = 1;
                variables.OperationOption06 = 1;
                variables.OP_07 = 1;
                variables.OP_10 = 1;
                variables.OP_11 = 1;
                variables.OP_12 = 1;
                variables.OP_13 = 2;
                variables.OperationOption14 = 1;
                variables.OP_20 = 1;
                variables.OP_21 = 3;
                variables.OP_23 = 1;
                variables.OP_24 = 1;
                variables.OP_25 = 1;
                variables.OP_30 = 1;
                variables.OP_31 = 1;
                variables.OP_34 = 1;
                variables.OP_38 = 3.0;
                variables.OP_41 = 1;
                variables.OP_42 = 1;
                variables.OP_43 = 1;
                result = true;
            }
            catch (Exception ex)
            {
                // Any exception from the lookups becomes a false result carrying its message.
                // Nothing is rethrown, so callers must check the return value.
                errorMessage = ex.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Runs one complete design search. It normalises inputs, resolves the geometry, validates,
        /// and sets the drop and power targets. It then builds the PA list and the row list in the
        /// static fields and settles turns and circuits for the mode. Finally it hands off to
        /// SearchPressureCircuits, which fills results and bestVariables. In verification mode
        /// (CALCOLO_VERIFICA) the given dimensions are sized once rather than searched. The first
        /// failing step returns false with errorMessage set.
        /// </summary>
        internal static bool SearchCoilDesign(ref VariableList results, UnitConfiguration configuration, ref welveVia.Variables variables, ref welveVia.Variables bestVariables, string context, ref string errorMessage)
        {
            try
            {
                // InitializeInputs must run first, because the geometry lookup below reads
                // COIL_USE and the search reads the fractions and defaults it sets.
                if (!InitializeInputs(ref variables, ref errorMessage))
                {
                    return false;
                }
                welveVia.Geometries geometries = welveVia.Geometries.GetInstance();
                string geom = variables.GEOM;
                string surf = variables.SURF;
                bool ottim = (variables.SURF == StringTable.GetString(2354));
                string coilUse = variables.COIL_USE;
                welveVia.Geometry geometry = geometries.FindGeometryBySurfaceState(geom, surf, ottim, coilUse);
                // With no geometry nothing can be sized, so the string-table message is returned
                // and no static state is touched.
                if (geometry == null)
                {
                    errorMessage = StringTable.GetString(2373);
                    return false;
                }
                // The geometry's own SURF and OTTIM replace the requested ones, so every later
                // lookup uses the values the geometry actually carries. ottim above only served to
                // find it.
                variables.SURF = geometry.SURF;
                variables.OTTIM = geometry.OTTIM;
                variables.GEOMETRIA = geometry;
                // Any non-empty text from ValidateInputs counts as a failure and is returned
                // unchanged. The heating flag chooses which coil use the check is made for.
                errorMessage = ValidationHelper.ValidateInputs(variables, variables.HEATING ? StringTable.GetString(2902) : StringTable.GetString(909));
                if (errorMessage != "")
                {
                    return false;
                }
                // Both tolerances are read from the configuration file as text and parsed. The
                // division by 100 below shows that they are percentages.
                double firstTolerance = ValidationHelper.ParseDecimal(ValidationHelper.ReadConfigValue(ParameterCache.GetInstance().ConfigFilePath, StringTable.GetString(2384)));
                double secondTolerance = ValidationHelper.ParseDecimal(ValidationHelper.ReadConfigValue(ParameterCache.GetInstance().ConfigFilePath, StringTable.GetString(2968)));
                // The OK drop is the required drop raised by the larger of the two configured
                // tolerances. Example: required 20 with tolerances 10 and 15 gives 20 * 1.15 = 23.
                variables.TH_FPD_OK = variables.TH_FPD_RQ + variables.TH_FPD_RQ * (Math.Max(firstTolerance, secondTolerance) / 100.0);
                // When nominal power is blank, the required, maximum and minimum power stay unset
                // here, and PrepareOperatingPoint fills them after the thermal iteration.
                if (variables.TH_TOT_PW_NOM != -999999.0)
                {
                    // Example: nominal 100 with TH_OVR_PW_RQ 0.15 gives required 115. With high
                    // 0.1 and low 0.05, the range is 103.25 to 126.5.
                    variables.TH_TOT_PW_RQ = variables.TH_TOT_PW_NOM * (1.0 + variables.TH_OVR_PW_RQ);
                    variables.TH_TOT_PW_MX = variables.TH_TOT_PW_RQ * (1.0 + variables.TH_HIG_PW_OK);
                    variables.TH_TOT_PW_MN = variables.TH_TOT_PW_RQ * (1.0 - variables.TH_LOW_PW_OK);
                }
                string configuredValue = ValidationHelper.ReadConfigValue(ParameterCache.GetInstance().ConfigFilePath, StringTable.GetString(2456));
                // A fresh list is built on every search. One of four sources fills it: the given
                // PA, the given PA with its table neighbours, a parameter in verification mode, or
                // a configured list.
                PressureValues = new List<double>();
                if (variables.PA != -999999.0 && !variables.PA_MIN)
                {
                    PressureValues.Add(variables.PA);
                }
                else if (variables.PA_MIN)
                {
                    PressureValues.Add(variables.PA);
                    // The given PA is looked up by value to find its table ID, and the next two
                    // IDs are then read. A missing record or a zero VALORE_REALE ends the chain
                    // early. Example: PA 2.1 with neighbours 2.5 and 1.8 sorts to 2.5, 2.1, 1.8.
                    welveVia.XML_T_FINSPACE finSpace = welveVia.XML_T_FINSSPACE.GetInstance().FindByUnitAndValue(variables.PA, StringTable.GetString(2495));
                    if (finSpace != null)
                    {
                        finSpace = welveVia.XML_T_FINSSPACE.GetInstance().FindByUnitAndId(finSpace.ID + 1, StringTable.GetString(2495));
                        if (finSpace != null && finSpace.VALORE_REALE != 0.0)
                        {
                            PressureValues.Add(finSpace.VALORE_REALE);
                            finSpace = welveVia.XML_T_FINSSPACE.GetInstance().FindByUnitAndId(finSpace.ID + 1, StringTable.GetString(2495));
                            if (finSpace != null && finSpace.VALORE_REALE != 0.0)
                            {
                                PressureValues.Add(finSpace.VALORE_REALE);
                            }
                        }
                    }
                    // With PA_MIN the given pitch and up to the next two table entries (by ID) are
                    // tried. Sorting descending makes the largest pitch come first.
                    PressureValues.Sort();
                    PressureValues.Reverse();
                }
                else if (variables.CALCOLO_VERIFICA)
                {
                    // This branch is reached only with PA blank and PA_MIN off, so verification
                    // mode gets exactly one candidate, taken from a named parameter.
                    PressureValues.Add(ParameterCache.GetInstance().GetParameterValue(StringTable.GetString(2500)));
                }
                else
                {
                    // With no PA and no verification, candidates come from OPT_FS_DX split on ';',
                    // or from the configuration XML when OPT_FS_DX is empty.
                    string unit = StringTable.GetString(2495);
                    // The fallback loop below reads indexes 5 to 9 of this list, so it needs at
                    // least ten entries. With fewer, ArrayList throws ArgumentOutOfRangeException
                    // and the search fails through the catch.
                    ArrayList finSpaces = welveVia.XML_T_FINSSPACE.GetInstance().FindEntriesByUnit(unit);
                    List<string> list = new List<string>();
                    if (variables.OPT_FS_DX != "")
                    {
                        list = variables.OPT_FS_DX.Split(';').ToList<string>();
                    }
                    else
                    {
                        list = ValidationHelper.LoadXmlValues(ParameterCache.GetInstance().ConfigFilePath, StringTable.GetString(2509), StringTable.GetString(2997));
                    }
                    bool hasValue = false;
                    foreach (string entry in list)
                    {
                        if (entry != "")
                        {
                            hasValue = true;
                            break;
                        }
                    }
                    // Blank entries are ignored, and a list of only blanks counts as empty.
                    if (list.Count > 0 & hasValue)
                    {
                        foreach (string entry in list)
                        {
                            if (!(entry == ""))
                            {
                                PressureValues.Add(ValidationHelper.ParseDecimal(entry));
                            }
                        }
                    }
                    else
                    {
                        // The fallback takes table entries 5 to 9. It keeps only those inside the
                        // geometry's pitch range, or all positive ones when the geometry gives no
                        // range (both limits zero).
                        for (int i = 5; i <= 9; i++)
                        {
                            double realValue = ((welveVia.XML_T_FINSPACE)finSpaces[i]).VALORE_REALE;
                            if (realValue > 0.0)
                            {
                                if (variables.GEOMETRIA.PA_NA_MN > 0.0 && variables.GEOMETRIA.PA_NA_MX > 0.0)
                                {
                                    if (realValue >= variables.GEOMETRIA.PA_NA_MN && realValue <= variables.GEOMETRIA.PA_NA_MX)
                                    {
                                        PressureValues.Add(realValue);
                                    }
                                }
                            }
                            // This test is separate from the range test, so each entry is added at
                            // most once: the range test needs both limits positive, and this one
                            // needs both zero. A geometry with only one limit set adds nothing
                            // from the fallback.
                            if (realValue > 0.0 && variables.GEOMETRIA.PA_NA_MN == 0.0 && variables.GEOMETRIA.PA_NA_MX == 0.0)
                            {
                                PressureValues.Add(realValue);
                            }
                        }
                    }
                }
                // Every branch ends here sorted from largest to smallest. SearchPressureCircuits
                // relies on that order when it marks smaller values as done after a success.
                PressureValues.Sort();
                PressureValues.Reverse();
                // The fin filter runs only when PA was left blank or PA_MIN asks for neighbours. A
                // plain given PA is never filtered out.
                if (variables.PA == -999999.0 || variables.PA_MIN)
                {
                    // Each matching fin widens the range, so lowestPitch takes the smallest
                    // PA_NA_MN and highestPitch the largest PA_NA_MX. With no fins the seeds
                    // 999999 and -999999 survive, the overlap becomes empty, and every entry is
                    // removed.
                    ArrayList fins = welveVia.XML_T_ALETTE.GetInstance().FindMatchingFins(variables.PLANT, variables.GEOM, variables.OperationOption02, variables.SURF);
                    double lowestPitch = 999999.0;
                    double highestPitch = -999999.0;
                    foreach (welveVia.XML_T_ALETTA fin in fins)
                    {
                        lowestPitch = Math.Min(fin.PA_NA_MN, lowestPitch);
                        highestPitch = Math.Max(fin.PA_NA_MX, highestPitch);
                    }
                    // The pitch range is narrowed to the overlap of the listed pitches and the
                    // fins available for this plant, geometry and surface.
                    lowestPitch = Math.Max(PressureValues.Min<double>(), lowestPitch);
                    highestPitch = Math.Min(PressureValues.Max<double>(), highestPitch);
                    // The loop walks backwards so that removing an entry does not skip the next
                    // one.
                    for (int j = PressureValues.Count - 1; j >= 0; j--)
                    {
                        // Example: listed values 3.2, 2.5 and 1.6 with fins covering 1.8 to 2.5
                        // give the range 1.8 to 2.5, so 3.2 and 1.6 are removed and only 2.5
                        // remains.
                        if (PressureValues[j] < lowestPitch || PressureValues[j] > highestPitch)
                        {
                            PressureValues.Remove(PressureValues[j]);
                        }
                    }
                }
                PressureValues.Sort();
                PressureValues.Reverse();
                // In verification mode, the given circuit count may not exceed the tubes per pass
                // (turns, one less when OP_10 is 3, times rows, divided by OP_35).
                if (variables.CALCOLO_VERIFICA && variables.NV > (variables.TurnsNt - (variables.OP_10 == 3 ? 1 : 0)) * variables.NumberR / variables.OP_35)
                {
                    // Example: 24 turns, OP_10 not 3, 4 rows and OP_35 = 2 give (24 * 4) / 2 = 48,
                    // so a given NV of 50 is rejected. With OP_10 = 3 the limit is 23 * 4 / 2 =
                    // 46.
                    errorMessage = StringTable.GetString(2543);
                    return false;
                }
                // Design mode first runs the thermal iteration to fill missing power, rows, turns,
                // passes and circuits. Verification mode only derives turns and heights from the
                // given dimensions.
                if (!variables.CALCOLO_VERIFICA)
                {
                    if (!PrepareOperatingPoint(ref variables, ref errorMessage))
                    {
                        return false;
                    }
                }
                else
                {
                    if (!ComputeTubeRows(ref variables, ref errorMessage))
                    {
                        return false;
                    }
                    if (variables.NV == -999999.0)
                    {
                        // The circuit count is derived from the pass count, and the leftover tubes
                        // become NU_TU_SALT. Example: 24 turns * 4 rows / 10 passes gives 9
                        // circuits, with 96 - 90 = 6 left over.
                        variables.NV = (int)Math.Truncate(variables.TurnsNt * variables.NumberR / variables.NumberP);
                        variables.NU_TU_SALT = variables.TurnsNt * variables.NumberR - variables.NV * variables.NumberP;
                    }
                }
                RowCandidates = new List<double>();
                CurrentIndex = 0;
                // Unless the row count is given, every listed row count up to 20 is a candidate.
                // They sit between sentinels -999999 and 999999 that stop the search at either
                // end.
                if (variables.NumberR == -999999.0)
                {
                    // Each cached entry is text parsed as a decimal. Values above 20 are dropped,
                    // but the cache's order is kept, and the walk in SearchPressureCircuits
                    // follows that order toward the leading sentinel.
                    ArrayList rowsNumberList = RowNumberCache.GetInstance().RowsNumberList;
                    RowCandidates.Add(-999999.0);
                    for (int k = 0; k < rowsNumberList.Count; k++)
                    {
                        NumberedRow row = (NumberedRow)rowsNumberList[k];
                        if (ValidationHelper.ParseDecimal(row.Text) <= 20.0)
                        {
                            RowCandidates.Add(ValidationHelper.ParseDecimal(row.Text));
                        }
                    }
                    RowCandidates.Add(999999.0);
                    double resultRows = welveVia.ResultsLANBENOR.NR;
                    if (resultRows == 0.0)
                    {
                        // Index 1 is the first real entry after the leading sentinel. Otherwise
                        // the search starts at the row count the thermal result proposed. IndexOf
                        // gives -1 if that value is not in the list, and the search then stops at
                        // once.
                        CurrentIndex = 1;
                    }
                    else
                    {
                        CurrentIndex = RowCandidates.IndexOf(resultRows);
                    }
                }
                else
                {
                    // A given row count is the only entry, with no sentinels. CurrentIndex stays
                    // 0, so SearchPressureCircuits reads index 0 first and stops when its next
                    // step down reaches -1.
                    RowCandidates.Add(variables.NumberR);
                }
                if (!variables.CALCOLO_VERIFICA)
                {
                    bool circuitsEstimated = false;
                    if (variables.NV == -999999.0)
                    {
                        circuitsEstimated = true;
                        // This is one third as stored in single precision, so the cube root is
                        // very slightly off from an exact 1/3.
                        double exponent = 0.3333333432674408;
                        double feedCount = variables.NALIM_PREL;
                        double headerPressureDrop = variables.DPCOLL_PREL;
                        double circuitPressureDrop = variables.DPR_PREL;
                        // A blank TH_LFT gives a factor of 1. Any given TH_LFT replaces the factor
                        // with a named cache parameter rather than with TH_LFT itself.
                        double lengthFactor = (variables.TH_LFT == -999999.0) ? 1.0 : ParameterCache.GetInstance().GetParameterValue(StringTable.GetString(1157));
                        // This is a first estimate of the circuit count taken from the preliminary
                        // drops. The header term scales the header drop by the squared ratio of
                        // the preliminary bore to the actual bore (outer diameter minus two
                        // walls), and that drop is subtracted from the required drop. The feed
                        // count is then divided by the cube root of the circuit-drop ratio.
                        // Example: feeds 12 with a ratio of 8 gives 12 / 2 = 6 circuits.
                        double estimate = Math.Round(feedCount / Math.Pow(circuitPressureDrop / (lengthFactor * (variables.TH_FPD_RQ - headerPressureDrop * Math.Pow(variables.DCOLLINT_PREL / (variables.DM_DIA_C1 - variables.TUBO_COLLETTORE.SP_COLL * 2.0), 2.0))), exponent));
                        if (variables.NV != (int)estimate)
                        {
                            // The estimate is clamped to at least one circuit. It is written back
                            // only when it differs from the current NV.
                            variables.NV = (int)(estimate < 1.0 ? 1.0 : estimate);
                        }
                    }
                    if (!SearchPressureCircuits(ref results, configuration, ref variables, ref bestVariables, context, ref errorMessage))
                    {
                        return false;
                    }
                    // NV goes back to the "not given" marker so that the estimate is never
                    // mistaken for a user input on a later call.
                    if (circuitsEstimated)
                    {
                        variables.NV = -999999;
                    }
                }
                else if (!SearchPressureCircuits(ref results, configuration, ref variables, ref bestVariables, context, ref errorMessage))
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Derives the turn count TurnsNt and the heights DM_FH and DM_HFT from whichever input is
        /// set, in this order: DM_FH_MAX, then TurnsNt, then DM_HFT, then DM_FH. It uses the
        /// geometry's DM_PAS_TU per turn and DM_NOM_SD_PLT per side. When none of these is
        /// positive, nothing changes. SearchCoilDesign calls it in verification mode and
        /// PrepareOperatingPoint calls it in design mode.
        /// </summary>
        internal static bool ComputeTubeRows(ref welveVia.Variables variables, ref string errorMessage)
        {
            bool result;
            try
            {
                if (variables.DM_FH_MAX > 0.0)
                {
                    // Truncation keeps the finned height at or below the maximum. Example: max 490
                    // with pitch 25 gives 19 turns and 475.
                    variables.TurnsNt = Math.Truncate(variables.DM_FH_MAX / variables.GEOMETRIA.DM_PAS_TU);
                    variables.DM_FH = variables.GEOMETRIA.DM_PAS_TU * variables.TurnsNt;
                    variables.DM_Y = variables.GEOMETRIA.DM_NOM_SD_PLT;
                    // The total height is the finned height plus a margin on each side. Example:
                    // FH 475 with DM_Y 15 gives DM_HFT 505.
                    variables.DM_HFT = variables.DM_FH + 2.0 * variables.DM_Y;
                }
                else
                {
                    // Given turns are used directly unless GEOM matches one string-table value. In
                    // that case the height inputs below decide the turn count instead.
                    if (variables.TurnsNt > 0.0 && variables.GEOM != StringTable.GetString(2354))
                    {
                        variables.DM_FH = variables.GEOMETRIA.DM_PAS_TU * variables.TurnsNt;
                        variables.DM_Y = variables.GEOMETRIA.DM_NOM_SD_PLT;
                        variables.DM_HFT = variables.DM_FH + 2.0 * variables.DM_Y;
                    }
                    else if (variables.DM_HFT > 0.0)
                    {
                        variables.DM_FH_MAX = variables.DM_HFT - 2.0 * variables.GEOMETRIA.DM_NOM_SD_PLT;
                        variables.TurnsNt = Math.Truncate(variables.DM_FH_MAX / variables.GEOMETRIA.DM_PAS_TU);
                        variables.DM_FH = variables.GEOMETRIA.DM_PAS_TU * variables.TurnsNt;
                        // The count rounds up one turn when the space left is within 10 of a full
                        // pitch. Example: pitch 25 and space 490 give 19 turns with 15 left, and
                        // 15 >= 15 gives 20 turns with FH 500. The side margin DM_Y is then
                        // whatever remains on each side, which can be smaller than the nominal
                        // one.
                        if (variables.DM_FH_MAX - variables.DM_FH >= variables.GEOMETRIA.DM_PAS_TU - 10.0)
                        {
                            variables.TurnsNt += 1.0;
                            variables.DM_FH = variables.GEOMETRIA.DM_PAS_TU * variables.TurnsNt;
                        }
                        variables.DM_Y = (variables.DM_HFT - variables.DM_FH) / 2.0;
                    }
                    else if (variables.DM_FH > 0.0)
                    {
                        variables.TurnsNt = Math.Truncate(variables.DM_FH / variables.GEOMETRIA.DM_PAS_TU);
                        variables.DM_Y = variables.GEOMETRIA.DM_NOM_SD_PLT;
                        variables.DM_HFT = variables.DM_FH + 2.0 * variables.DM_Y;
                    }
                }
                // The result is true even when no branch applied, so a caller cannot tell from it
                // whether anything was derived.
                result = true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Prepares design mode. It sets turns and heights, runs
        /// CoilSegmentSolver.IterateCoilDesign on variables, and then borrows any blank power,
        /// rows, turns, passes or circuits from the shared welveVia.ResultsLANBENOR. It returns
        /// false when ComputeTubeRows fails or when errorMessage holds text after the iteration.
        /// </summary>
        internal static bool PrepareOperatingPoint(ref welveVia.Variables variables, ref string errorMessage)
        {
            bool result;
            try
            {
                ParameterCache.GetInstance();
                CoilSegmentSolver solver = new CoilSegmentSolver();
                if (ComputeTubeRows(ref variables, ref errorMessage))
                {
                    // The iteration reports failure only through errorMessage, which is tested
                    // right after. Because nothing clears errorMessage here, text already in it on
                    // entry also reads as a failure.
                    solver.IterateCoilDesign(ref variables, ref errorMessage);
                    if (errorMessage == "")
                    {
                        // Nominal power is derived only when the user gave none. A given value
                        // keeps the power limits SearchCoilDesign already computed.
                        if (variables.TH_TOT_PW_NOM == -999999.0)
                        {
                            if (variables.TH_LAT_DB_RQ != -999999.0 && variables.TH_EAT_DB != -999999.0)
                            {
                                // The nominal power is scaled by the ratio of the requested to the
                                // achieved air temperature drop. Example: entering 27, requested
                                // leaving 17, computed leaving 19 gives power * 10/8.
                                variables.TH_TOT_PW_NOM = welveVia.ResultsLANBENOR.TH_TOT_PW * (variables.TH_EAT_DB - variables.TH_LAT_DB_RQ) / (variables.TH_EAT_DB - welveVia.ResultsLANBENOR.TH_LAT_DB);
                            }
                            else
                            {
                                variables.TH_TOT_PW_NOM = welveVia.ResultsLANBENOR.TH_TOT_PW;
                            }
                            // This applies the same required, maximum and minimum power formulas
                            // as SearchCoilDesign, now to the derived nominal power.
                            variables.TH_TOT_PW_RQ = variables.TH_TOT_PW_NOM * (1.0 + variables.TH_OVR_PW_RQ);
                            variables.TH_TOT_PW_MX = variables.TH_TOT_PW_RQ * (1.0 + variables.TH_HIG_PW_OK);
                            variables.TH_TOT_PW_MN = variables.TH_TOT_PW_RQ * (1.0 - variables.TH_LOW_PW_OK);
                        }
                        bool rowsFromResults = false;
                        bool turnsFromResults = false;
                        if (variables.NumberR == -999999.0)
                        {
                            variables.NumberR = welveVia.ResultsLANBENOR.NR;
                            rowsFromResults = true;
                        }
                        if (variables.TurnsNt == -999999.0)
                        {
                            variables.TurnsNt = welveVia.ResultsLANBENOR.NT;
                            turnsFromResults = true;
                        }
                        if (variables.NumberP == -999999.0)
                        {
                            variables.NumberP = welveVia.ResultsLANBENOR.NP;
                        }
                        if (variables.NV == -999999.0)
                        {
                            variables.NV = welveVia.ResultsLANBENOR.NV;
                        }
                        // Rows and turns borrowed from the thermal result are reset to the marker
                        // so that the later search still treats them as free. Passes and circuits
                        // keep the borrowed values.
                        if (rowsFromResults)
                        {
                            variables.NumberR = -999999.0;
                        }
                        if (turnsFromResults)
                        {
                            variables.TurnsNt = -999999.0;
                        }
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Works out refrigerant states at suction, superheat and liquid conditions. For four GEOM
        /// values in design mode with DM_FL blank, it sizes a header bore from the mass flow and
        /// sets DM_FL to the total length minus header and end allowances. It also picks tube-work
        /// records and can add a warning. Refrigerant lookup failures return false with
        /// errorMessage, while exceptions are written to the log file instead.
        /// </summary>
        internal static bool ComputeDischargeLine(ref welveVia.Variables variables, ref string errorMessage)
        {
            try
            {
                double tubeLength;
                if (variables.DM_FL > 0.0)
                {
                    tubeLength = variables.DM_FL;
                }
                else
                {
                    // Without a given fin length, the configured allowance is subtracted from the
                    // total length to look up the tube work.
                    tubeLength = variables.DM_LG_TOT - ParameterCache.GetInstance().GetParameterValue(StringTable.GetString(1076));
                }
                // Tube-work records are matched on coil use, geometry, two option codes and the
                // tube length just chosen.
                ArrayList tubeWorks = welveVia.XML_T_LAV_TUBI.GetInstance().FindTubes(variables.COIL_USE, variables.GEOM, variables.OperationOption01, variables.OperationOption09, tubeLength);
                if (tubeWorks.Count > 0)
                {
                    // Only the MA_TUBI slot is reset. The two MA_HP slots keep any record from an
                    // earlier call when nothing matches this time, and when several records match,
                    // the last one in the list wins.
                    variables.LAV_TUBO_MA_TUBI_Y = null;
                    foreach (welveVia.XML_T_LAV_TUBO tubeWork in tubeWorks)
                    {
                        if (tubeWork.MA_TUBI == StringTable.GetString(1705))
                        {
                            variables.LAV_TUBO_MA_TUBI_Y = tubeWork;
                        }
                        if (tubeWork.MA_HP_PT == StringTable.GetString(1705))
                        {
                            variables.LAV_TUBO_MA_HP_PT_Y = tubeWork;
                        }
                        if (tubeWork.MA_HP_ST == StringTable.GetString(1705))
                        {
                            variables.LAV_TUBO_MA_HP_ST_Y = tubeWork;
                        }
                    }
                    // A matched MA_TUBI equal to one particular string-table value raises the same
                    // warning key as finding no tube work at all.
                    if (variables.LAV_TUBO_MA_TUBI_Y.MA_TUBI == StringTable.GetString(906))
                    {
                        welveVia.ResultsLANBENOR.dicWarning[StringTable.GetString(1595)] = StringTable.GetString(1595);
                    }
                }
                else
                {
                    welveVia.ResultsLANBENOR.dicWarning[StringTable.GetString(1595)] = StringTable.GetString(1595);
                }
                // These scratch values go by ref into InterpolateRefrigerantState, which can
                // change them. Each call below therefore first sets the inputs it relies on.
                double pressure = 0.0;
                double temperature = 0.0;
                int mode = 0;
                double density = 0.0;
                double enthalpy = 0.0;
                int phase = 0;
                double suctionTemperature = variables.ThStartSuctionSg;
                // When only the evaporating pressure is known, the suction temperature is its
                // saturation temperature plus glide, expressed on the absolute scale.
                if (variables.ThEvapPressureSg != -999999.0 && variables.ThStartSuctionSg == -999999.0)
                {
                    pressure = variables.ThEvapPressureSg;
                    temperature = 0.0;
                    mode = 1;
                    // errorMessage is an out argument of the call, so any earlier text is replaced
                    // by the call's own result before it is tested.
                    welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(mode, ref temperature, ref pressure, ref density, ref enthalpy, out phase, out errorMessage);
                    if (errorMessage != "")
                    {
                        return false;
                    }
                    suctionTemperature = temperature + welveVia.ResultsLANBENOR.Helpers.LatentHeat + welveVia.ResultsLANBENOR.absoluteZero;
                }
                // Whichever way suctionTemperature was set, the next call starts with pressure
                // zero and the temperature taken back off the absolute scale. The pressure it
                // returns becomes suctionPressure for the steps that follow.
                pressure = 0.0;
                temperature = suctionTemperature - welveVia.ResultsLANBENOR.absoluteZero;
                mode = 6;
                density = 0.0;
                enthalpy = 0.0;
                welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(mode, ref temperature, ref pressure, ref density, ref enthalpy, out phase, out errorMessage);
                if (errorMessage != "")
                {
                    return false;
                }
                double suctionPressure = pressure;
                // glide keeps Helpers.LatentHeat as the call just above left it. The dry-or-wet
                // test further down subtracts it from the suction temperature.
                double glide = welveVia.ResultsLANBENOR.Helpers.LatentHeat;
                double vaporEnthalpy = 0.0;
                double vaporDensity = 0.0;
                // A superheat below 0.1 counts as none, so saturated vapour properties are used.
                // Otherwise the state is taken at suction temperature plus superheat.
                if (variables.ThSuperheatHtg < 0.1)
                {
                    mode = 1;
                    temperature = 0.0;
                    pressure = suctionPressure;
                    // The saturated properties come from the Helpers fields rather than the ref
                    // outputs. This branch's error is tested only by the shared check after both
                    // branches.
                    welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(mode, ref temperature, ref pressure, ref density, ref enthalpy, out phase, out errorMessage);
                    vaporEnthalpy = welveVia.ResultsLANBENOR.Helpers.VaporEnthalpy;
                    vaporDensity = welveVia.ResultsLANBENOR.Helpers.VaporDensity;
                }
                else
                {
                    double superheatedTemperature = suctionTemperature + variables.ThSuperheatHtg;
                    mode = 1;
                    temperature = superheatedTemperature - welveVia.ResultsLANBENOR.absoluteZero;
                    pressure = suctionPressure;
                    welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(mode, ref temperature, ref pressure, ref density, ref enthalpy, out phase, out errorMessage);
                    vaporEnthalpy = enthalpy;
                    vaporDensity = density;
                }
                if (errorMessage != "")
                {
                    return false;
                }
                double liquidEnthalpy = 0.0;
                // For this refrigerant above either limit, the liquid enthalpy comes from the
                // TH_ELH input instead of a saturation call.
                if (variables.TH_REFR == StringTable.GetString(1756) && suctionTemperature != -999999.0 && suctionPressure != -999999.0 && (suctionTemperature > 31.0 || suctionPressure > 7280000.0))
                {
                    liquidEnthalpy = variables.TH_ELH;
                }
                else
                {
                    mode = 1;
                    temperature = variables.ThermalTc - welveVia.ResultsLANBENOR.absoluteZero;
                    pressure = 0.0;
                    welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(mode, ref temperature, ref pressure, ref density, ref enthalpy, out phase, out errorMessage);
                    if (errorMessage != "")
                    {
                        return false;
                    }
                    // Helpers.LowerTemperature is used as the liquid enthalpy here, the same field
                    // ComputeCollectorLayout uses as the liquid end of its quality formula.
                    liquidEnthalpy = welveVia.ResultsLANBENOR.Helpers.LowerTemperature;
                    // With subcooling, the liquid enthalpy is taken at the condensing temperature
                    // minus the subcooling.
                    if (variables.TH_DT_SUB > 0.0)
                    {
                        double subcooledTemperature = variables.ThermalTc - variables.TH_DT_SUB - welveVia.ResultsLANBENOR.absoluteZero;
                        mode = 1;
                        // pressure is not reset before this call, so it receives whatever the
                        // previous call returned in it, and only the temperature changes.
                        welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(mode, ref subcooledTemperature, ref pressure, ref density, ref enthalpy, out phase, out errorMessage);
                        if (errorMessage != "")
                        {
                            return false;
                        }
                        liquidEnthalpy = enthalpy;
                    }
                }
                PsychrometricCoil psychrometrics = new PsychrometricCoil();
                // The dew point uses the shared result's entering air temperatures and air
                // pressure, not the fields on variables.
                double dewPoint = psychrometrics.DewPointOfMixture(welveVia.ResultsLANBENOR.TH_EAT_DB, welveVia.ResultsLANBENOR.TH_EAT_WB, welveVia.ResultsLANBENOR.TH_A_PB);
                // Only these four GEOM values, in design mode and with DM_FL blank, get a computed
                // DM_FL. Every other case returns true with DM_FL unchanged.
                if (variables.GEOM == StringTable.GetString(947) || variables.GEOM == StringTable.GetString(926) || variables.GEOM == StringTable.GetString(961) || variables.GEOM == StringTable.GetString(912))
                {
                    if (!variables.CALCOLO_VERIFICA)
                    {
                        if (variables.DM_FL == -999999.0)
                        {
                            // DM_E comes from the geometry, and DM_DIA_C_TMP starts as the given
                            // header diameter. Only a blank diameter is sized from the flow below.
                            variables.DM_E = variables.GEOMETRIA.DM_E1;
                            variables.DM_DIA_C_TMP = variables.DM_DIA_C1;
                            if (variables.DM_DIA_C_TMP == -999999.0)
                            {
                                // With neither nominal power nor leaving temperature given,
                                // massFlow stays 0 and the required bore is 0, so the smallest
                                // listed tube with any positive bore is chosen.
                                double massFlow = 0.0;
                                if (variables.TH_TOT_PW_NOM != -999999.0)
                                {
                                    // Example: 50 kW with an enthalpy difference of 200000 J/kg
                                    // over 2 coils gives 50000 / 200000 / 2 = 0.125 kg/s per coil.
                                    massFlow = variables.TH_TOT_PW_NOM * 1000.0 / (vaporEnthalpy - liquidEnthalpy) / variables.CoilCount;
                                }
                                else if (variables.TH_LAT_DB_RQ != -999999.0)
                                {
                                    double power = 0.0;
                                    // When the refrigerant runs above the air dew point, the power
                                    // is taken as dry (sensible). Otherwise it is taken from the
                                    // moist-air enthalpy at the mean of refrigerant and leaving
                                    // air temperature.
                                    if (suctionTemperature - glide >= dewPoint)
                                    {
                                        power = variables.TH_MAS_DA_FL * (variables.TH_EAT_DB - variables.TH_LAT_DB_RQ) * (0.24 + 0.46 * variables.TH_EAU_ABS / 1000.0) * 4186.8;
                                    }
                                    else if (suctionTemperature - glide < dewPoint)
                                    {
                                        double airEnthalpy = psychrometrics.MoistAirEnthalpy((suctionTemperature - glide + variables.TH_LAT_DB_RQ) / 2.0, welveVia.ResultsLANBENOR.TH_A_PB);
                                        power = variables.TH_MAS_DA_FL * ((0.24 + 0.46 * variables.TH_EAU_ABS / 1000.0) * variables.TH_EAT_DB - airEnthalpy) * 4186.0;
                                    }
                                    massFlow = power / (vaporEnthalpy - liquidEnthalpy) / variables.CoilCount;
                                }
                                massFlow *= 1.0 + variables.TH_HIG_PW_OK / 100.0;
                                welveVia.XML_T_FREON freon = welveVia.XML_T_FREON_REFRIG.GetInstance().FindFreon(variables.TH_REFR);
                                // 1.128 is about sqrt(4/pi), so this is the bore whose area
                                // carries the flow at the maximum vapour speed. Example: 0.1 kg/s
                                // at 10 kg/m3 and 10 m/s gives 1.128 * sqrt(0.001) = 0.0357 m,
                                // compared below as 35.7 mm.
                                double requiredDiameter = 1.128 * Math.Pow(massFlow / vaporDensity / freon.VMAX_SG, 0.5);
                                ArrayList headerTubes = welveVia.XML_T_TUBI_COLLETT.GetInstance().ListByPressure(variables.OP_68);
                                welveVia.XML_T_TUBO_COLLETT selectedTube = new welveVia.XML_T_TUBO_COLLETT();
                                for (int i = 0; i < headerTubes.Count; i++)
                                {
                                    // Example: with a need of 35.7 mm and tubes 42 x 1.5 (bore
                                    // 39), 42 x 1.2 (bore 39.6) and 54 x 1.5, both 42 mm tubes
                                    // qualify and the 1.2 wall wins the tie.
                                    double outerDiameter = ((welveVia.XML_T_TUBO_COLLETT)headerTubes[i]).CoilDiameter;
                                    double thickness = ((welveVia.XML_T_TUBO_COLLETT)headerTubes[i]).SP_COLL;
                                    // The choice is the smallest outer diameter whose bore exceeds
                                    // the need, with the thinner wall on equal diameters. An Id of
                                    // 0 means no tube fitted, and its diameter of 0 is still
                                    // written.
                                    if (outerDiameter - 2.0 * thickness > requiredDiameter * 1000.0)
                                    {
                                        if (outerDiameter < selectedTube.CoilDiameter || selectedTube.CoilDiameter == 0.0)
                                        {
                                            selectedTube = (welveVia.XML_T_TUBO_COLLETT)headerTubes[i];
                                        }
                                        else if (outerDiameter == selectedTube.CoilDiameter && (selectedTube.SP_COLL > thickness || selectedTube.SP_COLL == 0.0))
                                        {
                                            selectedTube = (welveVia.XML_T_TUBO_COLLETT)headerTubes[i];
                                        }
                                    }
                                }
                                // The message is set, but the method still writes DM_DIA_C_TMP and
                                // DM_FL and returns true. Callers must therefore test errorMessage
                                // as well as the result.
                                if (selectedTube.Id == 0)
                                {
                                    errorMessage = StringTable.GetString(2957);
                                }
                                variables.DM_DIA_C_TMP = selectedTube.CoilDiameter;
                            }
                            // The header allowance is the diameter plus 100 for one coil or plus
                            // 120 for two, and it is subtracted with the end allowance from the
                            // total length.
                            if (variables.CoilCount == 1)
                            {
                                variables.DM_C = variables.DM_DIA_C_TMP + 100.0;
                            }
                            else if (variables.CoilCount == 2)
                            {
                                variables.DM_C = variables.DM_DIA_C_TMP + 120.0;
                            }
                            // Example: DM_LG_TOT 2000 with a 42 header on one coil (DM_C 142) and
                            // DM_E 50 gives DM_FL 1808. With more than two coils DM_C keeps
                            // whatever value it held before.
                            variables.DM_FL = variables.DM_LG_TOT - variables.DM_C - variables.DM_E;
                            // The length is also written to the shared result, so later reads
                            // there see the same DM_FL.
                            welveVia.ResultsLANBENOR.DM_FL = variables.DM_FL;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions are logged to the configured file and errorMessage is left untouched.
                // ComputeHeaderDimensions behaves the same way, while the other methods put the
                // exception text in errorMessage.
                MessageLog.LogException(ex, ParameterCache.GetInstance().LogFilePath);
                return false;
            }
        }

        /// <summary>
        /// Walks RowCandidates from CurrentIndex toward lower indexes, and for each row count tries
        /// PressureValues from largest to smallest. Each try builds a fresh candidate, sizes it
        /// with CoilSegmentSolver.SizeCoil and copies the shared results into it. In design mode
        /// the pass count moves up or down by 2 between rounds until a candidate has its drop
        /// within limits and power above required. Accepted candidates go into results through
        /// SetBatteryCode, and the candidate closest to required power is kept in bestVariables as
        /// a fallback. SearchCoilDesign must have set the static lists and index first.
        /// </summary>
        internal static bool SearchPressureCircuits(ref VariableList results, UnitConfiguration configuration, ref welveVia.Variables variables, ref welveVia.Variables bestVariables, string context, ref string errorMessage)
        {
            try
            {
                ParameterCache parameters = ParameterCache.GetInstance();
                CoilSegmentSolver solver = new CoilSegmentSolver();
                List<double> configuredValues = new List<double>();
                foreach (string s in ValidationHelper.LoadXmlValues(ParameterCache.GetInstance().ConfigFilePath, StringTable.GetString(2751), StringTable.GetString(2760)))
                {
                    configuredValues.Add(ValidationHelper.ParseDecimal(s));
                }
                bool searching = true;
                int rowIndex = CurrentIndex + 1;
                // numberR holds the row count of the previous round when the row changes. It
                // starts at 0, which no result has, so if results already holds entries on entry
                // the first round stops at once.
                double numberR = 0.0;
                double referenceValue = parameters.GetParameterValue(StringTable.GetString(2592));
                double latentValue = parameters.GetParameterValue(StringTable.GetString(2771));
                // processedPitches lists the PA values finished for the current row and is cleared
                // whenever the row changes. triedCombinations gets one text key per design-mode
                // sizing, made of PA, NumberR and NumberP joined together.
                List<double> processedPitches = new List<double>();
                List<string> triedCombinations = new List<string>();
                // Example: 24 tubes per row times 4 rows gives 96 tubes. With OP_35 = 2 that
                // allows at most 48 passes. A start index of -1 reads no row, as the loop stops
                // at once.
                double tubeCount = CurrentIndex < 0 ? 0.0 : variables.TurnsNt * RowCandidates[CurrentIndex];
                double maxPasses = Math.Truncate(tubeCount / variables.OP_35);
                // The pass count is kept within [OP_35, tubes / OP_35]. A request outside that
                // window ends the search rather than being clamped.
                int minPasses = variables.OP_35;
                // While nothing has been accepted, every round of the outer loop moves one row
                // down. A pass-count retry requested by breaking out of the PA loop is therefore
                // tried on the next row, not on the same one.
                bool noSolutionYet = true;
                // The pass request starts from NumberP as given or as borrowed by
                // PrepareOperatingPoint. A blank -999999 is below minPasses, so in design mode it
                // ends the search at the first row.
                double requestedPasses = variables.NumberP;
                double pressureDropMargin = ValidationHelper.ParseDecimal(ValidationHelper.ReadConfigValue(ParameterCache.GetInstance().ConfigFilePath, StringTable.GetString(2427)));
                while (searching)
                {
                    // The row count advances only when nothing has succeeded yet or every pitch
                    // has been handled for the current row. The first pass always enters this
                    // branch, so rowIndex = CurrentIndex + 1 - 1 starts at CurrentIndex.
                    if (noSolutionYet || processedPitches.Count == PressureValues.Count)
                    {
                        processedPitches.Clear();
                        rowIndex--;
                        // After at least one result, the search stops once a row count has
                        // produced no result. Rows are walked downward from the starting
                        // candidate.
                        if (results.Count > 0)
                        {
                            bool rowMissing = true;
                            foreach (welveVia.Variables item in results.Items)
                            {
                                if (item.NumberR == numberR)
                                {
                                    rowMissing = false;
                                }
                            }
                            if (rowMissing)
                            {
                                break;
                            }
                        }
                    }
                    // Stepping off either end of the list stops the search. This is how both the
                    // single given row and a -1 start index come to an end.
                    if (rowIndex < 0 || rowIndex > RowCandidates.Count - 1)
                    {
                        break;
                    }
                    numberR = RowCandidates[rowIndex];
                    // The list is bracketed by the two sentinels, so reaching either end ends the
                    // search.
                    if (numberR == -999999.0 || numberR == 999999.0)
                    {
                        break;
                    }
                    if (!variables.CALCOLO_VERIFICA)
                    {
                        // The tube count and pass ceiling are recomputed for each row, so a pass
                        // request that fitted one row can fall outside the window for a lower one.
                        tubeCount = numberR * variables.TurnsNt;
                        maxPasses = Math.Truncate(tubeCount / variables.OP_35);
                        // A pass request outside [OP_35, tubes/OP_35] ends the search instead of
                        // being clamped.
                        if (requestedPasses < minPasses || requestedPasses > maxPasses)
                        {
                            break;
                        }
                        variables.NumberP = Math.Min(requestedPasses, maxPasses);
                        // Tubes are shared over passes, and the remainder becomes NU_TU_SALT.
                        // Example: 96 tubes with 10 passes gives NV = 9 and 96 - 90 = 6 leftover
                        // tubes. NteValue is 90.
                        variables.NV = (int)Math.Truncate(tubeCount / variables.NumberP);
                        variables.NU_TU_SALT = variables.TurnsNt * numberR - variables.NumberP * variables.NV;
                        variables.NteValue = tubeCount - variables.NU_TU_SALT;
                    }
                    // PA values are visited from largest to smallest, and those already marked for
                    // this row are skipped. A break here returns control to the outer loop.
                    foreach (double pitch in PressureValues)
                    {
                        if (!processedPitches.Contains(pitch))
                        {
                            // Each candidate is a fresh copy, so changes here never touch the
                            // caller's variables until one is stored in results or bestVariables.
                            welveVia.Variables candidate = new welveVia.Variables(variables, configuration);
                            candidate.PA = pitch;
                            candidate.NumberR = numberR;
                            candidate.KG_NASTRO = 0.0;
                            if (candidate.PA != 0.0)
                            {
                                // The first press returned is used. An empty list fails the whole
                                // search with a message, not only this PA value.
                                ArrayList presses = welveVia.XML_T_PRESSE.GetInstance().FindBestPress(candidate.GEOMETRIA.ID, candidate.SURF, candidate.OP_44, candidate.OP_48, candidate.PA, candidate.TurnsNt, candidate.NumberR);
                                if (presses.Count == 0)
                                {
                                    errorMessage = StringTable.GetString(2780);
                                    return false;
                                }
                                welveVia.XML_T_PRESSA press = (welveVia.XML_T_PRESSA)presses[0];
                                candidate.PRESSA = press;
                                string hydrophilicCode = "";
                                string finCode = "";
                                // The hydrophilic options take precedence. In that case finCode
                                // stays empty and the row-count table is not consulted.
                                if (candidate.OP_44 == 2 || candidate.OP_44 == 3 || candidate.OP_44 == 5)
                                {
                                    hydrophilicCode = StringTable.GetString(1705);
                                }
                                else if (numberR == 1.0 || numberR == 2.0 || numberR == 3.0 || numberR == 4.0 || numberR == 6.0 || numberR == 11.0 || numberR == 12.0)
                                {
                                    finCode = StringTable.GetString(1708);
                                }
                                else if (numberR == 5.0)
                                {
                                    finCode = StringTable.GetString(1711);
                                }
                                else if (numberR == 7.0)
                                {
                                    finCode = StringTable.GetString(1714);
                                }
                                else if (numberR == 8.0)
                                {
                                    finCode = StringTable.GetString(1717);
                                }
                                else if (numberR == 9.0)
                                {
                                    finCode = StringTable.GetString(909);
                                }
                                else if (numberR == 10.0)
                                {
                                    finCode = StringTable.GetString(1257);
                                }
                                else
                                {
                                    // Without a hydrophilic option, row counts outside the listed
                                    // ones, such as 13 to 20, fail the whole search rather than
                                    // skipping the row.
                                    errorMessage = StringTable.GetString(2791);
                                    return false;
                                }
                                ArrayList fins = welveVia.XML_T_ALETTE.GetInstance().FindLowestFin(candidate.GEOM, candidate.OperationOption02, candidate.SURF, hydrophilicCode, finCode, candidate.OperationOption03, candidate.OP_44, candidate.NumberR, candidate.PA);
                                welveVia.XML_T_ALETTA fin = (welveVia.XML_T_ALETTA)fins[0];
                                // If no fin matches the row-specific code, the search falls back
                                // once to the general code before failing.
                                if (fin.ID == 0 && finCode != StringTable.GetString(1708) && finCode != "")
                                {
                                    finCode = StringTable.GetString(1708);
                                    fins = welveVia.XML_T_ALETTE.GetInstance().FindLowestFin(candidate.GEOM, candidate.OperationOption02, candidate.SURF, hydrophilicCode, finCode, candidate.OperationOption03, candidate.OP_44, candidate.NumberR, candidate.PA);
                                }
                                fin = (welveVia.XML_T_ALETTA)fins[0];
                                // After the one fallback, a fin with ID 0 is treated as no match
                                // and fails the whole search with a message.
                                if (fin.ID == 0)
                                {
                                    errorMessage = StringTable.GetString(2802);
                                    return false;
                                }
                                // NU_RA_UT comes from the fin record, and the strip use per row
                                // divides the strip width by it. Example: DM_LAR_NAS 300 over 4
                                // gives 75.
                                candidate.NU_RA_UT = fin.NU_RA_NAS;
                                candidate.CONSUMO_NASTRO_X_RANGO = fin.DM_LAR_NAS / candidate.NU_RA_UT;
                                candidate.ALETTA = fin;
                                // Example for the column count below: DM_FL 1800 with PA 2.5 gives
                                // 720 columns per tube, and times 24 turns and 4 rows that is
                                // 69120 columns.
                                double pitchAllowance = parameters.GetParameterValue(StringTable.GetString(2813));
                                // The number of fin columns is fin length divided by pitch, times
                                // the total tube count (turns times rows).
                                candidate.NU_COL_TOT = candidate.DM_FL / candidate.PA * (candidate.TurnsNt * candidate.NumberR);
                                // The strip mass is columns times strip width per row times tube
                                // pitch, with the pitch stretched by PA*allowance percent. It is
                                // divided by 1e6 and raised by the press scrap factor MA_PR_SCA.
                                candidate.KG_NASTRO = candidate.ALETTA.KG_M2_FIN * candidate.NU_COL_TOT * (candidate.ALETTA.DM_LAR_NAS / candidate.NU_RA_UT) * (candidate.GEOMETRIA.DM_PAS_TU * (1.0 + candidate.PA * pitchAllowance / 100.0)) / 1000000.0 * (1.0 + candidate.PRESSA.MA_PR_SCA);
                            }
                            if (!candidate.CALCOLO_VERIFICA)
                            {
                                // Sizing reports failure through errorMessage, which is tested
                                // straight after. The key is recorded first, so a failed
                                // combination also counts as tried.
                                solver.SizeCoil(candidate, ref errorMessage);
                                triedCombinations.Add(candidate.PA.ToString() + candidate.NumberR.ToString() + candidate.NumberP.ToString());
                                if (errorMessage != "")
                                {
                                    // When sizing fails, the search first retries with 2 fewer
                                    // passes (not below minPasses). If that was already tried, it
                                    // retries with 2 more, and if both were tried it skips to the
                                    // next pitch. The error text is cleared so that the retry
                                    // starts clean.
                                    if (!triedCombinations.Contains(candidate.PA.ToString() + candidate.NumberR.ToString() + (candidate.NumberP - 2.0).ToString()))
                                    {
                                        requestedPasses = Math.Max(candidate.NumberP - 2.0, minPasses);
                                    }
                                    else
                                    {
                                        if (triedCombinations.Contains(candidate.PA.ToString() + candidate.NumberR.ToString() + (candidate.NumberP + 2.0).ToString()))
                                        {
                                            // continue moves on to the next PA value without
                                            // marking this one as processed for the row.
                                            continue;
                                        }
                                        requestedPasses = Math.Min(candidate.NumberP + 2.0, maxPasses);
                                    }
                                    errorMessage = "";
                                    // Leaving the PA loop sends control back to the outer loop,
                                    // which picks up the new requestedPasses on its next round.
                                    break;
                                }
                            }
                            else
                            {
                                // Verification mode sizes once, and any error text stays in
                                // errorMessage. A leftover message makes the end of the method
                                // clear the results and return false.
                                solver.SizeCoil(candidate, ref errorMessage);
                            }
                            // The shared results are copied into the candidate before any
                            // comparison, so every test below reads the candidate's own fields.
                            CopyResultsToVariables(ref candidate);
                            double candidateDeviation = Math.Abs(candidate.TH_TOT_PW - candidate.TH_TOT_PW_RQ);
                            double bestDeviation = Math.Abs(bestVariables.TH_TOT_PW - candidate.TH_TOT_PW_RQ);
                            // The best candidate is the one closest to the required power, kept
                            // even when it fails the drop limits. It becomes the fallback result
                            // below. An empty COIL_USE means nothing has been stored yet.
                            if (candidateDeviation < bestDeviation || bestVariables.COIL_USE == "" || bestVariables.COIL_USE == null)
                            {
                                // Example: with required 100, a stored best of 97 and this
                                // candidate at 104, the deviations are 4 against 3, so the stored
                                // best stays.
                                bestVariables = new welveVia.Variables(candidate, configuration);
                            }
                            // The lower drop limit is the refrigerant's DPR_MIN, which
                            // InitializeInputs stored in TH_FPD_MIN_EV.
                            double minimumPressureDrop = candidate.TH_FPD_MIN_EV;
                            if (!candidate.CALCOLO_VERIFICA)
                            {
                                // The allowed pressure drop gets a margin that grows as passes
                                // fall: max(margin*10/NumberP, margin) percent. Example: margin 5
                                // with 4 passes gives max(12.5, 5) = 12.5%, so OK = 1.125 *
                                // required.
                                candidate.TH_FPD_OK = candidate.TH_FPD_RQ * (1.0 + Math.Max(pressureDropMargin * 10.0 / candidate.NumberP, pressureDropMargin) / 100.0);
                                if (candidate.ThermalEvpdTotal > candidate.TH_FPD_OK)
                                {
                                    // If the pass count 2 lower was already tried, or the capacity
                                    // already falls short, reducing passes cannot help. This pitch
                                    // is then marked as done.
                                    if (triedCombinations.Contains(candidate.PA.ToString() + candidate.NumberR.ToString() + (candidate.NumberP - 2.0).ToString()) || candidate.TH_TOT_PW < candidate.TH_TOT_PW_RQ)
                                    {
                                        processedPitches.Add(candidate.PA);
                                        continue;
                                    }
                                    // When the drop is too high, passes are reduced by 2 for each
                                    // whole multiple of the required drop, with at most 4 steps
                                    // and never below minPasses. Example: drop/required = 2.6
                                    // truncates to 2, which removes 4 passes.
                                    if (requestedPasses == Math.Max(candidate.NumberP - 2.0 * Math.Min(4.0, Math.Truncate(candidate.ThermalEvpdTotal / candidate.TH_FPD_RQ)), minPasses))
                                    {
                                        // When the computed reduction would repeat the request
                                        // already in force, a plain step of 2 is used instead.
                                        // This step is not clamped, so it can fall below minPasses
                                        // and end the search at the range check.
                                        requestedPasses = candidate.NumberP - 2.0;
                                        break;
                                    }
                                    // Example: 12 passes with a drop ratio of 5.3 truncates to 5
                                    // and is capped at 4 steps, giving 12 - 8 = 4, or OP_35 if
                                    // that is larger.
                                    requestedPasses = Math.Max(candidate.NumberP - 2.0 * Math.Min(4.0, Math.Truncate(candidate.ThermalEvpdTotal / candidate.TH_FPD_RQ)), minPasses);
                                    break;
                                }
                                // Here the drop is no higher than the OK value. Acceptance also
                                // needs the minimum drop and power strictly above the requirement,
                                // so equal power is not enough.
                                if (candidate.ThermalEvpdTotal >= minimumPressureDrop)
                                {
                                    if (candidate.TH_TOT_PW > candidate.TH_TOT_PW_RQ)
                                    {
                                        noSolutionYet = false;
                                        // Once noSolutionYet is false, rows advance only when
                                        // every PA value is marked for the current row, and the
                                        // results check then stops the search at the first row
                                        // without a result.
                                        SetBatteryCode(ref results, ref candidate, ref errorMessage);
                                        ComputeHeaderDimensions(ref candidate, ref errorMessage);
                                        // After a pitch succeeds, every smaller pitch is marked as
                                        // done too. Pitches are tried from largest to smallest, so
                                        // the first that meets capacity wins for this row count.
                                        processedPitches.Add(pitch);
                                        foreach (double smallerPitch in PressureValues)
                                        {
                                            if (smallerPitch < pitch && !processedPitches.Contains(smallerPitch))
                                            {
                                                processedPitches.Add(smallerPitch);
                                            }
                                        }
                                        break;
                                    }
                                    // The drop is acceptable but power is short, so this PA value
                                    // is done and the next smaller one is tried on the same row.
                                    processedPitches.Add(pitch);
                                    continue;
                                }
                                // The drop is below the minimum. More passes are requested (plus
                                // 2, capped at maxPasses) unless that combination was already
                                // sized.
                                if (triedCombinations.Contains(candidate.PA.ToString() + candidate.NumberR.ToString() + (candidate.NumberP + 2.0).ToString()))
                                {
                                    processedPitches.Add(candidate.PA);
                                    continue;
                                }
                                // Example: 46 passes with maxPasses 48 requests 48. Because
                                // nothing was accepted, the next round tries that request on the
                                // next row.
                                requestedPasses = Math.Min(candidate.NumberP + 2.0, maxPasses);
                                break;
                            }
                            // In verification mode the first pitch is accepted as it is and the
                            // search ends.
                            searching = false;
                            // The verification candidate is coded and added whatever its power and
                            // drop turned out to be.
                            SetBatteryCode(ref results, ref candidate, ref errorMessage);
                            ComputeHeaderDimensions(ref candidate, ref errorMessage);
                            break;
                        }
                    }
                }
                // When no candidate met every limit, the closest one is coded and returned so that
                // the caller always gets a result unless an error is set.
                if (results.Count == 0)
                {
                    // This code string is built with the same parts, separators, formats and
                    // option suffixes as in SetBatteryCode, so a change to the layout must be made
                    // in both places.
                    string batteryCode = StringTable.GetString(3018) + bestVariables.GEOM + StringTable.GetString(2827) + bestVariables.SURF + StringTable.GetString(2827) + bestVariables.NumberR.ToString(StringTable.GetString(2830)) + StringTable.GetString(2827) + bestVariables.TurnsNt.ToString(StringTable.GetString(2830)) + StringTable.GetString(2827) + Math.Round(bestVariables.DM_FL, 0).ToString(StringTable.GetString(2835)) + StringTable.GetString(2827) + (bestVariables.PA * 100.0).ToString() + StringTable.GetString(2827) + bestVariables.NV.ToString(StringTable.GetString(2844)) + StringTable.GetString(2827) + bestVariables.CoilCount.ToString(StringTable.GetString(1482));
                    if (bestVariables.OperationOption02 == 1)
                    {
                        batteryCode += StringTable.GetString(2851);
                    }
                    else if (bestVariables.OperationOption02 == 2)
                    {
                        batteryCode += StringTable.GetString(2856);
                    }
                    else if (bestVariables.OperationOption02 == 3)
                    {
                        batteryCode += StringTable.GetString(2861);
                    }
                    else if (bestVariables.OperationOption02 == 4)
                    {
                        batteryCode += StringTable.GetString(2866);
                    }
                    if (bestVariables.OperationOption09 == 1 || bestVariables.OperationOption09 == 2)
                    {
                        batteryCode += StringTable.GetString(2871);
                    }
                    else if (bestVariables.OperationOption09 == 3)
                    {
                        batteryCode += StringTable.GetString(2876);
                    }
                    else if (bestVariables.OperationOption09 == 4)
                    {
                        batteryCode += StringTable.GetString(2881);
                    }
                    else if (bestVariables.OperationOption09 == 5)
                    {
                        batteryCode += StringTable.GetString(2886);
                    }
                    else if (bestVariables.OperationOption09 == 6)
                    {
                        batteryCode += StringTable.GetString(2891);
                    }
                    bestVariables.CODICE_BATTERIA = batteryCode;
                    // Here header dimensions are computed before the add, the reverse of the order
                    // used for accepted candidates.
                    ComputeHeaderDimensions(ref bestVariables, ref errorMessage);
                    results.Add(bestVariables);
                }
                // Any error left over at the end empties the results, even when some were found
                // earlier.
                if (errorMessage != "")
                {
                    // Clearing also discards the fallback just added, so a false result always
                    // comes with empty results.
                    results.Clear();
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Sets the header-side layout sizes DimensionW and DM_PK1 to DM_PK7 from the header
        /// diameter DM_DIA_C1 and the shared result's DM_DMAX_PK. Only one or two coils are
        /// handled, and other counts leave these fields as they were. Example for one coil:
        /// DM_DIA_C1 42 and DM_DMAX_PK 60 give DimensionW 162, DM_PK5 40 and DM_PK6 41.
        /// </summary>
        internal static bool ComputeHeaderDimensions(ref welveVia.Variables variables, ref string errorMessage)
        {
            bool result;
            try
            {
                if (variables.CoilCount == 1)
                {
                    variables.DimensionW = variables.DM_DIA_C1 + welveVia.ResultsLANBENOR.DM_DMAX_PK + 60.0;
                    variables.DM_PK1 = 80.0;
                    variables.DM_PK3 = 80.0;
                    variables.DM_PK5 = welveVia.ResultsLANBENOR.DM_DMAX_PK / 2.0 + 10.0;
                    variables.DM_PK6 = variables.DM_DIA_C1 / 2.0 + 20.0;
                }
                else if (variables.CoilCount == 2)
                {
                    // Example for two coils: DM_DIA_C1 42 and DM_DMAX_PK 60 give DimensionW 84 +
                    // 60 + 90 = 234 and DM_PK7 52.
                    variables.DimensionW = 2.0 * variables.DM_DIA_C1 + welveVia.ResultsLANBENOR.DM_DMAX_PK + 90.0;
                    variables.DM_PK1 = 80.0;
                    variables.DM_PK2 = 100.0;
                    variables.DM_PK3 = 80.0;
                    variables.DM_PK4 = StringTable.GetString(3023);
                    variables.DM_PK5 = welveVia.ResultsLANBENOR.DM_DMAX_PK / 2.0 + 10.0;
                    variables.DM_PK6 = variables.DM_DIA_C1 / 2.0 + 20.0;
                    variables.DM_PK7 = variables.DM_DIA_C1 + 10.0;
                }
                // This is always 150, so it replaces any value set from configuration during
                // initialisation.
                variables.DimensionXSpM = 150.0;
                result = true;
            }
            catch (Exception ex)
            {
                MessageLog.LogException(ex, ParameterCache.GetInstance().LogFilePath);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Works only on the shared welveVia.ResultsLANBENOR. It fills a missing SURF and sizes the
        /// header for the flow per header, adding headers when none is big enough. It then sets the
        /// capillary length and picks a capillary size by iterating the drop, splits circuits over
        /// distributor bodies, and picks nozzles. Last it sums internal volumes and charge and sets
        /// the PED category. It returns false when no header or distributor body fits, and returns
        /// true early when there is one circuit per coil.
        /// </summary>
        internal static bool ComputeCollectorLayout(ref string errorMessage)
        {
            try
            {
                // An empty SURF is filled from GEOM codes 1 to 6. Any other code leaves it empty.
                if (welveVia.ResultsLANBENOR.SURF == "")
                {
                    switch (welveVia.ResultsLANBENOR.GEOM)
                    {
                        case 1:
                            welveVia.ResultsLANBENOR.SURF = StringTable.GetString(2896);
                            break;
                        case 2:
                            welveVia.ResultsLANBENOR.SURF = StringTable.GetString(909);
                            break;
                        case 3:
                            welveVia.ResultsLANBENOR.SURF = StringTable.GetString(2899);
                            break;
                        case 4:
                            welveVia.ResultsLANBENOR.SURF = StringTable.GetString(2899);
                            break;
                        case 5:
                            welveVia.ResultsLANBENOR.SURF = StringTable.GetString(906);
                            break;
                        case 6:
                            welveVia.ResultsLANBENOR.SURF = StringTable.GetString(906);
                            break;
                    }
                }
                // These lengths are divided by 1000 on every call, so calling this twice on the
                // same result scales them twice.
                welveVia.ResultsLANBENOR.D_NZ /= 1000.0;
                welveVia.ResultsLANBENOR.DM_LG_NZ /= 1000.0;
                welveVia.XML_T_FREON freon = welveVia.XML_T_FREON_REFRIG.GetInstance().FindFreon(welveVia.ResultsLANBENOR.NAMGAS);
                // Only a negative OP_68 takes the refrigerant's PS_EV. A zero or positive value is
                // kept.
                if (welveVia.ResultsLANBENOR.OP_68 < 0.0)
                {
                    welveVia.ResultsLANBENOR.OP_68 = freon.PS_EV;
                }
                double tubeLimit = 0.0;
                // Without a circuit option, the header size lookup is limited to a
                // pressure-times-size product, with 1000 for group 1 and 3500 for group 2, divided
                // by the design pressure. With an option the limit is a fixed 200.
                if (welveVia.ResultsLANBENOR.OP_55 == 0)
                {
                    if (freon.PED_GROUP == 1)
                    {
                        // Example: OP_68 of 25 gives a limit of 40 for group 1 and 140 for group
                        // 2. A PED_GROUP other than 1 or 2 leaves the limit at 0.
                        tubeLimit = 1000.0 / welveVia.ResultsLANBENOR.OP_68;
                    }
                    else if (freon.PED_GROUP == 2)
                    {
                        tubeLimit = 3500.0 / welveVia.ResultsLANBENOR.OP_68;
                    }
                }
                else if (welveVia.ResultsLANBENOR.OP_55 > 0)
                {
                    tubeLimit = 200.0;
                }
                // A zero DPS_SG on the result falls back to the refrigerant's value.
                if (welveVia.ResultsLANBENOR.DPS_SG == 0.0)
                {
                    welveVia.ResultsLANBENOR.DPS_SG = freon.DPS_SG;
                }
                if (welveVia.ResultsLANBENOR.VMAX_HG == 0.0)
                {
                    welveVia.ResultsLANBENOR.VMAX_SG = freon.VMAX_SG;
                }
                double minInnerDiameter = 0.0;
                // This tube diameter from the geometry is used as the header diameter only in the
                // one-circuit-per-coil case.
                double singleTubeDiameter = welveVia.Geometries.GetInstance().GetTubeDiameter(welveVia.ResultsLANBENOR.GEOM_ZENLETIX, StringTable.GetString(909));
                string circuitType = StringTable.GetString(2902);
                // One circuit per coil needs no header. The tube diameter is used directly, and
                // the method returns before capillaries, distributors, volumes and PED.
                if (welveVia.ResultsLANBENOR.NV / welveVia.ResultsLANBENOR.NC == 1.0)
                {
                    circuitType = StringTable.GetString(906);
                    welveVia.ResultsLANBENOR.DM_DIA_C1 = singleTubeDiameter;
                }
                // A positive header diameter, given or just set, is matched to the lowest-cost
                // tube of that size. Otherwise a size is searched in the list filtered by pressure
                // and the limit above.
                if (welveVia.ResultsLANBENOR.DM_DIA_C1 > 0.0)
                {
                    welveVia.ResultsLANBENOR.CollectorTubeOne = welveVia.XML_T_TUBI_COLLETT.GetInstance().FindLowestCostTube(welveVia.ResultsLANBENOR.DM_DIA_C1, welveVia.ResultsLANBENOR.OP_68, StringTable.GetString(909), circuitType);
                }
                else
                {
                    ArrayList headerTubes = welveVia.XML_T_TUBI_COLLETT.GetInstance().ListByPressureRangeTubes(welveVia.ResultsLANBENOR.OP_68, tubeLimit, StringTable.GetString(909), circuitType);
                    // This first pass finds the largest listed tube (thinnest wall on ties) to
                    // check whether any single header can carry the flow.
                    for (int i = 0; i < headerTubes.Count; i++)
                    {
                        double outerDiameter = ((welveVia.XML_T_TUBO_COLLETT)headerTubes[i]).CoilDiameter;
                        double thickness = ((welveVia.XML_T_TUBO_COLLETT)headerTubes[i]).SP_COLL;
                        // CollectorTubeOne is not reset first, so the record it already holds
                        // takes part in the largest-tube comparison.
                        if (outerDiameter > welveVia.ResultsLANBENOR.CollectorTubeOne.CoilDiameter)
                        {
                            welveVia.ResultsLANBENOR.CollectorTubeOne = (welveVia.XML_T_TUBO_COLLETT)headerTubes[i];
                        }
                        else if (outerDiameter == welveVia.ResultsLANBENOR.CollectorTubeOne.CoilDiameter && thickness < welveVia.ResultsLANBENOR.CollectorTubeOne.SP_COLL)
                        {
                            welveVia.ResultsLANBENOR.CollectorTubeOne = (welveVia.XML_T_TUBO_COLLETT)headerTubes[i];
                        }
                    }
                    // This is the same equivalent-bore formula as in the discharge sizing, using
                    // the per-header flow and the suction vapour density.
                    minInnerDiameter = 1.128 * Math.Pow(welveVia.ResultsLANBENOR.RMF1 / welveVia.ResultsLANBENOR.TH_ED_SG / welveVia.ResultsLANBENOR.VMAX_SG, 0.5);
                    if (!(minInnerDiameter * 1000.0 <= welveVia.ResultsLANBENOR.CollectorTubeOne.CoilDiameter - 2.0 * welveVia.ResultsLANBENOR.CollectorTubeOne.SP_COLL))
                    {
                        if (welveVia.ResultsLANBENOR.OP_55 == 0)
                        {
                            // When the largest listed header bore is still too small, the header
                            // count is multiplied by the squared bore ratio, rounded up, so that
                            // flow per header drops in step with area. Example: a required bore of
                            // 40 mm against an available 30 mm gives (40/30)^2 = 1.78, rounded up
                            // to 2. NC doubles and the flow per header (RMF1) halves.
                            double headerMultiplier = Math.Ceiling(Math.Pow(minInnerDiameter * 1000.0 / (welveVia.ResultsLANBENOR.CollectorTubeOne.CoilDiameter - 2.0 * welveVia.ResultsLANBENOR.CollectorTubeOne.SP_COLL), 2.0));
                            welveVia.ResultsLANBENOR.NC *= headerMultiplier;
                            // The per-header flow and the required bore are recomputed after NC
                            // changes. The selection loop below then uses the new, smaller bore.
                            welveVia.ResultsLANBENOR.RMF1 = welveVia.ResultsLANBENOR.RMF_TOT / welveVia.ResultsLANBENOR.NC;
                            minInnerDiameter = 1.128 * Math.Pow(welveVia.ResultsLANBENOR.RMF1 / welveVia.ResultsLANBENOR.TH_ED_SG / welveVia.ResultsLANBENOR.VMAX_SG, 0.5);
                            if (headerMultiplier > 1.0)
                            {
                                welveVia.ResultsLANBENOR.dicWarning[StringTable.GetString(1628)] = StringTable.GetString(1628);
                            }
                        }
                        else
                        {
                            // With a nonzero OP_55 no headers are added, and a header that is too
                            // small fails the method with a message.
                            errorMessage = StringTable.GetString(2957);
                            return false;
                        }
                    }
                    // The final choice is the smallest outer diameter whose bore exceeds the need.
                    // Unlike the suction sizing above, ties here prefer the thicker wall.
                    for (int j = 0; j < headerTubes.Count; j++)
                    {
                        double outerDiameter = ((welveVia.XML_T_TUBO_COLLETT)headerTubes[j]).CoilDiameter;
                        double thickness = ((welveVia.XML_T_TUBO_COLLETT)headerTubes[j]).SP_COLL;
                        // Example: with a need of 35.7 mm and 54 x 1.5 held from the first pass,
                        // 42 x 1.5 (bore 39) replaces it, and 42 x 2.0 (bore 38) then wins the tie
                        // because its wall is thicker.
                        if (outerDiameter - 2.0 * thickness > minInnerDiameter * 1000.0)
                        {
                            if (outerDiameter < welveVia.ResultsLANBENOR.CollectorTubeOne.CoilDiameter || welveVia.ResultsLANBENOR.CollectorTubeOne.CoilDiameter == 0.0)
                            {
                                welveVia.ResultsLANBENOR.CollectorTubeOne = (welveVia.XML_T_TUBO_COLLETT)headerTubes[j];
                            }
                            else if (outerDiameter == welveVia.ResultsLANBENOR.CollectorTubeOne.CoilDiameter && welveVia.ResultsLANBENOR.CollectorTubeOne.SP_COLL < ((welveVia.XML_T_TUBO_COLLETT)headerTubes[j]).SP_COLL)
                            {
                                welveVia.ResultsLANBENOR.CollectorTubeOne = (welveVia.XML_T_TUBO_COLLETT)headerTubes[j];
                            }
                        }
                    }
                    // The chosen tube's diameter and wall are written back. The speed, volume and
                    // PED steps below all read these two fields.
                    welveVia.ResultsLANBENOR.DM_DIA_C1 = welveVia.ResultsLANBENOR.CollectorTubeOne.CoilDiameter;
                    welveVia.ResultsLANBENOR.SP_COLL1 = welveVia.ResultsLANBENOR.CollectorTubeOne.SP_COLL;
                }
                welveVia.ResultsLANBENOR.DN_COLL1 = welveVia.ResultsLANBENOR.CollectorTubeOne.Id.ToString();
                ParameterCache parameters = ParameterCache.GetInstance();
                welveVia.ResultsLANBENOR.DM_LG_TU_M1 = parameters.GetParameterValue(StringTable.GetString(2905));
                // Example: RMF1 0.1 and TH_ED_SG 10 through a 39 mm bore (area 0.001195) give a
                // speed of about 8.37.
                welveVia.ResultsLANBENOR.VEL_SG = welveVia.ResultsLANBENOR.RMF1 / welveVia.ResultsLANBENOR.TH_ED_SG / (Math.Pow((welveVia.ResultsLANBENOR.DM_DIA_C1 - 2.0 * welveVia.ResultsLANBENOR.CollectorTubeOne.SP_COLL) / 1000.0, 2.0) * Math.PI / 4.0);
                welveVia.ResultsLANBENOR.NU_COLL1 = welveVia.ResultsLANBENOR.NC;
                // NU_MAN1 is NC truncated to a whole number, while NU_COLL1 keeps NC as a double.
                welveVia.ResultsLANBENOR.NU_MAN1 = (int)welveVia.ResultsLANBENOR.NC;
                double targetPressureDrop = parameters.GetParameterValue(StringTable.GetString(3042));
                double capillaryFactor = parameters.GetParameterValue(StringTable.GetString(3051));
                if (welveVia.ResultsLANBENOR.NV / welveVia.ResultsLANBENOR.NC == 1.0)
                {
                    // With one circuit per coil the capillary, header and lower distributor counts
                    // are zeroed and NU_MAN1 becomes 2 before the early return.
                    welveVia.ResultsLANBENOR.NU_CAP = 0.0;
                    welveVia.ResultsLANBENOR.NU_MAN1 = 2;
                    welveVia.ResultsLANBENOR.NU_COLL1 = 0.0;
                    welveVia.ResultsLANBENOR.DN_COLL1 = welveVia.ResultsLANBENOR.CollectorTubeOne.Id.ToString();
                    welveVia.ResultsLANBENOR.NU_DI_NVI = 0.0;
                    welveVia.ResultsLANBENOR.DM_LG_TU_M1 = parameters.GetParameterValue(StringTable.GetString(2905));
                    welveVia.ResultsLANBENOR.SP_COLL1 = welveVia.ResultsLANBENOR.CollectorTubeOne.SP_COLL;
                    return true;
                }
                // One capillary is counted for each circuit.
                welveVia.ResultsLANBENOR.NU_CAP = welveVia.ResultsLANBENOR.NV;
                if (welveVia.ResultsLANBENOR.DM_LG_CAP <= 0.0)
                {
                    if (welveVia.ResultsLANBENOR.OP_64 == 1)
                    {
                        // The capillary length follows the height the circuits span plus 50,
                        // divided by NC when OP_64 is 1. It is then rounded up to the stock
                        // lengths 500, 750, 1000 or 1500.
                        welveVia.ResultsLANBENOR.DM_LG_CAP = (capillaryFactor * (welveVia.ResultsLANBENOR.NT - welveVia.ResultsLANBENOR.NT / welveVia.ResultsLANBENOR.NV) * welveVia.ResultsLANBENOR.DM_PAS_TU + 50.0) / welveVia.ResultsLANBENOR.NC;
                    }
                    else
                    {
                        welveVia.ResultsLANBENOR.DM_LG_CAP = capillaryFactor * (welveVia.ResultsLANBENOR.NT - welveVia.ResultsLANBENOR.NT / welveVia.ResultsLANBENOR.NV) * welveVia.ResultsLANBENOR.DM_PAS_TU + 50.0;
                    }
                    // Example: factor 1, NT 24, NV 8 and DM_PAS_TU 25 give (24 - 3) * 25 + 50 =
                    // 575, which rounds up to the stock length 750. A given positive DM_LG_CAP
                    // skips all of this.
                    if (welveVia.ResultsLANBENOR.DM_LG_CAP < 500.0)
                    {
                        welveVia.ResultsLANBENOR.DM_LG_CAP = 500.0;
                    }
                    else if (welveVia.ResultsLANBENOR.DM_LG_CAP <= 750.0)
                    {
                        welveVia.ResultsLANBENOR.DM_LG_CAP = 750.0;
                    }
                    else if (welveVia.ResultsLANBENOR.DM_LG_CAP <= 1000.0)
                    {
                        welveVia.ResultsLANBENOR.DM_LG_CAP = 1000.0;
                    }
                    else
                    {
                        welveVia.ResultsLANBENOR.DM_LG_CAP = 1500.0;
                    }
                }
                // Each entry is a size code passed to FindTubeByOp66 to get a capillary bore.
                List<int> pipeSizes = new List<int>();
                // Option 1 tries pipe sizes 4 to 7 and keeps the one whose drop is closest to the
                // target. Otherwise only the given size is computed.
                if (welveVia.ResultsLANBENOR.OP_66 == 1)
                {
                    pipeSizes.Add(4);
                    pipeSizes.Add(5);
                    pipeSizes.Add(6);
                    pipeSizes.Add(7);
                }
                else
                {
                    pipeSizes.Add(welveVia.ResultsLANBENOR.OP_66);
                }
                // DPCAP starts far from any target, so the first size computed always replaces it.
                welveVia.ResultsLANBENOR.DPCAP = 999999.0;
                // A positive DCAP already on the result is used as the bore for the first size
                // instead of a table lookup.
                double capillaryDiameter = welveVia.ResultsLANBENOR.DCAP;
                bool diameterFromSize = false;
                double capillaryVelocity = 0.0;
                double capillaryCharge = 0.0;
                double currentDrop = targetPressureDrop;
                double previousDrop = 999999.0;
                double pressure = 0.0;
                double temperature = 0.0;
                int mode = 0;
                double density = 0.0;
                double enthalpy = 0.0;
                int phase = 0;
                double liquidDensity = 0.0;
                double vaporDensity = 0.0;
                double liquidViscosity = 0.0;
                double vaporViscosity = 0.0;
                double surfaceTension = 0.0;
                double quality = 0.0;
                foreach (int pipeSize in pipeSizes)
                {
                    double calculatedDrop = 0.0;
                    currentDrop = targetPressureDrop;
                    previousDrop = 999999.0;
                    // A given DCAP is used only for the first size. After a size-derived diameter
                    // has been used, each later size reads its own tube.
                    if (diameterFromSize)
                    {
                        capillaryDiameter = 0.0;
                    }
                    // This fixed-point loop feeds each computed drop back in as the next guess,
                    // and the mean pressure is taken at the liquid pressure plus half the drop. It
                    // keeps going only while the new drop is more than about 1% below the previous
                    // one. It stops as soon as the drop changes less than that or rises. Seeding
                    // previousDrop with 999999 makes the body run at least once for each pipe
                    // size.
                    while (previousDrop / currentDrop - 1.0 > 0.01)
                    {
                        // Example: with a target of 2.0 and a first result of 1.5, the test gives
                        // 2.0 / 1.5 - 1 = 0.33, so the loop runs again. A second result of 1.49
                        // gives 0.007 and the loop stops.
                        pressure = welveVia.ResultsLANBENOR.TH_EP_LQ + currentDrop / 2.0;
                        temperature = 0.0;
                        mode = 1;
                        density = 0.0;
                        enthalpy = 0.0;
                        phase = 0;
                        errorMessage = "";
                        welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(mode, ref temperature, ref pressure, ref density, ref enthalpy, out phase, out errorMessage);
                        liquidDensity = welveVia.ResultsLANBENOR.Helpers.LiquidDensity;
                        vaporDensity = welveVia.ResultsLANBENOR.Helpers.VaporDensity;
                        liquidViscosity = welveVia.ResultsLANBENOR.Helpers.LiquidViscosity;
                        vaporViscosity = welveVia.ResultsLANBENOR.Helpers.VaporViscosity;
                        surfaceTension = welveVia.ResultsLANBENOR.Helpers.SurfaceTension;
                        // Quality places TH_EH_LQ between Helpers.LowerTemperature and
                        // Helpers.VaporEnthalpy. Example: 250 between 200 and 400 gives 0.25.
                        quality = (welveVia.ResultsLANBENOR.TH_EH_LQ - welveVia.ResultsLANBENOR.Helpers.LowerTemperature) / (welveVia.ResultsLANBENOR.Helpers.VaporEnthalpy - welveVia.ResultsLANBENOR.Helpers.LowerTemperature);
                        // Quality is kept strictly between 0 and 1 so that the power terms and the
                        // mixture averages below stay finite.
                        if (quality <= 0.0)
                        {
                            quality = 1E-08;
                        }
                        // Only an exact 1.0 is nudged down. A computed quality above 1 is left as
                        // it is.
                        if (quality == 1.0)
                        {
                            quality -= 1E-08;
                        }
                        // The table tube for the current size is read only when no bore is set,
                        // and its bore in millimetres is divided by 1000.
                        if (capillaryDiameter == 0.0)
                        {
                            welveVia.XML_T_TUBO_COLLETT capillaryTube = welveVia.XML_T_TUBI_COLLETT.GetInstance().FindTubeByOp66(pipeSize);
                            capillaryDiameter = (capillaryTube.CoilDiameter - 2.0 * capillaryTube.SP_COLL) / 1000.0;
                            diameterFromSize = true;
                        }
                        // The drop, charge and velocity come back through the ref arguments. The
                        // capillary length is passed divided by 1000.
                        welveVia.ResultsLANBENOR.Helpers.ComputeCondenserHtc(welveVia.ResultsLANBENOR.RMF, quality, capillaryDiameter, welveVia.ResultsLANBENOR.DM_LG_CAP / 1000.0, liquidDensity, vaporDensity, liquidViscosity, vaporViscosity, surfaceTension, ref calculatedDrop, ref capillaryCharge, ref capillaryVelocity);
                        previousDrop = currentDrop;
                        currentDrop = calculatedDrop;
                    }
                    // The size whose converged drop is closest to the target wins. On a tie the
                    // earlier size stays.
                    if (Math.Abs(calculatedDrop - targetPressureDrop) < Math.Abs(welveVia.ResultsLANBENOR.DPCAP - targetPressureDrop))
                    {
                        welveVia.ResultsLANBENOR.DPCAP = calculatedDrop;
                        welveVia.ResultsLANBENOR.DCAP = capillaryDiameter;
                        welveVia.ResultsLANBENOR.VEL_CAP = capillaryVelocity;
                        // This volume uses 3.14 while the later recomputation uses full pi, and it
                        // is replaced by the per-coil value further down.
                        welveVia.ResultsLANBENOR.VOL_CAP = Math.Pow(welveVia.ResultsLANBENOR.DCAP * 10.0, 2.0) * 3.14 / 4.0 * (welveVia.ResultsLANBENOR.DM_LG_CAP / 100.0) * welveVia.ResultsLANBENOR.NU_CAP;
                        welveVia.ResultsLANBENOR.CHARGE_CAP = capillaryCharge;
                        // OP_66 is overwritten with the winning size, so a later call that started
                        // with OP_66 = 1 would try only that size.
                        welveVia.ResultsLANBENOR.OP_66 = pipeSize;
                    }
                }
                // OP_67 values 0 and 1 become 2. Nozzles are chosen further down only when OP_67
                // is above 2.
                if (welveVia.ResultsLANBENOR.OP_67 == 1 || welveVia.ResultsLANBENOR.OP_67 == 0)
                {
                    welveVia.ResultsLANBENOR.OP_67 = 2;
                }
                // Circuits are shared over the coils as evenly as whole numbers allow. Example: NV
                // = 10 and NC = 3 give 3.333 circuits per coil, so lower = 3, upper = 4 and
                // fraction = 0.333. That makes 1 distributor with 4 outlets and 2 with 3 outlets,
                // and 1*4 + 2*3 = 10.
                double circuitsPerCoil = welveVia.ResultsLANBENOR.NV / welveVia.ResultsLANBENOR.NC;
                double lowerCircuits = Math.Truncate(circuitsPerCoil);
                double upperCircuits = lowerCircuits + 1.0;
                double fraction = circuitsPerCoil - lowerCircuits;
                double upperDistributors = welveVia.ResultsLANBENOR.NC * fraction;
                double lowerDistributors = welveVia.ResultsLANBENOR.NC - upperDistributors;
                welveVia.XML_T_DISTRIBUZIONE upperDistribution = null;
                welveVia.XML_T_DISTRIBUZIONE lowerDistribution = null;
                double lowerOutlets = 0.0;
                double upperOutlets = 0.0;
                // Circuits that do not divide evenly need upper distributors. The lower bodies are
                // looked up only once an upper body with that outlet count exists.
                if (upperDistributors > 0.0)
                {
                    upperOutlets = upperCircuits;
                    upperDistribution = welveVia.XML_T_DISTRIBUZIONI.GetInstance().FindLowestDistribution(welveVia.ResultsLANBENOR.OP_66, welveVia.ResultsLANBENOR.OP_67, upperOutlets);
                    if (upperDistribution != null)
                    {
                        lowerOutlets = lowerCircuits;
                        welveVia.ResultsLANBENOR.NU_DI_NVS = upperDistributors;
                        welveVia.ResultsLANBENOR.NU_DI_NVI = lowerDistributors;
                        lowerDistribution = welveVia.XML_T_DISTRIBUZIONI.GetInstance().FindLowestDistribution(welveVia.ResultsLANBENOR.OP_66, welveVia.ResultsLANBENOR.OP_67, lowerOutlets);
                    }
                    else
                    {
                        // No distributor body exists with that many outlets, so each upper
                        // distributor is split into two smaller ones. The upper one gets ceil(n/2)
                        // outlets and the lower one gets one fewer. Example: 9 outlets become 5 +
                        // 4.
                        int splitFactor = 2;
                        upperOutlets = Math.Ceiling(upperOutlets / 2.0);
                        lowerOutlets = upperOutlets - 1.0;
                        upperDistribution = welveVia.XML_T_DISTRIBUZIONI.GetInstance().FindLowestDistribution(welveVia.ResultsLANBENOR.OP_66, welveVia.ResultsLANBENOR.OP_67, upperOutlets);
                        lowerDistribution = welveVia.XML_T_DISTRIBUZIONI.GetInstance().FindLowestDistribution(welveVia.ResultsLANBENOR.OP_66, welveVia.ResultsLANBENOR.OP_67, lowerOutlets);
                        if (upperDistribution == null)
                        {
                            welveVia.ResultsLANBENOR.DESCR_DISTR_S = StringTable.GetString(3060) + upperCircuits.ToString() + StringTable.GetString(3071);
                            return false;
                        }
                        // An even outlet count splits into two equal bodies, so the upper count
                        // takes both halves plus the existing lower distributors. An odd count
                        // adds one lower body for each split instead.
                        if (Convert.ToInt32(upperCircuits / 2.0) * 2 == upperCircuits)
                        {
                            welveVia.ResultsLANBENOR.NU_DI_NVS = splitFactor * upperDistributors + lowerDistributors;
                            welveVia.ResultsLANBENOR.NU_DI_NVI = lowerDistributors;
                        }
                        else
                        {
                            welveVia.ResultsLANBENOR.NU_DI_NVS = upperDistributors;
                            welveVia.ResultsLANBENOR.NU_DI_NVI = upperDistributors + lowerDistributors * splitFactor;
                        }
                    }
                }
                else if (upperDistributors == 0.0)
                {
                    // Example: NV 12 and NC 3 give exactly 4 circuits per coil, so there are 3
                    // lower distributors with 4 outlets each and no upper ones.
                    lowerOutlets = lowerCircuits;
                    lowerDistribution = welveVia.XML_T_DISTRIBUZIONI.GetInstance().FindLowestDistribution(welveVia.ResultsLANBENOR.OP_66, welveVia.ResultsLANBENOR.OP_67, lowerOutlets);
                    if (lowerDistribution != null)
                    {
                        welveVia.ResultsLANBENOR.NU_DI_NVI = lowerDistributors;
                        welveVia.ResultsLANBENOR.NU_DI_NVS = 0.0;
                    }
                    else
                    {
                        int splitFactor = 2;
                        // The same split is applied when there are no upper distributors: n
                        // outlets become floor(n/2) and floor(n/2)+1. Example: 7 outlets become 3
                        // + 4, and an even 8 becomes two bodies of 4.
                        lowerOutlets = Math.Truncate(lowerOutlets / 2.0);
                        upperOutlets = lowerOutlets + 1.0;
                        lowerDistribution = welveVia.XML_T_DISTRIBUZIONI.GetInstance().FindLowestDistribution(welveVia.ResultsLANBENOR.OP_66, welveVia.ResultsLANBENOR.OP_67, lowerOutlets);
                        if (Math.Truncate(lowerCircuits / 2.0) * 2.0 == lowerCircuits)
                        {
                            welveVia.ResultsLANBENOR.NU_DI_NVS = 0.0;
                            welveVia.ResultsLANBENOR.NU_DI_NVI = splitFactor * lowerDistributors;
                        }
                        else
                        {
                            upperDistribution = welveVia.XML_T_DISTRIBUZIONI.GetInstance().FindLowestDistribution(welveVia.ResultsLANBENOR.OP_66, welveVia.ResultsLANBENOR.OP_67, upperOutlets);
                            welveVia.ResultsLANBENOR.NU_DI_NVS = lowerDistributors;
                            welveVia.ResultsLANBENOR.NU_DI_NVI = lowerDistributors;
                        }
                        // A missing body is an error only when the chosen layout actually uses
                        // distributors of that kind. The method then returns false with the
                        // description filled in and skips volumes and PED.
                        if (lowerDistribution == null && welveVia.ResultsLANBENOR.NU_DI_NVI > 0.0)
                        {
                            welveVia.ResultsLANBENOR.DESCR_DISTR_I = StringTable.GetString(3102) + lowerOutlets.ToString() + StringTable.GetString(3071);
                            return false;
                        }
                        if (upperDistribution == null && welveVia.ResultsLANBENOR.NU_DI_NVS > 0.0)
                        {
                            welveVia.ResultsLANBENOR.DESCR_DISTR_S = StringTable.GetString(3102) + upperOutlets.ToString() + StringTable.GetString(3071);
                            return false;
                        }
                    }
                }
                // Each description joins a prefix, the body, the outlet count and the capillary.
                // After a split, the counts shown are the split ones.
                if (lowerDistribution != null)
                {
                    welveVia.ResultsLANBENOR.DESCR_DISTR_I = StringTable.GetString(3060) + lowerDistribution.BODY + StringTable.GetString(2827) + lowerOutlets.ToString() + StringTable.GetString(3111) + lowerDistribution.CAPILLARY;
                }
                if (upperDistribution != null)
                {
                    welveVia.ResultsLANBENOR.DESCR_DISTR_S = StringTable.GetString(3060) + upperDistribution.BODY + StringTable.GetString(2827) + upperOutlets.ToString() + StringTable.GetString(3111) + upperDistribution.CAPILLARY;
                }
                if (lowerDistribution != null)
                {
                    welveVia.ResultsLANBENOR.DM_DMAX_PK = lowerDistribution.DM_DMAX_PK;
                }
                // When both bodies exist, the upper distributor's size is the one kept.
                if (upperDistribution != null)
                {
                    welveVia.ResultsLANBENOR.DM_DMAX_PK = upperDistribution.DM_DMAX_PK;
                }
                // The nozzle drop is a power law: coefficient * massFlux^a * density^b * quality^c
                // / viscosity^d. All five constants and the margin are read from the parameter
                // cache.
                double nozzleCoefficient = parameters.GetParameterValue(StringTable.GetString(3116));
                double flowExponent = parameters.GetParameterValue(StringTable.GetString(3125));
                double densityExponent = parameters.GetParameterValue(StringTable.GetString(3134));
                double qualityExponent = parameters.GetParameterValue(StringTable.GetString(3143));
                double viscosityExponent = parameters.GetParameterValue(StringTable.GetString(3152));
                double nozzleMargin = parameters.GetParameterValue(StringTable.GetString(3161));
                // Nozzles are chosen only when OP_67 is above 2 and a lower body exists. Otherwise
                // the lower drop is zeroed and the description is left as it was.
                if (welveVia.ResultsLANBENOR.OP_67 > 2 && lowerDistribution != null)
                {
                    ArrayList nozzles = welveVia.XML_T_NOZZLES.GetInstance().GetNozzlesByBody(lowerDistribution.BODY);
                    string lastNozzle = "";
                    foreach (welveVia.XML_T_NOZZLE nozzle in nozzles)
                    {
                        // Every nozzle passes the same inputs to the state call at TH_EP_LQ, so
                        // only the orifice differs between tries.
                        pressure = welveVia.ResultsLANBENOR.TH_EP_LQ;
                        temperature = 0.0;
                        mode = 1;
                        density = 0.0;
                        enthalpy = 0.0;
                        phase = 0;
                        errorMessage = "";
                        welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(mode, ref temperature, ref pressure, ref density, ref enthalpy, out phase, out errorMessage);
                        liquidDensity = welveVia.ResultsLANBENOR.Helpers.LiquidDensity;
                        vaporDensity = welveVia.ResultsLANBENOR.Helpers.VaporDensity;
                        liquidViscosity = welveVia.ResultsLANBENOR.Helpers.LiquidViscosity;
                        vaporViscosity = welveVia.ResultsLANBENOR.Helpers.VaporViscosity;
                        quality = (welveVia.ResultsLANBENOR.TH_EH_LQ - welveVia.ResultsLANBENOR.Helpers.LowerTemperature) / (welveVia.ResultsLANBENOR.Helpers.VaporEnthalpy - welveVia.ResultsLANBENOR.Helpers.LowerTemperature);
                        if (quality <= 0.0)
                        {
                            quality = 1E-08;
                        }
                        if (quality == 1.0)
                        {
                            quality -= 1E-08;
                        }
                        // These are homogeneous mixture averages. Example: x = 0.2, liquid 1200
                        // and vapour 30 give 1 / (0.8/1200 + 0.2/30) = 136.4.
                        double mixtureDensity = 1.0 / ((1.0 - quality) / liquidDensity + quality / vaporDensity);
                        double mixtureViscosity = 1.0 / ((1.0 - quality) / liquidViscosity + quality / vaporViscosity);
                        // Example: RMF 0.01 with 4 outlets, a mixture density of 136.4 and a 2 mm
                        // orifice gives 0.04 / 136.4 / 3.14e-6, about 93.4.
                        double massFlux = welveVia.ResultsLANBENOR.RMF * lowerOutlets / mixtureDensity / (Math.Pow(nozzle.D_ORIFICE / 1000.0, 2.0) * Math.PI / 4.0);
                        welveVia.ResultsLANBENOR.DPNZ_I = nozzleCoefficient * Math.Pow(massFlux, flowExponent) * Math.Pow(mixtureDensity, densityExponent) * Math.Pow(quality, qualityExponent) / Math.Pow(mixtureViscosity, viscosityExponent);
                        lastNozzle = nozzle.NOZZLE_TYPE + StringTable.GetString(2827) + nozzle.NOZZLE_SIZE;
                        // The first nozzle that reaches the refrigerant's nozzle drop times the
                        // margin is taken. If none does, the last one tried is shown with a
                        // suffix. This relies on the description starting empty.
                        if (welveVia.ResultsLANBENOR.DPNZ_I >= freon.DPR_NOZZLE * nozzleMargin)
                        {
                            welveVia.ResultsLANBENOR.DESCR_NOZZLE_I = nozzle.NOZZLE_TYPE + StringTable.GetString(2827) + nozzle.NOZZLE_SIZE;
                            break;
                        }
                    }
                    if (welveVia.ResultsLANBENOR.DESCR_NOZZLE_I == "")
                    {
                        welveVia.ResultsLANBENOR.DESCR_NOZZLE_I = lastNozzle + StringTable.GetString(3170);
                    }
                }
                else
                {
                    welveVia.ResultsLANBENOR.DPNZ_I = 0.0;
                }
                // The upper body goes through the same steps as the lower one, with upperOutlets
                // in the flow and DPNZ_S and DESCR_NOZZLE_S as the outputs.
                if (welveVia.ResultsLANBENOR.OP_67 > 2 && upperDistribution != null)
                {
                    ArrayList nozzles = welveVia.XML_T_NOZZLES.GetInstance().GetNozzlesByBody(upperDistribution.BODY);
                    string lastNozzle = "";
                    foreach (welveVia.XML_T_NOZZLE nozzle in nozzles)
                    {
                        pressure = welveVia.ResultsLANBENOR.TH_EP_LQ;
                        temperature = 0.0;
                        mode = 1;
                        density = 0.0;
                        enthalpy = 0.0;
                        phase = 0;
                        errorMessage = "";
                        welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(mode, ref temperature, ref pressure, ref density, ref enthalpy, out phase, out errorMessage);
                        liquidDensity = welveVia.ResultsLANBENOR.Helpers.LiquidDensity;
                        vaporDensity = welveVia.ResultsLANBENOR.Helpers.VaporDensity;
                        liquidViscosity = welveVia.ResultsLANBENOR.Helpers.LiquidViscosity;
                        vaporViscosity = welveVia.ResultsLANBENOR.Helpers.VaporViscosity;
                        quality = (welveVia.ResultsLANBENOR.TH_EH_LQ - welveVia.ResultsLANBENOR.Helpers.LowerTemperature) / (welveVia.ResultsLANBENOR.Helpers.VaporEnthalpy - welveVia.ResultsLANBENOR.Helpers.LowerTemperature);
                        if (quality <= 0.0)
                        {
                            quality = 1E-08;
                        }
                        if (quality == 1.0)
                        {
                            quality -= 1E-08;
                        }
                        double mixtureDensity = 1.0 / ((1.0 - quality) / liquidDensity + quality / vaporDensity);
                        double mixtureViscosity = 1.0 / ((1.0 - quality) / liquidViscosity + quality / vaporViscosity);
                        double massFlux = welveVia.ResultsLANBENOR.RMF * upperOutlets / mixtureDensity / (Math.Pow(nozzle.D_ORIFICE / 1000.0, 2.0) * Math.PI / 4.0);
                        welveVia.ResultsLANBENOR.DPNZ_S = nozzleCoefficient * Math.Pow(massFlux, flowExponent) * Math.Pow(mixtureDensity, densityExponent) * Math.Pow(quality, qualityExponent) / Math.Pow(mixtureViscosity, viscosityExponent);
                        lastNozzle = nozzle.NOZZLE_TYPE + StringTable.GetString(2827) + nozzle.NOZZLE_SIZE;
                        if (welveVia.ResultsLANBENOR.DPNZ_S >= freon.DPR_NOZZLE * nozzleMargin)
                        {
                            welveVia.ResultsLANBENOR.DESCR_NOZZLE_S = nozzle.NOZZLE_TYPE + StringTable.GetString(2827) + nozzle.NOZZLE_SIZE;
                            break;
                        }
                    }
                    if (welveVia.ResultsLANBENOR.DESCR_NOZZLE_S == "")
                    {
                        welveVia.ResultsLANBENOR.DESCR_NOZZLE_S = lastNozzle + StringTable.GetString(3170);
                    }
                }
                else
                {
                    welveVia.ResultsLANBENOR.DPNZ_S = 0.0;
                }
                // A non-positive DM_DIA_C3 falls back to DM_D_AT_DIST1.
                if (welveVia.ResultsLANBENOR.DM_DIA_C3 <= 0.0)
                {
                    welveVia.ResultsLANBENOR.DM_DIA_C3 = welveVia.ResultsLANBENOR.DM_D_AT_DIST1;
                }
                double copperDose = parameters.GetParameterValue(StringTable.GetString(2914));
                // The header tube length is a parameter scaled by 1/100 to match the other volume
                // lengths.
                double headerTubeLength = parameters.GetParameterValue(StringTable.GetString(2905)) / 100.0;
                double nipLength = welveVia.Geometries.GetInstance().GetNipLength(welveVia.ResultsLANBENOR.GEOM_ZENLETIX, StringTable.GetString(909), welveVia.ResultsLANBENOR.SURF);
                double headerLength = 1.0;
                if (welveVia.ResultsLANBENOR.OP_64 == 1)
                {
                    // Example: NT 24, NC 2 and DM_PAS_TU 25 give (12 - 1) * 25 / 100 = 2.75.
                    // Without OP_64 = 1 the header spans all 24 turns, giving 5.75.
                    headerLength = (welveVia.ResultsLANBENOR.NT / welveVia.ResultsLANBENOR.NC - 1.0) * welveVia.ResultsLANBENOR.DM_PAS_TU / 100.0;
                }
                else
                {
                    headerLength = (welveVia.ResultsLANBENOR.NT - 1.0) * welveVia.ResultsLANBENOR.DM_PAS_TU / 100.0;
                }
                // Each tube length includes 3 extra per piece, and the bend length is one tube
                // pitch plus 3. All these volumes use the same diameter and length scaling as the
                // capillary volume.
                double tubeVolume = Math.Pow(welveVia.ResultsLANBENOR.TDI * 10.0, 2.0) * Math.PI / 4.0 * (welveVia.ResultsLANBENOR.DM_FL + 3.0) / 100.0;
                double bendVolume = Math.Pow(welveVia.ResultsLANBENOR.TDI * 10.0, 2.0) * Math.PI / 4.0 * (welveVia.ResultsLANBENOR.DM_PAS_TU + 3.0) / 100.0;
                double nipVolume = Math.Pow(welveVia.ResultsLANBENOR.TDI * 10.0, 2.0) * Math.PI / 4.0 * nipLength / 100.0;
                // Example: DM_DIA_C1 42 with SP_COLL1 1.5 gives (0.42 - 0.03)^2 * pi / 4 = 0.1195,
                // and times a header length of 2.75 that is about 0.329.
                double headerVolume = Math.Pow(welveVia.ResultsLANBENOR.DM_DIA_C1 / 100.0 - 2.0 * welveVia.ResultsLANBENOR.SP_COLL1 / 100.0, 2.0) * Math.PI / 4.0 * headerLength;
                double headerTubeVolume = Math.Pow(welveVia.ResultsLANBENOR.DM_DIA_C1 / 100.0 - 2.0 * welveVia.ResultsLANBENOR.SP_COLL1 / 100.0, 2.0) * Math.PI / 4.0 * headerTubeLength;
                double capillaryVolume = Math.Pow(welveVia.ResultsLANBENOR.DCAP * 10.0, 2.0) * Math.PI / 4.0 * (welveVia.ResultsLANBENOR.DM_LG_CAP / 100.0);
                // Counts per coil: tubes minus leftovers, bends are tubes minus circuit ends, and
                // one nip and one capillary per circuit.
                double tubesPerCircuit = (welveVia.ResultsLANBENOR.NT * welveVia.ResultsLANBENOR.NR - welveVia.ResultsLANBENOR.NU_TU_SALT) / welveVia.ResultsLANBENOR.NC;
                // Example: NT 24, NR 4, 6 leftover tubes, NV 9 and NC 1 give 90 tubes, 81 bends
                // and 9 nips.
                double bendsPerCircuit = (welveVia.ResultsLANBENOR.NT * welveVia.ResultsLANBENOR.NR - welveVia.ResultsLANBENOR.NU_TU_SALT - welveVia.ResultsLANBENOR.NV) / welveVia.ResultsLANBENOR.NC;
                double nipsPerCircuit = welveVia.ResultsLANBENOR.NV / welveVia.ResultsLANBENOR.NC;
                double headersPerCircuit = 1.0;
                double headerTubesPerCircuit = 1.0;
                double capillariesPerCircuit = welveVia.ResultsLANBENOR.NV / welveVia.ResultsLANBENOR.NC;
                double circuitTubesVolume = tubesPerCircuit * tubeVolume;
                double circuitBendsVolume = bendsPerCircuit * bendVolume;
                double circuitNipsVolume = nipsPerCircuit * nipVolume;
                double circuitHeaderVolume = headersPerCircuit * headerVolume;
                double circuitHeaderTubeVolume = headerTubesPerCircuit * headerTubeVolume;
                welveVia.ResultsLANBENOR.VOL_CAP = capillariesPerCircuit * capillaryVolume;
                // The header volume used for PED is the header plus its connecting tube. The
                // circuit volume adds the exchanger tubes and capillaries, and the total
                // multiplies by NC.
                welveVia.ResultsLANBENOR.VOL_CO1 = headerVolume + circuitHeaderTubeVolume;
                double exchangeVolume = circuitTubesVolume + circuitBendsVolume + circuitNipsVolume;
                welveVia.ResultsLANBENOR.VOL_CIRC1 = welveVia.ResultsLANBENOR.VOL_CO1 + exchangeVolume + welveVia.ResultsLANBENOR.VOL_CAP;
                welveVia.ResultsLANBENOR.VOL_TOT = welveVia.ResultsLANBENOR.VOL_CIRC1 * welveVia.ResultsLANBENOR.NC;
                // The shared total charge is split evenly over the NC headers.
                double tubeCharge = welveVia.ResultsLANBENOR.CHARGETOT / welveVia.ResultsLANBENOR.NC;
                // Only the header and header tube are charged at the suction vapour density. The
                // distributor contributes nothing here.
                double headerCharge = (circuitHeaderVolume + circuitHeaderTubeVolume) * welveVia.ResultsLANBENOR.TH_ED_SG / 1000.0;
                welveVia.ResultsLANBENOR.CHARGE_SG_HD1 = headerCharge;
                double distributorCharge = 0.0;
                // The capillary charge is split over NC the same way, and the distributor share is
                // fixed at 0.
                double capillaryChargePerCircuit = welveVia.ResultsLANBENOR.CHARGE_CAP / welveVia.ResultsLANBENOR.NC;
                welveVia.ResultsLANBENOR.CHARGE_CIRC = tubeCharge + headerCharge + distributorCharge + capillaryChargePerCircuit;
                // Multiplying by NC turns the split parts back into totals, while the header
                // charge per circuit is counted once for each of the NC headers.
                welveVia.ResultsLANBENOR.CHARGE_COIL = welveVia.ResultsLANBENOR.CHARGE_CIRC * welveVia.ResultsLANBENOR.NC;
                // The PED step reads DM_DIA_C1, CollectorTubeOne, OP_68, VOL_CO1 and VOL_CIRC1
                // from the shared result, so it must run after the volumes above are set.
                ComputePedCategory(freon.PED_GROUP, ref errorMessage);
                if (freon.PED_GROUP == 1)
                {
                    welveVia.ResultsLANBENOR.dicWarning[StringTable.GetString(1606)] = StringTable.GetString(1606);
                }
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Builds the coil code from geometry, surface, rows, turns, rounded DM_FL, PA * 100, NV
        /// and coil count, and appends suffixes for OperationOption02 values 1 to 4 and
        /// OperationOption09 values 1 to 6. The code is stored in CODICE_BATTERIA and the variables
        /// are added to results. Tube and strip thickness are copied first from TUBO_SCAMBIO and
        /// ALETTA, so both must be set on the candidate.
        /// </summary>
        internal static bool SetBatteryCode(ref VariableList results, ref welveVia.Variables variables, ref string errorMessage)
        {
            bool result;
            try
            {
                variables.SP_TUBO = variables.TUBO_SCAMBIO.SP_TUBI;
                variables.SP_NASTRO = variables.ALETTA.SP_NASTRO;
                variables.DESCR_BATT = "";
                // The PA part is PA times 100 with default formatting. Example: PA 2.5 appears as
                // 250.
                string batteryCode = StringTable.GetString(3018) + variables.GEOM + StringTable.GetString(2827) + variables.SURF + StringTable.GetString(2827) + variables.NumberR.ToString(StringTable.GetString(2830)) + StringTable.GetString(2827) + variables.TurnsNt.ToString(StringTable.GetString(2830)) + StringTable.GetString(2827) + Math.Round(variables.DM_FL, 0).ToString(StringTable.GetString(2835)) + StringTable.GetString(2827) + (variables.PA * 100.0).ToString() + StringTable.GetString(2827) + variables.NV.ToString(StringTable.GetString(2844)) + StringTable.GetString(2827) + variables.CoilCount.ToString(StringTable.GetString(1482));
                if (variables.OperationOption02 == 1)
                {
                    batteryCode += StringTable.GetString(2851);
                }
                else if (variables.OperationOption02 == 2)
                {
                    batteryCode += StringTable.GetString(2856);
                }
                else if (variables.OperationOption02 == 3)
                {
                    batteryCode += StringTable.GetString(2861);
                }
                else if (variables.OperationOption02 == 4)
                {
                    batteryCode += StringTable.GetString(2866);
                }
                // Options 1 and 2 share one suffix. Values outside those listed add nothing to the
                // code.
                if (variables.OperationOption09 == 1 || variables.OperationOption09 == 2)
                {
                    batteryCode += StringTable.GetString(2871);
                }
                else if (variables.OperationOption09 == 3)
                {
                    batteryCode += StringTable.GetString(2876);
                }
                else if (variables.OperationOption09 == 4)
                {
                    batteryCode += StringTable.GetString(2881);
                }
                else if (variables.OperationOption09 == 5)
                {
                    batteryCode += StringTable.GetString(2886);
                }
                else if (variables.OperationOption09 == 6)
                {
                    batteryCode += StringTable.GetString(2891);
                }
                variables.CODICE_BATTERIA = batteryCode;
                // The candidate is added only after the code is set. In SearchPressureCircuits
                // this happens before ComputeHeaderDimensions runs on the same candidate.
                results.Add(variables);
                result = true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Classifies the header held in the shared result for PED groups 1 and 2. It takes a
        /// piping category from the bore and from pressure times bore, and a vessel category from
        /// the header volume VOL_CO1 and pressure. The piping category is used when it is at least
        /// the vessel one. Otherwise the circuit volume VOL_CIRC1 is classified on the same scale.
        /// Any other group leaves the category at -1. A category above 3 adds a warning, and the
        /// number picks a description.
        /// </summary>
        internal static bool ComputePedCategory(int pedGroup, ref string errorMessage)
        {
            bool result;
            try
            {
                // The bore is the header outer diameter minus two walls of the chosen tube, in the
                // same units as the table.
                double innerDiameter = welveVia.ResultsLANBENOR.DM_DIA_C1 - 2.0 * welveVia.ResultsLANBENOR.CollectorTubeOne.SP_COLL;
                int pipingCategory = -1;
                int vesselCategory = -1;
                int category = -1;
                if (pedGroup == 2)
                {
                    // Example for group 2: OP_68 25 with a 39 bore gives 25 * 39 = 975, which is
                    // within 1000, so piping is 2. VOL_CO1 0.33 gives vessel 2, and the category
                    // is 2.
                    if (welveVia.ResultsLANBENOR.OP_68 <= 0.5)
                    {
                        pipingCategory = 1;
                    }
                    else if (innerDiameter <= 32.0)
                    {
                        pipingCategory = 2;
                    }
                    else if (innerDiameter <= 2000.0 && welveVia.ResultsLANBENOR.OP_68 * innerDiameter <= 1000.0)
                    {
                        pipingCategory = 2;
                    }
                    else if (innerDiameter <= 100.0)
                    {
                        pipingCategory = 3;
                    }
                    else if (innerDiameter <= 7000.0 && welveVia.ResultsLANBENOR.OP_68 * innerDiameter <= 3500.0)
                    {
                        pipingCategory = 3;
                    }
                    else if (innerDiameter <= 250.0)
                    {
                        pipingCategory = 4;
                    }
                    else if (innerDiameter <= 10000.0 && welveVia.ResultsLANBENOR.OP_68 * innerDiameter <= 5000.0)
                    {
                        pipingCategory = 4;
                    }
                    else
                    {
                        pipingCategory = 5;
                    }
                    if (welveVia.ResultsLANBENOR.OP_68 <= 0.5)
                    {
                        vesselCategory = 1;
                    }
                    else if (welveVia.ResultsLANBENOR.VOL_CO1 <= 1.0 && welveVia.ResultsLANBENOR.OP_68 <= 1000.0)
                    {
                        vesselCategory = 2;
                    }
                    else if (welveVia.ResultsLANBENOR.VOL_CO1 <= 1.0 && welveVia.ResultsLANBENOR.OP_68 <= 3000.0)
                    {
                        vesselCategory = 5;
                    }
                    else if (welveVia.ResultsLANBENOR.VOL_CO1 <= 1.0 && welveVia.ResultsLANBENOR.OP_68 > 3000.0)
                    {
                        vesselCategory = 6;
                    }
                    else if (welveVia.ResultsLANBENOR.VOL_CO1 <= 100.0 && welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CO1 <= 50.0)
                    {
                        vesselCategory = 2;
                    }
                    else if (welveVia.ResultsLANBENOR.VOL_CO1 <= 400.0 && welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CO1 <= 200.0)
                    {
                        vesselCategory = 3;
                    }
                    else if (welveVia.ResultsLANBENOR.VOL_CO1 <= 2000.0 && welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CO1 <= 1000.0)
                    {
                        vesselCategory = 4;
                    }
                    else if (welveVia.ResultsLANBENOR.VOL_CO1 <= 750.0 && welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CO1 <= 3000.0)
                    {
                        vesselCategory = 5;
                    }
                    else if (welveVia.ResultsLANBENOR.VOL_CO1 > 750.0 && welveVia.ResultsLANBENOR.OP_68 <= 4.0)
                    {
                        vesselCategory = 5;
                    }
                    else
                    {
                        vesselCategory = 6;
                    }
                    // The piping category wins whenever it is at least the vessel one. Otherwise
                    // the circuit volume, not the header volume, decides.
                    if (pipingCategory >= vesselCategory)
                    {
                        category = pipingCategory;
                    }
                    else if (welveVia.ResultsLANBENOR.OP_68 <= 0.5)
                    {
                        category = 1;
                    }
                    else if (welveVia.ResultsLANBENOR.VOL_CIRC1 <= 1.0 && welveVia.ResultsLANBENOR.OP_68 <= 1000.0)
                    {
                        category = 2;
                    }
                    else if (welveVia.ResultsLANBENOR.VOL_CIRC1 <= 1.0 && welveVia.ResultsLANBENOR.OP_68 <= 3000.0)
                    {
                        category = 5;
                    }
                    else if (welveVia.ResultsLANBENOR.VOL_CIRC1 <= 1.0 && welveVia.ResultsLANBENOR.OP_68 > 3000.0)
                    {
                        category = 6;
                    }
                    else if (welveVia.ResultsLANBENOR.VOL_CIRC1 <= 100.0 && welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CIRC1 <= 50.0)
                    {
                        category = 2;
                    }
                    else if (welveVia.ResultsLANBENOR.VOL_CIRC1 <= 400.0 && welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CIRC1 <= 200.0)
                    {
                        category = 3;
                    }
                    else if (welveVia.ResultsLANBENOR.VOL_CIRC1 <= 2000.0 && welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CIRC1 <= 1000.0)
                    {
                        category = 4;
                    }
                    else if (welveVia.ResultsLANBENOR.VOL_CIRC1 <= 750.0 && welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CIRC1 <= 3000.0)
                    {
                        category = 5;
                    }
                    else if (welveVia.ResultsLANBENOR.VOL_CIRC1 > 750.0 && welveVia.ResultsLANBENOR.OP_68 <= 4.0)
                    {
                        category = 5;
                    }
                    else
                    {
                        category = 6;
                    }
                }
                else if (pedGroup == 1)
                {
                    // Example for group 1: the same 39 bore at 25 gives 975, which is within 1000,
                    // so piping is 3. Vessel 2 is lower, so the category is 3.
                    if (welveVia.ResultsLANBENOR.OP_68 <= 0.5)
                    {
                        pipingCategory = 1;
                    }
                    else if (innerDiameter <= 25.0)
                    {
                        pipingCategory = 2;
                    }
                    else if (innerDiameter <= 100.0 && welveVia.ResultsLANBENOR.OP_68 * innerDiameter <= 1000.0)
                    {
                        pipingCategory = 3;
                    }
                    else if (innerDiameter <= 100.0)
                    {
                        pipingCategory = 4;
                    }
                    else if (innerDiameter <= 350.0 && welveVia.ResultsLANBENOR.OP_68 * innerDiameter <= 3500.0)
                    {
                        pipingCategory = 4;
                    }
                    else
                    {
                        pipingCategory = 5;
                    }
                    if (welveVia.ResultsLANBENOR.OP_68 <= 0.5)
                    {
                        vesselCategory = 1;
                    }
                    else if (welveVia.ResultsLANBENOR.VOL_CO1 <= 1.0 && welveVia.ResultsLANBENOR.OP_68 <= 200.0)
                    {
                        vesselCategory = 2;
                    }
                    else if (welveVia.ResultsLANBENOR.VOL_CO1 <= 1.0 && welveVia.ResultsLANBENOR.OP_68 <= 1000.0)
                    {
                        vesselCategory = 5;
                    }
                    else if (welveVia.ResultsLANBENOR.VOL_CO1 <= 1.0 && welveVia.ResultsLANBENOR.OP_68 > 1000.0)
                    {
                        vesselCategory = 6;
                    }
                    else if (welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CO1 <= 25.0)
                    {
                        vesselCategory = 2;
                    }
                    else if (welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CO1 <= 50.0)
                    {
                        vesselCategory = 3;
                    }
                    else if (welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CO1 <= 200.0)
                    {
                        vesselCategory = 4;
                    }
                    else if (welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CO1 <= 1000.0)
                    {
                        vesselCategory = 5;
                    }
                    else
                    {
                        vesselCategory = 6;
                    }
                    if (pipingCategory >= vesselCategory)
                    {
                        category = pipingCategory;
                    }
                    else if (welveVia.ResultsLANBENOR.OP_68 <= 0.5)
                    {
                        category = 1;
                    }
                    else if (welveVia.ResultsLANBENOR.VOL_CIRC1 <= 1.0 && welveVia.ResultsLANBENOR.OP_68 <= 200.0)
                    {
                        category = 2;
                    }
                    else if (welveVia.ResultsLANBENOR.VOL_CIRC1 <= 1.0 && welveVia.ResultsLANBENOR.OP_68 <= 1000.0)
                    {
                        category = 5;
                    }
                    else if (welveVia.ResultsLANBENOR.VOL_CIRC1 <= 1.0 && welveVia.ResultsLANBENOR.OP_68 > 1000.0)
                    {
                        category = 6;
                    }
                    else if (welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CIRC1 <= 25.0)
                    {
                        category = 2;
                    }
                    else if (welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CIRC1 <= 50.0)
                    {
                        category = 3;
                    }
                    else if (welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CIRC1 <= 200.0)
                    {
                        category = 4;
                    }
                    else if (welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CIRC1 <= 1000.0)
                    {
                        category = 5;
                    }
                    else
                    {
                        category = 6;
                    }
                }
                // Categories above 3 add a warning, and the description is looked up by the
                // number.
                if (category > 3)
                {
                    welveVia.ResultsLANBENOR.dicWarning[StringTable.GetString(1617)] = StringTable.GetString(1617);
                }
                // A group other than 1 or 2 passes -1 to the description lookup.
                welveVia.ResultsLANBENOR.CAT_PED = welveVia.XML_T_OPTIONS.GetInstance().FindOptionDescription(StringTable.GetString(2923), category);
                result = true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Copies the shared welveVia.ResultsLANBENOR into one Variables object after a sizing run.
        /// Some fields, such as air speed, entering wet bulb and DM_DIA_C1, are filled only while
        /// they still hold -999999, and the rest are overwritten on every call. It also derives
        /// condensed water, SHR and a missing pass count. There is no try block, so exceptions go
        /// to the caller, and SearchPressureCircuits catches them.
        /// </summary>
        internal static void CopyResultsToVariables(ref welveVia.Variables variables)
        {
            // NC is truncated to an int. A zero or negative NC leaves CoilCount unchanged.
            if (welveVia.ResultsLANBENOR.NC > 0.0)
            {
                variables.CoilCount = (int)welveVia.ResultsLANBENOR.NC;
            }
            if (variables.TH_AIR_SPD == -999999.0)
            {
                variables.TH_AIR_SPD = welveVia.ResultsLANBENOR.TH_AIR_SPD;
            }
            if (variables.TH_REF_SLM == -999999.0)
            {
                variables.TH_REF_SLM = welveVia.ResultsLANBENOR.TH_REF_SLM;
            }
            if (variables.TH_REF_AP == -999999.0)
            {
                variables.TH_REF_AP = welveVia.ResultsLANBENOR.TH_A_PB;
            }
            variables.ThermalEvpdTotal = welveVia.ResultsLANBENOR.TH_EVPD_TOT;
            variables.TH_TOT_PW = welveVia.ResultsLANBENOR.TH_TOT_PW;
            variables.TH_APD_WET = welveVia.ResultsLANBENOR.TH_APD_WET;
            variables.TH_APD_DRY = welveVia.ResultsLANBENOR.TH_APD_DRY;
            variables.TH_APD_WET3 = welveVia.ResultsLANBENOR.TH_APD_WET3;
            variables.DisplacementArea = welveVia.ResultsLANBENOR.DPA;
            variables.TH_LAT_DB = welveVia.ResultsLANBENOR.TH_LAT_DB;
            variables.TH_LAU_REL = welveVia.ResultsLANBENOR.TH_LAU_REL;
            if (variables.TH_LAT_WB == -999999.0)
            {
                variables.TH_LAT_WB = welveVia.ResultsLANBENOR.TH_LAT_WB;
            }
            if (variables.TH_VOL_A_FL == -999999.0)
            {
                variables.TH_VOL_A_FL = welveVia.ResultsLANBENOR.TH_VOL_A_FL;
            }
            if (variables.TH_MAS_MA_FL == -999999.0)
            {
                variables.TH_MAS_MA_FL = welveVia.ResultsLANBENOR.TH_MAS_MA_FL;
            }
            if (variables.TH_EAT_WB == -999999.0)
            {
                variables.TH_EAT_WB = welveVia.ResultsLANBENOR.TH_EAT_WB;
            }
            if (variables.TH_EAU_ABS == -999999.0)
            {
                variables.TH_EAU_ABS = welveVia.ResultsLANBENOR.TH_EAU_ABS;
            }
            if (variables.TH_EAU_REL == -999999.0)
            {
                variables.TH_EAU_REL = welveVia.ResultsLANBENOR.TH_EAU_REL;
            }
            if (variables.DM_DIA_C1 == -999999.0)
            {
                variables.DM_DIA_C1 = welveVia.ResultsLANBENOR.DM_DIA_C1;
            }
            // DN_COLL1 is taken from the result when it is blank or one of the three special
            // entries, the same set InitializeInputs leaves without a diameter lookup.
            if (variables.DN_COLL1 == null || (variables.DN_COLL1 == "" || variables.DN_COLL1 == StringTable.GetString(2334) || variables.DN_COLL1 == StringTable.GetString(2339) || variables.DN_COLL1 == StringTable.GetString(2315)))
            {
                variables.DN_COLL1 = welveVia.ResultsLANBENOR.DN_COLL1;
            }
            variables.TH_LAT_WB = welveVia.ResultsLANBENOR.TH_LAT_WB;
            variables.AlphaA = welveVia.ResultsLANBENOR.ALFAA;
            variables.TH_LAT_HTA = welveVia.ResultsLANBENOR.TH_LAT_HTA;
            variables.TH_LAT_PW = welveVia.ResultsLANBENOR.TH_LAT_PW;
            variables.ThermalSensitivityHta = welveVia.ResultsLANBENOR.TH_SEN_HTA;
            variables.ThermalSensitivityPw = welveVia.ResultsLANBENOR.TH_SEN_PW;
            variables.ThermalTotalHta = welveVia.ResultsLANBENOR.TH_TOT_HTA;
            variables.TH_LAU_ABS = welveVia.ResultsLANBENOR.TH_LAU_ABS;
            variables.CHARGETOT = welveVia.ResultsLANBENOR.CHARGETOT;
            variables.CHARGECOIL = welveVia.ResultsLANBENOR.CHARGE_COIL;
            variables.CHARGESOT = welveVia.ResultsLANBENOR.CHARGESOT;
            variables.CHARGEC = welveVia.ResultsLANBENOR.CHARGEC;
            variables.CHARGESUR = welveVia.ResultsLANBENOR.CHARGESUR;
            variables.CHARGECC = welveVia.ResultsLANBENOR.CHARGECC;
            variables.ThStartSuctionHg = welveVia.ResultsLANBENOR.TH_ST_HG;
            variables.ThStartSuctionSg = welveVia.ResultsLANBENOR.TH_ST_SG;
            variables.ThEvapTempSg = welveVia.ResultsLANBENOR.TH_ET_SG;
            // The pressure is divided by 100000. Example: 350000 becomes 3.5.
            variables.ThEvapPressureSg = welveVia.ResultsLANBENOR.TH_EP_SG / 100000.0;
            variables.ThEvapEnthalpySg = welveVia.ResultsLANBENOR.TH_EH_SG;
            variables.ThEvapDensitySg = welveVia.ResultsLANBENOR.TH_ED_SG;
            variables.ThEvapTempDown = welveVia.ResultsLANBENOR.TH_ET_DW;
            variables.ThEvapPressureDown = welveVia.ResultsLANBENOR.TH_EP_DW;
            variables.ThEvapEnthalpyDown = welveVia.ResultsLANBENOR.TH_EH_DW;
            variables.ThEvapDensityDown = welveVia.ResultsLANBENOR.TH_ED_DW;
            variables.ThEvapPressureLiquid = welveVia.ResultsLANBENOR.TH_EP_LQ;
            variables.ThEvapEnthalpyLiquid = welveVia.ResultsLANBENOR.TH_EH_LQ / 1000.0;
            variables.ThEvapDensityLiquid = welveVia.ResultsLANBENOR.TH_ED_LQ;
            variables.ThEvapTempLiquid = welveVia.ResultsLANBENOR.TH_ET_LQ;
            variables.TH_ES_SG = welveVia.ResultsLANBENOR.TH_ES_SG;
            // Condensed water is the moist-air flow times the humidity drop (entering scaled by
            // 1000 against leaving), times 3.6.
            variables.TH_W_COND = variables.TH_MAS_MA_FL * (variables.TH_EAU_ABS * 1000.0 - variables.TH_LAU_ABS) * 3.6;
            if (variables.TH_OVERSURF == 0.0 || variables.TH_OVERSURF == -999999.0)
            {
                variables.TH_OVERSURF = welveVia.ResultsLANBENOR.TH_OVERSURF;
            }
            variables.RmfTotal = welveVia.ResultsLANBENOR.RMF_TOT;
            variables.ThDpfSh = welveVia.ResultsLANBENOR.TH_DPF_SH;
            variables.ThDpfEv = welveVia.ResultsLANBENOR.TH_DPF_EV;
            variables.TITI = welveVia.ResultsLANBENOR.TITI;
            variables.QSUR = welveVia.ResultsLANBENOR.QSUR;
            variables.QCOND = welveVia.ResultsLANBENOR.QCOND;
            variables.QSOT = welveVia.ResultsLANBENOR.QSOT;
            variables.ATOT = welveVia.ResultsLANBENOR.ATOT;
            variables.ASUR = welveVia.ResultsLANBENOR.ASUR;
            variables.ThermalDts = welveVia.ResultsLANBENOR.TH_DTS;
            variables.TH_AT_DW = welveVia.ResultsLANBENOR.TH_AT_DW;
            variables.TH_AT_BB = welveVia.ResultsLANBENOR.TH_AT_BB;
            variables.ALFAS = welveVia.ResultsLANBENOR.ALFAS;
            variables.ALFAC = welveVia.ResultsLANBENOR.ALFAC;
            variables.ALFASOT = welveVia.ResultsLANBENOR.ALFASOT;
            variables.AlphaA = welveVia.ResultsLANBENOR.ALFAA;
            variables.CHARGETOT = welveVia.ResultsLANBENOR.CHARGETOT;
            variables.CHARGESUR = welveVia.ResultsLANBENOR.CHARGESUR;
            variables.CHARGEEV = welveVia.ResultsLANBENOR.CHARGEEV;
            variables.TH_GLIDE = welveVia.ResultsLANBENOR.TH_GLIDE;
            variables.TH_RT_MP = welveVia.ResultsLANBENOR.TH_RT_MP;
            // This is the sensible share of total power. A zero total gives infinity or NaN.
            variables.SHR = variables.ThermalSensitivityPw / variables.TH_TOT_PW;
            variables.RmfTotal = welveVia.ResultsLANBENOR.RMF_TOT;
            if (variables.NumberP == -999999.0)
            {
                // A missing pass count is derived as used tubes per circuit. Example: (24*4 - 6) /
                // 9 = 10.
                variables.NumberP = (variables.TurnsNt * variables.NumberR - variables.NU_TU_SALT) / variables.NV;
            }
            variables.TH_REF_AD_DEN = welveVia.ResultsLANBENOR.TH_REF_AD_DEN;
            variables.DPCAP = welveVia.ResultsLANBENOR.DPCAP;
            variables.DCAP = welveVia.ResultsLANBENOR.DCAP;
            variables.DPNZ_I = welveVia.ResultsLANBENOR.DPNZ_I;
            variables.DPNZ_S = welveVia.ResultsLANBENOR.DPNZ_S;
            variables.VEL_SG = welveVia.ResultsLANBENOR.VEL_SG;
            variables.VOL_SG_HD1 = welveVia.ResultsLANBENOR.VOL_SG_HD1;
            variables.CHARGE_SG_HD1 = welveVia.ResultsLANBENOR.CHARGE_SG_HD1;
            variables.NU_COLL1 = welveVia.ResultsLANBENOR.NU_COLL1;
            variables.MandrelNumber1 = welveVia.ResultsLANBENOR.NU_MAN1;
            variables.NU_CAP = welveVia.ResultsLANBENOR.NU_CAP;
            variables.VEL_CAP = welveVia.ResultsLANBENOR.VEL_CAP;
            variables.VOL_CAP = welveVia.ResultsLANBENOR.VOL_CAP;
            variables.CHARGE_CAP = welveVia.ResultsLANBENOR.CHARGE_CAP;
            // The distributor counts are doubles on the result and are truncated toward zero by
            // the cast.
            variables.DiNvNumber1 = (int)welveVia.ResultsLANBENOR.NU_DI_NVI;
            variables.DESCR_DISTR_I = welveVia.ResultsLANBENOR.DESCR_DISTR_I;
            variables.DESCR_NOZZLE_I = welveVia.ResultsLANBENOR.DESCR_NOZZLE_I;
            variables.DiNvNumber2 = (int)welveVia.ResultsLANBENOR.NU_DI_NVS;
            variables.DESCR_DISTR_S = welveVia.ResultsLANBENOR.DESCR_DISTR_S;
            variables.DESCR_NOZZLE_S = welveVia.ResultsLANBENOR.DESCR_NOZZLE_S;
            variables.DM_D_AT_DIST1 = welveVia.ResultsLANBENOR.DM_D_AT_DIST1;
            variables.VOL_AT_DIST = welveVia.ResultsLANBENOR.VOL_AT_DIST;
            variables.CHARGE_ATT_DIST = welveVia.ResultsLANBENOR.CHARGE_ATT_DIST;
            variables.DimensionLgTuM1 = welveVia.ResultsLANBENOR.DM_LG_TU_M1;
            variables.VOL_CIRC = welveVia.ResultsLANBENOR.VOL_CIRC1;
            variables.VOL_CO1 = welveVia.ResultsLANBENOR.VOL_CO1;
            variables.VOL_TOT = welveVia.ResultsLANBENOR.VOL_TOT;
            variables.CHARGE_CIRC = welveVia.ResultsLANBENOR.CHARGE_CIRC;
            variables.CatalogPed = welveVia.ResultsLANBENOR.CAT_PED;
            variables.DM_LG_CAP = welveVia.ResultsLANBENOR.DM_LG_CAP;
            variables.TH_LAD = welveVia.ResultsLANBENOR.TH_LAD;
            variables.TH_VOL_LA_FL = welveVia.ResultsLANBENOR.TH_VOL_LA_FL;
            variables.DM_X_AF = welveVia.ResultsLANBENOR.CollectorTubeOne.AfterDiameter;
        }
    }
}
