using System;
using System.Collections.Generic;
using System.Linq;

namespace CoilDesign
{
    /// <summary>
    /// Keeps no fields of its own. Inputs, intermediate coefficients and outputs all live in
    /// welveVia.ResultsLANBENOR, so every instance works on the same shared state, and values
    /// written by one call are still there for the next until something resets them.
    /// </summary>
    internal class CoilCalculator
    {
        internal CoilCalculator()
        {
        }
        /// <summary>
        /// Runs one rating solve on the inputs in variables and returns the solver status. A face
        /// velocity out of range is reported through message with a return of 0, before any solve
        /// starts. Otherwise message carries whatever the solver or its refrigerant lookups leave
        /// in it.
        /// </summary>
        internal int Evaluate(welveVia.Variables variables, ref string message)
        {
            // LoadInputs must come first. RunRefrigerantSolver divides XHH by 1000 and reads every
            // geometry and operating field from the shared results, so solving without a fresh
            // load would reuse values left by an earlier run.
            welveVia.ResultsLANBENOR.LoadInputs(ref variables);
            if (welveVia.ResultsLANBENOR.OP_VENT == 0)
            {
                // -999999 is the marker this code uses throughout for a value that was not given.
                // An unset velocity skips the range check entirely.
                if (welveVia.ResultsLANBENOR.TH_AIR_SPD != -999999)
                {
                    // Face velocities outside 0.1–10 are refused before any solve when OP_VENT is
                    // 0.
                    if (welveVia.ResultsLANBENOR.TH_AIR_SPD < 0.1 || welveVia.ResultsLANBENOR.TH_AIR_SPD > 10)
                    {
                        // The solver is not run on this path, so the shared results keep only what
                        // LoadInputs put there, and the hook is not called.
                        message = StringTable.c6ef523d98b82b457ad9a53aa1d71d33a(1043);
                        return 0;
                    }
                }
            }
            // The hook brackets the solve: it is called with true before and false after.
            // RunSimulation uses the same pattern with its first argument set to true.
            welveVia.ResultsLANBENOR.ReservedHook(false, true);
            // status starts at 0 and is passed by reference, so the value returned is whatever the
            // last refrigerant lookup or segment routine inside the solver wrote to it.
            int status = 0;
            RunRefrigerantSolver(ref status, ref message);
            welveVia.ResultsLANBENOR.ReservedHook(false, false);
            // The status is returned even when message holds text, so callers need to check both.
            return status;
        }
        /// <summary>
        /// Searches pass, circuit and row counts for a design. It estimates the required power,
        /// picks starting passes and circuits, then repeats full solves, moving passes to fit the
        /// pressure-drop window and rows to meet the power or leaving-air target. The final counts
        /// go to the NR, NV and NP results, and the caller's NV, NumberR, NumberP and PA are put
        /// back, so variables returns with its original sizing fields. An exception anywhere
        /// replaces message with a table entry.
        /// </summary>
        internal void RunSimulation(ref welveVia.Variables variables, ref string message)
        {
            try
            {
                int mode = 0;
                // Mode 1 sizes to a required total power and mode 2 to a required leaving air
                // temperature. With neither given, mode stays 0 and no row change is made.
                if (variables.TH_TOT_PW_RQ != -999999)
                {
                    mode = 1;
                }
                else if (variables.TH_LAT_DB_RQ != -999999)
                {
                    mode = 2;
                    // The sign records whether the air is cooled or heated relative to the fluid
                    // temperature.
                    if (variables.TH_EAT_DB > variables.TH_EFT)
                    {
                        // Equal temperatures fall into the else branch and give 1.
                        variables.TH_CAL_FRE = -1;
                    }
                    else
                    {
                        variables.TH_CAL_FRE = 1;
                    }
                }
                double criticalPressure, tableValue;
                welveVia.ResultsLANBENOR.Helpers.LoadRefrigerantTable(variables.TH_REFR, out criticalPressure, out tableValue, out message);
                int state = 0;
                // The given suction hot-gas temperature is the default. It is replaced below only
                // when it is unset and a downstream pressure is given.
                double hotGasTemperature = variables.ThStartSuctionHg;
                int stateMode = 1;
                double statePressure = 0;
                double stateTemperature = 0;
                double stateDensity = 0;
                double stateEnthalpy = 0;
                if (variables.ThCpDownstream != -999999)
                {
                    if (variables.ThStartSuctionHg == -999999)
                    {
                        statePressure = variables.ThCpDownstream;
                        welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateDensity, ref stateEnthalpy, out state, out message);
                        // With only a downstream pressure given, the hot-gas temperature is the
                        // saturation temperature at that pressure plus the helper's LatentHeat
                        // field, converted by absoluteZero.
                        hotGasTemperature = stateTemperature + welveVia.ResultsLANBENOR.Helpers.LatentHeat + welveVia.ResultsLANBENOR.absoluteZero;
                    }
                }
                // Initialize
                statePressure = 0;
                // The refrigerant lookup works on temperatures offset by absoluteZero. Every input
                // temperature is shifted by subtracting it, and every temperature read back is
                // shifted by adding it again; the same pattern repeats in each method below.
                stateTemperature = hotGasTemperature - welveVia.ResultsLANBENOR.absoluteZero;
                stateDensity = 0;
                stateEnthalpy = 0;
                // This lookup fills the Helpers fields that the next statement reads. Moving it
                // after refrigerantEnthalpyChange would leave that estimate on the values of the
                // earlier lookup.
                welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateDensity, ref stateEnthalpy, out state, out message);
                // This is the per-kg refrigerant enthalpy change used to turn the required power
                // into a first flow estimate. It adds two-phase, subcooling and 80 % of the surge
                // terms.
                double refrigerantEnthalpyChange = welveVia.ResultsLANBENOR.Helpers.UpperTemperature - welveVia.ResultsLANBENOR.Helpers.LowerTemperature + variables.TH_DT_SUB * welveVia.ResultsLANBENOR.Helpers.VaporViscosity + variables.ThermalDtSurge * welveVia.ResultsLANBENOR.Helpers.LiquidSpecificHeat * 0.8;
                double requiredPower = 0;
                // A power given directly is used as it is. Otherwise the power is derived from the
                // air side and the requested leaving temperature, so TH_LAT_DB must be set on this
                // path.
                if (variables.TH_TOT_PW_RQ == -999999)
                {
                    PsychrometricCoil psychro = new PsychrometricCoil();
                    // Both stay 0 when no humidity input is set. The air enthalpy below then
                    // reduces to the dry-air term 0.24·T·4186.8.
                    double humidityRatio = 0;
                    double wetBulb = 0;
                    double airMassFlow, inletAirEnthalpy;
                    // The precedence is absolute humidity first, then relative humidity, then wet
                    // bulb. Only the first one that is set is used.
                    if (variables.TH_EAU_ABS == -999999)
                    {
                        if (variables.TH_EAU_REL != -999999)
                        {
                            // Relative humidity is in percent, hence the division by 100. For
                            // example, a saturation value of 2339 at 50 % gives 1169.5.
                            double vaporPressure = psychro.SaturationPressure(variables.TH_EAT_DB) * variables.TH_EAU_REL / 100;
                            // 0.622 is the ratio of the molar masses of water and dry air. With a
                            // vapour pressure of 1169.5 and TH_REF_AP = 101325, w =
                            // 0.622·1169.5/100155.5 ≈ 0.00726. A vapour pressure at or above
                            // TH_REF_AP makes the ratio infinite or negative.
                            humidityRatio = 0.622 * vaporPressure / (variables.TH_REF_AP - vaporPressure);
                            // Moist-air enthalpy in kcal/kg converted to J/kg. For example, w =
                            // 0.01 at 20 °C gives (0.2446·20 + 5.95)·4186.8 ≈ 45 390 J/kg.
                            double airEnthalpy = ((0.24 + 0.46 * humidityRatio) * variables.TH_EAT_DB + humidityRatio * 595) * 4186.8;
                            wetBulb = psychro.WetBulbFromEnthalpy(airEnthalpy, variables.TH_REF_AP);
                        }
                        else if (variables.TH_EAT_WB != -999999)
                        {
                            // With a wet bulb given, the humidity ratio comes from the
                            // psychrometric routine and the given wet bulb is kept as it is.
                            humidityRatio = psychro.HumidityRatio(variables.TH_EAT_DB, variables.TH_EAT_WB, variables.TH_REF_AP);
                            wetBulb = variables.TH_EAT_WB;
                        }
                    }
                    else
                    {
                        // An absolute humidity given as input is taken as the humidity ratio
                        // directly. Its wet bulb is found through the same enthalpy route as in
                        // the relative-humidity branch.
                        humidityRatio = variables.TH_EAU_ABS;
                        double airEnthalpy = ((0.24 + 0.46 * humidityRatio) * variables.TH_EAT_DB + humidityRatio * 595) * 4186.8;
                        wetBulb = psychro.WetBulbFromEnthalpy(airEnthalpy, variables.TH_REF_AP);
                    }
                    // A given air mass flow is used as it is. Otherwise it is built from the face
                    // velocity or the volume flow. If neither is set, airMassFlow keeps the
                    // -999999 value.
                    airMassFlow = variables.TH_MAS_MA_FL;
                    if (airMassFlow == -999999)
                    {
                        double dryAirDensity = psychro.DryAirDensity(variables.TH_EAT_DB, wetBulb, variables.TH_REF_AP);
                        psychro.MoistAirDensity(variables.TH_EAT_DB, wetBulb, variables.TH_REF_AP);
                        double airDensity = variables.TH_REF_AD_DEN;
                        if (airDensity == -999999)
                        {
                            // The psychrometric routine returns a value whose reciprocal is used
                            // as the density.
                            airDensity = 1 / dryAirDensity;
                        }
                        // Face dimensions are in mm. For example, 1000 × 500 gives 0.5 m².
                        double faceArea = variables.DM_FL / 1000 * variables.DM_FH / 1000;
                        // Velocity takes precedence over volume flow when both are set.
                        if (variables.TH_AIR_SPD != -999999)
                        {
                            airMassFlow = variables.TH_AIR_SPD * faceArea * airDensity;
                        }
                        else if (variables.TH_VOL_A_FL != -999999)
                        {
                            // Volume flow is per hour, so dividing by 3600 gives per second. For
                            // example, 3600 with a density of 1.2 gives 1.2 kg/s.
                            airMassFlow = variables.TH_VOL_A_FL / 3600 * airDensity;
                        }
                    }
                    // The inlet enthalpy uses the same moist-air formula as above, with the
                    // humidity ratio chosen by the branches above.
                    inletAirEnthalpy = ((0.24 + 0.46 * humidityRatio) * variables.TH_EAT_DB + humidityRatio * 595) * 4186.8;
                    // The required power is the air enthalpy rise to the requested leaving
                    // temperature times the air mass flow. The humidity ratio is assumed constant
                    // across the coil.
                    requiredPower = Math.Abs(((0.24 + 0.46 * humidityRatio) * variables.TH_LAT_DB + humidityRatio * 595) * 4186.8 - inletAirEnthalpy) * airMassFlow;
                }
                else
                {
                    // The requested power is multiplied by 1000 so it is in the same unit as the
                    // air-side figure (W when the input is in kW). For example, 25 gives 25000.
                    requiredPower = variables.TH_TOT_PW_RQ * 1000;
                }
                // A shared cache instance supplies defaults that are not given in variables.
                ParameterCache cache = ParameterCache.GetInstance();
                // These copies serve two purposes. They are restored into variables at the end,
                // and throughout the loop a -999999 copy tells the search that the caller left
                // that count free.
                int savedNv = variables.NV;
                double savedNp = variables.NumberP;
                double savedNr = variables.NumberR;
                double savedPa = variables.PA;
                bool converged = false;
                bool increasing = false;
                // best* hold the last design that met the target. The loop falls back to them once
                // a smaller design falls short.
                int bestNv = 0;
                double bestNr = 0;
                double bestNp = 0;
                // Rows are searched between these bounds. Reaching either bound ends the loop
                // without convergence.
                double maxRows = 12;
                double minRows = 0;
                if (variables.PA == -999999)
                {
                    // With no PA given, the first entry of CoilVerifier.Candidates is used for
                    // this search. PA is put back to the caller's value at the end.
                    variables.PA = CoilVerifier.Candidates[0];
                }
                if (savedNr == -999999)
                {
                    // The default row count is read from the cache under a table key. This happens
                    // only when the caller left the row count free.
                    variables.NumberR = cache.GetParameterValue(StringTable.c6ef523d98b82b457ad9a53aa1d71d33a(1148));
                }
                // The refrigerant record supplies G_CD, which sets the allowed flow per tube when
                // the circuits are derived below.
                welveVia.XML_T_FREON freon = welveVia.XML_T_FREON_REFRIG.GetInstance().FindFreon(variables.TH_REFR);
                // minPasses equals OP_35, so after the clamps the pass count is never below OP_35.
                int minPasses = variables.OP_35;
                double totalTubes = variables.NumberR * variables.TurnsNt;
                // maxPasses is the tube count divided by OP_35, truncated. For example, 4 rows ×
                // 20 tubes with OP_35 = 2 gives 40.
                double maxPasses = Math.Truncate(totalTubes / variables.OP_35);
                if (variables.NV == -999999 && variables.NumberP == -999999)
                {
                    // With neither circuits nor passes given, the circuit count comes from the
                    // total refrigerant flow divided by the allowed flux per tube from the
                    // refrigerant table. For an 8 mm bore the flow area is 5.03e-5 m².
                    welveVia.ResultsLANBENOR.TH_MAS_F_FL = requiredPower / refrigerantEnthalpyChange;
                    // MA_EX_ID is in mm, so squaring it and dividing by 1e6 gives m² before the
                    // factor π/4.
                    double tubeArea = variables.TUBO_SCAMBIO.MA_EX_ID * variables.TUBO_SCAMBIO.MA_EX_ID / 1e6 * Math.PI / 4;
                    double circuitFlow = freon.G_CD * tubeArea;
                    // Convert.ToInt32 rounds to the nearest value, with ties going to the even
                    // number. It does not truncate.
                    variables.NV = Convert.ToInt32(welveVia.ResultsLANBENOR.TH_MAS_F_FL / circuitFlow);
                    // For example, 80 tubes over 8 circuits gives 10 passes. If NV rounds to 0,
                    // the division gives infinity, Convert.ToInt32 throws, and the catch below
                    // sets the message.
                    variables.NumberP = Convert.ToInt32(totalTubes / variables.NV);
                }
                else if (variables.NV != -999999)
                {
                    // With circuits given and passes free, passes come from tubes divided by
                    // circuits. With passes given, they are kept and only checked for parity and
                    // range below.
                    if (variables.NumberP == -999999)
                    {
                        variables.NumberP = Convert.ToInt32(totalTubes / variables.NV);
                    }
                }
                // OP_35 1 needs an odd pass count and 2 needs an even one. A count of the wrong
                // parity is lowered by one.
                if ((variables.OP_35 == 1 && !ValidationHelper.IsOdd((int)variables.NumberP)) || (variables.OP_35 == 2 && ValidationHelper.IsOdd((int)variables.NumberP)))
                {
                    // For example, OP_35 = 2 with 9 passes gives 8, and OP_35 = 1 with 10 passes
                    // gives 9.
                    variables.NumberP = variables.NumberP - 1;
                }
                // The clamp runs after the parity step. A clamped count therefore takes whatever
                // parity minPasses or maxPasses happens to have.
                if (variables.NumberP < minPasses)
                {
                    variables.NumberP = minPasses;
                }
                else if (variables.NumberP > maxPasses)
                {
                    variables.NumberP = maxPasses;
                }
                // Tubes not used by NV circuits of NumberP passes each are counted as left over.
                // These feed the tube length and bend count.
                variables.NU_TU_SALT = variables.TurnsNt * variables.NumberR - variables.NumberP * variables.NV;
                // The first pass begins with the zero-superheat solve, which records RMF_MAX
                // before the real solve.
                welveVia.ResultsLANBENOR.SET_RMF_MAX = true;
                while (!converged)
                {
                    // The row search is bounded by 12 rows. The loop also stops if rows ever reach
                    // 0.
                    if (variables.NumberR > maxRows)
                    {
                        variables.NumberR = maxRows;
                        break;
                    }
                    // minRows is 0, so this ends the loop only if the row count has been stepped
                    // all the way down to zero.
                    if (variables.NumberR == minRows)
                    {
                        variables.NumberR = minRows;
                        break;
                    }
                    // The inputs are reloaded on every pass because NumberR, NumberP and NV may
                    // have changed. The reload also restores XHH, which the solver divided by 1000
                    // on the previous pass.
                    welveVia.ResultsLANBENOR.LoadInputs(ref variables);
                    // The hook is called with true before and false after each pair of solves.
                    welveVia.ResultsLANBENOR.ReservedHook(true, true);
                    // When requested, a first solve runs with zero superheat and subcooling. It
                    // fills RMF_MAX, then the inputs are reloaded before the real solve.
                    if (welveVia.ResultsLANBENOR.SET_RMF_MAX)
                    {
                        // Only the shared copies are zeroed. The reload right after the first
                        // solve brings back the requested superheat and subcooling from variables.
                        welveVia.ResultsLANBENOR.TH_DT_SUR = 0;
                        welveVia.ResultsLANBENOR.TH_DT_SUB = 0;
                        RunRefrigerantSolver(ref state, ref message);
                        welveVia.ResultsLANBENOR.LoadInputs(ref variables);
                    }
                    // TH_CDPD_TOT, TH_TOT_PW and TH_LAT_DB from this solve drive all the decisions
                    // below. They are already in the units the solver converts to at its end.
                    RunRefrigerantSolver(ref state, ref message);
                    welveVia.ResultsLANBENOR.ReservedHook(true, false);
                    // passesChanged decides whether this pass adjusts rows or just re-solves with
                    // the new pass count.
                    bool passesChanged = false;
                    // Lower bound for an acceptable refrigerant pressure drop, never below 0.1.
                    // For example, with TH_FPD_RQ = 50, TH_PERC_FPD_MIN = 20, minPasses = 2 and
                    // NumberP = 10: 50·(1 - 0.2 - min(0.2, 1 - 0.447)) = 30.
                    double minPressureDrop = Math.Max(variables.TH_FPD_RQ * (1 - variables.TH_PERC_FPD_MIN / 100 - Math.Min(minPasses / variables.NumberP, 1 - Math.Pow(variables.TH_PERC_FPD_MIN / 100, 0.5))), 0.1);
                    // The upper limit is TH_FPD_OK, while the step size below is scaled by
                    // TH_FPD_RQ.
                    if (welveVia.ResultsLANBENOR.TH_CDPD_TOT > variables.TH_FPD_OK)
                    {
                        // Too high a drop removes up to 8 passes, scaled by how far the drop
                        // exceeds the request, but never below minPasses. If that clamp would
                        // leave the pass count unchanged, two passes are removed, again not below
                        // minPasses.
                        if (variables.NumberP == Math.Max(variables.NumberP - 2 * Math.Min(4, Math.Truncate(welveVia.ResultsLANBENOR.TH_CDPD_TOT / variables.TH_FPD_RQ)), (double)minPasses))
                        {
                            variables.NumberP = Math.Max(variables.NumberP - 2, (double)minPasses);
                        }
                        else
                        {
                            // For example, NumberP = 12, TH_CDPD_TOT = 25 and TH_FPD_RQ = 10 give
                            // Truncate(2.5) = 2, so 12 - 4 = 8, provided minPasses is at most 8.
                            variables.NumberP = Math.Max(variables.NumberP - 2 * Math.Min(4, Math.Truncate(welveVia.ResultsLANBENOR.TH_CDPD_TOT / variables.TH_FPD_RQ)), (double)minPasses);
                        }
                        passesChanged = true;
                    }
                    else if (Math.Round(welveVia.ResultsLANBENOR.TH_CDPD_TOT, 1) <= minPressureDrop && bestNp != variables.NumberP + 2)
                    {
                        // The fallback of +2 is used when the ratio truncates to 0, after the
                        // rounding in the test above has let a drop slightly over minPressureDrop
                        // through. The bestNp test skips raising passes when the recorded best is
                        // exactly two passes above the current count.
                        if (variables.NumberP == Math.Min(variables.NumberP + 2 * Math.Min(2, Math.Truncate(minPressureDrop / welveVia.ResultsLANBENOR.TH_CDPD_TOT)), maxPasses))
                        {
                            variables.NumberP = Math.Min(variables.NumberP + 2, maxPasses);
                        }
                        else
                        {
                            // For example, minPressureDrop = 30 and a drop of 12 give
                            // Truncate(2.5) = 2, so 6 passes become 10 when maxPasses allows it.
                            variables.NumberP = Math.Min(variables.NumberP + 2 * Math.Min(2, Math.Truncate(minPressureDrop / welveVia.ResultsLANBENOR.TH_CDPD_TOT)), maxPasses);
                        }
                        passesChanged = true;
                    }
                    // Rows are changed only once the pass count settles or reaches a limit. Mode 1
                    // sizes on total power and mode 2 on leaving air temperature.
                    if (!passesChanged || (variables.NumberP == minPasses || variables.NumberP == maxPasses))
                    {
                        // Row search for the power target. Rows fall one at a time while the power
                        // is still met, and rise one at a time while it is not.
                        if (mode == 1)
                        {
                            // TH_TOT_PW here has already been made positive and divided by 1000 by
                            // the solver.
                            if (Math.Abs(welveVia.ResultsLANBENOR.TH_TOT_PW) > variables.TH_TOT_PW_NOM)
                            {
                                // The current design meets the target, so it becomes the fallback
                                // before one row fewer is tried.
                                bestNv = variables.NV;
                                bestNr = variables.NumberR;
                                bestNp = variables.NumberP;
                                // A fixed row count from the caller, or a search that is already
                                // increasing, means the first design meeting the target is
                                // accepted.
                                if (increasing || savedNr != -999999 || variables.NumberR - 1 <= minRows)
                                {
                                    break;
                                }
                                // The next pass tries a smaller coil. If that one falls short, the
                                // else branch restores this design.
                                variables.NumberR = variables.NumberR - 1;
                            }
                            else
                            {
                                // Power fell short after a larger design had met it, so the last
                                // design that met it is restored. Only the quantities the caller
                                // left unset are restored.
                                if (bestNr > 0)
                                {
                                    if (savedNv == -999999)
                                    {
                                        variables.NV = bestNv;
                                    }
                                    if (savedNr == -999999)
                                    {
                                        variables.NumberR = bestNr;
                                    }
                                    if (savedNp == -999999)
                                    {
                                        variables.NumberP = bestNp;
                                    }
                                    converged = true;
                                    break;
                                }
                                if (savedNr != -999999)
                                {
                                    bestNv = variables.NV;
                                    bestNr = variables.NumberR;
                                    bestNp = variables.NumberP;
                                    converged = true;
                                    break;
                                }
                                // Once rows start rising, the first design that meets the target
                                // ends the search through the break above, because increasing is
                                // now true.
                                increasing = true;
                                variables.NumberR++;
                            }
                        }
                        else if (mode == 2)
                        {
                            // Mode 2 records only the row count as best. Circuits and passes are
                            // not saved in this branch.
                            if (welveVia.ResultsLANBENOR.TH_LAT_DB > variables.TH_LAT_DB_RQ)
                            {
                                bestNr = variables.NumberR;
                                if (increasing || savedNr != -999999 || variables.NumberR - 1 <= minRows)
                                {
                                    break;
                                }
                                variables.NumberR = variables.NumberR - 1;
                            }
                            else
                            {
                                if (bestNr > 0)
                                {
                                    // Only rows are restored in mode 2. NV and NumberP keep the
                                    // values rebuilt for the last row count tried.
                                    variables.NumberR = bestNr;
                                    converged = true;
                                    break;
                                }
                                if (savedNr != -999999)
                                {
                                    bestNv = variables.NV;
                                    bestNr = variables.NumberR;
                                    converged = true;
                                    break;
                                }
                                increasing = true;
                                variables.NumberR = variables.NumberR + 1;
                            }
                        }
                        else
                        {
                            // With no target (mode 0), the first pass that leaves passes
                            // unchanged, or at a limit, ends the search. Only the pass count is
                            // tuned in that case.
                            break;
                        }
                        // After any row change, the tube count, pass limit, circuits and the tubes
                        // left over from NV·NumberP are rebuilt together. For example, with 4 rows
                        // × 20 tubes = 80 and 7 passes: NV = 11 and 3 tubes are left over.
                        totalTubes = variables.NumberR * variables.TurnsNt;
                        maxPasses = Math.Truncate(totalTubes / variables.OP_35);
                        // Passes are capped at the new limit, which matters when rows drop and
                        // fewer tubes are available.
                        variables.NumberP = Math.Min(variables.NumberP, maxPasses);
                        // Circuits are truncated, never rounded, so the left-over count on the
                        // next line is never negative.
                        variables.NV = (int)Math.Truncate(totalTubes / variables.NumberP);
                        variables.NU_TU_SALT = variables.TurnsNt * variables.NumberR - variables.NumberP * variables.NV;
                        // NteValue is the tube count actually used by the circuits.
                        variables.NteValue = totalTubes - variables.NU_TU_SALT;
                        welveVia.ResultsLANBENOR.RMF_MAX = 0;
                        // The cached flow is cleared and requested again, so the next pass begins
                        // from a fresh zero-superheat solve.
                        welveVia.ResultsLANBENOR.SET_RMF_MAX = true;
                    }
                    else
                    {
                        // In this branch passes changed and are not at a limit. With the circuit
                        // count fixed by the caller, the search stops here and records the new
                        // pass count as best.
                        if (savedNv != -999999)
                        {
                            bestNv = variables.NV;
                            bestNr = variables.NumberR;
                            bestNp = variables.NumberP;
                            break;
                        }
                        // With circuits free, they are rebuilt from the new pass count. For
                        // example, 80 tubes at 8 passes gives NV = 10 and no left-over tubes.
                        variables.NV = (int)Math.Truncate(totalTubes / variables.NumberP);
                        variables.NU_TU_SALT = variables.TurnsNt * variables.NumberR - variables.NumberP * variables.NV;
                        welveVia.ResultsLANBENOR.RMF_MAX = 0;
                        welveVia.ResultsLANBENOR.SET_RMF_MAX = true;
                    }
                }
                // Clearing the flag stops later solves, such as Evaluate, from recording RMF_MAX.
                welveVia.ResultsLANBENOR.SET_RMF_MAX = false;
                welveVia.ResultsLANBENOR.RMF_MAX = 0;

                // The counts published here are those in variables when the loop ended.
                welveVia.ResultsLANBENOR.NR = variables.NumberR;
                welveVia.ResultsLANBENOR.NV = variables.NV;
                welveVia.ResultsLANBENOR.NP = variables.NumberP;
                // RESTORE
                variables.NV = savedNv;
                variables.NumberR = savedNr;
                variables.NumberP = savedNp;
                variables.PA = savedPa;

            }
            catch
            {
                // Any exception, including the conversion overflow above, replaces message. The
                // restore sits inside the try, so after a throw variables can keep modified NV,
                // NumberR, NumberP and PA.
                message = StringTable.c6ef523d98b82b457ad9a53aa1d71d33a(1184);
            }
        }
        /// <summary>
        /// Computes the two-phase coefficient ALFAC in the shared results from a quality, a mass
        /// flux and a wall temperature difference. Properties come from whatever the latest
        /// InterpolateRefrigerantState call left in Helpers. It starts from an annular-flow form,
        /// blends toward a stratified form below a transition Froude number, then applies the
        /// mixture glide term, microfin enhancement, a replacement correlation for one refrigerant
        /// and the global factors, in that order.
        /// </summary>
        internal void UpdateAirSideCoefficient(double quality, double massFlux, double temperatureDifference)
        {
            // Quality is kept at least 0.001 and the temperature difference above zero. Without
            // this, (1-x)/x and the division in the stratified term would blow up.
            if (quality < 0.001)
            {
                // quality and temperatureDifference are value parameters, so the clamps change
                // only the local copies and never the caller's variables.
                quality = 0.001;
            }
            if (temperatureDifference <= 0)
            {
                temperatureDifference = 0.01;
            }
            double gravity = 9.81;
            // This grouping of Helpers fields is also used for the replacement correlation near
            // the end, which recomputes it the same way.
            double prandtl = welveVia.ResultsLANBENOR.Helpers.VaporViscosity * welveVia.ResultsLANBENOR.Helpers.VaporEnthalpy / welveVia.ResultsLANBENOR.Helpers.VaporSpecificHeat;
            // The last factor sets the trend with quality. x = 0.5 makes it 1, and x = 0.1 gives
            // 9^0.9 ≈ 7.22.
            double martinelli = Math.Pow(welveVia.ResultsLANBENOR.Helpers.VaporEnthalpy / welveVia.ResultsLANBENOR.Helpers.LiquidViscosity, 0.1) * Math.Pow(welveVia.ResultsLANBENOR.Helpers.VaporDensity / welveVia.ResultsLANBENOR.Helpers.LiquidDensity, 0.5) * Math.Pow((1 - quality) / quality, 0.9);
            // TDI is the bore in metres, set by the solver from DM_DIA_TB/1000.
            double vaporFroude = quality * massFlux / Math.Pow(gravity * welveVia.ResultsLANBENOR.TDI * welveVia.ResultsLANBENOR.Helpers.VaporDensity * (welveVia.ResultsLANBENOR.Helpers.LiquidDensity - welveVia.ResultsLANBENOR.Helpers.VaporDensity), 0.5);
            // The refrigerant-specific constant enters the transition formula as its -3 power.
            double coeffCt = welveVia.XML_T_FREON_REFRIG.GetInstance().GetCoeffCt(welveVia.ResultsLANBENOR.NAMGAS);
            // This is the transition vapour Froude number. Below it the flow is treated as
            // stratified and the coefficient is blended toward the gravity-driven term.
            double transition = Math.Pow(Math.Pow(7.5 / (4.3 * Math.Pow(martinelli, 1.111) + 1), -3) + Math.Pow(coeffCt, -3), -0.3333);
            // This Reynolds number uses the full mass flux, and the liquid-only coefficient next
            // is built from it.
            double reynolds = massFlux * welveVia.ResultsLANBENOR.TDI / welveVia.ResultsLANBENOR.Helpers.VaporEnthalpy;
            // This is the Dittus-Boelter form with a Prandtl exponent of 0.4, which serves as the
            // base for the annular multiplier below.
            double liquidOnly = 0.023 * Math.Pow(reynolds, 0.8) * Math.Pow(prandtl, 0.4) * welveVia.ResultsLANBENOR.Helpers.VaporSpecificHeat / welveVia.ResultsLANBENOR.TDI;
            // The annular coefficient is the liquid-only value times a multiplier that grows with
            // quality and with the density ratio.
            welveVia.ResultsLANBENOR.ALFAC = liquidOnly * (1 + 1.128 * Math.Pow(quality, 0.817) * Math.Pow(welveVia.ResultsLANBENOR.Helpers.LiquidDensity / welveVia.ResultsLANBENOR.Helpers.VaporDensity, 0.3685) * Math.Pow(welveVia.ResultsLANBENOR.Helpers.VaporEnthalpy / welveVia.ResultsLANBENOR.Helpers.LiquidViscosity, 0.2363) * Math.Pow(1 - welveVia.ResultsLANBENOR.Helpers.LiquidViscosity / welveVia.ResultsLANBENOR.Helpers.VaporEnthalpy, 2.144) * Math.Pow(prandtl, -0.1));
            // At vaporFroude equal to transition the blend below returns the annular value
            // unchanged, so the two regimes meet without a jump.
            if (vaporFroude <= transition)
            {
                // The stratified part has a film term scaled by the quarter power of the property
                // group, plus a share (1 - x^0.087) of the liquid-only coefficient.
                double stratified = 0.725 * Math.Pow(1 + 0.741 * Math.Pow((1 - quality) / quality, 0.3321), -1);
                stratified *= Math.Pow(Math.Pow(welveVia.ResultsLANBENOR.Helpers.VaporSpecificHeat, 3) * welveVia.ResultsLANBENOR.Helpers.LiquidDensity * (welveVia.ResultsLANBENOR.Helpers.LiquidDensity - welveVia.ResultsLANBENOR.Helpers.VaporDensity) * gravity * (welveVia.ResultsLANBENOR.Helpers.UpperTemperature - welveVia.ResultsLANBENOR.Helpers.LowerTemperature) / (welveVia.ResultsLANBENOR.Helpers.VaporEnthalpy * welveVia.ResultsLANBENOR.TDI * temperatureDifference), 0.25) + (1 - Math.Pow(quality, 0.087)) * liquidOnly;
                // This blends the annular and stratified coefficients according to how far the
                // flow is below the transition.
                welveVia.ResultsLANBENOR.ALFAC = (welveVia.ResultsLANBENOR.ALFAC * Math.Pow(transition / vaporFroude, 0.8) - stratified) * (vaporFroude / transition) + stratified;
            }

            // The spread between the two Helpers fields divides the glide term. A zero spread
            // makes the glide term infinite, and ALFAC then drops to 0.
            double saturationDelta = welveVia.ResultsLANBENOR.Helpers.UpperTemperature - welveVia.ResultsLANBENOR.Helpers.LowerTemperature;
            if (welveVia.ResultsLANBENOR.IMIX == 1)
            {
                // The mixture correction is used only when IMIX is 1, a flag copied from the
                // refrigerant record at the start of each solve.
                double vaporReynolds = massFlux * quality * welveVia.ResultsLANBENOR.TDI / welveVia.ResultsLANBENOR.Helpers.LiquidViscosity;
                double vaporPrandtl = welveVia.ResultsLANBENOR.Helpers.LiquidSpecificHeat * welveVia.ResultsLANBENOR.Helpers.LiquidViscosity / welveVia.ResultsLANBENOR.Helpers.VaporConductivity;
                double vaporCoefficient = 0.023 * Math.Pow(vaporReynolds, 0.8) * Math.Pow(vaporPrandtl, 0.3333) * welveVia.ResultsLANBENOR.Helpers.VaporConductivity / welveVia.ResultsLANBENOR.TDI;
                // The glide factor grows with quality, so the extra series resistance is largest
                // near the vapour end.
                double glideFactor = quality * welveVia.ResultsLANBENOR.Helpers.LiquidSpecificHeat * welveVia.ResultsLANBENOR.Helpers.LatentHeat / saturationDelta;
                // For mixtures, a vapour-phase resistance scaled by glide is added in series.
                welveVia.ResultsLANBENOR.ALFAC = 1 / (1 / welveVia.ResultsLANBENOR.ALFAC + glideFactor / vaporCoefficient);
            }

            if (welveVia.ResultsLANBENOR.IMICRO == 1)
            {
                // XHH is already in metres here, since the solver divides it by 1000 before any
                // coefficient is computed.
                double rootDiameter = welveVia.ResultsLANBENOR.TDI - welveVia.ResultsLANBENOR.XHH;
                double areaExponent;
                double froudeExponent;
                // The microfin groove height to root diameter ratio of 0.04 picks the exponent set
                // for the enhancement factor.
                if (welveVia.ResultsLANBENOR.XHH / rootDiameter >= 0.04)
                {
                    areaExponent = 1.4;
                    froudeExponent = -0.08;
                }
                else
                {
                    areaExponent = 2;
                    froudeExponent = -0.26;
                }
                // This Froude number uses the squared mass flux over the density field, divided by
                // g times the root diameter.
                double froude = Math.Pow(massFlux / welveVia.ResultsLANBENOR.Helpers.VaporDensity, 2) / (gravity * rootDiameter);
                // This Bond-type group relates gravity to surface tension over the groove spacing,
                // using the groove count NG.
                double bond = gravity * welveVia.ResultsLANBENOR.Helpers.LiquidDensity * welveVia.ResultsLANBENOR.XHH * Math.PI * rootDiameter / (8 * welveVia.ResultsLANBENOR.Helpers.SurfaceTension * welveVia.ResultsLANBENOR.NG);
                // The first factor is the wetted-perimeter increase from NG grooves of height XHH
                // and angle GAM, divided by cos(BET). It is raised to the exponent chosen above.
                double enhancement = Math.Pow((2 * welveVia.ResultsLANBENOR.XHH * welveVia.ResultsLANBENOR.NG * (1 - Math.Sin(welveVia.ResultsLANBENOR.GAM / 2)) / (Math.PI * rootDiameter * Math.Cos(welveVia.ResultsLANBENOR.GAM / 2)) + 1) / Math.Cos(welveVia.ResultsLANBENOR.BET), areaExponent) * Math.Pow(bond * froude, froudeExponent);
                welveVia.ResultsLANBENOR.ALFAC = welveVia.ResultsLANBENOR.ALFAC * enhancement;
            }
            // For the refrigerant named by this table entry, every earlier result is replaced by a
            // separate correlation. Quality is held within 0.01–0.99 for it.
            if (welveVia.ResultsLANBENOR.NAMGAS == StringTable.c6ef523d98b82b457ad9a53aa1d71d33a(1260))
            {
                // The clamp keeps both (1 - x) and x away from zero for the power terms in this
                // correlation.
                if (quality < 0.01)
                {
                    quality = 0.01;
                }
                if (quality > 0.99)
                {
                    quality = 0.99;
                }
                // Only the liquid fraction of the flow enters this Reynolds number.
                double liquidReynolds = massFlux * (1 - quality) * welveVia.ResultsLANBENOR.TDI / welveVia.ResultsLANBENOR.Helpers.VaporEnthalpy;
                prandtl = welveVia.ResultsLANBENOR.Helpers.VaporViscosity * welveVia.ResultsLANBENOR.Helpers.VaporEnthalpy / welveVia.ResultsLANBENOR.Helpers.VaporSpecificHeat;
                // The replacement drops the microfin and mixture adjustments made above. Only the
                // global factors on the last line are applied after it.
                welveVia.ResultsLANBENOR.ALFAC = 0.021 * Math.Pow(liquidReynolds, 0.8) * Math.Pow(prandtl, 0.43) * welveVia.ResultsLANBENOR.Helpers.VaporSpecificHeat / welveVia.ResultsLANBENOR.TDI * Math.Pow(1 + quality * (welveVia.ResultsLANBENOR.Helpers.LiquidDensity / welveVia.ResultsLANBENOR.Helpers.VaporDensity - 1), 0.5);
            }
            // Every branch ends with the same global correction factors applied.
            welveVia.ResultsLANBENOR.ALFAC = welveVia.ResultsLANBENOR.ALFAC * welveVia.ResultsLANBENOR.RCON * welveVia.ResultsLANBENOR.KCR_CD_CD * welveVia.ResultsLANBENOR.KCT_CD_CD;
        }
        /// <summary>
        /// Single-phase vapour coefficient ALFAS at a given temperature and pressure. It looks up
        /// the state, applies a Dittus-Boelter form with a Prandtl exponent of 0.33, then
        /// multiplies by COEFTR for microfin tubes and by the hot-gas correction factors.
        /// </summary>
        private void ComputeHotGasCoefficient(double massFlow, double temperature, double pressure, out int status, out string message)
        {
            double statePressure = pressure;
            double stateTemperature = temperature - welveVia.ResultsLANBENOR.absoluteZero;
            int stateMode = 1;
            double stateDensity = 0;
            double stateEnthalpy = 0;
            welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateDensity, ref stateEnthalpy, out status, out message);
            // Round-tube Reynolds form 4·ṁ/(π·D·value). For example, massFlow 0.01, TDI 0.008 and
            // a value of 1.2e-5 give about 132 600.
            double reynolds = 4 * massFlow / (Math.PI * welveVia.ResultsLANBENOR.TDI * welveVia.ResultsLANBENOR.Helpers.ScaledConductivity);
            double prandtl = welveVia.ResultsLANBENOR.Helpers.ScaledDensity * welveVia.ResultsLANBENOR.Helpers.ScaledConductivity / welveVia.ResultsLANBENOR.Helpers.ScaledViscosity;
            // The coefficient uses the Helpers fields from the lookup just above, so the lookup
            // has to come first.
            welveVia.ResultsLANBENOR.ALFAS = 0.023 * Math.Pow(reynolds, 0.8) * Math.Pow(prandtl, 0.33) * welveVia.ResultsLANBENOR.Helpers.ScaledViscosity / welveVia.ResultsLANBENOR.TDI;
            if (welveVia.ResultsLANBENOR.IMICRO == 1)
            {
                welveVia.ResultsLANBENOR.ALFAS = welveVia.ResultsLANBENOR.ALFAS * welveVia.ResultsLANBENOR.COEFTR;
            }
            // RCON and both hot-gas factors multiply the result, after COEFTR when IMICRO is 1.
            welveVia.ResultsLANBENOR.ALFAS = welveVia.ResultsLANBENOR.ALFAS * welveVia.ResultsLANBENOR.RCON * welveVia.ResultsLANBENOR.KCR_CD_HG * welveVia.ResultsLANBENOR.KCT_CD_HG;
        }
        /// <summary>
        /// Computes two vapour coefficients for one segment. ALFAS is a Dittus-Boelter value at the
        /// mean state. ALFAG comes from a friction-based correlation averaged over wall and bulk
        /// properties, with the wall temperature iterated. ALFA0, ALFA1 and ALFAG stay in the
        /// shared results between calls, so each segment starts from the previous one's values. A
        /// non-finite ALFAG sets status -1 and the table message.
        /// </summary>
        private void ComputeGasSideCoefficients(int segment, double massFlow, double heatFlow, double area, double inletTemperature, double outletTemperature, double inletPressure, double outletPressure, out int status, out string message)
        {
            double stateTemperature = inletTemperature - welveVia.ResultsLANBENOR.absoluteZero;
            double statePressure = inletPressure;
            int stateMode = 1;
            double stateDensity = 0;
            double stateEnthalpy = 0;
            welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateDensity, ref stateEnthalpy, out status, out message);
            // The mean state is the arithmetic average of inlet and outlet, not a log mean.
            double meanTemperature = (inletTemperature + outletTemperature) / 2;
            double meanPressure = (inletPressure + outletPressure) / 2;
            stateTemperature = meanTemperature - welveVia.ResultsLANBENOR.absoluteZero;
            statePressure = meanPressure;
            stateMode = 1;
            stateDensity = 0;
            stateEnthalpy = 0;
            welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateDensity, ref stateEnthalpy, out status, out message);
            double bulkConductivity = welveVia.ResultsLANBENOR.Helpers.ScaledConductivity;
            double bulkDensity = welveVia.ResultsLANBENOR.Helpers.ScaledDensity;
            double bulkViscosity = welveVia.ResultsLANBENOR.Helpers.ScaledViscosity;
            // bulkReynolds keeps this bulk value for the friction factor inside the loop, where
            // the wall value is computed separately each pass.
            double reynolds = 4 * massFlow / (Math.PI * welveVia.ResultsLANBENOR.TDI * bulkConductivity);
            double bulkReynolds = reynolds;
            double bulkPrandtl = bulkDensity * bulkConductivity / bulkViscosity;
            welveVia.ResultsLANBENOR.ALFAS = 0.023 * Math.Pow(reynolds, 0.8) * Math.Pow(bulkPrandtl, 0.33) * welveVia.ResultsLANBENOR.Helpers.ScaledViscosity / welveVia.ResultsLANBENOR.TDI;
            // ALFAG is 0 only before the first call after it is cleared. In that case the
            // iteration is seeded from the Dittus-Boelter value. Later calls start from the
            // previous segment's ALFA0 and ALFA1.
            if (welveVia.ResultsLANBENOR.ALFAG == 0)
            {
                // On the first call ALFA1 equals ALFAS, so the first relative change compares
                // ALFAG with the Dittus-Boelter value.
                welveVia.ResultsLANBENOR.ALFA0 = welveVia.ResultsLANBENOR.ALFAS;
                welveVia.ResultsLANBENOR.ALFA1 = welveVia.ResultsLANBENOR.ALFA0;
            }
            double relativeChange = 1;
            // The wall-temperature loop re-evaluates properties at the wall. It stops when ALFAG
            // changes by less than 1 % between passes.
            while (relativeChange > 0.01)
            {
                double wallTemperature = 0;
                // For example, with a mean gas temperature of 80, a heat of 500 W, ALFA0 = 100 and
                // an area of 0.5, the wall estimate is 80 - 10 = 70.
                if (heatFlow < 0)
                {
                    // The sign of the heat flow decides whether the wall sits above or below the
                    // mean gas temperature.
                    wallTemperature = meanTemperature + heatFlow / (welveVia.ResultsLANBENOR.ALFA0 * area);
                }
                else
                {
                    wallTemperature = meanTemperature - heatFlow / (welveVia.ResultsLANBENOR.ALFA0 * area);
                }
                stateTemperature = wallTemperature - welveVia.ResultsLANBENOR.absoluteZero;
                statePressure = meanPressure;
                stateMode = 1;
                stateDensity = 0;
                stateEnthalpy = 0;
                welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateDensity, ref stateEnthalpy, out status, out message);
                // A lookup failure at the wall state ends the method early. ALFAS then has no
                // correction factors applied, and ALFAG keeps its last value.
                if (message != "")
                {
                    return;
                }
                double wallConductivity = welveVia.ResultsLANBENOR.Helpers.ScaledConductivity;
                double wallDensity = welveVia.ResultsLANBENOR.Helpers.ScaledDensity;
                double wallViscosity = welveVia.ResultsLANBENOR.Helpers.ScaledViscosity;
                double wallReynolds = 4 * massFlow / (Math.PI * welveVia.ResultsLANBENOR.TDI * wallConductivity);
                double wallPrandtl = wallDensity * wallConductivity / wallViscosity;
                // The friction factor is computed once at wall conditions and once at bulk
                // conditions, and the two Nusselt numbers are averaged. The (Re - 1000) term makes
                // Nusselt negative below Re = 1000.
                double wallFriction = Math.Pow(0.79 * Math.Log(wallReynolds) - 1.64, -2);
                double bulkFriction = Math.Pow(0.79 * Math.Log(bulkReynolds) - 1.64, -2);
                // The two Nusselt numbers differ only in the friction, Reynolds and Prandtl values
                // they use.
                double wallNusselt = wallFriction / 8 * (wallReynolds - 1000) * wallPrandtl / (12.7 * Math.Pow(wallFriction / 8, 0.5) * (Math.Pow(wallPrandtl, 0.667) - 1) + 1.07);
                double bulkNusselt = bulkFriction / 8 * (bulkReynolds - 1000) * bulkPrandtl / (12.7 * Math.Pow(bulkFriction / 8, 0.5) * (Math.Pow(bulkPrandtl, 0.667) - 1) + 1.07);
                // bulkViscosity appears as both divisor and factor and cancels, so the result is
                // the mean Nusselt number times wallViscosity over TDI.
                welveVia.ResultsLANBENOR.ALFAG = (wallNusselt + bulkNusselt) / 2 * wallViscosity / bulkViscosity / welveVia.ResultsLANBENOR.TDI * bulkViscosity;
                if (double.IsInfinity(welveVia.ResultsLANBENOR.ALFAG) || double.IsNaN(welveVia.ResultsLANBENOR.ALFAG))
                {
                    message = StringTable.c6ef523d98b82b457ad9a53aa1d71d33a(1278);
                    status = -1;
                    return;
                }
                // The change is measured against ALFA1, the previous pass's ALFAG, before ALFA1 is
                // overwritten two lines below.
                relativeChange = Math.Abs(welveVia.ResultsLANBENOR.ALFAG / welveVia.ResultsLANBENOR.ALFA1 - 1);
                // The next wall estimate uses the average of the new and the previous coefficient.
                // This damps oscillation between passes.
                welveVia.ResultsLANBENOR.ALFA0 = (welveVia.ResultsLANBENOR.ALFAG + welveVia.ResultsLANBENOR.ALFA1) / 2;
                welveVia.ResultsLANBENOR.ALFA1 = welveVia.ResultsLANBENOR.ALFAG;
            }
            // COEFTR is applied after the loop converges, so the wall iteration runs on
            // smooth-tube values.
            if (welveVia.ResultsLANBENOR.IMICRO == 1)
            {
                welveVia.ResultsLANBENOR.ALFAS = welveVia.ResultsLANBENOR.ALFAS * welveVia.ResultsLANBENOR.COEFTR;
                welveVia.ResultsLANBENOR.ALFAG = welveVia.ResultsLANBENOR.ALFAG * welveVia.ResultsLANBENOR.COEFTR;
            }
            // Both vapour coefficients are reduced by a fixed factor of 0.75. They are also
            // multiplied by the hot-gas correction factors.
            welveVia.ResultsLANBENOR.ALFAS = welveVia.ResultsLANBENOR.ALFAS * welveVia.ResultsLANBENOR.RCON * 0.75 * welveVia.ResultsLANBENOR.KCR_CD_HG * welveVia.ResultsLANBENOR.KCT_CD_HG;
            welveVia.ResultsLANBENOR.ALFAG = welveVia.ResultsLANBENOR.ALFAG * welveVia.ResultsLANBENOR.RCON * 0.75 * welveVia.ResultsLANBENOR.KCR_CD_HG * welveVia.ResultsLANBENOR.KCT_CD_HG;
        }
        /// <summary>
        /// Liquid coefficient ALFASOT at a given temperature. The pressure is passed as 0, so only
        /// the temperature defines the state. RCON is applied, and COEFTR when IMICRO is 1.
        /// </summary>
        private void ComputeSubcooledCoefficient(double massFlow, double temperature, out int status, out string message)
        {
            double statePressure = 0;
            double stateTemperature = temperature - welveVia.ResultsLANBENOR.absoluteZero;
            double stateDensity = 0;
            double stateEnthalpy = 0;
            int stateMode = 1;
            welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateDensity, ref stateEnthalpy, out status, out message);
            // Reynolds is formed with the VaporEnthalpy field in the viscosity position. The
            // Prandtl number and the final conductivity term use the same field set.
            double reynolds = 4 * massFlow / (Math.PI * welveVia.ResultsLANBENOR.TDI * welveVia.ResultsLANBENOR.Helpers.VaporEnthalpy);
            double prandtl = welveVia.ResultsLANBENOR.Helpers.VaporViscosity * welveVia.ResultsLANBENOR.Helpers.VaporEnthalpy / welveVia.ResultsLANBENOR.Helpers.VaporSpecificHeat;
            welveVia.ResultsLANBENOR.ALFASOT = 0.023 * Math.Pow(reynolds, 0.8) * Math.Pow(prandtl, 0.33) * welveVia.ResultsLANBENOR.Helpers.VaporSpecificHeat / welveVia.ResultsLANBENOR.TDI;
            if (welveVia.ResultsLANBENOR.IMICRO == 1)
            {
                welveVia.ResultsLANBENOR.ALFASOT = welveVia.ResultsLANBENOR.ALFASOT * welveVia.ResultsLANBENOR.COEFTR;
            }
            // Unlike the vapour coefficients, no hot-gas or condensing correction factors are
            // applied here.
            welveVia.ResultsLANBENOR.ALFASOT = welveVia.ResultsLANBENOR.ALFASOT * welveVia.ResultsLANBENOR.RCON;
        }
        /// <summary>
        /// Two-phase pressure drop and refrigerant charge for one segment. The friction gradient at
        /// the mean quality is multiplied by the equivalent length and RDP, and a momentum term
        /// between inlet and outlet quality is added. The charge comes from the void fraction
        /// returned with the gradient.
        /// </summary>
        private void ComputeTwoPhasePressureDrop(double massFlux, double inletQuality, double outletQuality, double area, out double pressureDrop, out double charge)
        {
            // The mean quality is floored at 0.001. At zero quality, the friction correlation's
            // x^0.78 and x^0.6978 terms would go to zero and the drift-flux void fraction would
            // collapse.
            double meanQuality = (inletQuality + outletQuality) / 2;
            if (meanQuality < 0.001)
            {
                meanQuality = 0.001;
            }
            // area/(π·TDI) is the straight tube length of the segment, and RMAGC stretches it to
            // include bends. For example, 0.05 m² at TDI 0.008 gives 1.99 m before RMAGC.
            double length = area / (Math.PI * welveVia.ResultsLANBENOR.TDI) * welveVia.ResultsLANBENOR.RMAGC;
            double voidFraction = 0;
            double frictionGradient = 0;
            // The Helpers fields are passed by position, so VaporEnthalpy lands in the parameter
            // named liquidViscosity and LiquidViscosity in the one named vaporViscosity.
            ComputeFrictionGradient(meanQuality, ref voidFraction, massFlux, welveVia.ResultsLANBENOR.TDI, ref frictionGradient, welveVia.ResultsLANBENOR.Helpers.LiquidDensity, welveVia.ResultsLANBENOR.Helpers.VaporDensity, welveVia.ResultsLANBENOR.Helpers.VaporEnthalpy, welveVia.ResultsLANBENOR.Helpers.LiquidViscosity, welveVia.ResultsLANBENOR.Helpers.SurfaceTension);
            double frictionDrop = frictionGradient * length;
            double alpha = voidFraction;
            // The charge is the void-weighted density times the bore area times the equivalent
            // length.
            charge = (alpha * welveVia.ResultsLANBENOR.Helpers.VaporDensity + (1 - alpha) * welveVia.ResultsLANBENOR.Helpers.LiquidDensity) * (Math.PI * Math.Pow(welveVia.ResultsLANBENOR.TDI, 2) / 4) * length;
            double momentumDrop = 0;
            // A segment going from almost all vapour to almost all liquid gets no momentum term.
            if (inletQuality > 0.99 && outletQuality < 0.01)
            {
                momentumDrop = 0;
            }
            else
            {
                momentumDrop = ComputeMomentumPressureDrop(inletQuality, outletQuality, massFlux, welveVia.ResultsLANBENOR.Helpers.LiquidDensity, welveVia.ResultsLANBENOR.Helpers.VaporDensity, welveVia.ResultsLANBENOR.Helpers.SurfaceTension, welveVia.ResultsLANBENOR.TDI);
            }
            // Only the frictional part is scaled by RDP, and only the momentum part by the
            // condensing correction factors.
            pressureDrop = welveVia.ResultsLANBENOR.RDP * frictionDrop + momentumDrop * welveVia.ResultsLANBENOR.KPR_CD_CD * welveVia.ResultsLANBENOR.KPT_CD_CD;
        }
        /// <summary>
        /// Two-phase frictional gradient and void fraction at one quality. The gradient is the
        /// liquid-only gradient times the square of a multiplier built from the density, viscosity,
        /// Froude and Weber groups. When the dimensionless vapour velocity reaches 2.5, a second
        /// multiplier form replaces the first. The void fraction uses a drift-flux form.
        /// </summary>
        private void ComputeFrictionGradient(double quality, ref double voidFraction, double massFlux, double diameter, ref double frictionGradient, double liquidDensity, double vaporDensity, double liquidViscosity, double vaporViscosity, double surfaceTension)
        {
            // Quality exactly 1 is nudged below 1 so that (1 - x) terms stay nonzero.
            if (quality == 1)
            {
                quality = quality - 0.00000001;
            }
            // Both Reynolds numbers use the full mass flux, as if the whole flow were liquid or
            // vapour.
            double liquidReynolds = massFlux * diameter / liquidViscosity;
            double vaporReynolds = massFlux * diameter / vaporViscosity;
            double vaporFriction;
            // Both laminar and turbulent branches give a Fanning factor, switching at Re = 2000.
            if (vaporReynolds < 2000)
            {
                // These are Fanning factors. Re = 1000 gives 0.016, and Re = 10 000 gives
                // 0.079·0.1 = 0.0079.
                vaporFriction = 16 / vaporReynolds;
            }
            else
            {
                vaporFriction = 0.079 * Math.Pow(vaporReynolds, -0.25);
            }
            double liquidFriction;
            if (liquidReynolds < 2000)
            {
                liquidFriction = 16 / liquidReynolds;
            }
            else
            {
                liquidFriction = 0.079 * Math.Pow(liquidReynolds, -0.25);
            }

            // For microfin tubes the single-phase factors are floored at a rough-tube value
            // derived from groove height and helix angle.
            if (welveVia.ResultsLANBENOR.IMICRO == 1)
            {
                double tubeDiameter = diameter;
                // The equivalent roughness grows with the groove height ratio and falls as the
                // helix angle BET rises.
                double roughness = tubeDiameter * 0.18 * (welveVia.ResultsLANBENOR.XHH / (tubeDiameter - welveVia.ResultsLANBENOR.XHH)) / (0.1 + Math.Cos(welveVia.ResultsLANBENOR.BET));
                // The rough-tube expression gives a Darcy factor, and the division by 4 turns it
                // into a Fanning factor comparable with the values above.
                double minimumFriction = Math.Pow(1.74 - 2 * Math.Log10(2 * roughness / tubeDiameter), -2) / 4;
                if (liquidFriction < minimumFriction)
                {
                    liquidFriction = minimumFriction;
                }
                if (vaporFriction < minimumFriction)
                {
                    vaporFriction = minimumFriction;
                }
            }

            // 2·f·G²/(D·ρ) is the Fanning-based gradient for the whole flow as liquid.
            double liquidOnlyGradient = 2 * liquidFriction * Math.Pow(massFlux, 2) / (diameter * liquidDensity);
            // The drift velocity scales with (σ·g·Δρ/ρl²)^0.25 and vanishes at x = 1.
            double driftVelocity = 1.18 * Math.Pow(surfaceTension * 9.81 * (liquidDensity - vaporDensity) / Math.Pow(liquidDensity, 2), 0.25) * (1 - quality);
            double distribution = 1 + 0.2 * (1 - quality) * Math.Pow(9.81 * diameter * Math.Pow(liquidDensity, 2) / Math.Pow(massFlux, 2), 0.25);
            // The void fraction divides by massFlux, so a zero mass flux gives NaN or infinity
            // here.
            voidFraction = quality * liquidDensity / (distribution * (quality * liquidDensity + (1 - quality) * vaporDensity) + vaporDensity * liquidDensity * driftVelocity / massFlux);
            // Homogeneous density. For example, x = 0.5, ρl = 1100 and ρv = 50 give 1/(0.000455 +
            // 0.01) ≈ 95.6.
            double homogeneousDensity = 1 / ((1 - quality) / liquidDensity + quality / vaporDensity);
            double weber = Math.Pow(massFlux, 2) * diameter / (homogeneousDensity * surfaceTension);
            double froude = Math.Pow(massFlux, 2) / (9.81 * diameter * Math.Pow(homogeneousDensity, 2));
            double propertyTerm = Math.Pow(liquidDensity / vaporDensity, 0.91) * Math.Pow(vaporViscosity / liquidViscosity, 0.19) * Math.Pow(1 - vaporViscosity / liquidViscosity, 0.7);
            double qualityTerm = Math.Pow(quality, 0.78) * Math.Pow(1 - quality, 0.224);
            // The first two terms are the liquid and vapour single-phase shares. The third term
            // carries the quality, property, Froude and Weber corrections.
            double multiplier = Math.Pow(Math.Pow(1 - quality, 2) + Math.Pow(quality, 2) * (liquidDensity * vaporFriction) / (vaporDensity * liquidFriction) + 3.23 * qualityTerm * propertyTerm / (Math.Pow(froude, 0.045) * Math.Pow(weber, 0.035)), 0.5);
            frictionGradient = liquidOnlyGradient * Math.Pow(multiplier, 2);
            // When the dimensionless vapour velocity is 2.5 or more, the alternate multiplier set
            // replaces the first result.
            if (quality * massFlux / Math.Pow(9.81 * diameter * vaporDensity * (liquidDensity - vaporDensity), 0.5) >= 2.5)
            {
                homogeneousDensity = 1 / ((1 - quality) / liquidDensity + quality / vaporDensity);
                weber = Math.Pow(massFlux, 2) * diameter / (homogeneousDensity * surfaceTension);
                froude = Math.Pow(massFlux, 2) / (9.81 * diameter * Math.Pow(homogeneousDensity, 2));
                // The high-velocity form uses its own exponents, drops the Froude term and keeps
                // only a Weber power of 0.1458.
                propertyTerm = Math.Pow(liquidDensity / vaporDensity, 0.3278) * Math.Pow(vaporViscosity / liquidViscosity, -1.181) * Math.Pow(1 - vaporViscosity / liquidViscosity, 3.477);
                qualityTerm = Math.Pow(quality, 0.6978);
                multiplier = Math.Pow(Math.Pow(1 - quality, 2) + Math.Pow(quality, 2) * (liquidDensity * vaporFriction) / (vaporDensity * liquidFriction) + 1.262 * qualityTerm * propertyTerm / Math.Pow(weber, 0.1458), 0.5);
                frictionGradient = liquidOnlyGradient * Math.Pow(multiplier, 2);
            }
        }
        /// <summary>
        /// Momentum pressure change between inlet and outlet quality: G² times the outlet
        /// momentum-flux terms minus the inlet ones. A falling quality along a condensing segment
        /// can make the result negative, which is a pressure recovery.
        /// </summary>
        private double ComputeMomentumPressureDrop(double inletQuality, double outletQuality, double massFlux, double liquidDensity, double vaporDensity, double surfaceTension, double diameter)
        {
            double driftVelocity = 1.18 * Math.Pow(surfaceTension * 9.81 * (liquidDensity - vaporDensity) / Math.Pow(liquidDensity, 2), 0.25) * (1 - inletQuality);
            double distribution = 1 + 0.2 * (1 - inletQuality) * Math.Pow(9.81 * diameter * Math.Pow(liquidDensity, 2) / Math.Pow(massFlux, 2), 0.25);
            // The void fractions use the same drift-flux form as ComputeFrictionGradient,
            // evaluated once at each end.
            double inletVoid = inletQuality * liquidDensity / (distribution * (inletQuality * liquidDensity + (1 - inletQuality) * vaporDensity) + vaporDensity * liquidDensity * driftVelocity / massFlux);
            driftVelocity = 1.18 * Math.Pow(surfaceTension * 9.81 * (liquidDensity - vaporDensity) / Math.Pow(liquidDensity, 2), 0.25) * (1 - outletQuality);
            distribution = 1 + 0.2 * (1 - outletQuality) * Math.Pow(9.81 * diameter * Math.Pow(liquidDensity, 2) / Math.Pow(massFlux, 2), 0.25);
            double outletVoid = outletQuality * liquidDensity / (distribution * (outletQuality * liquidDensity + (1 - outletQuality) * vaporDensity) + vaporDensity * liquidDensity * driftVelocity / massFlux);
            // Near-pure liquid or vapour ends have their void fraction forced to exactly 0 or 1.
            // The branches below then drop the term that would divide by zero.
            if (inletQuality < 0.0001)
            {
                // The forced values line up with the guards below. Void 0 drops the vapour term
                // and void 1 drops the liquid term, so neither divides by zero.
                inletVoid = 0;
            }
            if (outletQuality < 0.0001)
            {
                outletVoid = 0;
            }
            if (inletQuality > 0.9999)
            {
                inletVoid = 1;
            }
            if (outletQuality > 0.9999)
            {
                outletVoid = 1;
            }

            // Equal inlet and outlet qualities give matching terms of opposite sign, so the result
            // is 0.
            double outletVaporTerm;
            if (outletVoid != 0)
            {
                outletVaporTerm = Math.Pow(outletQuality, 2) / (vaporDensity * outletVoid);
            }
            else
            {
                outletVaporTerm = 0;
            }
            double outletLiquidTerm;
            if (outletVoid != 1)
            {
                outletLiquidTerm = Math.Pow(1 - outletQuality, 2) / (liquidDensity * (1 - outletVoid));
            }
            else
            {
                outletLiquidTerm = 0;
            }
            double inletVaporTerm;
            if (inletVoid != 0)
            {
                inletVaporTerm = -(Math.Pow(inletQuality, 2) / (vaporDensity * inletVoid));
            }
            else
            {
                inletVaporTerm = 0;
            }
            double inletLiquidTerm;
            if (inletVoid != 1)
            {
                inletLiquidTerm = -(Math.Pow(1 - inletQuality, 2) / (liquidDensity * (1 - inletVoid)));
            }
            else
            {
                inletLiquidTerm = 0;
            }
            // Inlet terms were negated when built, so the sum is outlet minus inlet.
            return Math.Pow(massFlux, 2) * (outletVaporTerm + outletLiquidTerm + inletVaporTerm + inletLiquidTerm);
        }
        /// <summary>
        /// Single-phase vapour pressure drop and charge for one segment, at the given mean
        /// temperature and pressure. It uses a Darcy friction factor, the microfin multiplier, RDP
        /// and the hot-gas pressure factors over the equivalent length.
        /// </summary>
        private void ComputeVaporPressureDrop(double massFlow, double area, double temperature, double pressure, out double pressureDrop, out double charge, out int status, out string message)
        {
            double stateTemperature = temperature - welveVia.ResultsLANBENOR.absoluteZero;
            double statePressure = pressure;
            int stateMode = 1;
            double stateDensity = 0;
            double stateEnthalpy = 0;
            welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateDensity, ref stateEnthalpy, out status, out message);
            double length = area / (Math.PI * welveVia.ResultsLANBENOR.TDI) * welveVia.ResultsLANBENOR.RMAGC;
            double flowArea = Math.PI * Math.Pow(welveVia.ResultsLANBENOR.TDI, 2) / 4;
            double reynolds = massFlow / (flowArea * welveVia.ResultsLANBENOR.Helpers.ScaledConductivity);
            // These are Darcy factors (64/Re in laminar flow), so the drop below is f·ρ·v²/2·L/D.
            // For example, Re = 10 000 gives 0.0316 and Re = 200 000 gives about 0.0160.
            double friction = 0.3164 / Math.Pow(reynolds, 0.25);
            // The Blasius factor applies between Re 2000 and 100 000. Below 2000 it is the laminar
            // 64/Re, above 100 000 the 0.184·Re^-0.2 fit.
            if (reynolds < 2000)
            {
                friction = 64 / reynolds;
            }
            if (reynolds > 100000)
            {
                friction = 0.184 * Math.Pow(reynolds, -0.2);
            }
            // Velocity uses the density from this method's lookup, so the lookup must stay before
            // it.
            double velocity = massFlow / (flowArea * stateDensity);
            if (welveVia.ResultsLANBENOR.IMICRO == 1)
            {
                friction = welveVia.ResultsLANBENOR.COEFTR * friction;
            }
            // Only the vapour drop carries the hot-gas correction factors. The liquid drop below
            // does not.
            pressureDrop = welveVia.ResultsLANBENOR.RDP * friction * Math.Pow(velocity, 2) * stateDensity / 2 * length / welveVia.ResultsLANBENOR.TDI * welveVia.ResultsLANBENOR.KPR_CD_HG * welveVia.ResultsLANBENOR.KPT_CD_HG;
            // The vapour charge is the density times the bore area times the equivalent length.
            // The caller collects it into CHARGEEL.
            charge = stateDensity * (Math.PI * Math.Pow(welveVia.ResultsLANBENOR.TDI, 2) / 4) * length;
        }
        /// <summary>
        /// Single-phase liquid pressure drop and charge for one segment. The friction rules match
        /// the vapour routine, but the density comes from the LiquidDensity field and no hot-gas
        /// factors are applied. The lookup is done at temperature only, with pressure 0.
        /// </summary>
        private void ComputeLiquidPressureDrop(double massFlow, double area, double temperature, out double pressureDrop, out double charge, out int status, out string message)
        {
            double stateTemperature = temperature - welveVia.ResultsLANBENOR.absoluteZero;
            double statePressure = 0;
            int stateMode = 1;
            double stateDensity = 0;
            double stateEnthalpy = 0;
            welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateDensity, ref stateEnthalpy, out status, out message);
            double length = area / (Math.PI * welveVia.ResultsLANBENOR.TDI) * welveVia.ResultsLANBENOR.RMAGC;
            double flowArea = Math.PI * Math.Pow(welveVia.ResultsLANBENOR.TDI, 2) / 4;
            // The same Reynolds thresholds of 2000 and 100 000 as the vapour routine select the
            // friction form below.
            double reynolds = massFlow / (flowArea * welveVia.ResultsLANBENOR.Helpers.VaporEnthalpy);
            double friction = 0.3164 / Math.Pow(reynolds, 0.25);
            if (reynolds < 2000)
            {
                friction = 64 / reynolds;
            }
            if (reynolds > 100000)
            {
                friction = 0.184 * Math.Pow(reynolds, -0.2);
            }
            double velocity = massFlow / (flowArea * welveVia.ResultsLANBENOR.Helpers.LiquidDensity);
            if (welveVia.ResultsLANBENOR.IMICRO == 1)
            {
                friction = welveVia.ResultsLANBENOR.COEFTR * friction;
            }
            // RDP scales the drop, as in the vapour routine, but no KPR or KPT factors are used
            // here.
            pressureDrop = welveVia.ResultsLANBENOR.RDP * friction * Math.Pow(velocity, 2) * welveVia.ResultsLANBENOR.Helpers.LiquidDensity / 2 * length / welveVia.ResultsLANBENOR.TDI;
            charge = welveVia.ResultsLANBENOR.Helpers.LiquidDensity * (Math.PI * Math.Pow(welveVia.ResultsLANBENOR.TDI, 2) / 4) * length;
        }
        /// <summary>
        /// Prepares the shared results and runs a single circuit solve without iteration. It resets
        /// outputs, loads the refrigerant table, completes the humidity inputs (50 % RH when none
        /// is given), derives air density, air flows, geometry ratios and equivalent length, then
        /// calls SolveCircuit once. status and message come from the last lookup or from the
        /// circuit solve.
        /// </summary>
        internal void PrepareInputs(ref int status, ref string message)
        {
            welveVia.ResultsLANBENOR.TH_LAT_DB = 0;
            welveVia.ResultsLANBENOR.TH_TOT_PW = 0;
            welveVia.ResultsLANBENOR.TH_TLIQ = 0;
            welveVia.ResultsLANBENOR.TH_CDPD_TOT = 0;
            welveVia.ResultsLANBENOR.TH_ST_SC = 0;
            welveVia.ResultsLANBENOR.TH_DTS = 0;
            welveVia.ResultsLANBENOR.TH_MAS_F_FL = 0;
            welveVia.ResultsLANBENOR.IALF = 0;
            // XHH is divided by 1000 on every call. Calling this or RunRefrigerantSolver twice
            // without reloading the inputs shrinks it again.
            welveVia.ResultsLANBENOR.XHH /= 1000;
            // IMIX is taken from the refrigerant record and selects the mixture glide term in
            // UpdateAirSideCoefficient.
            welveVia.ResultsLANBENOR.IMIX = welveVia.XML_T_FREON_REFRIG.GetInstance().FindFreon(welveVia.ResultsLANBENOR.NAMGAS).IMIX;
            // A new Helpers object replaces any earlier one, so no property state carries over
            // from a previous solve.
            welveVia.ResultsLANBENOR.Helpers = new RefrigerantHeatExchanger();
            double tableValue;
            // PCR is filled directly through the out argument. A non-empty message ends
            // preparation before any geometry is set.
            welveVia.ResultsLANBENOR.Helpers.LoadRefrigerantTable(welveVia.ResultsLANBENOR.NAMGAS, out welveVia.ResultsLANBENOR.PCR, out tableValue, out message);
            if (message != "")
            {
                return;
            }
            PsychrometricCoil psychro = new PsychrometricCoil();
            if (welveVia.ResultsLANBENOR.TH_A_PB == -999999)
            {
                // With no barometric pressure set, one is derived from TH_REF_SLM.
                welveVia.ResultsLANBENOR.TH_A_PB = psychro.PressureCorrection(welveVia.ResultsLANBENOR.TH_REF_SLM);
            }
            // With no humidity input at all, 50 % relative humidity is assumed.
            if (welveVia.ResultsLANBENOR.TH_EAU_REL == -999999 && welveVia.ResultsLANBENOR.TH_EAU_ABS == -999999 && welveVia.ResultsLANBENOR.TH_EAT_WB == -999999)
            {
                welveVia.ResultsLANBENOR.TH_EAU_REL = 50;
            }
            // The precedence is relative humidity, then absolute humidity, then wet bulb. Each
            // branch fills in the other two humidity fields, so later code can read any of them.
            if (welveVia.ResultsLANBENOR.TH_EAU_REL != -999999 && welveVia.ResultsLANBENOR.TH_EAT_DB != -999999 && welveVia.ResultsLANBENOR.TH_A_PB != -999999)
            {
                double inletVaporPressure = psychro.SaturationPressure(welveVia.ResultsLANBENOR.TH_EAT_DB) * welveVia.ResultsLANBENOR.TH_EAU_REL / 100;
                double inletHumidityRatio = 0.622 * inletVaporPressure / (welveVia.ResultsLANBENOR.TH_A_PB - inletVaporPressure);
                double inletAirEnthalpy = ((0.24 + 0.46 * inletHumidityRatio) * welveVia.ResultsLANBENOR.TH_EAT_DB + inletHumidityRatio * 595) * 4186.8;
                welveVia.ResultsLANBENOR.TH_EAT_WB = psychro.WetBulbFromEnthalpy(inletAirEnthalpy, welveVia.ResultsLANBENOR.TH_A_PB);
                welveVia.ResultsLANBENOR.TH_EAU_ABS = inletHumidityRatio;
            }
            else if (welveVia.ResultsLANBENOR.TH_EAU_ABS != -999999 && welveVia.ResultsLANBENOR.TH_EAT_DB != -999999 && welveVia.ResultsLANBENOR.TH_A_PB != -999999)
            {
                double inletAirEnthalpy = ((0.24 + 0.46 * welveVia.ResultsLANBENOR.TH_EAU_ABS) * welveVia.ResultsLANBENOR.TH_EAT_DB + welveVia.ResultsLANBENOR.TH_EAU_ABS * 595) * 4186.8;
                welveVia.ResultsLANBENOR.TH_EAT_WB = psychro.WetBulbFromEnthalpy(inletAirEnthalpy, welveVia.ResultsLANBENOR.TH_A_PB);
                // The relative humidity derived here is SpecificVolume times 100, rounded to a
                // whole number.
                welveVia.ResultsLANBENOR.TH_EAU_REL = Math.Round(psychro.SpecificVolume(welveVia.ResultsLANBENOR.TH_EAT_DB, welveVia.ResultsLANBENOR.TH_EAT_WB, welveVia.ResultsLANBENOR.TH_A_PB) * 100, 0);
            }
            else if (welveVia.ResultsLANBENOR.TH_EAT_WB != -999999 && welveVia.ResultsLANBENOR.TH_EAT_DB != -999999 && welveVia.ResultsLANBENOR.TH_A_PB != -999999)
            {
                welveVia.ResultsLANBENOR.TH_EAU_ABS = psychro.HumidityRatio(welveVia.ResultsLANBENOR.TH_EAT_DB, welveVia.ResultsLANBENOR.TH_EAT_WB, welveVia.ResultsLANBENOR.TH_A_PB);
                welveVia.ResultsLANBENOR.TH_EAU_REL = Math.Round(psychro.SpecificVolume(welveVia.ResultsLANBENOR.TH_EAT_DB, welveVia.ResultsLANBENOR.TH_EAT_WB, welveVia.ResultsLANBENOR.TH_A_PB) * 100, 0);
            }
            double inletDryAirDensity = psychro.DryAirDensity(welveVia.ResultsLANBENOR.TH_EAT_DB, welveVia.ResultsLANBENOR.TH_EAT_WB, welveVia.ResultsLANBENOR.TH_A_PB);
            psychro.MoistAirDensity(welveVia.ResultsLANBENOR.TH_EAT_DB, welveVia.ResultsLANBENOR.TH_EAT_WB, welveVia.ResultsLANBENOR.TH_A_PB);
            if (welveVia.ResultsLANBENOR.TH_REF_AD_DEN == -999999)
            {
                // The density used for the air flows is the reciprocal of the DryAirDensity
                // result, as in RunSimulation, unless a reference density was given.
                welveVia.ResultsLANBENOR.TH_REF_AD_DEN = 1 / inletDryAirDensity;
            }
            double airTemperature = welveVia.ResultsLANBENOR.TH_EAT_DB;
            double relativeHumidity = welveVia.ResultsLANBENOR.TH_EAU_REL;
            welveVia.ResultsLANBENOR.IFLAG = 0;
            // The air properties are recomputed from TH_EAU_REL, which the humidity branches above
            // have filled in.
            double vaporPressure = psychro.SaturationPressure(airTemperature) * relativeHumidity / 100;
            double humidityRatio = 0.622 * vaporPressure / (welveVia.ResultsLANBENOR.TH_A_PB - vaporPressure);
            double airEnthalpy = ((0.24 + 0.46 * humidityRatio) * airTemperature + humidityRatio * 595) * 4186.8;
            double wetBulb = psychro.WetBulbFromEnthalpy(airEnthalpy, welveVia.ResultsLANBENOR.TH_A_PB);
            // DM_FL and DM_FH are in mm, so AF is in m². For example, 1000 × 500 gives 0.5.
            welveVia.ResultsLANBENOR.AF = welveVia.ResultsLANBENOR.DM_FL / 1000 * welveVia.ResultsLANBENOR.DM_FH / 1000;
            // All tube, pitch and fin dimensions are converted from mm to m. Every later formula
            // expects metres.
            welveVia.ResultsLANBENOR.TDI = welveVia.ResultsLANBENOR.DM_DIA_TB / 1000;
            welveVia.ResultsLANBENOR.TDE = (welveVia.ResultsLANBENOR.DM_DIA_TB + 2 * welveVia.ResultsLANBENOR.DM_SP_TB) / 1000;
            welveVia.ResultsLANBENOR.PL = welveVia.ResultsLANBENOR.DM_PAS_RA / 1000;
            welveVia.ResultsLANBENOR.PT = welveVia.ResultsLANBENOR.DM_PAS_TU / 1000;
            welveVia.ResultsLANBENOR.SPA = welveVia.ResultsLANBENOR.SP_NASTRO / 1000;
            welveVia.ResultsLANBENOR.PAL = welveVia.ResultsLANBENOR.PA / 1000;
            // The equivalent diameter is that of a circle with the same area as one tube pitch
            // cell.
            welveVia.ResultsLANBENOR.DEQ = Math.Pow(4 * welveVia.ResultsLANBENOR.PL * welveVia.ResultsLANBENOR.PT / Math.PI, 0.5);
            // The precedence is velocity, then mass flow, then volume flow, and each branch fills
            // in the other two. For example, 2.5 m/s over 0.5 m² at 1.2 gives 1.5 kg/s and 4500
            // m³/h.
            if (welveVia.ResultsLANBENOR.TH_AIR_SPD != -999999)
            {
                welveVia.ResultsLANBENOR.TH_MAS_MA_FL = welveVia.ResultsLANBENOR.TH_AIR_SPD * welveVia.ResultsLANBENOR.AF * welveVia.ResultsLANBENOR.TH_REF_AD_DEN;
                welveVia.ResultsLANBENOR.TH_VOL_A_FL = welveVia.ResultsLANBENOR.TH_AIR_SPD * welveVia.ResultsLANBENOR.AF * 3600;
            }
            else if (welveVia.ResultsLANBENOR.TH_MAS_MA_FL != -999999)
            {
                welveVia.ResultsLANBENOR.TH_VOL_A_FL = welveVia.ResultsLANBENOR.TH_MAS_MA_FL * 3600 / welveVia.ResultsLANBENOR.TH_REF_AD_DEN;
                welveVia.ResultsLANBENOR.TH_AIR_SPD = welveVia.ResultsLANBENOR.TH_VOL_A_FL / 3600 / welveVia.ResultsLANBENOR.AF;
            }
            else if (welveVia.ResultsLANBENOR.TH_VOL_A_FL != -999999)
            {
                welveVia.ResultsLANBENOR.TH_MAS_MA_FL = welveVia.ResultsLANBENOR.TH_VOL_A_FL / 3600 * welveVia.ResultsLANBENOR.TH_REF_AD_DEN;
                welveVia.ResultsLANBENOR.TH_AIR_SPD = welveVia.ResultsLANBENOR.TH_VOL_A_FL / 3600 / welveVia.ResultsLANBENOR.AF;
            }
            double airSpecificHeat = psychro.HumidAirSpecificHeat(airTemperature, wetBulb, welveVia.ResultsLANBENOR.TH_A_PB);
            double airDensity = psychro.DryAirDensity(airTemperature, wetBulb, welveVia.ResultsLANBENOR.TH_A_PB);
            // Dividing by (airTemperature - absoluteZero) expresses the density per unit of
            // absolute temperature.
            double densityRatio = airDensity / (-welveVia.ResultsLANBENOR.absoluteZero + airTemperature);
            double moistDensityRatio = psychro.MoistAirDensity(airTemperature, wetBulb, welveVia.ResultsLANBENOR.TH_A_PB) / (-welveVia.ResultsLANBENOR.absoluteZero + airTemperature);
            if (welveVia.ResultsLANBENOR.GEOM == 5 || welveVia.ResultsLANBENOR.GEOM == 6)
            {
                welveVia.ResultsLANBENOR.RA1 = welveVia.ResultsLANBENOR.TDE / welveVia.ResultsLANBENOR.TDI;
                welveVia.ResultsLANBENOR.RA2 = 0;
            }
            else
            {
                // RA1 is the total outside area per unit inside area, fins included. RA2 is the
                // fin part alone. Flat geometries 5 and 6 have no fins.
                welveVia.ResultsLANBENOR.RA1 = (2 * (welveVia.ResultsLANBENOR.PL * welveVia.ResultsLANBENOR.PT - Math.PI / 4 * Math.Pow(welveVia.ResultsLANBENOR.TDE, 2)) + (welveVia.ResultsLANBENOR.PAL - welveVia.ResultsLANBENOR.SPA) * welveVia.ResultsLANBENOR.TDE * Math.PI) / (welveVia.ResultsLANBENOR.PAL * welveVia.ResultsLANBENOR.TDI * Math.PI);
                // RA2 counts only the two fin faces per pitch cell, minus the tube holes, per unit
                // inside tube area.
                welveVia.ResultsLANBENOR.RA2 = 2 * (welveVia.ResultsLANBENOR.PL * welveVia.ResultsLANBENOR.PT - Math.PI / 4 * Math.Pow(welveVia.ResultsLANBENOR.TDE, 2)) / (welveVia.ResultsLANBENOR.PAL * welveVia.ResultsLANBENOR.TDI * Math.PI);
                // RA3 is the open fraction: the fin gap over the fin pitch, times the free tube
                // spacing over the tube pitch.
                welveVia.ResultsLANBENOR.RA3 = (welveVia.ResultsLANBENOR.PAL - welveVia.ResultsLANBENOR.SPA) / welveVia.ResultsLANBENOR.PAL * (welveVia.ResultsLANBENOR.PT - welveVia.ResultsLANBENOR.TDE) / welveVia.ResultsLANBENOR.PT;
            }
            // Tube length is the face area divided by the tube pitch times rows, minus one face
            // length for each left-over tube.
            double tubeLength = welveVia.ResultsLANBENOR.AF / welveVia.ResultsLANBENOR.PT * welveVia.ResultsLANBENOR.NR - welveVia.ResultsLANBENOR.NU_TU_SALT * welveVia.ResultsLANBENOR.DM_FL / 1000;
            // This is the inside area of all tubes. It is split evenly over NV to give
            // circuitArea.
            double innerArea = tubeLength * 3.1415 * welveVia.ResultsLANBENOR.TDI;
            welveVia.ResultsLANBENOR.TH_TOT_HTA = innerArea * welveVia.ResultsLANBENOR.RA1;
            double circuitArea = innerArea / welveVia.ResultsLANBENOR.NV;
            // The air flow per circuit divides the face flow by the value returned from
            // DryAirDensity and by NV.
            double circuitAirFlow = welveVia.ResultsLANBENOR.TH_AIR_SPD * welveVia.ResultsLANBENOR.AF / airDensity / welveVia.ResultsLANBENOR.NV;
            if (welveVia.ResultsLANBENOR.IMICRO == 1)
            {
                // The microfin geometry uses the half apex angle of the grooves together with XHH,
                // which is already in metres.
                double halfAngle = welveVia.ResultsLANBENOR.GAM / 2;
                double finBase = Math.Tan(halfAngle) * welveVia.ResultsLANBENOR.XHH;
                double finSide = welveVia.ResultsLANBENOR.XHH / Math.Cos(halfAngle);
                double smoothPerimeter = Math.PI * welveVia.ResultsLANBENOR.TDI;
                // The microfin factor is the ratio of the grooved perimeter to the smooth
                // perimeter, raised to 1.2.
                welveVia.ResultsLANBENOR.COEFTR = Math.Pow((Math.PI * welveVia.ResultsLANBENOR.TDI + (-2 * welveVia.ResultsLANBENOR.NG * finBase + 2 * welveVia.ResultsLANBENOR.NG * finSide) / Math.Cos(welveVia.ResultsLANBENOR.BET)) / smoothPerimeter, 1.2);
            }
            // Bends per circuit are the tubes in a circuit minus one, with the left-over tubes
            // removed. Each bend adds EQCUR diameters of equivalent length.
            double bends = welveVia.ResultsLANBENOR.NR / welveVia.ResultsLANBENOR.NV * (welveVia.ResultsLANBENOR.DM_FH / 1000 / welveVia.ResultsLANBENOR.PT) - 1 - welveVia.ResultsLANBENOR.NU_TU_SALT / welveVia.ResultsLANBENOR.NV;
            double circuitLength = tubeLength / welveVia.ResultsLANBENOR.NV;
            // For example, 9 bends with EQCUR = 30 and TDI = 0.008 add 9·30·0.008 = 2.16 m of
            // equivalent length to each circuit.
            welveVia.ResultsLANBENOR.RLTEQ = circuitLength + bends * welveVia.ResultsLANBENOR.EQCUR * welveVia.ResultsLANBENOR.TDI;
            // RMAGC is the ratio of equivalent length to straight length. The pressure drop and
            // charge routines multiply by it.
            welveVia.ResultsLANBENOR.RMAGC = welveVia.ResultsLANBENOR.RLTEQ / circuitLength;
            double stateTemperature = welveVia.ResultsLANBENOR.TH_EGT - welveVia.ResultsLANBENOR.absoluteZero;
            double statePressure = welveVia.ResultsLANBENOR.TH_EGP;
            int stateMode = 1;
            double stateDensity = 0;
            double stateEnthalpy = 0;
            // The entering gas state gives TH_EGH and TH_EGD. The leaving state below is taken at
            // the entering pressure, so its enthalpy ignores any pressure drop.
            welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateDensity, ref stateEnthalpy, out status, out message);
            welveVia.ResultsLANBENOR.TH_EGH = stateEnthalpy;
            welveVia.ResultsLANBENOR.TH_EGD = stateDensity;
            stateTemperature = welveVia.ResultsLANBENOR.TH_LGT - welveVia.ResultsLANBENOR.absoluteZero;
            statePressure = welveVia.ResultsLANBENOR.TH_EGP;
            stateMode = 1;
            stateDensity = 0;
            stateEnthalpy = 0;
            // The leaving state uses TH_EGP, not an outlet pressure, because no pressure drop is
            // known yet.
            welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateDensity, ref stateEnthalpy, out status, out message);
            welveVia.ResultsLANBENOR.TH_LGH = stateEnthalpy;
            welveVia.ResultsLANBENOR.TH_LGD = stateDensity;
            double enthalpyDifference = welveVia.ResultsLANBENOR.TH_EGH - welveVia.ResultsLANBENOR.TH_LGH;
            double reservedValue = 0;
            // ALFAAR_ZENLETIX selects the air-side correlation: 1 for a dry coil, 2 for a wet
            // coil, anything else for the film-coefficient routine. All three write ALFAA.
            if (welveVia.ResultsLANBENOR.ALFAAR_ZENLETIX == 1)
            {
                psychro.CalculateDryCoilHeatTransfer(welveVia.ResultsLANBENOR.TH_EAT_DB, welveVia.ResultsLANBENOR.TH_EAT_WB, welveVia.ResultsLANBENOR.TH_A_PB, welveVia.ResultsLANBENOR.TH_AIR_SPD, welveVia.ResultsLANBENOR.PA / 1000, welveVia.ResultsLANBENOR.DM_FL / 1000, welveVia.ResultsLANBENOR.NT, welveVia.ResultsLANBENOR.GEOM, welveVia.ResultsLANBENOR.DM_TETA, welveVia.ResultsLANBENOR.DM_LH / 1000, welveVia.ResultsLANBENOR.DM_LP / 1000, out welveVia.ResultsLANBENOR.ALFAA);
            }
            else if (welveVia.ResultsLANBENOR.ALFAAR_ZENLETIX == 2)
            {
                psychro.CalculateWetCoilHeatTransfer(welveVia.ResultsLANBENOR.TH_EAT_DB, welveVia.ResultsLANBENOR.TH_EAT_WB, welveVia.ResultsLANBENOR.TH_A_PB, welveVia.ResultsLANBENOR.TH_AIR_SPD, welveVia.ResultsLANBENOR.PA / 1000, welveVia.ResultsLANBENOR.DM_FL / 1000, welveVia.ResultsLANBENOR.NT, welveVia.ResultsLANBENOR.GEOM, welveVia.ResultsLANBENOR.DM_TETA, welveVia.ResultsLANBENOR.DM_LH / 1000, welveVia.ResultsLANBENOR.DM_LP / 1000, out welveVia.ResultsLANBENOR.ALFAA);
            }
            else
            {
                psychro.CalculateCoilFilmCoefficient(welveVia.ResultsLANBENOR.TH_EAT_DB, welveVia.ResultsLANBENOR.TH_EAT_WB, welveVia.ResultsLANBENOR.TH_A_PB, welveVia.ResultsLANBENOR.TH_AIR_SPD, welveVia.ResultsLANBENOR.PA / 1000, welveVia.ResultsLANBENOR.DM_FL / 1000, welveVia.ResultsLANBENOR.NT, welveVia.ResultsLANBENOR.GEOM, welveVia.ResultsLANBENOR.DM_TETA, welveVia.ResultsLANBENOR.DM_LH / 1000, welveVia.ResultsLANBENOR.DM_LP / 1000, out welveVia.ResultsLANBENOR.ALFAA);
            }
            if (welveVia.ResultsLANBENOR.GEOM == 5 || welveVia.ResultsLANBENOR.GEOM == 6)
            {
                welveVia.ResultsLANBENOR.ETAT = 1;
            }
            else
            {
                CoilCorrelations correlations = new CoilCorrelations();
                double finEfficiency;
                correlations.ComputeFlowCoefficient(welveVia.ResultsLANBENOR.ALFAA, out finEfficiency);
                // For example, RA2/RA1 = 0.9 and a fin efficiency of 0.8 give ETAT = 1 - 0.9·0.2 =
                // 0.82. Geometries 5 and 6 have no fins, so their efficiency is 1.
                welveVia.ResultsLANBENOR.ETAT = 1 - welveVia.ResultsLANBENOR.RA2 / welveVia.ResultsLANBENOR.RA1 * (1 - finEfficiency);
            }
            welveVia.ResultsLANBENOR.IFLAG = 0;
            welveVia.ResultsLANBENOR.ACOND = 0;
            double totalHeat = 0;
            double exchangedHeat = 0;
            double airOutletTemperature = 0;
            double reservedArea = 0;
            int failedSegment = 0;
            double gasOutletTemperature = 0;
            double gasOutletPressure = 0;
            // RMF_TOT and TUASI left by an earlier RunRefrigerantSolver are used as the flow and
            // the inlet air temperature. No search follows this single solve.
            SolveCircuit(welveVia.ResultsLANBENOR.RMF_TOT, circuitAirFlow, welveVia.ResultsLANBENOR.TUASI, ref airOutletTemperature, ref exchangedHeat, airSpecificHeat, densityRatio, moistDensityRatio, ref reservedValue, circuitArea, reservedArea, ref totalHeat, ref welveVia.ResultsLANBENOR.TH_TLIQ, welveVia.ResultsLANBENOR.N, ref failedSegment, ref gasOutletTemperature, ref enthalpyDifference, ref gasOutletPressure, out status, out message);
        }
        /// <summary>
        /// Main rating solve for one coil. It resets outputs, prepares geometry and air properties,
        /// guesses a per-circuit refrigerant flow, then runs nested secant searches on the inlet
        /// air temperature and the mass flow around SolveCircuit. On convergence it scales the
        /// per-circuit results by NV, converts units, derives the downstream pressures and
        /// saturation states, and calls CoilDesigner.ComputeResults. After more than 100 outer
        /// passes the outputs are zeroed and a table message is set.
        /// </summary>
        internal void RunRefrigerantSolver(ref int status, ref string message)
        {
            welveVia.ResultsLANBENOR.TH_LAT_DB = 0;
            welveVia.ResultsLANBENOR.TH_TOT_PW = 0;
            welveVia.ResultsLANBENOR.TH_TLIQ = 0;
            welveVia.ResultsLANBENOR.TH_CDPD_TOT = 0;
            welveVia.ResultsLANBENOR.TH_ST_SC = 0;
            welveVia.ResultsLANBENOR.TH_DTS = 0;
            welveVia.ResultsLANBENOR.TH_MAS_F_FL = 0;
            welveVia.ResultsLANBENOR.IALF = 0;
            // XHH is divided by 1000 on every call. Evaluate and RunSimulation reload the inputs
            // before each call so that the value starts from its input units.
            welveVia.ResultsLANBENOR.XHH /= 1000;
            welveVia.ResultsLANBENOR.IMIX = welveVia.XML_T_FREON_REFRIG.GetInstance().FindFreon(welveVia.ResultsLANBENOR.NAMGAS).IMIX;
            // Each solve starts with a new Helpers object, so the table must be loaded again on
            // the next line before any lookup.
            welveVia.ResultsLANBENOR.Helpers = new RefrigerantHeatExchanger();
            double tableValue;
            welveVia.ResultsLANBENOR.Helpers.LoadRefrigerantTable(welveVia.ResultsLANBENOR.NAMGAS, out welveVia.ResultsLANBENOR.PCR, out tableValue, out message);
            if (message != "")
            {
                return;
            }
            PsychrometricCoil psychro = new PsychrometricCoil();
            // Unlike PrepareInputs, no humidity default or flow derivation happens here.
            // TH_EAU_REL, TH_AIR_SPD and TH_A_PB are used as loaded.
            double airTemperature = welveVia.ResultsLANBENOR.TH_EAT_DB;
            double relativeHumidity = welveVia.ResultsLANBENOR.TH_EAU_REL;
            welveVia.ResultsLANBENOR.IFLAG = 0;
            double vaporPressure = psychro.SaturationPressure(airTemperature) * relativeHumidity / 100;
            double humidityRatio = 0.622 * vaporPressure / (welveVia.ResultsLANBENOR.TH_A_PB - vaporPressure);
            double airEnthalpy = ((0.24 + 0.46 * humidityRatio) * airTemperature + humidityRatio * 595) * 4186.8;
            double wetBulb = psychro.WetBulbFromEnthalpy(airEnthalpy, welveVia.ResultsLANBENOR.TH_A_PB);
            // AF is read below but is not set in this method, so it keeps whatever value the
            // shared results already hold.
            welveVia.ResultsLANBENOR.TDI = welveVia.ResultsLANBENOR.DM_DIA_TB / 1000;
            welveVia.ResultsLANBENOR.TDE = (welveVia.ResultsLANBENOR.DM_DIA_TB + 2 * welveVia.ResultsLANBENOR.DM_SP_TB) / 1000;
            welveVia.ResultsLANBENOR.PL = welveVia.ResultsLANBENOR.DM_PAS_RA / 1000;
            welveVia.ResultsLANBENOR.PT = welveVia.ResultsLANBENOR.DM_PAS_TU / 1000;
            welveVia.ResultsLANBENOR.SPA = welveVia.ResultsLANBENOR.SP_NASTRO / 1000;
            welveVia.ResultsLANBENOR.PAL = welveVia.ResultsLANBENOR.PA / 1000;
            welveVia.ResultsLANBENOR.DEQ = Math.Pow(4 * welveVia.ResultsLANBENOR.PL * welveVia.ResultsLANBENOR.PT / Math.PI, 0.5);
            double airSpecificHeat = psychro.HumidAirSpecificHeat(airTemperature, wetBulb, welveVia.ResultsLANBENOR.TH_A_PB);
            double airDensity = psychro.DryAirDensity(airTemperature, wetBulb, welveVia.ResultsLANBENOR.TH_A_PB);
            double densityRatio = airDensity / (-welveVia.ResultsLANBENOR.absoluteZero + airTemperature);
            double moistDensityRatio = psychro.MoistAirDensity(airTemperature, wetBulb, welveVia.ResultsLANBENOR.TH_A_PB) / (-welveVia.ResultsLANBENOR.absoluteZero + airTemperature);
            if (welveVia.ResultsLANBENOR.GEOM == 5 || welveVia.ResultsLANBENOR.GEOM == 6)
            {
                welveVia.ResultsLANBENOR.RA1 = welveVia.ResultsLANBENOR.TDE / welveVia.ResultsLANBENOR.TDI;
                welveVia.ResultsLANBENOR.RA2 = 0;
            }
            else
            {
                welveVia.ResultsLANBENOR.RA1 = (2 * (welveVia.ResultsLANBENOR.PL * welveVia.ResultsLANBENOR.PT - Math.PI / 4 * Math.Pow(welveVia.ResultsLANBENOR.TDE, 2)) + (welveVia.ResultsLANBENOR.PAL - welveVia.ResultsLANBENOR.SPA) * welveVia.ResultsLANBENOR.TDE * Math.PI) / (welveVia.ResultsLANBENOR.PAL * welveVia.ResultsLANBENOR.TDI * Math.PI);
                welveVia.ResultsLANBENOR.RA2 = 2 * (welveVia.ResultsLANBENOR.PL * welveVia.ResultsLANBENOR.PT - Math.PI / 4 * Math.Pow(welveVia.ResultsLANBENOR.TDE, 2)) / (welveVia.ResultsLANBENOR.PAL * welveVia.ResultsLANBENOR.TDI * Math.PI);
                welveVia.ResultsLANBENOR.RA3 = (welveVia.ResultsLANBENOR.PAL - welveVia.ResultsLANBENOR.SPA) / welveVia.ResultsLANBENOR.PAL * (welveVia.ResultsLANBENOR.PT - welveVia.ResultsLANBENOR.TDE) / welveVia.ResultsLANBENOR.PT;
            }
            // NU_TU_SALT and NR come from the loaded inputs. RunSimulation rebuilds them before
            // each reload.
            double tubeLength = welveVia.ResultsLANBENOR.AF / welveVia.ResultsLANBENOR.PT * welveVia.ResultsLANBENOR.NR - welveVia.ResultsLANBENOR.NU_TU_SALT * welveVia.ResultsLANBENOR.DM_FL / 1000;
            double innerArea = tubeLength * 3.1415 * welveVia.ResultsLANBENOR.TDI;
            welveVia.ResultsLANBENOR.TH_TOT_HTA = innerArea * welveVia.ResultsLANBENOR.RA1;
            double circuitArea = innerArea / welveVia.ResultsLANBENOR.NV;
            double circuitAirFlow = welveVia.ResultsLANBENOR.TH_AIR_SPD * welveVia.ResultsLANBENOR.AF / airDensity / welveVia.ResultsLANBENOR.NV;
            if (welveVia.ResultsLANBENOR.IMICRO == 1)
            {
                double halfAngle = welveVia.ResultsLANBENOR.GAM / 2;
                double finBase = Math.Tan(halfAngle) * welveVia.ResultsLANBENOR.XHH;
                double finSide = welveVia.ResultsLANBENOR.XHH / Math.Cos(halfAngle);
                double smoothPerimeter = Math.PI * welveVia.ResultsLANBENOR.TDI;
                welveVia.ResultsLANBENOR.COEFTR = Math.Pow((Math.PI * welveVia.ResultsLANBENOR.TDI + (-2 * welveVia.ResultsLANBENOR.NG * finBase + 2 * welveVia.ResultsLANBENOR.NG * finSide) / Math.Cos(welveVia.ResultsLANBENOR.BET)) / smoothPerimeter, 1.2);
            }
            double bends = welveVia.ResultsLANBENOR.NR / welveVia.ResultsLANBENOR.NV * (welveVia.ResultsLANBENOR.DM_FH / 1000 / welveVia.ResultsLANBENOR.PT) - 1 - welveVia.ResultsLANBENOR.NU_TU_SALT / welveVia.ResultsLANBENOR.NV;
            double circuitLength = tubeLength / welveVia.ResultsLANBENOR.NV;
            welveVia.ResultsLANBENOR.RLTEQ = circuitLength + bends * welveVia.ResultsLANBENOR.EQCUR * welveVia.ResultsLANBENOR.TDI;
            welveVia.ResultsLANBENOR.RMAGC = welveVia.ResultsLANBENOR.RLTEQ / circuitLength;
            double stateTemperature = welveVia.ResultsLANBENOR.TH_EGT - welveVia.ResultsLANBENOR.absoluteZero;
            double statePressure = welveVia.ResultsLANBENOR.TH_EGP;
            int stateMode = 1;
            double stateDensity = 0;
            double stateEnthalpy = 0;
            double totalPower = 0;
            double airInletTemperature = 0;
            double exchangedHeat = 0;
            welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateDensity, ref stateEnthalpy, out status, out message);
            welveVia.ResultsLANBENOR.TH_EGH = stateEnthalpy;
            welveVia.ResultsLANBENOR.TH_EGD = stateDensity;
            // The Helpers fields of the entering-state lookup are copied out at once, because the
            // next lookup replaces them.
            welveVia.ResultsLANBENOR.TH_EGM = welveVia.ResultsLANBENOR.Helpers.ScaledConductivity;
            stateTemperature = welveVia.ResultsLANBENOR.TH_LGT - welveVia.ResultsLANBENOR.absoluteZero;
            statePressure = welveVia.ResultsLANBENOR.TH_EGP;
            stateMode = 1;
            stateDensity = 0;
            stateEnthalpy = 0;
            welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateDensity, ref stateEnthalpy, out status, out message);
            welveVia.ResultsLANBENOR.TH_LGH = stateEnthalpy;
            welveVia.ResultsLANBENOR.TH_LGD = stateDensity;
            welveVia.ResultsLANBENOR.TH_LGM = welveVia.ResultsLANBENOR.Helpers.ScaledConductivity;
            // enthalpyDifference is refreshed by every SolveCircuit call at the actual outlet
            // pressure. The guess and the air-inlet start use the latest value.
            double enthalpyDifference = welveVia.ResultsLANBENOR.TH_EGH - welveVia.ResultsLANBENOR.TH_LGH;
            // The initial flow guess assumes the air takes up about two thirds of the heat it
            // could absorb over the full refrigerant temperature span.
            double massFlow = circuitAirFlow * airSpecificHeat * 0.66 * (welveVia.ResultsLANBENOR.TH_EGT - welveVia.ResultsLANBENOR.TH_LGT) / enthalpyDifference;
            // outerIteration counts mass-flow passes. It caps the loop at 100 and sets the inner
            // iteration budget.
            double outerIteration = 0;
            // lastGuess and guess1–guess5 hold the recent inlet air temperatures. The secant step
            // uses the newest two, and the fallback averages all six.
            double lastGuess = 0;
            double guess1 = 0;
            double guess2 = 0;
            double guess3 = 0;
            double guess4 = 0;
            double guess5 = 0;
            double previousResidual = 0;
            // lastFlow and flow1–flow5 hold the recent mass flows. The secant uses the newest two,
            // and the 1 % stop test averages all six.
            double lastFlow = 0;
            double flow1 = 0;
            double flow2 = 0;
            double flow3 = 0;
            double flow4 = 0;
            double flow5 = 0;
            double previousFlowResidual = 0;
            double reservedValue = 0;
            // The air-side coefficient is computed once at the entering air state before the
            // search. SolveSegment can replace it later, since IALF is reset to 0 at the start of
            // this method.
            if (welveVia.ResultsLANBENOR.ALFAAR_ZENLETIX == 1)
            {
                psychro.CalculateDryCoilHeatTransfer(welveVia.ResultsLANBENOR.TH_EAT_DB, welveVia.ResultsLANBENOR.TH_EAT_WB, welveVia.ResultsLANBENOR.TH_A_PB, welveVia.ResultsLANBENOR.TH_AIR_SPD, welveVia.ResultsLANBENOR.PA / 1000, welveVia.ResultsLANBENOR.DM_FL / 1000, welveVia.ResultsLANBENOR.NT, welveVia.ResultsLANBENOR.GEOM, welveVia.ResultsLANBENOR.DM_TETA, welveVia.ResultsLANBENOR.DM_LH / 1000, welveVia.ResultsLANBENOR.DM_LP / 1000, out welveVia.ResultsLANBENOR.ALFAA);
            }
            else if (welveVia.ResultsLANBENOR.ALFAAR_ZENLETIX == 2)
            {
                psychro.CalculateWetCoilHeatTransfer(welveVia.ResultsLANBENOR.TH_EAT_DB, welveVia.ResultsLANBENOR.TH_EAT_WB, welveVia.ResultsLANBENOR.TH_A_PB, welveVia.ResultsLANBENOR.TH_AIR_SPD, welveVia.ResultsLANBENOR.PA / 1000, welveVia.ResultsLANBENOR.DM_FL / 1000, welveVia.ResultsLANBENOR.NT, welveVia.ResultsLANBENOR.GEOM, welveVia.ResultsLANBENOR.DM_TETA, welveVia.ResultsLANBENOR.DM_LH / 1000, welveVia.ResultsLANBENOR.DM_LP / 1000, out welveVia.ResultsLANBENOR.ALFAA);
            }
            else
            {
                psychro.CalculateCoilFilmCoefficient(welveVia.ResultsLANBENOR.TH_EAT_DB, welveVia.ResultsLANBENOR.TH_EAT_WB, welveVia.ResultsLANBENOR.TH_A_PB, welveVia.ResultsLANBENOR.TH_AIR_SPD, welveVia.ResultsLANBENOR.PA / 1000, welveVia.ResultsLANBENOR.DM_FL / 1000, welveVia.ResultsLANBENOR.NT, welveVia.ResultsLANBENOR.GEOM, welveVia.ResultsLANBENOR.DM_TETA, welveVia.ResultsLANBENOR.DM_LH / 1000, welveVia.ResultsLANBENOR.DM_LP / 1000, out welveVia.ResultsLANBENOR.ALFAA);
            }
            if (welveVia.ResultsLANBENOR.GEOM == 5 || welveVia.ResultsLANBENOR.GEOM == 6)
            {
                welveVia.ResultsLANBENOR.ETAT = 1;
            }
            else
            {
                CoilCorrelations correlations = new CoilCorrelations();
                double finEfficiency;
                correlations.ComputeFlowCoefficient(welveVia.ResultsLANBENOR.ALFAA, out finEfficiency);
                welveVia.ResultsLANBENOR.ETAT = 1 - welveVia.ResultsLANBENOR.RA2 / welveVia.ResultsLANBENOR.RA1 * (1 - finEfficiency);
            }
            double totalHeat = 0;
            int failedSegment = 0;
            double gasOutletTemperature = 0;
            double gasOutletPressure = 0;
            double gasInletPressure = 0;
            do
            {
                // The starting guess puts the circuit's energy balance on the air side. The inlet
                // is then the reference air temperature plus the heat the refrigerant gives up,
                // divided by the air capacity rate.
                airInletTemperature = airTemperature + massFlow * enthalpyDifference / (circuitAirFlow * airSpecificHeat);
                // Incremented before the inner loop. The decrements on restart paths keep those
                // reduced-flow retries from counting toward the 100-pass cap.
                outerIteration++;
                // innerIteration restarts at 0 for every outer pass, so each new flow gets a fresh
                // air-temperature search.
                double innerIteration = 0;
                // failures counts circuit failures in a row within one outer pass. A successful
                // circuit solve resets it.
                double failures = 0;
                bool restart = false;
                while (true)
                {
                    innerIteration++;
                    // IFLAG is cleared before each circuit solve, so the check below sees only
                    // flags from this attempt.
                    welveVia.ResultsLANBENOR.IFLAG = 0;
                    welveVia.ResultsLANBENOR.ACOND = 0;
                    totalHeat = 0;
                    double circuitHeat = exchangedHeat;
                    double airOutletTemperature = 0;
                    double reservedArea = 0;
                    failedSegment = 0;
                    gasOutletTemperature = 0;
                    gasOutletPressure = 0;
                    // The entering pressure is kept to compute the refrigerant pressure drop after
                    // the loop.
                    gasInletPressure = welveVia.ResultsLANBENOR.TH_EGP;
                    // SolveCircuit adds into totalHeat, which was zeroed just above. It also
                    // updates TH_TLIQ and enthalpyDifference in place.
                    SolveCircuit(massFlow, circuitAirFlow, airInletTemperature, ref airOutletTemperature, ref circuitHeat, airSpecificHeat, densityRatio, moistDensityRatio, ref reservedValue, circuitArea, reservedArea, ref totalHeat, ref welveVia.ResultsLANBENOR.TH_TLIQ, welveVia.ResultsLANBENOR.N, ref failedSegment, ref gasOutletTemperature, ref enthalpyDifference, ref gasOutletPressure, out status, out message);
                    // This is the same message that the segment and coefficient routines set on a
                    // NaN or infinite result. It aborts the whole solve, because no useful result
                    // can follow from a non-finite value.
                    if (message == StringTable.c6ef523d98b82b457ad9a53aa1d71d33a(1278))
                    {
                        return;
                    }
                    // TH_LGP follows the last circuit solve. It is used after the loop for the
                    // leaving-gas state.
                    welveVia.ResultsLANBENOR.TH_LGP = gasOutletPressure;
                    double step = 0;
                    // IFLAG 2 comes from SolveSegment when the temperature differences change
                    // sign. Higher values go through the failure counter below.
                    if (welveVia.ResultsLANBENOR.IFLAG >= 2)
                    {
                        if (welveVia.ResultsLANBENOR.IFLAG == 2)
                        {
                            // IFLAG 2 means a segment reached an inlet and outlet temperature
                            // difference of opposite sign. The flow is scaled down by the share of
                            // segments that did complete. For example, failing at segment 3 of N =
                            // 9 gives a factor of 3/10. This reduced flow does not count as an
                            // outer iteration.
                            massFlow = massFlow * failedSegment / (welveVia.ResultsLANBENOR.N + 1);
                            outerIteration--;
                            restart = true;
                            break;
                        }
                        // After more than seven consecutive failures, the flow is nudged up by
                        // about 1 % and the outer pass is restarted. This stops the search from
                        // getting stuck on temperature steps alone.
                        if (failures > 7)
                        {
                            // Dividing by 0.99 raises the flow by about 1.01 %. For example, 0.05
                            // becomes 0.050505.
                            massFlow /= 0.99;
                            outerIteration--;
                            lastFlow = massFlow;
                            restart = true;
                            break;
                        }
                        failures++;
                        // On the first failure, the inlet air temperature is stepped down by 2
                        // degrees. Later failures call for a halved step. The step value is local
                        // to this pass and was just reset to 0, so those later moves are zero.
                        if (!(innerIteration > 1))
                        {
                            step = 2;
                            airInletTemperature -= step;
                            innerIteration--;
                        }
                        else
                        {
                            airInletTemperature -= step / 2;
                            step /= 2;
                            lastGuess = airInletTemperature;
                            innerIteration--;
                        }
                    }
                    else
                    {
                        // The residual compares the air leaving the marched circuit with the
                        // entering air temperature. The search moves the assumed inlet until the
                        // two agree within LIM_ERR1.
                        double residual = airTemperature - airOutletTemperature;
                        // A residual within LIM_ERR1 ends the air search for this flow without
                        // updating the history.
                        if (Math.Abs(residual) < welveVia.ResultsLANBENOR.LIM_ERR1)
                        {
                            break;
                        }
                        // The first pass steps the inlet by one degree toward the sign of the
                        // residual. This gives the secant a second point.
                        if (innerIteration == 1)
                        {
                            lastGuess = airInletTemperature;
                            if (residual > 0)
                            {
                                airInletTemperature++;
                            }
                            else
                            {
                                airInletTemperature--;
                            }
                            step = airInletTemperature - lastGuess;
                        }
                        else
                        {
                            // This is a secant step between the two most recent guesses. It finds
                            // the inlet air temperature at which the outlet air residual crosses
                            // zero. The step is then limited to 1 degree either way so that one
                            // poor slope cannot throw the circuit solve out of range.
                            airInletTemperature = guess1 - previousResidual / (residual - previousResidual) * (lastGuess - guess1);
                            // For example, guess1 = 30, lastGuess = 31, previousResidual = 2 and
                            // residual = 0.5 give 30 - 2/(-1.5)·1 ≈ 31.33. That is within one
                            // degree of 31 and is kept.
                            if (airInletTemperature - lastGuess > 1)
                            {
                                airInletTemperature = lastGuess + 1;
                            }
                            if (airInletTemperature - lastGuess < -1)
                            {
                                airInletTemperature = lastGuess - 1;
                            }
                            step = airInletTemperature - lastGuess;
                        }
                        // The history shifts before lastGuess takes the new temperature, so guess1
                        // holds the point just solved.
                        guess5 = guess4;
                        guess4 = guess3;
                        guess3 = guess2;
                        guess2 = guess1;
                        guess1 = lastGuess;
                        lastGuess = airInletTemperature;
                        // The iteration budget grows with the square root of the outer iteration
                        // count. For example, at the 4th outer pass the limit is 10·2 = 20 inner
                        // iterations. Past that limit the last six guesses are averaged, which
                        // damps oscillation instead of failing.
                        if (innerIteration > 10 * Math.Pow(outerIteration, 0.5))
                        {
                            airInletTemperature = (lastGuess + guess1 + guess2 + guess3 + guess4 + guess5) / 6;
                            break;
                        }
                        previousResidual = residual;
                        // A converging step clears the failure count, so only failures in a row
                        // trigger the flow nudge.
                        failures = 0;
                    }
                }
                if (restart)
                {
                    continue;
                }
                // A positive residual means the gas left colder than TH_LGT. Raising the flow
                // reduces the cooling per kilogram.
                double flowResidual = welveVia.ResultsLANBENOR.TH_LGT - gasOutletTemperature;
                // LIM_E1 is the tolerance on the gas outlet temperature, in the same units as
                // TH_LGT.
                if (Math.Abs(flowResidual) <= welveVia.ResultsLANBENOR.LIM_E1)
                {
                    break;
                }
                // The first outer pass moves the flow by ±10 % to get a second point for the
                // secant. The 10 % bound then also limits later steps.
                if (outerIteration == 1)
                {
                    lastFlow = massFlow;
                    if (flowResidual > 0)
                    {
                        massFlow *= 1.1;
                    }
                    if (flowResidual < 0)
                    {
                        massFlow *= 0.9;
                    }
                }
                else
                {
                    // This is the secant update for the refrigerant mass flow. It drives the gas
                    // outlet temperature toward TH_LGT. The bracket is raised to EXP_E1, so the
                    // slope is not a plain secant unless EXP_E1 is 1.
                    massFlow = flow1 - previousFlowResidual / (flowResidual - previousFlowResidual) * Math.Pow(lastFlow - flow1, welveVia.ResultsLANBENOR.EXP_E1);
                    // The new flow is kept within ±10 % of the previous flow. For example, from
                    // 0.050 kg/s the next value is kept between 0.045 and 0.055.
                    if (massFlow / lastFlow > 1.1)
                    {
                        massFlow = lastFlow * 1.1;
                    }
                    if (massFlow / lastFlow < 0.9)
                    {
                        massFlow = lastFlow * 0.9;
                    }
                }
                // A negative flow would make every later energy balance meaningless. The search
                // falls back to half the previous value, which keeps the flow positive.
                if (massFlow < 0)
                {
                    massFlow = lastFlow / 2;
                }
                // The flow history shifts so that flow1 holds the flow just solved. It pairs with
                // previousFlowResidual in the next secant.
                flow5 = flow4;
                flow4 = flow3;
                flow3 = flow2;
                flow2 = flow1;
                flow1 = lastFlow;
                lastFlow = massFlow;
                previousFlowResidual = flowResidual;
                // Early passes average zeros from the unfilled slots, which is why the stop test
                // waits until after pass five.
                double averageFlow = (lastFlow + flow1 + flow2 + flow3 + flow4 + flow5) / 6;
                // After the first five passes, the loop also stops once the flow is within 1 % of
                // the mean of the last six flows. This catches a flow that hovers around the
                // target without ever meeting LIM_E1.
                if (outerIteration > 5)
                {
                    // For example, flows of 0.050, 0.051, 0.049, 0.050, 0.050 and 0.050 average
                    // 0.050, so a new flow of 0.0502 is within 1 % and ends the loop.
                    if (Math.Abs(averageFlow - massFlow) / averageFlow < 0.01)
                    {
                        break;
                    }
                }
            } while (!(outerIteration > 100));
            // NI records how many outer passes the solve took, including the one that reached the
            // cap.
            welveVia.ResultsLANBENOR.NI = outerIteration;
            // The loop also ends here when outerIteration passes 100. In that case every reported
            // output is zeroed, so callers never read figures from an unconverged state.
            if (outerIteration > 100)
            {
                // The flow, the charges and the remaining shared values keep their last state.
                // Only the listed outputs are zeroed.
                message = StringTable.c6ef523d98b82b457ad9a53aa1d71d33a(1324);
                welveVia.ResultsLANBENOR.TH_LAT_DB = 0;
                welveVia.ResultsLANBENOR.TH_TOT_PW = 0;
                welveVia.ResultsLANBENOR.TH_ST_SC = 0;
                welveVia.ResultsLANBENOR.TH_TLIQ = 0;
                welveVia.ResultsLANBENOR.TH_CDPD_TOT = 0;
                welveVia.ResultsLANBENOR.TH_DTS = 0;
                return;
            }
            // All the solve work above is for a single circuit. Power, charges and mass flow are
            // scaled up by NV for the whole coil. The 3600 factor turns kg/s into kg/h.
            totalPower = totalHeat;
            totalPower *= welveVia.ResultsLANBENOR.NV;
            welveVia.ResultsLANBENOR.CHARGETOT *= welveVia.ResultsLANBENOR.NV;
            welveVia.ResultsLANBENOR.CHARGESUR *= welveVia.ResultsLANBENOR.NV;
            welveVia.ResultsLANBENOR.CHARGESOT *= welveVia.ResultsLANBENOR.NV;
            welveVia.ResultsLANBENOR.CHARGEC *= welveVia.ResultsLANBENOR.NV;
            welveVia.ResultsLANBENOR.CHARGECC *= welveVia.ResultsLANBENOR.NV;
            // For example, 0.02 kg/s per circuit over 8 circuits gives 0.02·8·3600 = 576 kg/h.
            welveVia.ResultsLANBENOR.TH_MAS_F_FL = massFlow * welveVia.ResultsLANBENOR.NV * 3600;
            double airPressureDrop = 0;
            if (welveVia.ResultsLANBENOR.ALFAAR_ZENLETIX == 1)
            {
                psychro.CalculateApdHeatTransferAlt(1, welveVia.ResultsLANBENOR.TH_EAT_DB, welveVia.ResultsLANBENOR.TH_EAT_WB, welveVia.ResultsLANBENOR.TH_A_PB, welveVia.ResultsLANBENOR.TH_AIR_SPD, welveVia.ResultsLANBENOR.PA / 1000, welveVia.ResultsLANBENOR.DM_FL / 1000, welveVia.ResultsLANBENOR.NT, welveVia.ResultsLANBENOR.GEOM, welveVia.ResultsLANBENOR.DM_TETA, welveVia.ResultsLANBENOR.DM_LH / 1000, welveVia.ResultsLANBENOR.DM_LP / 1000, out airPressureDrop);
            }
            else if (welveVia.ResultsLANBENOR.ALFAAR_ZENLETIX == 2)
            {
                psychro.CalculateApdHeatTransferAlt(1, welveVia.ResultsLANBENOR.TH_EAT_DB, welveVia.ResultsLANBENOR.TH_EAT_WB, welveVia.ResultsLANBENOR.TH_A_PB, welveVia.ResultsLANBENOR.TH_AIR_SPD, welveVia.ResultsLANBENOR.PA / 1000, welveVia.ResultsLANBENOR.DM_FL / 1000, welveVia.ResultsLANBENOR.NT, welveVia.ResultsLANBENOR.GEOM, welveVia.ResultsLANBENOR.DM_TETA, welveVia.ResultsLANBENOR.DM_LH / 1000, welveVia.ResultsLANBENOR.DM_LP / 1000, out airPressureDrop);
            }
            else
            {
                psychro.CalculateApdHeatTransfer(1, welveVia.ResultsLANBENOR.TH_EAT_DB, welveVia.ResultsLANBENOR.TH_EAT_WB, welveVia.ResultsLANBENOR.TH_A_PB, welveVia.ResultsLANBENOR.TH_AIR_SPD, welveVia.ResultsLANBENOR.PA / 1000, welveVia.ResultsLANBENOR.DM_FL / 1000, welveVia.ResultsLANBENOR.NT, welveVia.ResultsLANBENOR.GEOM, welveVia.ResultsLANBENOR.DM_TETA, welveVia.ResultsLANBENOR.DM_LH / 1000, welveVia.ResultsLANBENOR.DM_LP / 1000, out airPressureDrop);
            }
            // The drop is the entering pressure minus the last circuit's outlet pressure, still in
            // the lookup's pressure unit. It is divided by 1000 further down.
            double refrigerantPressureDrop = gasInletPressure - gasOutletPressure;
            stateTemperature = 0;
            statePressure = gasOutletPressure;
            stateMode = 1;
            // Temperature is passed as 0, so the lookup returns the saturation temperature at the
            // outlet pressure. It becomes TH_ST_SC.
            welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateDensity, ref stateEnthalpy, out status, out message);
            // For example, 0.02 kg/s with an enthalpy difference of 200000 over 0.2·1005 raises
            // the air by 4000/201 ≈ 19.9 degrees.
            welveVia.ResultsLANBENOR.TH_LAT_DB = welveVia.ResultsLANBENOR.TH_EAT_DB + massFlow * (welveVia.ResultsLANBENOR.TH_EGH - welveVia.ResultsLANBENOR.TH_LGH) / (circuitAirFlow * airSpecificHeat);
            // Humidity is carried through unchanged, so the leaving humidity ratio equals the
            // entering one.
            welveVia.ResultsLANBENOR.TH_LAU_ABS = welveVia.ResultsLANBENOR.TH_EAU_ABS;
            double leavingAirEnthalpy = ((0.24 + 0.46 * welveVia.ResultsLANBENOR.TH_LAU_ABS) * welveVia.ResultsLANBENOR.TH_LAT_DB + welveVia.ResultsLANBENOR.TH_LAU_ABS * 595) * 4186.8;
            welveVia.ResultsLANBENOR.TH_LAT_WB = psychro.WetBulbFromEnthalpy(leavingAirEnthalpy, welveVia.ResultsLANBENOR.TH_A_PB);
            welveVia.ResultsLANBENOR.TH_LAU_REL = psychro.SpecificVolume(welveVia.ResultsLANBENOR.TH_LAT_DB, welveVia.ResultsLANBENOR.TH_LAT_WB, welveVia.ResultsLANBENOR.TH_A_PB);
            // absoluteZero is added back to the temperature from the lookup on TH_CP_DW... rather,
            // from the lookup at the outlet pressure, giving the saturation temperature in the
            // result scale.
            double outletSaturationTemperature = stateTemperature + welveVia.ResultsLANBENOR.absoluteZero;
            welveVia.ResultsLANBENOR.TH_TOT_PW = totalPower;
            welveVia.ResultsLANBENOR.TH_ST_SC = outletSaturationTemperature;
            welveVia.ResultsLANBENOR.TH_CDPD_TOT = refrigerantPressureDrop;
            // The downstream pressures chain from TH_CP_HG by subtracting the desuperheating,
            // condensing and subcooling drops in turn.
            welveVia.ResultsLANBENOR.TH_CP_DW = welveVia.ResultsLANBENOR.TH_CP_HG - welveVia.ResultsLANBENOR.TH_DPF_DS;
            welveVia.ResultsLANBENOR.TH_CP_LQ = welveVia.ResultsLANBENOR.TH_CP_DW - welveVia.ResultsLANBENOR.TH_DPF_CD;
            welveVia.ResultsLANBENOR.TH_CP_SC = welveVia.ResultsLANBENOR.TH_CP_LQ - welveVia.ResultsLANBENOR.TH_DPF_SC;
            stateTemperature = 0;
            statePressure = welveVia.ResultsLANBENOR.TH_CP_DW;
            stateMode = 1;
            // The Helpers fields read on the next lines belong to this lookup. TH_CH_DW and
            // TH_CD_DW must be copied before the liquid-pressure lookup replaces them.
            welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateDensity, ref stateEnthalpy, out status, out message);
            // The dew temperature is built the same way as in RunSimulation: the saturation
            // temperature plus the helper's LatentHeat field plus absoluteZero.
            welveVia.ResultsLANBENOR.TH_ST_HG = stateTemperature + welveVia.ResultsLANBENOR.Helpers.LatentHeat + welveVia.ResultsLANBENOR.absoluteZero;
            // The difference is taken once this solve has set both TH_ST_HG and TH_ST_SC.
            welveVia.ResultsLANBENOR.TH_DTS = welveVia.ResultsLANBENOR.TH_ST_HG - welveVia.ResultsLANBENOR.TH_ST_SC;
            welveVia.ResultsLANBENOR.TH_CH_DW = welveVia.ResultsLANBENOR.Helpers.UpperTemperature;
            welveVia.ResultsLANBENOR.TH_CD_DW = welveVia.ResultsLANBENOR.Helpers.VaporDensity;
            stateTemperature = 0;
            statePressure = welveVia.ResultsLANBENOR.TH_CP_LQ;
            stateMode = 1;
            welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateDensity, ref stateEnthalpy, out status, out message);
            // The temperature from the liquid-pressure lookup is the basis for TH_CT_SC two lines
            // below.
            welveVia.ResultsLANBENOR.TH_CT_LQ = stateTemperature + welveVia.ResultsLANBENOR.absoluteZero;
            welveVia.ResultsLANBENOR.TH_CH_LQ = welveVia.ResultsLANBENOR.Helpers.LowerTemperature;
            welveVia.ResultsLANBENOR.TH_CD_LQ = welveVia.ResultsLANBENOR.Helpers.LiquidDensity;
            statePressure = welveVia.ResultsLANBENOR.TH_CP_SC;
            // The subcooled liquid temperature is the liquid saturation temperature minus the
            // requested subcooling. The state is then looked up at the subcooled pressure.
            welveVia.ResultsLANBENOR.TH_CT_SC = welveVia.ResultsLANBENOR.TH_CT_LQ - welveVia.ResultsLANBENOR.TH_DT_SUB;
            stateTemperature = welveVia.ResultsLANBENOR.TH_CT_SC - welveVia.ResultsLANBENOR.absoluteZero;
            stateMode = 1;
            welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateDensity, ref stateEnthalpy, out status, out message);
            welveVia.ResultsLANBENOR.TH_CH_SC = stateEnthalpy;
            welveVia.ResultsLANBENOR.TH_CD_SC = stateDensity;
            // RMF_TOT is the whole-coil flow. RMF1 splits it by NC, and RMF gives back the
            // per-circuit flow.
            welveVia.ResultsLANBENOR.RMF_TOT = massFlow * welveVia.ResultsLANBENOR.NV;
            welveVia.ResultsLANBENOR.RMF1 = welveVia.ResultsLANBENOR.RMF_TOT / welveVia.ResultsLANBENOR.NC;
            welveVia.ResultsLANBENOR.RMF = welveVia.ResultsLANBENOR.RMF_TOT / welveVia.ResultsLANBENOR.NV;
            // When RMF_MAX is requested, the per-circuit flow is recorded. RunSimulation reads
            // this value on its first, zero-superheat pass.
            if (welveVia.ResultsLANBENOR.SET_RMF_MAX)
            {
                welveVia.ResultsLANBENOR.RMF_MAX = massFlow;
            }
            // The sign is dropped and the power is converted from W to kW. The pressure drop is
            // divided by 1000 on the next line. Callers comparing it to TH_FPD_* depend on that
            // unit.
            welveVia.ResultsLANBENOR.TH_TOT_PW = Math.Abs(welveVia.ResultsLANBENOR.TH_TOT_PW) / 1000;
            welveVia.ResultsLANBENOR.TH_CDPD_TOT /= 1000;
            // The leaving-gas state is looked up again at the actual outlet pressure TH_LGP,
            // replacing the values taken at the entering pressure.
            statePressure = welveVia.ResultsLANBENOR.TH_LGP;
            stateTemperature = welveVia.ResultsLANBENOR.TH_LGT - welveVia.ResultsLANBENOR.absoluteZero;
            stateMode = 1;
            welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateDensity, ref stateEnthalpy, out status, out message);
            welveVia.ResultsLANBENOR.TH_LGH = stateEnthalpy;
            welveVia.ResultsLANBENOR.TH_LGD = stateDensity;
            // For example, 0.02 kg/s at a density of 60 in a bore of 5.03e-5 m² gives about 6.63
            // m/s.
            welveVia.ResultsLANBENOR.TH_EGV = massFlow / welveVia.ResultsLANBENOR.TH_EGD / (Math.Pow(welveVia.ResultsLANBENOR.TDI, 2) * Math.PI / 4);
            welveVia.ResultsLANBENOR.TH_LGV = massFlow / welveVia.ResultsLANBENOR.TH_LGD / (Math.Pow(welveVia.ResultsLANBENOR.TDI, 2) * Math.PI / 4);
            // TUASI keeps the converged inlet air temperature. PrepareInputs uses it as its fixed
            // inlet.
            welveVia.ResultsLANBENOR.TUASI = airInletTemperature;
            // ComputeResults runs after every field above has been set. It receives message by
            // reference.
            CoilDesigner.ComputeResults(ref message);
        }
        /// <summary>
        /// Marches one circuit through the given number of equal-area segments. The refrigerant and
        /// air outlet of each segment feed the next. Heat and charge add up segment by segment
        /// until a segment flags failure. After a full march, the leaving enthalpy and
        /// enthalpyDifference are refreshed at the actual outlet pressure and the end states are
        /// written to the shared results.
        /// </summary>
        private void SolveCircuit(double massFlow, double airFlow, double airInletTemperature, ref double airOutletTemperature, ref double exchangedHeat, double airSpecificHeat, double densityRatio, double moistDensityRatio, ref double reservedValue, double circuitArea, double reservedArea, ref double totalHeat, ref double liquidTemperature, int segments, ref int failedSegment, ref double outletTemperature, ref double enthalpyDifference, ref double outletPressure, out int status, out string message)
        {
            // status and message are cleared first, so a clean march returns 0 and an empty
            // message unless a lookup sets them.
            status = 0;
            message = "";
            double segmentPressureDrop = 0;
            // The charges are reset per circuit solve, so each call reports only its own march.
            // TH_DPF is reset too.
            welveVia.ResultsLANBENOR.CHARGETOT = 0;
            welveVia.ResultsLANBENOR.CHARGEC = 0;
            welveVia.ResultsLANBENOR.CHARGECC = 0;
            double segmentCharge = 0;
            // The circuit area is split equally among the N segments. Each segment starts from the
            // previous segment's refrigerant and air outlet.
            double segmentArea = circuitArea / segments;
            double segmentAirInlet = 0;
            double segmentHeat = 0;
            welveVia.ResultsLANBENOR.TH_DPF = 0;
            outletPressure = 0;
            double inletTemperature = 0;
            double inletPressure = 0;
            double inletEnthalpy = 0;
            double outletEnthalpy = 0;
            // segments is the caller's N. The loop index is passed on, and SolveSegment uses it to
            // weight the first enthalpy guess.
            for (int segment = 1; segment <= segments; segment++)
            {
                // The first segment starts from the entering gas state and the assumed inlet air.
                // Later segments take the previous outlet values passed back by reference.
                if (segment == 1)
                {
                    segmentAirInlet = airInletTemperature;
                    inletTemperature = welveVia.ResultsLANBENOR.TH_EGT;
                    inletPressure = welveVia.ResultsLANBENOR.TH_EGP;
                    inletEnthalpy = welveVia.ResultsLANBENOR.TH_EGH;
                }
                else
                {
                    // Each segment's air inlet is the previous segment's air outlet, so the air
                    // temperature carries along the circuit with the refrigerant.
                    segmentAirInlet = airOutletTemperature;
                    inletTemperature = outletTemperature;
                    inletPressure = outletPressure;
                    inletEnthalpy = outletEnthalpy;
                }
                // The outlet temperature, pressure and enthalpy, the heat, the pressure drop and
                // the air outlet are all written through ref parameters. The next segment reads
                // them.
                SolveSegment(inletTemperature, ref outletTemperature, inletPressure, ref outletPressure, inletEnthalpy, ref outletEnthalpy, enthalpyDifference, segment, ref segmentHeat, segmentArea, exchangedHeat, ref segmentPressureDrop, ref airOutletTemperature, segmentAirInlet, airSpecificHeat, densityRatio, moistDensityRatio, massFlow, airFlow, ref segmentCharge, out status, out message);
                if (message == StringTable.c6ef523d98b82b457ad9a53aa1d71d33a(1278))
                {
                    return;
                }
                // IFLAG 2 or higher stops the march. The failing segment index goes back to the
                // caller, which scales the flow with it.
                if (welveVia.ResultsLANBENOR.IFLAG >= 2)
                {
                    // The segment index goes back to the caller, which multiplies the flow by
                    // segment/(N + 1).
                    failedSegment = segment;
                    return;
                }
                // Heat and charge from a failing segment are not added. The totals cover only
                // completed segments.
                totalHeat = totalHeat + segmentHeat;
                welveVia.ResultsLANBENOR.CHARGETOT += welveVia.ResultsLANBENOR.CHARGEEL;
            }
            // The leaving state is looked up at TH_LGT and the actual outlet pressure, so
            // enthalpyDifference tracks the pressure drop.
            double stateTemperature = welveVia.ResultsLANBENOR.TH_LGT - welveVia.ResultsLANBENOR.absoluteZero;
            double statePressure = outletPressure;
            int stateMode = 1;
            double stateDensity = 0;
            double stateEnthalpy = 0;
            welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateDensity, ref stateEnthalpy, out status, out message);
            welveVia.ResultsLANBENOR.TH_LGH = stateEnthalpy;
            // The enthalpy difference is refreshed at the actual outlet pressure for the next
            // circuit pass.
            enthalpyDifference = welveVia.ResultsLANBENOR.TH_EGH - welveVia.ResultsLANBENOR.TH_LGH;
            // ETIG, EPIG and EHIG receive the last segment's inlet values, because the inlet
            // variables are overwritten for every segment.
            welveVia.ResultsLANBENOR.TIAS = airOutletTemperature;
            welveVia.ResultsLANBENOR.ETIG = inletTemperature;
            welveVia.ResultsLANBENOR.ETUG = outletTemperature;
            welveVia.ResultsLANBENOR.EPIG = inletPressure;
            welveVia.ResultsLANBENOR.EPUG = outletPressure;
            welveVia.ResultsLANBENOR.EHIG = inletEnthalpy;
            welveVia.ResultsLANBENOR.EHUG = outletEnthalpy;
        }
        /// <summary>
        /// Solves one vapour segment by fixed-point iteration. It guesses an enthalpy drop, finds
        /// the heat, air outlet and outlet temperature from the mean state, and updates the gas and
        /// air coefficients. The log-mean temperature difference then gives a new heat and enthalpy
        /// drop, and a pressure drop gives a new outlet pressure. The loop repeats until the outlet
        /// enthalpy changes by less than 0.2 %. A sign change in the temperature differences sets
        /// IFLAG 2 and returns.
        /// </summary>
        private void SolveSegment(double inletTemperature, ref double outletTemperature, double inletPressure, ref double outletPressure,
            double inletEnthalpy, ref double outletEnthalpy, double enthalpyDifference, int segment,
            ref double heat, double area, double exchangedHeat, ref double pressureDrop,
            ref double airOutletTemperature, double airInletTemperature, double airSpecificHeat, double densityRatio,
            double moistDensityRatio, double massFlow, double airFlow,
            ref double charge, out int status, out string message)
        {
            // The outlet pressure starts equal to the inlet, so the first mean pressure is the
            // inlet pressure.
            outletPressure = inletPressure;
            // The first guess weights the enthalpy drop toward the inlet segments. With N = 10,
            // segment 1 gets 1.4× the mean share and segment 10 gets 0.5×.
            double enthalpyDrop = enthalpyDifference / welveVia.ResultsLANBENOR.N
                * (1 + (welveVia.ResultsLANBENOR.N / 2 - segment) / welveVia.ResultsLANBENOR.N);
            // For example, an enthalpyDifference of 200000 with N = 10 gives 28000 for segment 1.
            outletEnthalpy = inletEnthalpy - enthalpyDrop;
            int iteration = 0;
            double relativeChange;

            do
            {
                iteration = iteration + 1;

                // Each pass starts from the current enthalpy drop: the guess on the first pass,
                // the log-mean result after that.
                heat = enthalpyDrop * massFlow;
                // For example, 500 W with 0.2 kg/s of air at cp 1005 gives an air outlet 2.49
                // degrees below the inlet.
                airOutletTemperature = airInletTemperature - heat / (airFlow * airSpecificHeat);
                double meanPressure = (inletPressure + outletPressure) / 2;
                double meanEnthalpy = (inletEnthalpy + outletEnthalpy) / 2;
                double statePressure = meanPressure;
                // Mode 4 is called with pressure and enthalpy set and temperature 0. The routine
                // reads the state from those two.
                int stateMode = 4;
                double stateTemperature = 0;
                double stateDensity = 0;

                welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode,
                        ref stateTemperature, ref statePressure, ref stateDensity, ref meanEnthalpy,
                        out status, out message);

                // The outlet temperature comes from dividing the enthalpy drop by the value in
                // ScaledDensity at the mean state. A zero value yields infinity, which is caught
                // just below.
                outletTemperature = inletTemperature - enthalpyDrop / welveVia.ResultsLANBENOR.Helpers.ScaledDensity;
                if (double.IsInfinity(outletTemperature) || double.IsNaN(outletTemperature))
                {
                    message = StringTable.c6ef523d98b82b457ad9a53aa1d71d33a(1278);
                    return;
                }

                // This mean uses the provisional outlet temperature. The vapour pressure drop
                // below is evaluated at it.
                double meanTemperature = (inletTemperature + outletTemperature) / 2.0;
                // ALFAG and ALFAS are updated here, and the overall coefficient below uses ALFAG.
                ComputeGasSideCoefficients(segment, massFlow, heat, area, inletTemperature, outletTemperature, inletPressure,
                    outletPressure, out status, out message);
                double meanAirTemperature = (airOutletTemperature + airInletTemperature) / 2.0;
                // IALF latches the air-side coefficient and surface efficiency after the first
                // segment. Every later segment reuses them until PrepareInputs or
                // RunRefrigerantSolver resets IALF.
                if (welveVia.ResultsLANBENOR.IALF == 0)
                {
                    // The air-side coefficient uses the mean air temperature of the first segment
                    // that reaches this point. The wet bulb stays at the entering value.
                    PsychrometricCoil psychro = new PsychrometricCoil();
                    if (welveVia.ResultsLANBENOR.ALFAAR_ZENLETIX == 1)
                    {
                        psychro.CalculateDryCoilHeatTransfer(meanAirTemperature, welveVia.ResultsLANBENOR.TH_EAT_WB, welveVia.ResultsLANBENOR.TH_A_PB,
                            welveVia.ResultsLANBENOR.TH_AIR_SPD, welveVia.ResultsLANBENOR.PA / 1000.0, welveVia.ResultsLANBENOR.DM_FL / 1000.0,
                            welveVia.ResultsLANBENOR.NT, welveVia.ResultsLANBENOR.GEOM, welveVia.ResultsLANBENOR.DM_TETA, welveVia.ResultsLANBENOR.DM_LH / 1000.0, welveVia.ResultsLANBENOR.DM_LP / 1000.0, out welveVia.ResultsLANBENOR.ALFAA);
                    }
                    else if (welveVia.ResultsLANBENOR.ALFAAR_ZENLETIX == 2)
                    {
                        psychro.CalculateWetCoilHeatTransfer(meanAirTemperature, welveVia.ResultsLANBENOR.TH_EAT_WB, welveVia.ResultsLANBENOR.TH_A_PB,
                            welveVia.ResultsLANBENOR.TH_AIR_SPD, welveVia.ResultsLANBENOR.PA / 1000.0, welveVia.ResultsLANBENOR.DM_FL / 1000.0,
                            welveVia.ResultsLANBENOR.NT, welveVia.ResultsLANBENOR.GEOM, welveVia.ResultsLANBENOR.DM_TETA, welveVia.ResultsLANBENOR.DM_LH / 1000.0, welveVia.ResultsLANBENOR.DM_LP / 1000.0, out welveVia.ResultsLANBENOR.ALFAA);
                    }
                    else
                    {
                        psychro.CalculateCoilFilmCoefficient(meanAirTemperature, welveVia.ResultsLANBENOR.TH_EAT_WB, welveVia.ResultsLANBENOR.TH_A_PB,
                            welveVia.ResultsLANBENOR.TH_AIR_SPD, welveVia.ResultsLANBENOR.PA / 1000.0, welveVia.ResultsLANBENOR.DM_FL / 1000.0,
                            welveVia.ResultsLANBENOR.NT, welveVia.ResultsLANBENOR.GEOM, welveVia.ResultsLANBENOR.DM_TETA, welveVia.ResultsLANBENOR.DM_LH / 1000.0, welveVia.ResultsLANBENOR.DM_LP / 1000.0, out welveVia.ResultsLANBENOR.ALFAA);
                    }

                    CoilCorrelations correlations = new CoilCorrelations();
                    double finEfficiency;
                    // The out value is the fin efficiency that feeds ETAST, the surface efficiency
                    // used in this routine.
                    correlations.ComputeFlowCoefficient(welveVia.ResultsLANBENOR.ALFAA, out finEfficiency);
                    if (welveVia.ResultsLANBENOR.DM_SPV > 0)
                    {
                        // When DM_SPV is positive, the fin efficiency is reduced in proportion to
                        // ALFAA·DM_SPV/TH_VCON. A large enough product makes the efficiency
                        // negative.
                        finEfficiency = (1 - welveVia.ResultsLANBENOR.ALFAA * welveVia.ResultsLANBENOR.DM_SPV / welveVia.ResultsLANBENOR.TH_VCON) * finEfficiency;
                    }
                    welveVia.ResultsLANBENOR.ETAST = 1 - (welveVia.ResultsLANBENOR.RA2 / welveVia.ResultsLANBENOR.RA1) * (1 - finEfficiency);
                    welveVia.ResultsLANBENOR.IALF = 1;
                }

                // The overall coefficient is the refrigerant film in series with the air side. For
                // example, ALFAG 500, RA1 20, ALFAA 50 and ETAST 0.8 give 1/(0.002 + 0.00125) ≈
                // 308.
                double overallCoefficient = 1 / (1 / welveVia.ResultsLANBENOR.ALFAG + 1 / welveVia.ResultsLANBENOR.RA1 / welveVia.ResultsLANBENOR.ALFAA / welveVia.ResultsLANBENOR.ETAST);
                // Both differences are refrigerant minus air at the same end. The log mean
                // therefore works for either sign, as long as both signs match.
                double inletDifference = inletTemperature - airInletTemperature;
                double outletDifference = outletTemperature - airOutletTemperature;

                double meanDifference = (inletDifference + outletDifference) / 2.0;
                // A zero or negative ratio means the refrigerant and air temperature differences
                // have opposite signs, so no log-mean exists. IFLAG 2 tells the caller to cut the
                // flow.
                if (inletDifference / outletDifference <= 0)
                {
                    welveVia.ResultsLANBENOR.IFLAG = 2;
                    return;
                }
                // The log-mean is used only when the two differences differ by more than 0.1 %.
                // Closer than that, the arithmetic mean avoids 0/0 from Log(1).
                if (Math.Abs(inletDifference / outletDifference - 1) > 0.001)
                {
                    // For example, differences of 30 and 10 give 20/ln 3 ≈ 18.2 instead of the
                    // arithmetic 20.
                    meanDifference = (inletDifference - outletDifference) / Math.Log(inletDifference / outletDifference);
                }
                // The heat is the inside area times the log-mean difference times the overall
                // coefficient.
                heat = area * meanDifference * overallCoefficient;
                // A zero massFlow makes the enthalpy drop infinite. The later lookups then receive
                // a non-finite enthalpy.
                enthalpyDrop = heat / massFlow;
                double previousOutletEnthalpy = outletEnthalpy;
                outletEnthalpy = inletEnthalpy - enthalpyDrop;
                // The pressure drop uses the mean temperature and mean pressure of this pass.
                // CHARGEEL receives this segment's vapour charge.
                ComputeVaporPressureDrop(massFlow, area, meanTemperature, meanPressure,
                    out pressureDrop, out welveVia.ResultsLANBENOR.CHARGEEL, out status, out message);
                // The new outlet pressure feeds the mean pressure of the next pass and becomes the
                // next segment's inlet.
                outletPressure = inletPressure - pressureDrop;
                double outletStateEnthalpy = outletEnthalpy;
                double outletStatePressure = outletPressure;
                stateMode = 4;
                double outletStateTemperature = 0;
                // The outlet temperature is looked up from the outlet pressure and enthalpy, again
                // in mode 4.
                welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref outletStateTemperature, ref outletStatePressure, ref stateDensity, ref outletStateEnthalpy,
                    out status, out message);
                // The temperature from the lookup is shifted back to the result scale. The caller
                // passes it to the next segment as its inlet.
                outletTemperature = outletStateTemperature + welveVia.ResultsLANBENOR.absoluteZero;
                // The segment converges once the outlet enthalpy changes by less than 0.2 %
                // between passes. No iteration cap exists, so a case that never settles keeps
                // looping.
                relativeChange = Math.Abs((outletEnthalpy - previousOutletEnthalpy) / outletEnthalpy);
            } while (!(relativeChange < 0.002));

            double finalEnthalpy = 0;
            double finalPressure = outletPressure;
            int finalMode = 1;
            double finalTemperature = outletTemperature - welveVia.ResultsLANBENOR.absoluteZero;
            double finalDensity = 0;
            welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(finalMode, ref finalTemperature,
                    ref finalPressure, ref finalDensity, ref finalEnthalpy,
                    out status, out message);
            // The running total of the vapour-side pressure drop. SolveCircuit resets it to zero
            // for each circuit solve.
            welveVia.ResultsLANBENOR.TH_DPF = welveVia.ResultsLANBENOR.TH_DPF + pressureDrop;
        }
        /// <summary>
        /// Rates a two-phase segment of fixed area. It iterates the condensing coefficient through
        /// UpdateAirSideCoefficient, then the heat from a log-mean difference, the outlet quality
        /// from the enthalpy, and the pressure drop. With TH_EXCH_TYP 1 the air outlet is found
        /// from the inlet; otherwise the air inlet is found from the outlet. dryFlag 1 marks a
        /// segment that finished condensing. IFLAG 3 marks no positive driving difference or a
        /// crossing.
        /// </summary>
        private void SolveCondensingSegment(double quality, double pressure, ref double pressureDrop, ref double airOutletTemperature,
            ref double airInletTemperature, double airSpecificHeat, ref int dryFlag, double massFlow,
            double airFlow, double area, ref double heat, ref double outletQuality, ref double charge,
            out int status, out string message)
        {
            // dryFlag is cleared on entry, so a return through any path other than the
            // zero-quality one leaves it at 0.
            dryFlag = 0;
            double outletPressure = pressure;
            // With outletPressure equal to pressure, the first mean pressure is the inlet
            // pressure. Each later pass averages with the new outlet pressure.
            double meanPressure = (pressure + outletPressure) / 2;
            double meanQuality = quality;
            double meanAirTemperature = airOutletTemperature;
            double heatRatio = 0;
            double airRatio = 1;
            // In counterflow (any TH_EXCH_TYP other than 1), the caller's air outlet is kept and
            // is the starting point for the air side.
            if (welveVia.ResultsLANBENOR.TH_EXCH_TYP == 1)
            {
                // With TH_EXCH_TYP 1, the air outlet is overwritten with -200 as a placeholder.
                // The real value is computed inside the loop.
                airOutletTemperature = -200;
            }
            double statePressure = pressure;
            double stateTemperature = 0;
            int stateMode = 1;
            double stateDensity = 0;
            double stateEnthalpy = 0;
            welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateDensity, ref stateEnthalpy, out status, out message);
            // inletEnthalpy is built as the saturation temperature plus LatentHeat times quality,
            // and below it is compared directly with air temperatures.
            double inletEnthalpy = stateTemperature + welveVia.ResultsLANBENOR.absoluteZero + welveVia.ResultsLANBENOR.Helpers.LatentHeat * quality;
            // The refrigerant enthalpy is interpolated by quality between the two saturation
            // fields. For example, x = 0.5 between 250000 and 420000 gives 335000.
            double inletRefrigerantEnthalpy = welveVia.ResultsLANBENOR.Helpers.LowerTemperature + quality *
                (welveVia.ResultsLANBENOR.Helpers.UpperTemperature - welveVia.ResultsLANBENOR.Helpers.LowerTemperature);
            double previousEnthalpy = inletEnthalpy;
            // The mass flux is the flow over the bore area. For example, 0.02 kg/s in an 8 mm bore
            // (5.03e-5 m²) gives about 398.
            double massFlux = massFlow / (Math.PI * Math.Pow(welveVia.ResultsLANBENOR.TDI, 2) / 4);
            // 3000 seeds the wall-difference estimate before any ALFAC has been computed.
            double previousCoefficient = 3000;

            // Every distinct deviation is kept, so the check below can spot a coefficient loop
            // that keeps returning to the same values.
            List<double> deviations = new List<double>();
            int repeats = 0;
            double newAirOutlet = 0;
            double newAirInlet = 0;

            while (true)
            {
                statePressure = meanPressure;
                stateTemperature = 0;
                welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateDensity, ref stateEnthalpy, out status, out message);
                // The wall temperature difference assumes the last coefficient guess. The starting
                // guess is 3000. The air-side resistance is expressed through ALFAA·ETAT·RA1.
                double wallDifference = (stateTemperature + welveVia.ResultsLANBENOR.absoluteZero + welveVia.ResultsLANBENOR.Helpers.LatentHeat * meanQuality - meanAirTemperature) / (1 + previousCoefficient / (welveVia.ResultsLANBENOR.ALFAA * welveVia.ResultsLANBENOR.ETAT * welveVia.ResultsLANBENOR.RA1));
                UpdateAirSideCoefficient(meanQuality, massFlux, wallDifference);
                // The deviation is measured relative to the sum of the new and old coefficient,
                // halved. It converges below 0.001.
                double deviation = Math.Abs((welveVia.ResultsLANBENOR.ALFAC - previousCoefficient) / (welveVia.ResultsLANBENOR.ALFAC + previousCoefficient) / 2);
                // An exact repeat of an earlier deviation counts as a cycle. More than ten repeats
                // ends the loop with the same non-finite-result message.
                if (deviations.Contains(deviation))
                {
                    repeats++;
                }
                else
                {
                    deviations.Add(deviation);
                }
                if (double.IsInfinity(deviation) || double.IsNaN(deviation) || repeats > 10)
                {
                    message = StringTable.c6ef523d98b82b457ad9a53aa1d71d33a(1278);
                    return;
                }
                // For example, a new ALFAC of 3100 against 3000 gives 100/6100/2 ≈ 0.0082. The
                // loop repeats with 3100 as the guess.
                if (!(deviation < 0.001))
                {
                    previousCoefficient = welveVia.ResultsLANBENOR.ALFAC;
                    continue;
                }
                // Same series form as the vapour segments, with the condensing coefficient ALFAC
                // and the surface efficiency ETAT.
                double overallCoefficient = 1 / (1 / welveVia.ResultsLANBENOR.ALFAC + 1 / welveVia.ResultsLANBENOR.RA1 / welveVia.ResultsLANBENOR.ALFAA / welveVia.ResultsLANBENOR.ETAT);
                double inletDifference = 0;
                if (welveVia.ResultsLANBENOR.TH_EXCH_TYP == 1)
                {
                    // In parallel flow the refrigerant inlet faces the air inlet. In counterflow
                    // it faces the air outlet.
                    inletDifference = inletEnthalpy - airInletTemperature;
                }
                else
                {
                    inletDifference = inletEnthalpy - airOutletTemperature;
                }
                // On the first pass heatRatio is 0 and airRatio is 1, so the exponent reduces to
                // +UA/(m·cp) of the air. Later passes substitute the refrigerant-to-air
                // temperature change ratio.
                double outletDifference = inletDifference * Math.Exp(-overallCoefficient * area * (1 / (airFlow * airSpecificHeat) * (heatRatio / airRatio) - 1 / (airFlow * airSpecificHeat)));
                // The log mean replaces this average unless the two differences agree within 0.1
                // %.
                double meanDifference = (inletDifference + outletDifference) / 2;
                if (Math.Abs(inletDifference / outletDifference - 1) > 0.001)
                {
                    meanDifference = (inletDifference - outletDifference) / Math.Log(inletDifference / outletDifference);
                }
                // The return leaves heat, outletQuality and the air temperatures at their values
                // from the previous pass.
                if (meanDifference <= 0)
                {
                    welveVia.ResultsLANBENOR.IFLAG = 3;
                    return;
                }
                // The heat is the segment area times the mean difference times the overall
                // coefficient.
                heat = area * meanDifference * overallCoefficient;
                // The outlet refrigerant enthalpy is the inlet enthalpy less the heat per unit of
                // refrigerant flow.
                double outletRefrigerantEnthalpy = inletRefrigerantEnthalpy - heat / massFlow;
                newAirOutlet = 0;
                newAirInlet = 0;
                // Only one of the two new air temperatures is set, depending on the flow
                // arrangement. The other stays 0.
                if (welveVia.ResultsLANBENOR.TH_EXCH_TYP == 1)
                {
                    newAirOutlet = airInletTemperature - heat / (airFlow * airSpecificHeat);
                }
                else
                {
                    newAirInlet = airOutletTemperature + heat / (airFlow * airSpecificHeat);
                }
                statePressure = meanPressure;
                stateTemperature = 0;
                stateMode = 1;
                welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateDensity, ref stateEnthalpy, out status, out message);
                // The pressure drop uses the outletQuality from the previous pass. On the first
                // pass that is the caller's value.
                ComputeTwoPhasePressureDrop(massFlux, quality, outletQuality, area, out pressureDrop, out charge);
                outletPressure = pressure - pressureDrop;
                statePressure = outletPressure;
                stateTemperature = 0;
                stateMode = 1;
                welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateDensity, ref stateEnthalpy, out status, out message);
                // For example, an outlet enthalpy of 300000 between 250000 and 420000 gives
                // (300000 - 250000)/170000 ≈ 0.294.
                outletQuality = (outletRefrigerantEnthalpy - welveVia.ResultsLANBENOR.Helpers.LowerTemperature) / (welveVia.ResultsLANBENOR.Helpers.UpperTemperature - welveVia.ResultsLANBENOR.Helpers.LowerTemperature);
                // Quality at or below zero means the segment finished condensing. dryFlag = 1
                // tells the caller to switch to the subcooling path.
                if (outletQuality <= 0)
                {
                    outletQuality = 0;
                    dryFlag = 1;
                    return;
                }

                dryFlag = 0;
                // Built the same way as inletEnthalpy, at the outlet pressure and quality, so the
                // two can be compared across passes.
                double outletEnthalpy = stateTemperature + welveVia.ResultsLANBENOR.absoluteZero + welveVia.ResultsLANBENOR.Helpers.LatentHeat * outletQuality;
                // In counterflow (TH_EXCH_TYP other than 1) newAirOutlet stays 0. The test then
                // only checks that the refrigerant enthalpy is positive.
                if (outletEnthalpy - newAirOutlet < 0)
                {
                    welveVia.ResultsLANBENOR.IFLAG = 3;
                    return;
                }

                if (welveVia.ResultsLANBENOR.TH_EXCH_TYP == 1)
                {
                    // Parallel flow converges when both the refrigerant enthalpy and the air
                    // outlet temperature move by no more than 0.05 between passes.
                    if (Math.Abs(previousEnthalpy - outletEnthalpy) > 0.05 ||
                        Math.Abs(airOutletTemperature - newAirOutlet) > 0.05)
                    {
                        previousEnthalpy = outletEnthalpy;
                        airOutletTemperature = newAirOutlet;
                        meanAirTemperature = (airOutletTemperature + airInletTemperature) / 2.0;
                        meanPressure = (pressure + outletPressure) / 2.0;
                        meanQuality = (quality + outletQuality) / 2.0;
                        heatRatio = inletEnthalpy - previousEnthalpy;
                        airRatio = airInletTemperature - airOutletTemperature;
                        continue;
                    }
                    // The converged air outlet is returned through the ref parameter. heat,
                    // outletQuality, pressureDrop and charge hold this pass's values.
                    airOutletTemperature = newAirOutlet;
                    return;
                }
                // Counterflow converges when the refrigerant value and the air inlet each move by
                // no more than 0.05.
                if (!(Math.Abs(previousEnthalpy - outletEnthalpy) > 0.05) &&
                    !(Math.Abs(airInletTemperature - newAirInlet) > 0.05))
                {
                    break;
                }
                // For the next pass, the mean air temperature, mean pressure and mean quality are
                // updated, and heatRatio and airRatio feed the exponent.
                previousEnthalpy = outletEnthalpy;
                airInletTemperature = newAirInlet;
                meanAirTemperature = (airOutletTemperature + airInletTemperature) / 2.0;
                meanPressure = (pressure + outletPressure) / 2.0;
                meanQuality = (quality + outletQuality) / 2.0;
                heatRatio = inletEnthalpy - previousEnthalpy;
                airRatio = airInletTemperature - airOutletTemperature;
            }
            // Reached only from the counterflow convergence break. The air inlet takes the value
            // from the last pass.
            airInletTemperature = newAirInlet;
        }
        /// <summary>
        /// Sizes a two-phase segment instead of rating it. The heat is fixed at what brings the
        /// refrigerant from its inlet quality to saturated liquid, and the loop solves for the area
        /// that carries it with the current coefficients and temperature differences. outletQuality
        /// is set to 0. A non-positive mean difference or a refrigerant-air crossing breaks the
        /// loop and sets IFLAG 4.
        /// </summary>
        private void SizeCondensingSegment(double quality, double pressure, ref double pressureDrop, ref double airOutletTemperature,
            ref double airInletTemperature, double airSpecificHeat, ref int dryFlag, double massFlow,
            double airFlow, ref double area, ref double heat, ref double outletQuality, ref double charge,
            out int status, out string message)
        {
            double outletPressure = pressure;
            double meanPressure = (pressure + outletPressure) / 2.0;
            double meanQuality = quality;
            // The coefficient iteration starts from the air temperature at the refrigerant inlet
            // end: the air outlet in parallel flow, the air inlet in counterflow.
            double meanAirTemperature = 0;
            if (welveVia.ResultsLANBENOR.TH_EXCH_TYP == 1)
            {
                meanAirTemperature = airOutletTemperature;
            }
            else
            {
                meanAirTemperature = airInletTemperature;
            }
            // As in SolveCondensingSegment, parallel flow overwrites the air outlet with -200
            // before the loop computes it.
            if (welveVia.ResultsLANBENOR.TH_EXCH_TYP == 1)
            {
                airOutletTemperature = -200;
            }
            double statePressure = pressure;
            double stateTemperature = 0;
            int stateMode = 1;
            double stateDensity = 0;
            double stateEnthalpy = 0;
            welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateDensity, ref stateEnthalpy, out status, out message);
            // inletEnthalpy is the saturation temperature plus LatentHeat times quality, compared
            // with air temperatures below.
            double inletEnthalpy = stateTemperature + welveVia.ResultsLANBENOR.absoluteZero + welveVia.ResultsLANBENOR.Helpers.LatentHeat * quality;
            double inletRefrigerantEnthalpy = welveVia.ResultsLANBENOR.Helpers.LowerTemperature + quality *
                (welveVia.ResultsLANBENOR.Helpers.UpperTemperature - welveVia.ResultsLANBENOR.Helpers.LowerTemperature);
            double previousEnthalpy = inletEnthalpy;
            double massFlux = massFlow / (Math.PI * Math.Pow(welveVia.ResultsLANBENOR.TDI, 2) / 4);
            // 3000 seeds the wall-difference estimate before the first ALFAC exists.
            double previousCoefficient = 3000;
            double deviation = 0;
            while (true)
            {
                statePressure = meanPressure;
                stateTemperature = 0;
                welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateDensity, ref stateEnthalpy, out status, out message);
                double wallDifference = (stateTemperature + welveVia.ResultsLANBENOR.absoluteZero + welveVia.ResultsLANBENOR.Helpers.LatentHeat * meanQuality - meanAirTemperature) / (1 + previousCoefficient / (welveVia.ResultsLANBENOR.ALFAA * welveVia.ResultsLANBENOR.ETAT * welveVia.ResultsLANBENOR.RA1));
                UpdateAirSideCoefficient(meanQuality, massFlux, wallDifference);
                deviation = Math.Abs((welveVia.ResultsLANBENOR.ALFAC - previousCoefficient) / (welveVia.ResultsLANBENOR.ALFAC + previousCoefficient) / 2);
                // Unlike SolveCondensingSegment, this loop keeps no deviation history, so nothing
                // here limits repeated cycling.
                if (!(deviation < 0.001))
                {
                    previousCoefficient = welveVia.ResultsLANBENOR.ALFAC;
                    if (deviation >= 0.001)
                    {
                        continue;
                    }
                }
                // The overall coefficient combines ALFAC with the air side through RA1, ALFAA and
                // ETAT.
                double overallCoefficient = 1 / (1 / welveVia.ResultsLANBENOR.ALFAC + 1 / welveVia.ResultsLANBENOR.RA1 / welveVia.ResultsLANBENOR.ALFAA / welveVia.ResultsLANBENOR.ETAT);
                double inletDifference = 0;
                if (welveVia.ResultsLANBENOR.TH_EXCH_TYP == 1)
                {
                    inletDifference = inletEnthalpy - airInletTemperature;
                }
                else
                {
                    inletDifference = inletEnthalpy - airOutletTemperature;
                }
                statePressure = outletPressure;
                stateTemperature = 0;
                stateMode = 1;
                welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateDensity, ref stateEnthalpy, out status, out message);
                // previousEnthalpy is reused as the outlet saturation temperature at the current
                // outlet pressure, since the outlet is saturated liquid.
                previousEnthalpy = stateTemperature + welveVia.ResultsLANBENOR.absoluteZero;
                double liquidEnthalpy = welveVia.ResultsLANBENOR.Helpers.LowerTemperature;
                double outletDifference;
                if (welveVia.ResultsLANBENOR.TH_EXCH_TYP == 1)
                {
                    outletDifference = previousEnthalpy - airOutletTemperature;
                }
                else
                {
                    outletDifference = previousEnthalpy - airInletTemperature;
                }
                // The outlet difference is taken against the air at the refrigerant outlet end,
                // matching the arrangement chosen for inletDifference.
                double meanDifference = (inletDifference + outletDifference) / 2;
                // The same 0.1 % guard against Log(1) as in the other segment solvers.
                if (Math.Abs(inletDifference / outletDifference - 1) > 0.001)
                {
                    meanDifference = (inletDifference - outletDifference) / Math.Log(inletDifference / outletDifference);
                }
                // A non-positive mean difference breaks out and reaches the IFLAG 4 line.
                if (meanDifference <= 0)
                {
                    break;
                }
                // In sizing mode the heat is fixed: it is everything needed to reach saturated
                // liquid. The area is what the loop solves for.
                heat = massFlow * (inletRefrigerantEnthalpy - liquidEnthalpy);
                // For example, a heat of 3400 with a mean difference of 10 and an overall
                // coefficient of 300 gives an area of about 1.13.
                area = heat / (meanDifference * overallCoefficient);
                double newAirOutlet = 0;
                double newAirInlet = 0;
                if (welveVia.ResultsLANBENOR.TH_EXCH_TYP == 1)
                {
                    newAirOutlet = airInletTemperature - heat / (airFlow * airSpecificHeat);
                }
                else
                {
                    // This subtracts the heat from the air outlet. The sign is the reverse of
                    // SolveCondensingSegment, which adds it.
                    newAirInlet = airOutletTemperature - heat / (airFlow * airSpecificHeat);
                }
                statePressure = meanPressure;
                stateTemperature = 0;
                stateMode = 1;
                welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateDensity, ref stateEnthalpy, out status, out message);
                ComputeTwoPhasePressureDrop(massFlux, quality, outletQuality, area, out pressureDrop, out charge);
                outletPressure = pressure - pressureDrop;
                statePressure = outletPressure;
                stateTemperature = 0;
                stateMode = 1;
                welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateDensity, ref stateEnthalpy, out status, out message);

                // The sized segment ends as saturated liquid, so the outlet quality is 0 for the
                // mean-quality update and the next pressure drop.
                outletQuality = 0;

                double outletEnthalpy = stateTemperature + welveVia.ResultsLANBENOR.absoluteZero;
                // In counterflow newAirOutlet stays 0, so this only checks that the outlet
                // saturation temperature is not negative.
                if (outletEnthalpy - newAirOutlet < 0)
                {
                    break;
                }
                // Parallel flow converges when the refrigerant value and the air outlet each move
                // by no more than 0.05. It then returns with area, heat and air outlet set.
                if (welveVia.ResultsLANBENOR.TH_EXCH_TYP == 1)
                {
                    if (Math.Abs(previousEnthalpy - outletEnthalpy) > 0.05 ||
                        Math.Abs(airOutletTemperature - newAirOutlet) > 0.05)
                    {
                        previousEnthalpy = outletEnthalpy;
                        airOutletTemperature = newAirOutlet;
                        meanAirTemperature = (airOutletTemperature + airInletTemperature) / 2.0;
                        meanPressure = (pressure + outletPressure) / 2.0;
                        meanQuality = (quality + outletQuality) / 2.0;
                    }
                    else
                    {
                        airOutletTemperature = newAirOutlet;
                        return;
                    }
                }
                else if (Math.Abs(previousEnthalpy - outletEnthalpy) > 0.05 ||
                         Math.Abs(airInletTemperature - newAirInlet) > 0.05)
                {
                    // Counterflow carries the new air inlet and the updated means into the next
                    // pass.
                    previousEnthalpy = outletEnthalpy;
                    airInletTemperature = newAirInlet;
                    meanAirTemperature = (airOutletTemperature + airInletTemperature) / 2.0;
                    meanPressure = (pressure + outletPressure) / 2.0;
                    meanQuality = (quality + outletQuality) / 2.0;
                }
                else
                {
                    return;
                }
            }
            // IFLAG 4 is reached only when the loop breaks on a non-positive mean difference or on
            // a refrigerant-air crossing.
            welveVia.ResultsLANBENOR.IFLAG = 4;
        }
        /// <summary>
        /// Rates a subcooled-liquid segment of fixed area. The air at both ends starts equal, and
        /// the mean refrigerant and air temperatures are iterated. Each pass gives the liquid
        /// coefficient, an outlet difference from an effectiveness-type exponent, heat, outlet
        /// temperature and a liquid pressure drop. The loop stops when both means move by 0.5
        /// degrees or less. subcooling returns the outlet saturation temperature minus the liquid
        /// outlet temperature.
        /// </summary>
        private void SolveSubcoolingSegment(ref double subcooling, double pressure, ref double airOutletTemperature, ref double airInletTemperature, double airSpecificHeat, double densityRatio,
            double moistDensityRatio, double massFlow, double airFlow, double area, ref double outletTemperature,
            ref double pressureDrop, ref double heat, ref double charge,
            out int status, out string message)
        {
            // Parallel flow sets the air outlet equal to the inlet, and counterflow does the
            // reverse. The first mean air temperature is then just the known end.
            if (welveVia.ResultsLANBENOR.TH_EXCH_TYP == 1)
            {
                airOutletTemperature = airInletTemperature;
            }
            else
            {
                airInletTemperature = airOutletTemperature;
            }
            double stateTemperature = 0;
            double statePressure = pressure;
            int stateMode = 1;
            double stateDensity = 0;
            double stateEnthalpy = 0;
            welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature,
                ref statePressure, ref stateDensity,
                ref stateEnthalpy, out status, out message);
            // Temperature is passed as 0 with the inlet pressure, so the lookup gives the
            // saturation temperature, which serves as the liquid inlet temperature.
            double saturationTemperature = stateTemperature + welveVia.ResultsLANBENOR.absoluteZero;
            double outletSaturationTemperature = saturationTemperature;
            // The outlet saturation temperature starts at the inlet value, so the first mean
            // refrigerant temperature equals the saturation temperature.
            double meanTemperature = (outletSaturationTemperature + saturationTemperature) / 2.0;
            double meanAirTemperature = (airOutletTemperature + airInletTemperature) / 2.0;
            while (true)
            {
                stateTemperature = meanTemperature - welveVia.ResultsLANBENOR.absoluteZero;
                statePressure = 0;
                stateMode = 1;
                stateDensity = 0;
                stateEnthalpy = 0;
                welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature,
                    ref statePressure, ref stateDensity,
                    ref stateEnthalpy, out status, out message);
                // The liquid coefficient is evaluated at the current mean refrigerant temperature,
                // so it changes as the loop moves that mean.
                ComputeSubcooledCoefficient(massFlow, meanTemperature, out status, out message);

                // The fin efficiency is recomputed every pass from the current ALFAA. Geometries 5
                // and 6 have no fins and keep ETAT at 1.
                if (welveVia.ResultsLANBENOR.GEOM == 5 || welveVia.ResultsLANBENOR.GEOM == 6)
                {
                    welveVia.ResultsLANBENOR.ETAT = 1;
                }
                else
                {
                    CoilCorrelations correlations = new CoilCorrelations();
                    double finEfficiency;
                    correlations.ComputeFlowCoefficient(welveVia.ResultsLANBENOR.ALFAA, out finEfficiency);
                    welveVia.ResultsLANBENOR.ETAT = 1 - (welveVia.ResultsLANBENOR.RA2 / welveVia.ResultsLANBENOR.RA1) *
                                                            (1 - finEfficiency);
                }

                // Series form as in the other segment routines, with the liquid coefficient
                // ALFASOT.
                double overallCoefficient =
                        1 /
                        (1 / welveVia.ResultsLANBENOR.ALFASOT +
                        1 /
                        welveVia.ResultsLANBENOR.RA1 / welveVia.ResultsLANBENOR.ALFAA / welveVia.ResultsLANBENOR.ETAT);
                double inletDifference = 0;
                // The inlet difference is taken against the air at the refrigerant inlet end for
                // the chosen arrangement.
                if (welveVia.ResultsLANBENOR.TH_EXCH_TYP == 1)
                {
                    inletDifference = saturationTemperature - airInletTemperature;
                }
                else
                {
                    inletDifference = saturationTemperature - airOutletTemperature;
                }
                // The outlet difference follows the effectiveness exponent for a single stream.
                // The liquid capacity rate uses the value read from VaporViscosity as its specific
                // heat, matching the outlet temperature line below.
                double outletDifference = inletDifference * Math.Exp(-overallCoefficient * area * (1 / (massFlow * welveVia.ResultsLANBENOR.Helpers.VaporViscosity) - 1 / (airFlow * airSpecificHeat)));
                // The log mean replaces this average unless the two differences agree within 0.1
                // %.
                double meanDifference = (inletDifference + outletDifference) / 2.0;
                if (Math.Abs(inletDifference / outletDifference - 1) > 0.001)
                {
                    meanDifference = (inletDifference - outletDifference) / Math.Log(inletDifference / outletDifference);
                }
                // IFLAG 5 marks a subcooling segment with no positive driving temperature
                // difference.
                if (meanDifference <= 0)
                {
                    welveVia.ResultsLANBENOR.IFLAG = 5;
                    return;
                }
                // The heat is the area times the mean difference times the overall coefficient.
                heat = area * meanDifference * overallCoefficient;
                // The outlet liquid temperature falls from saturation by the heat over the liquid
                // capacity rate, using the same VaporViscosity field as the exponent above.
                outletTemperature = saturationTemperature - heat / (massFlow * welveVia.ResultsLANBENOR.Helpers.VaporViscosity);
                // Parallel flow updates the air outlet and counterflow the air inlet. Both use
                // heat/(airFlow·cp).
                if (welveVia.ResultsLANBENOR.TH_EXCH_TYP == 1)
                {
                    airOutletTemperature = airInletTemperature - heat / (airFlow * airSpecificHeat);
                }
                else
                {
                    airInletTemperature = airOutletTemperature - heat / (airFlow * airSpecificHeat);
                }

                // The liquid pressure drop and charge use the current mean temperature. The
                // pressure itself comes only from the outlet lookup below.
                ComputeLiquidPressureDrop(massFlow, area, meanTemperature, out pressureDrop, out charge, out status, out message);

                // The outlet pressure sets the outlet saturation temperature, which feeds both the
                // next mean temperature and the final subcooling.
                double outletPressure = pressure - pressureDrop;
                stateTemperature = 0;
                statePressure = outletPressure;
                stateMode = 1;
                stateDensity = 0;
                stateEnthalpy = 0;
                welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure,
                     ref stateDensity, ref stateEnthalpy,
                     out status, out message);

                // absoluteZero is added back to the saturation temperature at the outlet pressure.
                outletSaturationTemperature = stateTemperature + welveVia.ResultsLANBENOR.absoluteZero;
                // The new means are compared with the previous ones before being stored, so each
                // test measures one pass's change.
                double newMeanTemperature = (outletSaturationTemperature + saturationTemperature) / 2.0, newMeanAirTemperature = (airOutletTemperature + airInletTemperature) / 2.0;
                // The subcooling loop stops when the mean refrigerant and mean air temperatures
                // each move by 0.5 degrees or less.
                if (!(Math.Abs(meanTemperature - newMeanTemperature) > 0.5) && !(Math.Abs(meanAirTemperature - newMeanAirTemperature) > 0.5))
                {
                    break;
                }
                // The means are updated only when the loop continues. On exit, meanTemperature
                // still holds the value used for the last coefficient.
                meanAirTemperature = newMeanAirTemperature;
                meanTemperature = newMeanTemperature;
            }
            // For example, an outlet saturation temperature of 40 with a liquid outlet of 35 gives
            // 5 degrees of subcooling.
            subcooling = outletSaturationTemperature - outletTemperature;
            // Negative subcooling sets a message only. The computed outlet values are still
            // returned.
            if (subcooling < 0)
            {
                message = StringTable.c6ef523d98b82b457ad9a53aa1d71d33a(1344);
            }
        }
    }
}
