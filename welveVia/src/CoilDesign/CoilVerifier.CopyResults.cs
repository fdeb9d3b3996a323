/*
 * Copies the outcome of a coil calculation, held in the static ResultsLANBENOR, into the caller's
 * Variables, which are passed by ref so the changes reach the caller. Because it reads static
 * state, it gives meaningful figures only after a calculation has filled ResultsLANBENOR. Some
 * targets are copied more than once, and the last assignment decides the final value. Only SHR and
 * NumberP are computed here; every other value is copied across.
 */
using welveVia;

namespace CoilDesign
{
	internal partial class CoilVerifier
	{
		/// <summary>
		/// Fills the design's working values from the static ResultsLANBENOR after a coil calculation.
		/// Fields equal to -999999.0 count as unset and take the calculated figure; all other
		/// listed fields are overwritten whatever the user entered.
		/// </summary>
		private static void CopyResultsToVariables(ref Variables variables)
		{
			// The sentinel test is an exact double comparison, so a near value such as -999998.9
			// counts as entered and is kept.
			if (variables.TH_AIR_SPD == -999999.0)
			{
				variables.TH_AIR_SPD = ResultsLANBENOR.TH_AIR_SPD;
			}
			if (variables.TH_REF_SLM == -999999.0)
			{
				variables.TH_REF_SLM = ResultsLANBENOR.TH_REF_SLM;
			}
			if (variables.TH_REF_AP == -999999.0)
			{
				// TH_REF_AP is filled from TH_A_PB, a source field with a different name.
				variables.TH_REF_AP = ResultsLANBENOR.TH_A_PB;
			}
			variables.ThermalCdpdTotal = ResultsLANBENOR.TH_CDPD_TOT;
			variables.ThermalTotalHta = ResultsLANBENOR.TH_TOT_HTA;
			variables.TH_TOT_PW = ResultsLANBENOR.TH_TOT_PW;
			variables.TH_APD_WET = ResultsLANBENOR.TH_APD_WET;
			variables.TH_APD_DRY = ResultsLANBENOR.TH_APD_DRY;
			variables.TH_APD_WET3 = ResultsLANBENOR.TH_APD_WET3;
			// DisplacementArea takes its figure from DPA.
			variables.DisplacementArea = ResultsLANBENOR.DPA;
			variables.TH_LAT_DB = ResultsLANBENOR.TH_LAT_DB;
			variables.TH_LAU_REL = ResultsLANBENOR.TH_LAU_REL;
			variables.TH_LAU_ABS = ResultsLANBENOR.TH_LAU_ABS;
			if (variables.TH_LAT_WB == -999999.0)
			{
				variables.TH_LAT_WB = ResultsLANBENOR.TH_LAT_WB;
			}
			if (variables.TH_VOL_A_FL == -999999.0)
			{
				variables.TH_VOL_A_FL = ResultsLANBENOR.TH_VOL_A_FL;
			}
			if (variables.TH_MAS_MA_FL == -999999.0)
			{
				variables.TH_MAS_MA_FL = ResultsLANBENOR.TH_MAS_MA_FL;
			}
			if (variables.TH_EAT_WB == -999999.0)
			{
				variables.TH_EAT_WB = ResultsLANBENOR.TH_EAT_WB;
			}
			if (variables.TH_EAU_ABS == -999999.0)
			{
				variables.TH_EAU_ABS = ResultsLANBENOR.TH_EAU_ABS;
			}
			if (variables.TH_EAU_REL == -999999.0)
			{
				variables.TH_EAU_REL = ResultsLANBENOR.TH_EAU_REL;
			}
			if (variables.DM_DIA_C1 == -999999.0)
			{
				variables.DM_DIA_C1 = ResultsLANBENOR.DM_DIA_C1;
			}
			// The collector name counts as unset when it is null, empty, or equal to StringTable
			// entry 2334, 2339 or 2315. Any other text the user entered is kept.
			if (variables.DN_COLL1 == null || variables.DN_COLL1 == "" || variables.DN_COLL1 == StringTable.GetString(2334) || variables.DN_COLL1 == StringTable.GetString(2339) || variables.DN_COLL1 == StringTable.GetString(2315))
			{
				variables.DN_COLL1 = ResultsLANBENOR.DN_COLL1;
			}
			if (variables.DM_DIA_C3 == -999999.0)
			{
				variables.DM_DIA_C3 = ResultsLANBENOR.DM_DIA_C3;
			}
			// The same unset test is applied to the third collector name.
			if (variables.DN_COLL3 == null || variables.DN_COLL3 == "" || variables.DN_COLL3 == StringTable.GetString(2334) || variables.DN_COLL3 == StringTable.GetString(2339) || variables.DN_COLL3 == StringTable.GetString(2315))
			{
				variables.DN_COLL3 = ResultsLANBENOR.DN_COLL3;
			}
			// A zero or negative NC leaves CoilCount as it was. The cast truncates toward zero, so
			// an NC of 2.7 gives 2 coils.
			if (ResultsLANBENOR.NC > 0.0)
			{
				variables.CoilCount = (int)ResultsLANBENOR.NC;
			}
			// This unconditional copy replaces whatever the earlier sentinel check left in
			// TH_LAT_WB, so the calculated figure always ends up here.
			variables.TH_LAT_WB = ResultsLANBENOR.TH_LAT_WB;
			variables.AlphaA = ResultsLANBENOR.ALFAA;
			variables.TH_LAT_HTA = ResultsLANBENOR.TH_LAT_HTA;
			variables.TH_LAT_PW = ResultsLANBENOR.TH_LAT_PW;
			variables.ThermalSensitivityHta = ResultsLANBENOR.TH_SEN_HTA;
			variables.ThermalSensitivityPw = ResultsLANBENOR.TH_SEN_PW;
			// This reads the same source as the earlier ThermalTotalHta copy, so the value does
			// not change.
			variables.ThermalTotalHta = ResultsLANBENOR.TH_TOT_HTA;
			variables.CHARGETOT = ResultsLANBENOR.CHARGETOT;
			variables.CHARGECOIL = ResultsLANBENOR.CHARGE_COIL;
			variables.CHARGESOT = ResultsLANBENOR.CHARGESOT;
			variables.CHARGEC = ResultsLANBENOR.CHARGEC;
			variables.CHARGESUR = ResultsLANBENOR.CHARGESUR;
			variables.CHARGECC = ResultsLANBENOR.CHARGECC;
			if (variables.ThStartSuctionHg == -999999.0)
			{
				variables.ThStartSuctionHg = ResultsLANBENOR.TH_ST_HG;
			}
			if (variables.ThermalCpHg == -999999.0)
			{
				variables.ThermalCpHg = ResultsLANBENOR.TH_CP_HG;
			}
			// The downstream, liquid and sub-cooling groups below are always overwritten; only the
			// two HG fields above keep user input.
			variables.ThermalCtHg = ResultsLANBENOR.TH_CT_HG;
			variables.ThermalChHg = ResultsLANBENOR.TH_CH_HG;
			variables.ThermalCdHg = ResultsLANBENOR.TH_CD_HG;
			variables.ThCpDownstream = ResultsLANBENOR.TH_CP_DW;
			variables.ThermalCtDw = ResultsLANBENOR.TH_CT_DW;
			variables.ThermalChDw = ResultsLANBENOR.TH_CH_DW;
			variables.ThermalCdDw = ResultsLANBENOR.TH_CD_DW;
			variables.ThermalCpLq = ResultsLANBENOR.TH_CP_LQ;
			variables.ThermalCtLq = ResultsLANBENOR.TH_CT_LQ;
			variables.ThermalChLq = ResultsLANBENOR.TH_CH_LQ;
			variables.ThermalCdLq = ResultsLANBENOR.TH_CD_LQ;
			variables.ThermalCpSc = ResultsLANBENOR.TH_CP_SC;
			variables.ThermalCtSc = ResultsLANBENOR.TH_CT_SC;
			variables.ThermalStSc = ResultsLANBENOR.TH_ST_SC;
			variables.ThermalChSc = ResultsLANBENOR.TH_CH_SC;
			variables.ThermalCdSc = ResultsLANBENOR.TH_CD_SC;
			variables.ThermalDts = ResultsLANBENOR.TH_DTS;
			variables.TH_GLIDE = ResultsLANBENOR.TH_GLIDE;
			variables.TH_AT_DW = ResultsLANBENOR.TH_AT_DW;
			variables.TH_AT_BB = ResultsLANBENOR.TH_AT_BB;
			variables.ALFAS = ResultsLANBENOR.ALFAS;
			variables.ALFAC = ResultsLANBENOR.ALFAC;
			variables.ALFASOT = ResultsLANBENOR.ALFASOT;
			// This is the same source as the earlier AlphaA copy, and the same holds for
			// ThermalCtSc a few lines down.
			variables.AlphaA = ResultsLANBENOR.ALFAA;
			variables.ThermalDpfCd = ResultsLANBENOR.TH_DPF_CD;
			variables.ThermalDpfDs = ResultsLANBENOR.TH_DPF_DS;
			variables.ThermalDpfSc = ResultsLANBENOR.TH_DPF_SC;
			variables.TH_ES_SG = ResultsLANBENOR.TH_ES_SG;
			variables.ThermalCtSc = ResultsLANBENOR.TH_CT_SC;
			// Unlike the other numeric fields, TH_OVERSURF also treats 0.0 as unset, so a zero
			// entry takes the calculated figure.
			if (variables.TH_OVERSURF == 0.0 || variables.TH_OVERSURF == -999999.0)
			{
				variables.TH_OVERSURF = ResultsLANBENOR.TH_OVERSURF;
			}
			// Ratio of ThermalSensitivityPw to TH_TOT_PW; with 9.0 and 12.0 this gives 0.75.
			// A zero TH_TOT_PW gives infinity or NaN, since double division does not
			// throw.
			variables.SHR = variables.ThermalSensitivityPw / variables.TH_TOT_PW;
			// SHR is computed in the step just above, from the already updated
			// ThermalSensitivityPw and TH_TOT_PW, so it must stay after those copies.
			variables.TH_RT_MP = ResultsLANBENOR.TH_RT_MP;
			variables.RmfTotal = ResultsLANBENOR.RMF_TOT;
			if (variables.NumberP == -999999.0)
			{
				// NumberP comes from the design's own fields, not from ResultsLANBENOR. With
				// TurnsNt 10, NumberR 4, NU_TU_SALT 4 and NV 2, this gives (40 - 4) / 2 = 18.
				variables.NumberP = (variables.TurnsNt * variables.NumberR - variables.NU_TU_SALT) / variables.NV;
			}
			variables.TH_REF_AD_DEN = ResultsLANBENOR.TH_REF_AD_DEN;
			variables.ThermalCsHg = ResultsLANBENOR.TH_CS_HG;
			variables.DimensionLgTuM1 = ResultsLANBENOR.DM_LG_TU_M1;
			// VOL_CIRC is filled from VOL_CIRC1.
			variables.VOL_CIRC = ResultsLANBENOR.VOL_CIRC1;
			variables.VOL_CO1 = ResultsLANBENOR.VOL_CO1;
			variables.VOL_TOT = ResultsLANBENOR.VOL_TOT;
			variables.CHARGE_CIRC = ResultsLANBENOR.CHARGE_CIRC;
			variables.CatalogPed = ResultsLANBENOR.CAT_PED;
			variables.TH_LAD = ResultsLANBENOR.TH_LAD;
			variables.TH_VOL_LA_FL = ResultsLANBENOR.TH_VOL_LA_FL;
			variables.VEL_HG = ResultsLANBENOR.VEL_HG;
			variables.VEL_LQ = ResultsLANBENOR.VEL_LQ;
            // Unlike every other copy here, this one reads through the nested CollectorTubeOne
            // member instead of a top-level field of ResultsLANBENOR.
            variables.DM_X_AF = ResultsLANBENOR.CollectorTubeOne.AfterDiameter;
		}
	}
}
