/*
 * Prepares a calculation record before a coil is designed. TryPrepareCoil takes the record by
 * reference and treats -999999 as "not entered", replacing that marker with defaults. It rescales
 * percentage and power inputs, fills values from the config file, the parameter cache and XML
 * lookup tables (options, plants, refrigerants, collector tubes), and finally forces a fixed set
 * of option codes. Any exception ends the method with false, and changes made before the failure
 * stay in the record. The static lists and index below are shared by every caller of the class and
 * are not used by this method.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace CoilDesign {
    internal partial class CoilVerifier {
        /// <summary>
        /// Static, so one list is shared by every use of the class; the Candidates setter swaps the
        /// reference instead of copying items.
        /// </summary>
        private static List<double> candidatePitches = new List<double>();
        /// <summary>
        /// Shared static list read and replaced through RowRatios.
        /// </summary>
        private static List<double> secondaryValues = new List<double>();
        /// <summary>
        /// Shared static index exposed as RowRatioIndex; nothing here keeps it inside the bounds of
        /// RowRatios.
        /// </summary>
        private static int startIndex = 0;

        internal static List<double> Candidates {
            get => candidatePitches; 
            set => candidatePitches = value;
        }
        internal static List<double> RowRatios {
            get => secondaryValues; 
            set => secondaryValues = value;
        }
        internal static int RowRatioIndex {
            get => startIndex; 
            set => startIndex = value;
        }

        // ****************************************************************************************
        // variabili del calcolo
        // ****************************************************************************************
        internal static bool TryPrepareCoil(ref welveVia.Variables variables) {
            // Every step writes straight into the caller's record, so a failure partway leaves
            // earlier assignments applied while the method still returns false.
            try {
                // numero di circuiti in funzione dell'opzione 55
                //
                if ((variables.OptionCode55 == 1) || (variables.OptionCode55 == 2))
                    variables.CoilCount = variables.OptionCode55;
                else if (variables.OptionCode55 == 4)
                    variables.CoilCount = 3;
                else if (variables.OptionCode55 == 6)
                    variables.CoilCount = 4;

                // umidita relativa di default se non e' indicata alcuna condizione dell'aria in ingresso
                //
                if ((variables.TH_EAT_WB == -999999) && (variables.TH_EAU_ABS == -999999) && (variables.TH_EAU_REL == -999999))
                    variables.TH_EAU_REL = 50;

                // percentuale minima di perdita di carico letta dalla configurazione
                //
                variables.TH_PERC_FPD_MIN = ValidationHelper.ParseDecimal(ValidationHelper.ReadConfigValue(ParameterCache.GetInstance().ConfigFilePath, StringTable.Get(2200)));
                // A parsed result of zero falls back to 20, so a configured value of 0 can't be
                // kept.
                if (variables.TH_PERC_FPD_MIN == 0)
                    variables.TH_PERC_FPD_MIN = 20;

                // Positive values are divided by ten, for example 150 becomes 15; zero, negatives
                // and the -999999 marker all become 0.
                if (variables.TH_OVR_PW_RQ > 0)
                    variables.TH_OVR_PW_RQ = variables.TH_OVR_PW_RQ / 10;
                else variables.TH_OVR_PW_RQ = 0;

                // OP_31 and HeadMaterial get the same values again further down, so the later
                // assignments decide the result.
                variables.OP_31 = 1;
                variables.HeadMaterial = StringTable.Get(1206);

                variables.OP_61 = 1;
                variables.OptionCode65 = 1;
                variables.OptionCode64 = 1;

                variables.OP_33 = 1;
                // Any value of zero or below, including the -999999 marker, becomes 2.
                if (variables.OP_35 <= 0)
                    variables.OP_35 = 2;

                //'/ caratteristiche tm alettato
                if (variables.DM_Z_IAX_SLAB == -999999)
                    variables.DM_Z_IAX_SLAB = 0;

                //'/ perdite di carico lato gas
                if (variables.DimensionLgC1 == -999999)
                    variables.DimensionLgC1 = 0;

                if (variables.DimensionLgC2 == -999999)
                    variables.DimensionLgC2 = 0;

                // Takes its default from the parameter cache instead of a literal.
                if (variables.DimensionPgSc == -999999)
                    variables.DimensionPgSc = ParameterCache.GetInstance().GetParameterValue(StringTable.Get(2231));

                // fattore di sporco esterno ai tubi
                if (ValidationHelper.IsDecimalText(ValidationHelper.ReadConfigValue(ParameterCache.GetInstance().ConfigFilePath, StringTable.Get(2240)))
                    && (variables.DimensionXSpM == -999999))
                    variables.DimensionXSpM = ValidationHelper.ParseDecimal(ValidationHelper.ReadConfigValue(ParameterCache.GetInstance().ConfigFilePath, StringTable.Get(2240)));

                // nusselt glicole
                if (variables.NU_TU_SALT == -999999)
                    variables.NU_TU_SALT = 0;

                // parametri calcolati in lega a quelli inseriti
                variables.COIL_USE = StringTable.Get(1714);

                // OperationOption08 is always recomputed from the options table, whatever the
                // caller passed.
                variables.OperationOption08 = welveVia.XML_T_OPTIONS.GetInstance().FindOptionId(StringTable.Get(1233), StringTable.Get(1244));
                variables.HeadMaterial = StringTable.Get(1206);

                variables.PLANT = welveVia.XML_T_PLANTS.GetInstance().GetPlantCode(ParameterCache.GetInstance().IDPLANT);
                // May be null when the refrigerant isn't in the table; each use below checks for
                // that and falls back to literals.
                welveVia.XML_T_FREON freon = welveVia.XML_T_FREON_REFRIG.GetInstance().FindFreon(variables.TH_REFR);

                // caduta di pressione massima ammissibile lato freoni
                if ((variables.OP_68 == -999999) && (!variables.HEATING))
                {
                    // Filled only when unset and the coil isn't heating; the refrigerant's PS_CD
                    // is used if found, otherwise 28.
                    if (freon != null)
                        variables.OP_68 = freon.PS_CD;
                    else variables.OP_68 = 28;
                }

                // caduta di temperatura (differenza di saturazione) max ammissibile lato freoni
                if (variables.TH_FPD_RQ == -999999)
                {
                    // Without a refrigerant entry the default is 25, otherwise the entry's DPR_OK.
                    if (freon == null)
                        variables.TH_FPD_RQ = 25;
                    else variables.TH_FPD_RQ = freon.DPR_OK;
                }

                // With no refrigerant entry these three fields keep whatever values the caller
                // supplied.
                if (freon != null)
                {
                    variables.DPS_HG = freon.DPS_HG;
                    variables.VMAX_HG = freon.VMAX_HG;
                    variables.VMAX_LQ = freon.VMAX_LQ;
                }

                // tolleranze percentuali sulla potenza
                if (variables.TH_LOW_PW_OK != -999999)
                    variables.TH_LOW_PW_OK = (variables.TH_LOW_PW_OK / 100);
                else variables.TH_LOW_PW_OK = 0;
                // Percent becomes a fraction, for example 5 becomes 0.05; the -999999 marker
                // becomes 0.
                if (variables.TH_HIG_PW_OK != -999999)
                    variables.TH_HIG_PW_OK = (variables.TH_HIG_PW_OK / 100);
                else variables.TH_HIG_PW_OK = 0;

                // valori COP letti dalla configurazione
                variables.DimensionXaCop = ParameterCache.GetInstance().GetParameterValue(StringTable.Get(2263));
                // Reads the same key as DimensionXaCop, so both fields always end up equal.
                variables.DimensionXpCop = ParameterCache.GetInstance().GetParameterValue(StringTable.Get(2263));
                variables.RANGE = 0;

                // segnala i valori NP e NV inseriti
                if (variables.NumberP != -999999) variables.INPUT_NP = true;
                // These flags are only ever set to true here; a true value coming in is never
                // reset.
                if (variables.NV != -999999) variables.INPUT_NV = true;

                // valori di default delle dimensioni CPG
                if (variables.DimensionCpgCi == -999999)
                    variables.DimensionCpgCi = 0;
                // An unset value defaults to 0.
                if (variables.DimensionCpgCs == -999999)
                    variables.DimensionCpgCs = 0;
                // An unset value defaults to 0.
                if (variables.DimensionCpgSaSp == -999999)
                    variables.DimensionCpgSaSp = 0;

                // parametri default
                if ((variables.OperationOption04 == -999999) || (variables.OperationOption04 == 0))
                    variables.OperationOption04 = welveVia.XML_T_OPTIONS.GetInstance().FindOptionId(StringTable.Get(2272), StringTable.Get(2283));

                // The lookups for OperationOption04 and OperationOption05 are replaced by the
                // fixed value 1 later in this method, so neither lookup result survives a
                // successful return.
                if ((variables.OperationOption05 == -999999) || (variables.OperationOption05 == 0))
                    variables.OperationOption05 = welveVia.XML_T_OPTIONS.GetInstance().FindOptionId(StringTable.Get(2304), StringTable.Get(2283));

                // variabili tubo risultato
                variables.OptionTubeSurface = welveVia.XML_T_TUBI_SCAMBIO.GetInstance().FindTubeSurface(variables.COIL_USE, variables.GEOM, variables.OperationOption09);

                //     COLLETTORE RESA
                if (variables.DN_COLL1 != "")
                {
                    // The three listed strings skip the lookup. Any other text must convert to an
                    // integer, or Convert.ToInt32 throws and the method returns false.
                    if ((variables.DN_COLL1 != StringTable.Get(2315)) && (variables.DN_COLL1 != StringTable.Get(2334)) && (variables.DN_COLL1 != StringTable.Get(2339)))
                    {
                        // If the lookup yields null, reading CoilDiameter throws and the catch
                        // turns that into false.
                        welveVia.XML_T_TUBO_COLLETT collectorTube1; collectorTube1 = welveVia.XML_T_TUBI_COLLETT.GetInstance().FindFirstTubeById(System.Convert.ToInt32(variables.DN_COLL1));
                        // Stores the diameter of the matched collector tube.
                        variables.DM_DIA_C1 = collectorTube1.CoilDiameter;
                    };
                };

                //     COLLETTORE ASPIRAZIONE
                if (variables.DN_COLL3 != "")
                {
                    // Follows the same rules as the first collector, here for DN_COLL3.
                    if ((variables.DN_COLL3 != StringTable.Get(2315)) && (variables.DN_COLL3 != StringTable.Get(2334)) && (variables.DN_COLL3 != StringTable.Get(2339)))
                    {
                        welveVia.XML_T_TUBO_COLLETT collectorTube3; collectorTube3 = welveVia.XML_T_TUBI_COLLETT.GetInstance().FindFirstTubeById(System.Convert.ToInt32(variables.DN_COLL3));
                        // Stores the diameter of the matched suction collector tube.
                        variables.DM_DIA_C3 = collectorTube3.CoilDiameter;
                    };
                };

                // opzioni di calcolo fisse
                variables.OperationOption04 = 1;
                // These assignments run last, so they override any earlier value or default given
                // to the same options.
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
                variables.OP_38 = 3;
                variables.OP_41 = 1;
                variables.OP_42 = 1;
                variables.OP_43 = 1;

                // Reached only when no step above threw.
                return true;
            }
            catch
            {
                // Any exception lands here, including a failed config read, a failed table lookup
                // or a failed number conversion, and the caller gets no detail about which one.
                return false;
            };
        }
    }
}
