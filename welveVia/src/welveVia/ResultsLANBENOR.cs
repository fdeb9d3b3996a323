/*
 * Holds the whole working state of a coil heat-exchanger calculation as public static fields:
 * geometry, air side, fluid side, refrigerant charge, results, convergence limits and tuning
 * coefficients. Reset puts the fields it lists back to starting values and rebuilds the warning
 * dictionary. LoadInputs calls Reset, fills the fields from a Variables object and from the press,
 * fin, fluid, refrigerant and fan tables, and derives any missing air-state and air-flow
 * quantities. Every value is shared process-wide, so a run must go through LoadInputs before its
 * fields are read, and two runs at once would overwrite each other.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using CoilDesign;
using Newtonsoft.Json;

namespace welveVia
{
    /// <summary>
    /// global static variable of coil dll class
    /// </summary>
    public static class  ResultsLANBENOR
    {

        #region Global Variables

        #region performance data
        /// <summary> average temperature </summary>
        public static double TH_LFT, TH_LAT_DB, TH_LAT_DB_RQ, TH_LAT_WB;
        /// <summary> total heat exchanged </summary>
        public static double TH_TOT_PW=0;
        /// <summary> sensible heat exchanged </summary>
        public static double TH_SEN_PW;
        /// <summary> latent heat exchanged </summary>
        public static double TH_LAT_PW;
        /// <summary> sensible heat exchanged specific </summary>
        public static double TH_SEN_HTA;
        /// <summary> latent heat exchanged specific </summary>
        public static double TH_LAT_HTA;
        /// <summary> total heat exchanged specific </summary>
        public static double TH_TOT_HTA;
        /// <summary> air relative humidity (%) </summary>
        public static double TH_EAU_REL;
        /// <summary> air velocity </summary>
        public static double TH_AIR_SPD;
        /// <summary> mass flow  (wet Air) </summary>
        public static double TH_MAS_MA_FL;
        /// <summary> mass flow  (dry Air) </summary>
        public static double TH_MAS_DA_FL;
        /// <summary> actual air flow condition  (wet Air) </summary>
        public static double TH_VOL_A_FL;
        /// <summary> actual mass flow condition (wet Air) </summary>
        public static double TH_MAS_F_FL;
        /// <summary> volumetric air flow </summary>
        public static double TH_VOL_F_FL;
        /// <summary> thermal difference </summary>
        public static double TH_DL;
        /// <summary> flow volume (%) </summary>
        public static double TH_FL_PERC;
        /// <summary> volumetric air flow  (%) </summary>
        public static double TH_FL_PERC_V;
        /// <summary> pressure drop on air-side</summary>
        public static double DPA;
        /// <summary> overall heat trasfer air-side</summary>
        public static double ALFAA;
        /// <summary> relative humidity of the leaving humid air (%)</summary>
        public static double TH_LAU_REL;
        /// <summary> absolute humidity of intake humid air (g/kg)</summary>
        public static double TH_EAU_ABS;
        /// <summary> absolute humidity of the leaving humid air (g/kg) </summary>
        public static double TH_LAU_ABS;
        /// <summary> reference air density </summary>
        public static double TH_REF_AD_DEN;
        /// <summary> load loss on collector </summary>
        public static double TH_FPD_TUB;
        /// <summary> load loss on header </summary>
        public static double TH_FPD_HDR;
        /// <summary>
        /// Reset zeroes DPH1 to DPH4, and LoadInputs does not set them, so they still read 0 when
        /// it returns.
        /// </summary>
        public static double DPH1, DPH2, DPH3, DPH4;
        /// <summary>
        /// Copied from input by LoadInputs. With TH_REF_AD 1 and a value other than -999999 it
        /// feeds the polynomial for TH_A_PB; with TH_REF_AD 7 it goes to PressureCorrection.
        /// </summary>
        public static double TH_REF_SLM;
        /// <summary>
        /// Dry-bulb input for every psychrometric step in LoadInputs; if it is -999999, none of the
        /// three humidity branches runs.
        /// </summary>
        public static double TH_EAT_DB;
        #endregion

        #region air side operating data
        /// <summary> tube length* </summary>
        public static double DM_FL;
        /// <summary> tube height* </summary>
        public static double DM_FH;
        /// <summary> tube diameter </summary>
        public static double DM_DIA_TB;
        /// <summary> tube wall thickness </summary>
        public static double DM_SP_TB;
        /// <summary> fins distance Allineata</summary>
        public static double DM_PAS_RA;
        /// <summary> distance row On Allineata </summary>
        public static double DM_PAS_TU;

        /// <summary> finned surface global thicknes </summary>
        public static double SP_NASTRO;
        /// <summary> core pressure </summary>
        public static double PA;
        /// <summary> saturation temperature in the liquid/gas condition </summary>
        public static double TH_EAT_WB;
        /// <summary> salt quantity </summary>
        public static double NU_TU_SALT;
        /// <summary>
        /// Barometric pressure on a 760-based scale: LoadInputs converts it to and from pascals by
        /// the factor 101325/760, so 760 pairs with 101325 Pa.
        /// </summary>
        public static double TH_A_PB;
        /// <summary>
        /// Stored in radians: LoadInputs multiplies the degrees from the press data by π/180, so 30
        /// becomes about 0.5236.
        /// </summary>
        public static double DM_TETA;
        /// <summary>
        /// DM_LH, DM_LP, PD and XF come either from the first press row found or from
        /// _T_DATA.PRESSA; with no row found they stay at Reset's 0.
        /// </summary>
        public static double DM_LH;
        /// <summary> center line distance is On Allineata </summary>
        public static double DM_LP;
        /// <summary>
        /// TH_EFT and TIW both receive _T_DATA.TH_EFT. With CALC_TYPE 1 the input value is compared
        /// with the entering dry-bulb to decide whether a default humidity applies.
        /// </summary>
        public static double TH_EFT;
        public static double TIW;
        /// <summary>
        /// Takes _T_DATA.TurnsNt, the same turn count passed to FindBestPress when no press is
        /// fixed.
        /// </summary>
        public static double NT;
        /// <summary> trend quantity Allineata </summary>
        public static double NR;
        /// <summary>
        /// NP and NR take _T_DATA.NumberP and NumberR; the input NumberR also picks the plant
        /// string for the fin lookup.
        /// </summary>
        public static double NP;
        public static int NV;
        /// <summary>
        /// Starts at 0 after Reset and takes UNI_GEOM from the press data. It is then overwritten
        /// with 6 or 5 when PA is 0 and TB_LAYOUT matches one of two string-table entries.
        /// </summary>
        public static int GEOM;
        /// <summary>
        /// Takes the geometry code string _T_DATA.GEOMETRIA.GEOM; Reset sets it to an empty string.
        /// </summary>
        public static string GEOM_ZENLETIX;
        /// <summary>
        /// Not copied as given: LoadInputs maps _T_DATA.ILIQ through XML_T_FLUID_TYPES.GetIliq.
        /// </summary>
        public static int ILIQ;


        /// <summary> finnin tickness </summary>
        public static double TH_ACON;
        /// <summary> collar (manico? raccordo?) diameter </summary>
        public static double DM_SPV;
        /// <summary> collar  length</summary>
        public static double TH_VCON;
        /// <summary> fin under *** </summary>
        public static double XF;
        public static double PD;
        public static int OP_HDR_SZ_ID;
        #endregion

        #region water side operating data
        /// <summary>
        /// TH_APD_WET, TH_APD_WET3 and TH_APD_DRY are zeroed by Reset and not loaded by LoadInputs.
        /// </summary>
        public static double TH_APD_WET;
        public static double TH_APD_WET3;
        public static double TH_APD_DRY;
        /// <summary>
        /// Zeroed by Reset only; LoadInputs leaves it at 0.
        /// </summary>
        public static double TH_F_VEL;
        /// <summary> average flow path on water/glycol sidewy/glicole</summary>
        public static double TH_FP;
        #endregion

        #region coil charge
        /// <summary> total charge</summary>
        public static double CHARGETOT;
        /// <summary> charge on overheating zone</summary>
        public static double CHARGESOT;
        /// <summary> charge on condenser zone</summary>
        public static double CHARGEC;
        /// <summary> charge on subcooling zone</summary>
        public static double CHARGESUR;
        /// <summary>
        /// Like the other charge fields, CHARGECC, CHARGEEV and CHARGEEL are zeroed by Reset and
        /// not set by LoadInputs.
        /// </summary>
        public static double CHARGECC;
        public static double CHARGEEV;
        public static double CHARGEEL;
        #endregion

        #region collector specification
        /// <summary> number of fins passes</summary>
        public static int NCOLL;
        /// <summary> inner diameter collector</summary>
        public static double DCOLLINT;
        /// <summary> outer diameter collector</summary>
        public static double DCOLLEXT;
        /// <summary> materials of collector</summary>
        public static string MATCOLL;
        #endregion

        #region results
        /// <summary> delivered energy</summary>
        public static double TH_EP_DW;
        /// <summary> surface temperature at saturation</summary>
        public static double TH_ST_SG;
        /// <summary> steam delivered energy</summary>
        public static double TH_CP_DW;
        /// <summary> temperature condensation</summary>
        public static double TH_ST_HG;
        /// <summary> condesations energy delivered</summary>
        public static double TH_CH_DW;
        /// <summary> accession steam condensation delivered</summary>
        public static double TH_CD_DW;
        /// <summary> condensations energy delivered</summary>
        public static double TH_CP_HG;
        /// <summary> temperature condensation exchange?</summary>
        public static double TH_CT_HG;
        /// <summary> condensations energy exchanged</summary>
        public static double TH_CH_HG;
        /// <summary> condensations accession exchanged</summary>
        public static double TH_CD_HG;
        public static double TH_CM_HG;
        /// <summary> cooling liquid energy delivered</summary>
        public static double TH_CP_LQ;
        /// <summary> temperature cooling liquid</summary>
        public static double TH_CT_LQ;
        /// <summary> cooling liquid energy exchanged</summary>
        public static double TH_CH_LQ;
        public static double TH_CD_LQ;
        /// <summary> supercooling energy delivered?consegnata</summary>
        public static double TH_CP_SC;
        /// <summary> supercooling temperature</summary>
        public static double TH_CT_SC;
        /// <summary> supercooling energy exchanged</summary>
        public static double TH_CH_SC;
        /// <summary> supercooling accession delivered</summary>
        public static double TH_CD_SC;
        /// <summary>
        /// TH_DPF_CD, TH_DPF_DS, TH_DPF and TH_LGP are zeroed by Reset and not read from input.
        /// </summary>
        public static double TH_DPF_CD;
        public static double TH_DPF_DS;
        public static double TH_DPF;
        public static double TH_LGP;
        /// <summary> supercooling pressure differencedelivered</summary>
        public static double TH_DPF_SC;
        /// <summary> evaporation pressure differencedelivered</summary>
        public static double TH_DPF_EV;
        /// <summary> overheated temperature</summary>
        public static double TH_ET_SG;

        /// <summary>
        /// Receives _T_DATA.ThEvapPressureSg in LoadInputs.
        /// </summary>
        public static double TH_EP_SG;
        /// <summary> temperature condensation</summary>
        public static double TH_EH_SG;
        public static double TH_ED_SG;
        public static double TH_ED_SM;
        public static double TH_EH_DW;
        public static double TH_ED_DW;
        /// <summary> overheating pressure difference</summary>
        public static double TH_DPF_SH;
        public static double TH_EP_LQ;
        public static double TH_EH_LQ;
        public static double TH_ED_LQ;
        public static double TH_ET_LQ;
        /// <summary>
        /// Reset does not list TH_ET_DW, TH_ED_SM, TH_EM_SM or TH_ECT_SM, so these keep whatever
        /// value they last held.
        /// </summary>
        public static double TH_ET_DW;
        public static double TH_CT_DW;
        public static double TH_EM_SG;
        public static double TH_ECT_SG;
        public static double TH_EM_SM;
        public static double TH_ECT_SM;
        #endregion

        #region Variables

        #region pressure_losses
        /// <summary>
        /// Neither Reset nor LoadInputs writes PRV.
        /// </summary>
        public static double PRV;
        #endregion

        #region heat transfer
        public static double QSUR;
        public static double QCOND;
        /// <summary> overheated heat</summary>
        public static double QSOT;
        public static double ASUR;
        public static double ACOND;
        /// <summary> overheated area</summary>
        public static double ASOT;
        /// <summary> total area</summary>
        public static double ATOT;
        /// <summary>
        /// Reset zeroes RMF_TOT, RMF1 and RMF.
        /// </summary>
        public static double RMF_TOT;
        public static double RMF1;
        public static double RMF;
        /// <summary>
        /// RMF_MAX and SET_RMF_MAX survive LoadInputs: it saves them, calls Reset (which clears
        /// both) and writes them back. A direct call to Reset still clears them.
        /// </summary>
        public static double RMF_MAX;
        public static bool SET_RMF_MAX;
        /// <summary> overheated temperature</summary>
        public static double TIAS;
        public static double XJ;
        public static double XJP;
        /// <summary>
        /// Set to 0 when OptionTubeSurface equals string-table entry 1720 and to 1 for any other
        /// text.
        /// </summary>
        public static int IMICRO;
        /// <summary>
        /// An ordinary mutable field; Reset writes -273.15 back into it, so any change lasts only
        /// until the next Reset.
        /// </summary>
        public static double absoluteZero = -273.15;

        #endregion

        #region physical properties
        /// <summary>
        /// GAM and BET are stored in radians after conversion from degrees in LoadInputs. XHH, NG,
        /// RDP, RINCEV and RCON are copied as they are from the exchange tube data.
        /// </summary>
        public static double XHH, BET, RDP;
        public static double RINCEV;
        /// <summary>
        /// Created once by the static initializer and replaced by neither Reset nor LoadInputs, so
        /// any state it keeps carries over from one run to the next.
        /// </summary>
        internal static RefrigerantHeatExchanger Helpers = new RefrigerantHeatExchanger();
        public static double NG, GAM;
        public static double ALFAEVU, ALFAEVI;
        public static double TH_EVPD_TOT;

        /// <summary>
        /// Starts at 2 and is written by neither Reset nor LoadInputs.
        /// </summary>
        public static int ALFAAR_ZENLETIX = 2;
        /// <summary>
        /// Reset zeroes K_XJ_LV, K_XJ_VW, K_XJ_SW and XJ_P, XJ_L, XJ_V, XJ_S, but leaves K_XJ_SUP
        /// untouched.
        /// </summary>
        public static double K_XJ_LV = 0;
        public static double K_XJ_VW = 0;
        public static double K_XJ_SW = 0;
        public static double K_XJ_SUP = 0;
        public static double XJ_P = 0;
        public static double XJ_L = 0;
        public static double XJ_V = 0;
        public static double XJ_S = 0;
        public static double TH_SUR_HTA;
        public static double TH_EEV;
        public static double TH_SUP_HTG;
        public static double TH_TC;
        public static double TH_DT_SUB;
        /// <summary>
        /// Gets the refrigerant name _T_DATA.TH_REFR. When that name is null or empty, the KCR/KPR
        /// refrigerant coefficients are not looked up and stay at Reset's 0.
        /// </summary>
        public static string NAMGAS;

        public static double TH_ST_SC;
        public static double TSATMAX;

        public static double TH_TLIQ;
        public static double TH_CDPD_TOT;
        public static double TH_DTS;
        public static double RCON;
        public static double TH_DT_SUR;
        /// <summary>
        /// K_DPA_FIN, K_DPA_WET and K_XJ_FIN are 1, 0.45 and 1 when no press is fixed and the
        /// search finds no row; otherwise they come from the press data.
        /// </summary>
        public static double K_DPA_FIN;
        public static double K_DPA_WET;
        public static double K_XJ_FIN;
        public static double LIM1_PA;
        public static double LIM2_PA;
        /// <summary>
        /// Together with PA being 0, this decides whether GEOM is forced to 6 or 5.
        /// </summary>
        public static string TB_LAYOUT;
        /// <summary> capacita minima di scambio Cmin</summary>
        public static double LIN_STG_COEF;
        #endregion

        #region from coildll
        /// <summary>
        /// Reset sets LIM_ERR1 and LIM_E1 to 0.1, and LoadInputs keeps that value.
        /// </summary>
        public static double LIM_ERR1;
        public static double LIM_E1;
        /// <summary> quantity Re flow </summary>
        public static double NO_RMF;
        public static double NO_TH_EP_LQ;
        public static double NO_TH_EH_DW;

        /// <summary>
        /// Reset zeroes ALFAG, ALFAS, ALFAC and ALFASOT, but not ALFA0 or ALFA1.
        /// </summary>
        public static double ALFA0, ALFA1, ALFAG, ALFAS, ALFAC;
        public static double ALFASOT;
        /// <summary>
        /// IFLAG and NI are doubles; Reset sets both to 0.
        /// </summary>
        public static double IFLAG, NI;
        #endregion


        #region optimization routine
        /// <summary>
        /// Reset gives these the values 0.1, 0.1, 0.5 and 0.97. LoadInputs then replaces 1 and 2
        /// with Coefficient1 and Coefficient2 from input and keeps 3 and 4.
        /// </summary>
        public static double COEFFICIENTE_1;
        public static double COEFFICIENTE_2;
        public static double COEFFICIENTE_3;
        public static double COEFFICIENTE_4;
        /// <summary>
        /// Set to 20 by Reset and then replaced by _T_DATA.PhaseCount.
        /// </summary>
        public static int N;

        /// <summary>
        /// Reset sets COEFF1_E1, COEFF2_E1 and EXP_E1 to 0.2, 0.05 and 1; LoadInputs then
        /// overwrites all three with the matching input fields.
        /// </summary>
        public static double COEFF1_E1;
        public static double COEFF2_E1;
        public static double EXP_E1;
        /// <summary>
        /// Reset clears ESTIMATE and MATCH to false, and LoadInputs does not set them.
        /// </summary>
        public static bool ESTIMATE;
        public static bool MATCH;
        #endregion


        public static double TH_CD_T_MID;
        public static double VEL_HG, VEL_LQ;

        #region SERIAL_ADDITIONAL
        /// <summary>
        /// F, TITI, QSOLTOT and RKAPU are zeroed by Reset only.
        /// </summary>
        public static double F, TITI, QSOLTOT;
        public static int RKAPU;
        /// <summary>
        /// The KCT and KPT coefficients come from the exchange tube data on every load. The KCR and
        /// KPR set comes from the refrigerant record, and only when a refrigerant name is given.
        /// </summary>
        public static double KCT_CD_HG;
        public static double KCT_CD_CD;
        public static double KCT_EV_SH;
        public static double KCT_EV_EV;
        public static double KPT_CD_HG;
        public static double KPT_CD_CD;
        public static double KPT_EV_SH;
        public static double KPT_EV_EV;
        public static double KCR_CD_HG;
        public static double KCR_CD_CD;
        public static double KCR_EV_SH;
        public static double KCR_EV_EV;
        public static double KPR_CD_HG;
        public static double KPR_CD_CD;
        public static double KPR_EV_SH;
        public static double KPR_EV_EV;
        /// <summary>
        /// Their initializers give 0, but Reset sets both to 1, so after any Reset they read 1.
        /// </summary>
        public static double KCT_EV_EV2 = 0;
        public static double KPT_EV_EV2 = 0;

        /// <summary>
        /// TH_OVERSURF is stored as a fraction: LoadInputs divides the input by 100, so 15 becomes
        /// 0.15.
        /// </summary>
        public static double TH_TCON, TH_TUB_FF, TH_FIN_FF, TH_EXCH_TYP, TH_OVERSURF;
        /// <summary>
        /// AF is the face area computed in LoadInputs as (finned length / 1000) × (DM_FH / 1000);
        /// 1000 and 500 give 0.5.
        /// </summary>
        public static double AF, PL, ALFAW, TDI, DEQ, TDE, SPA, RA2, RA1, RA3;
        public static int IMODO;
        public static double PAL, PT, IALF, ETAST, RLTEQ, ETAT, PCR, ALFACM, RMAGC, COEFTR;
        public static int IMIX;
        public static double RM, TH_CPL, TH_RMUL, TH_CTL, TH_TFR, VISCL;
        /// <summary>
        /// Starts at 40 and Reset restores 40; LoadInputs then replaces it with GEOMETRIA.EQCUR.
        /// </summary>
        public static double EQCUR = 40;
        public static string TH_F_DRESCR = "";
        public static double TH_TOT_PW_RQ;
        public static double RKAPS;
        public static double TH_ELH;
        /// <summary>
        /// Starts at 1 and Reset restores 1; LoadInputs replaces it with _T_DATA.CoilCount.
        /// </summary>
        public static double NC = 1;

        public static double VH;
        public static double TH_AT_DW, TH_AT_BB;
        /// <summary>
        /// Reset zeroes TH_EGT, TH_EGP, TH_LGT, TH_EGH, TH_EGD, TH_LGH, TH_LGD and TH_GLIDE.
        /// LoadInputs then sets only TH_EGT, TH_EGP and TH_LGT from input.
        /// </summary>
        public static double TH_EGT, TH_EGP, TH_LGT, TH_EGH, TH_EGD, TH_LGH, TH_LGD, TH_EGV, TH_LGV, TH_EGM, TH_LGM, TH_GLIDE;
        public static double TH_RT_MP;
        public static double TH_CS_HG;
        public static double DPS_SG, DPS_HG;
        public static double VMAX_SG, VMAX_HG, VMAX_LQ;
        /// <summary>
        /// The option codes start at 1. Reset sets OP_68, OP_66, OP_67, OP_64 and OP_55 back to 1
        /// before LoadInputs copies them from input.
        /// </summary>
        public static double OP_68 = 1;
        public static int OP_66 = 1;
        public static int OP_67 = 1;
        public static int OP_64 = 1;
        public static int OP_55 = 1;
        public static double DM_LG_CAP = 0;
        public static double DPCAP = 0;
        public static double DCAP = 0;
        public static double CHARGE_CAP = 0;
        public static double DPNZ_I, DPNZ_S, D_NZ, DM_LG_NZ;
        /// <summary>
        /// Reset zeroes RDP_C, so the zero test in LoadInputs always passes and the field takes
        /// _T_DATA.RDP_C.
        /// </summary>
        public static double RDP_C;
        public static double VEL_SG, DM_DIA_C1, DM_DIA_C3;
        public static double SP_COLL1, SP_COLL3;
        public static string DN_COLL1 = "", DN_COLL3 = "";
        public static double VOL_SG_HD1;
        public static double CHARGE_SG_HD1, NU_COLL1;
        public static int NU_MAN1;
        public static double NU_CAP, VEL_CAP, VOL_CAP;
        public static string DESCR_DISTR_I = "", DESCR_DISTR_S = "", DESCR_NOZZLE_I = "", DESCR_NOZZLE_S = "";
        public static double NU_DI_NVI, NU_DI_NVS;
        public static double DM_D_AT_DIST1, VOL_AT_DIST, CHARGE_ATT_DIST;
        public static double DM_LG_TU_M1;
        public static double DM_DMAX_PK = 0;
        public static double VOL_CIRC1, VOL_CO1, VOL_TOT, CHARGE_CIRC, CHARGE_COIL;
        public static string CAT_PED = "", SURF = "";
        /// <summary>
        /// Fan coefficients, taken from the fan record when one is found by ID. For a fan given in
        /// the input, K0 to K2 come from input and K3 and K4 are 0.
        /// </summary>
        public static double K0, K1, K2, K3, K4;
        public static double K0_GEOM, K1_GEOM, K2_GEOM, K3_GEOM;
        public static double K5_GEOM, K6_GEOM;
        public static double K11_GEOM, K12_GEOM, K13_GEOM;
        /// <summary>
        /// ERR_DP_OK is the only field on this line that Reset sets to a non-zero value, 0.5.
        /// </summary>
        public static double NU_VENT, ERR_DP_OK, OP_VENT, Q_MIN, Q_MAX;
        public static string FAN_DESCR = "";
        public static double TH_LAD, TH_VOL_LA_FL;
        public static double TH_FPD_RQ;
        public static double OP_31, OP_02, OP_04;
        public static double TH_MAS_F_FL_S, TH_VOL_F_FL_S, HWM, HAI;
        /// <summary>
        /// Reset replaces these with fresh instances rather than clearing the old ones, so
        /// references held elsewhere still point to the previous objects.
        /// </summary>
        internal static XML_T_TUBO_COLLETT CollectorTubeOne = new XML_T_TUBO_COLLETT();
        internal static XML_T_TUBO_COLLETT CollectorTubeTwo = new XML_T_TUBO_COLLETT();

        /// <summary>
        /// K_ETAW is reset to 1 and then loaded from GEOMETRIA.K_ETAW. Reset leaves BPF and DHA as
        /// they are.
        /// </summary>
        public static double BPF, DHA, K_ETAW;
        #endregion
        
        /// <summary>
        /// Reset zeroes ALFAEV, ALFAEV_R and ALFAEV_S, but leaves QZ, TUASIZ and DPFEQZ.
        /// </summary>
        public static double ALFAEV = 0, ALFAEV_R, ALFAEV_S, QZ, TUASIZ, DPFEQZ;
        /// <summary>
        /// Of this line, only TH_ES_SG is zeroed by Reset.
        /// </summary>
        public static double TUASI, ETIG, ETUG, EPIG, EPUG, EHIG, EHUG, TH_ES_SG;
        /// <summary>
        /// PF1 to PF8 get their values only from these initializers; neither Reset nor LoadInputs
        /// writes them.
        /// </summary>
        public static double PF1 = 1.1;
        public static double PF2 = 1.9;
        public static double PF3 = 1;
        public static double PF4 = 1.5;
        public static double PF5 = 0.75;
        public static double PF6 = 0.001;
        public static double PF7 = 1;
        public static double PF8 = 1;
        #endregion Variables


        #endregion


        /// <summary>
        /// Reset replaces the dictionary instead of clearing it, so a reference taken before Reset
        /// keeps the old entries.
        /// </summary>
        public static Dictionary<string, string> dicWarning = new Dictionary<string, string>();


        #region ResetGlbVariables
        /// <summary>
        /// rset variables
        /// </summary>
        public static void Reset()
        {

            // Most fields go to 0 or an empty string, but several get non-zero defaults: option
            // codes, convergence limits, tuning coefficients, NC, EQCUR and K_ETAW.
            ACOND = 0;
           
            ALFAA = 0;
            ALFAEVI = 0;
            ALFAEVU = 0;
            ASOT = 0;
            ASUR = 0;
            ATOT = 0;
            BET = 0;
            CHARGEC = 0;
            CHARGECC = 0;
            CHARGESOT = 0;
            CHARGESUR = 0;
            CHARGETOT = 0;
            CHARGEEV = 0;
            CHARGEEL = 0;
            DCOLLEXT = 0;
            DCOLLINT = 0;
            DM_DIA_TB = 0;
            DM_FH = 0;
            DM_FL = 0;
            DM_LH=0;
            DM_LP = 0;
            DM_PAS_RA = 0;
            DM_PAS_TU = 0;
            DM_SP_TB = 0;
            DM_SPV = 0;
            DM_TETA = 0;
            DPA = 0;
            TH_DTS = 0;
            
            GAM = 0;

            GEOM = 0;
            GEOM_ZENLETIX = "";
            ILIQ = 0;
            IMICRO = 0;
            // The default collector material is a string-table entry, not an empty string.
            MATCOLL = StringTable.miString(1482);
            NAMGAS = "";
            NCOLL = 0;
            NG = 0;
            NP = 0;
            NR = 0;
            NT = 0;
            NU_TU_SALT = 0;
            NV = 0;
            OP_HDR_SZ_ID = 0;
            PA = 0;
            PD = 0;
            QCOND = 0;
            QSOT = 0;
            QSUR = 0;
            RCON = 0;
            RDP = 0;
            RINCEV = 0;
            RMF_TOT =0;
            RMF1=0;
            RMF = 0;
            SP_NASTRO = 0;
            TH_ACON = 0;
            TH_AIR_SPD = 0;
            TH_APD_DRY = 0;
            TH_APD_WET = 0;
            TH_APD_WET3 = 0;

            TH_CD_DW = 0;
            TH_CD_HG = 0;
            TH_CD_LQ = 0;
            TH_CD_SC = 0;
            TH_CM_HG = 0;
            TH_CDPD_TOT = 0;
            TH_CH_DW = 0;
            TH_CH_HG = 0;
            TH_CH_LQ = 0;
            TH_CH_SC = 0;
            TH_CP_DW = 0;
            TH_CP_HG = 0;
            TH_CP_LQ = 0;
            TH_CP_SC = 0;
            TH_ST_HG = 0;
            TH_CT_HG = 0;
            TH_CT_LQ = 0;
            TH_CT_SC = 0;
            TH_DL = 0;

            TH_DPF_CD = 0;
            TH_DPF_DS = 0;
            TH_DPF = 0;
            TH_LGP = 0;
            TH_DPF_EV = 0;
            TH_DPF_SC = 0;
            TH_DPF_SH = 0;
            TH_DT_SUB = 0;
            TH_DT_SUR = 0;
            TH_EAT_DB = 0;
            TH_EAT_WB = 0;
            TH_EAU_ABS = 0;
            TH_EAU_REL = 0;
            TH_ED_DW = 0;
            TH_ED_LQ = 0;
            TH_ED_SG = 0;
            TH_EEV = 0;
            TH_EFT = 0;
            TH_EH_DW = 0;
            TH_EH_LQ = 0;
            TH_EH_SG = 0;
            TH_EP_DW = 0;
            TH_EP_LQ = 0;
            TH_EP_SG = 0;
            TH_ST_SG = 0;
            TH_ET_LQ = 0;
            TH_ET_SG = 0;
            TH_EVPD_TOT = 0;
            TH_F_VEL = 0;
            TH_FL_PERC = 0;
            TH_FL_PERC_V = 0;
            TH_FP = 0;
            TH_FPD_HDR = 0;
            TH_FPD_TUB = 0;
            DPH1 = 0;
            DPH2 = 0;
            DPH3 = 0;
            DPH4 = 0;

            TH_LAT_DB = 0;
            TH_LAT_DB_RQ = 0;
            TH_LAT_HTA = 0;
            TH_LAT_PW = 0;
            TH_LAT_WB = 0;

            TH_LAU_ABS = 0;
            TH_LAU_REL = 0;
            TH_LFT = 0;
            TH_ST_SC = 0;
            TH_MAS_MA_FL = 0;
            TH_MAS_DA_FL = 0;
            TH_MAS_F_FL = 0;
            TH_REF_AD_DEN = 0;
            TH_REF_SLM = 0;
            TH_SEN_HTA = 0;
            TH_SEN_PW = 0;
            TH_SUP_HTG = 0;
            TH_SUR_HTA = 0;

            TH_TC = 0;
            TH_TLIQ = 0;
            TH_TOT_HTA = 0;
            TH_TOT_PW = 0;
            TH_VCON = 0;
            TH_VOL_A_FL = 0;
            TH_VOL_F_FL = 0;
            TIAS = 0;
            TIW = 0;
            XF = 0;
            XHH = 0;
            XJ = 0;
            XJP = 0;

            TH_EM_SG=0;
            TH_ECT_SG=0;

            TH_CT_DW=0;
            
            DPS_SG = 0;
            DPS_HG = 0;
            VMAX_SG=0;
            VMAX_HG=0;
            VMAX_LQ=0;
            // Option codes go back to 1, matching their field initializers.
            OP_68=1;
            OP_66=1;
            OP_67=1;
            OP_64=1;
            DM_LG_CAP=0;
            DPCAP=0;
            DCAP=0;
            DPNZ_I = 0;
            DPNZ_S = 0;
            D_NZ = 0;
            DM_LG_NZ=0;
            RDP_C=0;
            CHARGE_CAP =0;
            CollectorTubeOne = new XML_T_TUBO_COLLETT();
            CollectorTubeTwo = new XML_T_TUBO_COLLETT();
        
        // Both convergence limits restart at 0.1.
        LIM_E1 = 0.1;
        LIM_ERR1 = 0.1;

        ALFAG =0;
        ALFAS =0;
        ALFAC =0;
        ALFASOT =0;
        IFLAG=0;
        NI = 0;

        K_XJ_LV = 0;
            K_XJ_VW  = 0;
            K_XJ_SW = 0;

            XJ_P=0;
            XJ_L=0;
            XJ_V=0;
            XJ_S=0;
            LIN_STG_COEF=0;
            F=0;
            TITI=0;
            QSOLTOT=0;
            RKAPU=0;
        // LoadInputs later overwrites COEFFICIENTE_1, COEFFICIENTE_2, N and the E1 coefficients
        // from input. COEFFICIENTE_3 (0.5) and COEFFICIENTE_4 (0.97) keep these values.
        COEFFICIENTE_1 = 0.1;
        COEFFICIENTE_2 = 0.1;
        COEFFICIENTE_3 = 0.5;
        COEFFICIENTE_4 = 0.97;
        N = 20;

        COEFF1_E1 = 0.2;
        COEFF2_E1 = 0.05;
        EXP_E1 = 1;

        K_DPA_FIN = 0;
        K_DPA_WET = 0;
        K_XJ_FIN = 0;
        LIM1_PA = 0;
        LIM2_PA = 0;
        TB_LAYOUT = "";
// LoadInputs saves this pair beforehand and restores it right after its Reset call.
RMF_MAX=0;
SET_RMF_MAX=false;

        KCT_CD_HG = 0;
        KCT_CD_CD = 0;
        KCT_EV_SH = 0;
        KCT_EV_EV = 0;
        KPT_CD_HG = 0;
        KPT_CD_CD = 0;
        KPT_EV_SH = 0;
        KPT_EV_EV = 0;

        KCR_CD_HG = 0;
        KCR_CD_CD = 0;
        KCR_EV_SH = 0;
        KCR_EV_EV = 0;
        KPR_CD_HG = 0;
        KPR_CD_CD = 0;
        KPR_EV_SH = 0;
        KPR_EV_EV = 0;


        TH_TCON = 0;
        TH_TUB_FF = 0;
        TH_FIN_FF = 0;
        TH_EXCH_TYP = 0;
        TH_OVERSURF = 0;

        AF = 0;
        PL = 0;
        ALFAW = 0;
        TDI = 0;
        DEQ = 0;
        TDE = 0;
        SPA = 0;
        RA2 = 0;
        RA1 = 0;
        RA3 = 0;
        IMODO = 0;
        PAL = 0;
        PT = 0;
        IALF = 0;
        ETAST = 0;
        RLTEQ = 0;
        ETAT = 0;
        PCR = 0;
        ALFACM = 0;
        RMAGC = 0;
        COEFTR = 0;
        IMIX = 0;

            RM = 0;
            TH_CPL = 0;
            TH_RMUL = 0;
            TH_CTL = 0;
            TH_TFR = 0;
            VISCL = 0;
TSATMAX = 0;
            TH_F_DRESCR = "";
            TH_TOT_PW_RQ = 0;
            RKAPS = 0;
            TH_ELH = 0;
            NC = 1;

            VH = 0; 
            TH_AT_DW = 0; 
            TH_AT_BB = 0;
            TH_EGT = 0;
            TH_EGP = 0;
            TH_LGT = 0;
            TH_EGH = 0;
            TH_EGD = 0;
            TH_LGH = 0;
            TH_LGD = 0;

            TH_GLIDE = 0;
            TH_RT_MP = 0;

            TH_ES_SG = 0;
            VEL_SG = 0;
            DM_DIA_C1 = 0;
            DM_DIA_C3 = 0;
            SP_COLL1 = 0;
            SP_COLL3 = 0;
            DN_COLL1 = "";
            DN_COLL3 = "";
            VOL_SG_HD1 = 0;
            CHARGE_SG_HD1 = 0;
            NU_COLL1 = 0;
            NU_MAN1 = 0;
            NU_CAP = 0;
            VEL_CAP = 0;
            VOL_CAP = 0;
            DESCR_DISTR_I = "";
            DESCR_DISTR_S = "";
            DESCR_NOZZLE_I = "";
            DESCR_NOZZLE_S = "";
            NU_DI_NVI = 0;
            NU_DI_NVS = 0;
            DM_D_AT_DIST1 = 0;
            VOL_AT_DIST = 0;
            CHARGE_ATT_DIST = 0;
            DM_LG_TU_M1 = 0;
            TH_A_PB = 0;
            VOL_CIRC1 = 0;
            VOL_CO1 = 0;
            VOL_TOT = 0;
            CHARGE_CIRC = 0;
            CHARGE_COIL = 0;
            CAT_PED = "";
            SURF = "";
            K0 = 0;
            K1 = 0;
            K2 = 0;
            K3 = 0;
            K4 = 0;
            K0_GEOM = 0;
            K1_GEOM = 0;
            K2_GEOM = 0;
            K3_GEOM = 0;
            K5_GEOM = 0;
            K6_GEOM = 0;
            K11_GEOM = 0;
            K12_GEOM = 0;
            K13_GEOM = 0;
            NU_VENT = 0;
            ERR_DP_OK = 0.5;
            OP_VENT = 0;
            Q_MIN = 0;
            Q_MAX = 0;
            FAN_DESCR = "";
            TH_VOL_LA_FL = 0;
            TH_LAD = 0;
            OP_55 = 1;
            TH_FPD_RQ = 0;
            OP_31 = 0;
            OP_02 = 0;
            OP_04 = 0;

            // K_ETAW and EQCUR get the non-zero defaults 1 and 40, and absoluteZero is rewritten
            // to -273.15.
            K_ETAW = 1;
            EQCUR = 40;
            TH_CD_T_MID = 0;
            absoluteZero = -273.15;
            // These two become 1 here, although their initializers give 0.
            KCT_EV_EV2 = 1;
            KPT_EV_EV2 = 1;
            VEL_HG = 0;
            VEL_LQ = 0;
            ALFAEV_R = 0;
            ALFAEV_S = 0;
            ALFAEV = 0;
            DM_DMAX_PK = 0;

            ESTIMATE = false;
            MATCH = false;

            // Builds a new dictionary of 21 keys, each mapped to an empty string. Dictionary.Add
            // throws ArgumentException on a duplicate key, so every string-table entry used here
            // must be distinct.
            dicWarning = new Dictionary<string, string>();
            dicWarning.Add(StringTable.miString(1485), "");
            dicWarning.Add(StringTable.miString(1496), "");
            dicWarning.Add(StringTable.miString(1054), "");
            dicWarning.Add(StringTable.miString(1507), "");
            dicWarning.Add(StringTable.miString(1518), "");
            dicWarning.Add(StringTable.miString(1529), "");
            dicWarning.Add(StringTable.miString(1540), "");
            dicWarning.Add(StringTable.miString(1551), "");
            dicWarning.Add(StringTable.miString(1562), "");
            dicWarning.Add(StringTable.miString(1573), "");
            dicWarning.Add(StringTable.miString(1584), "");
            dicWarning.Add(StringTable.miString(1595), "");
            dicWarning.Add(StringTable.miString(1606), "");
            dicWarning.Add(StringTable.miString(1617), "");
            dicWarning.Add(StringTable.miString(1628), "");
            dicWarning.Add(StringTable.miString(1639), "");
            dicWarning.Add(StringTable.miString(1650), "");
            dicWarning.Add(StringTable.miString(1661), "");
            dicWarning.Add(StringTable.miString(1672), "");
            dicWarning.Add(StringTable.miString(1683), "");
            dicWarning.Add(StringTable.miString(1694), "");


        }
        #endregion


        #region SetVariables
        /// <summary>
        /// set variables
        /// </summary>
        /// <param name="_T_DATA"> global static data variable</param>
        internal static void LoadInputs(ref Variables _T_DATA)
        {
            // Saved before Reset clears them; they are written back near the end, so a maximum set
            // earlier survives a reload.
            double RMF_MAX1 = RMF_MAX;
            bool SET_RMF_MAX1 = SET_RMF_MAX;
            // Runs first so that fields not written below start from known defaults rather than
            // from the previous run.
            Reset();
            
           
            
            #region set_variables_by_XML
            // With a press ID of 0, the three K factors get defaults and FindBestPress searches
            // the press table. Any other ID takes all values from _T_DATA.PRESSA.
            if (_T_DATA.PRESSA.ID == 0)
            {
                // Fallbacks if the search returns no row; in that case DM_TETA, DM_LH, DM_LP, PD,
                // XF, GEOM, LIM1_PA and LIM2_PA keep Reset's 0.
                K_DPA_FIN = 1;
                K_DPA_WET = 0.45;
                K_XJ_FIN = 1;

                ArrayList _T_PRESSE = XML_T_PRESSE.GetInstance().FindBestPress(_T_DATA.GEOMETRIA.ID, _T_DATA.SURF, _T_DATA.OP_44, _T_DATA.OP_48, _T_DATA.PA, _T_DATA.TurnsNt, _T_DATA.NumberR);

                if (_T_PRESSE.Count > 0)
                {
                    // Only the first row of the returned list is used.
                    XML_T_PRESSA _data_row = (XML_T_PRESSA)_T_PRESSE[0];
                    K_DPA_FIN = _data_row.K_DPA_FIN;
                    K_DPA_WET = _data_row.K_DPA_WET;
                    K_XJ_FIN = _data_row.K_XJ_FIN;
                    DM_TETA = _data_row.DM_TETA * Math.PI / 180;
                    DM_LH = _data_row.DM_LH;
                    DM_LP = _data_row.DM_LP;
                    PD = _data_row.PD;
                    XF = _data_row.XF;
                    GEOM = _data_row.UNI_GEOM;
                    LIM1_PA = _data_row.LIM1_PA;
                    LIM2_PA = _data_row.LIM2_PA;
                }
            }
            else
            {
                K_DPA_FIN = _T_DATA.PRESSA.K_DPA_FIN;
                K_DPA_WET = _T_DATA.PRESSA.K_DPA_WET;
                K_XJ_FIN = _T_DATA.PRESSA.K_XJ_FIN;
                DM_TETA = _T_DATA.PRESSA.DM_TETA * Math.PI / 180;
                DM_LH = _T_DATA.PRESSA.DM_LH;
                DM_LP = _T_DATA.PRESSA.DM_LP;
                PD = _T_DATA.PRESSA.PD;
                XF = _T_DATA.PRESSA.XF;
                GEOM = _T_DATA.PRESSA.UNI_GEOM;
                LIM1_PA = _T_DATA.PRESSA.LIM1_PA;
                LIM2_PA = _T_DATA.PRESSA.LIM2_PA;
            }
            #endregion


            // Sizes and flows are copied as given; TH_TOT_PW takes the requested total power.
            NP = _T_DATA.NumberP;
            NR = _T_DATA.NumberR;
            NV = _T_DATA.NV;
            ALFAA = _T_DATA.AlphaA;
            TH_LAT_DB = _T_DATA.TH_LAT_DB;
            TH_LAT_DB_RQ = _T_DATA.TH_LAT_DB_RQ;
            TH_LAT_WB = _T_DATA.TH_LAT_WB;
            TH_TOT_PW = _T_DATA.TH_TOT_PW_RQ;
            TH_SEN_PW = _T_DATA.ThermalSensitivityPw;
            TH_LAT_PW = _T_DATA.TH_LAT_PW;
            TH_SEN_HTA = _T_DATA.ThermalSensitivityHta;
            TH_LAT_HTA = _T_DATA.TH_LAT_HTA;
            TH_TOT_HTA = _T_DATA.ThermalTotalHta;
            DM_FL = _T_DATA.DM_FL;
            DM_FH = _T_DATA.DM_FH;
            // Tube diameter and wall thickness come from the exchange tube's TDI and SP_BASE.
            DM_DIA_TB = _T_DATA.TUBO_SCAMBIO.TDI;
            DM_SP_TB = _T_DATA.TUBO_SCAMBIO.SP_BASE;
            DM_PAS_RA = _T_DATA.GEOMETRIA.DM_PAS_RA;
            DM_PAS_TU = _T_DATA.GEOMETRIA.DM_PAS_TU;

            K0_GEOM = _T_DATA.GEOMETRIA.K0;
            K1_GEOM = _T_DATA.GEOMETRIA.K1;
            K2_GEOM = _T_DATA.GEOMETRIA.K2;
            K3_GEOM = _T_DATA.GEOMETRIA.K3;
            K5_GEOM = _T_DATA.GEOMETRIA.K5;
            K6_GEOM = _T_DATA.GEOMETRIA.K6;
            K11_GEOM = _T_DATA.GEOMETRIA.K11;
            K12_GEOM = _T_DATA.GEOMETRIA.K12;
            K13_GEOM = _T_DATA.GEOMETRIA.K13;

            K_ETAW = _T_DATA.GEOMETRIA.K_ETAW;
            EQCUR = _T_DATA.GEOMETRIA.EQCUR;

           

            #region fin data

            if (_T_DATA.ALETTA.SP_NASTRO == 0)//se lo spessore del nastro ? 0, il programma deve trovarselo
            {
                string prod = "";
                string stabilimento = "";
                // OP_44 values 2, 3 and 5 set prod and leave stabilimento empty. Otherwise NumberR
                // picks stabilimento: 1–4, 6, 11 and 12 share one entry, while 5, 7, 8, 9 and 10
                // each have their own. Any other NumberR leaves both strings empty.
                if (_T_DATA.OP_44 == 2 || _T_DATA.OP_44 == 3 || _T_DATA.OP_44 == 5)
                { // for solder fins there is only a plant
                    prod = StringTable.miString(1705);
                }

                else if (_T_DATA.NumberR == 1 || _T_DATA.NumberR == 2 || _T_DATA.NumberR == 3 || _T_DATA.NumberR == 4 || _T_DATA.NumberR == 6 || _T_DATA.NumberR == 11 || _T_DATA.NumberR == 12)
                {
                    {
                        stabilimento = StringTable.miString(1708);
                    }
                }
                else if (_T_DATA.NumberR == 5) { stabilimento = StringTable.miString(1711); }
                else if (_T_DATA.NumberR == 7) { stabilimento = StringTable.miString(1714); }
                else if (_T_DATA.NumberR == 8) { stabilimento = StringTable.miString(1717); }
                else if (_T_DATA.NumberR == 9) { stabilimento = StringTable.miString(909); }
                else if (_T_DATA.NumberR == 10) { stabilimento = StringTable.miString(1257); }

                // Element 0 of the result is read next, so the lookup must return at least one
                // row.
                ArrayList _T_ALETTE = XML_T_ALETTE.GetInstance().FindLowestFin(_T_DATA.GEOM, _T_DATA.OperationOption02, _T_DATA.SURF, prod, stabilimento, _T_DATA.OperationOption03, _T_DATA.OP_44, _T_DATA.NumberR, _T_DATA.PA);
                //se non è stata trovata un'aletta adatta
                XML_T_ALETTA _data_row_aletta = (XML_T_ALETTA)_T_ALETTE[0];
                // A first row with ID 0 causes one retry with the shared plant entry 1708. This
                // happens only when a different, non-empty plant was tried; otherwise the ID-0 row
                // is used as it is.
                if (_data_row_aletta.ID == 0)
                {
                    if (stabilimento != StringTable.miString(1708) && stabilimento != "")
                    {
                        stabilimento = StringTable.miString(1708);
                        _T_ALETTE = XML_T_ALETTE.GetInstance().FindLowestFin(_T_DATA.GEOM, _T_DATA.OperationOption02, _T_DATA.SURF, prod, stabilimento, _T_DATA.OperationOption03, _T_DATA.OP_44, _T_DATA.NumberR, _T_DATA.PA);
                    }
                }
                // Row 0 is read again because the retry may have replaced the list.
                _data_row_aletta = (XML_T_ALETTA)_T_ALETTE[0];
                SP_NASTRO = _data_row_aletta.SP_NASTRO;
                TH_ACON = _data_row_aletta.TH_ACON;
                DM_SPV = _data_row_aletta.DM_SPV;
                // A TH_VCON of 0 is replaced by 0.2.
                TH_VCON = _data_row_aletta.TH_VCON == 0 ? 0.2 : _data_row_aletta.TH_VCON;
            }
            else
            {
                SP_NASTRO = _T_DATA.ALETTA.SP_NASTRO;
                TH_ACON = _T_DATA.ALETTA.TH_ACON;
                DM_SPV = _T_DATA.ALETTA.DM_SPV;
                // Same rule: a TH_VCON of 0 becomes 0.2.
                TH_VCON = _T_DATA.ALETTA.TH_VCON == 0 ? 0.2 : _T_DATA.ALETTA.TH_VCON;
            }
            #endregion

            PA = _T_DATA.PA;
            NU_TU_SALT = _T_DATA.NU_TU_SALT;

            // One calculator instance serves all the psychrometric steps below.
            PsychrometricCoil my_Calc = new PsychrometricCoil();

            TH_EAT_WB = _T_DATA.TH_EAT_WB;
            TH_EAU_REL = _T_DATA.TH_EAU_REL;
            TH_EAU_ABS = _T_DATA.TH_EAU_ABS;
            TH_EAT_DB = _T_DATA.TH_EAT_DB;
            TH_EFT = _T_DATA.TH_EFT ;
            // With CALC_TYPE 1, relative humidity defaults to 50 only when the entering dry-bulb
            // is below the entering fluid temperature and no humidity input is given (all three
            // -999999). CALC_TYPE 4 drops the temperature test. Example: type 1, dry-bulb 20,
            // fluid 45, no humidity gives 50; dry-bulb 30 with fluid 7 stays -999999.
            if (_T_DATA.CALC_TYPE == 1)
            {
                if (_T_DATA.TH_EAT_DB < _T_DATA.TH_EFT && TH_EAU_REL == -999999 && TH_EAU_ABS == -999999 && TH_EAT_WB == -999999)
                {
                    TH_EAU_REL = 50;
                }
            }
            else if (_T_DATA.CALC_TYPE == 4)
            {
                if (TH_EAU_REL == -999999 && TH_EAU_ABS == -999999 && TH_EAT_WB == -999999)
                {
                    TH_EAU_REL = 50;
                }
            }

            TH_REF_SLM = _T_DATA.TH_REF_SLM;
            TH_REF_AD_DEN = _T_DATA.TH_REF_AD_DEN;
            // TH_REF_AD selects how TH_A_PB is found. Mode 1 uses TH_REF_SLM or a given pressure,
            // 6 the given pascals, 7 PressureCorrection, and anything else the standard 101325 Pa
            // (760). _T_DATA.TH_REF_AP is kept in pascals alongside.
            if (_T_DATA.TH_REF_AD == 1)
            {
                // Reset has set TH_A_PB to 0, so this branch runs whenever TH_REF_SLM is -999999,
                // giving 760 and 101325 Pa.
                if (TH_A_PB == 0 && TH_REF_SLM == -999999)
                {
                    TH_A_PB = 760;
                    _T_DATA.TH_REF_AP = 101325;
                }
                else if (TH_REF_SLM != -999999)
                {
                    // A quadratic in TH_REF_SLM, scaled so that 0 gives exactly 760. For 1000:
                    // 0.004979 − 0.119002 + 1.0131 = 0.899077, and ×760/1.0131 ≈ 674.5.
                    TH_A_PB = (4.97929E-09 * Math.Pow(TH_REF_SLM, 2) - 0.000119002 * TH_REF_SLM + 1.0131) * 760 / 1.0131;
                    _T_DATA.TH_REF_AP = TH_A_PB / 760 * 101325;
                }
                else if (_T_DATA.TH_REF_AP != -999999)
                {
                    TH_A_PB = (_T_DATA.TH_REF_AP) * 760 / 101325;
                }
            }
            else if (_T_DATA.TH_REF_AD == 6)
            {
                // Converts the given pascals to the 760 scale; 90000 Pa gives about 675.1.
                TH_A_PB = (_T_DATA.TH_REF_AP) * 760 / 101325;
            }
            else if (_T_DATA.TH_REF_AD == 7)
            {
                TH_A_PB = my_Calc.PressureCorrection(TH_REF_SLM);
                _T_DATA.TH_REF_AP = TH_A_PB / 760 * 101325;
            }
            else
            {
                // Every other mode, including 2–5 and 8, starts from standard pressure; the
                // density modes then rescale TH_A_PB below.
                _T_DATA.TH_REF_AP = 101325;
                TH_A_PB = (_T_DATA.TH_REF_AP) * 760 / 101325;
            }
            


            // Completes the moist-air state from the first humidity input present: relative
            // humidity, then absolute humidity, then wet-bulb. Each branch also needs dry-bulb and
            // pressure not equal to -999999.
            if (TH_EAU_REL != -999999 && TH_EAT_DB != -999999 && TH_A_PB != -999999)
            {
                // Vapour pressure = saturation pressure × RH/100; humidity ratio W = 0.622·pv/(p −
                // pv), the standard vapour-in-air relation.
                double psat = my_Calc.SaturationPressure(TH_EAT_DB) * TH_EAU_REL / 100;
                _T_DATA.W = 0.622 * psat / (TH_A_PB - psat);
                // Moist-air enthalpy (0.24 + 0.46·W)·t + 595·W in kcal per kg, ×4186.8 for joules.
                // With W 0.01 and t 25: 12.065 kcal, about 50514 J. The wet-bulb is then found
                // from this enthalpy.
                double u = ((0.24 + 0.46 * _T_DATA.W) * TH_EAT_DB + _T_DATA.W * 595) * 4186.8;
                TH_EAT_WB = my_Calc.WetBulbFromEnthalpy(u, TH_A_PB);

                // Stores W as computed, for example 0.01, not scaled by 1000.
                TH_EAU_ABS = _T_DATA.W;
            }
            else if (TH_EAU_ABS != -999999 && TH_EAT_DB != -999999 && TH_A_PB != -999999)
            {
                double h = ((0.24 + 0.46 * TH_EAU_ABS) * TH_EAT_DB + TH_EAU_ABS * 595) * 4186.8;
                _T_DATA.W = TH_EAU_ABS;
                TH_EAT_WB = my_Calc.WetBulbFromEnthalpy(h, TH_A_PB);
                // The SpecificVolume result is scaled by 100 and rounded to a whole number.
                TH_EAU_REL = Math.Round(my_Calc.SpecificVolume(TH_EAT_DB, TH_EAT_WB, TH_A_PB) * 100,0);
            }
            else if (TH_EAT_WB != -999999 && TH_EAT_DB != -999999 && TH_A_PB != -999999)
            {
                TH_EAU_ABS = my_Calc.HumidityRatio(TH_EAT_DB, TH_EAT_WB, TH_A_PB);
                TH_EAU_REL = Math.Round(my_Calc.SpecificVolume(TH_EAT_DB, TH_EAT_WB, TH_A_PB) * 100,0);
                // If HumidityRatio gives zero or less, W is recomputed from the relative humidity
                // just derived, and the wet-bulb is replaced by the one that matches that W.
                if (TH_EAU_ABS <= 0)
                {
                    double psat = my_Calc.SaturationPressure(TH_EAT_DB) * TH_EAU_REL / 100;
                    _T_DATA.W = 0.622 * psat / (TH_A_PB - psat);
                    double u = ((0.24 + 0.46 * _T_DATA.W) * TH_EAT_DB + _T_DATA.W * 595) * 4186.8;
                    TH_EAT_WB = my_Calc.WetBulbFromEnthalpy(u, TH_A_PB);

                    TH_EAU_ABS = _T_DATA.W;
                }
            }

            // Modes 2, 3 and 4 fix the density at 1.225, 1.203 and 1.292, and mode 8 sets it to
            // TH_REF_AD_DEN_D × (1 + W). Mode 5 writes only _T_DATA.TH_REF_AD_DEN_D and keeps the
            // copied density. All five then rewrite TH_A_PB as 760 × MoistAirDensity × density.
            if (_T_DATA.TH_REF_AD == 2 || _T_DATA.TH_REF_AD == 3 || _T_DATA.TH_REF_AD == 4 || _T_DATA.TH_REF_AD == 5 || _T_DATA.TH_REF_AD == 8)
            {
                if (_T_DATA.TH_REF_AD == 2)
                {
                    TH_REF_AD_DEN = 1.225;
                }
                else if (_T_DATA.TH_REF_AD == 3)
                {
                    TH_REF_AD_DEN = 1.203;
                }
                else if (_T_DATA.TH_REF_AD == 4)
                {
                    TH_REF_AD_DEN = 1.292;
                }
                else if (_T_DATA.TH_REF_AD == 5)
                {
                    _T_DATA.TH_REF_AD_DEN_D = _T_DATA.TH_REF_AD_DEN * (1 + _T_DATA.W);
                }
                else if (_T_DATA.TH_REF_AD == 8)
                {
                    TH_REF_AD_DEN = _T_DATA.TH_REF_AD_DEN_D * (1 + TH_EAU_ABS);
                }
                double SVVol = my_Calc.MoistAirDensity(TH_EAT_DB, TH_EAT_WB, TH_A_PB);
                TH_A_PB = 760 *  SVVol * TH_REF_AD_DEN;
            }
            else if (TH_REF_AD_DEN == -999999)
            {
                // Outside those modes, a density of -999999 is derived as 1/SVVol/(1 + W); SVVol
                // 0.85 and W 0.01 give about 1.165.
                double SVVol = my_Calc.MoistAirDensity(TH_EAT_DB, TH_EAT_WB, TH_A_PB);
                TH_REF_AD_DEN = 1 /SVVol / (1 + TH_EAU_ABS);
            }

            TH_AIR_SPD = _T_DATA.TH_AIR_SPD;
            TH_MAS_MA_FL = _T_DATA.TH_MAS_MA_FL;
            TH_VOL_A_FL = _T_DATA.TH_VOL_A_FL;

            // When DM_FL is -999999, the finned length is total length minus DM_E1 minus StdTube,
            // where StdTube = 0.04×DM_LG_TOT + 100 clamped to [120, 200]. 1500 gives 160; 400
            // gives 116, raised to 120; 3000 gives 220, cut to 200.
            double StdTube = 0;
            // Works on a local copy, so DM_FL itself keeps -999999.
            double _DM_FL = DM_FL;
            if (_DM_FL == -999999)
            {
                StdTube = Math.Min(Math.Max(120, (0.04 * _T_DATA.DM_LG_TOT) + 100), 200);

                _DM_FL = _T_DATA.DM_LG_TOT - _T_DATA.GEOMETRIA.DM_E1 - StdTube;
            }
            AF = (_DM_FL / 1000 * DM_FH / 1000);

            // Air flow comes from the first input given, in this order: volume, moist mass, dry
            // mass, speed. The rest follow from AF, TH_REF_AD_DEN and W, and volume is per hour,
            // hence /3600. Example: volume 3600, AF 0.5, density 1.2 give speed 2 and moist mass
            // 1.2.
            if (_T_DATA.TH_VOL_A_FL != -999999)
            {
                TH_AIR_SPD = TH_VOL_A_FL / 3600 / AF;
                TH_MAS_MA_FL = (_T_DATA.TH_VOL_A_FL / 3600) * TH_REF_AD_DEN;
                // Dry-air mass = moist mass / (1 + W). The right side reads the TH_MAS_MA_FL just
                // computed.
                _T_DATA.TH_MAS_DA_FL = (TH_MAS_MA_FL) / (1 + TH_EAU_ABS);
            }
            else if (_T_DATA.TH_MAS_MA_FL != -999999)
            {
                // The volume uses the static TH_MAS_MA_FL, which holds the same input value copied
                // above.
                _T_DATA.TH_MAS_DA_FL = (_T_DATA.TH_MAS_MA_FL) / (1 + TH_EAU_ABS);
                TH_VOL_A_FL = TH_MAS_MA_FL * 3600 / TH_REF_AD_DEN;
                TH_AIR_SPD = TH_VOL_A_FL / 3600 / AF;
            }
            else if (_T_DATA.TH_MAS_DA_FL != -999999)
            {
                // Dry mass is scaled up by (1 + W) to moist mass before volume and speed follow.
                TH_MAS_MA_FL = (_T_DATA.TH_MAS_DA_FL) * (1 + TH_EAU_ABS);
                TH_VOL_A_FL = TH_MAS_MA_FL * 3600 / TH_REF_AD_DEN;
                TH_AIR_SPD = TH_VOL_A_FL / 3600 / AF;
            }
            else if (TH_AIR_SPD != -999999)
            {
                // Speed × area gives volume per second, and ×3600 gives volume per hour.
                TH_VOL_A_FL = TH_AIR_SPD * AF * 3600;
                TH_MAS_MA_FL = TH_VOL_A_FL / 3600 * TH_REF_AD_DEN;
                _T_DATA.TH_MAS_DA_FL = TH_MAS_MA_FL / (1 + TH_EAU_ABS);
            }


            TH_LFT = _T_DATA.TH_LFT;
            TH_MAS_F_FL = _T_DATA.TH_MAS_F_FL;
            TH_VOL_F_FL = _T_DATA.TH_VOL_F_FL;
            TIW = _T_DATA.TH_EFT;
            TH_FL_PERC_V = _T_DATA.TH_FL_PERC_V;
            TH_FL_PERC = _T_DATA.TH_FL_PERC;
            NT = _T_DATA.TurnsNt;
            GEOM_ZENLETIX = _T_DATA.GEOMETRIA.GEOM;
            ILIQ = XML_T_FLUID_TYPES.GetInstance().GetIliq(_T_DATA.ILIQ);
            TH_LAU_REL = _T_DATA.TH_LAU_REL;
            TH_LAU_ABS = _T_DATA.TH_LAU_ABS;
            TH_FPD_TUB = _T_DATA.TH_FPD_TUB;
            TH_FP = _T_DATA.TH_FP;
            COEFFICIENTE_1 = _T_DATA.Coefficient1;
            COEFFICIENTE_2 = _T_DATA.Coefficient2;
            N = _T_DATA.PhaseCount;

            COEFF1_E1 = _T_DATA.COEFF1_E1;
            COEFF2_E1 = _T_DATA.COEFF2_E1;
            EXP_E1 = _T_DATA.EXP_E1;


            // Restores the pair saved before Reset.
            RMF_MAX = RMF_MAX1;
            SET_RMF_MAX = SET_RMF_MAX1;

            if (_T_DATA.OptionTubeSurface == StringTable.miString(1720))
            {
                IMICRO = 0;
            }  
            else
            {
                IMICRO = 1;
            }

            TH_ST_SG = _T_DATA.ThStartSuctionSg;
            TH_EP_DW = _T_DATA.ThEvapPressureDown;
            TH_EP_SG = _T_DATA.ThEvapPressureSg;
            TH_SUP_HTG = _T_DATA.ThSuperheatHtg;
            TH_TC = _T_DATA.ThermalTc;
            TH_DT_SUB = _T_DATA.TH_DT_SUB;
            NAMGAS = _T_DATA.TH_REFR;

            TH_ST_HG = _T_DATA.ThStartSuctionHg;
            TH_CP_DW = _T_DATA.ThCpDownstream;
            TH_CP_HG = _T_DATA.ThermalCpHg;
            TH_DT_SUR = _T_DATA.ThermalDtSurge;
            RINCEV = _T_DATA.TUBO_SCAMBIO.RINCEV;
            // GAM and BET arrive in degrees and are stored in radians.
            GAM = _T_DATA.TUBO_SCAMBIO.GAM * Math.PI /180;
            XHH = _T_DATA.TUBO_SCAMBIO.XHH;
            NG = _T_DATA.TUBO_SCAMBIO.NG;
            BET = _T_DATA.TUBO_SCAMBIO.BET*Math.PI/180;
            RCON = _T_DATA.TUBO_SCAMBIO.RCON;
            RDP = _T_DATA.TUBO_SCAMBIO.RDP;
            TH_TCON = _T_DATA.TUBO_SCAMBIO.TH_TCON;
            ACOND = _T_DATA.ACOND;

            TH_TUB_FF = _T_DATA.ThTubFf;
            TH_FIN_FF = _T_DATA.ThFinFf;
            TH_ST_SC = _T_DATA.ThermalStSc;
            TH_TLIQ = _T_DATA.ThermalLiquid;
            TH_CDPD_TOT = _T_DATA.ThermalCdpdTotal;
            TH_DTS = _T_DATA.ThermalDts;

            TB_LAYOUT = _T_DATA.GEOMETRIA.TB_LAYOUT;
            // With PA 0, a layout equal to entry 1720 forces GEOM 6 and entry 885 forces GEOM 5,
            // overriding the press value. Any other case keeps the press value.
            if (TB_LAYOUT == StringTable.miString(1720))
            {
                if (_T_DATA.PA == 0)
                {
                    GEOM = 6;
                }
            }
            else if (TB_LAYOUT == StringTable.miString(885))
            {
                if (_T_DATA.PA == 0)
                {
                    GEOM = 5;
                }
            }

            // Refrigerant coefficients are looked up only for a non-empty name; otherwise they
            // stay at Reset's 0.
            if (_T_DATA.TH_REFR != "" && _T_DATA.TH_REFR != null)
            {
                XML_T_FREON _F = XML_T_FREON_REFRIG.GetInstance().FindFreon(_T_DATA.TH_REFR);
                KCR_CD_HG = _F.KCR_CD_HG;
                KCR_CD_CD = _F.KCR_CD_CD;
                KCR_EV_SH = _F.KCR_EV_SH;
                KCR_EV_EV = _F.KCR_EV_EV;
                KPR_CD_HG = _F.KPR_CD_HG;
                KPR_CD_CD = _F.KPR_CD_CD;
                KPR_EV_SH = _F.KPR_EV_SH;
                KPR_EV_EV = _F.KPR_EV_EV;
            }
            // Tube-side KCT/KPT coefficients are copied on every load, whatever the refrigerant.
            KCT_CD_HG = _T_DATA.TUBO_SCAMBIO.KCT_CD_HG;
            KCT_CD_CD = _T_DATA.TUBO_SCAMBIO.KCT_CD_CD;
            KCT_EV_SH = _T_DATA.TUBO_SCAMBIO.KCT_EV_SH;
            KCT_EV_EV = _T_DATA.TUBO_SCAMBIO.KCT_EV_EV;
            KPT_CD_HG = _T_DATA.TUBO_SCAMBIO.KPT_CD_HG;
            KPT_CD_CD = _T_DATA.TUBO_SCAMBIO.KPT_CD_CD;
            KPT_EV_SH = _T_DATA.TUBO_SCAMBIO.KPT_EV_SH;
            KPT_EV_EV = _T_DATA.TUBO_SCAMBIO.KPT_EV_EV;

            TH_EXCH_TYP = _T_DATA.TH_EXCH_TYP;
            TH_F_DRESCR = _T_DATA.TH_F_DRESCR;
            TH_DL = _T_DATA.TH_DL;

            TH_RMUL = _T_DATA.TH_RMUL;
            TH_CTL = _T_DATA.TH_CTL;
            TH_CPL = _T_DATA.TH_CPL;
            TH_ELH = _T_DATA.TH_ELH;
            NC = _T_DATA.CoilCount;
            TH_TOT_PW_RQ = _T_DATA.TH_TOT_PW_RQ;
            TH_EGT = _T_DATA.TH_EGT;
            TH_EGP = _T_DATA.TH_EGP;
            TH_LGT = _T_DATA.TH_LGT;
            TH_OVERSURF = _T_DATA.TH_OVERSURF / 100;

            OP_64 = _T_DATA.OptionCode64;
            OP_66 = _T_DATA.OptionCode66;
            OP_67 = _T_DATA.OptionCode67;
            OP_68 = _T_DATA.OP_68;
            DPS_SG = _T_DATA.DPS_SG;
            VMAX_SG = _T_DATA.VMAX_SG;
            VMAX_LQ = _T_DATA.VMAX_LQ;
            DPS_HG = _T_DATA.DPS_HG;
            VMAX_HG = _T_DATA.VMAX_HG;
            // Reset has cleared RDP_C, so this always copies the input value.
            if (RDP_C == 0)
            {
                RDP_C = _T_DATA.RDP_C;
            }
            DM_DIA_C1 = _T_DATA.DM_DIA_C1;
            DM_DIA_C3 = _T_DATA.DM_DIA_C3;
            SURF = _T_DATA.SURF;
            DM_LG_CAP = _T_DATA.DM_LG_CAP;
            OP_55 = _T_DATA.OptionCode55;

            #region set fan variables by XML
            // A fan found by ID supplies all fan data. Otherwise, if OP_VENT is 0 or -999999 or
            // the ID is 9999, the input's fan values are used with K3 and K4 set to 0. If neither
            // applies, the fan fields keep Reset's empty and zero values.
            XML_T_FAN _T_FAN = XML_T_FANS.GetInstance().FindById(_T_DATA.ID_FAN);
            if (_T_FAN != null)
            {
                FAN_DESCR = _T_FAN.DESCRIPTION;
                Q_MIN = _T_FAN.Q_MIN;
                Q_MAX = _T_FAN.Q_MAX;
                K0 = _T_FAN.Coefficient0;
                K1 = _T_FAN.Coefficient1;
                K2 = _T_FAN.Coefficient2;
                K3 = _T_FAN.Coefficient3;
                K4 = _T_FAN.Coefficient4;
            }
            else if (_T_DATA.OP_VENT == 0 || _T_DATA.OP_VENT == -999999 || _T_DATA.ID_FAN == 9999)
            {
                FAN_DESCR = _T_DATA.FAN_DESCR;
                Q_MIN = _T_DATA.Q_MIN;
                Q_MAX = _T_DATA.Q_MAX;
                K0 = _T_DATA.K0;
                K1 = _T_DATA.K1;
                K2 = _T_DATA.K2;
                K3 = 0;
                K4 = 0;
            }
            #endregion

            // Copied after the fan block, so the test above reads _T_DATA.OP_VENT and not this
            // field.
            OP_VENT = _T_DATA.OP_VENT;
            NU_VENT = _T_DATA.NU_VENT;
            TH_FPD_RQ = _T_DATA.TH_FPD_RQ;
            OP_31 = _T_DATA.OP_31;
            OP_02 = _T_DATA.OperationOption02;
            OP_04 = _T_DATA.OperationOption04;
            OP_HDR_SZ_ID = _T_DATA.OP_HDR_SZ_ID;
            TH_CD_T_MID = _T_DATA.TH_CD_T_MID;
        }

        /// <summary>
        /// Takes two flags and has an empty body, so calling it changes no field.
        /// </summary>
        internal static void ReservedHook(bool NatCVsel, bool convert)
        {
        }
        #endregion
    }
}
