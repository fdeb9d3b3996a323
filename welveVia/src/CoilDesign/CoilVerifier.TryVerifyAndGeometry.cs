/*
 * Verifies a coil design. TryVerify may set a provisional fin length, runs
 * CoilCalculator5.SizeCircuit, and fills any unset power targets and circuit counts from
 * ResultsLANBENOR. It then runs the geometry, sudden-circuit and limit steps in that order,
 * stopping at the first that returns false. TryComputeCoilGeometry turns the row, tube, pass and
 * circuit counts into short, long and spare bend totals and a maximum bend pitch, then picks the
 * single matching mandrel entry. Both methods report failure through the return value and
 * errorMessage, and turn any exception into that message.
 */
using System;
using System.Collections;

using welveVia;

namespace CoilDesign
{
    internal partial class CoilVerifier
    {
        /// <summary>
        /// Returns true only when SizeCircuit leaves errorMessage empty and all three later steps
        /// succeed. When CALCOLO_VERIFICA is true, the provisional fin length is skipped.
        /// </summary>
        internal static bool TryVerify(ref Variables variables, ref string errorMessage)
        {
            try
            {
                bool restoreFinLength = false;
                ParameterCache cache = ParameterCache.GetInstance();
                CoilCalculator5 calculator = new CoilCalculator5();
                if (!variables.CALCOLO_VERIFICA)
                {
                    double lengthMargin = cache.GetParameterValue(StringTable.GetString(1076));
                    double lengthThreshold = cache.GetParameterValue(StringTable.GetString(2554));
                    // A fin length is supplied only when DM_FL is zero, negative or the -999999
                    // unset marker. A positive DM_FL given by the caller is kept as it is.
                    if (!(variables.DM_FL > 0d))
                    {
                        if (variables.DM_LG_TOT < lengthThreshold)
                        {
                            // Below the threshold only three quarters of the margin is taken off,
                            // e.g. total length 1000 and margin 40 give a fin length of 970
                            // instead of 960. Both branches flag the value for
                            // restoring later.
                            variables.DM_FL = variables.DM_LG_TOT - lengthMargin * 0.75;
                            restoreFinLength = true;
                        }
                        else
                        {
                            variables.DM_FL = variables.DM_LG_TOT - lengthMargin;
                            restoreFinLength = true;
                        }
                    }
                }

                calculator.SizeCircuit(ref variables, ref errorMessage);
                if (errorMessage == "")
                {
                    // -999999 is the unset marker across these fields. With both temperatures
                    // known, the nominal power is scaled by the ratio of air temperature drops.
                    // For example, TH_TOT_PW 100, EAT 27, required LAT 17 and result LAT 19 give
                    // 100 * 10 / 8 = 125.
                    if (variables.TH_TOT_PW_NOM == -999999d)
                    {
                        if (variables.TH_LAT_DB_RQ != -999999d && variables.TH_EAT_DB != -999999d)
                        {
                            variables.TH_TOT_PW_NOM = ResultsLANBENOR.TH_TOT_PW * (variables.TH_EAT_DB - variables.TH_LAT_DB_RQ) / (variables.TH_EAT_DB - ResultsLANBENOR.TH_LAT_DB);
                        }
                        else
                        {
                            variables.TH_TOT_PW_NOM = ResultsLANBENOR.TH_TOT_PW;
                        }

                        // The nominal power becomes a band. With 125 and an overpower of 0.1, the
                        // required value is 137.5; a 0.05 high and low tolerance then give a
                        // maximum of 144.375 and a minimum of 130.625. This runs only when
                        // TH_TOT_PW_NOM was unset.
                        variables.TH_TOT_PW_RQ = variables.TH_TOT_PW_NOM * (1d + variables.TH_OVR_PW_RQ);
                        variables.TH_TOT_PW_MX = variables.TH_TOT_PW_RQ * (1d + variables.TH_HIG_PW_OK);
                        variables.TH_TOT_PW_MN = variables.TH_TOT_PW_RQ * (1d - variables.TH_LOW_PW_OK);
                    }

                    // Each flag records a count that was taken from the sizing results, so that
                    // count can be unset again after the three steps have used it.
                    bool resetRows = false;
                    bool resetTubes = false;
                    bool resetPasses = false;
                    bool resetNv = false;
                    if (variables.NumberR == -999999d)
                    {
                        variables.NumberR = ResultsLANBENOR.NR;
                        resetRows = true;
                    }

                    if (variables.TurnsNt == -999999d)
                    {
                        variables.TurnsNt = ResultsLANBENOR.NT;
                        resetTubes = true;
                    }

                    if (variables.NumberP == -999999d)
                    {
                        variables.NumberP = ResultsLANBENOR.NP;
                        resetPasses = true;
                    }

                    if (variables.NV == -999999d)
                    {
                        variables.NV = ResultsLANBENOR.NV;
                        resetNv = true;
                    }

                    // DM_FL is cleared before the geometry step. TryComputeCoilGeometry then
                    // derives its fin length with the full margin, so the three-quarter margin
                    // affects only SizeCircuit.
                    if (restoreFinLength)
                    {
                        variables.DM_FL = -999999d;
                    }

                    if (!TryComputeCoilGeometry(ref variables, ref errorMessage))
                    {
                        return false;
                    }

                    if (!TryComputeSuddenCircuit(ref variables, ref errorMessage))
                    {
                        return false;
                    }

                    if (!TryComputeLimits(ref variables, ref errorMessage))
                    {
                        return false;
                    }

                    // The borrowed counts are reset only when all three steps succeed. An early
                    // false return leaves the filled-in values in variables.
                    if (resetRows)
                    {
                        variables.NumberR = -999999d;
                    }

                    if (resetTubes)
                    {
                        variables.TurnsNt = -999999d;
                    }

                    if (resetPasses)
                    {
                        variables.NumberP = -999999d;
                    }

                    if (resetNv)
                    {
                        variables.NV = -999999;
                    }
                }
                else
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
        /// Works out bend counts and pitches from NumberP, OP_35, TurnsNt, NumberR, NV and
        /// NteValue, and writes the results back into variables. It fails when the mandrel lookup
        /// does not return exactly one entry.
        /// </summary>
        internal static bool TryComputeCoilGeometry(ref Variables variables, ref string errorMessage)
        {
            try
            {
                ParameterCache.GetInstance();
                double passes = variables.NumberP;
                double ct = variables.TurnsNt * variables.NumberR;
                double op35 = variables.OP_35;
                double tubesPerOp35 = Math.Truncate(ct / variables.OP_35);
                // The circuits are split into two groups by passes minus OP_35. For example, 3
                // passes and OP_35 of 2 give shareA 0.5 and shareB 0.5, so NV 10 gives 5 and 5.
                double shareA = (passes - op35) / 2.0;
                double shareB = 1.0 - shareA;
                // Math.Round with no mode rounds halves to even, so 2.5 becomes 2 and 3.5 becomes
                // 4.
                double countA = Math.Round(variables.NV * shareA, 0);
                double countB = Math.Round(variables.NV * shareB, 0);
                double weightA = countA * tubesPerOp35 / variables.NteValue;
                double weightB = countB * op35 / variables.NteValue;
                // Example: NV 30 and TurnsNt 20 give NU_RA_ALI 1.5, whole 1 and fraction 0.5. With
                // NumberR 4, the remaining rows are 2.5, wholeRemaining is 2 and
                // roundedUpRemaining is 3.
                variables.NU_RA_ALI = Math.Max(variables.NV / variables.TurnsNt, 1.0);
                double wholeRatio = Math.Truncate(variables.NU_RA_ALI);
                double fractionRatio = variables.NU_RA_ALI - wholeRatio;
                double remainingRows = variables.NumberR - variables.NU_RA_ALI;
                double remainingFraction = remainingRows - Math.Truncate(remainingRows);
                double wholeRemaining = Math.Truncate(remainingRows);
                double roundedUpRemaining = wholeRemaining + (remainingFraction == 0.0 ? 0 : 1);
                // Continuing the example, trunc(20 * 0.5 * 2) gives 20 split circuits, which
                // leaves 10 rest circuits.
                double splitCount = Math.Truncate(variables.TurnsNt * fractionRatio * 2.0);
                double restCount = variables.NV - splitCount;
                double op35Span1 = op35 - 1.0;
                double tubeSpan1 = tubesPerOp35 - 1.0;
                double op35Span2 = op35 - 1.0;
                double tubeSpan2 = tubesPerOp35 - 1.0;
                double weight1 = weightB;
                double weight2 = weightA;
                double weight3 = weightB;
                double weight4 = weightA;
                // The two group weights are each spread over split and rest circuits in proportion
                // to NV, which gives four parts. Parts 1 and 3 use weightB; parts 2 and 4 use
                // weightA.
                double part1 = weight1 * splitCount / variables.NV;
                double part2 = weight2 * splitCount / variables.NV;
                double part3 = weight3 * restCount / variables.NV;
                double part4 = weight4 * restCount / variables.NV;
                // The divisions are done in double, so a span of zero gives infinity instead of
                // throwing. A positive count over a zero span then caps its pitch at 3.
                double ratio1 = Math.Max(wholeRemaining / op35Span1, 1.0);
                double ratio2 = Math.Max(wholeRemaining / tubeSpan1, 1.0);
                double ratio3 = Math.Max(roundedUpRemaining / op35Span2, 1.0);
                double ratio4 = Math.Max(roundedUpRemaining / tubeSpan2, 1.0);
                // Each ratio is at least 1, so each pitch is 1, 2 or 3 and each long pitch is 2, 3
                // or 4.
                double pitch1 = Math.Min(Math.Truncate(ratio1), 3.0);
                double pitch2 = Math.Min(Math.Truncate(ratio2), 3.0);
                double pitch3 = Math.Min(Math.Truncate(ratio3), 3.0);
                double pitch4 = Math.Min(Math.Truncate(ratio4), 3.0);
                double longPitch1 = pitch1 + 1.0;
                double longPitch2 = pitch2 + 1.0;
                double longPitch3 = pitch3 + 1.0;
                double longPitch4 = pitch4 + 1.0;
                variables.MAX_INTERAX_CURVA_CORTA = Math.Max(pitch1, Math.Max(pitch2, Math.Max(pitch3, pitch4)));
                variables.MAX_INTERAX_CURVA_LUNGA = Math.Max(longPitch1, Math.Max(longPitch2, Math.Max(longPitch3, longPitch4)));
                // For each part, the short, long and spare shares add up to 1. Ratio 1.25 gives
                // pitch 1, short 0.75, long 0.25 and spare 0. Ratio 2.4 gives pitch 2, short 0,
                // long 0.6 and spare 0.4. Pitch 3 gives spare 1.
                double firstShare;
                if (pitch1 != 1.0)
                {
                    firstShare = 0.0;
                }
                else
                {
                    firstShare = longPitch1 - ratio1;
                }

                double shortShare1 = firstShare;
                double shortShare2 = (pitch2 == 1.0) ? (longPitch2 - ratio2) : 0.0;
                double shortShare3 = (pitch3 == 1.0) ? (longPitch3 - ratio3) : 0.0;
                double shortShare4 = (pitch4 == 1.0) ? (longPitch4 - ratio4) : 0.0;
                double longShare1 = (shortShare1 > 0.0) ? (1.0 - shortShare1) : ((pitch1 == 2.0) ? (longPitch1 - ratio1) : 0.0);
                double longShare2 = (shortShare2 > 0.0) ? (1.0 - shortShare2) : ((pitch2 == 2.0) ? (longPitch2 - ratio2) : 0.0);
                double longShare3 = (shortShare3 > 0.0) ? (1.0 - shortShare3) : ((pitch3 == 2.0) ? (longPitch3 - ratio3) : 0.0);
                double longShare4 = (shortShare4 > 0.0) ? (1.0 - shortShare4) : ((pitch4 == 2.0) ? (longPitch4 - ratio4) : 0.0);
                double spareShare1 = (pitch1 == 1.0) ? 0.0 : ((pitch1 == 2.0) ? (1.0 - longShare1) : 1.0);
                double spareShare2 = (pitch2 == 1.0) ? 0.0 : ((pitch2 == 2.0) ? (1.0 - longShare2) : 1.0);
                double spareShare3 = (pitch3 == 1.0) ? 0.0 : ((pitch3 == 2.0) ? (1.0 - longShare3) : 1.0);
                double spareShare4 = (pitch4 == 1.0) ? 0.0 : ((pitch4 == 2.0) ? (1.0 - longShare4) : 1.0);
                double shortPart1 = part1 * shortShare1;
                double shortPart2 = part2 * shortShare2;
                double shortPart3 = part3 * shortShare3;
                double shortPart4 = part4 * shortShare4;
                double longPart1 = part1 * longShare1;
                double longPart2 = part2 * longShare2;
                double longPart3 = part3 * longShare3;
                double longPart4 = part4 * longShare4;
                double sparePart1 = part1 * spareShare1;
                double sparePart2 = part2 * spareShare2;
                double sparePart3 = part3 * spareShare3;
                double sparePart4 = part4 * spareShare4;
                double shortTotal = shortPart1 + shortPart2 + shortPart3 + shortPart4;
                double longTotal = longPart1 + longPart2 + longPart3 + longPart4;
                double spareTotal = sparePart1 + sparePart2 + sparePart3 + sparePart4;
                // A rowFactor fraction of the short and long totals goes to TOTALE_STD for up to
                // two rows, and to TOTALE_PO for more rows. With NumberR 4 and TurnsNt 20,
                // rowFactor is 0.1, so TOTALE_PO is 0.9 of the long total plus 0.1 of short and
                // long. TOTALE_SP always equals spareTotal.
                double rowFactor = variables.NumberR / 2.0 / variables.TurnsNt;
                double complement = 1.0 - rowFactor;
                double shortExtra = (variables.NumberR < 3.0) ? (shortTotal + longTotal) : 0.0;
                double longExtra = (variables.NumberR > 2.0) ? (shortTotal + longTotal) : 0.0;
                double spareExtra = spareTotal;
                variables.TOTALE_STD = shortTotal * complement + shortExtra * rowFactor;
                variables.TOTALE_PO = longTotal * complement + longExtra * rowFactor;
                variables.TOTALE_SP = spareTotal * complement + spareExtra * rowFactor;
                // The long maximum pitch is used as soon as any long or spare bends exist;
                // otherwise the short maximum is used.
                variables.DM_IAX_MAX_RB = ((variables.TOTALE_SP + variables.TOTALE_PO) == 0.0) ? variables.MAX_INTERAX_CURVA_CORTA : variables.MAX_INTERAX_CURVA_LUNGA;
                // This tests the NU_RB_PT and NU_RB_SP counts held in variables, not the totals
                // just computed. Otherwise the X dimension adds trunc((pitch - 2) * step), where
                // step is tube diameter plus a parameter. With a step of 10.5, pitch 3 adds 10 and
                // pitch 4 adds 21.
                variables.DimensionXRbMx = ((variables.NU_RB_PT + variables.NU_RB_SP) == 0.0) ? variables.GEOMETRIA.DM_X_RB_ST : (variables.GEOMETRIA.DM_X_RB_PT + Math.Truncate((variables.DM_IAX_MAX_RB - 2.0) * (variables.GEOMETRIA.DM_DIA_TB + ParameterCache.GetInstance().GetParameterValue(StringTable.GetString(2563)))));
                double finLength = 0.0;
                // Without a positive DM_FL, the fin length is the total length minus the same
                // margin parameter as in TryVerify, taken in full.
                if (variables.DM_FL > 0.0)
                {
                    finLength = variables.DM_FL;
                }
                else
                {
                    finLength = variables.DM_LG_TOT - ParameterCache.GetInstance().GetParameterValue(StringTable.GetString(1076));
                }

                ArrayList matches = XML_T_MANDRINATURE.GetInstance().SelectBestMatch(variables.COIL_USE, variables.GEOM, variables.NumberR, finLength, variables.TurnsNt, variables.OperationOption01, variables.OperationOption09, variables.LAV_TUBO_MA_HP_ST_Y.MA_HP_ST, variables.LAV_TUBO_MA_HP_PT_Y.MA_HP_PT);
                // Zero matches and several matches both fail with the same string-table message,
                // leaving MANDRINATURA unchanged.
                if (matches.Count == 1)
                {
                    XML_T_MANDRINATURA match = (XML_T_MANDRINATURA)matches[0];
                    variables.MANDRINATURA = match;
                }
                else
                {
                    errorMessage = StringTable.GetString(2572);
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
    }
}
