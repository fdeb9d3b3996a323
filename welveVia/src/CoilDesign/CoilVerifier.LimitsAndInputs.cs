/*
 * Works out end dimensions and lengths for a coil from cached numeric parameters and the option
 * codes held in a shared Variables object, writing results back into that object. TryComputeLimits
 * runs in a fixed order: the spk-side dimensions and DimensionXpMx, then LengthL2 and Length1,
 * then the sak-side dimensions and DimensionXaMx, then the missing one of total length or DM_FL,
 * and last a set of assignments keyed on OP_20 and OP_13. Problems are reported through the
 * message ref string. TryValidateInputs reads a subset of the same parameters and reports only a
 * failed read.
 */
namespace CoilDesign {
    using System;
    using welveVia;

    partial class CoilVerifier
    {
        /// <summary>
        /// Returns true when it reaches the end, and a message set by an earlier check does not by
        /// itself make the result false. It returns false on the length conflict checked under
        /// OP_20 above 1, or when anything throws.
        /// </summary>
        internal static bool TryComputeLimits(ref Variables variables, ref string message)
        {
            try
            {
                // Each value below comes from the parameter cache under a key taken from
                // StringTable. If any read throws, control goes straight to the catch, so no field
                // of variables has been changed yet.
                ParameterCache parameters = ParameterCache.GetInstance();
                double extraOffset = parameters.GetParameterValue(StringTable.GetString(2655));
                double defaultLength = parameters.GetParameterValue(StringTable.GetString(2664));
                double fixedLength = parameters.GetParameterValue(StringTable.GetString(2263));
                double alternateLength = parameters.GetParameterValue(StringTable.GetString(2673));
                double tubeGap = parameters.GetParameterValue(StringTable.GetString(2563));
                double headerSize = parameters.GetParameterValue(StringTable.GetString(2682));
                double reserveValue = parameters.GetParameterValue(StringTable.GetString(2691));
                double additionalLength = parameters.GetParameterValue(StringTable.GetString(2700));
                double auxiliaryValue = parameters.GetParameterValue(StringTable.GetString(2709));
                // A DmPgluSpk of -999999 is treated as not given, so the spk dimensions are worked
                // out here. A positive value is taken as given. Zero or any other negative value
                // leaves DimensionPgluSp, DimensionPgcoSp and DimensionXpMx as they were on entry.
                if (variables.DmPgluSpk == -999999)
                {
                    if (variables.OP_41 == 2)
                    {
                        variables.DimensionPgluSp = alternateLength;
                        variables.DimensionPgcoSp = alternateLength;
                    }
                    else if (variables.OP_41 == 1)
                    {
                        // When DimensionXRbMx fits within DM_PG_TB_ST, that plain value is used.
                        // Otherwise a length grown by tube pitch is added to it.
                        if (variables.DimensionXRbMx <= variables.MANDRINATURA.DM_PG_TB_ST)
                        {
                            variables.DimensionPgluSp = variables.MANDRINATURA.DM_PG_TB_ST;
                        }
                        else
                        {
                            // For example, DM_IAX_MAX_RB = 6, DM_DIA_TB = 9.52 and tubeGap = 0.5
                            // give (6 - 2) * 10.02 = 40.08. That truncates to 40, which is added
                            // to DM_PG_TB_ST.
                            variables.DimensionPgluSp = variables.MANDRINATURA.DM_PG_TB_ST + System.Math.Truncate((variables.DM_IAX_MAX_RB - 2) * (variables.GEOMETRIA.DM_DIA_TB + tubeGap));
                        }
                    }
                    // Taking the largest of the three means DimensionXpMx is never below
                    // DimensionXRbMx. When OP_41 is neither 1 nor 2, the two Pg dimensions keep
                    // their entry values here.
                    variables.DimensionXpMx = System.Math.Max(variables.DimensionPgluSp, System.Math.Max(variables.DimensionPgcoSp, variables.DimensionXRbMx));
                }
                else if (variables.DmPgluSpk > 0)
                {
                    if (variables.DimensionXRbMx > variables.DmPgluSpk)
                    {
                        message = StringTable.GetString(2718);
                    }
                    if (variables.OP_41 == 2)
                    {
                        variables.DimensionPgluSp = alternateLength;
                        variables.DimensionPgcoSp = alternateLength;
                    }
                    else if (variables.OP_41 == 1)
                    {
                        variables.DimensionPgluSp = variables.DmPgluSpk;
                    }
                    // A given DmPgluSpk becomes DimensionXpMx directly, whatever OP_41 is.
                    variables.DimensionXpMx = variables.DmPgluSpk;
                }
                // For OP_41 = 1, DimensionPgcoSp copies DimensionPgluSp when OP_40 is 3, or when
                // OP_13 is 1 or above 3. Other OP_13 values, such as 2 or 3, get defaultLength.
                // DimensionPgcoSp is set again from OP_13 near the end.
                if (variables.OP_41 == 1)
                {
                    if (variables.OP_40 == 3)
                    {
                        variables.DimensionPgcoSp = variables.DimensionPgluSp;
                    }
                    else if (variables.OP_13 == 1)
                    {
                        variables.DimensionPgcoSp = variables.DimensionPgluSp;
                    }
                    else if (variables.OP_13 > 3)
                    {
                        variables.DimensionPgcoSp = variables.DimensionPgluSp;
                    }
                    else
                    {
                        variables.DimensionPgcoSp = defaultLength;
                    }
                }
                // An NV of -999999 counts as unset, and NALIM_PREL is used in its place. The same
                // choice is repeated at each ratio test below. The LengthL2 set here survives only
                // where the ratio branch below does not set it again.
                if ((variables.NV == -999999 ? variables.NALIM_PREL : variables.NV) == variables.SUDDCIRC_COLL.NC)
                {
                    variables.LengthL2 = variables.MANDRINATURA.DM_PG_TB_ST;
                }
                else
                {
                    variables.LengthL2 = variables.DM_DIA_C1 + variables.GEOMETRIA.DM_LG_NIP + variables.GEOMETRIA.DM_X_NIP_SP + headerSize / 2;
                }
                // When DmPgluSak is unset, Length1 is derived from LengthL2 and OP_20. When it is
                // positive, it is taken as given and LengthL2 is checked against it. A ratio of 1
                // resets LengthL2 from DM_PG_TB_ST, adding additionalLength only outside
                // CALCOLO_VERIFICA mode and when DM_LG_TOT is set.
                if (variables.DmPgluSak == -999999)
                {
                    if (((variables.NV == -999999 ? variables.NALIM_PREL : variables.NV) / variables.SUDDCIRC_COLL.NC) == 1)
                    {
                        if (variables.CALCOLO_VERIFICA)
                        {
                            variables.LengthL2 = variables.MANDRINATURA.DM_PG_TB_ST;
                        }
                        else if (variables.DM_LG_TOT == -999999)
                        {
                            variables.LengthL2 = variables.MANDRINATURA.DM_PG_TB_ST;
                        }
                        else
                        {
                            variables.LengthL2 = variables.MANDRINATURA.DM_PG_TB_ST + additionalLength;
                        }
                        if (variables.OP_20 == 1)
                        {
                            variables.Length1 = variables.LengthL2;
                        }
                        else if (variables.OP_20 > 1)
                        {
                            variables.Length1 = variables.LengthL2 + headerSize / 2;
                        }
                    }
                    else if (((variables.NV == -999999 ? variables.NALIM_PREL : variables.NV) / variables.SUDDCIRC_COLL.NC) > 1)
                    {
                        if (variables.OP_20 == 1)
                        {
                            variables.Length1 = variables.LengthL2;
                        }
                        else if (variables.OP_20 > 1)
                        {
                            // With OP_20 above 1 and a ratio above 1, both the header half-size
                            // and extraOffset are added. For example, LengthL2 = 60, headerSize =
                            // 40 and extraOffset = 5 give Length1 = 85.
                            variables.Length1 = variables.LengthL2 + headerSize / 2 + extraOffset;
                        }
                    }
                }
                else if (variables.DmPgluSak > 0)
                {
                    variables.Length1 = variables.DmPgluSak;
                    if (((variables.NV == -999999 ? variables.NALIM_PREL : variables.NV) / variables.SUDDCIRC_COLL.NC) == 1)
                    {
                        if (variables.CALCOLO_VERIFICA)
                        {
                            variables.LengthL2 = variables.MANDRINATURA.DM_PG_TB_ST;
                        }
                        else if (variables.DM_LG_TOT == -999999)
                        {
                            variables.LengthL2 = variables.MANDRINATURA.DM_PG_TB_ST;
                        }
                        else
                        {
                            variables.LengthL2 = variables.MANDRINATURA.DM_PG_TB_ST + additionalLength;
                        }
                    }
                    if (variables.OP_20 == 1)
                    {
                        if (variables.LengthL2 > variables.Length1)
                        {
                            message = StringTable.GetString(2729);
                        }
                    }
                    else if (variables.OP_20 > 1)
                    {
                        // For example, Length1 = 100, headerSize = 40 and extraOffset = 5 leave
                        // 75, so a LengthL2 of 80 fails. This conflict ends the method with false,
                        // leaving the sak dimensions, DimensionXaMx and the total length as they
                        // were.
                        if ((variables.LengthL2 > (variables.Length1 - headerSize / 2 - extraOffset)))
                        {
                            message = StringTable.GetString(2740);
                            return false;
                        }
                    }
                }
                // OP_41 = 2 gives both sak dimensions alternateLength. For OP_41 = 1, OP_20
                // chooses between defaultLength and Length1. DimensionPgcoSa follows
                // DimensionPgluSa only when OP_40 is 3 or more.
                if (variables.OP_41 == 2)
                {
                    variables.DimensionPgluSa = alternateLength;
                    variables.DimensionPgcoSa = alternateLength;
                }
                else if (variables.OP_41 == 1)
                {
                    if (variables.OP_20 == 1)
                    {
                        variables.DimensionPgluSa = defaultLength;
                        variables.DimensionPgcoSa = defaultLength;
                    }
                    else if (variables.OP_20 > 1)
                    {
                        variables.DimensionPgluSa = variables.Length1;
                        if (variables.OP_40 < 3)
                        {
                            variables.DimensionPgcoSa = defaultLength;
                        }
                        else
                        {
                            variables.DimensionPgcoSa = variables.DimensionPgluSa;
                        }
                    }
                }
                // DimensionXaMx mirrors Length1 and, together with DimensionXpMx, feeds the length
                // balance next.
                variables.DimensionXaMx = variables.Length1;
                // Fills whichever of DM_LG_TOT and DM_FL is unset from the other. For example,
                // DM_FL = 1000, DimensionXpMx = 50 and DimensionXaMx = 70 give DM_LG_TOT = 1120,
                // and the reverse subtraction gets back 1000. If both or neither are set, both are
                // left alone.
                if (variables.DM_FL != -999999 && variables.DM_LG_TOT == -999999)
                {
                    variables.DM_LG_TOT = variables.DM_FL + variables.DimensionXpMx + variables.DimensionXaMx;
                }
                else if (variables.DM_LG_TOT != -999999 && variables.DM_FL == -999999)
                {
                    variables.DM_FL = variables.DM_LG_TOT - variables.DimensionXpMx - variables.DimensionXaMx;
                }
                // These assignments run after the length balance and override sak values chosen
                // above. DimensionPgcoSa always ends as fixedLength. DimensionPgluSa keeps its
                // earlier value only when OP_20 is not 1.
                if (variables.OP_20 == 1)
                {
                    variables.DimensionPgluSa = fixedLength;
                    variables.DimensionPgcoSa = fixedLength;
                    variables.DimensionCpglSa = variables.DimensionCpgSaSp;
                    variables.DimensionCpgcSa = variables.DimensionCpgSaSp;
                }
                else
                {
                    variables.DimensionPgcoSa = fixedLength;
                    variables.DimensionCpglSa = variables.DimensionCpgSaSp;
                    variables.DimensionCpgcSa = 0;
                }
                // DimensionPgcoSp is set here for every OP_13, replacing the value from the OP_41
                // block. It copies DimensionPgluSp for OP_13 = 1 or for 4 and above, and is
                // fixedLength for other values below 4.
                if (variables.OP_13 == 1)
                {
                    variables.DimensionPgcoSp = variables.DimensionPgluSp;
                    variables.DimensionCpglSp = 0;
                    variables.DimensionCpgcSp = 0;
                }
                else if (variables.OP_13 < 4)
                {
                    variables.DimensionPgcoSp = fixedLength;
                    variables.DimensionCpglSp = variables.DimensionCpgSaSp;
                    variables.DimensionCpgcSp = 0;
                }
                else
                {
                    variables.DimensionPgcoSp = variables.DimensionPgluSp;
                    variables.DimensionCpglSp = variables.DimensionCpgSaSp;
                    variables.DimensionCpgcSp = variables.DimensionCpgSaSp;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception ends the pass with its text in message. Fields written before the
                // throw keep their new values.
                message = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Reads six parameters the same way TryComputeLimits does and returns true once all of the
        /// reads succeed. If one throws, message receives the exception text and the result is
        /// false.
        /// </summary>
        internal static bool TryValidateInputs(string input, ref Variables variables, ref string message)
        {
            try
            {
                ParameterCache parameters = ParameterCache.GetInstance();
                double extraOffset = parameters.GetParameterValue(StringTable.GetString(2655));
                double defaultLength = parameters.GetParameterValue(StringTable.GetString(2664));
                parameters.GetParameterValue(StringTable.GetString(2673));
                double tubeGap = parameters.GetParameterValue(StringTable.GetString(2563));
                double headerSize = parameters.GetParameterValue(StringTable.GetString(2682));
                double reserveValue = parameters.GetParameterValue(StringTable.GetString(2691));
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }
    }
}
