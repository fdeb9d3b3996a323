/*
 * Checks a coil request and builds the search space for the layout solver. VerifyCoil resolves the
 * geometry, validates inputs and derives pressure-drop and power limits. It then fills the shared
 * Candidates field with fin pitches in descending order and the shared RowRatios field with row
 * counts. Between those two steps it calls ComputeTubeLayout for tube counts, heights and working
 * tubes, and it ends by calling TrySolveLayout. ComputeTubeLayout needs GEOMETRIA already set,
 * because each of its height cases reads the tube pitch and side plate from it. Both methods
 * return false with errorMessage set on failure, and they turn any exception into its message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using welveVia;

namespace CoilDesign
{
    internal partial class CoilVerifier
    {
        /// <summary>
        /// A field holding -999999 is treated as unknown and gets computed. CALCOLO_VERIFICA
        /// chooses between checking a given layout and the forecast search over candidate values.
        /// The method returns true only when every step succeeds.
        /// </summary>
        internal static bool VerifyCoil(ref VariableList variableList, UnitConfiguration unitConfiguration, ref Variables variables, ref Variables outputVariables, string option, ref string errorMessage)
        {

            try
            {

                bool prepared = TryPrepareCoil(ref variables);

                #region Variabili per le geometrie

                Geometries geometries = Geometries.GetInstance();

                // The third argument is true only when the surface equals the string-table entry
                // 2354. The same entry is compared with GEOM in ComputeTubeLayout.
                Geometry geometry = geometries.FindGeometryBySurfaceState(variables.GEOM, variables.SURF, (variables.SURF == StringTable.GetString(2354)) ? true : false, variables.COIL_USE);


                // With no matching geometry, nothing after this point can run, because every pitch
                // and height step reads GEOMETRIA.
                if (geometry == null)
                {
                    errorMessage = StringTable.GetString(2373);
                    return false;
                }

                // The catalogue's SURF and OTTIM replace the requested ones, so later lookups by
                // surface use the values from the geometry that was actually found.
                variables.SURF = geometry.SURF;
                variables.OTTIM = geometry.OTTIM;
                variables.GEOMETRIA = geometry;

                //
                // Validazione dei dati di input
                //
                errorMessage = ValidationHelper.ValidateInputs(variables, StringTable.GetString(1714));

                // ValidateInputs signals success with an empty string. Any other text is passed to
                // the caller unchanged.
                if (errorMessage != "")
                    return false;

                Double firstTolerance = ValidationHelper.ParseDecimal(ValidationHelper.ReadConfigValue(ParameterCache.GetInstance().ConfigFilePath, StringTable.GetString(2384)));
                Double secondTolerance = ValidationHelper.ParseDecimal(ValidationHelper.ReadConfigValue(ParameterCache.GetInstance().ConfigFilePath, StringTable.GetString(2427)));
                // The larger of the two configured percentages widens the requested value.
                // Example: TH_FPD_RQ 200 with tolerances 5 and 10 gives 200 + 200 * 0.10 = 220.
                variables.TH_FPD_OK = variables.TH_FPD_RQ + (variables.TH_FPD_RQ * (Math.Max(firstTolerance, secondTolerance) / 100));

                //Calcolo potenze massime
                if (variables.TH_TOT_PW_NOM != -999999)
                {
                    // Example: nominal 100 with overload 0.1 gives a required power of 110. High
                    // and low margins of 0.05 then give a maximum of 115.5 and a minimum of 104.5.
                    // With a nominal of -999999 these three fields are left as they were.
                    variables.TH_TOT_PW_RQ = variables.TH_TOT_PW_NOM * (1 + variables.TH_OVR_PW_RQ);
                    variables.TH_TOT_PW_MX = variables.TH_TOT_PW_RQ * (1 + variables.TH_HIG_PW_OK);
                    variables.TH_TOT_PW_MN = variables.TH_TOT_PW_RQ * (1 - variables.TH_LOW_PW_OK);
                }

                String configValue = ValidationHelper.ReadConfigValue(ParameterCache.GetInstance().ConfigFilePath, StringTable.GetString(2456));

                #endregion

                //------------------------------------------------------------------------------------------------    
                // GESTIONE SPAZIATURE ALETTE
                //------------------------------------------------------------------------------------------------                

                #region variabili passo alette
                Candidates = new List<Double>();


                // Four sources are possible, checked in order: a fixed pitch, a minimum pitch plus
                // the next steps, a single parameter when verifying, or a configured or default
                // list.
                if (variables.PA != -999999 && variables.PA_MIN == false)
                {
                    Candidates.Add(variables.PA);
                }
                else if (variables.PA_MIN)
                {
                    // aggiungo il valore del passo immesso come VALORE REALE
                    Candidates.Add(variables.PA);
                    // ACQUISISCO LA VOCE DEL PASSO IMMESSO
                    XML_T_FINSPACE value = XML_T_FINSSPACE.GetInstance().FindByUnitAndValue(variables.PA, StringTable.GetString(2495));
                    // Starting from the table entry of the entered pitch, up to two entries with
                    // the following IDs are added. The chain stops at the first missing entry or
                    // zero real value, so the list holds one to three values.
                    if (value != null)
                    {
                        // ACQUISISCO IL PASSO SUCCESSIVO
                        value = XML_T_FINSSPACE.GetInstance().FindByUnitAndId(value.ID + 1, StringTable.GetString(2495));
                        if (value != null)
                        {
                            if (value.VALORE_REALE != 0)
                            {
                                Candidates.Add(value.VALORE_REALE);
                                // ACQUISISCO IL PASSO ANCORA SUCCESSIVO
                                value = XML_T_FINSSPACE.GetInstance().FindByUnitAndId(value.ID + 1, StringTable.GetString(2495));
                                if (value != null)
                                {
                                    if (value.VALORE_REALE != 0)
                                    {
                                        Candidates.Add(value.VALORE_REALE);
                                    }
                                }
                            }
                        }
                    }
                    // The list is put in descending order, so the largest pitch comes first.
                    Candidates.Sort();
                    Candidates.Reverse();
                }
                else if (variables.CALCOLO_VERIFICA && variables.PA_MIN == false)
                {                   
                    // In verification mode without a minimum pitch, the single candidate is the
                    // parameter value and no table lookup is made.
                    Candidates.Add(ParameterCache.GetInstance().GetParameterValue(StringTable.GetString(2500)));
                }
                else
                {
                    //
                    // Seleziono le spaziature relative alle alette NON MANUALI 
                    //

                    String unitCode = StringTable.GetString(2495);
                    ArrayList fs = XML_T_FINSSPACE.GetInstance().FindEntriesByUnit(unitCode);


                    List<String> finSpaceCodes = new List<string>();
                    // Codes entered by the user override the configured list. The entered codes
                    // are split on semicolons, so "2.1;2.5" gives two candidates.
                    if (variables.OPT_FS_CD != "")
                        finSpaceCodes = variables.OPT_FS_CD.Split(';').ToList();
                    else
                        finSpaceCodes = ValidationHelper.LoadXmlValues(ParameterCache.GetInstance().ConfigFilePath, StringTable.GetString(2509), StringTable.GetString(2934));


                    // A list made only of empty strings counts as having no codes, so it falls
                    // through to the default table positions below.
                    Boolean hasCodes = false;
                    foreach (String s in finSpaceCodes)
                    {
                        if (s != "")
                        {
                            hasCodes = true;
                            break;
                        }
                    }

                    if (finSpaceCodes.Count > 0 & hasCodes)
                    {
                        foreach (String s in finSpaceCodes)
                        {
                            if (s != "")
                                Candidates.Add(ValidationHelper.ParseDecimal(s));
                        }
                    }
                    else
                    {
                        //
                        // Carico i passi dalla posizione 5 alla 9 compatibili con i limiti della geometria
                        //
                        for (Int32 i = 5; i <= 9; i++)
                        {
                            // The unit's list must hold at least ten entries. A shorter list
                            // raises an out-of-range exception, which the outer catch turns into
                            // errorMessage.
                            Double realValue = ((XML_T_FINSPACE)fs[i]).VALORE_REALE;

    
                            if (realValue > 0)
                            {
                                // When the geometry has both limits, only pitches inside them are
                                // kept. When both limits are zero, every positive pitch is kept.
                                // When just one limit is zero, nothing is added.
                                if (variables.GEOMETRIA.PA_NA_MN > 0 && variables.GEOMETRIA.PA_NA_MX > 0)
                                {
                                    if (realValue >= variables.GEOMETRIA.PA_NA_MN && realValue <= variables.GEOMETRIA.PA_NA_MX)
                                    {
                                        Candidates.Add(realValue);
                                    }
                                }
                                else if (variables.GEOMETRIA.PA_NA_MN == 0 && variables.GEOMETRIA.PA_NA_MX == 0)
                                {
                                    Candidates.Add(realValue);
                                }
                            }
                        }
                    }
                }
                // Every branch ends here in descending order, which the later code and the solver
                // expect.
                Candidates.Sort();
                Candidates.Reverse();



                // Here the pitch is still to be chosen. The candidates are cut down to the range
                // covered both by the matching fins and by the candidates themselves.
                if (variables.PA == -999999 || variables.PA_MIN)
                {
                    //
                    // Se devo calcolare il passo possibile:
                    //
                    ArrayList list = XML_T_ALETTE.GetInstance().FindMatchingFins(variables.PLANT, variables.GEOM, variables.OperationOption02, variables.SURF);

                    Double minPitch = 999999;
                    Double maxPitch = -999999;

                    foreach (XML_T_ALETTA fin in list)
                    {
                        minPitch = Math.Min(fin.PA_NA_MN, minPitch);
                        maxPitch = Math.Max(fin.PA_NA_MX, maxPitch);
                    }

                    // An empty Candidates list makes Min throw, which is caught below. If no fins
                    // match, the bounds stay at 999999 and -999999, so every candidate is removed.
                    minPitch = Math.Max(Candidates.Min(), minPitch);
                    maxPitch = Math.Min(Candidates.Max(), maxPitch);

                    //
                    // Scremo spaziature fuori calcolo
                    //
                    for (Int32 index = Candidates.Count - 1; index >= 0; index--)
                    {

                        // The loop runs backwards so that removing an entry does not shift
                        // positions still to be checked. Remove deletes the first equal value, and
                        // duplicates are all out of range together, so they still all go.
                        if (Candidates[index] < minPitch || Candidates[index] > maxPitch)
                        {
                            Candidates.Remove(Candidates[index]);
                        }
                    }
                }

                Candidates.Sort();
                Candidates.Reverse();

                #endregion

                //
                // Attribuisco altre proprietà in funzione delle selezioni utente
                //
                if (!ComputeTubeLayout(ref variables, ref errorMessage))
                    return false;

                if (variables.CALCOLO_VERIFICA)
                {
                    // The number of ways may not exceed usable tubes times rows divided by OP_35.
                    // Example: TurnsNt 20, OP_10 of 3 leaving 19, NumberR 2 and OP_35 2 allow 19
                    // ways, so an NV of 20 fails.
                    if (variables.NV > ((variables.TurnsNt - ((variables.OP_10 == 3) ? 1 : 0)) * variables.NumberR / variables.OP_35))
                    {
                        errorMessage = StringTable.GetString(2543);
                        return false;
                    }
                }

                if (!variables.CALCOLO_VERIFICA)
                {
                    if (!TryVerify(ref variables, ref errorMessage))
                        return false;
                    //
                    // NumVies deve esser assegnato se sconosciuto
                    //
                    if (variables.NV == -999999)
                    {
                        // NV is the tubes per row times rows divided by passes, with the remainder
                        // kept in NU_TU_SALT. Example: TurnsNt 20, NumberR 3, NumberP 7 gives 60 /
                        // 7 = 8.57, truncated to 8, and 60 - 56 = 4 left over.
                        variables.NV = Convert.ToInt32(Math.Truncate(variables.TurnsNt * variables.NumberR / variables.NumberP));
                        variables.NU_TU_SALT = variables.TurnsNt * variables.NumberR - variables.NV * variables.NumberP;
                    }
                }


                #region variabili numero ranghi

                RowRatios = new List<double>();
                RowRatioIndex = 0;
                // With an unknown row count, the list is the real counts wrapped in sentinels
                // -999999 and 999999. Only counts up to 20 from the cache are kept.
                if (variables.NumberR == -999999)
                {
                    ArrayList vn = RowNumberCache.GetInstance().RowsNumberList;
                    RowRatios.Add(-999999);
                    for (Int32 sv = 0; sv < vn.Count; sv++)
                    {
                        NumberedRow row = (NumberedRow)vn[sv];
                        if (ValidationHelper.ParseDecimal(row.Text) <= 20)
                            RowRatios.Add(ValidationHelper.ParseDecimal(row.Text));
                    }
                    RowRatios.Add(999999);

                    // A previous row result of zero starts at position 1, the first real count
                    // after the lower sentinel. Otherwise the position of that result is used, and
                    // IndexOf gives -1 if the result is not in the list.
                    Double resultRows = ResultsLANBENOR.NR;
                    if (resultRows == 0)
                        RowRatioIndex = 1;
                    else
                        RowRatioIndex = RowRatios.IndexOf(resultRows);
                }
                else
                    RowRatios.Add(variables.NumberR);

                #endregion
                //
                // CALCOLI PREVISIONALI E DI VERIFICA
                //

                if (!variables.CALCOLO_VERIFICA)
                {
                    //
                    // CALCOLO PREVISIONALE
                    //
                    Boolean restoreNv = false;      // Devo assegnare la Nv trovata al fine CV ?
                    Boolean restoreNt = false;      // Marco se prima del Calcolo numero di tubi era ignoto.
                    Boolean restoreNp = false;      // Marco se prima del Calcolo numero di passate era ignoto.    
                    // Each unknown count is filled in for the solver from the previous results,
                    // and a flag records this so it can be undone.
                    if (variables.NV == -999999)
                    {
                        restoreNv = true;
                        variables.NV = ResultsLANBENOR.NV;
                    }
                    if (variables.NumberP == -999999)
                    {
                        restoreNp = true;
                        variables.NumberP = ResultsLANBENOR.NP;
                    }
                    if (variables.TurnsNt == -999999)
                    {
                        restoreNt = true;
                        variables.TurnsNt = ResultsLANBENOR.NT;
                    }

                    // TrySolveLayout receives the same variables, so it sees the values
                    // substituted just above.
                    if (!TrySolveLayout(ref variableList, unitConfiguration, ref variables, ref outputVariables, option, ref errorMessage))
                        return false;

                    //
                    // Ripristino valori 'ignoti' per eventuale ricalcolo nuove selezioni
                    //
                    if (restoreNv)
                        variables.NV = -999999;
                    // Setting the sentinels back lets a later call with new selections treat these
                    // counts as unknown again, instead of reusing this run's results.
                    if (restoreNp)
                        variables.NumberP = -999999;
                    if (restoreNt)
                        variables.TurnsNt = -999999;
                }
                else if (variables.CALCOLO_VERIFICA)
                {
                    //
                    // CALCOLO VERIFICA 
                    //
                    if (!TrySolveLayout(ref variableList, unitConfiguration, ref variables, ref outputVariables, option, ref errorMessage))
                        return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including those from the list lookups and from Min or Max above,
                // becomes a false return carrying its message.
                errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Derives tube count, finned height, side margin and total height, chosen by which input
        /// is positive. It then picks the exchange tube and the working tubes for the finned
        /// length. GEOMETRIA must already be set. Missing working tubes produce a warning rather
        /// than a failure.
        /// </summary>
        internal static bool ComputeTubeLayout(ref Variables variables, ref string errorMessage)
        {
            try
            {

                Double lengthOffset = ParameterCache.GetInstance().GetParameterValue(StringTable.GetString(1076));
                //
                // Calcolo bancali
                //
                if (variables.DM_FH_MAX > 0)
                {
                    // Example: a maximum height of 1000 with tube pitch 30 gives 33 tubes and a
                    // finned height of 990. A nominal side plate of 20 then gives a total height
                    // of 1030.
                    variables.TurnsNt = Math.Truncate(variables.DM_FH_MAX / variables.GEOMETRIA.DM_PAS_TU);
                    variables.DM_FH = variables.GEOMETRIA.DM_PAS_TU * variables.TurnsNt;
                    variables.DM_Y = variables.GEOMETRIA.DM_NOM_SD_PLT;
                    variables.DM_HFT = variables.DM_FH + (2 * variables.DM_Y);

                }
                else if (variables.TurnsNt > 0 && variables.GEOM != StringTable.GetString(2354))
                {
                    // With a known tube count, heights follow from it. A GEOM equal to
                    // string-table entry 2354 skips this branch even when TurnsNt is set.
                    variables.DM_FH = variables.GEOMETRIA.DM_PAS_TU * variables.TurnsNt;
                    variables.DM_Y = variables.GEOMETRIA.DM_NOM_SD_PLT;
                    variables.DM_HFT = variables.DM_FH + (2 * variables.DM_Y);
                }
                else
                {
                    if (variables.DM_HFT > 0)
                    {
                        // Example: a total height of 1010 with plate 20 leaves 970. At pitch 25
                        // that gives 38 tubes and 950, leaving 20, which is at least 25 - 10, so
                        // the count becomes 39 and the height 975.
                        variables.DM_FH_MAX = variables.DM_HFT - (2 * variables.GEOMETRIA.DM_NOM_SD_PLT);
                        variables.TurnsNt = Math.Truncate(variables.DM_FH_MAX / variables.GEOMETRIA.DM_PAS_TU);
                        variables.DM_FH = variables.GEOMETRIA.DM_PAS_TU * variables.TurnsNt;
                        //Torno indietro con la tolleranza di 10 perchè la altezza potrebbe risentire dell'arrotondamento
                        if (variables.DM_FH_MAX - variables.DM_FH >= (variables.GEOMETRIA.DM_PAS_TU - 10))
                        {
                            variables.TurnsNt += 1;
                            variables.DM_FH = variables.GEOMETRIA.DM_PAS_TU * variables.TurnsNt;
                        }
                        // The margin absorbs whatever the whole tubes do not fill. Continuing the
                        // example, (1010 - 975) / 2 gives 17.5 rather than the nominal 20.
                        variables.DM_Y = (variables.DM_HFT - variables.DM_FH) / 2;
                    }
                    else if (variables.DM_FH > 0)
                    {
                        // Only the tube count is rounded down here. DM_FH keeps the entered value
                        // even when it is not a multiple of the pitch. If no height input is
                        // positive, none of these fields is changed.
                        variables.TurnsNt = Math.Truncate(variables.DM_FH / variables.GEOMETRIA.DM_PAS_TU);
                        variables.DM_Y = variables.GEOMETRIA.DM_NOM_SD_PLT;
                        variables.DM_HFT = variables.DM_FH + (2 * variables.DM_Y);
                    }
                }

                //
                //Leggo tubi scambio
                //
                variables.TUBO_SCAMBIO = XML_T_TUBI_SCAMBIO.GetInstance().FindLowestPressureTube(variables.COIL_USE, variables.GEOM, variables.OperationOption01, variables.OperationOption09, variables.OptionTubeSurface, variables.OP_68);
                //
                //Seleziono tubi primari di lavoro
                //
                Double finnedLength = 0;
                // A positive finned length is used as given. Otherwise it is the total length less
                // the configured offset.
                if (variables.DM_FL > 0)
                    finnedLength = variables.DM_FL;
                else
                {
                    finnedLength = variables.DM_LG_TOT - lengthOffset;
                }
                ArrayList xf = XML_T_LAV_TUBI.GetInstance().FindTubes(variables.COIL_USE, variables.GEOM, variables.OperationOption01, variables.OperationOption09, finnedLength);
                if (xf.Count > 0)
                {
                    variables.LAV_TUBO_MA_TUBI_Y = null;
                    foreach (XML_T_LAV_TUBO tube in xf)
                    {
                        if (tube.MA_TUBI == StringTable.GetString(1705))
                        {
                            variables.LAV_TUBO_MA_TUBI_Y = tube;
                        }
                        // Unlike MA_TUBI_Y, these two fields are not cleared before the loop. With
                        // several matches the last tube wins, and with none they keep their
                        // previous content.
                        if (tube.MA_HP_PT == StringTable.GetString(1705))
                        {
                            variables.LAV_TUBO_MA_HP_PT_Y = tube;
                        }
                        if (tube.MA_HP_ST == StringTable.GetString(1705))
                        {
                            variables.LAV_TUBO_MA_HP_ST_Y = tube;
                        }
                    }

                    // This reads the tube set in the loop; if no tube matched, it is the empty tube
                    // the setter makes of the null above, not one from an earlier call.
                    if (variables.LAV_TUBO_MA_TUBI_Y.MA_TUBI == StringTable.GetString(906))
                    {
                        //L'utente potrebbe aver aggiornato la .mdb inserendo la classificazione.
                        //Estendo il Warning a questo caso specifico 
                        ResultsLANBENOR.dicWarning[StringTable.GetString(1595)] = StringTable.GetString(1595);
                    }
                }
                else
                {
                    // Using the same key and value means repeated warnings overwrite one
                    // dictionary entry instead of adding more.
                    ResultsLANBENOR.dicWarning[StringTable.GetString(1595)] = StringTable.GetString(1595);
                }
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                // Failure here makes VerifyCoil return false straight away, before any rows are
                // computed or the solver is called.
                return false;
            }

        }

    }
}
