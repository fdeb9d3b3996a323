/*
 * Builds a new DataTable on every call by comparing table_name against a fixed chain of exact,
 * case-sensitive string equalities. When a name matches, the branch reads that catalogue's item
 * list from its GetInstance() singleton, declares the columns with their .NET types, and then
 * copies each item into one row. Nothing is cached, so two calls with the same name return two
 * independent tables, and editing one affects neither the other nor the catalogue items. A null
 * name fails every == comparison, so it reaches the final return just as an unknown name does.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Data;

namespace welveVia
{
    /// <summary>
    /// Turns the built-in reference catalogues into ADO.NET tables, one catalogue per call, keyed
    /// by an exact catalogue name.
    /// </summary>
    public partial class Calculation
    {
        /// <summary>
        /// Ritorna una tabella del database richiesto come parametro
        /// </summary>
        /// <param name="table_name">Nome della tabella</param>
        /// <returns>Tabella del database richiesto</returns>
        public DataTable GetTable(string table_name)
        {
            // Columns are added before any row in every branch, because
            // DataRowCollection.Add(params object[]) can only place values into columns that
            // already exist.
            DataTable dt = new DataTable();
            // Each branch follows the same rule: Rows.Add maps its arguments to columns by
            // position, not by property or column name. The n-th argument lands in the n-th column
            // added above it. Reordering, inserting or removing a column means changing the
            // Rows.Add argument list in the same place.
            if (table_name == "XML_T_ALETTA")
            {
                // The list comes from the catalogue singleton, so repeated calls read the same
                // loaded data.
                List<XML_T_ALETTA> alette = XML_T_ALETTE.GetInstance().AletteList;
                // No branch sets dt.PrimaryKey or a Unique flag on ID. Items that share an ID
                // therefore become separate rows, and Rows.Find cannot be used on the result.
                DataColumn pri_key = dt.Columns.Add("ID", typeof(Int32));
                // Keeping a column's DataColumn in a local makes no difference to the table; only
                // the names, types and order given here shape the result.
                DataColumn idplant = dt.Columns.Add("IDPLANT", typeof(Int32));
                dt.Columns.Add("PN_FIN", typeof(string));
                DataColumn geom = dt.Columns.Add("GEOM", typeof(string));
                DataColumn surf = dt.Columns.Add("SURF", typeof(string));
                // OP_02, OP_03 and TY_SP_FIN are Int32 columns, sixth to eighth, so item.OP_02,
                // item.OP_03 and item.TY_SP_FIN must convert to whole numbers.
                DataColumn globular = dt.Columns.Add("OP_02", typeof(int));
                DataColumn op_03 = dt.Columns.Add("OP_03", typeof(int));
                DataColumn ty_spi_fin = dt.Columns.Add("TY_SP_FIN", typeof(int));
                // SP_NASTRO through KG_M2_FIN are doubles in columns nine to twelve, filled by the
                // ninth to twelfth arguments.
                DataColumn sp_nastro = dt.Columns.Add("SP_NASTRO", typeof(double));
                DataColumn pa_na_min = dt.Columns.Add("PA_NA_MN", typeof(double));
                dt.Columns.Add("PA_NA_MX", typeof(double));
                DataColumn kg_m2 = dt.Columns.Add("KG_M2_FIN", typeof(double));
                // DESCRIZIONE and Description are two separate columns, thirteenth and fourteenth,
                // each filled from its own property of the same item.
                DataColumn e = dt.Columns.Add("DESCRIZIONE", typeof(String));
                DataColumn i = dt.Columns.Add("Description", typeof(String));
                dt.Columns.Add("DM_LAR_NAS", typeof(double));
                dt.Columns.Add("NU_RA_NAS", typeof(double));
                dt.Columns.Add("TY_NR_CONT", typeof(String));
                dt.Columns.Add("MTL_ST_FIN", typeof(String));
                // EXTRA_COL has no counterpart in the item. The nineteenth argument is always the
                // literal null, so this column holds DBNull in every row.
                dt.Columns.Add("EXTRA_COL", typeof(String));
                // TH_ACON is the twentieth and last column. Trace: after MTL_ST_FIN (18) and the
                // null for EXTRA_COL (19), item.TH_ACON arrives as argument 20 and lands here.
                DataColumn th_acon = dt.Columns.Add("TH_ACON", typeof(double));

                // An empty catalogue list leaves the table with its full column set and zero rows.
                foreach (XML_T_ALETTA item in alette)
                {
                    // Each value is converted to its column's declared type as the row is added. A
                    // value that cannot be converted makes Rows.Add throw, and no table is
                    // returned. A null value gives the column's default, which is DBNull here
                    // because no column sets a DefaultValue.
                    DataRow row = dt.Rows.Add(item.ID,
                        item.IDPLANT,
                        item.PN_FIN,
                        item.GEOM,
                        item.SURF,
                        item.OP_02,
                        item.OP_03,
                        item.TY_SP_FIN,
                        item.SP_NASTRO,
                        item.PA_NA_MN,
                        item.PA_NA_MX,
                        item.KG_M2_FIN,
                        item.DESCRIZIONE,
                        item.Description,
                        item.DM_LAR_NAS,
                        item.NU_RA_NAS,
                        item.TY_NR_CONT,
                        item.MTL_ST_FIN,
                        null,
                        item.TH_ACON);
                }
            }
            else if (table_name == "XML_T_DISTRIBUZIONE")
            {
                // Refrigerant distributors: fourteen columns, each filled positionally from one
                // item.
                List<XML_T_DISTRIBUZIONE> Distribuzioni = XML_T_DISTRIBUZIONI.GetInstance().DistribuzioniList;
                // ID is the first column, as in the fin table, so the positional argument list
                // again begins with item.ID.
                dt.Columns.Add("ID", typeof(Int32));
                DataColumn idplant = dt.Columns.Add("IDPLANT", typeof(Int32));
                dt.Columns.Add("BODY", typeof(string));
                dt.Columns.Add("CAPILLARY", typeof(string));
                // DM_AT_DIST is a text column even though the DM_* columns after it are doubles;
                // the fifth argument fills it.
                DataColumn dm_at_dist = dt.Columns.Add("DM_AT_DIST", typeof(string));
                // DM_DMX_DIST through DM_L_JT_DIST are five doubles in columns six to ten, filled
                // by arguments six to ten.
                DataColumn dm_dmx_dist = dt.Columns.Add("DM_DMX_DIST", typeof(double));
                dt.Columns.Add("DM_D_AT_DIST", typeof(double));
                DataColumn dm_d_dist = dt.Columns.Add("DM_D_DIST", typeof(double));
                DataColumn dm_l_dist = dt.Columns.Add("DM_L_DIST", typeof(double));
                DataColumn dm_l_jt_dist = dt.Columns.Add("DM_L_JT_DIST", typeof(double));
                // KG_DIST is the eleventh column and NV the twelfth; both are doubles.
                DataColumn kg_dist = dt.Columns.Add("KG_DIST", typeof(double));
                DataColumn nv = dt.Columns.Add("NV", typeof(double));
                // OP_66 and OP_67, the thirteenth and fourteenth columns, are Int32, so Op66Code
                // and Op67Code must convert to whole numbers when the row is added.
                DataColumn op_66 = dt.Columns.Add("OP_66", typeof(int));
                dt.Columns.Add("OP_67", typeof(int));



                // Several properties are named differently from their columns (NetValue goes into
                // NV, Op66Code into OP_66, Op67Code into OP_67). Only their position in the
                // argument list ties them to a column.
                foreach (XML_T_DISTRIBUZIONE item in Distribuzioni)
                {
                    // Fourteen arguments fill fourteen columns. Rows.Add throws when given more
                    // values than columns; with fewer, the trailing columns keep their default,
                    // DBNull here, and no error is raised.
                    DataRow row = dt.Rows.Add(item.ID,
                        item.IDPLANT,
                        item.BODY,
                        item.CAPILLARY,
                        item.DM_AT_DIST,
                        item.DM_DMX_DIST,
                        item.DM_D_AT_DIST,
                        item.DM_D_DIST,
                        item.DM_L_DIST,
                        item.DM_L_JT_DIST,
                        item.KG_DIST,
                        item.NetValue,
                        item.Op66Code,
                        item.Op67Code);
                }
            }
            else if (table_name == "XML_T_FAN")
            {
                // Fans: an ID, a description, five coefficients K0 to K4 and a flow range Q_MIN to
                // Q_MAX.
                List<XML_T_FAN> fans = XML_T_FANS.GetInstance().Fan_List;
                // The fan table begins with ID and DESCRIPTION, so the five coefficients occupy
                // columns three to seven.
                dt.Columns.Add("ID", typeof(Int32));
                DataColumn description = dt.Columns.Add("DESCRIPTION", typeof(String));
                DataColumn k0 = dt.Columns.Add("K0", typeof(Double));
                DataColumn k1 = dt.Columns.Add("K1", typeof(Double));
                DataColumn k2 = dt.Columns.Add("K2", typeof(Double));
                DataColumn k3 = dt.Columns.Add("K3", typeof(Double));
                DataColumn k4 = dt.Columns.Add("K4", typeof(Double));
                // Q_MIN and Q_MAX are the eighth and ninth columns. The table stores them as given
                // and does not check that Q_MIN is at most Q_MAX.
                dt.Columns.Add("Q_MIN", typeof(Double));
                dt.Columns.Add("Q_MAX", typeof(Double));


                // Coefficient0 to Coefficient4 fill K0 to K4 in that order. Swapping two arguments
                // would silently exchange coefficients, because every one of them is a double.
                foreach (XML_T_FAN item in fans)
                {
                    // Nine arguments fill nine columns. For example, Coefficient4 is the seventh
                    // argument and lands in K4, the seventh column, and Q_MAX closes the list as
                    // the ninth.
                    DataRow row = dt.Rows.Add(item.ID,
                        item.DESCRIPTION,
                        item.Coefficient0,
                        item.Coefficient1,
                        item.Coefficient2,
                        item.Coefficient3,
                        item.Coefficient4,
                        item.Q_MIN,
                        item.Q_MAX);
                }

            }
            else if (table_name == "XML_T_FINSPACE")
            {
                // Fin spacings: ID, the displayed value as text, a unit id and the numeric value.
                // IDPLANT is the last column here, unlike the other catalogues that have one.
                List<XML_T_FINSPACE> finspaces = XML_T_FINSSPACE.GetInstance().FinsSpaceList;
                // ID comes first here, as in most of the catalogues built by this method.
                DataColumn id = dt.Columns.Add("ID", typeof(Int32));
                // Val stores the displayed spacing as text, separately from VALORE_REALE, and
                // nothing here checks that the two agree.
                dt.Columns.Add("Val", typeof(String));
                // IDUM and IDPLANT are Int32 columns, third and fifth, so item.IDUM and
                // item.IDPLANT must convert to whole numbers.
                DataColumn idum = dt.Columns.Add("IDUM", typeof(Int32));
                DataColumn valore_reale = dt.Columns.Add("VALORE_REALE", typeof(Double));
                dt.Columns.Add("IDPLANT", typeof(Int32));

                // Rows are appended in the order the catalogue list yields its items, and no sort
                // is applied, so row order in every table follows list order.
                foreach (XML_T_FINSPACE item in finspaces)
                {
                    // Five arguments in column order. item.IDPLANT comes last so that it lands in
                    // the IDPLANT column added last above.
                    DataRow row = dt.Rows.Add(item.ID,
                        item.Val,
                        item.IDUM,
                        item.VALORE_REALE,
                        item.IDPLANT);
                }

            }

            else if (table_name == "XML_T_FLUID_TYPE")
            {
                // Fluid types: three columns only.
                List<XML_T_FLUID_TYPE> fluidTypes = XML_T_FLUID_TYPES.GetInstance().FluidsTypeList;
                // ID and ILIQ are both Int32, in the first and second columns.
                DataColumn id = dt.Columns.Add("ID", typeof(Int32));
                DataColumn iliq = dt.Columns.Add("ILIQ", typeof(Int32));
                // FLUID_TYPE_CODE is the third column and the only text column.
                dt.Columns.Add("FLUID_TYPE_CODE", typeof(String));
                // Every item in FluidsTypeList becomes one row, with no filtering or skipping.
                foreach (XML_T_FLUID_TYPE item in fluidTypes)
                {
                    // Three arguments fill three columns; item.FLUID_TYPE_CODE must come third to
                    // reach the text column.
                    DataRow row = dt.Rows.Add(item.ID,
                        item.ILIQ,
                        item.FLUID_TYPE_CODE);
                }

            }
            else if (table_name == "XML_T_FREON")
            {
                // Refrigerants: twenty-eight columns, nearly all doubles. A shifted argument would
                // therefore usually convert without error and go unnoticed.
                List<XML_T_FREON> freons = XML_T_FREON_REFRIG.GetInstance().Freon_RefrigList;
                // ID is first, RM second as a double and DESCR third, so a refrigerant's name sits
                // in the third column, not the second.
                DataColumn id = dt.Columns.Add("ID", typeof(Int32));
                DataColumn rm = dt.Columns.Add("RM", typeof(Double));
                DataColumn descr = dt.Columns.Add("DESCR", typeof(String));
                // PS_EV, PS_CD and PS_HP are three consecutive doubles in columns four to six.
                dt.Columns.Add("PS_EV", typeof(Double));
                DataColumn ps_cd = dt.Columns.Add("PS_CD", typeof(Double));
                DataColumn ps_hp = dt.Columns.Add("PS_HP", typeof(Double));
                dt.Columns.Add("DPR_OK", typeof(Double));
                // IMIX is the eighth column and Int32, the only integer column besides ID and
                // PED_GROUP, so item.IMIX must convert to a whole number.
                dt.Columns.Add("IMIX", typeof(Int32));
                DataColumn coeff_ct = dt.Columns.Add("COEFF_CT", typeof(Double));
                DataColumn g_cd = dt.Columns.Add("G_CD", typeof(Double));
                DataColumn g_ev = dt.Columns.Add("G_EV", typeof(Double));
                DataColumn dpr_min = dt.Columns.Add("DPR_MIN", typeof(Double));
                // KCR_CD_HG through KCR_EV_EV take columns thirteen to sixteen, and KPR_CD_HG
                // through KPR_EV_EV take columns seventeen to twenty.
                DataColumn kcr_cd_hg = dt.Columns.Add("KCR_CD_HG", typeof(Double));
                DataColumn kcr_cd_cd = dt.Columns.Add("KCR_CD_CD", typeof(Double));
                DataColumn kcr_ev_sh = dt.Columns.Add("KCR_EV_SH", typeof(Double));
                DataColumn kcr_ev_ev = dt.Columns.Add("KCR_EV_EV", typeof(Double));
                DataColumn kpr_cd_hg = dt.Columns.Add("KPR_CD_HG", typeof(Double));
                DataColumn kpr_cd_cd = dt.Columns.Add("KPR_CD_CD", typeof(Double));
                DataColumn kpr_ev_sh = dt.Columns.Add("KPR_EV_SH", typeof(Double));
                DataColumn kpr_ev_ev = dt.Columns.Add("KPR_EV_EV", typeof(Double));
                // DPS_HG, DPS_SG and RDP_C are doubles in columns twenty-one to twenty-three.
                DataColumn dps_hg = dt.Columns.Add("DPS_HG", typeof(Double));
                DataColumn dps_sg = dt.Columns.Add("DPS_SG", typeof(Double));
                DataColumn rdp_c = dt.Columns.Add("RDP_C", typeof(Double));
                // VMAX_HG, VMAX_LQ and VMAX_SG are doubles in columns twenty-four to twenty-six.
                DataColumn vmax_hg = dt.Columns.Add("VMAX_HG", typeof(Double));
                DataColumn vmax_lq = dt.Columns.Add("VMAX_LQ", typeof(Double));
                DataColumn vmax_sg = dt.Columns.Add("VMAX_SG", typeof(Double));
                // PED_GROUP is the twenty-seventh column and Int32.
                DataColumn ped_group = dt.Columns.Add("PED_GROUP", typeof(Int32));
                // DPR_NOZZLE is the twenty-eighth and last column.
                DataColumn dpr_nozzle = dt.Columns.Add("DPR_NOZZLE", typeof(Double));


                // The argument order must follow the column order from ID through DPR_NOZZLE
                // exactly. The KCR_* and KPR_* groups, in particular, must keep their CD_HG,
                // CD_CD, EV_SH, EV_EV sequence.
                foreach (XML_T_FREON item in freons)
                {
                    // Trace: item.ID, item.RM and item.DESCR fill the first three columns.
                    // item.IMIX is the eighth argument and meets the Int32 IMIX column, and
                    // item.DPR_NOZZLE, the twenty-eighth, closes the row.
                    DataRow row = dt.Rows.Add(item.ID,
                        item.RM,
                        item.DESCR,
                        item.PS_EV,
                        item.PS_CD,
                        item.PS_HP,
                        item.DPR_OK,
                        item.IMIX,
                        item.COEFF_CT,
                        item.G_CD,
                        item.G_EV,
                        item.DPR_MIN,
                        item.KCR_CD_HG,
                        item.KCR_CD_CD,
                        item.KCR_EV_SH,
                        item.KCR_EV_EV,
                        item.KPR_CD_HG,
                        item.KPR_CD_CD,
                        item.KPR_EV_SH,
                        item.KPR_EV_EV,
                        item.DPS_HG,
                        item.DPS_SG,
                        item.RDP_C,
                        item.VMAX_HG,
                        item.VMAX_LQ,
                        item.VMAX_SG,
                        item.PED_GROUP,
                        item.DPR_NOZZLE);
                }

            }
            else if (table_name == "XML_GEOMETRY")
            {
                // Geometries: the catalogue singleton class is XML_T_GEOMETRIES, while the item
                // type and the name matched are XML_GEOMETRY. Callers must pass "XML_GEOMETRY",
                // not "XML_T_GEOMETRY".
                List<XML_GEOMETRY> gevttries = XML_T_GEOMETRIES.GetInstance().GeometriesList;
                // ID opens the geometry table, followed by GEOM and SURF as text in columns two
                // and three.
                DataColumn id = dt.Columns.Add("ID", typeof(Int32));
                // GEOM and SURF are also column names in the fin and press tables. Each table is
                // built separately, and no DataRelation links them.
                DataColumn geom = dt.Columns.Add("GEOM", typeof(String));
                DataColumn surf = dt.Columns.Add("SURF", typeof(String));
                // OTTIM is the fourth column and holds text; SURF_ST follows as the fifth.
                dt.Columns.Add("OTTIM", typeof(String));
                // SURF_ST is the only Boolean column across all catalogues. Its value is converted
                // to bool when the row is added.
                dt.Columns.Add("SURF_ST", typeof(Boolean));
                // COIL_USE is the sixth column and holds text. The same name appears in the
                // tube-processing, expansion and tube tables.
                dt.Columns.Add("COIL_USE", typeof(String));
                // DM_DIA_TB, DM_PAS_TU and DM_PAS_RA are doubles in columns seven to nine.
                dt.Columns.Add("DM_DIA_TB", typeof(Double));
                dt.Columns.Add("DM_PAS_TU", typeof(Double));
                dt.Columns.Add("DM_PAS_RA", typeof(Double));
                // PA_NA_MN and PA_NA_MX, columns ten and eleven, share their names with the fin
                // table's columns, which also sit tenth and eleventh there.
                dt.Columns.Add("PA_NA_MN", typeof(Double));
                dt.Columns.Add("PA_NA_MX", typeof(Double));
                // PN_TU_NIP is text in column twelve, between double columns.
                dt.Columns.Add("PN_TU_NIP", typeof(String));
                dt.Columns.Add("DM_LG_NIP", typeof(Double));
                dt.Columns.Add("DM_X_NIP_SP", typeof(Double));
                dt.Columns.Add("DM_X_RIF_SP", typeof(Double));
                dt.Columns.Add("DM_X_RB_ST", typeof(Double));
                dt.Columns.Add("DM_X_RB_PT", typeof(Double));
                // PN_RB_ST, PN_RB_PT and PN_RB_SP are text columns eighteen to twenty.
                dt.Columns.Add("PN_RB_ST", typeof(String));
                dt.Columns.Add("PN_RB_PT", typeof(String));
                dt.Columns.Add("PN_RB_SP", typeof(String));
                // SVI_RB_ST and SVI_RB_PT are doubles in columns twenty-one and twenty-two.
                dt.Columns.Add("SVI_RB_ST", typeof(Double));
                dt.Columns.Add("SVI_RB_PT", typeof(Double));
                dt.Columns.Add("PN_LFT_LUG", typeof(String));
                dt.Columns.Add("PN_C1R", typeof(String));
                // K_DPA is the twenty-fifth column, a double, placed after the two text columns
                // PN_LFT_LUG and PN_C1R.
                dt.Columns.Add("K_DPA", typeof(Double));
                // TB_LAYOUT is text in column twenty-six.
                DataColumn tb_layout = dt.Columns.Add("TB_LAYOUT", typeof(String));
                // MA_PR_NTMX is the last column. The press table has a column with the same name,
                // sixteenth there.
                dt.Columns.Add("MA_PR_NTMX", typeof(Double));

                // Twenty-seven values go into twenty-seven columns, in the order declared above.
                foreach (XML_GEOMETRY item in gevttries)
                {
                    // Trace: item.SURF_ST is the fifth argument and lands in the Boolean SURF_ST
                    // column. item.K_DPA is the twenty-fifth argument and item.MA_PR_NTMX the
                    // twenty-seventh.
                    DataRow row = dt.Rows.Add(item.ID,
                        item.GEOM,
                        item.SURF,
                        item.OTTIM,
                        item.SURF_ST,
                        item.COIL_USE,
                        item.DM_DIA_TB,
                        item.DM_PAS_TU,
                        item.DM_PAS_RA,
                        item.PA_NA_MN,
                        item.PA_NA_MX,
                        item.PN_TU_NIP,
                        item.DM_LG_NIP,
                        item.DM_X_NIP_SP,
                        item.DM_X_RIF_SP,
                        item.DM_X_RB_ST,
                        item.DM_X_RB_PT,
                        item.PN_RB_ST,
                        item.PN_RB_PT,
                        item.PN_RB_SP,
                        item.SVI_RB_ST,
                        item.SVI_RB_PT,
                        item.PN_LFT_LUG,
                        item.PN_C1R,
                        item.K_DPA,
                        item.TB_LAYOUT,
                        item.MA_PR_NTMX);
                }
            }
            else if (table_name == "XML_T_LAV_TUBO")
            {
                // Tube processing: thirty-one columns. MA_TU_VIE is the only integer among them;
                // the rest are text or doubles.
                List<XML_T_LAV_TUBO> lav_Tubi = XML_T_LAV_TUBI.GetInstance().LavTubiList;
                // ID comes first, then DESCRIZIONE, GEOM and COIL_USE as text in columns two to
                // four.
                DataColumn id = dt.Columns.Add("ID", typeof(Int32));
                dt.Columns.Add("DESCRIZIONE", typeof(string));
                DataColumn geom = dt.Columns.Add("GEOM", typeof(string));
                DataColumn coil_use = dt.Columns.Add("COIL_USE", typeof(string));
                // MA_TU_TB_MT through MA_TUBI are four text columns, five to eight.
                DataColumn ma_tu_tb_mt = dt.Columns.Add("MA_TU_TB_MT", typeof(string));
                DataColumn ma_hp_st = dt.Columns.Add("MA_HP_ST", typeof(string));
                DataColumn ma_hp_pt = dt.Columns.Add("MA_HP_PT", typeof(string));
                DataColumn ma_tubi = dt.Columns.Add("MA_TUBI", typeof(string));
                // DM_FL_MIN and DM_FL_MAX are doubles in columns nine and ten. The table does not
                // check that the minimum is at most the maximum.
                DataColumn dm_fl_min = dt.Columns.Add("DM_FL_MIN", typeof(Double));
                DataColumn dm_fl_max = dt.Columns.Add("DM_FL_MAX", typeof(Double));
                // MA_TU_PY and MA_TU_TB_SP are text in columns eleven and twelve, and CTC is a
                // double in column thirteen.
                DataColumn ma_tu_py = dt.Columns.Add("MA_TU_PY", typeof(string));
                DataColumn ma_tu_tb_sp = dt.Columns.Add("MA_TU_TB_SP", typeof(string));
                DataColumn ctc = dt.Columns.Add("CTC", typeof(Double));
                // BICCH_YN is text in column fourteen, separate from BICCHIERE_MM, the double in
                // column seventeen.
                DataColumn bicch_yn = dt.Columns.Add("BICCH_YN", typeof(string));
                // MA_TU_VIE is column fifteen; item.MA_TU_VIE is the fifteenth argument and must
                // convert to Int32.
                DataColumn ma_tu_vie = dt.Columns.Add("MA_TU_VIE", typeof(int));
                DataColumn ma_tu_sca = dt.Columns.Add("MA_TU_SCA", typeof(Double));
                DataColumn bicchiere_mm = dt.Columns.Add("BICCHIERE_MM", typeof(Double));
                // The six T_TU_* timing columns run from eighteen to twenty-three, in the order
                // AVANZ, TAGLIO, BICCH, PIEGA, ESTRAZ, SCAR.
                DataColumn t_tu_avanz = dt.Columns.Add("T_TU_AVANZ", typeof(Double));
                DataColumn t_tu_taglio = dt.Columns.Add("T_TU_TAGLIO", typeof(Double));
                DataColumn t_tu_bicch = dt.Columns.Add("T_TU_BICCH", typeof(Double));
                DataColumn t_tu_piega = dt.Columns.Add("T_TU_PIEGA", typeof(Double));
                DataColumn t_tu_estraz = dt.Columns.Add("T_TU_ESTRAZ", typeof(Double));
                DataColumn t_tu_scar = dt.Columns.Add("T_TU_SCAR", typeof(Double));
                // SETUP_COEFF is column twenty-four, followed by the three T_TU_PM_* doubles in
                // columns twenty-five to twenty-seven.
                DataColumn setup_coeff = dt.Columns.Add("SETUP_COEFF", typeof(Double));
                DataColumn t_tu_pm_setup = dt.Columns.Add("T_TU_PM_SETUP", typeof(Double));
                DataColumn t_tu_pm_arm = dt.Columns.Add("T_TU_PM_ARM", typeof(Double));
                DataColumn t_tu_pm_coil = dt.Columns.Add("T_TU_PM_COIL", typeof(Double));
                // K_TU_OP and K_TU are doubles in columns twenty-eight and twenty-nine.
                DataColumn k_tu_op = dt.Columns.Add("K_TU_OP", typeof(Double));
                DataColumn k_tu = dt.Columns.Add("K_TU", typeof(Double));
                // FLAG_UT and X_SERIAL_NUMBER close the table as text columns thirty and
                // thirty-one.
                DataColumn flag_ut = dt.Columns.Add("FLAG_UT", typeof(string));
                DataColumn x_serial_number = dt.Columns.Add("X_SERIAL_NUMBER", typeof(string));

                // The T_TU_* time values are all doubles, so their relative order is held only by
                // the argument list matching the column list.
                foreach (XML_T_LAV_TUBO item in lav_Tubi)
                {
                    // Thirty-one arguments. For example, item.SETUP_COEFF is the twenty-fourth and
                    // lands in SETUP_COEFF, and item.X_SERIAL_NUMBER, the thirty-first, closes the
                    // row.
                    DataRow row = dt.Rows.Add(item.ID,
                        item.DESCRIZIONE,
                        item.GEOM,
                        item.COIL_USE,
                        item.MA_TU_TB_MT,
                        item.MA_HP_ST,
                        item.MA_HP_PT,
                        item.MA_TUBI,
                        item.DM_FL_MIN,
                        item.DM_FL_MAX,
                        item.MA_TU_PY,
                        item.MA_TU_TB_SP,
                        item.CTC,
                        item.BICCH_YN,
                        item.MA_TU_VIE,
                        item.MA_TU_SCA,
                        item.BICCHIERE_MM,
                        item.T_TU_AVANZ,
                        item.T_TU_TAGLIO,
                        item.T_TU_BICCH,
                        item.T_TU_PIEGA,
                        item.T_TU_ESTRAZ,
                        item.T_TU_SCAR,
                        item.SETUP_COEFF,
                        item.T_TU_PM_SETUP,
                        item.T_TU_PM_ARM,
                        item.T_TU_PM_COIL,
                        item.K_TU_OP,
                        item.K_TU,
                        item.FLAG_UT,
                        item.X_SERIAL_NUMBER);

                }
            }
            else if (table_name == "XML_T_MANDRINATURA")
            {
                // Tube expansion: fifty-four columns. The name matched is "XML_T_MANDRINATURA" and
                // the singleton is XML_T_MANDRINATURE.
                List<XML_T_MANDRINATURA> mandrinature = XML_T_MANDRINATURE.GetInstance().MandrinatureList;
                // ID comes first and DESCRIZIONE second, as in the tube-processing table.
                DataColumn id = dt.Columns.Add("ID", typeof(Int32));
                dt.Columns.Add("DESCRIZIONE", typeof(string));
                // MA_EX_TY sits third, ahead of GEOM and COIL_USE. Those two therefore fall to
                // columns four and five here, not three and four as in the tube-processing table.
                DataColumn ma_ex_ty = dt.Columns.Add("MA_EX_TY", typeof(int));
                dt.Columns.Add("GEOM", typeof(string));
                dt.Columns.Add("COIL_USE", typeof(string));
                // MA_EX_HP is text in column six. MA_EX_COP through MA_EX_RPC, which follow, are
                // eleven doubles in columns seven to seventeen.
                DataColumn ma_ex_hp = dt.Columns.Add("MA_EX_HP", typeof(string));
                DataColumn ma_ex_cop = dt.Columns.Add("MA_EX_COP", typeof(double));
                DataColumn ma_ex_mnr = dt.Columns.Add("MA_EX_MNR", typeof(double));
                DataColumn ma_ex_mxr = dt.Columns.Add("MA_EX_MXR", typeof(double));
                DataColumn ma_ex_mnl = dt.Columns.Add("MA_EX_MNL", typeof(double));
                DataColumn ma_ex_mxl = dt.Columns.Add("MA_EX_MXL", typeof(double));
                DataColumn ma_ex_mxt = dt.Columns.Add("MA_EX_MXT", typeof(double));
                DataColumn ma_ex_mxk = dt.Columns.Add("MA_EX_MXK", typeof(double));
                DataColumn ma_ex_pty = dt.Columns.Add("MA_EX_PTY", typeof(double));
                DataColumn ma_ex_skg = dt.Columns.Add("MA_EX_SKG", typeof(double));
                DataColumn ma_ex_tpc = dt.Columns.Add("MA_EX_TPC", typeof(double));
                DataColumn ma_ex_rpc = dt.Columns.Add("MA_EX_RPC", typeof(double));
                // Columns from here to X_REFERENCE are added without keeping a reference to them,
                // and they still count for the positional mapping in Rows.Add.
                dt.Columns.Add("T_EX_EXP", typeof(double));
                // With T_EX_EXP at eighteen, T_EX_RIT is nineteenth and T_EX_PM1 to T_EX_PM8 take
                // columns twenty to twenty-seven.
                dt.Columns.Add("T_EX_RIT", typeof(double));
                dt.Columns.Add("T_EX_PM1", typeof(double));
                dt.Columns.Add("T_EX_PM2", typeof(double));
                dt.Columns.Add("T_EX_PM3", typeof(double));
                dt.Columns.Add("T_EX_PM4", typeof(double));
                dt.Columns.Add("T_EX_PM5", typeof(double));
                dt.Columns.Add("T_EX_PM6", typeof(double));
                dt.Columns.Add("T_EX_PM7", typeof(double));
                dt.Columns.Add("T_EX_PM8", typeof(double));
                // T_EX_HANDL through T_EX_MO_VE are seven doubles in columns twenty-eight to
                // thirty-four, and K_EX_OP is thirty-fifth.
                dt.Columns.Add("T_EX_HANDL", typeof(double));
                dt.Columns.Add("T_EX_CTRL", typeof(double));
                dt.Columns.Add("T_EX_BLT", typeof(double));
                dt.Columns.Add("T_EX_BICCH", typeof(double));
                dt.Columns.Add("T_EX_POSZ", typeof(double));
                dt.Columns.Add("T_EX_MO_OR", typeof(double));
                dt.Columns.Add("T_EX_MO_VE", typeof(double));
                dt.Columns.Add("K_EX_OP", typeof(double));
                // The MA_EX_RA to MA_EX_BP and MA_BZ_RA to MA_BZ_BP groups fill columns thirty-six
                // to forty-three, both in RA, RP, BA, BP order.
                dt.Columns.Add("MA_EX_RA", typeof(double));
                dt.Columns.Add("MA_EX_RP", typeof(double));
                dt.Columns.Add("MA_EX_BA", typeof(double));
                dt.Columns.Add("MA_EX_BP", typeof(double));
                dt.Columns.Add("MA_BZ_RA", typeof(double));
                dt.Columns.Add("MA_BZ_RP", typeof(double));
                dt.Columns.Add("MA_BZ_BA", typeof(double));
                dt.Columns.Add("MA_BZ_BP", typeof(double));
                // K_EX is column forty-four, followed by the text columns MA_EX_TB_MT and
                // MA_EX_TB_SP in forty-five and forty-six.
                dt.Columns.Add("K_EX", typeof(double));
                dt.Columns.Add("MA_EX_TB_MT", typeof(string));
                dt.Columns.Add("MA_EX_TB_SP", typeof(string));
                // DM_PG_HP_PT to DM_PG_TB_ST are doubles in columns forty-seven to fifty.
                dt.Columns.Add("DM_PG_HP_PT", typeof(double));
                dt.Columns.Add("DM_PG_HP_ST", typeof(double));
                dt.Columns.Add("DM_PG_TB_PT", typeof(double));
                dt.Columns.Add("DM_PG_TB_ST", typeof(double));
                // MA_EX_MN_TRM and MA_EX_PCT_TRM sit at columns fifty-one and fifty-two.
                dt.Columns.Add("MA_EX_MN_TRM", typeof(int));
                dt.Columns.Add("MA_EX_PCT_TRM", typeof(int));
                // FLAG_UT and X_REFERENCE close the table as text columns fifty-three and
                // fifty-four.
                dt.Columns.Add("FLAG_UT", typeof(string));
                dt.Columns.Add("X_REFERENCE", typeof(string));

                // The argument list must match the column list one for one, from ID to
                // X_REFERENCE. MA_EX_TY, MA_EX_MN_TRM and MA_EX_PCT_TRM are the integer columns.
                foreach (XML_T_MANDRINATURA item in mandrinature)
                {
                    // Trace: item.MA_EX_TY is the third argument and meets the Int32 MA_EX_TY
                    // column, item.T_EX_EXP is the eighteenth, and item.X_REFERENCE is the
                    // fifty-fourth and last.
                    DataRow row = dt.Rows.Add(item.ID,
                        item.DESCRIZIONE,
                        item.MA_EX_TY,
                        item.GEOM,
                        item.COIL_USE,
                        item.MA_EX_HP,
                        item.MA_EX_COP,
                        item.MA_EX_MNR,
                        item.MA_EX_MXR,
                        item.MA_EX_MNL,
                        item.MA_EX_MXL,
                        item.MA_EX_MXT,
                        item.MA_EX_MXK,
                        item.MA_EX_PTY,
                        item.MA_EX_SKG,
                        item.MA_EX_TPC,
                        item.MA_EX_RPC,
                        item.T_EX_EXP,
                        item.T_EX_RIT,
                        item.T_EX_PM1,
                        item.T_EX_PM2,
                        item.T_EX_PM3,
                        item.T_EX_PM4,
                        item.T_EX_PM5,
                        item.T_EX_PM6,
                        item.T_EX_PM7,
                        item.T_EX_PM8,
                        item.T_EX_HANDL,
                        item.T_EX_CTRL,
                        item.T_EX_BLT,
                        item.T_EX_BICCH,
                        item.T_EX_POSZ,
                        item.T_EX_MO_OR,
                        item.T_EX_MO_VE,
                        item.K_EX_OP,
                        item.MA_EX_RA,
                        item.MA_EX_RP,
                        item.MA_EX_BA,
                        item.MA_EX_BP,
                        item.MA_BZ_RA,
                        item.MA_BZ_RP,
                        item.MA_BZ_BA,
                        item.MA_BZ_BP,
                        item.K_EX,
                        item.MA_EX_TB_MT,
                        item.MA_EX_TB_SP,
                        item.DM_PG_HP_PT,
                        item.DM_PG_HP_ST,
                        item.DM_PG_TB_PT,
                        item.DM_PG_TB_ST,
                        item.MA_EX_MN_TRM,
                        item.MA_EX_PCT_TRM,
                        item.FLAG_UT,
                        item.X_REFERENCE);
                }
            }
            else if (table_name == "XML_T_NOZZLE")
            {
                // Nozzles: this table starts with BODY, and ID is the fifth column. Code that
                // reads the columns by index must not assume ID comes first here.
                List<XML_T_NOZZLE> nozzles = XML_T_NOZZLES.GetInstance().NozzleList;

                // BODY is text in the first column; the distributor table also has a BODY column,
                // third there.
                DataColumn body = dt.Columns.Add("BODY", typeof(string));
                // D_ORIFICE, D_SEDE and H_NOZZLE are doubles in columns two to four.
                DataColumn d_orifice = dt.Columns.Add("D_ORIFICE", typeof(Double));
                dt.Columns.Add("D_SEDE", typeof(Double));
                DataColumn h_nozzle = dt.Columns.Add("H_NOZZLE", typeof(Double));
                DataColumn id = dt.Columns.Add("ID", typeof(Int32));
                // NOZZLE_SIZE and NOZZLE_TYPE are text, sixth and seventh, so sorting or filtering
                // this table by size compares strings, not numbers.
                DataColumn nozzle_size = dt.Columns.Add("NOZZLE_SIZE", typeof(string));
                DataColumn nozzle_type = dt.Columns.Add("NOZZLE_TYPE", typeof(string));

                // The arguments follow the nozzle column order (BODY first, ID fifth), not the
                // ID-first order used by most other catalogues.
                foreach (XML_T_NOZZLE item in nozzles)
                {
                    // Seven arguments. item.ID is the fifth and meets the Int32 ID column, while
                    // item.BODY, the first, fills the text BODY column.
                    DataRow row = dt.Rows.Add(item.BODY,
                        item.D_ORIFICE,
                        item.D_SEDE,
                        item.H_NOZZLE,
                        item.ID,
                        item.NOZZLE_SIZE,
                        item.NOZZLE_TYPE);
                }

            }
            else if (table_name == "XML_T_PRESSA")
            {
                // Presses: forty-seven columns, starting with four description texts. ID is the
                // sixth column and IDGEOM the seventh.
                List<XML_T_PRESSA> presse = XML_T_PRESSE.GetInstance().PresseList;
                // The four DESCR_* text columns and DIE fill columns one to five, so ID is reached
                // only at the sixth argument.
                DataColumn descr_Line = dt.Columns.Add("DESCR_LINE", typeof(String));
                DataColumn descr_press = dt.Columns.Add("DESCR_PRESS", typeof(String));
                DataColumn descr_suct = dt.Columns.Add("DESCR_SUCT", typeof(String));
                DataColumn descr_uncoil = dt.Columns.Add("DESCR_UNCOIL", typeof(String));
                DataColumn die = dt.Columns.Add("DIE", typeof(String));
                DataColumn id = dt.Columns.Add("ID", typeof(Int32));
                // IDGEOM is Int32 in column seven, followed by GEOM and SURF as text in columns
                // eight and nine.
                DataColumn idgeom = dt.Columns.Add("IDGEOM", typeof(Int32));
                DataColumn geom = dt.Columns.Add("GEOM", typeof(String));
                DataColumn surf = dt.Columns.Add("SURF", typeof(String));
                // PRIORITY is column ten and Int32, and RIPPLED_EDGE is column eleven and holds
                // text.
                DataColumn priority = dt.Columns.Add("PRIORITY", typeof(int));
                DataColumn rippled_edge = dt.Columns.Add("RIPPLED_EDGE", typeof(string));
                // MA_PR_PAMN through PESO_MAX are eleven doubles in columns twelve to twenty-two.
                DataColumn ma_pr_pamn = dt.Columns.Add("MA_PR_PAMN", typeof(double));
                DataColumn ma_pr_pamx = dt.Columns.Add("MA_PR_PAMX", typeof(double));
                DataColumn ma_pr_ntmn = dt.Columns.Add("MA_PR_NTMN", typeof(double));
                // MA_PR_NTMN1 is a column of its own, fifteenth, between MA_PR_NTMN and
                // MA_PR_NTMX.
                DataColumn ma_pr_ntmn1 = dt.Columns.Add("MA_PR_NTMN1", typeof(double));
                DataColumn ma_pr_ntmx = dt.Columns.Add("MA_PR_NTMX", typeof(double));
                DataColumn ma_pr_nr = dt.Columns.Add("MA_PR_NR", typeof(double));
                DataColumn ma_pr_pr = dt.Columns.Add("MA_PR_PR", typeof(double));
                DataColumn ma_pr_spm = dt.Columns.Add("MA_PR_SPM", typeof(double));
                DataColumn ma_pr_dis = dt.Columns.Add("MA_PR_DIS", typeof(double));
                DataColumn ma_pr_sca = dt.Columns.Add("MA_PR_SCA", typeof(double));
                DataColumn peso_max = dt.Columns.Add("PESO_MAX", typeof(double));
                // T_PR_RO_IM, K_PR_OP and K_PR are columns twenty-three to twenty-five.
                DataColumn t_pr_ro_im = dt.Columns.Add("T_PR_RO_IM", typeof(double));
                DataColumn k_pr_op = dt.Columns.Add("K_PR_OP", typeof(double));
                DataColumn k_pr = dt.Columns.Add("K_PR", typeof(double));
                // T_PR_PM1 to T_PR_PM5 are columns twenty-six to thirty, and K_MO is thirty-first.
                DataColumn t_pr_pm1 = dt.Columns.Add("T_PR_PM1", typeof(double));
                DataColumn t_pr_pm2 = dt.Columns.Add("T_PR_PM2", typeof(double));
                DataColumn t_pr_pm3 = dt.Columns.Add("T_PR_PM3", typeof(double));
                DataColumn t_pr_pm4 = dt.Columns.Add("T_PR_PM4", typeof(double));
                DataColumn t_pr_pm5 = dt.Columns.Add("T_PR_PM5", typeof(double));
                DataColumn k_mo = dt.Columns.Add("K_MO", typeof(double));
                // DM_DIA_C, DM_PAS_RA and DM_PAS_TU are columns thirty-two to thirty-four.
                // DM_PAS_RA comes before DM_PAS_TU here, the reverse of the geometry table.
                DataColumn dm_dia_c = dt.Columns.Add("DM_DIA_C", typeof(double));
                DataColumn dm_pas_ra = dt.Columns.Add("DM_PAS_RA", typeof(double));
                DataColumn dm_pas_tu = dt.Columns.Add("DM_PAS_TU", typeof(double));
                // MA_PR_SPMN, MA_PR_SPMX, PD, XF, DM_LH, DM_LP and DM_TETA are doubles in columns
                // thirty-five to forty-one.
                DataColumn ma_pr_spmn = dt.Columns.Add("MA_PR_SPMN", typeof(double));
                DataColumn ma_pr_spmx = dt.Columns.Add("MA_PR_SPMX", typeof(double));
                DataColumn pd = dt.Columns.Add("PD", typeof(double));
                DataColumn xf = dt.Columns.Add("XF", typeof(double));
                DataColumn dm_lh = dt.Columns.Add("DM_LH", typeof(double));
                DataColumn dm_lp = dt.Columns.Add("DM_LP", typeof(double));
                DataColumn dm_teta = dt.Columns.Add("DM_TETA", typeof(double));
                // UNI_GEOM is column forty-two and Int32, so item.UNI_GEOM must convert to a whole
                // number.
                DataColumn uni_geom = dt.Columns.Add("UNI_GEOM", typeof(int));
                // K_DPA_FIN through LIM2_PA are five doubles that close the table at columns
                // forty-three to forty-seven.
                DataColumn k_dpa_fin = dt.Columns.Add("K_DPA_FIN", typeof(double));
                DataColumn k_dpa_wet = dt.Columns.Add("K_DPA_WET", typeof(double));
                DataColumn k_xj_fin = dt.Columns.Add("K_XJ_FIN", typeof(double));
                DataColumn lim1_pa = dt.Columns.Add("LIM1_PA", typeof(double));
                DataColumn lim2_pa = dt.Columns.Add("LIM2_PA", typeof(double));

                // The arguments start with DESCR_LINE to match the press column order. PRIORITY
                // and UNI_GEOM are the integer columns.
                foreach (XML_T_PRESSA item in presse)
                {
                    // Forty-seven arguments. For example, item.PRIORITY is the tenth,
                    // item.UNI_GEOM the forty-second and item.LIM2_PA the last.
                    DataRow row = dt.Rows.Add(item.DESCR_LINE,
                        item.DESCR_PRESS,
                        item.DESCR_SUCT,
                        item.DESCR_UNCOIL,
                        item.DIE,
                        item.ID,
                        item.IDGEOM,
                        item.GEOM,
                        item.SURF,
                        item.PRIORITY,
                        item.RIPPLED_EDGE,
                        item.MA_PR_PAMN,
                        item.MA_PR_PAMX,
                        item.MA_PR_NTMN,
                        item.MA_PR_NTMN1,
                        item.MA_PR_NTMX,
                        item.MA_PR_NR,
                        item.MA_PR_PR,
                        item.MA_PR_SPM,
                        item.MA_PR_DIS,
                        item.MA_PR_SCA,
                        item.PESO_MAX,
                        item.T_PR_RO_IM,
                        item.K_PR_OP,
                        item.K_PR,
                        item.T_PR_PM1,
                        item.T_PR_PM2,
                        item.T_PR_PM3,
                        item.T_PR_PM4,
                        item.T_PR_PM5,
                        item.K_MO,
                        item.DM_DIA_C,
                        item.DM_PAS_RA,
                        item.DM_PAS_TU,
                        item.MA_PR_SPMN,
                        item.MA_PR_SPMX,
                        item.PD,
                        item.XF,
                        item.DM_LH,
                        item.DM_LP,
                        item.DM_TETA,
                        item.UNI_GEOM,
                        item.K_DPA_FIN,
                        item.K_DPA_WET,
                        item.K_XJ_FIN,
                        item.LIM1_PA,
                        item.LIM2_PA);

                }
            }
            else if (table_name == "XML_T_SUDD_CIRCUITO")
            {
                // Circuit splits: the NC property fills the NC column. SPLIT holds text,
                // and SPLIT1 to SPLIT4 hold doubles.
                List<XML_T_SUDD_CIRCUITO> sudd_circuiti = XML_T_SUDD_CIRCUITI.GetInstance().SuddCircuitiList;
                // ID is Int32 in column one, and NC is Int32 in column two.
                DataColumn id = dt.Columns.Add("ID", typeof(Int32));
                DataColumn nc = dt.Columns.Add("NC", typeof(int));
                // SPLIT is text in column three, so the SPLIT1 to SPLIT4 doubles occupy columns
                // four to seven.
                DataColumn split = dt.Columns.Add("SPLIT", typeof(string));
                DataColumn split1 = dt.Columns.Add("SPLIT1", typeof(double));
                DataColumn split2 = dt.Columns.Add("SPLIT2", typeof(double));
                DataColumn split3 = dt.Columns.Add("SPLIT3", typeof(double));
                DataColumn split4 = dt.Columns.Add("SPLIT4", typeof(double));

                // Each item becomes one row, in list order.
                foreach (XML_T_SUDD_CIRCUITO item in sudd_circuiti)
                {
                    // Seven arguments. item.SPLIT must come third to reach the only text column,
                    // and SPLIT1 to SPLIT4 follow in number order.
                    DataRow row = dt.Rows.Add(item.ID,
                        item.NC,
                        item.SPLIT,
                        item.SPLIT1,
                        item.SPLIT2,
                        item.SPLIT3,
                        item.SPLIT4);
                }

            }
            else if (table_name == "XML_TIPO_TUBO")
            {
                // Tube types: three columns. IDGEOMETRY is an Int32 column that the item's
                // IDGEOMETRY value fills.
                List<XML_TIPO_TUBO> tipo_tubi = XML_TIPO_TUBI.GetInstance().TipoTubo;
                // ID is first and Int32; as in the other tables, it is not made a primary key.
                DataColumn pri_key = dt.Columns.Add("ID", typeof(Int32));
                // OP_TUB_SUR is text in column two. The heat-exchange tube table also has an
                // OP_TUB_SUR text column, ninth there.
                DataColumn op_tub_sur = dt.Columns.Add("OP_TUB_SUR", typeof(string));
                // IDGEOMETRY is the third column; no relation to the geometry table's ID is
                // created here.
                DataColumn geometry = dt.Columns.Add("IDGEOMETRY", typeof(Int32));

                // Each item becomes one row, in the order of the TipoTubo list.
                foreach (XML_TIPO_TUBO item in tipo_tubi)
                {
                    // Three arguments fill three columns, in ID, OP_TUB_SUR, IDGEOMETRY order.
                    DataRow row = dt.Rows.Add(item.ID,
                        item.OP_TUB_SUR,
                        item.IDGEOMETRY);

                }
            }
            else if (table_name == "XML_T_TUBO_COLLETT")
            {
                // Header tubes: forty columns. Many properties are named differently from their
                // columns (for example NominalDiameter fills DE_DN_CO and FilmCode fills
                // DE_FIL_CO).
                List<XML_T_TUBO_COLLETT> tubi_coll = XML_T_TUBI_COLLETT.GetInstance().TubiCollList;
                // ID is Int32 and is filled from item.Id; PN_TU_COL and COIL_USE follow as text.
                DataColumn id = dt.Columns.Add("ID", typeof(Int32));
                DataColumn pn_tu_col = dt.Columns.Add("PN_TU_COL", typeof(string));
                DataColumn coil_use = dt.Columns.Add("COIL_USE", typeof(string));
                // DE_DN_CO is a double and DE_FIL_CO holds text, in columns four and five.
                DataColumn de_dn_co = dt.Columns.Add("DE_DN_CO", typeof(double));
                DataColumn de_fil_co = dt.Columns.Add("DE_FIL_CO", typeof(string));
                // OP_HDR_SZ_ID and OP_08 are columns six and seven. M_HD_MTL, a text column, is
                // eighth and is filled by HeadMaterial.
                DataColumn op_hdr_sz_id = dt.Columns.Add("OP_HDR_SZ_ID", typeof(int));
                DataColumn op_08 = dt.Columns.Add("OP_08", typeof(int));
                DataColumn m_hd_mtl = dt.Columns.Add("M_HD_MTL", typeof(string));
                // DM_DIA_C, SP_COLL, KG_ML_COL and OP_PRESS are doubles in columns nine to twelve;
                // DM_DIA_C is filled by CoilDiameter.
                DataColumn dm_dia_c = dt.Columns.Add("DM_DIA_C", typeof(double));
                DataColumn sp_coll = dt.Columns.Add("SP_COLL", typeof(double));
                DataColumn kg_ml_col = dt.Columns.Add("KG_ML_COL", typeof(double));
                DataColumn op_press = dt.Columns.Add("OP_PRESS", typeof(double));
                // DESCRIZIONE is the thirteenth column, text, filled from item.DESCRIZIONE.
                DataColumn descrizione = dt.Columns.Add("DESCRIZIONE", typeof(string));
                // DM_X_SV_AF and DM_X_AF, columns fourteen and fifteen, take ValveAfterDiameter
                // and AfterDiameter in that order.
                DataColumn dm_x_sv_af = dt.Columns.Add("DM_X_SV_AF", typeof(double));
                DataColumn dm_x_af = dt.Columns.Add("DM_X_AF", typeof(double));
                // PN_ATT_FIL through MA_SP_FORM are seven text columns, sixteen to twenty-two. For
                // example, FlangeCode is the eighteenth argument and lands in PN_MAN_FF.
                DataColumn pn_att_fil = dt.Columns.Add("PN_ATT_FIL", typeof(string));
                DataColumn mtl_att_fil = dt.Columns.Add("MTL_ATT_FIL", typeof(string));
                DataColumn pn_man_ff = dt.Columns.Add("PN_MAN_FF", typeof(string));
                DataColumn pn_fl_16 = dt.Columns.Add("PN_FL_16", typeof(string));
                DataColumn pn_vict = dt.Columns.Add("PN_VICT", typeof(string));
                DataColumn pn_disc = dt.Columns.Add("PN_DISC", typeof(string));
                DataColumn ma_sp_form = dt.Columns.Add("MA_SP_FORM", typeof(string));
                // T_HD_LV_BB and T_HD_PM_BB are doubles in columns twenty-three and twenty-four,
                // filled by HeadLevelThickness and HeadPmThickness.
                DataColumn t_hd_lv_bb = dt.Columns.Add("T_HD_LV_BB", typeof(double));
                DataColumn t_hd_pm_bb = dt.Columns.Add("T_HD_PM_BB", typeof(double));
                // DM_SV_FORM is the double in column twenty-five, and MA_45_JT is the text column
                // in twenty-six, filled by Joint45Material.
                DataColumn dm_sv_form = dt.Columns.Add("DM_SV_FORM", typeof(double));
                DataColumn ma_45_jt = dt.Columns.Add("MA_45_JT", typeof(string));
                // GR_LEGA through DDM_NI_BB are six doubles in columns twenty-seven to thirty-two.
                DataColumn gr_lega = dt.Columns.Add("GR_LEGA", typeof(double));
                DataColumn ma_co_sca = dt.Columns.Add("MA_CO_SCA", typeof(double));
                DataColumn dm_gap_3p = dt.Columns.Add("DM_GAP_3P", typeof(double));
                DataColumn dm_mn_fo_bb = dt.Columns.Add("DM_MN_FO_BB", typeof(double));
                DataColumn dm_mn_np_bb = dt.Columns.Add("DM_MN_NP_BB", typeof(double));
                DataColumn ddm_ni_bb = dt.Columns.Add("DDM_NI_BB", typeof(double));
                // M005, M006 and M007 are text columns thirty-three to thirty-five, filled by
                // Note005 to Note007.
                DataColumn m005 = dt.Columns.Add("M005", typeof(string));
                DataColumn m006 = dt.Columns.Add("M006", typeof(string));
                DataColumn m007 = dt.Columns.Add("M007", typeof(string));
                // OP_32 and OP_66 are columns thirty-six and thirty-seven, filled by
                // OperationCode32 and OperationCode66.
                DataColumn op_32 = dt.Columns.Add("OP_32", typeof(int));
                DataColumn op_66 = dt.Columns.Add("OP_66", typeof(int));
                // DESCR_OD and TB_USE close the table as text columns, filled by the last two
                // arguments.
                DataColumn descr_od = dt.Columns.Add("DESCR_OD", typeof(string));
                DataColumn tb_use = dt.Columns.Add("TB_USE", typeof(string));

                // The item uses Id, not ID. Every mapping from property to column here rests only
                // on position; for example HeaderSizeId, the sixth argument, fills OP_HDR_SZ_ID.
                foreach (XML_T_TUBO_COLLETT item in tubi_coll)
                {
                    // Integer columns here are OP_HDR_SZ_ID, OP_08, OP_32 and OP_66. The values
                    // placed in them must convert to Int32, or Rows.Add throws.
                    DataRow row = dt.Rows.Add(item.Id,
                        item.PN_TU_COL,
                        item.COIL_USE,
                        item.NominalDiameter,
                        item.FilmCode,
                        item.HeaderSizeId,
                        item.OperationCode08,
                        item.HeadMaterial,
                        item.CoilDiameter,
                        item.SP_COLL,
                        item.KG_ML_COL,
                        item.OP_PRESS,
                        item.DESCRIZIONE,
                        item.ValveAfterDiameter,
                        item.AfterDiameter,
                        item.FilterAttachCode,
                        item.FilterAttachMaterial,
                        item.FlangeCode,
                        item.Flange16Code,
                        item.PN_VICT,
                        item.PN_DISC,
                        item.MA_SP_FORM,
                        item.HeadLevelThickness,
                        item.HeadPmThickness,
                        item.DM_SV_FORM,
                        item.Joint45Material,
                        item.GR_LEGA,
                        item.ScaleCoefficient,
                        item.DM_GAP_3P,
                        item.MinForeBound,
                        item.MinNextBound,
                        item.NiBound,
                        item.Note005,
                        item.Note006,
                        item.Note007,
                        item.OperationCode32,
                        item.OperationCode66,
                        item.DESCR_OD,
                        item.TB_USE);
                }
            }
            else if (table_name == "XML_T_TUBO_SCAMBIO")
            {
                // Heat-exchange tubes: thirty-four columns. DESCRIZIONE and Description are
                // separate columns, the first tenth and the second fifteenth.
                List<XML_T_TUBO_SCAMBIO> tubi_scambio = XML_T_TUBI_SCAMBIO.GetInstance().TubiScambioList;
                // ID comes first, then PN_TUBO, GEOM and COIL_USE as text in columns two to four.
                DataColumn pri_key = dt.Columns.Add("ID", typeof(Int32));
                dt.Columns.Add("PN_TUBO", typeof(string));
                dt.Columns.Add("GEOM", typeof(string));
                dt.Columns.Add("COIL_USE", typeof(string));
                // OP_PRESS is a double in column five; the header tube table also has an OP_PRESS
                // double, twelfth there.
                DataColumn op_press = dt.Columns.Add("OP_PRESS", typeof(double));
                // OD_TUBI, SP_TUBI and MA_EX_ID are doubles in columns six to eight.
                dt.Columns.Add("OD_TUBI", typeof(double));
                dt.Columns.Add("SP_TUBI", typeof(double));
                dt.Columns.Add("MA_EX_ID", typeof(double));
                dt.Columns.Add("OP_TUB_SUR", typeof(string));
                // KG_ML is the tenth column, a double, directly after the OP_TUB_SUR text column.
                dt.Columns.Add("KG_ML", typeof(double));
                dt.Columns.Add("DESCRIZIONE", typeof(string));
                // OP_01 and OP_09 are columns twelve and thirteen, followed by the COEFF double in
                // fourteen.
                dt.Columns.Add("OP_01", typeof(int));
                dt.Columns.Add("OP_09", typeof(int));
                dt.Columns.Add("COEFF", typeof(double));
                DataColumn description = dt.Columns.Add("Description", typeof(String));
                // IMICRO is column sixteen, directly after the Description text column.
                dt.Columns.Add("IMICRO", typeof(int));
                // NG, XHH, GAM, BET, RCON, RDP and RINCEV are seven doubles in columns seventeen
                // to twenty-three.
                dt.Columns.Add("NG", typeof(double));
                dt.Columns.Add("XHH", typeof(double));
                dt.Columns.Add("GAM", typeof(double));
                dt.Columns.Add("BET", typeof(double));
                dt.Columns.Add("RCON", typeof(double));
                dt.Columns.Add("RDP", typeof(double));
                dt.Columns.Add("RINCEV", typeof(double));
                // KCT_CD_HG to KCT_EV_EV fill columns twenty-four to twenty-seven, and KPT_CD_HG
                // to KPT_EV_EV fill twenty-eight to thirty-one. Both groups use the same CD_HG,
                // CD_CD, EV_SH, EV_EV order as the KCR and KPR groups of the refrigerant table.
                dt.Columns.Add("KCT_CD_HG", typeof(double));
                dt.Columns.Add("KCT_CD_CD", typeof(double));
                dt.Columns.Add("KCT_EV_SH", typeof(double));
                dt.Columns.Add("KCT_EV_EV", typeof(double));
                dt.Columns.Add("KPT_CD_HG", typeof(double));
                dt.Columns.Add("KPT_CD_CD", typeof(double));
                dt.Columns.Add("KPT_EV_SH", typeof(double));
                dt.Columns.Add("KPT_EV_EV", typeof(double));
                // TH_TCON, TDI and SP_BASE are the last three doubles, in columns thirty-two to
                // thirty-four.
                dt.Columns.Add("TH_TCON", typeof(double));
                dt.Columns.Add("TDI", typeof(double));
                dt.Columns.Add("SP_BASE", typeof(double));


                // Thirty-four values go into thirty-four columns in declared order. OP_01, OP_09
                // and IMICRO are the integer columns.
                foreach (XML_T_TUBO_SCAMBIO item in tubi_scambio)
                {
                    // Trace: item.IMICRO is the sixteenth argument and meets the Int32 IMICRO
                    // column. item.KPT_EV_EV is the thirty-first, and item.SP_BASE closes the row
                    // as the thirty-fourth.
                    DataRow row = dt.Rows.Add(item.ID,
                        item.PN_TUBO,
                        item.GEOM,
                        item.COIL_USE,
                        item.OP_PRESS,
                        item.OD_TUBI,
                        item.SP_TUBI,
                        item.MA_EX_ID,
                        item.OP_TUB_SUR,
                        item.KG_ML,
                        item.DESCRIZIONE,
                        item.OP_01,
                        item.OP_09,
                        item.COEFF,
                        item.Description,
                        item.IMICRO,
                        item.NG,
                        item.XHH,
                        item.GAM,
                        item.BET,
                        item.RCON,
                        item.RDP,
                        item.RINCEV,
                        item.KCT_CD_HG,
                        item.KCT_CD_CD,
                        item.KCT_EV_SH,
                        item.KCT_EV_EV,
                        item.KPT_CD_HG,
                        item.KPT_CD_CD,
                        item.KPT_EV_SH,
                        item.KPT_EV_EV,
                        item.TH_TCON,
                        item.TDI,
                        item.SP_BASE);
                }
            }
            // For an unrecognised name this is the empty table created at the start of the method.
            return dt;
        }
    }
}
