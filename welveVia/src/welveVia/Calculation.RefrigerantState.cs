/*
 * Works out a refrigerant's saturation and state values from whichever input the caller set,
 * treating -999999 as unset, and appends the finished Variables record to coilStore. The bubble,
 * dew, mean and HBB inputs are tried in that order, and pressure paired with T, H or S, or
 * pressure alone, is tried only when all four are unset. Temperatures are moved onto the
 * interpolator's scale by subtracting ResultsLANBENOR.absoluteZero and moved back at the end, so
 * each branch must leave TBB and TDW on the shifted scale.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization.Formatters;
using CoilDesign;


namespace welveVia
{
    public partial class Calculation
    {
        /// <summary>
        /// Failures come back through errore rather than as exceptions, and a nonempty errore means
        /// VARS was not added to coilStore.
        /// </summary>
        private void CalculateState(ref VariableList coilStore, ref Variables VARS, ref string errore)
        {
            try
            {
                double z = 0;
                double d = 0;
                RefrigerantHeatExchanger cREFPROP = new RefrigerantHeatExchanger();
                // A nonempty errore stops the method here, before any field of VARS is changed.
                cREFPROP.LoadRefrigerantTable(VARS.NAMER, out z, out d, out errore);
                if (errore != "")
                {
                    return;
                }

                int iout = 0;
                int inormalized = 0;

                double t = 0;
                double p = 0;
                double ddd = 0;
                double h = 0;

                // The first input that is set wins, so a given TBB overrides TDW, TMP and HBB even
                // when those are also set.
                if (VARS.TBB != -999999)
                {
                    inormalized = 1;
                    // t is passed by ref and may come back changed, so TDW is built from the
                    // returned t rather than from the input.
                    t = VARS.TBB - ResultsLANBENOR.absoluteZero;
                    cREFPROP.InterpolateRefrigerantState(inormalized, ref t, ref p, ref ddd, ref h, out iout, out errore);
                    // Adding LatentHeat to the bubble value gives the dew value, so here it is
                    // used as the bubble-to-dew temperature spread: t=5 and LatentHeat=6 give
                    // TDW=11.
                    VARS.TDW = t + cREFPROP.LatentHeat;
                    // The shift is applied so that the shared add-back at the end restores the
                    // caller's value.
                    VARS.TBB = VARS.TBB - ResultsLANBENOR.absoluteZero;
                    VARS.P = p;
                    VARS.ValueD = ddd;
                }
                else if (VARS.TDW != -999999)
                {
                    inormalized = 6;
                    t = VARS.TDW - ResultsLANBENOR.absoluteZero;
                    cREFPROP.InterpolateRefrigerantState(inormalized, ref t, ref p, ref ddd, ref h, out iout, out errore);
                    VARS.TBB = t - cREFPROP.LatentHeat;
                    VARS.TDW = VARS.TDW - ResultsLANBENOR.absoluteZero;
                    VARS.P = p;
                    VARS.H = h;
                    VARS.ValueD = ddd;
                }
                else if (VARS.TMP != -999999)
                {
                    inormalized = 7;
                    t = VARS.TMP - ResultsLANBENOR.absoluteZero;
                    cREFPROP.InterpolateRefrigerantState(inormalized, ref t, ref p, ref ddd, ref h, out iout, out errore);
                    // A given mean lies halfway, so each bound is half the spread away: t=20 and
                    // LatentHeat=6 give TDW=23 and TBB=17.
                    VARS.TDW = t + cREFPROP.LatentHeat / 2;
                    VARS.TBB = t - cREFPROP.LatentHeat / 2;
                    VARS.TMP = VARS.TMP - ResultsLANBENOR.absoluteZero;
                    VARS.P = p;
                    VARS.H = h;
                    VARS.ValueD = ddd;
                }
                else if (VARS.HBB != -999999)
                {
                    inormalized = 4;
                    // Enthalpy is not shifted, and the bubble value returned in t is already on
                    // the shifted scale.
                    h = VARS.HBB;
                    cREFPROP.InterpolateRefrigerantState(inormalized, ref t, ref p, ref ddd, ref h, out iout, out errore);
                    VARS.TDW = t + cREFPROP.LatentHeat;
                    VARS.TBB = t;
                    VARS.P = p;
                    VARS.ValueD = ddd;
                }
                else
                {
                    // This first call at P gives the saturation bounds that T is then classified
                    // against.
                    if (VARS.T != -999999 && VARS.P != -999999)
                    {
                        inormalized = 1;
                        p = VARS.P;
                        cREFPROP.InterpolateRefrigerantState(inormalized, ref t, ref p, ref ddd, ref h, out iout, out errore);
                        VARS.TDW = t + cREFPROP.LatentHeat;
                        VARS.TBB = t;
                        double d1 = VARS.T - ResultsLANBENOR.absoluteZero;

                        // Within 0.05 of either bound, the saturated results are kept.
                        if (Math.Abs(d1 - VARS.TBB) < 0.05 ||
                            Math.Abs(d1 - VARS.TDW) < 0.05)
                        {
                            VARS.REFRIG = cREFPROP;
                            VARS.ValueD = ddd;
                            VARS.P = p;
                            VARS.H = h;
                            VARS.ValueD = ddd;
                        }
                        else if (d1 < VARS.TBB || d1 > VARS.TDW)
                        {
                            // Outside the bubble-to-dew range, the interpolator is called again
                            // with both T and P, and its results replace the saturated ones.
                            p = VARS.P;
                            t = VARS.T - ResultsLANBENOR.absoluteZero;
                            cREFPROP.InterpolateRefrigerantState(inormalized, ref t, ref p, ref ddd, ref h, out iout, out errore);
                            VARS.P = p;
                            VARS.H = h;
                            VARS.ValueD = ddd;
                        }
                        else
                        {
                            // X is the fraction of the spread covered: TBB=10, spread 4 and d1=11
                            // give X=0.25. A spread of zero or less leaves X unchanged.
                            if (cREFPROP.LatentHeat > 0)
                            {
                                VARS.X = (d1 - VARS.TBB) / cREFPROP.LatentHeat;
                            }
                            VARS.P = p;
                            VARS.H = h;
                            VARS.ValueD = ddd;
                        }
                    }
                    else if (VARS.H != -999999 && VARS.P != -999999)
                    {
                        inormalized = 1;
                        p = VARS.P;
                        cREFPROP.InterpolateRefrigerantState(inormalized, ref t, ref p, ref ddd, ref h, out iout, out errore);
                        VARS.TDW = t + cREFPROP.LatentHeat;
                        VARS.TBB = t;
                        // LowerTemperature and UpperTemperature are compared with H, so here they
                        // act as the H bounds at this pressure.
                        if (Math.Abs(VARS.H - cREFPROP.LowerTemperature) < 1 ||
                            Math.Abs(VARS.H - cREFPROP.UpperTemperature) < 1)
                        {
                            VARS.P = p;
                            VARS.H = h;
                            VARS.ValueD = ddd;
                        }
                        else if (VARS.H < cREFPROP.LowerTemperature || VARS.H > (cREFPROP.UpperTemperature))
                        {
                            inormalized = 4;
                            p = VARS.P;
                            h = VARS.H;
                            cREFPROP.InterpolateRefrigerantState(inormalized, ref t, ref p, ref ddd, ref h, out iout, out errore);
                            VARS.T = t + ResultsLANBENOR.absoluteZero;
                            VARS.P = p;
                            VARS.H = h;
                            VARS.ValueD = ddd;
                        }
                        else
                        {
                            // X is linear in H, and T lies the same fraction along the spread:
                            // bounds 200 and 400 with H=250 give X=0.25, and TBB=10 with spread 4
                            // gives 11 before the offset is added.
                            VARS.X = (VARS.H - cREFPROP.LowerTemperature) / (cREFPROP.UpperTemperature - cREFPROP.LowerTemperature);
                            VARS.T = VARS.TBB + cREFPROP.LatentHeat * VARS.X + ResultsLANBENOR.absoluteZero;
                            VARS.P = p;
                            VARS.H = h;
                            VARS.ValueD = ddd;
                        }
                    }
                    else if (VARS.S != -999999 && VARS.P != -999999)
                    {
                        inormalized = 1;
                        p = VARS.P;
                        cREFPROP.InterpolateRefrigerantState(inormalized, ref t, ref p, ref ddd, ref h, out iout, out errore);
                        VARS.TDW = t + cREFPROP.LatentHeat;
                        VARS.TBB = t;
                        // The S check mirrors the H check, with LowerPressure and UpperPressure as
                        // the bounds.
                        if (Math.Abs(VARS.S - cREFPROP.LowerPressure) < 1 ||
                            Math.Abs(VARS.S - cREFPROP.UpperPressure) < 1)
                        {
                            VARS.P = p;
                            VARS.H = h;
                            VARS.ValueD = ddd;
                        }
                        else if (VARS.S < cREFPROP.LowerPressure || VARS.S > cREFPROP.UpperPressure)
                        {
                            inormalized = 5;
                            p = VARS.P;
                            cREFPROP.InterpolateRefrigerantState(inormalized, ref t, ref p, ref ddd, ref h, out iout, out errore);
                            VARS.P = p;
                            VARS.H = h;
                            VARS.ValueD = ddd;
                        }
                    }
                    else if (VARS.P != -999999)
                    {
                        inormalized = 1;
                        p = VARS.P;
                        cREFPROP.InterpolateRefrigerantState(inormalized, ref t, ref p, ref ddd, ref h, out iout, out errore);
                        VARS.TDW = t + cREFPROP.LatentHeat;
                        VARS.TBB = t;
                        VARS.P = p;
                        VARS.H = h;
                        VARS.ValueD = ddd;
                    }
                }

                VARS.REFRIG = cREFPROP;
                VARS.TBB = VARS.TBB + ResultsLANBENOR.absoluteZero;
                VARS.TDW = VARS.TDW + ResultsLANBENOR.absoluteZero;
                if (VARS.TMP == -999999)
                {
                    VARS.TMP = (VARS.TBB + VARS.TDW) / 2;
                }
                else
                {
                    // A given mean was stored shifted on entry, so only the offset
                    // is applied here.
                    VARS.TMP = VARS.TMP + ResultsLANBENOR.absoluteZero;
                }

                // Each interpolation call overwrites errore, so only the last one reaches this
                // check.
                if (errore != "")
                {
                    return;
                }
                coilStore.Items.Add(VARS);
                return;

            }
            catch (Exception ex)
            {
                errore = ex.Message;
            }
        }
    }

}
