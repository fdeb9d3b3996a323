/*
 * Searches for a coil layout by walking row counts downward from a class-level start index. For
 * each row count it tries fin pitches read from the configuration file and adjusts the pass count
 * as it goes. Each trial gets a press and a fin from the XML catalogues, a strip weight and a run
 * of CoilCalculator5, and its results are then compared with the best so far. In design mode the
 * pass count is pushed up or down by the pressure drop, and a trial is accepted only when the drop
 * and the power both meet their limits; in verification mode the first trial is saved directly. If
 * nothing is accepted, a code string is built for the trial closest to the required power and that
 * trial becomes the single result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using welveVia;

namespace CoilDesign{
internal partial class CoilVerifier
{
    /// <summary>
    /// Returns true with results filled, or false with errorMessage set. In design mode input is
    /// changed in place (passes and tube counts), and best ends as the trial nearest the required
    /// power. Relies on class-level fields for the row values, row ratios, start index and the
    /// pitch lists.
    /// </summary>
    internal static bool TrySolveLayout(ref VariableList results, UnitConfiguration units, ref Variables input, ref Variables best, string context, ref string errorMessage)
    {
        try
        {
            ParameterCache _Path = ParameterCache.GetInstance();
            CoilCalculator5 calculator = new CoilCalculator5();
            // Rebuilt on every call, so pitches from an earlier call do not remain; each
            // configured value is parsed as a decimal.
            candidatePitches = new List<double>();

            foreach (string value in ValidationHelper.LoadXmlValues(ParameterCache.GetInstance().ConfigFilePath, StringTable.GetString(2751), StringTable.GetString(2760)))
                candidatePitches.Add(ValidationHelper.ParseDecimal(value));

            bool searching = true;
            // Starts one above startIndex because the first outer iteration decrements it before
            // it is used.
            int rowIndex = startIndex + 1;
            // Holds the row count of the previous outer step; it is 0.0 until the first row is
            // read, so the first results lookup compares against zero rows.
            double rows = 0.0;
            double firstParameter = _Path.GetParameterValue(StringTable.GetString(2592));
            double secondParameter = _Path.GetParameterValue(StringTable.GetString(2771));
            // Pitches ruled out for the current row count; cleared whenever the row count changes.
            List<double> excludedPitches = new List<double>();
            // Keys of pitch, rows and passes joined as text with no separator, marking
            // combinations already calculated so the pass count does not step back to one that was
            // tried.
            List<string> triedKeys = new List<string>();
            double totalTubes = input.TurnsNt * RowRatios[startIndex];
            // maxPasses counts whole groups of OP_35 tubes, e.g. 40 tubes with OP_35 = 4 gives 10;
            // both bounds are recomputed per row count in design mode.
            double maxPasses = Math.Truncate(totalTubes / input.OP_35);
            int minPasses = input.OP_35;
            bool firstPass = true;
            // Carries the pass count chosen by the last adjustment into the next outer iteration.
            double targetPasses = input.NumberP;

            while (searching)
            {
                // firstPass stays true until a trial is accepted, so until then every outer
                // iteration takes this branch, including those that only changed targetPasses, and
                // moves to the next lower row index.
                if (firstPass || excludedPitches.Count == candidatePitches.Count)
                {
                    excludedPitches.Clear();
                    rowIndex--;

                    // For saved results at the previous row count, every candidate at or above the
                    // accepted pitch is excluded, so the new row count only tries smaller pitches;
                    // if no saved result has that row count the search stops. With no results yet,
                    // it stops once best holds a power other than 0 or the ±999999 markers.
                    if (results.Count > 0)
                    {
                        bool noMatch = true;

                        foreach (Variables existing in results.Items)
                        {
                            if (existing.NumberR == rows)
                            {
                                noMatch = false;

                                foreach (double candidate in Candidates)
                                {
                                    if (candidate >= existing.PA)
                                        if (!excludedPitches.Contains(candidate))
                                            excludedPitches.Add(candidate);
                                }
                            }
                        }

                        if (noMatch)
                            break;
                    }
                    else if (best.TH_TOT_PW != 0.0 && best.TH_TOT_PW != 999999 && best.TH_TOT_PW != -999999)
                        break;
                }

                // Stops when the index leaves the row value list, e.g. after stepping below index
                // 0.
                if (rowIndex < 0 || rowIndex > secondaryValues.Count - 1)
                    break;

                rows = secondaryValues[rowIndex];

                if (rows == -999999.0 || rows == 999999.0)
                    break;

                // In design mode the pass count is fitted to this row count; a target outside
                // minPasses..maxPasses ends the search.
                if (input.CALCOLO_VERIFICA == false)
                {
                    totalTubes = rows * input.TurnsNt;
                    maxPasses = Math.Truncate(totalTubes / input.OP_35);

                    if (targetPasses < minPasses || targetPasses > maxPasses)
                        break;

                    input.NumberP = Math.Min(targetPasses, maxPasses);
                    // E.g. rows 4, TurnsNt 10, OP_35 4, target 6: 40 tubes, maxPasses 10, NumberP
                    // 6, NV 6, NU_TU_SALT 40 − 36 = 4, NteValue 36. NteValue always equals NumberP
                    // × NV.
                    input.NV = (int)Math.Truncate(totalTubes / input.NumberP);
                    input.NU_TU_SALT = (input.TurnsNt * rows) - (input.NumberP * input.NV);
                    input.NteValue = totalTubes - input.NU_TU_SALT;
                }

                foreach (double pitch in candidatePitches)
                {
                    // Each pitch not excluded is tried on a new Variables built from input and
                    // units.
                    if (!excludedPitches.Contains(pitch))
                    {
                        Variables trial = new Variables(input, units);
                        trial.PA = pitch;
                        trial.NumberR = rows;
                        trial.KG_NASTRO = 0.0;

                        // A zero pitch skips press, fin and strip weight, leaving KG_NASTRO at
                        // zero.
                        if (trial.PA != 0D)
                        {
                            // Only the first press returned is used; an empty list aborts the
                            // whole search with an error.
                            ArrayList presses = XML_T_PRESSE.GetInstance().FindBestPress(trial.GEOMETRIA.ID, trial.SURF, trial.OP_44, trial.OP_48, trial.PA, trial.TurnsNt, trial.NumberR);

                            if (presses.Count == 0)
                            {
                                errorMessage = StringTable.GetString(2780);
                                return false;
                            }

                            XML_T_PRESSA press = (XML_T_PRESSA)presses[0];
                            trial.PRESSA = press;

                            string optionFilter = "";
                            string rowFilter = "";

                            // The fin lookup is filtered either by option (OP_44 of 2, 3 or 5) or
                            // by row count; row counts other than the whole numbers 1 to 12 abort
                            // with an error.
                            if (trial.OP_44 == 2 || trial.OP_44 == 3 || trial.OP_44 == 5)
                                optionFilter = StringTable.GetString(1705);
                            else if (rows == 1.0 || rows == 2.0 || rows == 3.0 || rows == 4.0 || rows == 6.0 || rows == 11.0 || rows == 12.0)
                                rowFilter = StringTable.GetString(1708);
                            else if (rows == 5.0)
                                rowFilter = StringTable.GetString(1711);
                            else if (rows == 7.0)
                                rowFilter = StringTable.GetString(1714);
                            else if (rows == 8.0)
                                rowFilter = StringTable.GetString(1717);
                            else if (rows == 9.0)
                                rowFilter = StringTable.GetString(909);
                            else if (rows == 10.0)
                                rowFilter = StringTable.GetString(1257);
                            else
                            {
                                errorMessage = StringTable.GetString(2791);
                                return false;
                            }

                            ArrayList fins = XML_T_ALETTE.GetInstance().FindLowestFin(trial.GEOM, trial.OperationOption02, trial.SURF, optionFilter, rowFilter, trial.OperationOption03, trial.OP_44, trial.NumberR, trial.PA);
                            XML_T_ALETTA fin = (XML_T_ALETTA)fins[0];

                            // ID 0 means no fin matched; a row-specific filter is then retried
                            // once with the general filter used for 1–4, 6, 11 and 12 rows. The
                            // option-filter path is not retried because rowFilter is empty there.
                            if (fin.ID == 0)
                            {
                                if (rowFilter != StringTable.GetString(1708))
                                {
                                    if (rowFilter != "")
                                    {
                                        rowFilter = StringTable.GetString(1708);
                                        fins = XML_T_ALETTE.GetInstance().FindLowestFin(trial.GEOM, trial.OperationOption02, trial.SURF, optionFilter, rowFilter, trial.OperationOption03, trial.OP_44, trial.NumberR, trial.PA);
                                    }
                                }
                            }

                            fin = (XML_T_ALETTA)fins[0];

                            if (fin.ID == 0)
                            {
                                errorMessage = StringTable.GetString(2802);
                                return false;
                            }

                            trial.NU_RA_UT = fin.NU_RA_NAS;
                            trial.CONSUMO_NASTRO_X_RANGO = fin.DM_LAR_NAS / trial.NU_RA_UT;
                            trial.ALETTA = fin;

                            double pitchFactor = _Path.GetParameterValue(StringTable.GetString(2813));
                            // E.g. DM_FL 1000, PA 2.5, 10 turns and 4 rows give 400 × 40 = 16000.
                            trial.NU_COL_TOT = (trial.DM_FL / trial.PA) * (trial.TurnsNt * trial.NumberR);
                            // KG_M2_FIN × NU_COL_TOT × (DM_LAR_NAS / NU_RA_UT) × DM_PAS_TU raised
                            // by PA × pitchFactor percent, divided by 1,000,000 and scaled up by
                            // the fraction MA_PR_SCA.
                            trial.KG_NASTRO = ((trial.ALETTA.KG_M2_FIN * trial.NU_COL_TOT) * (trial.ALETTA.DM_LAR_NAS / trial.NU_RA_UT) * (trial.GEOMETRIA.DM_PAS_TU * (1.0 + trial.PA * pitchFactor / 100.0))) / 1000000.0 * (1.0 + trial.PRESSA.MA_PR_SCA);
                        }

                        if (trial.CALCOLO_VERIFICA == false)
                        {
                            int _Stato1 = calculator.RunCoilCalculation(trial, ref errorMessage);

                            // Recorded before the error check, so a pass count that failed also
                            // counts as tried.
                            triedKeys.Add(trial.PA.ToString() + trial.NumberR.ToString() + trial.NumberP.ToString());

                            // On a calculation error the next outer iteration retries with two
                            // fewer passes (not below minPasses) unless that was tried, otherwise
                            // with two more (not above maxPasses). If both neighbours were tried,
                            // it moves to the next pitch without clearing errorMessage.
                            if (errorMessage != "")
                            {
                                if (!triedKeys.Contains(trial.PA.ToString() + trial.NumberR.ToString() + (trial.NumberP - 2).ToString()))
                                {
                                    targetPasses = Math.Max(trial.NumberP - 2.0, (double)minPasses);
                                    errorMessage = "";
                                    break;
                                }

                                if (triedKeys.Contains(trial.PA.ToString() + trial.NumberR.ToString() + (trial.NumberP + 2).ToString()))
                                    continue;

                                targetPasses = Math.Min(trial.NumberP + 2.0, maxPasses);
                                errorMessage = "";
                                break;
                            }
                        }
                        else
                        {
                            int _Stato2 = calculator.RunCoilCalculation(trial, ref errorMessage);
                        }

                        CopyResultsToVariables(ref trial);

                        // best is replaced when this trial is nearer the required power, or when
                        // best has no COIL_USE yet; both deviations use this trial's required
                        // power.
                        double trialDeviation = Math.Abs(trial.TH_TOT_PW - trial.TH_TOT_PW_RQ);
                        double bestDeviation = Math.Abs(best.TH_TOT_PW - trial.TH_TOT_PW_RQ);

                        if (trialDeviation < bestDeviation || best.COIL_USE == "" || best.COIL_USE == null)
                            best = new Variables(trial, units);

                        // E.g. TH_FPD_RQ 50, TH_PERC_FPD_MIN 25, minPasses 2, NumberP 6:
                        // min(0.333, 1 − 0.5) = 0.333, so 50 × (1 − 0.25 − 0.333) ≈ 20.8; the
                        // result never goes below 0.1.
                        double minPressureDrop = Math.Max(trial.TH_FPD_RQ * (1 - trial.TH_PERC_FPD_MIN / 100.0 - Math.Min(minPasses / trial.NumberP, (1 - Math.Pow(trial.TH_PERC_FPD_MIN / 100.0, 0.5)))), 0.1);

                        if (trial.CALCOLO_VERIFICA == false)
                        {
                            // Drop above the allowed limit: if fewer passes were already tried or
                            // the power is short, this pitch is dropped; otherwise the pass count
                            // is cut.
                            if (trial.ThermalCdpdTotal > trial.TH_FPD_OK)
                            {
                                if (triedKeys.Contains(trial.PA.ToString() + trial.NumberR.ToString() + (trial.NumberP - 2).ToString()) || trial.TH_TOT_PW < trial.TH_TOT_PW_RQ)
                                {
                                    excludedPitches.Add(trial.PA);
                                    continue;
                                }
                                else
                                {
                                    // The cut is two passes per whole multiple of TH_FPD_RQ, at
                                    // most 8, e.g. drop 130 with 50 required cuts 10 passes to 6.
                                    // When the formula returns the current target (a ratio below 1
                                    // gives no cut), a fixed step of two is used so the count
                                    // still changes.
                                    if (targetPasses == Math.Max(trial.NumberP - (2 * Math.Min(4.0, Math.Truncate(trial.ThermalCdpdTotal / trial.TH_FPD_RQ))), (double)minPasses))
                                    {
                                        targetPasses = trial.NumberP - 2.0;
                                        break;
                                    }
                                    else
                                    {
                                        targetPasses = Math.Max(trial.NumberP - (2 * Math.Min(4.0, Math.Truncate(trial.ThermalCdpdTotal / trial.TH_FPD_RQ))), (double)minPasses);
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // A drop between the minimum and the limit accepts the trial only
                                // if its power exceeds the requirement.
                                if (trial.ThermalCdpdTotal >= minPressureDrop)
                                {
                                    if (trial.TH_TOT_PW > trial.TH_TOT_PW_RQ)
                                    {
                                        firstPass = false;

                                        bool added = BuildBatteryCode(ref results, ref trial, ref errorMessage);
                                        excludedPitches.Add(pitch);

                                        // Smaller pitches are excluded as well, and the break
                                        // returns to the outer loop; with firstPass now false, the
                                        // row count changes only once the exclusion count reaches
                                        // the number of candidate pitches.
                                        foreach (double smallerCandidate in Candidates)
                                        {
                                            if (smallerCandidate < pitch)
                                                if (!excludedPitches.Contains(smallerCandidate))
                                                    excludedPitches.Add(smallerCandidate);
                                        }

                                        break;
                                    }

                                    // Drop in range but power not above the requirement: the next
                                    // pitch is tried at the same pass count.
                                    excludedPitches.Add(pitch);
                                    continue;
                                }
                                else
                                {
                                    // Drop below the minimum: if more passes were already tried
                                    // this pitch is dropped, otherwise the pass count is raised.
                                    if (triedKeys.Contains(trial.PA.ToString() + trial.NumberR.ToString() + (trial.NumberP + 2).ToString()))
                                    {
                                        excludedPitches.Add(trial.PA);
                                        continue;
                                    }
                                    else
                                    {
                                        // The rise is two passes per whole multiple of the drop
                                        // that fits in the minimum, at most 4, capped at
                                        // maxPasses; e.g. minimum 20.8 and drop 8 give +4. A
                                        // repeated target again falls back to a step of two.
                                        if (targetPasses == Math.Min(trial.NumberP + (2 * Math.Min(2.0, Math.Truncate(minPressureDrop / trial.ThermalCdpdTotal))), maxPasses))
                                        {
                                            targetPasses = trial.NumberP + 2.0;
                                            break;
                                        }
                                        else
                                        {
                                            targetPasses = Math.Min(trial.NumberP + (2 * Math.Min(2.0, Math.Truncate(minPressureDrop / trial.ThermalCdpdTotal))), maxPasses);
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        // Reached only in verification mode, since every design-mode branch above
                        // ends in break or continue; the first trial is saved and the search ends.
                        searching = false;
                        bool saved = BuildBatteryCode(ref results, ref trial, ref errorMessage);
                        break;
                    }
                }
            }

            // With nothing accepted, best gets a code built from its geometry, surface, rows,
            // turns, length, pitch × 100, NV and CoilCount, joined by a table separator and
            // followed by suffixes chosen by OperationOption02 and OperationOption09.
            if (results.Count == 0)
            {
                string batteryCode = StringTable.GetString(2822) + best.GEOM + StringTable.GetString(2827) + best.SURF + StringTable.GetString(2827) + best.NumberR.ToString(StringTable.GetString(2830)) + StringTable.GetString(2827) + best.TurnsNt.ToString(StringTable.GetString(2830));
                batteryCode = batteryCode + StringTable.GetString(2827) + Math.Round(best.DM_FL, 0).ToString(StringTable.GetString(2835)) + StringTable.GetString(2827) + (best.PA * 100.0).ToString();
                batteryCode = batteryCode + StringTable.GetString(2827) + best.NV.ToString(StringTable.GetString(2844)) + StringTable.GetString(2827) + best.CoilCount.ToString(StringTable.GetString(1482));

                // Values outside 1–4 add no suffix here, as do values outside 1–6 for
                // OperationOption09.
                if (best.OperationOption02 == 1)
                    batteryCode += StringTable.GetString(2851);
                else if (best.OperationOption02 == 2)
                    batteryCode += StringTable.GetString(2856);
                else if (best.OperationOption02 == 3)
                    batteryCode += StringTable.GetString(2861);
                else if (best.OperationOption02 == 4)
                    batteryCode += StringTable.GetString(2866);

                if (best.OperationOption09 == 1 || best.OperationOption09 == 2)
                    batteryCode += StringTable.GetString(2871);
                else if (best.OperationOption09 == 3)
                    batteryCode += StringTable.GetString(2876);
                else if (best.OperationOption09 == 4)
                    batteryCode += StringTable.GetString(2881);
                else if (best.OperationOption09 == 5)
                    batteryCode += StringTable.GetString(2886);
                else if (best.OperationOption09 == 6)
                    batteryCode += StringTable.GetString(2891);

                best.CODICE_BATTERIA = batteryCode;
                results.Add(best);
            }

            // Any error still set discards all results, including the fallback just added.
            if (errorMessage != "")
            {
                results.Clear();
                return false;
            }

            return true;
        }
        catch (Exception ex)
        {
            // The exception message is reported through errorMessage; results keeps whatever it
            // held at that point.
            errorMessage = ex.Message;
        }

        return false;

    }
}
}
