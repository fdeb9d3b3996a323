/*
 * Sizes a finned-tube refrigerant coil segment by segment and writes every result into the shared
 * ResultsLANBENOR object. It first converts geometry from millimetres to metres, loads refrigerant
 * tables into a fresh helper, and derives the inlet air state. Up to three nested loops follow:
 * when OP_VENT is set, the outer loop matches the air-side pressure drop to a fan-curve
 * polynomial. A middle loop moves the liquid inlet pressure until the computed outlet pressure
 * meets TH_EP_SG. An inner loop adjusts the per-circuit refrigerant flow until the surface used by
 * the N marched segments fills the available area. Each InterpolateRefrigerantState call refreshes
 * properties on Helpers that later lines read, so call order matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Newtonsoft.Json;
using welveVia;

namespace CoilDesign
{
    partial class CoilSegmentSolver
    {
        //-------------------CALCULATE COEF-----------------
        //-------------------CALCULATE COEF-----------------
        internal void RunSimulation(out int error, out string myErrMsg)
        {
            // TS starts as the stored value; it is replaced below when only a pressure was
            // supplied and TH_ST_SG carries the -999999 marker.
            double TS = ResultsLANBENOR.TH_ST_SG;

            // Outlet air values are set from the last segment after each full inner pass; they
            // stay zero until the first pass completes.
            double TA_OUT = 0,
                    TWB_OUT = 0;

            ResultsLANBENOR.IFLAG = 0;

            //*******COND CALC
            ResultsLANBENOR.IALF = 0;

            // The division works in place on shared state, so XHH must hold millimetres when this
            // method is entered.
            ResultsLANBENOR.XHH /= 1000d; // DA MILLIMETRI A METRI

            ResultsLANBENOR.IMIX = welveVia.XML_T_FREON_REFRIG.GetInstance().FindFreon(ResultsLANBENOR.NAMGAS).IMIX;

            // A new helper is created on each run, and its tables must be loaded before any
            // InterpolateRefrigerantState call. VV3 is later passed by reference into both segment
            // routines.
            ResultsLANBENOR.Helpers = new RefrigerantHeatExchanger();
            double VV3, RILASC;
            ResultsLANBENOR.Helpers.LoadRefrigerantTable(ResultsLANBENOR.NAMGAS, out VV3, out RILASC, out myErrMsg);


            // DM_DIA_TB plus twice DM_SP_TB gives TDE; for example, 9 and 0.5 give TDI = 0.009 m
            // and TDE = 0.010 m.
            ResultsLANBENOR.TDI = ResultsLANBENOR.DM_DIA_TB / 1000d;  // DA  MILLIMETRI A METRI
            ResultsLANBENOR.TDE = (ResultsLANBENOR.DM_DIA_TB + 2 * ResultsLANBENOR.DM_SP_TB) / 1000d;

            ResultsLANBENOR.PL = ResultsLANBENOR.DM_PAS_RA / 1000d;
            ResultsLANBENOR.PT = ResultsLANBENOR.DM_PAS_TU / 1000d;
            ResultsLANBENOR.SPA = ResultsLANBENOR.SP_NASTRO / 1000d;
            ResultsLANBENOR.PAL = ResultsLANBENOR.PA / 1000d;
            // DEQ is the diameter of a circle whose area equals PL·PT; for example, PL = PT =
            // 0.025 gives sqrt(4·0.000625/π) ≈ 0.0282 m.
            ResultsLANBENOR.DEQ = Math.Pow((4 * ResultsLANBENOR.PL * ResultsLANBENOR.PT) / Math.PI, 0.5);


            // COEFTR is only assigned when IMICRO is 1; otherwise it keeps whatever value it
            // already held.
            if (ResultsLANBENOR.IMICRO == 1)
            {
                double VV = ResultsLANBENOR.GAM / 2d;
                double TY = Math.Tan(VV) * ResultsLANBENOR.XHH;
                double B = ResultsLANBENOR.XHH / Math.Cos(VV);
                double TV = Math.PI * ResultsLANBENOR.TDI;
                // Ratio of the TDI perimeter plus 2·NG·(B − TY)/cos(BET) to the plain perimeter,
                // raised to 1.2. For example, TDI = 0.01, NG = 60, XHH = 0.0002, GAM = BET = 0
                // gives TY = 0 and B = 0.0002, so (0.0314 + 0.024)/0.0314 ≈ 1.764 and COEFTR ≈
                // 1.98.
                ResultsLANBENOR.COEFTR = Math.Pow(((Math.PI * ResultsLANBENOR.TDI) + (((-2 * ResultsLANBENOR.NG * TY) + (2 * ResultsLANBENOR.NG * B)) / Math.Cos(ResultsLANBENOR.BET))) / TV, 1.2);
            }

            //***********CONDIZIONI DI INGRESSO ARIA
            PsychrometricCoil saturate = new PsychrometricCoil();
            double TA = ResultsLANBENOR.TH_EAT_DB;
            double X = ResultsLANBENOR.TH_EAU_REL;
            double ALFAEV = ResultsLANBENOR.TH_SUP_HTG; // Surriscaldamento
            double TC = ResultsLANBENOR.TH_TC;
            double DPR = ResultsLANBENOR.TH_DT_SUB;  // Sottoraffreddamento

            // X is used as a percentage. For example, PSAT = 3000 and X = 50 give a vapour partial
            // pressure of 1500, and with TH_A_PB = 101325 the humidity ratio is 0.622·1500/99825 ≈
            // 0.00935.
            double PSAT = saturate.SaturationPressure(TA); // Pressione di saturazione
            double YSAT1 = PSAT * X / 100;
            double YSAT = 0.622 * YSAT1 / (ResultsLANBENOR.TH_A_PB - YSAT1);
            // The bracket is in kcal/kg and 4186.8 turns it into J/kg; TA = 25 with YSAT = 0.00935
            // gives about 11.67 kcal/kg, or about 48,870 J/kg.
            double E = ((0.24 + 0.46 * YSAT) * TA + YSAT * 595) * 4186.8;  //  ENTALPIA ARIA UMIDA
            // PA_OLD is later fed to the segment march as the inlet TW_IN and to the correlations
            // alongside TA.
            double PA_OLD = saturate.WetBulbFromEnthalpy(E, ResultsLANBENOR.TH_A_PB); // Temperatura a bulbo umido
            double RHO_A = saturate.DryAirDensity(TA, PA_OLD, ResultsLANBENOR.TH_A_PB);


            // For GEOM 5 and 6 the surface ratio is just TDE/TDI, RA2 is zero and RA3 is left
            // unchanged.
            if (ResultsLANBENOR.GEOM == 5 || ResultsLANBENOR.GEOM == 6)
            {
                ResultsLANBENOR.RA1 = ResultsLANBENOR.TDE / ResultsLANBENOR.TDI;
                ResultsLANBENOR.RA2 = 0;
            }
            else
            {
                // The numerator counts both faces of the PL·PT plate less the TDE hole, plus the
                // TDE cylinder over the PAL − SPA gap. The denominator is the TDI cylinder over
                // length PAL.
                ResultsLANBENOR.RA1 = (2 * (ResultsLANBENOR.PL * ResultsLANBENOR.PT - Math.PI / 4 * Math.Pow(ResultsLANBENOR.TDE, 2)) + (ResultsLANBENOR.PAL - ResultsLANBENOR.SPA) * ResultsLANBENOR.TDE * Math.PI) / (ResultsLANBENOR.PAL * ResultsLANBENOR.TDI * Math.PI);
                ResultsLANBENOR.RA2 = 2 * (ResultsLANBENOR.PL * ResultsLANBENOR.PT - Math.PI / 4 * Math.Pow(ResultsLANBENOR.TDE, 2)) / (ResultsLANBENOR.PAL * ResultsLANBENOR.TDI * Math.PI);
                // RA3 is the product of two open fractions: the PAL − SPA share of PAL and the PT
                // − TDE share of PT.
                ResultsLANBENOR.RA3 = (ResultsLANBENOR.PAL - ResultsLANBENOR.SPA) / ResultsLANBENOR.PAL * (ResultsLANBENOR.PT - ResultsLANBENOR.TDE) / ResultsLANBENOR.PT;
            }

            // SUR_EXT is a length: AF/PT·NR less the NU_TU_SALT·DM_FL share. Multiplying by π·TDI
            // turns it into the SUR_TUBI surface.
            double SUR_EXT = ResultsLANBENOR.AF / ResultsLANBENOR.PT * ResultsLANBENOR.NR - ResultsLANBENOR.NU_TU_SALT * ResultsLANBENOR.DM_FL / 1000d;
            double SUR_TUBI = SUR_EXT * Math.PI * ResultsLANBENOR.TDI;

            ResultsLANBENOR.TH_TOT_HTA = SUR_TUBI * ResultsLANBENOR.RA1;

            // A is the target area per NV for the inner flow search, reduced by the TH_OVERSURF
            // fraction; for example, 0.1 leaves 90 %.
            double A = SUR_TUBI / ResultsLANBENOR.NV * (1 - ResultsLANBENOR.TH_OVERSURF);

            // This CMAS is per NV unit; the outer loop recomputes it whenever a fan mode sets the
            // air speed.
            double CMAS = ResultsLANBENOR.TH_AIR_SPD * ResultsLANBENOR.AF / RHO_A / ResultsLANBENOR.NV;

            double NALE = ResultsLANBENOR.NR / ResultsLANBENOR.NV * (ResultsLANBENOR.DM_FH / 1000d / ResultsLANBENOR.PT) - 1 - ResultsLANBENOR.NU_TU_SALT / ResultsLANBENOR.NV;

            double SUR_INT = SUR_EXT / ResultsLANBENOR.NV;
            // RAP_SUP enlarges SUR_INT by NALE·EQCUR·TDI and is passed unchanged to every segment
            // calculation.
            double RAP_SUP = (SUR_INT + NALE * ResultsLANBENOR.EQCUR * ResultsLANBENOR.TDI) / SUR_INT;

            double TSAT = 0, TSH = 0, PRESS = 0, TEMP = 0, RHO = 0, HSP = 0, PEV = 0, H_SG = 0;
            int IORR = 0;

            // -999999 marks an unset value. If only the pressure is known, the saturation
            // temperature is obtained from the tables at that pressure and stored back.
            if (ResultsLANBENOR.TH_EP_SG != -999999 && ResultsLANBENOR.TH_ST_SG == -999999)
            {
                PRESS = ResultsLANBENOR.TH_EP_SG;
                TEMP = 0;
                IORR = 1;
                ResultsLANBENOR.Helpers.InterpolateRefrigerantState(IORR, ref TEMP, ref PRESS, ref RHO, ref HSP, out error, out myErrMsg);
                // Results from the helper come back with absoluteZero removed, so adding it
                // restores the caller's temperature scale; Helpers.LatentHeat is added as a
                // temperature offset here.
                TS = TEMP + ResultsLANBENOR.Helpers.LatentHeat + ResultsLANBENOR.absoluteZero;
                ResultsLANBENOR.TH_ST_SG = TS;
            }

            TSAT = TS;
            PRESS = 0;
            // IORR 6 with PRESS zeroed asks the tables for the pressure at this temperature; the
            // result becomes PEV and both stored pressures.
            TEMP = TSAT - ResultsLANBENOR.absoluteZero;
            IORR = 6;
            RHO = 0;
            HSP = 0;
            ResultsLANBENOR.Helpers.InterpolateRefrigerantState(IORR, ref TEMP, ref PRESS, ref RHO, ref HSP, out error, out myErrMsg);
            PEV = PRESS;
            // TH_EP_SG set here becomes the outlet target that ERR_P measures in the middle loop.
            ResultsLANBENOR.TH_EP_DW = PRESS;
            ResultsLANBENOR.TH_EP_SG = PRESS;
            // The same Helpers.LatentHeat value is reported as TH_GLIDE.
            ResultsLANBENOR.TH_GLIDE = ResultsLANBENOR.Helpers.LatentHeat;

            H_SG = ResultsLANBENOR.Helpers.UpperTemperature + ResultsLANBENOR.Helpers.LiquidSpecificHeat * (TSH - TSAT);
            ResultsLANBENOR.TH_EH_SG = H_SG;

            TSAT = TS;
            // TSH is the saturation temperature raised by the ALFAEV margin and is the end
            // temperature of the extra segment.
            TSH = TSAT + ALFAEV;

            ResultsLANBENOR.TH_ET_SG = TSH;

            // GI0_OK/GI0_PREV and DP/DP_OLD hold the last two flow guesses and residuals for the
            // secant search on the fan operating point.
            double GI0_OK = 0, GI0_PREV = 0, DP = 0, DP_OLD = 0, GI3 = 0, DPARIA = 0;
            int GI2 = 0;
            double GI0 = 0;

            if (ResultsLANBENOR.OP_VENT > 0)
            {
                // The search starts at the midpoint of the Q range, converted per second and
                // multiplied by NU_VENT; for example, Q_MIN 2000, Q_MAX 4000 and NU_VENT 2 give
                // 1.667.
                GI0 = (ResultsLANBENOR.Q_MAX + ResultsLANBENOR.Q_MIN) / 2d / 3600d * ResultsLANBENOR.NU_VENT;

                while (true)
                {
                    ResultsLANBENOR.TH_AIR_SPD = GI0 / ResultsLANBENOR.AF;
                    GI2 = GI2 + 1;
                    // ATTENZIONE ALLE UNITA' DI MISURA DI GI0 E VEL
                    GI3 = ResultsLANBENOR.K0 + ResultsLANBENOR.K1 * (GI0 / ResultsLANBENOR.NU_VENT) + ResultsLANBENOR.K2 * Math.Pow((GI0 / ResultsLANBENOR.NU_VENT), 2) + ResultsLANBENOR.K3 * Math.Pow((GI0 / ResultsLANBENOR.NU_VENT), 3) + ResultsLANBENOR.K4 * Math.Pow((GI0 / ResultsLANBENOR.NU_VENT), 4);
                    // A first argument of 0 selects the dry-coil pressure drop for this speed.
                    saturate.CalculateApdHeatTransferAlt(0, ResultsLANBENOR.TH_EAT_DB, ResultsLANBENOR.TH_EAT_WB, ResultsLANBENOR.TH_A_PB, ResultsLANBENOR.TH_AIR_SPD, ResultsLANBENOR.PA / 1000d, ResultsLANBENOR.DM_FL / 1000d, ResultsLANBENOR.NT, ResultsLANBENOR.GEOM, ResultsLANBENOR.DM_TETA, ResultsLANBENOR.DM_LH / 1000d, ResultsLANBENOR.DM_LP / 1000d, out DPARIA);
                    // DP is zero at the operating point; a positive DP means the coil resists more
                    // than the curve supplies.
                    DP = DPARIA - GI3;
                    // At or below the minimum flow with the coil drop still above the curve, no
                    // intersection exists, so the method returns error -1 with message 1195.
                    if ((GI0 / ResultsLANBENOR.NU_VENT) <= ResultsLANBENOR.Q_MIN / 3600d && DPARIA > GI3)
                    {
                        myErrMsg = StringTable.GetString(1195);
                        error = -1;
                        return;
                    }
                    if (Math.Abs(DP) < ResultsLANBENOR.ERR_DP_OK)
                    { break; }
                    // The first step moves flow by 5 % against the sign of DP; after that the
                    // secant needs two points.
                    if (GI2 == 1)
                    {
                        GI0_OK = GI0;
                        if (DP > 0)
                        { GI0 = GI0 * 0.95; }
                        else
                        { GI0 = GI0 * 1.05; }
                    }
                    else
                    {
                        // Secant step. For example, points (1.667, 20) and (1.583, −5) give 1.667
                        // − 20/(−25)·(1.583 − 1.667) ≈ 1.600.
                        GI0 = GI0_PREV - DP_OLD / (DP - DP_OLD) * (GI0_OK - GI0_PREV);
                    }
                    GI0_PREV = GI0_OK;
                    GI0_OK = GI0;
                    DP_OLD = DP;
                }
                // The counter is reset so that the outer loop's secant again begins with a 5 %
                // step.
                GI2 = 0;
            }

            // IFLAG1 turns true after the first OP_VENT 2 pass, switching later passes to the
            // branch driven by mass flow.
            bool IFLAG1 = false;
            double TLOC = 0, TPAR = 0, HSPL = 0, RMF_CIRC = 0;
            int NP = 0;
            int NERR = 0;
            double N1 = 0, RMF_MAX = 0, RMF_MIN = 0, RMF_OLD = 0, RMF_OLD2 = 0, ERR_OLD = 0, ALFA_SH = 0, ADD = 0;
            double PLQ_CUR = 0, PLQ_OLD = 0, ERRP_OLD = 0, PLQ_BEST = 0, ERRP_BEST = 0, RMF_BEST = 0, HDW_BEST = 0;
            double TITLLL = 0, P_IN = 0, T_IN = 0, H_IN = 0;
            double ST = 0, QTOT = 0, SUP_DRY = 0, SUP_WET = 0, QSOLTOT = 0, DP_SH = 0, Q_LAT_SEG = 0, Q_SEG = 0, DPL_DRY = 0, DPL_WET = 0;
            double TA_SEG = 0, TW_IN = 0, CHARGE_SH = 0;
            List<double> AREA_SEG = null, AREA_CUM = null, POWER_CUM = null;
            double SUP_SH = 0, P_OUT = 0, TA_IN = 0, DH = 0, DPEVL_CALC = 0, TW_OUT_SEG = 0, AUX3 = 0, AUX2 = 0, AUX1 = 0, H_OUT = 0;
            double ERR_AREA = 0, ERR_P = 0, VOLU1 = 0, TIT_MED = 0;
            XML_T_FREON freon;

            // Each pass is one full coil solution; a pass repeats only while a fan mode has not
            // matched its pressure balance.
            while (true)
            {
                // In mode 1 on every pass, and in mode 2 on the first pass, the air speed and
                // flows are derived from GI0. With OP_VENT 0 neither branch runs and the earlier
                // CMAS stands.
                if (ResultsLANBENOR.OP_VENT == 1 || (!IFLAG1 && ResultsLANBENOR.OP_VENT == 2))
                {
                    ResultsLANBENOR.TH_AIR_SPD = GI0 / ResultsLANBENOR.AF;
                    ResultsLANBENOR.TH_VOL_A_FL = ResultsLANBENOR.TH_AIR_SPD * ResultsLANBENOR.AF * 3600;
                    ResultsLANBENOR.TH_MAS_MA_FL = ResultsLANBENOR.TH_AIR_SPD * ResultsLANBENOR.AF * ResultsLANBENOR.TH_REF_AD_DEN;
                    CMAS = ResultsLANBENOR.TH_AIR_SPD * ResultsLANBENOR.AF / saturate.DryAirDensity(ResultsLANBENOR.TH_EAT_DB, ResultsLANBENOR.TH_EAT_WB, ResultsLANBENOR.TH_A_PB) / ResultsLANBENOR.NV;
                }
                else if (IFLAG1)
                {
                    // Later mode-2 passes rebuild speed from the mass flow set at the end of the
                    // prior pass and refresh DPARIA for it.
                    ResultsLANBENOR.TH_VOL_A_FL = ResultsLANBENOR.TH_MAS_MA_FL * 3600d / ResultsLANBENOR.TH_REF_AD_DEN;
                    ResultsLANBENOR.TH_AIR_SPD = ResultsLANBENOR.TH_VOL_A_FL / 3600d / ResultsLANBENOR.AF;
                    saturate.CalculateApdHeatTransferAlt(0, ResultsLANBENOR.TH_EAT_DB, ResultsLANBENOR.TH_EAT_WB, ResultsLANBENOR.TH_A_PB, ResultsLANBENOR.TH_AIR_SPD, ResultsLANBENOR.PA / 1000d, ResultsLANBENOR.DM_FL / 1000d, ResultsLANBENOR.NT, ResultsLANBENOR.GEOM, ResultsLANBENOR.DM_TETA, ResultsLANBENOR.DM_LH / 1000d, ResultsLANBENOR.DM_LP / 1000d, out DPARIA);
                    CMAS = ResultsLANBENOR.TH_AIR_SPD * ResultsLANBENOR.AF / saturate.DryAirDensity(ResultsLANBENOR.TH_EAT_DB, ResultsLANBENOR.TH_EAT_WB, ResultsLANBENOR.TH_A_PB) / ResultsLANBENOR.NV;
                }

                IORR = 1;
                // With no superheat margin, the lookup uses TEMP = 0 at the stored pressure, and
                // the inlet enthalpy is read from Helpers.UpperTemperature instead of HSP.
                if (ALFAEV == 0) { TEMP = 0; }
                else
                {
                    TEMP = (ResultsLANBENOR.TH_ST_SG + ALFAEV - ResultsLANBENOR.absoluteZero);
                }
                PRESS = ResultsLANBENOR.TH_EP_SG;
                ResultsLANBENOR.Helpers.InterpolateRefrigerantState(IORR, ref TEMP, ref PRESS, ref RHO, ref HSP, out error, out myErrMsg);
                if (ALFAEV == 0) { ResultsLANBENOR.TH_EH_SG = ResultsLANBENOR.Helpers.UpperTemperature; }
                else
                {
                    ResultsLANBENOR.TH_EH_SG = HSP;
                }
                // These properties come from the call just made and must be read before the next
                // lookup replaces them.
                ResultsLANBENOR.TH_ED_SG = RHO;
                ResultsLANBENOR.TH_EM_SG = ResultsLANBENOR.Helpers.ScaledConductivity;
                ResultsLANBENOR.TH_ECT_SG = ResultsLANBENOR.Helpers.ScaledViscosity;

                TLOC = TSAT;
                // The second state is taken halfway through the margin, or 0.001 above TLOC when
                // ALFAEV is zero.
                if (ALFAEV == 0) { TEMP = (TLOC + 0.001 - ResultsLANBENOR.absoluteZero); }
                else { TEMP = (TLOC + ALFAEV / 2 - ResultsLANBENOR.absoluteZero); }
                IORR = 1;
                PRESS = ResultsLANBENOR.TH_EP_SG;
                ResultsLANBENOR.Helpers.InterpolateRefrigerantState(IORR, ref TEMP, ref PRESS, ref RHO, ref HSP, out error, out myErrMsg);
                ResultsLANBENOR.TH_ED_SM = RHO;
                ResultsLANBENOR.TH_EM_SM = ResultsLANBENOR.Helpers.ScaledConductivity;
                ResultsLANBENOR.TH_ECT_SM = ResultsLANBENOR.Helpers.ScaledViscosity;

                // PRV uses the helper's scaled properties from the midpoint lookup above.
                ResultsLANBENOR.PRV = ResultsLANBENOR.Helpers.ScaledDensity * ResultsLANBENOR.Helpers.ScaledConductivity / ResultsLANBENOR.Helpers.ScaledViscosity;

                TPAR = (TC - DPR - ResultsLANBENOR.absoluteZero);
                HSPL = 0;
                // For the refrigerant named by string 1756, the liquid enthalpy is taken directly
                // from TH_ELH and the tables are skipped.
                if (ResultsLANBENOR.NAMGAS == StringTable.GetString(1756))
                {
                    HSPL = ResultsLANBENOR.TH_ELH;
                }
                else
                {
                    IORR = 1;
                    TEMP = (TC - ResultsLANBENOR.absoluteZero);
                    PRESS = 0;
                    ResultsLANBENOR.Helpers.InterpolateRefrigerantState(IORR, ref TEMP, ref PRESS, ref RHO, ref HSP, out error, out myErrMsg);
                    // HSPL is Helpers.LowerTemperature at TC; with a positive DPR it is replaced
                    // by HSP looked up at TPAR.
                    HSPL = ResultsLANBENOR.Helpers.LowerTemperature;
                    if (DPR > 0)
                    {
                        IORR = 1;
                        ResultsLANBENOR.Helpers.InterpolateRefrigerantState(IORR, ref TPAR, ref PRESS, ref RHO, ref HSP, out error, out myErrMsg);
                        HSPL = HSP;
                    }
                }

                // First flow guess is half the air-side duty, with 0.24·4186 as specific heat,
                // divided by H_SG − HSPL. For example, CMAS 0.5, a 20 K difference and 150,000
                // give about 0.0335.
                RMF_CIRC = CMAS * 0.24 * 4186 * (TA - TSAT) / 2 / (H_SG - HSPL);
                autoSizeEnabled = true;
                // A positive NO_RMF fixes the flow, and the tolerance test later ends the inner
                // loop after its first pass.
                if (ResultsLANBENOR.NO_RMF > 0)
                {
                    RMF_CIRC = ResultsLANBENOR.NO_RMF;
                    autoSizeEnabled = true;
                }
                NP = 0;
                NERR = 0;
                N1 = 0;
                // The flow bracket starts as zero to twice the guess; failures lower the top and
                // leftover area raises the bottom.
                RMF_MAX = 2 * RMF_CIRC;
                RMF_MIN = 0;
                RMF_OLD = 0;
                RMF_OLD2 = 0;
                ERR_OLD = 0;
                ALFA_SH = 0;
                ADD = 0;
                PLQ_CUR = 0;
                PLQ_OLD = 0;
                ERRP_OLD = 0;
                PLQ_BEST = 0;
                ERRP_BEST = 0;
                RMF_BEST = 0;
                HDW_BEST = 0;
                freon = welveVia.XML_T_FREON_REFRIG.GetInstance().FindFreon(ResultsLANBENOR.NAMGAS);
                // The inlet pressure guess is the outlet target plus half of freon.DPR_OK·1000; a
                // positive NO_TH_EP_LQ fixes it and stops middle-loop corrections.
                ResultsLANBENOR.TH_EP_LQ = ResultsLANBENOR.TH_EP_SG + freon.DPR_OK * 1000d / 2d;
                if (ResultsLANBENOR.NO_TH_EP_LQ > 0)
                {
                    ResultsLANBENOR.TH_EP_LQ = ResultsLANBENOR.NO_TH_EP_LQ;
                }
                // TH_EH_DW sets the total enthalpy rise split across segments; after each full
                // pass it is replaced by the value at the computed outlet pressure.
                ResultsLANBENOR.TH_EH_DW = ResultsLANBENOR.TH_EH_SG;
                if (ResultsLANBENOR.NO_TH_EH_DW > 0)
                {
                    ResultsLANBENOR.TH_EH_DW = ResultsLANBENOR.NO_TH_EH_DW;
                }

                bool EXIT_CALC = false;
                // The middle loop runs once per liquid inlet pressure; N1 counts its passes and
                // also tightens the area tolerance.
                while (true)
                {
                    N1++;
                    PRESS = ResultsLANBENOR.TH_EP_LQ;
                    IORR = 1;
                    TEMP = 0;
                    ResultsLANBENOR.Helpers.InterpolateRefrigerantState(IORR, ref TEMP, ref PRESS, ref RHO, ref HSP, out error, out myErrMsg);
                    // Quality is linear between the two helper bounds. For example, HSPL 250,000
                    // with bounds 200,000 and 400,000 gives 0.25, and the inlet temperature is
                    // TEMP plus a quarter of LatentHeat.
                    TITLLL = (HSPL - ResultsLANBENOR.Helpers.LowerTemperature) / (ResultsLANBENOR.Helpers.UpperTemperature - ResultsLANBENOR.Helpers.LowerTemperature);
                    ResultsLANBENOR.TH_ET_LQ = TEMP + ResultsLANBENOR.Helpers.LatentHeat * TITLLL + ResultsLANBENOR.absoluteZero;
                    NP = 0;

                    // The inner loop runs once per flow guess; NP counts its passes within the
                    // current inlet pressure.
                    while (true)
                    {
                        // Every accumulator and list is rebuilt, so the totals and lists describe
                        // only the last completed pass.
                        P_IN = ResultsLANBENOR.TH_EP_LQ;
                        T_IN = ResultsLANBENOR.TH_ET_LQ;
                        H_IN = HSPL;
                        NP++;
                        ResultsLANBENOR.IFLAG = 0;
                        ST = 0;
                        QTOT = 0;
                        SUP_DRY = 0;
                        SUP_WET = 0;
                        QSOLTOT = 0;
                        DP_SH = 0;
                        Q_LAT_SEG = 0;
                        Q_SEG = 0;
                        DPL_DRY = 0;
                        DPL_WET = 0;
                        TA_SEG = TA;
                        TW_IN = PA_OLD;
                        ResultsLANBENOR.CHARGETOT = 0;
                        ResultsLANBENOR.CHARGEEV = 0;
                        ResultsLANBENOR.TH_DPF_EV = 0;
                        CHARGE_SH = 0;
                        AREA_SEG = new List<double>();
                        AREA_CUM = new List<double>();
                        POWER_CUM = new List<double>();

                        // ALFAAR_ZENLETIX picks which correlation sets the air-side coefficient
                        // ALFAA: value 1, value 2, or any other value.
                        if (ResultsLANBENOR.ALFAAR_ZENLETIX == 1)
                        {
                            saturate.CalculateDryCoilHeatTransfer(TA, PA_OLD, ResultsLANBENOR.TH_A_PB, ResultsLANBENOR.TH_AIR_SPD, ResultsLANBENOR.PA / 1000d, ResultsLANBENOR.DM_FL / 1000d, ResultsLANBENOR.NT, ResultsLANBENOR.GEOM, ResultsLANBENOR.DM_TETA, ResultsLANBENOR.DM_LH / 1000d, ResultsLANBENOR.DM_LP / 1000d, out ResultsLANBENOR.ALFAA);
                        }
                        else if (ResultsLANBENOR.ALFAAR_ZENLETIX == 2)
                        {
                            saturate.CalculateWetCoilHeatTransfer(TA, PA_OLD, ResultsLANBENOR.TH_A_PB, ResultsLANBENOR.TH_AIR_SPD, ResultsLANBENOR.PA / 1000d, ResultsLANBENOR.DM_FL / 1000d, ResultsLANBENOR.NT, ResultsLANBENOR.GEOM, ResultsLANBENOR.DM_TETA, ResultsLANBENOR.DM_LH / 1000d, ResultsLANBENOR.DM_LP / 1000d, out ResultsLANBENOR.ALFAA);
                        }
                        else
                        {
                            saturate.CalculateCoilFilmCoefficient(TA, PA_OLD, ResultsLANBENOR.TH_A_PB, ResultsLANBENOR.TH_AIR_SPD, ResultsLANBENOR.PA / 1000d, ResultsLANBENOR.DM_FL / 1000d, ResultsLANBENOR.NT, ResultsLANBENOR.GEOM, ResultsLANBENOR.DM_TETA, ResultsLANBENOR.DM_LH / 1000d, ResultsLANBENOR.DM_LP / 1000d, out ResultsLANBENOR.ALFAA);
                        }

                        SUP_SH = 0;
                        P_OUT = 0;
                        TA_IN = TA_SEG;
                        // Each segment gets an equal enthalpy step; for example, a rise from
                        // 250,000 to 400,000 over N = 10 gives 15,000 per segment.
                        DH = (ResultsLANBENOR.TH_EH_DW - HSPL) / ResultsLANBENOR.N;
                        DPEVL_CALC = 0;
                        TW_OUT_SEG = 0;
                        AUX3 = 0;
                        AUX2 = 0;
                        AUX1 = 0;
                        H_OUT = 0;

                        bool RESTART = false;
                        for (int I1 = 1; I1 <= ResultsLANBENOR.N; I1++)
                        {
                            double CHARGE_SEG = 0;
                            H_OUT = H_IN + DH;
                            MarchSegment(N1, I1, H_OUT, H_IN, T_IN, P_IN, TA_IN, TW_IN, ref TA_SEG, ref TW_OUT_SEG, RMF_CIRC, CMAS, ref DPL_WET, ref DPL_DRY, ref Q_SEG, ref Q_LAT_SEG, ResultsLANBENOR.TH_A_PB, ResultsLANBENOR.TH_AIR_SPD, ResultsLANBENOR.PA / 1000d, ResultsLANBENOR.DM_FL / 1000d, ResultsLANBENOR.NT, ResultsLANBENOR.DM_TETA, ResultsLANBENOR.DM_LH / 1000d, ResultsLANBENOR.DM_LP / 1000d, RAP_SUP, ref ResultsLANBENOR.ALFAA, ref ADD, ref VV3, ref TSAT, ref DPEVL_CALC, ref CHARGE_SEG, SUR_EXT, ref P_OUT, ref AUX1, ref AUX2, ref AUX3, out error, out myErrMsg);
                            // Any non-empty message from the segment ends the whole method at
                            // once, with error as set by MarchSegment.
                            if (myErrMsg != "")
                            {
                                return;
                            }

                            // ADD from the first segment is kept as ALFAEVU and from the last
                            // segment as ALFAEVI.
                            if (I1 == 1)
                            {
                                ResultsLANBENOR.ALFAEVU = ADD;
                            }
                            if (I1 == ResultsLANBENOR.N)
                            {
                                ResultsLANBENOR.ALFAEVI = ADD;
                            }

                            QTOT += Q_SEG;
                            QSOLTOT += Q_LAT_SEG;
                            ST = ST + DPL_DRY + DPL_WET;
                            SUP_DRY += DPL_DRY;
                            SUP_WET += DPL_WET;
                            ResultsLANBENOR.CHARGETOT = ResultsLANBENOR.CHARGETOT + CHARGE_SEG;
                            ResultsLANBENOR.CHARGEEV = ResultsLANBENOR.CHARGEEV + CHARGE_SEG;
                            ResultsLANBENOR.TH_DPF_EV = ResultsLANBENOR.TH_DPF_EV + DPEVL_CALC;
                            AREA_SEG.Add(DPL_DRY + DPL_WET);
                            AREA_CUM.Add(ST);
                            // POWER_CUM holds running heat scaled by NV and divided by 1000,
                            // paired index by index with AREA_CUM for the interpolation near the
                            // end.
                            POWER_CUM.Add(QTOT * ResultsLANBENOR.NV / 1000d);

                            // IFLAG 2 from a segment marks the current flow as unworkable, so it
                            // becomes the new upper bound. NERR counts failures across all loops,
                            // and more than 100 stops the search with message 1324.
                            if (ResultsLANBENOR.IFLAG == 2)
                            {
                                NERR++;
                                if (RMF_CIRC < RMF_MAX)
                                {
                                    RMF_MAX = RMF_CIRC;
                                }
                                if (NERR > 100)
                                {
                                    myErrMsg = StringTable.GetString(1324);
                                    EXIT_CALC = true;
                                    break;
                                }
                                // On a first pass the flow drops by 10 % and NP is stepped back so
                                // that the retry still counts as first; later failures bisect the
                                // bracket.
                                if (NP == 1)
                                {
                                    RMF_CIRC = RMF_CIRC * 0.9;
                                    NP--;
                                    RESTART = true;
                                    break;
                                }
                                RMF_CIRC = (RMF_MIN + RMF_MAX) / 2;
                                RMF_OLD = RMF_CIRC;
                                autoSizeEnabled = true;
                                RESTART = true;
                                break;
                            }

                            H_IN = H_OUT;
                            P_IN = P_OUT;
                            TA_IN = TA_SEG;
                            TW_IN = TW_OUT_SEG;
                            T_IN = TSAT;
                        }
                        if (EXIT_CALC)
                        {
                            break;
                        }
                        if (RESTART)
                        {
                            continue;
                        }

                        // Outlet states are read at the pressure after the last segment; TH_EH_DW
                        // from here sets DH on the next pass.
                        ResultsLANBENOR.TH_EP_DW = P_OUT;
                        ResultsLANBENOR.TH_AT_DW = TA_OUT;
                        TEMP = 0;
                        IORR = 1;
                        PRESS = P_OUT;
                        RHO = 0;
                        HSP = 0;
                        ResultsLANBENOR.Helpers.InterpolateRefrigerantState(IORR, ref TEMP, ref PRESS, ref RHO, ref HSP, out error, out myErrMsg);
                        ResultsLANBENOR.TH_EH_DW = ResultsLANBENOR.Helpers.UpperTemperature;
                        ResultsLANBENOR.TH_ED_DW = ResultsLANBENOR.Helpers.VaporDensity;
                        ResultsLANBENOR.TH_ET_DW = TEMP + ResultsLANBENOR.Helpers.LatentHeat + ResultsLANBENOR.absoluteZero;

                        // An extra segment from the outlet temperature up to TSH is solved only
                        // when a superheat margin exists. Its area, heat and charge are added to
                        // the totals, and its pressure drop is taken off P_OUT.
                        if (ALFAEV > 0)
                        {
                            TLOC = ResultsLANBENOR.TH_ET_DW;
                            TSAT = ResultsLANBENOR.TH_ST_SG;
                            TSH = ResultsLANBENOR.TH_ET_SG;
                            double P_SH = ResultsLANBENOR.TH_EP_DW;
                            double TA_SH = TA_SEG;
                            double TW_SH = TW_OUT_SEG;
                            ComputeSegmentHeatTransfer(TLOC, ref P_SH, TSAT, TSH, ref PEV, ref DP_SH, TA_SH, TW_SH, ref TA_SEG, ref TW_OUT_SEG, RMF_CIRC, CMAS, ref DPL_WET, ref DPL_DRY, ref Q_SEG, ref Q_LAT_SEG, ResultsLANBENOR.TH_A_PB, ResultsLANBENOR.TH_AIR_SPD, ResultsLANBENOR.PA / 1000d, ResultsLANBENOR.DM_FL / 1000d, ResultsLANBENOR.NT, ResultsLANBENOR.DM_TETA, ResultsLANBENOR.DM_LH / 1000d, ResultsLANBENOR.DM_LP / 1000d, ALFA_SH, ref ADD, RAP_SUP, ref VV3, ref CHARGE_SH, SUR_EXT, out error, out myErrMsg, out ResultsLANBENOR.ALFAA);
                            if (ResultsLANBENOR.IFLAG == 2)
                            {
                                NERR++;
                                if (RMF_CIRC < RMF_MAX)
                                {
                                    RMF_MAX = RMF_CIRC;
                                }
                                if (NERR > 100)
                                {
                                    myErrMsg = StringTable.GetString(1324);
                                    EXIT_CALC = true;
                                    break;
                                }
                                RMF_CIRC = RMF_CIRC * 0.9;
                                // Here continue restarts the inner while loop with 10 % less flow,
                                // skipping the convergence test.
                                continue;
                            }
                            ResultsLANBENOR.TH_DPF_SH = DP_SH;
                            P_OUT -= DP_SH;
                            SUP_SH = DPL_DRY + DPL_WET;
                            QTOT += Q_SEG;
                            QSOLTOT += Q_LAT_SEG;
                            ST += DPL_DRY + DPL_WET;
                            SUP_DRY += DPL_DRY;
                            SUP_WET += DPL_WET;
                            ResultsLANBENOR.CHARGESUR = CHARGE_SH;
                            ResultsLANBENOR.CHARGETOT += CHARGE_SH;
                        }
                        if (NERR > 100)
                        {
                            myErrMsg = StringTable.GetString(1324);
                            EXIT_CALC = true;
                            break;
                        }

                        TA_OUT = TA_SEG;
                        TWB_OUT = TW_OUT_SEG;
                        // ERR_AREA is the unused share of A in percent. For example, A = 2.0 and
                        // ST = 1.9 give +5 %, so the current flow becomes the new lower bound.
                        ERR_AREA = (A - ST) / A * 100;
                        if (ERR_AREA > 0 && RMF_MIN < RMF_CIRC)
                        {
                            RMF_MIN = RMF_CIRC;
                        }
                        if (ERR_AREA < 0 && RMF_MAX > RMF_CIRC)
                        {
                            RMF_MAX = RMF_CIRC;
                        }
                        // Tolerance is max(1, 4 − N1): 3 % on the first pressure pass, 2 % on the
                        // second, then 1 %.
                        if (Math.Abs(ERR_AREA) <= Math.Max(1, 4 - N1) || ResultsLANBENOR.NO_RMF != 0)
                        {
                            break;
                        }
                        // The first two passes step flow by ±15 %, which gives the secant two
                        // points.
                        if (NP == 1)
                        {
                            RMF_OLD = RMF_CIRC;
                            if (ERR_AREA > 0)
                            {
                                RMF_CIRC = RMF_CIRC * 1.15;
                            }
                            if (ERR_AREA < 0)
                            {
                                RMF_CIRC = RMF_CIRC * 0.85;
                            }
                        }
                        else if (NP == 2 && N1 == 1)
                        {
                            RMF_OLD2 = RMF_OLD;
                            RMF_OLD = RMF_CIRC;
                            if (ERR_AREA > 0)
                            {
                                RMF_CIRC = RMF_CIRC * 1.15;
                            }
                            if (ERR_AREA < 0)
                            {
                                RMF_CIRC = RMF_CIRC * 0.85;
                            }
                        }
                        else
                        {
                            // If the last two flows differ by less than 0.01 %, the search stalls
                            // and EXIT_CALC ends both the inner and middle loops.
                            if (Math.Abs((RMF_OLD - RMF_OLD2) / RMF_OLD) < 0.0001)
                            {
                                EXIT_CALC = true;
                                break;
                            }
                            RMF_OLD2 = RMF_OLD;
                            RMF_OLD = RMF_CIRC;
                            // Secant on ERR_AREA. For example, (0.030, +6) and (0.0345, −3) give
                            // 0.030 + 6/9·0.0045 = 0.033; a result outside the bracket falls back
                            // to its midpoint.
                            RMF_CIRC = RMF_OLD2 - ERR_OLD / (ERR_AREA - ERR_OLD) * (RMF_OLD - RMF_OLD2);
                            autoSizeEnabled = true;
                            if (RMF_CIRC > RMF_MAX || RMF_CIRC < RMF_MIN)
                            {
                                RMF_CIRC = (RMF_MAX + RMF_MIN) / 2;
                            }
                        }
                        // A negative flow is replaced by half the previous one.
                        if (RMF_CIRC < 0)
                        {
                            RMF_CIRC = RMF_OLD / 2;
                            autoSizeEnabled = true;
                        }
                        ERR_OLD = ERR_AREA;
                    }
                    if (EXIT_CALC)
                    {
                        break;
                    }

                    // Outlet pressure must land within 100 of TH_EP_SG. Pass 1 shifts by half the
                    // error, passes 2-9 use a secant and record the best point, pass 10 restarts
                    // from that best with a half step, and later passes take half steps.
                    ERR_P = P_OUT - ResultsLANBENOR.TH_EP_SG;
                    if (Math.Abs(ERR_P) <= 100 || ResultsLANBENOR.NO_TH_EP_LQ != 0)
                    {
                        break;
                    }
                    if (N1 == 1)
                    {
                        PLQ_CUR = ResultsLANBENOR.TH_EP_LQ;
                        PLQ_BEST = PLQ_CUR;
                        ERRP_BEST = ERR_P;
                        RMF_BEST = RMF_CIRC;
                        HDW_BEST = ResultsLANBENOR.TH_EH_DW;
                        ResultsLANBENOR.TH_EP_LQ = ResultsLANBENOR.TH_EP_LQ - ERR_P / 2;
                    }
                    else if (N1 < 10)
                    {
                        if (Math.Abs(ERR_P) < Math.Abs(ERRP_BEST))
                        {
                            PLQ_BEST = PLQ_CUR; ERRP_BEST = ERR_P; RMF_BEST = RMF_CIRC; HDW_BEST = ResultsLANBENOR.TH_EH_DW;
                        }
                        ResultsLANBENOR.TH_EP_LQ = PLQ_OLD - ERRP_OLD / (ERR_P - ERRP_OLD) * (PLQ_CUR - PLQ_OLD);
                    }
                    else if (N1 == 10)
                    {
                        ResultsLANBENOR.TH_EP_LQ = PLQ_BEST - ERRP_BEST / 2;
                        PLQ_CUR = PLQ_BEST; ERR_P = ERRP_BEST; RMF_CIRC = RMF_BEST; autoSizeEnabled = true; ResultsLANBENOR.TH_EH_DW = HDW_BEST;
                    }
                    else
                    {
                        ResultsLANBENOR.TH_EP_LQ = ResultsLANBENOR.TH_EP_LQ - ERR_P / 2;
                    }
                    PLQ_OLD = PLQ_CUR;
                    PLQ_CUR = ResultsLANBENOR.TH_EP_LQ;
                    ERRP_OLD = ERR_P;
                    // The flow bracket is widened by 20 % each way so that the next inlet
                    // pressure's flow search is not confined to the old limits.
                    RMF_MAX = RMF_MAX * 1.2;
                    RMF_MIN = RMF_MIN * 0.8;
                }

                ResultsLANBENOR.TH_LAT_DB = TA_OUT;
                ResultsLANBENOR.TH_LAT_WB = TWB_OUT;
                // The dry share of the area, scaled like TH_TOT_HTA, is the sensible area; the
                // rest is counted as latent.
                ResultsLANBENOR.TH_SEN_HTA = SUP_DRY * ResultsLANBENOR.NV * ResultsLANBENOR.RA1;
                ResultsLANBENOR.TH_LAT_HTA = ResultsLANBENOR.TH_TOT_HTA - ResultsLANBENOR.TH_SEN_HTA;
                VOLU1 = saturate.MoistAirDensity(ResultsLANBENOR.TH_LAT_DB, ResultsLANBENOR.TH_LAT_WB, ResultsLANBENOR.TH_A_PB);
                ResultsLANBENOR.TH_LAD = 1 / VOLU1;
                ResultsLANBENOR.TH_VOL_LA_FL = ResultsLANBENOR.TH_MAS_MA_FL * 3600 / ResultsLANBENOR.TH_LAD;
                // Without a fan mode the outer loop makes a single pass.
                if (!(ResultsLANBENOR.OP_VENT > 0))
                {
                    break;
                }
                // More than 0.1 of latent area marks the coil wet, and the air pressure drop is
                // then recomputed with the wet flag.
                if (ResultsLANBENOR.TH_LAT_HTA > 0.1)
                {
                    ResultsLANBENOR.IFLAG = 1;
                }
                //SE ASCIUTTO --> USCIRE
                if (ResultsLANBENOR.IFLAG == 0 && ResultsLANBENOR.OP_VENT == 1) { break; }
                if (ResultsLANBENOR.IFLAG == 1) { saturate.CalculateApdHeatTransferAlt(1, ResultsLANBENOR.TH_EAT_DB, ResultsLANBENOR.TH_EAT_WB, ResultsLANBENOR.TH_A_PB, ResultsLANBENOR.TH_AIR_SPD, ResultsLANBENOR.PA / 1000d, ResultsLANBENOR.DM_FL / 1000d, ResultsLANBENOR.NT, ResultsLANBENOR.GEOM, ResultsLANBENOR.DM_TETA, ResultsLANBENOR.DM_LH / 1000d, ResultsLANBENOR.DM_LP / 1000d, out DPARIA); }
                // Mode 1 repeats the secant used before the loop but clamps GI0 to the
                // Q_MIN..Q_MAX range times NU_VENT. GI3 is refreshed for the new flow, and the
                // next pass derives speed from it.
                if (ResultsLANBENOR.OP_VENT == 1)
                {
                    DP = DPARIA - GI3;
                    if (GI0 / ResultsLANBENOR.NU_VENT <= ResultsLANBENOR.Q_MIN / 3600d && DPARIA > GI3)
                    {
                        myErrMsg = StringTable.GetString(1195);
                        error = -1;
                        return;
                    }
                    if (Math.Abs(DP) < ResultsLANBENOR.ERR_DP_OK)
                    {
                        break;
                    }
                    GI2 = GI2 + 1;
                    if (GI2 == 1)
                    {
                        GI0_OK = GI0;
                        if (DP > 0)
                        {
                            GI0 = GI0 * 0.95;
                        }
                        else
                        {
                            GI0 = GI0 * 1.05;
                        }
                    }
                    else
                    {
                        GI0 = GI0_PREV - DP_OLD / (DP - DP_OLD) * (GI0_OK - GI0_PREV);

                        if (GI0 > (ResultsLANBENOR.Q_MAX / 3600d * ResultsLANBENOR.NU_VENT))
                        {
                            GI0 = ResultsLANBENOR.Q_MAX / 3600d * ResultsLANBENOR.NU_VENT;
                        }

                        if (GI0 < (ResultsLANBENOR.Q_MIN / 3600d) * ResultsLANBENOR.NU_VENT)
                        {
                            GI0 = ResultsLANBENOR.Q_MIN / 3600d * ResultsLANBENOR.NU_VENT;
                        }
                    }

                    GI0_PREV = GI0_OK;
                    GI0_OK = GI0;
                    DP_OLD = DP;
                    GI3 = ResultsLANBENOR.K0 + ResultsLANBENOR.K1 * (GI0 / ResultsLANBENOR.NU_VENT) + ResultsLANBENOR.K2 * Math.Pow(GI0 / ResultsLANBENOR.NU_VENT, 2) + ResultsLANBENOR.K3 * Math.Pow(GI0 / ResultsLANBENOR.NU_VENT, 3) + ResultsLANBENOR.K4 * Math.Pow(GI0 / ResultsLANBENOR.NU_VENT, 4);
                    ResultsLANBENOR.IALF = 0;
                }
                else
                {
                    // Mode 2 takes the flow from the outlet air volume, tests it against the fan
                    // curve, then turns the corrected flow into mass flow using TH_LAD. IFLAG1
                    // sends the next pass down the mass-flow branch.
                    if (ResultsLANBENOR.OP_VENT != 2)
                    {
                        break;
                    }
                    GI0 = ResultsLANBENOR.TH_VOL_LA_FL / 3600d;
                    GI3 = ResultsLANBENOR.K0 + ResultsLANBENOR.K1 * (GI0 / ResultsLANBENOR.NU_VENT) + ResultsLANBENOR.K2 * Math.Pow(GI0 / ResultsLANBENOR.NU_VENT, 2) + ResultsLANBENOR.K3 * Math.Pow(GI0 / ResultsLANBENOR.NU_VENT, 3) + ResultsLANBENOR.K4 * Math.Pow(GI0 / ResultsLANBENOR.NU_VENT, 4);

                    DP = DPARIA - GI3;

                    if (GI0 / ResultsLANBENOR.NU_VENT <= ResultsLANBENOR.Q_MIN / 3600d && DPARIA > GI3)
                    {
                        myErrMsg = StringTable.GetString(1195);
                        error = -1;
                        return;
                    }
                    if (Math.Abs(DP) < ResultsLANBENOR.ERR_DP_OK)
                    {
                        break;
                    }
                    GI2 = GI2 + 1;
                    if (GI2 == 1)
                    {
                        GI0_OK = GI0;
                        if (DP > 0)
                        {
                            GI0 = GI0 * 0.95;
                        }
                        else
                        {
                            GI0 = GI0 * 1.05;
                        }
                    }
                    else
                    {
                        GI0 = GI0_PREV - DP_OLD / (DP - DP_OLD) * (GI0_OK - GI0_PREV);

                        if (GI0 > (ResultsLANBENOR.Q_MAX / 3600d * ResultsLANBENOR.NU_VENT))
                        {
                            GI0 = ResultsLANBENOR.Q_MAX / 3600d * ResultsLANBENOR.NU_VENT;
                        }

                        if (GI0 < (ResultsLANBENOR.Q_MIN / 3600d) * ResultsLANBENOR.NU_VENT)
                        {
                            GI0 = (ResultsLANBENOR.Q_MIN / 3600d) * ResultsLANBENOR.NU_VENT;
                        }
                    }
                    GI0_PREV = GI0_OK;
                    GI0_OK = GI0;
                    DP_OLD = DP;
                    ResultsLANBENOR.IALF = 0;
                    ResultsLANBENOR.TH_MAS_MA_FL = GI0 * ResultsLANBENOR.TH_LAD;
                    IFLAG1 = true;
                }
            }

            Q_SEG = QTOT;
            double HUM_IN = saturate.HumidityRatio(TA, PA_OLD, ResultsLANBENOR.TH_A_PB);
            double HUM_OUT = saturate.HumidityRatio(TA_SEG, TW_OUT_SEG, ResultsLANBENOR.TH_A_PB);
            // A negative humidity drop is clipped to zero, so latent duty then comes only from
            // QSOLTOT.
            if (HUM_IN - HUM_OUT < 0)
            { HUM_OUT = HUM_IN; }
            // The humidity drop times CMAS is turned into watts with 2.491146e+06 J per kg of
            // water, plus the QSOLTOT accumulated from the segments.
            double P_W = CMAS * 2.491146e+06 * (HUM_IN - HUM_OUT) + QSOLTOT;
            double Q_SEN = Q_SEG - P_W;

            // All per-unit results are multiplied by NV to give coil totals.
            Q_SEG = Q_SEG * ResultsLANBENOR.NV;
            double Q_SEN_TOT = Q_SEN * ResultsLANBENOR.NV;
            P_W = P_W * ResultsLANBENOR.NV;

            ResultsLANBENOR.CHARGETOT = ResultsLANBENOR.CHARGETOT * ResultsLANBENOR.NV;
            ResultsLANBENOR.CHARGESUR = ResultsLANBENOR.CHARGESUR * ResultsLANBENOR.NV;
            ResultsLANBENOR.CHARGEEV = ResultsLANBENOR.CHARGEEV * ResultsLANBENOR.NV;

            IORR = 1;
            TEMP = 0;
            PRESS = ResultsLANBENOR.TH_EP_LQ;
            ResultsLANBENOR.Helpers.InterpolateRefrigerantState(IORR, ref TEMP, ref PRESS, ref RHO, ref HSP, out error, out myErrMsg);
            ResultsLANBENOR.TH_EP_LQ = PRESS;
            ResultsLANBENOR.TH_EH_LQ = HSPL;
            TITLLL = (HSPL - ResultsLANBENOR.Helpers.LowerTemperature) / (ResultsLANBENOR.Helpers.UpperTemperature - ResultsLANBENOR.Helpers.LowerTemperature);
            // Two-phase density mixes specific volumes by quality; for example, x = 0.25 with 1200
            // and 30 gives 1/(0.000625 + 0.00833) ≈ 111.6.
            ResultsLANBENOR.TH_ED_LQ = 1 / ((1 - TITLLL) / ResultsLANBENOR.Helpers.LiquidDensity + TITLLL / ResultsLANBENOR.Helpers.VaporDensity);
            T_IN = TEMP + ResultsLANBENOR.absoluteZero + TITLLL * ResultsLANBENOR.Helpers.LatentHeat;
            ResultsLANBENOR.TH_ET_LQ = T_IN; // TEMPERATURA USCITA

            ResultsLANBENOR.TH_TOT_PW = Q_SEG;
            ResultsLANBENOR.TH_SEN_PW = Q_SEN_TOT;
            ResultsLANBENOR.TH_LAT_PW = ResultsLANBENOR.TH_TOT_PW - ResultsLANBENOR.TH_SEN_PW;

            ResultsLANBENOR.TH_LAU_REL = saturate.SpecificVolume(ResultsLANBENOR.TH_LAT_DB, ResultsLANBENOR.TH_LAT_WB, ResultsLANBENOR.TH_A_PB);
            ResultsLANBENOR.TH_LAU_ABS = saturate.HumidityRatio(ResultsLANBENOR.TH_LAT_DB, ResultsLANBENOR.TH_LAT_WB, ResultsLANBENOR.TH_A_PB);

            IORR = 1;
            TEMP = 0;
            PRESS = (ResultsLANBENOR.TH_EP_DW + ResultsLANBENOR.TH_EP_LQ) / 2 + ResultsLANBENOR.absoluteZero;
            ResultsLANBENOR.Helpers.InterpolateRefrigerantState(IORR, ref TEMP, ref PRESS, ref RHO, ref HSP, out error, out myErrMsg);
            TIT_MED = (ResultsLANBENOR.TH_EH_LQ - ResultsLANBENOR.Helpers.LowerTemperature) / (ResultsLANBENOR.Helpers.UpperTemperature - ResultsLANBENOR.Helpers.LowerTemperature);
            // TH_RT_MP is the mean of the quality-weighted temperature and TEMP plus the full
            // LatentHeat, with absoluteZero added back.
            ResultsLANBENOR.TH_RT_MP = (TEMP + TIT_MED * ResultsLANBENOR.Helpers.LatentHeat + (TEMP + ResultsLANBENOR.Helpers.LatentHeat)) / 2 + ResultsLANBENOR.absoluteZero;
            ResultsLANBENOR.TH_EVPD_TOT = (ResultsLANBENOR.TH_DPF_EV + ResultsLANBENOR.TH_DPF_SH) / 1000d;

            // Only when a required power is given and no oversurface was set: the segment where
            // cumulative power crosses the requirement is found and its area is interpolated. For
            // example, powers 8 and 12, a requirement of 10, cumulative area 1.5, segment area 0.4
            // and ST = 2.0 give 1.7 and about 17.6 %. A later crossing overwrites an earlier one.
            if (ResultsLANBENOR.TH_TOT_PW_RQ > 0 && ResultsLANBENOR.TH_OVERSURF == 0)
            {
                for (int I = 0; I < POWER_CUM.Count; I++)
                {
                    if (I == 0)
                    {
                        if (Math.Abs(POWER_CUM[I]) >= Math.Abs(ResultsLANBENOR.TH_TOT_PW_RQ))
                        {
                            ResultsLANBENOR.TH_OVERSURF = (ST / AREA_CUM[I] - 1) * 100;
                        }
                    }
                    else if (Math.Abs(POWER_CUM[I]) >= Math.Abs(ResultsLANBENOR.TH_TOT_PW_RQ))
                    {
                        if (Math.Abs(POWER_CUM[I - 1]) <= Math.Abs(ResultsLANBENOR.TH_TOT_PW_RQ))
                        {
                            double AREA_RQ = AREA_CUM[I - 1] + AREA_SEG[I] * (ResultsLANBENOR.TH_TOT_PW_RQ - Math.Abs(POWER_CUM[I - 1])) / (Math.Abs(POWER_CUM[I]) - Math.Abs(POWER_CUM[I - 1]));
                            ResultsLANBENOR.TH_OVERSURF = (ST / AREA_RQ - 1) * 100;
                        }
                    }
                }
            }

            DPARIA = 0;
            // With no latent duty, or when entering air is no warmer than TH_EFT, everything is
            // reported as sensible and outlet humidity equals inlet.
            if (P_W <= 0 || ResultsLANBENOR.TH_EAT_DB <= ResultsLANBENOR.TH_EFT)
            {
                ResultsLANBENOR.TH_LAU_ABS = ResultsLANBENOR.TH_EAU_ABS;
                ResultsLANBENOR.TH_LAT_HTA = 0;
                ResultsLANBENOR.TH_LAT_PW = 0;
                ResultsLANBENOR.TH_SEN_PW = ResultsLANBENOR.TH_TOT_PW;
                ResultsLANBENOR.TH_SEN_HTA = ResultsLANBENOR.TH_TOT_HTA;
            }
            // This test runs on the humidity ratio before the ×1000 scaling below.
            if (ResultsLANBENOR.TH_EAU_ABS - ResultsLANBENOR.TH_LAU_ABS > 0.0001)
            {
                ResultsLANBENOR.IFLAG = 1;
            }
            // The final air pressure drop uses the wet flag; values 1 and 2 of ALFAAR_ZENLETIX
            // make the same call.
            if (ResultsLANBENOR.ALFAAR_ZENLETIX == 1)
            {
                saturate.CalculateApdHeatTransferAlt(1, TA, PA_OLD, ResultsLANBENOR.TH_A_PB, ResultsLANBENOR.TH_AIR_SPD, ResultsLANBENOR.PA / 1000d, ResultsLANBENOR.DM_FL / 1000d, ResultsLANBENOR.NT, ResultsLANBENOR.GEOM, ResultsLANBENOR.DM_TETA, ResultsLANBENOR.DM_LH / 1000d, ResultsLANBENOR.DM_LP / 1000d, out DPARIA);
            }
            else if (ResultsLANBENOR.ALFAAR_ZENLETIX == 2)
            {
                saturate.CalculateApdHeatTransferAlt(1, TA, PA_OLD, ResultsLANBENOR.TH_A_PB, ResultsLANBENOR.TH_AIR_SPD, ResultsLANBENOR.PA / 1000d, ResultsLANBENOR.DM_FL / 1000d, ResultsLANBENOR.NT, ResultsLANBENOR.GEOM, ResultsLANBENOR.DM_TETA, ResultsLANBENOR.DM_LH / 1000d, ResultsLANBENOR.DM_LP / 1000d, out DPARIA);
            }
            else
            {
                saturate.CalculateApdHeatTransfer(1, TA, PA_OLD, ResultsLANBENOR.TH_A_PB, ResultsLANBENOR.TH_AIR_SPD, ResultsLANBENOR.PA / 1000d, ResultsLANBENOR.DM_FL / 1000d, ResultsLANBENOR.NT, ResultsLANBENOR.GEOM, ResultsLANBENOR.DM_TETA, ResultsLANBENOR.DM_LH / 1000d, ResultsLANBENOR.DM_LP / 1000d, out DPARIA);
            }

            // DPA is interpolated between the dry and wet drops by latent share; for example, 50
            // and 80 with 30 % latent give 59.
            ResultsLANBENOR.DPA = ResultsLANBENOR.TH_APD_DRY + (ResultsLANBENOR.TH_APD_WET - ResultsLANBENOR.TH_APD_DRY) * ResultsLANBENOR.TH_LAT_PW / ResultsLANBENOR.TH_TOT_PW;

            ResultsLANBENOR.TH_EEV = T_IN;
            ResultsLANBENOR.ATOT = ST;
            ResultsLANBENOR.ASUR = SUP_SH;
            // A zero circuit count defaults to 1 without OP_55, otherwise it is read from the
            // circuit table entry for OP_55.
            if (ResultsLANBENOR.NC == 0)
            {
                if (ResultsLANBENOR.OP_55 == 0)
                { ResultsLANBENOR.NC = 1; }
                else { ResultsLANBENOR.NC = XML_T_SUDD_CIRCUITI.GetInstance().FindCircuitById(ResultsLANBENOR.OP_55).NC; }
            }
            // RMF_TOT is the coil total; RMF1 splits it over NC, and RMF equals RMF_CIRC.
            ResultsLANBENOR.RMF_TOT = RMF_CIRC * ResultsLANBENOR.NV;
            ResultsLANBENOR.RMF1 = ResultsLANBENOR.RMF_TOT / ResultsLANBENOR.NC;
            ResultsLANBENOR.RMF = ResultsLANBENOR.RMF_TOT / ResultsLANBENOR.NV;
            // Powers lose their sign and are converted from W to kW.
            ResultsLANBENOR.TH_TOT_PW = Math.Abs(ResultsLANBENOR.TH_TOT_PW) / 1000; // kW
            ResultsLANBENOR.TH_SEN_PW = Math.Abs(ResultsLANBENOR.TH_SEN_PW) / 1000; // kW
            ResultsLANBENOR.TH_LAT_PW = Math.Abs(ResultsLANBENOR.TH_LAT_PW) / 1000; // kW

            // NI reports the inner pass count from the last middle-loop pass.
            ResultsLANBENOR.NI = NP;
            ResultsLANBENOR.TITI = TITLLL; // TITOLO USCITA

            // With no superheat, the outlet air temperature depends on TH_EXCH_TYP and the inlet
            // density is taken from the outlet vapour density.
            if (ResultsLANBENOR.TH_SUP_HTG == 0)
            {
                if (ResultsLANBENOR.TH_EXCH_TYP == 1)
                {
                    ResultsLANBENOR.TH_AT_DW = ResultsLANBENOR.TH_EAT_DB;
                }

                else { ResultsLANBENOR.TH_AT_DW = ResultsLANBENOR.TH_LAT_DB; }
                ResultsLANBENOR.TH_ED_SG = ResultsLANBENOR.TH_ED_DW;
            }

            // Refrigerant speed is mass flow over density over the TDI cross-section; for example,
            // 0.03 with density 20 and TDI 0.01 gives about 19.1.
            ResultsLANBENOR.TH_ES_SG = RMF_CIRC / ResultsLANBENOR.TH_ED_SG / (ResultsLANBENOR.TDI * ResultsLANBENOR.TDI * Math.PI / 4);

            // Relative humidity is scaled by 100 and absolute humidity by 1000 only after all
            // comparisons above have used the raw values.
            ResultsLANBENOR.TH_LAU_REL = ResultsLANBENOR.TH_LAU_REL * 100;
            ResultsLANBENOR.TH_LAU_ABS = ResultsLANBENOR.TH_LAU_ABS * 1000;

            ResultsLANBENOR.QSOLTOT = QSOLTOT;

            // The collector layout runs last on the finished results and may write myErrMsg.
            CoilCalculator3.ComputeCollectorLayout(ref myErrMsg);
        }
    }

}
