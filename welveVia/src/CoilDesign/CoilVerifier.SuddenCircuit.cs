/*
 * Works out the sudden-circuit layout of a coil from the shared design variables. The collection's
 * ID picks how the required total thickness and the column, mandrel and distance counts are split
 * over one or two groups. The total turns are then divided into passes (NV), and those passes are
 * spread over four groups by the collection's split fractions. The option OP_OTT_CIRC_DX chooses
 * between a plain per-circuit division and a parity-aware one. Every result is written straight
 * into the ref Variables argument, and failures come back as a false return with the exception
 * message.
 */
using System;

namespace CoilDesign
{
    internal partial class CoilVerifier
    {
        /// <summary>
        /// Returns true when every step completes. Any exception is caught and gives false; fields
        /// already written before the throw keep their new values because variables is passed by
        /// ref.
        /// </summary>
        internal static bool TryComputeSuddenCircuit(ref welveVia.Variables variables, ref string errorMessage)
        {
            bool result;
            try
            {
                ParameterCache parameters = ParameterCache.GetInstance();
                // Only these two parameter values are used below: jumpTurns is the turn count held
                // back when OP_10 is 3, and minimumTurnsPerPass is the threshold that triggers
                // even rounding of turns per pass.
                double jumpTurns = parameters.GetParameterValue(StringTable.GetString(2583));
                double minimumTurnsPerPass = parameters.GetParameterValue(StringTable.GetString(2592));
                parameters.GetParameterValue(StringTable.GetString(2601));
                parameters.GetParameterValue(StringTable.GetString(2610));
                parameters.GetParameterValue(StringTable.GetString(2619));
                parameters.GetParameterValue(StringTable.GetString(2628));
                parameters.GetParameterValue(StringTable.GetString(2637));
                parameters.GetParameterValue(StringTable.GetString(2646));
                welveVia.XML_T_OPTIONS.GetInstance().FindOptionId(StringTable.GetString(1233), StringTable.GetString(1244));
                // In each case ThicknessPw1 × NU_COL1 + ThicknessPw2 × NU_COL2 equals
                // TH_TOT_PW_RQ; for ID 5, for example, 1/2 + 2 × 1/4 = 1. An ID outside 1–6 leaves
                // all these fields unchanged. NvDistance is taken from NV as it stands on entry,
                // before NV is recomputed further down.
                if (variables.SUDDCIRC_COLL.ID == 1)
                {
                    variables.ThicknessPw1 = variables.TH_TOT_PW_RQ;
                    variables.ThicknessPw2 = 0.0;
                    variables.NU_COL1 = 1;
                    variables.NU_COL2 = 0;
                    variables.NU_COL3 = 1;
                    variables.NU_COL4 = 0;
                    variables.MandrelNumber1 = 1;
                    variables.MandrelNumber2 = 0;
                    variables.MandrelNumber3 = 1;
                    variables.MandrelNumber4 = 0;
                    variables.NvDistance1 = variables.NV;
                    variables.NvDistance2 = 0.0;
                    variables.DiNvNumber1 = 1;
                    variables.DiNvNumber2 = 0;
                }
                else if (variables.SUDDCIRC_COLL.ID == 2)
                {
                    variables.ThicknessPw1 = variables.TH_TOT_PW_RQ / 2.0;
                    variables.ThicknessPw2 = 0.0;
                    variables.NU_COL1 = 2;
                    variables.NU_COL2 = 0;
                    variables.NU_COL3 = 2;
                    variables.NU_COL4 = 0;
                    variables.MandrelNumber1 = 2;
                    variables.MandrelNumber2 = 0;
                    variables.MandrelNumber3 = 2;
                    variables.MandrelNumber4 = 0;
                    variables.NvDistance1 = Math.Ceiling(variables.NV / 2.0);
                    variables.NvDistance2 = 0.0;
                    variables.DiNvNumber1 = 2;
                    variables.DiNvNumber2 = 0;
                }
                else if (variables.SUDDCIRC_COLL.ID == 3)
                {
                    // For example, TH_TOT_PW_RQ 9 gives 6 and 3; NV 10 gives NvDistance2 =
                    // ceil(3.33) = 4 and NvDistance1 = 6.
                    variables.ThicknessPw1 = 2.0 * variables.TH_TOT_PW_RQ / 3.0;
                    variables.ThicknessPw2 = variables.TH_TOT_PW_RQ / 3.0;
                    variables.NU_COL1 = 1;
                    variables.NU_COL2 = 1;
                    variables.NU_COL3 = 1;
                    variables.NU_COL4 = 1;
                    variables.MandrelNumber1 = 1;
                    variables.MandrelNumber2 = 1;
                    variables.MandrelNumber3 = 1;
                    variables.MandrelNumber4 = 1;
                    variables.NvDistance2 = Math.Ceiling(variables.NV / 3.0);
                    variables.NvDistance1 = variables.NV - variables.NvDistance2;
                    variables.DiNvNumber1 = 1;
                    variables.DiNvNumber2 = 1;
                }
                else if (variables.SUDDCIRC_COLL.ID == 4)
                {
                    variables.ThicknessPw1 = variables.TH_TOT_PW_RQ / 3.0;
                    variables.ThicknessPw2 = 0.0;
                    variables.NU_COL1 = 3;
                    variables.NU_COL2 = 0;
                    variables.NU_COL3 = 3;
                    variables.NU_COL4 = 0;
                    variables.MandrelNumber1 = 3;
                    variables.MandrelNumber2 = 0;
                    variables.MandrelNumber3 = 3;
                    variables.MandrelNumber4 = 0;
                    variables.NvDistance1 = Math.Ceiling(variables.NV / 3.0);
                    variables.NvDistance2 = 0.0;
                    variables.DiNvNumber1 = 3;
                    variables.DiNvNumber2 = 0;
                }
                else if (variables.SUDDCIRC_COLL.ID == 5)
                {
                    variables.ThicknessPw1 = variables.TH_TOT_PW_RQ / 2.0;
                    variables.ThicknessPw2 = variables.TH_TOT_PW_RQ / 4.0;
                    variables.NU_COL1 = 1;
                    variables.NU_COL2 = 2;
                    variables.NU_COL3 = 1;
                    variables.NU_COL4 = 2;
                    variables.MandrelNumber1 = 1;
                    variables.MandrelNumber2 = 2;
                    variables.MandrelNumber3 = 1;
                    variables.MandrelNumber4 = 2;
                    // Group 2's distance uses a third of NV, as in ID 3, even though the thickness
                    // here is split into a half and quarters.
                    variables.NvDistance2 = Math.Ceiling(variables.NV / 3.0);
                    variables.NvDistance1 = variables.NV - variables.NvDistance2;
                    variables.DiNvNumber1 = 1;
                    variables.DiNvNumber2 = 2;
                }
                else if (variables.SUDDCIRC_COLL.ID == 6)
                {
                    variables.ThicknessPw1 = variables.TH_TOT_PW_RQ / 4.0;
                    variables.ThicknessPw2 = 0.0;
                    variables.NU_COL1 = 4;
                    variables.NU_COL2 = 0;
                    variables.NU_COL3 = 4;
                    variables.NU_COL4 = 0;
                    variables.MandrelNumber1 = 4;
                    variables.MandrelNumber2 = 0;
                    variables.MandrelNumber3 = 4;
                    variables.MandrelNumber4 = 0;
                    variables.NvDistance1 = Math.Ceiling(variables.NV / 4.0);
                    variables.NvDistance2 = 0.0;
                    variables.DiNvNumber1 = 4;
                    variables.DiNvNumber2 = 0;
                }
                // Both distances are cleared on every call, whichever ID or option applies.
                variables.KG_DIST1 = 0.0;
                variables.KG_DIST2 = 0.0;
                // The turn total drives both branches below; if neither option value matches, NV
                // and the group counts keep their incoming values.
                double totalTurns = variables.TurnsNt * variables.NumberR;
                if (variables.OP_OTT_CIRC_DX == 1.0 || variables.OP_OTT_CIRC_DX == 4.0)
                {
                    double turnsPerCircuit = variables.NumberP;
                    // Whole circuits only: with totalTurns 103 and NumberP 10, NV = 10, NteValue =
                    // 100 and NU_TU_SALT = 3.
                    variables.NV = (int)Math.Truncate(totalTurns / turnsPerCircuit);
                    variables.NteValue = turnsPerCircuit * variables.NV;
                    variables.NU_TU_SALT = totalTurns - variables.NteValue;
                    // Option 3 is lowered to 2 when the leftover turns are fewer than NumberR.
                    if (variables.OP_10 == 3)
                    {
                        if (variables.NU_TU_SALT < variables.NumberR)
                        {
                            variables.OP_10 = 2;
                        }
                    }
                    // The NV3 line rounds a cumulative share and subtracts NV2, so NV2 + NV3
                    // follows the combined fraction. Math.Round here rounds halves to even: with
                    // NV 10 and splits 0.25/0.25/0.15, NV2 = round(2.5) = 2, NV3 = round(5 − 2) =
                    // 3 and NV4 = round(1.5) = 2.
                    variables.NV2 = (int)Math.Round(variables.NV * variables.SUDDCIRC_COLL.SPLIT2, 0);
                    variables.NV3 = (int)Math.Round(variables.NV * (variables.SUDDCIRC_COLL.SPLIT2 + variables.SUDDCIRC_COLL.SPLIT3) - variables.NV2, 0);
                    variables.NV4 = (int)Math.Round(variables.NV * variables.SUDDCIRC_COLL.SPLIT4, 0);
                    // The first group takes the remainder, so the four counts always add up to NV;
                    // in the example above that is 10 − 2 − 3 − 2 = 3.
                    variables.NvOne = variables.NV - variables.NV2 - variables.NV3 - variables.NV4;
                }
                else if (variables.OP_OTT_CIRC_DX == 3.0)
                {
                    double reservedTurns = variables.OP_10 == 3 ? jumpTurns : 0.0;
                    // The parity turn is 1 when the turns left after the reserve are odd. With 101
                    // turns and no reserve, NteValue is 100; with OP_10 3 and jumpTurns 5, 96 is
                    // even, so NteValue is 96.
                    double parityTurn = (totalTurns - reservedTurns == Math.Truncate((totalTurns - reservedTurns) / 2.0) * 2.0) ? 0 : 1;
                    double excludedTurns = reservedTurns + parityTurn;
                    variables.NteValue = totalTurns - excludedTurns;
                    // NV here is still the value on entry; this branch divides the even turn count
                    // over it.
                    double turnsPerPass = variables.NteValue / variables.NV;
                    double evenTurnsPerPass = 0.0;
                    if (turnsPerPass < minimumTurnsPerPass)
                    {
                        // Below the minimum, turnsPerPass goes through RoundingHelper with step 2
                        // and Floor. NV is then refitted to whole passes of that size, and the
                        // surplus goes to NU_TU_SALT, which this branch sets only on this path.
                        turnsPerPass = RoundingHelper.Round(turnsPerPass, 2.0, RoundingMode.Floor);
                        evenTurnsPerPass = turnsPerPass;
                        variables.NV = Convert.ToInt32(Math.Truncate(variables.NteValue / turnsPerPass));
                        variables.NteValue = turnsPerPass * variables.NV;
                        variables.NU_TU_SALT = totalTurns - variables.NteValue;
                    }
                    else
                    {
                        // Largest even number not above turnsPerPass; 12.4 gives 12.
                        evenTurnsPerPass = Math.Truncate(turnsPerPass / 2.0) * 2.0;
                    }
                    // oddCount passes carry evenTurnsPerPass + 2 and evenCount passes carry
                    // evenTurnsPerPass. The two counts sum to NV, and their turns sum to NV ×
                    // turnsPerPass. For example, NteValue 124 over NV 10 gives 12.4 per pass,
                    // which is 2 passes of 14 and 8 of 12. In the rounded-down path oddShare is 0.
                    double oddShare = (turnsPerPass - evenTurnsPerPass) / 2.0;
                    double evenShare = 1.0 - (turnsPerPass - evenTurnsPerPass) / 2.0;
                    double oddCount = variables.NV * oddShare;
                    double evenCount = variables.NV * evenShare;
                    // Each group's count is built from an odd part and a remainder, both rounded
                    // to step 1. Group 3 takes its base from the even passes, and its cumulative
                    // target NV × (SPLIT2 + SPLIT3) fixes rest3.
                    double odd2 = RoundingHelper.Round(oddCount * variables.SUDDCIRC_COLL.SPLIT2, 1.0, RoundingMode.Nearest);
                    double rest2 = RoundingHelper.Round(variables.NV * variables.SUDDCIRC_COLL.SPLIT2 - odd2, 1.0, RoundingMode.Nearest);
                    variables.NV2 = (int)(odd2 + rest2);
                    double even3 = RoundingHelper.Round(evenCount * (variables.SUDDCIRC_COLL.SPLIT2 + variables.SUDDCIRC_COLL.SPLIT3) - rest2, 1.0, RoundingMode.Nearest);
                    double rest3 = RoundingHelper.Round(variables.NV * (variables.SUDDCIRC_COLL.SPLIT2 + variables.SUDDCIRC_COLL.SPLIT3) - (rest2 + odd2 + even3), 1.0, RoundingMode.Nearest);
                    variables.NV3 = (int)(rest3 + even3);
                    double odd4 = RoundingHelper.Round(oddCount * variables.SUDDCIRC_COLL.SPLIT4, 1.0, RoundingMode.Nearest);
                    double rest4 = RoundingHelper.Round(variables.NV * variables.SUDDCIRC_COLL.SPLIT4 - odd4, 1.0, RoundingMode.Nearest);
                    variables.NV4 = (int)(odd4 + rest4);
                    // odd1 subtracts rest3 where the other groups subtract their odd parts.
                    // Whatever odd1 comes to, odd1 + rest1 reduces to NV − NV2 − NV3 − NV4, so the
                    // four counts again sum to NV.
                    double odd1 = oddCount - odd2 - rest3 - odd4;
                    double rest1 = variables.NV - variables.NV2 - variables.NV3 - variables.NV4 - odd1;
                    variables.NvOne = (int)(odd1 + rest1);
                }
                result = true;
            }
            catch (Exception ex)
            {
                // Only the message is kept for the caller; the exception itself is not rethrown.
                errorMessage = ex.Message;
                result = false;
            }
            return result;
        }
    }
}
