/*
 * Turns one stored coil calculation into a flat JSON string for callers that read results by
 * index. ReadResult takes a Variables record from coilStore and runs threshold rules that record
 * warning codes in the shared ResultsLANBENOR.dicWarning. It derives pass and circuit splits from
 * NumberP, NV and CoilCount, and looks up the refrigerant through the XML_T_FREON_REFRIG instance.
 * It then concatenates every field as a quoted string, with the warning codes first under "err".
 * The rules must run before that field is built, because it reads the dictionary as it stands at
 * that moment.
 */
#define DEBUG
#define TRACE
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using Newtonsoft.Json;
using System.Xml.Serialization;
using System.Runtime.Serialization.Json;
using System.Linq;
using welveVia;
using myCoilLic;
using CoilDesign;

namespace welveVia
{
    public partial class Calculation
    {
        #region Funzioni per narrow porting in DLL
        public string ReadResult(int ResultIndex)
        {
            string res = "";
            // ResultIndex is 1-based: index 1 reads Items[0]. When the index is past the end
            // of the list, nothing is checked and an empty string is returned.
            if (ResultIndex <= coilStore.Items.Count)
            {
                // Every warning below is written into ResultsLANBENOR.dicWarning by key. Assigning
                // through the indexer means a code raised twice keeps one entry and never throws
                // on a duplicate key. The dictionary is not cleared in this method, so the "err"
                // field lists every non-empty entry it holds at output time.
                Variables ris = coilStore.Items[ResultIndex - 1];
                // The comparisons against requested values (W01, W02, W06, W07) run only when
                // CALCOLO_VERIFICA is false. Every check from W08 onward runs whatever that flag
                // holds.
                if (!ris.CALCOLO_VERIFICA)
                {
                    // A TH_TOT_PW_RQ of -999999 skips both power checks, and the same value makes
                    // ERR_PW print "NA" further down. W01 uses TH_LOW_PW_OK as a plain fraction:
                    // with a request of 100 and a tolerance of 0.05 the floor is 95, so a total
                    // power of 94 raises W01.
                    if (ris.TH_TOT_PW_RQ != -999999)
                    {
                        if (ris.TH_TOT_PW < ris.TH_TOT_PW_RQ * (1 - ris.TH_LOW_PW_OK)) ResultsLANBENOR.dicWarning["W01"] = "W01";
                    }

                    if (ris.TH_TOT_PW_RQ != -999999)
                    {
                        // W02 is the mirror rule: with a request of 100 and TH_HIG_PW_OK of 0.05
                        // the ceiling is 105, so 106 raises it and 105 does not.
                        if (ris.TH_TOT_PW > ris.TH_TOT_PW_RQ * (1 + ris.TH_HIG_PW_OK)) ResultsLANBENOR.dicWarning["W02"] = "W02";
                    }

                    // The two W06 blocks pick the direction from the entering and leaving dry-bulb
                    // temperatures. When leaving is above entering, a leaving value below the
                    // request warns. When leaving is below entering, a leaving value above the
                    // request warns. Equal temperatures match neither block, so this call does not
                    // raise W06 for them.
                    if (ris.TH_LAT_DB_RQ != -999999)
                    {
                        if (ris.TH_LAT_DB > ris.TH_EAT_DB)
                        {
                            if (ris.TH_LAT_DB < ris.TH_LAT_DB_RQ) ResultsLANBENOR.dicWarning["W06"] = "W06";
                        }
                    }

                    if (ris.TH_LAT_DB_RQ != -999999)
                    {
                        if (ris.TH_LAT_DB < ris.TH_EAT_DB)
                        {
                            if (ris.TH_LAT_DB > ris.TH_LAT_DB_RQ) ResultsLANBENOR.dicWarning["W06"] = "W06";
                        }
                    }

                    // W07 compares a different pressure-drop total per CALC_TYPE against the same
                    // TH_FPD_RQ. Type 1 uses TH_FPD_TOT with TH_PERC_FPD_OK, and types 3 and 4 use
                    // ThermalEvpdTotal and ThermalCdpdTotal with TH_PERC_RPD_OK. Unlike W01 and
                    // W02, the tolerance is divided by 100 before use, so it is held as a
                    // percentage.
                    if (ris.CALC_TYPE == 1)
                    {
                        if (ris.TH_FPD_TOT > ris.TH_FPD_RQ * (1 + ris.TH_PERC_FPD_OK / 100)) ResultsLANBENOR.dicWarning["W07"] = "W07";
                    }

                    if (ris.CALC_TYPE == 3)
                    {
                        if (ris.ThermalEvpdTotal > ris.TH_FPD_RQ * (1 + ris.TH_PERC_RPD_OK / 100)) ResultsLANBENOR.dicWarning["W07"] = "W07";
                    }

                    if (ris.CALC_TYPE == 4)
                    {
                        if (ris.ThermalCdpdTotal > ris.TH_FPD_RQ * (1 + ris.TH_PERC_RPD_OK / 100)) ResultsLANBENOR.dicWarning["W07"] = "W07";
                    }
                }

                // W08 and W09 bound TH_AIR_SPD to the range 0.4 through 6. A speed of exactly 0.4
                // or exactly 6 raises neither code.
                if (ris.TH_AIR_SPD < 0.4) ResultsLANBENOR.dicWarning["W08"] = "W08";

                if (ris.TH_AIR_SPD > 6) ResultsLANBENOR.dicWarning["W09"] = "W09";

                // W11 (VH above 3) and W13 (TH_F_VEL above 2) apply only to CALC_TYPE 1.
                if (ris.CALC_TYPE == 1)
                {
                    if (ris.VH > 3) ResultsLANBENOR.dicWarning["W11"] = "W11";
                }

                if (ris.CALC_TYPE == 1)
                {
                    if (ris.TH_F_VEL > 2) ResultsLANBENOR.dicWarning["W13"] = "W13";
                }

                if (ris.CALC_TYPE == 3 || ris.CALC_TYPE == 6)
                {
                    // For types 3 and 6 the two DiNvNumber counts must add up to CoilCount. For
                    // example, 2 and 3 against a CoilCount of 6 sum to 5 and raise W15.
                    int x = ris.DiNvNumber1 + ris.DiNvNumber2;
                    if (x != ris.CoilCount) ResultsLANBENOR.dicWarning["W15"] = "W15";
                }

                if (ris.CALC_TYPE == 3 || ris.CALC_TYPE == 6)
                {
                    // W22 and W23 flag a gas velocity above its own stored maximum: VEL_SG for
                    // types 3 and 6, VEL_HG for type 4. W25 and W26 below apply fixed lower bounds
                    // of 4 and 5 to the same two velocities.
                    if (ris.VEL_SG > ris.VMAX_SG) ResultsLANBENOR.dicWarning["W22"] = "W22";
                }

                if (ris.CALC_TYPE == 4)
                {
                    if (ris.VEL_HG > ris.VMAX_HG) ResultsLANBENOR.dicWarning["W23"] = "W23";
                }

                if (ris.CALC_TYPE == 3 || ris.CALC_TYPE == 6)
                {
                    if (ris.VEL_SG < 4) ResultsLANBENOR.dicWarning["W25"] = "W25";
                }

                if (ris.CALC_TYPE == 4)
                {
                    if (ris.VEL_HG < 5) ResultsLANBENOR.dicWarning["W26"] = "W26";
                }



                // The refrigerant record is looked up once by TH_REFR and used by both the W37
                // rule and the SORGENTE field. Each use checks it for null, so a refrigerant with
                // no record leaves SORGENTE empty and drops only the DPR_MIN part of W37.
                XML_T_FREON freon = XML_T_FREON_REFRIG.GetInstance().FindFreon(ris.TH_REFR);


                if (ris.CALC_TYPE == 3)
                {
                    // W37 is raised when any one of the three conditions holds. The && keeps
                    // DPR_MIN from being read on a null record, while ALFAEV and TH_ES_SG are
                    // still tested. ALFAEV comes from ResultsLANBENOR, not from the stored record,
                    // so it reflects whatever the shared results hold at call time.
                    if (ResultsLANBENOR.ALFAEV < 1000 || (freon != null && ris.ThDpfEv < freon.DPR_MIN) || ris.TH_ES_SG < 2)
                    {
                        ResultsLANBENOR.dicWarning["W37"] = "W37";
                    }
                }

                if (ris.CALC_TYPE == 3)
                {
                    double r = ris.ThDpfEv;
                    // The request is scaled by 1000 before the threefold comparison. With a
                    // TH_FPD_RQ of 0.5 the limit is 3 × 0.5 × 1000 = 1500, so a ThDpfEv of 1600
                    // raises W38.
                    if (r > 3 * ris.TH_FPD_RQ * 1000)
                    {
                        ResultsLANBENOR.dicWarning["W38"] = "W38";
                    }
                }

                // W42 applies to any geometry. For geometry "E" a lower limit of 1200 also
                // applies, through W43 below.
                if (ris.DM_FL > 6000) ResultsLANBENOR.dicWarning["W42"] = "W42";

                // Any positive NU_TU_SALT raises W46; the same value is output as HD_SPLIT.
                if (ris.NU_TU_SALT > 0) ResultsLANBENOR.dicWarning["W46"] = "W46";

                // DA, DB, NDA and NDB stay 0 unless NumberP has a positive fractional part, so a
                // whole number of passes outputs 0 for NP1, NP2, NDA and NDB. For a negative
                // NumberP the difference below is not positive, so the block is skipped as well.
                int DA = 0, DB = 0;
                double R = 0, NDA = 0, NDB = 0;
                double passiFl = ris.NumberP;
                if (passiFl - Math.Truncate(ris.NumberP) > 0)
                {
                    // Convert.ToInt32 rounds to the nearest integer, not down. DA starts at an
                    // even number near NumberP and moves up by 2 when DB is below NumberP rounded
                    // via +0.5001. Tracing 5.5: 2.75 → 3, DA 4, DB 6; 6 is not below 6, so it
                    // stays. Tracing 6.6: 3.3 → 3, DA 4, DB 6; 6 < 7, so DA becomes 6 and DB 8. In
                    // these traces DA and DB are the even pair around NumberP.
                    DA = Convert.ToInt32(ris.NumberP / 2) * 2 - 2;
                    DB = DA + 2;
                    if (DB < Convert.ToInt32(ris.NumberP + 0.5001))
                    {
                        DA = DA + 2;
                        DB = DA + 2;
                    }
                    // R is the distance of NumberP above DA. NDA takes the share R/2 of NV,
                    // rounded through RoundingHelper, and NDB takes the rest. With NumberP 5.5 and
                    // NV 8, R is 1.5, NDA is 6 and NDB is 2.
                    R = (ris.NumberP - DA);
                    NDA = RoundingHelper.Round(ris.NV * (R / 2), 0);
                    NDB = Convert.ToInt32(ris.NV - NDA);
                    // W48 is raised only when this split was computed, so it marks a fractional
                    // NumberP.
                    ResultsLANBENOR.dicWarning["W48"] = "W48";
                }

                // NV is spread over CoilCount. NFC is the whole share per unit and NFC1 is one
                // more; NCV1 counts how many of CoilCount get NFC1, and NCV2 how many get NFC.
                // With NV 10 and CoilCount 4: R1 is 2.5, NFC 2, NFC1 3, PNV2 0.5, NCV1 2 and NCV2
                // 2, and 2×2 + 2×3 = 10.
                double NF = ris.NV;
                double R1 = NF / ris.CoilCount, NFC = Math.Truncate(R1), NFC1 = NFC + 1, PNV2 = R1 - NFC;
                double NCV1 = ris.CoilCount * PNV2;
                double NCV2 = ris.CoilCount - NCV1;
                // W50 is raised whenever NV does not divide evenly by CoilCount, which is also the
                // case where PNV2 and NCV1 are non-zero.
                if (R1 != NFC)
                {
                    ResultsLANBENOR.dicWarning["W50"] = "W50";
                }

                // Geometry "E" raises W35 unconditionally, and W43 as well when DM_FL exceeds
                // 1200.
                if (ris.GEOM == "E")
                {
                    ResultsLANBENOR.dicWarning["W35"] = "W35";
                }

                if (ris.GEOM == "E")
                {
                    if (ris.DM_FL > 1200) ResultsLANBENOR.dicWarning["W43"] = "W43";
                }

                string  JOINTDIST;
                // String.Concat turns CoilCount into text and appends the rest, with the double
                // values printed through ToString. In the 10-over-4 example the result is "4 x 2 +
                // 2 x 2 + 3 x ", ending in " x " as written.
                JOINTDIST = String.Concat(ris.CoilCount, " x " + NCV2 + " + " + NFC + " x " + NCV1 + " + " + NFC1 + " x ");
                // When the division is even, the NFC1 term is dropped. NV 8 over CoilCount 4 gives
                // NCV2 4 and NFC 2, which yields "4 x 4 + 2 x ".
                if (NCV1 == 0)
                {
                    JOINTDIST = String.Concat(ris.CoilCount, " x " + NCV2 + " + " + NFC + " x ");
                }

                double EAU_ABS = 0;
                // EAU_ABS starts at 0 and is passed by reference. The TH_EAU_ABS field prints the
                // value left in it after the call, not ris.TH_EAU_ABS directly.
                ValidationHelper.CompareValues("", ris.TH_EAU_ABS, "", ref EAU_ABS);

                // ERR_PW is assigned inside the conditional in the ERR_PW field expression. It is
                // "NA" when the request is -999999. Otherwise it is the percent deviation of total
                // power from the request, rounded to one decimal, so 105 against 100 gives 5.
                string ERR_PW;

                // The object is built by plain concatenation, so every value, numeric or not, is
                // written as a quoted string and no value is escaped. Numbers are converted with
                // the current culture, which decides the decimal separator, and Math.Round uses
                // its default midpoint rule of rounding to even.
                res = "{";
                string warnings = "";
                foreach (KeyValuePair<string, string> kvp in ResultsLANBENOR.dicWarning)
                {
                    // Empty values are skipped. Each kept code is followed by a newline, which the
                    // Replace at the end removes, so the err field ends up with the codes run
                    // together, for example "W01W08".
                    if (kvp.Value != "") warnings += kvp.Value + Environment.NewLine;
                }
                // Several fields are scaled or derived rather than copied: TITI and TH_AU_REL
                // ×100, the evaporating pressure ×100000, TH_EH_LQ and DCAP ×1000, and
                // TH_SC_PSURRISC is ThermalCtLq minus TH_DT_SUB, unrounded. TH_FLUID falls back to
                // the fluid-type code for ILIQ when empty. VELOC_SUMM is an empty string, and
                // VELOC_AIRD repeats VEL_SG. DM_PK4 and the REFRIG parameters print unrounded.
                // TUBO_COLLETTORE, GEOMETRIA and REFRIG are dereferenced, so they must be set on
                // the record.
                res += "\"err\":\"" + warnings + "\"," +
                "\"TH_EAT_DB\":\"" + Math.Round(ris.TH_EAT_DB,1) + "\"," +
                "\"TH_EAT_WB\":\"" + Math.Round(ris.TH_EAT_WB,1) + "\"," +
                "\"TH_EAU_ABS\":\"" + Math.Round(EAU_ABS, 1) + "\"," +
                "\"TH_EAU_REL\":\"" + Math.Round(ris.TH_EAU_REL, 1) + "\"," +
                "\"TH_LAT_DB\":\"" + Math.Round(ris.TH_LAT_DB, 1) + "\"," +
                "\"TH_LAT_WB\":\"" + Math.Round(ris.TH_LAT_WB, 1) + "\"," +
                "\"TH_LAU_ABS\":\"" + Math.Round(ris.TH_LAU_ABS, 1) + "\"," +
                "\"TH_LAU_REL\":\"" + Math.Round(ris.TH_LAU_REL, 1) + "\"," +
                "\"TH_VOL_A_FL\":\"" + Math.Round((ris.TH_VOL_A_FL),0) + "\"," +
                "\"TH_MAS_MA_FL\":\"" + Math.Round(ris.TH_MAS_MA_FL, 2) + "\"," +
                "\"TH_AIR_SPD\":\"" + Math.Round(ris.TH_AIR_SPD, 1) + "\"," +
                "\"TH_REF_AD_DEN\":\"" + Math.Round(ris.TH_REF_AD_DEN, 3) + "\"," +
                "\"VEL_HG\":\"" + Math.Round(ris.VEL_HG, 2) + "\"," +
                "\"VEL_LQ\":\"" + Math.Round(ris.VEL_LQ, 2) + "\"," +
                "\"TH_EFT\":\"" + Math.Round(ris.TH_EFT, 1) + "\"," +
                "\"TH_LFT\":\"" + Math.Round(ris.TH_LFT, 1) + "\"," +
                "\"TH_VOL_F_FL\":\"" + Math.Round(ris.TH_VOL_F_FL, 2) + "\"," +
                "\"TH_MAS_F_FL\":\"" + Math.Round(ris.TH_MAS_F_FL, 2) + "\"," +
                "\"TH_FPD_HDR\":\"" + Math.Round(ris.TH_FPD_HDR, 1) + "\"," +
                "\"TH_FPD_TUB\":\"" + Math.Round(ris.TH_FPD_TUB, 1) + "\"," +
                "\"TH_FPD_TOT\":\"" + Math.Round(ris.TH_FPD_TOT, 1) + "\"," +
                "\"TH_F_VEL\":\"" + Math.Round(ris.TH_F_VEL, 1) + "\"," +
                "\"TH_TOT_PW_RQ\":\"" + Math.Round(ris.TH_TOT_PW_RQ, 2) + "\"," +
                "\"TH_TOT_PW_NOM\":\"" + Math.Round(ris.TH_TOT_PW_NOM, 2) + "\"," +
                "\"TH_SEN_PW\":\"" + Math.Round(ris.ThermalSensitivityPw, 2) + "\"," +
                "\"TH_W_COND\":\"" + Math.Round(ris.TH_W_COND, 1) + "\"," +
                "\"DM_FH\":\"" + Math.Round(ris.DM_FH, 0) + "\"," +
                "\"DM_HFT\":\"" + Math.Round(ris.DM_HFT, 0) + "\"," +
                "\"DM_PK1\":\"" + Math.Round(ris.DM_PK1, 0) + "\"," +
                "\"DM_PK2\":\"" + Math.Round(ris.DM_PK2, 0) + "\"," +
                "\"DM_FL\":\"" + Math.Round(ris.DM_FL, 0) + "\"," +
                "\"DM_LG_TOT\":\"" + Math.Round(ris.DM_LG_TOT, 0) + "\"," +
                "\"DM_PK3\":\"" + Math.Round(ris.DM_PK3, 0) + "\"," +
                "\"DM_PK4\":\"" + ris.DM_PK4 + "\"," +
                "\"DM_PK5\":\"" + Math.Round(ris.DM_PK5, 0) + "\"," +
                "\"DM_PK6\":\"" + Math.Round(ris.DM_PK6, 0) + "\"," +
                "\"DM_PK7\":\"" + Math.Round(ris.DM_PK7, 0) + "\"," +
                "\"NP1\":\"" + DA.ToString() + "\"," +
                "\"NP2\":\"" + DB.ToString() + "\"," +
                "\"NDA\":\"" + NDA.ToString() + "\"," +
                "\"NDB\":\"" + NDB.ToString() + "\"," +
                "\"JOINTDIST\":\"" + JOINTDIST + "\"," +
                "\"TH_CT_SC\":\"" + Math.Round(ris.ThermalCtSc, 1) + "\"," +
                "\"TD_DIA\":\"" + ris.TUBO_COLLETTORE.NominalDiameter + "\"," +
                "\"DN_COLL1\":\"" + ris.DN_COLL1 + "\"," +
                "\"CODICE_BATTERIA\":\"" + ris.CODICE_BATTERIA + "\"," +
                "\"GEOM\":\"" + ris.GEOM + "\"," +
                "\"SURF\":\"" + ris.SURF + "\"," +
                "\"PASSES\":\"" + ris.PA + "\"," +
                "\"RAMI\":\"" + ris.NumberR + "\"," +
                "\"SLIDE\":\"" + ris.TurnsNt + "\"," +
                "\"HD_SPLIT\":\"" + ris.NU_TU_SALT + "\"," +
                "\"NP\":\"" + Math.Round(ris.NumberP) + "\"," +
                "\"NP_ALL\":\"" + ris.NV + "\"," +
                "\"ALETTE\":\"" + ris.CoilCount + "\"," +
                "\"KG_COIL\":\"" + Math.Round(ris.KG_COIL, 2) + "\"," +
                "\"VOL_TOT\":\"" + Math.Round(ris.VOL_TOT, 3) + "\"," +
                "\"TH_TOT_HTA\":\"" + Math.Round(ris.ThermalTotalHta, 2) + "\"," +
                "\"VH\":\"" + Math.Round(ris.VH, 2) + "\"," +
                "\"CHARGECOIL\":\"" + Math.Round(ris.CHARGECOIL, 2) + "\"," +
                "\"TH_ST_SG\":\"" + Math.Round(ris.ThStartSuctionSg, 2) + "\"," +
                "\"TCOND\":\"" + Math.Round(ris.TCOND_KON, 2) + "\"," +
                "\"EVAP_COAHCO\":\"" + Math.Round(ris.ThEvapPressureSg * 100000, 0) + "\"," +
                "\"PSAT_KON\":\"" + Math.Round(ris.PSAT_KON, 2) + "\"," +
                "\"TH_TC\":\"" + Math.Round(ris.ThermalTc, 1) + "\"," +
                "\"TH_ET_LQ\":\"" + Math.Round(ris.ThEvapTempLiquid, 2) + "\"," +
                "\"TITI\":\"" + Math.Round(ris.TITI * 100, 2) + "\"," +
                "\"RMF_TOT\":\"" + Math.Round(ris.RmfTotal, 3) + "\"," +
                "\"PORTGLO_KON\":\"" + Math.Round(ris.PORTGLO_KON, 2) + "\"," +
                "\"TH_ES_SG\":\"" + Math.Round(ris.TH_ES_SG, 2) + "\"," +
                "\"TH_DPF_SH\":\"" + Math.Round(ris.ThDpfSh, 2) + "\"," +
                "\"TH_DPF_EV\":\"" + Math.Round(ris.ThDpfEv, 2) + "\"," +
                "\"SHR\":\"" + Math.Round(ris.SHR, 2) + "\"," +
                "\"TH_FL_PERC_V\":\"" + Math.Round(ris.TH_FL_PERC_V, 2) + "\"," +
                "\"CAT_PED\":\"" + ris.CatalogPed + "\"," +
                "\"OLIO68\":\"" + ris.OP_68 + "\"," +
                "\"DESCR_BATT\":\"" + ris.DESCR_BATT + "\"," +
                "\"TH_LAD\":\"" + Math.Round(ris.TH_LAD, 3) + "\"," +
                "\"DN_COLL3\":\"" + ris.DN_COLL3 + "\"," +
                "\"DM_W\":\"" + ris.DimensionW + "\"," +
                "\"DM_Y\":\"" + ris.DM_Y + "\"," +
                "\"DM_C\":\"" + ris.DM_C + "\"," +
                "\"DM_E\":\"" + ris.DM_E + "\"," +
                "\"DM_X_AF\":\"" + ris.DM_X_AF + "\"," +
                "\"DMX_SP\":\"" + ris.DimensionXSpM + "\"," +
                "\"C4\":\"" + ris.ConstantC4 + "\"," +
                "\"DX1\":\"" + ris.DxStep1 + "\"," +
                "\"DX2\":\"" + ris.DxStep2 + "\"," +
                "\"DX3\":\"" + ris.DxStep3 + "\"," +
                "\"DX4\":\"" + ris.DxStep4 + "\"," +

                "\"TH_TOT_PW\":\"" + Math.Round(ris.TH_TOT_PW, 2) + "\"," +
                "\"TH_VOL_LA_FL\":\"" + Math.Round(ris.TH_VOL_LA_FL, 2) + "\"," +
                "\"TH_REF_AP\":\"" + Math.Round(ris.TH_REF_AP, 0) + "\"," +
                "\"TH_REF_SLM\":\"" + ris.TH_REF_SLM + "\"," +
                "\"TH_FLUID\":\"" + (ris.TH_FLUID != "" ? ris.TH_FLUID : XML_T_FLUID_TYPES.GetInstance().GetFluidTypeCode(ris.ILIQ)) + "\"," +
                "\"TH_FL_PERC\":\"" + ris.TH_FL_PERC + "\"," +
                "\"TUBO_COLLETTORE\":\"" + ris.TUBO_COLLETTORE.FilterAttachMaterial + "\"," +
                "\"M_HD_MTL\":\"" + ris.HeadMaterial + "\"," +
                "\"OP_01\":\"" + ris.OperationOption01 + "\"," +
                "\"OP_02\":\"" + ris.OperationOption02 + "\"," +
                "\"OP_04\":\"" + ris.OperationOption04 + "\"," +
                "\"OP_05\":\"" + ris.OperationOption05 + "\"," +
                "\"DM_PAS_RA\":\"" + ris.GEOMETRIA.DM_PAS_RA + "\"," +
                "\"ERR_PW\":\"" + ((ris.TH_TOT_PW_RQ == -999999) ? ERR_PW = "NA" : ERR_PW = Math.Round(((ris.TH_TOT_PW / ris.TH_TOT_PW_RQ - 1) * 100), 1).ToString()) + "\"," +
                "\"TH_EXCH_TYP\":\"" + ris.TH_EXCH_TYP + "\"," +
                "\"OVERHEAD\":\"" + ris.TH_OVERSURF + "\"," +
                "\"NU_DI_NV1\":\"" + ris.DiNvNumber1 + "\"," +
                "\"DP_LAT\":\"" + Math.Round(ris.TH_LAT_PW, 2) + "\"," +
                "\"TH_SEN_HTA\":\"" + Math.Round(ris.ThermalSensitivityHta, 2) + "\"," +
                "\"TH_LAT_HTA\":\"" + Math.Round(ris.TH_LAT_HTA, 2) + "\"," +
                "\"TH_ET_SG\":\"" + Math.Round(ris.ThEvapTempSg, 2) + "\"," +
                "\"TH_EH_SG\":\"" + Math.Round(ris.ThEvapEnthalpySg, 2) + "\"," +
                "\"TH_ED_SG\":\"" + Math.Round(ris.ThEvapDensitySg, 2) + "\"," +
                "\"TH_ET_DW\":\"" + Math.Round(ris.ThEvapTempDown, 2) + "\"," +
                "\"TH_EP_DW\":\"" + Math.Round(ris.ThEvapPressureDown, 2) + "\"," +
                "\"TH_EH_DW\":\"" + Math.Round(ris.ThEvapEnthalpyDown, 2) + "\"," +
                "\"TH_ED_DW\":\"" + Math.Round(ris.ThEvapDensityDown, 2) + "\"," +
                "\"TH_EP_LQ\":\"" + Math.Round(ris.ThEvapPressureLiquid, 2) + "\"," +
                "\"TH_EH_LQ\":\"" + Math.Round(ris.ThEvapEnthalpyLiquid*1000, 2) + "\"," +
                "\"TH_ED_LQ\":\"" + Math.Round(ris.ThEvapDensityLiquid, 2) + "\"," +
                "\"TH_GLIDE\":\"" + Math.Round(ris.TH_GLIDE, 2) + "\"," +
                "\"TH_RT_MP\":\"" + Math.Round(ris.TH_RT_MP, 2) + "\"," +
                "\"QSUR\":\"" + Math.Round(ris.QSUR, 2) + "\"," +
                "\"QCOND\":\"" + Math.Round(ris.QCOND, 2) + "\"," +
                "\"QSOT\":\"" + Math.Round(ris.QSOT, 2) + "\"," +
                "\"DISTRI_S\":\"" + ris.DESCR_DISTR_S + "\"," +
                "\"NOZZLE_S\":\"" + ris.DESCR_NOZZLE_S + "\"," +
                "\"DPNZ_S\":\"" + Math.Round(ris.DPNZ_S, 2) + "\"," +
                "\"TH_AT_DW\":\"" + Math.Round(ris.TH_AT_DW, 2) + "\"," +
                "\"TH_AT_BB\":\"" + Math.Round(ris.TH_AT_BB, 2) + "\"," +
                "\"NU_DI_NV2\":\"" + ris.DiNvNumber2 + "\"," +
                "\"VEL_SG\":\"" + Math.Round(ris.VEL_SG, 2) + "\"," +
                "\"VELOC_SUMM\":\"" + "\"," +
                "\"CHARGETOT\":\"" + Math.Round(ris.CHARGETOT, 2) + "\"," +
                "\"CHARGESUR\":\"" + Math.Round(ris.CHARGESUR, 2) + "\"," +
                "\"CHARGEEV\":\"" + Math.Round(ris.CHARGEEV, 2) + "\"," +
                "\"TH_CS_HG\":\"" + Math.Round(ris.ThermalCsHg, 2) + "\"," +
                "\"TH_EVPD_TOT\":\"" + Math.Round(ris.ThermalEvpdTotal, 2) + "\"," +
                "\"TH_CDPD_TOT\":\"" + Math.Round(ris.ThermalCdpdTotal, 2) + "\"," +
                "\"TH_DPF_CD\":\"" + Math.Round(ris.ThermalDpfCd, 2) + "\"," +
                "\"TH_DPF_DS\":\"" + Math.Round(ris.ThermalDpfDs, 2) + "\"," +
                "\"TH_DPF_SC\":\"" + Math.Round(ris.ThermalDpfSc, 2) + "\"," +
                "\"TH_ST_HG\":\"" + Math.Round(ris.ThStartSuctionHg, 2) + "\"," +
                "\"TH_CP_HG\":\"" + Math.Round(ris.ThermalCpHg, 2) + "\"," +
                "\"TH_CT_HG\":\"" + Math.Round(ris.ThermalCtHg, 2) + "\"," +
                "\"TH_CH_HG\":\"" + Math.Round(ris.ThermalChHg, 2) + "\"," +
                "\"TH_CD_HG\":\"" + Math.Round(ris.ThermalCdHg, 2) + "\"," +
                "\"TH_CP_DW\":\"" + Math.Round(ris.ThCpDownstream, 2) + "\"," +
                "\"TH_CT_DW\":\"" + Math.Round(ris.ThermalCtDw, 2) + "\"," +
                "\"TH_CH_DW\":\"" + Math.Round(ris.ThermalChDw, 2) + "\"," +
                "\"TH_CD_DW\":\"" + Math.Round(ris.ThermalCdDw, 2) + "\"," +
                "\"TH_CP_LQ\":\"" + Math.Round(ris.ThermalCpLq, 2) + "\"," +
                "\"TH_CT_LQ\":\"" + Math.Round(ris.ThermalCtLq, 2) + "\"," +
                "\"TH_CH_LQ\":\"" + Math.Round(ris.ThermalChLq, 2) + "\"," +
                "\"TH_CD_LQ\":\"" + Math.Round(ris.ThermalCdLq, 2) + "\"," +
                "\"TH_CP_SC\":\"" + Math.Round(ris.ThermalCpSc, 2) + "\"," +
                "\"TH_SC_PSURRISC\":\"" + (ris.ThermalCtLq - ris.TH_DT_SUB) + "\"," +
                "\"TH_ST_SC\":\"" + Math.Round(ris.ThermalStSc, 1) + "\"," +
                "\"TH_CH_SC\":\"" + Math.Round(ris.ThermalChSc, 2) + "\"," +
                "\"TH_CD_SC\":\"" + Math.Round(ris.ThermalCdSc, 2) + "\"," +
                "\"CHARGESOT\":\"" + Math.Round(ris.CHARGESOT, 2) + "\"," +
                "\"CHARGEC\":\"" + Math.Round(ris.CHARGEC, 2) + "\"," +
                "\"CHARGECC\":\"" + Math.Round(ris.CHARGECC, 2) + "\"," +
                "\"TH_DL\":\"" + Math.Round(ris.TH_DL, 2) + "\"," +
                "\"TH_RMUL\":\"" + Math.Round(ris.TH_RMUL, 6) + "\"," +
                "\"TH_CTL\":\"" + Math.Round(ris.TH_CTL, 4) + "\"," +
                "\"TH_CPL\":\"" + Math.Round(ris.TH_CPL, 2) + "\"," +
                "\"OLIO09\":\"" + ris.OperationOption09 + "\"," +
                "\"DPCAP\":\"" + Math.Round(ris.DPCAP, 2) + "\"," +
                "\"DCAP1000\":\"" + Math.Round((ris.DCAP * 1000), 2) + "\"," +
                "\"VELOC_AIRD\":\"" + Math.Round(ris.VEL_SG, 2) + "\"," +
                "\"VOL_CO1\":\"" + Math.Round(ris.VOL_CO1, 2) + "\"," +
                "\"CHARGE_SG_HD1\":\"" + Math.Round(ris.CHARGE_SG_HD1, 2) + "\"," +
                "\"DM_D_AT_DIST1\":\"" + Math.Round(ris.DM_D_AT_DIST1, 2) + "\"," +
                "\"VEL_CAP\":\"" + Math.Round(ris.VEL_CAP, 2) + "\"," +
                "\"VOL_CAP\":\"" + Math.Round(ris.VOL_CAP, 2) + "\"," +
                "\"CHARGE_CAP\":\"" + Math.Round(ris.CHARGE_CAP, 2) + "\"," +
                "\"DISTRI_I\":\"" + ris.DESCR_DISTR_I + "\"," +
                "\"NOZZLE_I\":\"" + ris.DESCR_NOZZLE_I + "\"," +
                "\"TH_REFR\":\"" + ris.TH_REFR + "\"," +
                "\"TH_DT_SUB\":\"" + Math.Round(ris.TH_DT_SUB, 2) + "\"," +
                "\"OLIO03\":\"" + ris.OperationOption03 + "\"," +
                "\"DM_LG_CAP\":\"" + ris.DM_LG_CAP + "\"," +
                "\"TH_AT_DEW\":\"" + ris.TH_AT_DEW + "\"," +
                "\"TH_AU_ABS\":\"" + ris.TH_AU_ABS + "\"," +
                "\"TH_AE_SAT\":\"" + ris.TH_AE_SAT + "\"," +
                "\"TH_AU_REL\":\"" + ris.TH_AU_REL*100 + "\"," +
                "\"TH_W_P\":\"" + ris.TH_W_P + "\"," +
                "\"TH_ACP\":\"" + ris.TH_ACP + "\"," +
                "\"TH_AVAS\":\"" + ris.TH_AVAS + "\"," +
                "\"TH_AVAU\":\"" + ris.TH_AVAU + "\"," +
                "\"PV\":\"" + ris.PV + "\"," +
                "\"W\":\"" + ris.W + "\"," +
                "\"DM_DIA_C_TMP\":\"" + ris.DM_DIA_C_TMP + "\"," +
                "\"T\":\"" + ris.T + "\"," +
                "\"REFRIG\":\"" + ris.REFRIG.DESCRIZIONE + "\"," +
                "\"TBB\":\"" + ris.TBB + "\"," +
                "\"TDW\":\"" + ris.TDW + "\"," +
                "\"CL\":\"" + ris.REFRIG.CL + "\"," +
                "\"P\":\"" + ris.P + "\"," +
                "\"H\":\"" + ris.H + "\"," +
                "\"A\":\"" + ris.REFRIG.A + "\"," +
                "\"B\":\"" + ris.REFRIG.B + "\"," +
                "\"TLQ\":\"" + ris.REFRIG.TLQ + "\"," +
                "\"TVP\":\"" + ris.REFRIG.TVP + "\"," +
                "\"GLIQSP\":\"" + ris.REFRIG.GLIQSP + "\"," +
                "\"PR\":\"" + ris.REFRIG.PR + "\"," +
                "\"BT\":\"" + ris.REFRIG.BT + "\"," +
                "\"VPSLP\":\"" + ris.REFRIG.VPSLP + "\"," +
                "\"VVPSP\":\"" + ris.REFRIG.VVPSP + "\"," +
                "\"CLLP\":\"" + ris.REFRIG.CLLP + "\"," +
                "\"CPVP\":\"" + ris.REFRIG.CPVP + "\"," +
                "\"PAR_01\":\"" + ris.REFRIG.PAR_01 + "\"," +
                "\"PAR_02\":\"" + ris.REFRIG.PAR_02 + "\"," +
                "\"PAR_03\":\"" + ris.REFRIG.PAR_03 + "\"," +
                "\"PAR_04\":\"" + ris.REFRIG.PAR_04 + "\"," +
                "\"PAR_05\":\"" + ris.REFRIG.PAR_05 + "\"," +
                "\"PAR_06\":\"" + ris.REFRIG.PAR_06 + "\"," +
                "\"PAR_07\":\"" + ris.REFRIG.PAR_07 + "\"," +
                "\"PAR_08\":\"" + ris.REFRIG.PAR_08 + "\"," +
                "\"D\":\"" + ris.ValueD + "\"," +
                "\"X\":\"" + ris.X + "\"," +
                "\"DESUPER_AIRDS\":\"" + Math.Round(ris.TH_APD_WET3, 1) + "\"," +
                "\"TH_ACT\":\"" + ris.TH_ACT + "\"," +
                "\"HD\":\"" + Math.Round(ris.DPNZ_I, 2) + "\"," +
                "\"TH_MAS_DA_FL\":\"" + ris.TH_MAS_DA_FL + "\"," +
                "\"TH_REF_AD_DEN_D\":\"" + ris.TH_REF_AD_DEN_D + "\"," +
                "\"SORGENTE\":\"" + (freon == null? "": freon.SOURCE) + "\"," +
                "\"TH_APD_DRY\":\"" + Math.Round(ris.TH_APD_DRY, 1) + "\"," +
                "\"TH_APD_WET\":\"" + Math.Round(ris.TH_APD_WET, 1) + "\"," +
                "\"VOL_CIRC\":\"" + Math.Round(ris.VOL_CIRC, 1) + "\"," +
                "\"TH_EGT\":\"" + Math.Round(ris.TH_EGT, 1) + "\"," +
                "\"TH_EGP\":\"" + Math.Round(ris.TH_EGP, 1) + "\"," +
                "\"TH_EGD\":\"" + Math.Round(ris.TH_EGD, 1) + "\"," +
                "\"TH_EGH\":\"" + Math.Round(ris.TH_EGH, 1) + "\"," +
                "\"TH_EGV\":\"" + Math.Round(ris.TH_EGV, 1) + "\"," +
                "\"TH_LGT\":\"" + Math.Round(ris.TH_LGT, 1) + "\"," +
                "\"TH_LGP\":\"" + Math.Round(ris.TH_LGP, 1) + "\"," +
                "\"TH_LGD\":\"" + Math.Round(ris.TH_LGD, 1) + "\"," +
                "\"TH_LGH\":\"" + Math.Round(ris.TH_LGH, 1) + "\"," +
                "\"TH_LGV\":\"" + Math.Round(ris.TH_LGV, 1) + "\"," +
                "\"TH_EGM\":\"" + Math.Round(ris.TH_EGM, 6) + "\"," +
                "\"TH_LGM\":\"" + Math.Round(ris.TH_LGM, 6) + "\"," +
                "\"TH_TFR\":\"" + Math.Round(ris.TH_TFR, 2) + "\"}";

                // Removes every newline from the whole string, including the separators between
                // warning codes and any newline inside a text field.
                res = res.Replace(Environment.NewLine, "");
                // Strips every backslash from the assembled text, so a backslash in any field
                // value, such as a description, is lost rather than escaped.
                res = res.Replace(@"\", "");
                res = res.Replace(@"\u000d\u000a", "");
            }
            return res;
        }
        #endregion
    }
}
