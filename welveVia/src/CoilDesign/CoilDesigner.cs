/*
 * Sizes a finned coil. ApplyDefaults fills the Variables record, replacing the -999999 "not set"
 * marker with defaults, config values and table lookups. CalculateDesign then picks a geometry,
 * works out the power band and a descending list of PressureCandidates, and lays out the tubes. In
 * design mode it runs a CoilCalculator simulation through PrepareGeometry, then builds RowCounts
 * and hands off to SearchVariants, which tries each row count and candidate and stores the
 * variants that meet the targets. ComputeResults and SelectPedCategory work only on the static
 * ResultsLANBENOR values, and CopyResults copies those values back into a Variables record after
 * each evaluation. The static lists and index are shared by every caller, so CalculateDesign must
 * reset them before SearchVariants reads them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using welveVia;
namespace CoilDesign
{
	/// <summary>
	/// Every member that does work is static. The candidate list, row list, start index and last
	/// default error are process-wide state that each CalculateDesign call resets.
	/// </summary>
	internal class CoilDesigner
	{
		public CoilDesigner() { }
		/// <summary>
		/// Values that SearchVariants tries for PA. CalculateDesign leaves them sorted in
		/// descending order, so the largest value is tried first.
		/// </summary>
		private static List<double> pressureCandidates = new List<double>();
		/// <summary>
		/// When NumberR is not given, holds -999999, then each listed row count up to 20, then
		/// 999999. SearchVariants stops as soon as it reaches either end marker.
		/// </summary>
		private static List<double> rowCounts = new List<double>();
		/// <summary>
		/// Position in RowCounts where SearchVariants starts. The search walks downward from here
		/// toward the -999999 marker at index 0.
		/// </summary>
		private static int rowIndex = 0;
		/// <summary>
		/// Carries the exception message out of ApplyDefaults, which returns only a bool, so that
		/// CalculateDesign can report it.
		/// </summary>
		private static string applyDefaultsError = "";
		/// <summary>
		/// The property and the private field refer to the same list. SearchVariants reads both
		/// names, so replacing one always replaces what the other returns.
		/// </summary>
		internal static List<double> PressureCandidates
		{
			get
			{
				return pressureCandidates;
			}
			set
			{
				pressureCandidates = value;
			}
		}
		internal static List<double> RowCounts
		{
			get
			{
				return rowCounts;
			}
			set
			{
				rowCounts = value;
			}
		}
		internal static int RowIndex
		{
			get
			{
				return rowIndex;
			}
			set
			{
				rowIndex = value;
			}
		}
		/// <summary>
		/// Fills unset inputs with defaults and fixed option codes, reading config values,
		/// parameters and XML tables along the way. It returns false and keeps the message in
		/// applyDefaultsError if any step throws; fields already written stay written.
		/// </summary>
		internal static bool ApplyDefaults(ref Variables variables)
		{
			try
			{
				// If none of the three humidity-style inputs is given, TH_EAU_REL becomes 50 so
				// that later steps have at least one of them.
				if ((variables.TH_EAT_WB == (-999999)) && (variables.TH_EAU_ABS == (-999999)) && (variables.TH_EAU_REL == (-999999)))
					variables.TH_EAU_REL = 50;
				// A config value that parses to 0 falls back to 20. SearchVariants divides this by
				// 100 when it computes the lower pressure-drop bound rangefpd.
				variables.TH_PERC_FPD_MIN = ValidationHelper.ParseDecimal(ValidationHelper.ReadConfigValue(ParameterCache.GetInstance().ConfigFilePath, StringTable.Get(2200)));
				if (variables.TH_PERC_FPD_MIN == 0)
					variables.TH_PERC_FPD_MIN = 20;
				// Scales the input down by 10. An input of 5 becomes 0.5, and CalculateDesign
				// later multiplies by (1 + 0.5), giving a required power of 1.5 times the nominal
				// power. Zero or negative input means no oversizing.
				if (variables.TH_OVR_PW_RQ > 0)
					variables.TH_OVR_PW_RQ = variables.TH_OVR_PW_RQ / 10;
				else
					variables.TH_OVR_PW_RQ = 0;
				// Fixed option codes. Some of these, such as OP_31, are assigned again at the end
				// of the method.
				variables.OP_31 = 1;
				variables.HeadMaterial = StringTable.Get(1206);
				variables.OP_61 = 1;
				variables.OptionCode65 = 1;
				variables.OptionCode64 = 1;
				variables.OP_33 = 1;
				// OP_35 is used as a divisor in ComputeCoilGeometry and SearchVariants, so any
				// value that is not positive is replaced by 2.
				if (variables.OP_35 <= 0)
					variables.OP_35 = 2;
				// These dimension inputs default to zero rather than keeping the unset marker.
				if (variables.DM_Z_IAX_SLAB == (-999999))
					variables.DM_Z_IAX_SLAB = 0;
				if (variables.DimensionLgC1 == (-999999))
					variables.DimensionLgC1 = 0;
				if (variables.DimensionLgC2 == (-999999))
					variables.DimensionLgC2 = 0;
				if (variables.DimensionPgSc == (-999999))
					variables.DimensionPgSc = ParameterCache.GetInstance().GetParameterValue(StringTable.Get(2231));
				// DimensionXSpM takes the config value only when that value reads as decimal text
				// and the field is still unset; otherwise it is left as it is.
				if (ValidationHelper.IsDecimalText(ValidationHelper.ReadConfigValue(ParameterCache.GetInstance().ConfigFilePath, StringTable.Get(2240))))
					if (variables.DimensionXSpM == (-999999))
					{
						variables.DimensionXSpM = ValidationHelper.ParseDecimal(ValidationHelper.ReadConfigValue(ParameterCache.GetInstance().ConfigFilePath, StringTable.Get(2240)));
					}
				if (variables.NU_TU_SALT == (-999999))
					variables.NU_TU_SALT = 0;
				// COIL_USE is fixed here and later keys the tube-surface, tube, tube-processing
				// and mandrel lookups.
				variables.COIL_USE = StringTable.Get(1714);
				variables.OperationOption08 = welveVia.XML_T_OPTIONS.GetInstance().FindOptionId(StringTable.Get(1233), StringTable.Get(1244));
				variables.HeadMaterial = StringTable.Get(1206);
				variables.PLANT = welveVia.XML_T_PLANTS.GetInstance().GetPlantCode(ParameterCache.GetInstance().IDPLANT);
				// The refrigerant record may be null. The blocks below fall back to 28.0 for OP_68
				// and 25 for TH_FPD_RQ, and skip copying the velocity and drop limits.
				XML_T_FREON reffrig = welveVia.XML_T_FREON_REFRIG.GetInstance().FindFreon(variables.TH_REFR);
				// OP_68 gets a default only for non-heating coils. A heating coil with OP_68 unset
				// keeps -999999, which ComputeTubeLayout passes on to the tube lookup.
				if (variables.OP_68 == -999999 && variables.HEATING == false)
				{
					if (reffrig != null)
						variables.OP_68 = reffrig.PS_CD;
					else
						variables.OP_68 = 28.0;
				}
				if (variables.TH_FPD_RQ == (-999999))
				{
					if (reffrig == null)
						variables.TH_FPD_RQ = 25;
					else
						variables.TH_FPD_RQ = reffrig.DPR_OK;
				}
				if (reffrig != null)
				{
					variables.DPS_HG = reffrig.DPS_HG;
					variables.VMAX_HG = reffrig.VMAX_HG;
					variables.VMAX_LQ = reffrig.VMAX_LQ;
				}
				// Turns a percentage into a fraction. Ten becomes 0.1, which later gives
				// TH_TOT_PW_MN = TH_TOT_PW_RQ × 0.9. An unset value gives a zero tolerance.
				if (variables.TH_LOW_PW_OK != (-999999))
					variables.TH_LOW_PW_OK = variables.TH_LOW_PW_OK / 100.0;
				else
					variables.TH_LOW_PW_OK = 0;
				if (variables.TH_HIG_PW_OK != (-999999))
					variables.TH_HIG_PW_OK = variables.TH_HIG_PW_OK / 100.0;
				else
					variables.TH_HIG_PW_OK = 0;
				// Both of these dimensions take the same parameter value.
				variables.DimensionXaCop = ParameterCache.GetInstance().GetParameterValue(StringTable.Get(2263));
				variables.DimensionXpCop = ParameterCache.GetInstance().GetParameterValue(StringTable.Get(2263));
				variables.RANGE = 0;
				// SUDDCIRC_COLL has to be set for ApplyCircuitSplit and ComputeCircuitLengths,
				// which read its ID, NC and split fractions. CoilCount copies NC.
				if (variables.OptionCode55 > 0)
				{
					variables.SUDDCIRC_COLL = welveVia.XML_T_SUDD_CIRCUITI.GetInstance().FindCircuitById(variables.OptionCode55);
					variables.CoilCount = variables.SUDDCIRC_COLL.NC;
				}
				// These flags record whether NumberP and NV came from the user, before
				// CalculateDesign and PrepareGeometry fill them in for a while from simulation
				// results.
				if (variables.NumberP != (-999999))
					variables.INPUT_NP = true;
				if (variables.NV != (-999999))
					variables.INPUT_NV = true;
				if (variables.DimensionCpgCi == (-999999))
					variables.DimensionCpgCi = 0;
				if (variables.DimensionCpgCs == (-999999))
					variables.DimensionCpgCs = 0;
				if (variables.DimensionCpgSaSp == (-999999))
					variables.DimensionCpgSaSp = 0;
				// Looks up option ids only when the field is unset or zero.
				if (variables.OperationOption04 == (-999999) || variables.OperationOption04 == 0)
					variables.OperationOption04 = welveVia.XML_T_OPTIONS.GetInstance().FindOptionId(StringTable.Get(2272), StringTable.Get(2283));
				if (variables.OperationOption05 == (-999999) || variables.OperationOption05 == 0)
					variables.OperationOption05 = welveVia.XML_T_OPTIONS.GetInstance().FindOptionId(StringTable.Get(2304), StringTable.Get(2283));
				// The tube-surface id found here is passed by ComputeTubeLayout to
				// FindLowestPressureTube.
				variables.OptionTubeSurface = welveVia.XML_T_TUBI_SCAMBIO.GetInstance().FindTubeSurface(variables.COIL_USE, variables.GEOM, variables.OperationOption09);
				// DN_COLL1 holds a tube id as text. It is converted only when it is non-null,
				// non-empty and not one of three special strings. Text that is not numeric makes
				// Convert.ToInt32 throw, which ends the method with false.
				if (variables.DN_COLL1 != null)
					if (variables.DN_COLL1 != "")
						if (variables.DN_COLL1 != StringTable.Get(2315))
							if (variables.DN_COLL1 != StringTable.Get(2334))
								if (variables.DN_COLL1 != StringTable.Get(2339))
								{
									XML_T_TUBO_COLLETT rettubtub = welveVia.XML_T_TUBI_COLLETT.GetInstance().FindFirstTubeById(System.Convert.ToInt32(variables.DN_COLL1));
									variables.DM_DIA_C1 = rettubtub.CoilDiameter;
								}
				// Same conversion for the second collector: it sets DM_DIA_C3 from DN_COLL3.
				if (variables.DN_COLL3 != null)
					if (variables.DN_COLL3 != "")
						if (variables.DN_COLL3 != StringTable.Get(2315))
							if (variables.DN_COLL3 != StringTable.Get(2334))
								if (variables.DN_COLL3 != StringTable.Get(2339))
								{
									XML_T_TUBO_COLLETT rettubtub = welveVia.XML_T_TUBI_COLLETT.GetInstance().FindFirstTubeById(System.Convert.ToInt32(variables.DN_COLL3));
									variables.DM_DIA_C3 = rettubtub.CoilDiameter;
								}
				// These assignments run last, so they replace anything set earlier in the method,
				// including the OperationOption04 and OperationOption05 lookups above.
				variables.OperationOption04 = 1;
				variables.OperationOption05 = 1;
				variables.OperationOption06 = 1;
				variables.OP_07 = 1;
				variables.OP_10 = 1;
				variables.OP_11 = 1;
				variables.OP_12 = 1;
				variables.OP_13 = 2;
				variables.OperationOption14 = 1;
				variables.OP_20 = 1;
				variables.OP_21 = 3;
				variables.OP_23 = 1;
				variables.OP_24 = 1;
				variables.OP_25 = 1;
				variables.OP_30 = 1;
				variables.OP_31 = 1;
				variables.OP_34 = 1;
				variables.OP_38 = 3;
				variables.OP_41 = 1;
				variables.OP_42 = 1;
				variables.OP_43 = 1;
				return true;
			}
			catch (Exception ex)
			{
				applyDefaultsError = ex.Message;
				return false;
			}
		}
		/// <summary>
		/// Runs one full design or verification. The steps are defaults, geometry, validation, the
		/// drop tolerance and power band, candidate values, tube layout, and then either the
		/// verification check or the simulation pass, followed by the row search. Any failing step
		/// sets error and returns false. Every exception is caught and its message returned the
		/// same way.
		/// </summary>
		internal static bool CalculateDesign(ref VariableList variantList, UnitConfiguration unitConfig, ref Variables variables, ref Variables bestVariables, string context, ref string error)
		{
			try
			{
				bool T = ApplyDefaults(ref variables);
				if (!T)
				{
					error = applyDefaultsError;
					return false;
				}
				// Finds the geometry for GEOM and SURF. The third argument is whether SURF equals
				// a given string. With no match the design fails; otherwise SURF and OTTIM are
				// taken from the record found.
				Geometry Geom = Geometries.GetInstance().FindGeometryBySurfaceState(variables.GEOM, variables.SURF, variables.SURF == StringTable.Get(2354), variables.COIL_USE);
				if (Geom == null)
				{
					error = StringTable.Get(2373);
					return false;
				}
				variables.SURF = Geom.SURF;
				variables.OTTIM = Geom.OTTIM;
				variables.GEOMETRIA = Geom;
				// ValidateInputs returns an empty string when the inputs pass, so any other text
				// is the failure message.
				error = ValidationHelper.ValidateInputs(variables, StringTable.Get(1714));
				if (error != "")
					return false;
				// Adds the larger of two config percentages to the required drop. For example,
				// TH_FPD_RQ 25 with tolerances 10 and 15 gives TH_FPD_OK = 25 + 25 × 0.15 = 28.75.
				double fpdTolerancePercent1 = ValidationHelper.ParseDecimal(ValidationHelper.ReadConfigValue(ParameterCache.GetInstance().ConfigFilePath, StringTable.Get(2384)));
				double fpdTolerancePercent2 = ValidationHelper.ParseDecimal(ValidationHelper.ReadConfigValue(ParameterCache.GetInstance().ConfigFilePath, StringTable.Get(2427)));
				variables.TH_FPD_OK = variables.TH_FPD_RQ + variables.TH_FPD_RQ * (Math.Max(fpdTolerancePercent1, fpdTolerancePercent2) / 100);
				// Builds the power band from the nominal power. For example, NOM 100, OVR 0.5, HIG
				// 0.1 and LOW 0.1 give RQ 150, MX 165 and MN 135. When NOM is unset,
				// PrepareGeometry derives it after the simulation.
				if (variables.TH_TOT_PW_NOM != (-999999))
				{
					variables.TH_TOT_PW_RQ = variables.TH_TOT_PW_NOM * (1 + variables.TH_OVR_PW_RQ);
					variables.TH_TOT_PW_MX = variables.TH_TOT_PW_RQ * (1 + variables.TH_HIG_PW_OK);
					variables.TH_TOT_PW_MN = variables.TH_TOT_PW_RQ * (1 - variables.TH_LOW_PW_OK);
				}
				string filename = ValidationHelper.ReadConfigValue(ParameterCache.GetInstance().ConfigFilePath, StringTable.Get(2456));
				// Chooses where candidate values come from. A given PA without PA_MIN is the only
				// candidate. PA_MIN adds up to two following table entries. Verification with no
				// PA uses one parameter value. Otherwise the values come from OPT_FS_CD, config,
				// or fixed table slots.
				PressureCandidates = new List<double>();
				if (variables.PA != (-999999) && !variables.PA_MIN)
					PressureCandidates.Add(variables.PA);
				else if (variables.PA_MIN == true)
				{
					PressureCandidates.Add(variables.PA);
					// Finds the table entry whose value equals PA, then the entries at the next
					// two ids, stopping at a missing entry or a zero value. PA 2.5 at id 7 adds
					// the values at ids 8 and 9.
					XML_T_FINSPACE uts = XML_T_FINSSPACE.GetInstance().FindByUnitAndValue(variables.PA, StringTable.Get(2495));
					if (uts != null)
					{
						uts = XML_T_FINSSPACE.GetInstance().FindByUnitAndId(uts.ID + 1, StringTable.Get(2495));
						if (uts != null)
							if (uts.VALORE_REALE != 0)
							{
								PressureCandidates.Add(uts.VALORE_REALE);
								uts = XML_T_FINSSPACE.GetInstance().FindByUnitAndId(uts.ID + 1, StringTable.Get(2495));
								if (uts != null)
									if (uts.VALORE_REALE != 0)
										PressureCandidates.Add(uts.VALORE_REALE);
							}
					}
					PressureCandidates.Sort();
					PressureCandidates.Reverse();
				}
				else if (variables.CALCOLO_VERIFICA == true && variables.PA_MIN == false)
				{
					// Reached only when PA is unset, so verification without a PA tries one
					// parameter value.
					PressureCandidates.Add(ParameterCache.GetInstance().GetParameterValue(StringTable.Get(2500)));
				}
				else if (variables.PA_MIN == true)
				{
					PressureCandidates.Add(variables.PA);
					XML_T_FINSPACE uts = XML_T_FINSSPACE.GetInstance().FindByUnitAndValue(variables.PA, StringTable.Get(2495));
					if (uts != null)
					{
						uts = XML_T_FINSSPACE.GetInstance().FindByUnitAndId(uts.ID + 1, StringTable.Get(2495));
						if (uts != null && uts.VALORE_REALE != 0)
							PressureCandidates.Add(uts.VALORE_REALE);
					}
					PressureCandidates.Sort();
					PressureCandidates.Reverse();
				}
				else
				{
					string tabfinspace = StringTable.Get(2495);
					ArrayList allsp = XML_T_FINSSPACE.GetInstance().FindEntriesByUnit(tabfinspace);
					List<string> palist = new List<string>();
					// OPT_FS_CD is split on semicolons, so "2.1;2.5;" gives three strings. The
					// empty last string is skipped below.
					if (variables.OPT_FS_CD != "")
					{
						palist = variables.OPT_FS_CD.Split(';').ToList<string>();
					}
					else
					{
						palist = ValidationHelper.LoadXmlValues(ParameterCache.GetInstance().ConfigFilePath, StringTable.Get(2509), StringTable.Get(2524));
					}
					// The user or config list is used only if it holds at least one non-empty
					// entry; otherwise the fixed table slots are used.
					bool dati = false;
					foreach (string papres in palist)
					{
						if (papres != "")
						{
							dati = true;
							break;
						}
					}
					if (palist.Count > 0 & dati == true)
					{
						foreach (string pa in palist)
						{
							if (pa != "")
								PressureCandidates.Add(ValidationHelper.ParseDecimal(pa));
						}
					}
					else
					{
						// Reads table positions 5 through 9, so the unit's table needs at least
						// ten entries or the index throws. Positive values inside the geometry
						// range [PA_NA_MN, PA_NA_MX] are kept. For example, with range 1.8–3.2,
						// 2.1 is kept and 1.6 is dropped.
						for (int i = 5; i <= 9; i++)
						{
							double fs = ((welveVia.XML_T_FINSPACE)allsp[i]).VALORE_REALE;
							if (fs <= 0)
								continue;
							if ((variables.GEOMETRIA.PA_NA_MN <= 0) || (variables.GEOMETRIA.PA_NA_MX <= 0))
							{
								if (fs <= 0)
									continue;
								// When the geometry range is not fully positive, values are kept
								// only if both limits are exactly zero. A negative limit, or one
								// positive and one zero, keeps nothing.
								if (variables.GEOMETRIA.PA_NA_MN != 0 || variables.GEOMETRIA.PA_NA_MX != 0)
									continue;
								PressureCandidates.Add(fs);
							}
							else
							{
								if (!(fs >= variables.GEOMETRIA.PA_NA_MN))
									continue;
								if (!(fs <= variables.GEOMETRIA.PA_NA_MX))
									continue;
								PressureCandidates.Add(fs);
							}
						}
					}
				}
				// Sorting and reversing gives descending order, which SearchVariants relies on
				// when it marks all smaller values after a success.
				PressureCandidates.Sort();
				PressureCandidates.Reverse();
				// The allowed range is the span of all matching fin records, narrowed to the
				// candidates' own minimum and maximum. Fins 1.6–3.0 and 2.0–4.0 give 1.6–4.0, so
				// 4.5 and 1.4 are removed. An empty candidate list makes Min() throw, which ends
				// the design with that message.
				if (variables.PA == (-999999) || variables.PA_MIN)
				{
					ArrayList AL = welveVia.XML_T_ALETTE.GetInstance().FindMatchingFins(variables.PLANT, variables.GEOM, variables.OperationOption02, variables.SURF);
					// With no matching fins the bounds stay at 999999 and -999999, so every
					// candidate is removed.
					double paMin = 999999, paMax = -999999;
					foreach (XML_T_ALETTA allprv in AL)
					{
						paMin = Math.Min(allprv.PA_NA_MN, paMin);
						paMax = Math.Max(allprv.PA_NA_MX, paMax);
					}
					paMin = Math.Max(PressureCandidates.Min(), paMin);
					paMax = Math.Min(PressureCandidates.Max(), paMax);
					// Walks backward so that removing an item does not shift the items still to be
					// visited.
					for (int i = PressureCandidates.Count - 1; i >= 0; i--)
					{
						if (PressureCandidates[i] < paMin)
							PressureCandidates.Remove(PressureCandidates[i]);
						else if (PressureCandidates[i] > paMax)
							PressureCandidates.Remove(PressureCandidates[i]);
					}
				}
				PressureCandidates.Sort();
				PressureCandidates.Reverse();
				// The layout sets TurnsNt and the tube records that the verification check and
				// PrepareGeometry read next.
				if (!ComputeTubeLayout(ref variables, ref error))
					return false;
				if (variables.CALCOLO_VERIFICA == true)
				{
					// The circuit count may not exceed the usable tubes divided by OP_35. For
					// example, TurnsNt 20, NumberR 4 and OP_35 2 give a limit of 40 (one turn less
					// when OP_10 is 3), so NV 42 fails.
					if (variables.NV > (variables.TurnsNt - (variables.OP_10 == 3 ? 1 : 0)) * variables.NumberR / variables.OP_35)
					{
						error = StringTable.Get(2543);
						return false;
					}
				}
				// In design mode the simulation pass fills ResultsLANBENOR, which the row list and
				// the unset NV, NumberP and TurnsNt below take their values from.
				if (variables.CALCOLO_VERIFICA == false)
				{
					if (!PrepareGeometry(ref variables, ref error))
						return false;
				}
				// For example, listed rows 1, 2, 3, 4, 6, 8 give RowCounts [-999999, 1, 2, 3, 4,
				// 6, 8, 999999]. A simulated NR of 4 gives RowIndex 4, and NR 0 starts at index 1.
				// An NR not in the list makes IndexOf return -1.
				RowCounts = new List<double>();
				RowIndex = 0;
				if (variables.NumberR == (-999999))
				{
					ArrayList ntr = RowNumberCache.GetInstance().RowsNumberList;
					RowCounts.Add(-999999);
					for (int i = 0; i < ntr.Count; i++)
					{
						NumberedRow np = (NumberedRow)ntr[i];
						if (ValidationHelper.ParseDecimal(np.Text) <= 20.0)
							RowCounts.Add(ValidationHelper.ParseDecimal(np.Text));
					}
					RowCounts.Add(999999);
					double np2 = welveVia.ResultsLANBENOR.NR;
					if (np2 == 0)
						RowIndex = 1;
					else
						RowIndex = RowCounts.IndexOf(np2);
				}
				else
					RowCounts.Add(variables.NumberR);
				// NV, NumberP and TurnsNt are filled from the simulation only for the search and
				// then set back to -999999. The stored variants are built from copies, so they
				// keep the filled values.
				if (variables.CALCOLO_VERIFICA == false)
				{
					bool boolNYNULLO = false, boolNRNULLO = false, boolNTNULLO = false;
					if (variables.NV == -999999)
					{
						boolNYNULLO = true;
						variables.NV = welveVia.ResultsLANBENOR.NV;
					}
					if (variables.NumberP == -999999)
					{
						boolNRNULLO = true;
						variables.NumberP = welveVia.ResultsLANBENOR.NP;
					}
					if (variables.TurnsNt == -999999)
					{
						boolNTNULLO = true;
						variables.TurnsNt = welveVia.ResultsLANBENOR.NT;
					}
					if (!SearchVariants(ref variantList, unitConfig, ref variables, ref bestVariables, context, ref error))
						return false;
					if (boolNYNULLO)
						variables.NV = -999999;
					if (boolNRNULLO)
						variables.NumberP = -999999;
					if (boolNTNULLO)
						variables.TurnsNt = -999999;
				}
				else if (variables.CALCOLO_VERIFICA)
					if (!SearchVariants(ref variantList, unitConfig, ref variables, ref bestVariables, context, ref error))
						return false;
				return true;
			}
			catch (Exception ex)
			{
				error = ex.Message;
				return false;
			}
		}
		/// <summary>
		/// Derives the turn count and the heights from whichever input is present, in this order:
		/// maximum finned height, given turns (unless GEOM matches a given string), total height,
		/// finned height. It then picks the exchange tube and the tube-processing records. With
		/// none of these inputs the heights stay unchanged.
		/// </summary>
		internal static bool ComputeTubeLayout(ref Variables variables, ref string error)
		{
			try
			{
				double sgmin = ParameterCache.GetInstance().GetParameterValue(StringTable.Get(1076));
				if (variables.DM_FH_MAX > 0)
				{
					// For example, DM_FH_MAX 500 with tube pitch 25 gives TurnsNt 20 and DM_FH
					// 500. DM_HFT adds the nominal side plate twice.
					variables.TurnsNt = Math.Truncate(variables.DM_FH_MAX / variables.GEOMETRIA.DM_PAS_TU);
					variables.DM_FH = variables.GEOMETRIA.DM_PAS_TU * variables.TurnsNt;
					variables.DM_Y = variables.GEOMETRIA.DM_NOM_SD_PLT;
					variables.DM_HFT = variables.DM_FH + 2 * variables.DM_Y;
				}
				else
				{
					string tu_ut = StringTable.Get(2354);
					if (variables.TurnsNt > 0 && variables.GEOM != tu_ut)
					{
						variables.DM_FH = variables.GEOMETRIA.DM_PAS_TU * variables.TurnsNt;
						variables.DM_Y = variables.GEOMETRIA.DM_NOM_SD_PLT;
						variables.DM_HFT = variables.DM_FH + 2 * variables.DM_Y;
					}
					else if (variables.DM_HFT > 0)
					{
						// For example, HFT 580, plate 30 and pitch 25 give FH_MAX 520, Nt 20 and
						// FH 500. The leftover 20 is at least 15, so Nt becomes 21 and FH 525, and
						// DM_Y shrinks to (580 − 525) / 2 = 27.5.
						variables.DM_FH_MAX = variables.DM_HFT - 2 * variables.GEOMETRIA.DM_NOM_SD_PLT;
						variables.TurnsNt = Math.Truncate(variables.DM_FH_MAX / variables.GEOMETRIA.DM_PAS_TU);
						variables.DM_FH = variables.GEOMETRIA.DM_PAS_TU * variables.TurnsNt;
						if (variables.DM_FH_MAX - variables.DM_FH >= variables.GEOMETRIA.DM_PAS_TU - 10)
						{
							variables.TurnsNt = variables.TurnsNt + 1;
							variables.DM_FH = variables.GEOMETRIA.DM_PAS_TU * variables.TurnsNt;
						}
						variables.DM_Y = (variables.DM_HFT - variables.DM_FH) / 2;
					}
					else if (variables.DM_FH > 0)
					{
						variables.TurnsNt = Math.Truncate(variables.DM_FH / variables.GEOMETRIA.DM_PAS_TU);
						variables.DM_Y = variables.GEOMETRIA.DM_NOM_SD_PLT;
						variables.DM_HFT = variables.DM_FH + 2 * variables.DM_Y;
					}
				}
				variables.TUBO_SCAMBIO = welveVia.XML_T_TUBI_SCAMBIO.GetInstance().FindLowestPressureTube(variables.COIL_USE, variables.GEOM, variables.OperationOption01, variables.OperationOption09, variables.OptionTubeSurface, variables.OP_68);
				double fl = 0;
				// The tube length used for the lookup is DM_FL when given; otherwise it is the
				// total length minus a minimum-length parameter.
				if (variables.DM_FL > 0)
				{
					fl = variables.DM_FL;
				}
				else
				{
					fl = variables.DM_LG_TOT - sgmin;
				}
				// For each of the three fields the last matching record wins. If no record matches
				// on MA_TUBI, the property access below throws and the method returns false. An
				// empty list only adds a warning, keyed by its own text so that repeated runs
				// leave one entry.
				ArrayList lavvv = welveVia.XML_T_LAV_TUBI.GetInstance().FindTubes(variables.COIL_USE, variables.GEOM, variables.OperationOption01, variables.OperationOption09, fl);
				if (lavvv.Count > 0)
				{
					variables.LAV_TUBO_MA_TUBI_Y = null;
					foreach (XML_T_LAV_TUBO lavvvv in lavvv)
					{
						if (lavvvv.MA_TUBI == StringTable.Get(1705))
							variables.LAV_TUBO_MA_TUBI_Y = lavvvv;
						if (lavvvv.MA_HP_PT == StringTable.Get(1705))
							variables.LAV_TUBO_MA_HP_PT_Y = lavvvv;
						if (lavvvv.MA_HP_ST == StringTable.Get(1705))
							variables.LAV_TUBO_MA_HP_ST_Y = lavvvv;
					}
					if (variables.LAV_TUBO_MA_TUBI_Y.MA_TUBI == StringTable.Get(906))
						welveVia.ResultsLANBENOR.dicWarning[StringTable.Get(1595)] = StringTable.Get(1595);
				}
				else
				{
					welveVia.ResultsLANBENOR.dicWarning[StringTable.Get(1595)] = StringTable.Get(1595);
				}
				return true;
			}
			catch (Exception ex)
			{
				error = ex.Message;
				return false;
			}
		}
		/// <summary>
		/// Sets a default finned length, runs the simulation, derives the nominal power if it is
		/// missing, and fills the unset counts from the results. It then runs ComputeCoilGeometry,
		/// ApplyCircuitSplit and ComputeCircuitLengths in that order; the last reads MANDRINATURA
		/// and DimensionXRbMx set by the first. Afterwards the filled counts are set back to
		/// -999999.
		/// </summary>
		internal static bool PrepareGeometry(ref Variables variables, ref string error)
		{
			try
			{
				ParameterCache GB = ParameterCache.GetInstance();
				CoilCalculator calculator = new CoilCalculator();
				bool bSPIWithout = false;
				if (!variables.CALCOLO_VERIFICA)
				{
					double sgmin = ParameterCache.GetInstance().GetParameterValue(StringTable.Get(1076));
					double lmax = ParameterCache.GetInstance().GetParameterValue(StringTable.Get(2554));
					// For example, LG_TOT 1000, sgmin 40 and lmax 2000 give DM_FL = 1000 − 30 =
					// 970. At or above lmax the full sgmin is taken off, and DM_FL is later reset
					// so that ComputeCircuitLengths recomputes it from DM_LG_TOT.
					if (variables.DM_FL <= 0)
					{
						if (variables.DM_LG_TOT < lmax)
						{
							variables.DM_FL = variables.DM_LG_TOT - sgmin * 0.75;
						}
						else
						{
							variables.DM_FL = variables.DM_LG_TOT - sgmin;
							bSPIWithout = true;
						}
					}
				}
				calculator.RunSimulation(ref variables, ref error);
				// A non-empty error from the simulation returns false and leaves the message in
				// error.
				if (error == "")
				{
					if (variables.TH_TOT_PW_NOM == -999999)
					{
						// Scales the simulated power by the ratio of the requested air temperature
						// drop to the simulated one. For example, power 80, entering 27, requested
						// leaving 15 and simulated leaving 17 give 80 × 12 / 10 = 96.
						if (variables.TH_LAT_DB_RQ != -999999 && variables.TH_EAT_DB != -999999)
						{
							variables.TH_TOT_PW_NOM = welveVia.ResultsLANBENOR.TH_TOT_PW * (variables.TH_EAT_DB - variables.TH_LAT_DB_RQ) / (variables.TH_EAT_DB - welveVia.ResultsLANBENOR.TH_LAT_DB);
						}
						else
						{
							variables.TH_TOT_PW_NOM = welveVia.ResultsLANBENOR.TH_TOT_PW;
						}
						variables.TH_TOT_PW_RQ = variables.TH_TOT_PW_NOM * (1 + variables.TH_OVR_PW_RQ);
						variables.TH_TOT_PW_MX = variables.TH_TOT_PW_RQ * (1 + variables.TH_HIG_PW_OK);
						variables.TH_TOT_PW_MN = variables.TH_TOT_PW_RQ * (1 - variables.TH_LOW_PW_OK);
					}
					bool NN = false;
					bool TN = false;
					bool PN = false;
					bool VN = false;
					// Each flag records that the count was filled from the results, so that only
					// those counts are reset after the three geometry steps.
					if (variables.NumberR == -999999)
					{
						variables.NumberR = welveVia.ResultsLANBENOR.NR;
						NN = true;
					}
					if (variables.TurnsNt == -999999)
					{
						variables.TurnsNt = welveVia.ResultsLANBENOR.NT;
						TN = true;
					}
					if (variables.NumberP == -999999)
					{
						variables.NumberP = welveVia.ResultsLANBENOR.NP;
						PN = true;
					}
					if (variables.NV == -999999)
					{
						variables.NV = welveVia.ResultsLANBENOR.NV;
						VN = true;
					}
					if (bSPIWithout == true)
						variables.DM_FL = -999999;
					if (!ComputeCoilGeometry(ref variables, ref error))
						return false;
					if (!ApplyCircuitSplit(ref variables, ref error))
						return false;
					if (!ComputeCircuitLengths(ref variables, ref error))
						return false;
					if (NN)
						variables.NumberR = -999999;
					if (TN)
						variables.TurnsNt = -999999;
					if (PN)
						variables.NumberP = -999999;
					if (VN)
						variables.NV = -999999;
				}
				else
					return false;
				return true;
			}
			catch (Exception ex)
			{
				error = ex.Message;
				return false;
			}
		}
		/// <summary>
		/// Splits the circuit volumes across three bend-spacing classes and blends them by row
		/// count. From that it picks the largest bend spacing, DimensionXRbMx, and exactly one
		/// mandrel record. NteValue is read here as it stands; ApplyCircuitSplit sets it only
		/// afterwards.
		/// </summary>
		internal static bool ComputeCoilGeometry(ref Variables variables, ref string error)
		{
			try
			{
				ParameterCache GB = ParameterCache.GetInstance();
				double n = variables.NumberP;
				double ntu = variables.TurnsNt * variables.NumberR;
				double nab = variables.OP_35;
				double ned = Math.Truncate(ntu / variables.OP_35);
				double ta = (n - nab) / 2;
				double tb = 1 - ta;
				double va = Math.Round(variables.NV * ta, 0);
				double vb = Math.Round(variables.NV * tb, 0);
				double vna = va * ned / variables.NteValue;
				double vnb = vb * nab / variables.NteValue;
				double numtuseq = variables.NumberR / n;
				// NU_RA_ALI is at least 1. NV 12 with TurnsNt 20 gives 0.6, which is raised to 1,
				// so the fractional part, and with it numerotubiregrigli, is 0.
				variables.NU_RA_ALI = Math.Max(variables.NV / variables.TurnsNt, 1);
				var titetrunc = Math.Truncate(variables.NU_RA_ALI);
				var titetruncap = variables.NU_RA_ALI - titetrunc;
				var NNTOTMENOVIS = variables.NumberR - variables.NU_RA_ALI;
				var NNTOTMENOVISseq = NNTOTMENOVIS;
				var NNTOTMENOVISseqfrac = NNTOTMENOVISseq - Math.Truncate(NNTOTMENOVISseq);
				var NNTOTMENOVISseqtrunc = Math.Truncate(NNTOTMENOVIS);
				var NNTOTMENOVISseqseq = NNTOTMENOVISseqtrunc + (NNTOTMENOVISseqfrac == 0 ? 0 : 1);
				var numerotubiregrigli = Math.Truncate(variables.TurnsNt * titetruncap * 2);
				var NNTOTMENOVISseqmenogrigli = variables.NV - numerotubiregrigli;
				var ntm1coll = nab - 1;
				var ntm1pest = ned - 1;
				var ntm1coll1 = nab - 1;
				var ntm1pest1 = ned - 1;
				var vnacollbas = vnb;
				var vnapestbas = vna;
				var vnacollhigh = vnb;
				var vnapesthigh = vna;
				var volcollbas = vnacollbas * numerotubiregrigli / variables.NV;
				var volpestbas = vnapestbas * numerotubiregrigli / variables.NV;
				var volcollhigh = vnacollhigh * NNTOTMENOVISseqmenogrigli / variables.NV;
				var volpesthigh = vnapesthigh * NNTOTMENOVISseqmenogrigli / variables.NV;
				// Each ratio is the leftover rows over a count minus one, raised to at least 1,
				// then truncated and capped at 3. NumberR 4 with NU_RA_ALI 1 and nab 2 gives 3 / 1
				// = 3, so CORTA is 3 and LUNGA is 4.
				var xespBAS = Math.Max(NNTOTMENOVISseqtrunc / ntm1coll, 1);
				var xespPST = Math.Max(NNTOTMENOVISseqtrunc / ntm1pest, 1);
				var xespHIGH = Math.Max(NNTOTMENOVISseqseq / ntm1coll1, 1);
				var xespPST1 = Math.Max(NNTOTMENOVISseqseq / ntm1pest1, 1);
				var xespBASmax = Math.Min(Math.Truncate(xespBAS), 3);
				var xespPSTmax = Math.Min(Math.Truncate(xespPST), 3);
				var xespHIGHmax = Math.Min(Math.Truncate(xespHIGH), 3);
				var xespPST1max = Math.Min(Math.Truncate(xespPST1), 3);
				var multiplierxespBASmax = xespBASmax + 1;
				var multiplierxespPSTmax = xespPSTmax + 1;
				var multiplierxespHIGHmax = xespHIGHmax + 1;
				var multiplierxespPST1max = xespPST1max + 1;
				variables.MAX_INTERAX_CURVA_CORTA = Math.Max(xespBASmax, Math.Max(xespPSTmax, Math.Max(xespHIGHmax, xespPST1max)));
				variables.MAX_INTERAX_CURVA_LUNGA = Math.Max(multiplierxespBASmax, Math.Max(multiplierxespPSTmax, Math.Max(multiplierxespHIGHmax, multiplierxespPST1max)));
				// For any finite ratio the three weights in a class add up to 1. A ratio of 1.3
				// gives 0.7, 0.3 and 0. A ratio of 2.4 gives 0, 0.6 and 0.4. Ratios of 3 or more
				// give 0, 0 and 1.
				var kgammaBAS = xespBASmax == 1 ? multiplierxespBASmax - xespBAS : 0;
				var kgammaPST = xespPSTmax == 1 ? multiplierxespPSTmax - xespPST : 0;
				var kgammaHIGH = xespHIGHmax == 1 ? multiplierxespHIGHmax - xespHIGH : 0;
				var kgammaPST1 = xespPST1max == 1 ? multiplierxespPST1max - xespPST1 : 0;
				var kgammaBAS1 = kgammaBAS > 0 ? 1 - kgammaBAS : (xespBASmax == 2 ? multiplierxespBASmax - xespBAS : 0);
				var kgammaPST1mod = kgammaPST > 0 ? 1 - kgammaPST : (xespPSTmax == 2 ? multiplierxespPSTmax - xespPST : 0);
				var kgammaHIGH1 = kgammaHIGH > 0 ? 1 - kgammaHIGH : (xespHIGHmax == 2 ? multiplierxespHIGHmax - xespHIGH : 0);
				var kgammaPST11 = kgammaPST1 > 0 ? 1 - kgammaPST1 : (xespPST1max == 2 ? multiplierxespPST1max - xespPST1 : 0);
				var difkbas = xespBASmax == 1 ? 0 : (xespBASmax == 2 ? 1 - kgammaBAS1 : 1);
				var difkpst = xespPSTmax == 1 ? 0 : (xespPSTmax == 2 ? 1 - kgammaPST1mod : 1);
				var difkhigh = xespHIGHmax == 1 ? 0 : (xespHIGHmax == 2 ? 1 - kgammaHIGH1 : 1);
				var difkpst1 = xespPST1max == 1 ? 0 : (xespPST1max == 2 ? 1 - kgammaPST11 : 1);
				var totalebas = volcollbas * kgammaBAS;
				var totalepst = volpestbas * kgammaPST;
				var totalehigh = volcollhigh * kgammaHIGH;
				var totalepst1 = volpesthigh * kgammaPST1;
				var totaleb2as = volcollbas * kgammaBAS1;
				var totaleb2pst = volpestbas * kgammaPST1mod;
				var totaleb2high = volcollhigh * kgammaHIGH1;
				var totaleb2pst1 = volpesthigh * kgammaPST11;
				var totala1as = volcollbas * difkbas;
				var totala1pst = volpestbas * difkpst;
				var totala1high = volcollhigh * difkhigh;
				var totala1pst1 = volpesthigh * difkpst1;
				var varstd = totalebas + totalepst + totalehigh + totalepst1;
				var varpas = totaleb2as + totaleb2pst + totaleb2high + totaleb2pst1;
				var varps1 = totala1as + totala1pst + totala1high + totala1pst1;
				// Blends by NumberR / 2 / TurnsNt. For example, 4 rows and 20 turns give 0.1, so
				// 90% of each total keeps its class. With fewer than 3 rows the first two classes
				// feed TOTALE_STD; with more than 2 they feed TOTALE_PO.
				var num1fatt = variables.NumberR / 2 / variables.TurnsNt;
				var fatt1fatt = 1 - num1fatt;
				var varNR1as = variables.NumberR < 3 ? varstd + varpas : 0;
				var varNR1pst = variables.NumberR > 2 ? varstd + varpas : 0;
				var varNR1pst1 = varps1;
				variables.TOTALE_STD = varstd * fatt1fatt + varNR1as * num1fatt;
				variables.TOTALE_PO = varpas * fatt1fatt + varNR1pst * num1fatt;
				variables.TOTALE_SP = varps1 * fatt1fatt + varNR1pst1 * num1fatt;
				// Uses the long spacing only when some volume falls in the PO or SP totals.
				variables.DM_IAX_MAX_RB = (variables.TOTALE_SP + variables.TOTALE_PO) == 0 ? variables.MAX_INTERAX_CURVA_CORTA : variables.MAX_INTERAX_CURVA_LUNGA;
				// For example, DM_IAX_MAX_RB 4, tube diameter 9.52 and a gap parameter of 2 give
				// DM_X_RB_PT + trunc(2 × 11.52) = DM_X_RB_PT + 23.
				variables.DimensionXRbMx = (variables.NU_RB_PT + variables.NU_RB_SP) == 0 ? variables.GEOMETRIA.DM_X_RB_ST : variables.GEOMETRIA.DM_X_RB_PT + Math.Truncate((variables.DM_IAX_MAX_RB - 2) * (variables.GEOMETRIA.DM_DIA_TB + ParameterCache.GetInstance().GetParameterValue(StringTable.Get(2563))));
				double fl = 0;
				if (variables.DM_FL > 0)
					fl = variables.DM_FL;
				else
					fl = variables.DM_LG_TOT - ParameterCache.GetInstance().GetParameterValue(StringTable.Get(1076));
				// Needs both tube-processing records from ComputeTubeLayout. Zero or several
				// mandrel matches fail the design with one fixed message.
				var mandrinaturacoll = welveVia.XML_T_MANDRINATURE.GetInstance().SelectBestMatch(variables.COIL_USE, variables.GEOM, variables.NumberR, fl, variables.TurnsNt, variables.OperationOption01, variables.OperationOption09, variables.LAV_TUBO_MA_HP_ST_Y.MA_HP_ST, variables.LAV_TUBO_MA_HP_PT_Y.MA_HP_PT);
				if (mandrinaturacoll.Count == 1)
				{
					XML_T_MANDRINATURA mandrinaturacoll2 = (XML_T_MANDRINATURA)mandrinaturacoll[0];
					variables.MANDRINATURA = mandrinaturacoll2;
				}
				else
				{
					error = StringTable.Get(2572);
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				error = ex.Message;
				return false;
			}
		}
		/// <summary>
		/// Sets per-group power, collector, mandrel and circuit counts from the split record's ID
		/// (1 to 6; other IDs leave these fields as they were). It then recomputes NV, NteValue,
		/// NU_TU_SALT and the NV2–NV4 and NvOne split according to OP_OTT_CIRC_DX.
		/// </summary>
		internal static bool ApplyCircuitSplit(ref Variables variables, ref string error)
		{
			try
			{
				ParameterCache GB = ParameterCache.GetInstance();
				double f1m = GB.GetParameterValue(StringTable.Get(2583));
				double scambio = GB.GetParameterValue(StringTable.Get(2592));
				double pgas = GB.GetParameterValue(StringTable.Get(2601));
				double pgco = GB.GetParameterValue(StringTable.Get(2610));
				double pglu = GB.GetParameterValue(StringTable.Get(2619));
				double xpmx = GB.GetParameterValue(StringTable.Get(2628));
				double delta = GB.GetParameterValue(StringTable.Get(2637));
				double Lunghezzatubo = GB.GetParameterValue(StringTable.Get(2646));
				int plant = XML_T_OPTIONS.GetInstance().FindOptionId(StringTable.Get(1233), StringTable.Get(1244));
				if (variables.SUDDCIRC_COLL.ID == 1)
				{
					// In every case ThicknessPw1 × NU_COL1 + ThicknessPw2 × NU_COL2 equals
					// TH_TOT_PW_RQ. For ID 5 that is 1/2 + 2 × 1/4.
					variables.ThicknessPw1 = variables.TH_TOT_PW_RQ;
					variables.ThicknessPw2 = 0;
					variables.NU_COL1 = 1;
					variables.NU_COL2 = 0;
					variables.NU_COL3 = 1;
					variables.NU_COL4 = 0;
					variables.MandrelNumber1 = 1;
					variables.MandrelNumber2 = 0;
					variables.MandrelNumber3 = 1;
					variables.MandrelNumber4 = 0;
					variables.NvDistance1 = variables.NV;
					variables.NvDistance2 = 0;
					variables.DiNvNumber1 = 1;
					variables.DiNvNumber2 = 0;
				}
				else if (variables.SUDDCIRC_COLL.ID == 2)
				{
					variables.ThicknessPw1 = variables.TH_TOT_PW_RQ / 2;
					variables.ThicknessPw2 = 0;
					variables.NU_COL1 = 2;
					variables.NU_COL2 = 0;
					variables.NU_COL3 = 2;
					variables.NU_COL4 = 0;
					variables.MandrelNumber1 = 2;
					variables.MandrelNumber2 = 0;
					variables.MandrelNumber3 = 2;
					variables.MandrelNumber4 = 0;
					variables.NvDistance1 = Math.Ceiling(variables.NV / 2.0);
					variables.NvDistance2 = 0;
					variables.DiNvNumber1 = 2;
					variables.DiNvNumber2 = 0;
				}
				else if (variables.SUDDCIRC_COLL.ID == 3)
				{
					variables.ThicknessPw1 = 2 * variables.TH_TOT_PW_RQ / 3;
					variables.ThicknessPw2 = variables.TH_TOT_PW_RQ / 3;
					variables.NU_COL1 = 1;
					variables.NU_COL2 = 1;
					variables.NU_COL3 = 1;
					variables.NU_COL4 = 1;
					variables.MandrelNumber1 = 1;
					variables.MandrelNumber2 = 1;
					variables.MandrelNumber3 = 1;
					variables.MandrelNumber4 = 1;
					// For example, NV 10 gives NvDistance2 = ceil(10 / 3) = 4 and NvDistance1 = 6.
					variables.NvDistance2 = Math.Ceiling(variables.NV / 3.0);
					variables.NvDistance1 = variables.NV - variables.NvDistance2;
					variables.DiNvNumber1 = 1;
					variables.DiNvNumber2 = 1;
				}
				else if (variables.SUDDCIRC_COLL.ID == 4)
				{
					variables.ThicknessPw1 = variables.TH_TOT_PW_RQ / 3;
					variables.ThicknessPw2 = 0;
					variables.NU_COL1 = 3;
					variables.NU_COL2 = 0;
					variables.NU_COL3 = 3;
					variables.NU_COL4 = 0;
					variables.MandrelNumber1 = 3;
					variables.MandrelNumber2 = 0;
					variables.MandrelNumber3 = 3;
					variables.MandrelNumber4 = 0;
					variables.NvDistance1 = Math.Ceiling(variables.NV / 3.0);
					variables.NvDistance2 = 0;
					variables.DiNvNumber1 = 3;
					variables.DiNvNumber2 = 0;
				}
				else if (variables.SUDDCIRC_COLL.ID == 5)
				{
					variables.ThicknessPw1 = variables.TH_TOT_PW_RQ / 2;
					variables.ThicknessPw2 = variables.TH_TOT_PW_RQ / 4;
					variables.NU_COL1 = 1;
					variables.NU_COL2 = 2;
					variables.NU_COL3 = 1;
					variables.NU_COL4 = 2;
					variables.MandrelNumber1 = 1;
					variables.MandrelNumber2 = 2;
					variables.MandrelNumber3 = 1;
					variables.MandrelNumber4 = 2;
					variables.NvDistance2 = Math.Ceiling(variables.NV / 3.0);
					variables.NvDistance1 = variables.NV - variables.NvDistance2;
					variables.DiNvNumber1 = 1;
					variables.DiNvNumber2 = 2;
				}
				else if (variables.SUDDCIRC_COLL.ID == 6)
				{
					variables.ThicknessPw1 = variables.TH_TOT_PW_RQ / 4;
					variables.ThicknessPw2 = 0;
					variables.NU_COL1 = 4;
					variables.NU_COL2 = 0;
					variables.NU_COL3 = 4;
					variables.NU_COL4 = 0;
					variables.MandrelNumber1 = 4;
					variables.MandrelNumber2 = 0;
					variables.MandrelNumber3 = 4;
					variables.MandrelNumber4 = 0;
					variables.NvDistance1 = Math.Ceiling(variables.NV / 4.0);
					variables.NvDistance2 = 0;
					variables.DiNvNumber1 = 4;
					variables.DiNvNumber2 = 0;
				}
				variables.KG_DIST1 = 0;
				variables.KG_DIST2 = 0;
				var ntuTotali = variables.TurnsNt * variables.NumberR;
				// For example, 80 tubes and NumberP 6 give NV 13, NteValue 78 and NU_TU_SALT 2.
				// OP_10 3 drops to 2 when fewer tubes are left over than there are rows.
				if (variables.OP_OTT_CIRC_DX == Convert.ToInt32(1) || variables.OP_OTT_CIRC_DX == Convert.ToInt32(4))
				{
					double np = variables.NumberP;
					variables.NV = (int)Math.Truncate(ntuTotali / np);
					variables.NteValue = np * variables.NV;
					variables.NU_TU_SALT = ntuTotali - variables.NteValue;
					if (variables.OP_10 == 3)
						if (variables.NU_TU_SALT < variables.NumberR)
							variables.OP_10 = 2;
					// NV3 is the rounded cumulative share minus NV2, so NV2 + NV3 follows NV ×
					// (SPLIT2 + SPLIT3). With SPLIT2 0.3, SPLIT3 0.2 and SPLIT4 0.1, NV 13 gives
					// NV2 4, NV3 Math.Round(2.5) = 2 (midpoints round to even), NV4 1 and NvOne 6.
					variables.NV2 = (int)Math.Round(variables.NV * variables.SUDDCIRC_COLL.SPLIT2, 0);
					variables.NV3 = (int)Math.Round(variables.NV * (variables.SUDDCIRC_COLL.SPLIT2 + variables.SUDDCIRC_COLL.SPLIT3) - variables.NV2, 0);
					variables.NV4 = (int)Math.Round(variables.NV * variables.SUDDCIRC_COLL.SPLIT4, 0);
					variables.NvOne = variables.NV - variables.NV2 - variables.NV3 - variables.NV4;
				}
				else if (variables.OP_OTT_CIRC_DX == Convert.ToInt32(3))
				{
					// Takes f1m tubes off when OP_10 is 3, plus one more if the rest is odd, so
					// that NteValue is even. For example, 80 tubes with OP_10 not 3 keep all 80.
					double nticomp = (variables.OP_10 == Convert.ToInt32(3) ? f1m : 0);
					double offset = ((ntuTotali - nticomp) == (Math.Truncate((ntuTotali - nticomp) / 2) * 2) ? 0 : 1);
					double ntiTotNoCompens = nticomp + offset;
					variables.NteValue = ntuTotali - ntiTotNoCompens;
					double numTuCircEqAck = variables.NteValue / variables.NV;
					double circPari = 0;
					// Below the scambio limit the tubes per circuit are rounded to two decimals in
					// Floor mode and NV is recomputed. For example, 80 / 12 = 6.67 gives 6.66, NV
					// trunc(80 / 6.66) = 12 and NteValue 79.92.
					if (numTuCircEqAck < scambio)
					{
						numTuCircEqAck = RoundingHelper.Round(numTuCircEqAck, 2, RoundingMode.Floor);
						circPari = numTuCircEqAck;
						variables.NV = System.Convert.ToInt32(Math.Truncate(variables.NteValue / numTuCircEqAck));
						variables.NteValue = numTuCircEqAck * variables.NV;
						variables.NU_TU_SALT = ntuTotali - variables.NteValue;
					}
					else
					{
						// Otherwise circPari is the largest even number not above the ratio, so
						// 6.67 gives 6, and tA = 0.335 and tB = 0.665 add up to 1.
						circPari = Math.Truncate(numTuCircEqAck / 2) * 2;
					}
					double tA = (numTuCircEqAck - circPari) / 2;
					double tB = 1 - (numTuCircEqAck - circPari) / 2;
					double ta1 = variables.NV * tA;
					double tb1 = variables.NV * tB;
					double va = RoundingHelper.Round(ta1 * variables.SUDDCIRC_COLL.SPLIT2, 1, RoundingMode.Nearest);
					double vna = RoundingHelper.Round(variables.NV * variables.SUDDCIRC_COLL.SPLIT2 - va, 1, RoundingMode.Nearest);
					variables.NV2 = (int)(va + vna);
					double vb = RoundingHelper.Round(tb1 * (variables.SUDDCIRC_COLL.SPLIT2 + variables.SUDDCIRC_COLL.SPLIT3) - vna, 1, RoundingMode.Nearest);
					double vnb = RoundingHelper.Round(variables.NV * (variables.SUDDCIRC_COLL.SPLIT2 + variables.SUDDCIRC_COLL.SPLIT3) - (vna + va + vb), 1, RoundingMode.Nearest);
					variables.NV3 = (int)(vnb + vb);
					double vc = RoundingHelper.Round(ta1 * variables.SUDDCIRC_COLL.SPLIT4, 1, RoundingMode.Nearest);
					double vnc = RoundingHelper.Round(variables.NV * variables.SUDDCIRC_COLL.SPLIT4 - vc, 1, RoundingMode.Nearest);
					variables.NV4 = (int)(vc + vnc);
					// at + bt equals NV − NV2 − NV3 − NV4, so NvOne takes whatever the split
					// shares leave, truncated to an int.
					double at = ta1 - va - vnb - vc;
					double bt = variables.NV - variables.NV2 - variables.NV3 - variables.NV4 - at;
					variables.NvOne = (int)(at + bt);
				}
				return true;
			}
			catch (Exception ex)
			{
				error = ex.Message;
				return false;
			}
		}
		/// <summary>
		/// Sets the pitches and lengths at both tube ends from OP_41, OP_13, OP_20 and OP_40, then
		/// completes whichever of DM_FL and DM_LG_TOT is missing. Two of the length checks only set
		/// error and carry on; the check for OP_20 above 1 with a given DmPgluSak returns false.
		/// </summary>
		internal static bool ComputeCircuitLengths(ref Variables variables, ref string error)
		{
			try
			{
				ParameterCache GB = ParameterCache.GetInstance();
				double scambio = GB.GetParameterValue(StringTable.Get(2655));
				double pgas = GB.GetParameterValue(StringTable.Get(2664));
				double delta = GB.GetParameterValue(StringTable.Get(2263));
				double pgco = GB.GetParameterValue(StringTable.Get(2673));
				double pglu = GB.GetParameterValue(StringTable.Get(2563));
				double xpmx = GB.GetParameterValue(StringTable.Get(2682));
				double Lunghezzatubo = GB.GetParameterValue(StringTable.Get(2691));
				double pglus = GB.GetParameterValue(StringTable.Get(2700));
				double pgmax = GB.GetParameterValue(StringTable.Get(2709));
				// With no given value, OP_41 1 uses the mandrel pitch when DimensionXRbMx fits
				// inside it, and otherwise widens it by the bend spacing as ComputeCoilGeometry
				// does. DimensionXpMx is the largest of the three widths.
				if (variables.DmPgluSpk == -999999)
				{
					if (variables.OP_41 == 2)
					{
						variables.DimensionPgluSp = pgco;
						variables.DimensionPgcoSp = pgco;
					}
					else if (variables.OP_41 == 1)
					{
						if (variables.DimensionXRbMx <= variables.MANDRINATURA.DM_PG_TB_ST)
							variables.DimensionPgluSp = variables.MANDRINATURA.DM_PG_TB_ST;
						else
							variables.DimensionPgluSp = variables.MANDRINATURA.DM_PG_TB_ST + Math.Truncate((variables.DM_IAX_MAX_RB - 2) * (variables.GEOMETRIA.DM_DIA_TB + pglu));
					}
					variables.DimensionXpMx = Math.Max(variables.DimensionPgluSp, Math.Max(variables.DimensionPgcoSp, variables.DimensionXRbMx));
				}
				else if (variables.DmPgluSpk > 0)
				{
					if (variables.DimensionXRbMx > variables.DmPgluSpk)
						error = StringTable.Get(2718);
					if (variables.OP_41 == 2)
					{
						variables.DimensionPgluSp = pgco;
						variables.DimensionPgcoSp = pgco;
					}
					else if (variables.OP_41 == 1)
					{
						variables.DimensionPgluSp = variables.DmPgluSpk;
					}
					variables.DimensionXpMx = variables.DmPgluSpk;
				}
				// The OP_13 block near the end assigns DimensionPgcoSp again, so that later value
				// is the one that remains.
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
						variables.DimensionPgcoSp = pgas;
					}
				}
				// When the circuit count (NALIM_PREL if NV is unset) equals the collector count
				// NC, LengthL2 is just the mandrel pitch; otherwise it adds the collector
				// diameter, the nipple lengths and half of xpmx.
				if ((variables.NV == -999999 ? variables.NALIM_PREL : variables.NV) == variables.SUDDCIRC_COLL.NC)
				{
					variables.LengthL2 = variables.MANDRINATURA.DM_PG_TB_ST;
				}
				else
				{
					variables.LengthL2 = variables.DM_DIA_C1 + variables.GEOMETRIA.DM_LG_NIP + variables.GEOMETRIA.DM_X_NIP_SP + xpmx / 2;
				}
				// For example, NV 4 and NC 4 give a ratio of 1, so LengthL2 is the mandrel pitch
				// plus pglus unless this is a verification or DM_LG_TOT is unset. A ratio below 1
				// leaves Length1 unchanged.
				if (variables.DmPgluSak == -999999)
				{
					if ((variables.NV == -999999 ? variables.NALIM_PREL : variables.NV) / variables.SUDDCIRC_COLL.NC == 1)
					{
						if (variables.CALCOLO_VERIFICA == true)
							variables.LengthL2 = variables.MANDRINATURA.DM_PG_TB_ST;
						else if (variables.DM_LG_TOT == -999999)
							variables.LengthL2 = variables.MANDRINATURA.DM_PG_TB_ST;
						else
							variables.LengthL2 = variables.MANDRINATURA.DM_PG_TB_ST + pglus;
						if (variables.OP_20 == 1)
							variables.Length1 = variables.LengthL2;
						else if (variables.OP_20 > 1)
							variables.Length1 = variables.LengthL2 + xpmx / 2;
					}
					else if ((variables.NV == -999999 ? variables.NALIM_PREL : variables.NV) / variables.SUDDCIRC_COLL.NC > 1)
					{
						if (variables.OP_20 == 1)
						{
							variables.Length1 = variables.LengthL2;
						}
						else if (variables.OP_20 > 1)
						{
							variables.Length1 = variables.LengthL2 + xpmx / 2 + scambio;
						}
					}
				}
				else if (variables.DmPgluSak > 0)
				{
					variables.Length1 = variables.DmPgluSak;
					if ((variables.NV == -999999 ? variables.NALIM_PREL : variables.NV) / variables.SUDDCIRC_COLL.NC == 1)
					{
						if (variables.CALCOLO_VERIFICA == true)
							variables.LengthL2 = variables.MANDRINATURA.DM_PG_TB_ST;
						else if (variables.DM_LG_TOT == -999999)
							variables.LengthL2 = variables.MANDRINATURA.DM_PG_TB_ST;
						else
							variables.LengthL2 = variables.MANDRINATURA.DM_PG_TB_ST + pglus;
					}
					if (variables.OP_20 == 1)
					{
						if (variables.LengthL2 > variables.Length1)
							error = StringTable.Get(2729);
					}
					else if (variables.OP_20 > 1)
					{
						if (variables.LengthL2 > variables.Length1 - xpmx / 2 - scambio)
						{
							error = StringTable.Get(2740);
							return false;
						}
					}
				}
				if (variables.OP_41 == 2)
				{
					variables.DimensionPgluSa = pgco;
					variables.DimensionPgcoSa = pgco;
				}
				else if (variables.OP_41 == 1)
				{
					if (variables.OP_20 == 1)
					{
						variables.DimensionPgluSa = pgas;
						variables.DimensionPgcoSa = pgas;
					}
					else if (variables.OP_20 > 1)
					{
						variables.DimensionPgluSa = variables.Length1;
						if (variables.OP_40 < 3)
							variables.DimensionPgcoSa = pgas;
						else
							variables.DimensionPgcoSa = variables.DimensionPgluSa;
					}
				}
				variables.DimensionXaMx = variables.Length1;
				// For example, DM_FL 970, DimensionXpMx 40 and DimensionXaMx 60 give DM_LG_TOT
				// 1070 when it is unset. Going the other way, a given total minus both ends gives
				// DM_FL.
				if (variables.DM_FL != -999999)
				{
					if (variables.DM_LG_TOT == -999999)
						variables.DM_LG_TOT = variables.DM_FL + variables.DimensionXpMx + variables.DimensionXaMx;
				}
				else if (variables.DM_LG_TOT != -999999 && variables.DM_FL == -999999)
				{
					variables.DM_FL = variables.DM_LG_TOT - variables.DimensionXpMx - variables.DimensionXaMx;
				}
				// These assignments run after the OP_41 block, so DimensionPgcoSa always ends up
				// as delta, and so does DimensionPgluSa when OP_20 is 1.
				if (variables.OP_20 == 1)
				{
					variables.DimensionPgluSa = delta;
					variables.DimensionPgcoSa = delta;
					variables.DimensionCpglSa = variables.DimensionCpgSaSp;
					variables.DimensionCpgcSa = variables.DimensionCpgSaSp;
				}
				else
				{
					variables.DimensionPgcoSa = delta;
					variables.DimensionCpglSa = variables.DimensionCpgSaSp;
					variables.DimensionCpgcSa = 0;
				}
				if (variables.OP_13 == 1)
				{
					variables.DimensionPgcoSp = variables.DimensionPgluSp;
					variables.DimensionCpglSp = 0;
					variables.DimensionCpgcSp = 0;
				}
				else if (variables.OP_13 < 4)
				{
					variables.DimensionPgcoSp = delta;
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
				error = ex.Message;
				return false;
			}
		}
		/// <summary>
		/// Reads six parameters and returns true. It returns false with the message only if one of
		/// the lookups throws.
		/// </summary>
		internal static bool VerifyInputs(string input, ref Variables variables, ref string error)
		{
			try
			{
				ParameterCache GB = ParameterCache.GetInstance();
				double f1m = GB.GetParameterValue(StringTable.Get(2655));
				double scambio = GB.GetParameterValue(StringTable.Get(2664));
				double pgco = GB.GetParameterValue(StringTable.Get(2673));
				double pgma = GB.GetParameterValue(StringTable.Get(2563));
				double xpmx = GB.GetParameterValue(StringTable.Get(2682));
				double lunghezzatubo = GB.GetParameterValue(StringTable.Get(2691));
				return true;
			}
			catch (Exception ex)
			{
				error = ex.Message;
				return false;
			}
		}
		/// <summary>
		/// Walks RowCounts downward from RowIndex. For each row count it tries every candidate not
		/// yet marked, evaluates it with CoilCalculator and copies the results back. The best power
		/// match is kept in bestVariables. Variants whose pressure drop lies in [rangefpd,
		/// TH_FPD_OK] with enough power are stored; otherwise NumberP is stepped by two through
		/// paDaristampede.
		/// </summary>
		internal static bool SearchVariants(ref VariableList variantList, UnitConfiguration unitConfig, ref Variables variables, ref Variables bestVariables, string context, ref string error)
		{
			try
			{
				ParameterCache GB = ParameterCache.GetInstance();
				CoilCalculator calculator = new CoilCalculator();
				List<double> listapa = new List<double>();
				foreach (string filenamecheckIndpr7 in ValidationHelper.LoadXmlValues(ParameterCache.GetInstance().ConfigFilePath, StringTable.Get(2751), StringTable.Get(2760)))
				{
					listapa.Add(ValidationHelper.ParseDecimal(filenamecheckIndpr7));
				}
				bool a = true;
				int i = rowIndex + 1;
				double rowsnumber = 0;
				double pgcoab = GB.GetParameterValue(StringTable.Get(2592));
				double d1pres = GB.GetParameterValue(StringTable.Get(2771));
				bool utilizzoTotaleMassimo = false;
				List<double> louTemptyPA = new List<double>();
				List<string> lOUTcheck = new List<string>();
				// A start index of -1 (row count not listed) reads no row, as the loop stops at once.
				double numtubiTot = rowIndex < 0 ? 0 : variables.TurnsNt * RowCounts[rowIndex];
				double numTubiMassMatProm = Math.Truncate(numtubiTot / variables.OP_35);
				double numTubiMassMatProm2 = variables.OP_35;
				double pastabassa = -999999;
				bool cicloContinuo = true;
				double paDaristampede = variables.NumberP;
				while (a == true)
				{
					// The search moves to the next lower row index only while no variant has been
					// stored yet in this pass (cicloContinuo) or every candidate is marked.
					// Otherwise a break from the candidate loop retries the same row count with
					// the new paDaristampede.
					if (cicloContinuo || louTemptyPA.Count == pressureCandidates.Count)
					{
						louTemptyPA.Clear();
						i--;
						// Stops when no stored variant has the previous row count. Otherwise it
						// marks every candidate at or above that variant's PA as done for the new
						// row.
						if (variantList.Count > 0)
						{
							bool louVuota = true;
							foreach (Variables louTemp in variantList.Items)
							{
								if (louTemp.NumberR == rowsnumber)
								{
									louVuota = false;
									foreach (double val in PressureCandidates)
									{
										if (val >= louTemp.PA && !louTemptyPA.Contains(val))
											louTemptyPA.Add(val);
									}
								}
							}
							if (louVuota)
								break;
						}
						else if (bestVariables.TH_TOT_PW != 0 && bestVariables.TH_TOT_PW != 999999 && bestVariables.TH_TOT_PW != -999999)
							break;
					}
					if (i < 0 || i > rowCounts.Count - 1)
						break;
					rowsnumber = rowCounts[i];
					if (rowsnumber == -999999 || rowsnumber == 999999)
					{
						break;
					}
					if (!variables.CALCOLO_VERIFICA)
					{
						// For example, 4 rows, TurnsNt 20 and OP_35 2 give 80 tubes and an upper
						// limit of 40. paDaristampede 6 gives NumberP 6, NV 13, NU_TU_SALT 2 and
						// NteValue 78. A paDaristampede outside [OP_35, limit] ends the search.
						numtubiTot = rowsnumber * variables.TurnsNt;
						numTubiMassMatProm = Math.Truncate(numtubiTot / variables.OP_35);
						if (paDaristampede < numTubiMassMatProm2 || paDaristampede > numTubiMassMatProm)
							break;
						variables.NumberP = Math.Min(paDaristampede, numTubiMassMatProm);
						variables.NV = System.Convert.ToInt32(Math.Truncate(numtubiTot / variables.NumberP));
						variables.NU_TU_SALT = variables.TurnsNt * rowsnumber - variables.NumberP * variables.NV;
						variables.NteValue = numtubiTot - variables.NU_TU_SALT;
					}
					foreach (double pa in pressureCandidates)
					{
						if (!louTemptyPA.Contains(pa))
						{
							// Each candidate is evaluated on a copy, so the PA, row count and
							// results written below do not change the caller's record.
							Variables tempVARIABLE = new Variables(variables, unitConfig);
							tempVARIABLE.PA = pa;
							tempVARIABLE.NumberR = rowsnumber;
							tempVARIABLE.KG_NASTRO = 0;
							if (tempVARIABLE.PA != 0)
							{
								ArrayList alPre02 = welveVia.XML_T_PRESSE.GetInstance().FindBestPress(tempVARIABLE.GEOMETRIA.ID, tempVARIABLE.SURF, tempVARIABLE.OP_44, tempVARIABLE.OP_48, tempVARIABLE.PA, tempVARIABLE.TurnsNt, tempVARIABLE.NumberR);
								if (alPre02.Count == 0)
								{
									error = StringTable.Get(2780);
									return false;
								}
								XML_T_PRESSA Presso = (XML_T_PRESSA)alPre02[0];
								tempVARIABLE.PRESSA = Presso;
								utilizzoTotaleMassimo = false;
								string location = "";
								string tipo = "";
								// OP_44 2, 3 or 5 looks fins up by location with no type.
								// Otherwise the type follows the row count, and row counts outside
								// 1 to 12 fail the search.
								if (tempVARIABLE.OP_44 == 2 || tempVARIABLE.OP_44 == 3 || tempVARIABLE.OP_44 == 5)
									location = StringTable.Get(1705);
								else
								{
									if (rowsnumber == 1 || rowsnumber == 2 || rowsnumber == 3 || rowsnumber == 4 || rowsnumber == 6 || rowsnumber == 11 || rowsnumber == 12)
										tipo = StringTable.Get(1708);
									else if (rowsnumber == 5)
										tipo = StringTable.Get(1711);
									else if (rowsnumber == 7)
										tipo = StringTable.Get(1714);
									else if (rowsnumber == 8)
										tipo = StringTable.Get(1717);
									else if (rowsnumber == 9)
										tipo = StringTable.Get(909);
									else if (rowsnumber == 10)
										tipo = StringTable.Get(1257);
									else
									{
										error = StringTable.Get(2791);
										return false;
									}
								}
								ArrayList alPre001 = welveVia.XML_T_ALETTE.GetInstance().FindLowestFin(tempVARIABLE.GEOM, tempVARIABLE.OperationOption02, tempVARIABLE.SURF, location, tipo, tempVARIABLE.OperationOption03, tempVARIABLE.OP_44, tempVARIABLE.NumberR, tempVARIABLE.PA);
								XML_T_ALETTA aletta = (XML_T_ALETTA)alPre001[0];

								// If no fin is found for a special type, the lookup is retried
								// once with the default type. A fin ID of 0 after that fails the
								// search.
								if (aletta.ID == 0)
								{
									if (tipo != StringTable.Get(1708))
									{
										if (tipo != "")
										{
											tipo = StringTable.Get(1708);
											alPre001 = welveVia.XML_T_ALETTE.GetInstance().FindLowestFin(tempVARIABLE.GEOM, tempVARIABLE.OperationOption02, tempVARIABLE.SURF, location, tipo, tempVARIABLE.OperationOption03, tempVARIABLE.OP_44, tempVARIABLE.NumberR, tempVARIABLE.PA);
										}
									}
								}
								aletta = (XML_T_ALETTA)alPre001[0];
								if (aletta.ID == 0)
								{
									error = StringTable.Get(2802);
									return false;
								}
								tempVARIABLE.NU_RA_UT = aletta.NU_RA_NAS;
								tempVARIABLE.CONSUMO_NASTRO_X_RANGO = aletta.DM_LAR_NAS / tempVARIABLE.NU_RA_UT;
								tempVARIABLE.ALETTA = aletta;
								double lunghezzatubo = GB.GetParameterValue(StringTable.Get(2813));
								// The fin count is length over PA times the tube count. For
								// example, DM_FL 970, PA 2.5 and 80 tubes give 388 × 80 = 31040,
								// which together with the strip width, pitch and press scrap
								// factor gives KG_NASTRO.
								tempVARIABLE.NU_COL_TOT = (tempVARIABLE.DM_FL / tempVARIABLE.PA) * (tempVARIABLE.TurnsNt * tempVARIABLE.NumberR);
								tempVARIABLE.KG_NASTRO = (tempVARIABLE.ALETTA.KG_M2_FIN * tempVARIABLE.NU_COL_TOT * (tempVARIABLE.ALETTA.DM_LAR_NAS / tempVARIABLE.NU_RA_UT) * (tempVARIABLE.GEOMETRIA.DM_PAS_TU * (1 + tempVARIABLE.PA * lunghezzatubo / 100)) / 1000000.0) * (1 + tempVARIABLE.PRESSA.MA_PR_SCA);
							}
							if (!tempVARIABLE.CALCOLO_VERIFICA)
							{
								if (pastabassa != -999999 && pastabassa != tempVARIABLE.NV)
									tempVARIABLE.NV = (int)pastabassa;
								int result = calculator.Evaluate(tempVARIABLE, ref error);
								// The tried-combination key is PA, NumberR and NumberP joined as
								// text. PA 2.5, 4 rows and NumberP 6 give "2.546".
								lOUTcheck.Add(tempVARIABLE.PA.ToString() + tempVARIABLE.NumberR.ToString() + tempVARIABLE.NumberP.ToString());
								// After an evaluation error, NumberP steps down by two if that
								// value is untried, and otherwise up by two. If both neighbours
								// have been tried, it skips to the next candidate. In every case
								// the error is cleared.
								if (error != "")
								{
									if (!lOUTcheck.Contains(tempVARIABLE.PA.ToString() + tempVARIABLE.NumberR.ToString() + (tempVARIABLE.NumberP - 2).ToString()))
									{
										paDaristampede = Math.Max(tempVARIABLE.NumberP - 2, numTubiMassMatProm2);
									}
									else if (lOUTcheck.Contains(tempVARIABLE.PA.ToString() + tempVARIABLE.NumberR.ToString() + (tempVARIABLE.NumberP + 2).ToString()))
									{
										error = "";
										continue;
									}
									else
										paDaristampede = Math.Min(tempVARIABLE.NumberP + 2, numTubiMassMatProm);
									error = "";
									break;
								}
							}
							else
							{
								int result = calculator.Evaluate(tempVARIABLE, ref error);
							}
							CopyResults(ref tempVARIABLE);
							// The record closest in power to TH_TOT_PW_RQ wins. With RQ 150, a
							// best of 140 (off by 10) is replaced by 155 (off by 5). A best with
							// no COIL_USE is always replaced.
							double thpw = Math.Abs(tempVARIABLE.TH_TOT_PW - tempVARIABLE.TH_TOT_PW_RQ);
							double thpw2 = Math.Abs(bestVariables.TH_TOT_PW - tempVARIABLE.TH_TOT_PW_RQ);
							if (thpw < thpw2 || bestVariables.COIL_USE == "" || bestVariables.COIL_USE == null)
								bestVariables = new Variables(tempVARIABLE, unitConfig);
							int ctrl = 0;
							// rangefpd is the lower drop bound, at least 0.1. For example,
							// TH_FPD_RQ 25, minimum 20%, OP_35 2 and NumberP 6 give 25 × (1 − 0.2
							// − min(0.333, 0.553)) = 11.67.
							double rangefpd = Math.Max(tempVARIABLE.TH_FPD_RQ * (1 - tempVARIABLE.TH_PERC_FPD_MIN / 100 - Math.Min(numTubiMassMatProm2 / tempVARIABLE.NumberP, (1 - (Math.Pow(tempVARIABLE.TH_PERC_FPD_MIN / 100, 0.5))))), 0.1);
							if (!tempVARIABLE.CALCOLO_VERIFICA)
							{
								if (ctrl > 10)
									break;
								ctrl++;
								// Drop too high: the candidate is marked if NumberP − 2 was
								// already tried or power is short. Otherwise NumberP drops by 2 ×
								// min(4, trunc(drop / required)); drop 60 with required 25 takes
								// 10 down to 6, but only by 2 if that target is already set.
								if (tempVARIABLE.ThermalCdpdTotal > tempVARIABLE.TH_FPD_OK)
								{

									if (lOUTcheck.Contains(tempVARIABLE.PA.ToString() + tempVARIABLE.NumberR.ToString() + (tempVARIABLE.NumberP - 2).ToString()) || tempVARIABLE.TH_TOT_PW < tempVARIABLE.TH_TOT_PW_RQ)
									{
										louTemptyPA.Add(tempVARIABLE.PA);
										continue;
									}
									else
									{
										if (paDaristampede == Math.Max(tempVARIABLE.NumberP - 2 * Math.Min(4, (Math.Truncate(tempVARIABLE.ThermalCdpdTotal / tempVARIABLE.TH_FPD_RQ))), numTubiMassMatProm2))
										{
											paDaristampede = tempVARIABLE.NumberP - 2;
											break;
										}
										paDaristampede = Math.Max(tempVARIABLE.NumberP - 2 * Math.Min(4, (Math.Truncate(tempVARIABLE.ThermalCdpdTotal / tempVARIABLE.TH_FPD_RQ))), numTubiMassMatProm2);
										break;
									}
								}
								else if (tempVARIABLE.ThermalCdpdTotal >= rangefpd)
								{
									// A drop within range with power above the requirement is
									// stored. That candidate and every smaller one are marked,
									// which makes the next pass move to a lower row count.
									if (tempVARIABLE.TH_TOT_PW > tempVARIABLE.TH_TOT_PW_RQ)
									{
										cicloContinuo = false;
										StoreVariant(ref variantList, ref tempVARIABLE, ref error);
										louTemptyPA.Add(pa);
										foreach (double pa2 in PressureCandidates)
										{
											if (pa2 < pa)
											{
												if (!louTemptyPA.Contains(pa2))
													louTemptyPA.Add(pa2);
											}
										}
										break;
									}
									louTemptyPA.Add(pa);
									continue;
								}
								else
								{
									// Drop too low: NumberP rises by 2 × min(2, trunc(rangefpd /
									// drop)), capped at the row's upper limit. For example,
									// rangefpd 11.67 and drop 5 give +4.
									if (lOUTcheck.Contains(tempVARIABLE.PA.ToString() + tempVARIABLE.NumberR.ToString() + (tempVARIABLE.NumberP + 2).ToString()))
									{
										louTemptyPA.Add(tempVARIABLE.PA);
										continue;
									}
									else
									{
										if (paDaristampede == Math.Min(tempVARIABLE.NumberP + 2 * Math.Min(2, (Math.Truncate(rangefpd / tempVARIABLE.ThermalCdpdTotal))), numTubiMassMatProm))
										{
											paDaristampede = tempVARIABLE.NumberP + 2;
											break;
										}
										paDaristampede = Math.Min(tempVARIABLE.NumberP + 2 * Math.Min(2, (Math.Truncate(rangefpd / tempVARIABLE.ThermalCdpdTotal))), numTubiMassMatProm);
										break;
									}
								}
							}
							else
							{
								// In verification mode the first candidate evaluated is stored and
								// both loops end.
								a = false;
								StoreVariant(ref variantList, ref tempVARIABLE, ref error);
								break;
							}
						}
					}
				}
				if (utilizzoTotaleMassimo && variantList.Count == 0)
				{
					error = StringTable.Get(2780);
				}
				else if (variantList.Count == 0)
				{
					string bat = StringTable.Get(2822) + bestVariables.GEOM + bestVariables.SURF + StringTable.Get(2827) + bestVariables.NumberR.ToString(StringTable.Get(2830)) + StringTable.Get(2827) + bestVariables.TurnsNt.ToString(StringTable.Get(2830)) + StringTable.Get(2827) + Math.Round(bestVariables.DM_FL, 0).ToString(StringTable.Get(2835)) + StringTable.Get(2827) + (bestVariables.PA * 100).ToString() + StringTable.Get(2827) + bestVariables.NV.ToString(StringTable.Get(2844)) + StringTable.Get(2827) + bestVariables.CoilCount.ToString(StringTable.Get(1482));
					if (bestVariables.OperationOption02 == 1)
						bat += StringTable.Get(2851);
					else
					{
						if (bestVariables.OperationOption02 == 2)
							bat += StringTable.Get(2856);
						else if (bestVariables.OperationOption02 == 3)
							bat += StringTable.Get(2861);
						else if (bestVariables.OperationOption02 == 4)
							bat += StringTable.Get(2866);
					}
					if (bestVariables.OperationOption09 == 1 || bestVariables.OperationOption09 == 2)
						bat += StringTable.Get(2871);
					else if (bestVariables.OperationOption09 == 3)
						bat += StringTable.Get(2876);
					else if (bestVariables.OperationOption09 == 4)
						bat += StringTable.Get(2881);
					else if (bestVariables.OperationOption09 == 5)
						bat += StringTable.Get(2886);
					else if (bestVariables.OperationOption09 == 6)
						bat += StringTable.Get(2891);
					bestVariables.CODICE_BATTERIA = bat;
					variantList.Add(bestVariables);
				}
				// Any message still in error, for instance from a verification evaluation or from
				// StoreVariant, empties the list and fails the search.
				if (error != "")
				{
					variantList.Clear();
					return false;
				}
				else
					return true;
			}
			catch (Exception ex)
			{
				error = ex.Message;
				return false;
			}
		}
		/// <summary>
		/// Sizes the collector tubes from mass flow and velocity limits, then computes internal
		/// volumes, refrigerant charge and the pressure equipment category. All values are read
		/// from and written to ResultsLANBENOR.
		/// </summary>
		internal static bool ComputeResults(ref string error)
		{
			try
			{
				// An empty SURF gets a value chosen by GEOM 1 to 6; any other GEOM leaves it
				// empty.
				if (ResultsLANBENOR.SURF == "")
				{
					int sSET = ResultsLANBENOR.GEOM;
					if (sSET == 1)
					{
						ResultsLANBENOR.SURF = StringTable.Get(2896);
					}
					else if (sSET == 2)
					{
						ResultsLANBENOR.SURF = StringTable.Get(909);
					}
					else if (sSET == 3)
					{
						ResultsLANBENOR.SURF = StringTable.Get(2899);
					}
					else if (sSET == 4)
					{
						ResultsLANBENOR.SURF = StringTable.Get(2899);
					}
					else if (sSET == 5)
					{
						ResultsLANBENOR.SURF = StringTable.Get(906);
					}
					else if (sSET == 6)
					{
						ResultsLANBENOR.SURF = StringTable.Get(906);
					}
				}
				XML_T_FREON reffrig = welveVia.XML_T_FREON_REFRIG.GetInstance().FindFreon(ResultsLANBENOR.NAMGAS);
				if (ResultsLANBENOR.OP_68 < 0)
					ResultsLANBENOR.OP_68 = reffrig.PS_CD;
				double rmaxpression = 0.0;
				// OP_55 0 divides a group constant by OP_68; OP_68 28 gives 35.7 for group 1 or
				// 125 for group 2. A positive OP_55 uses 200, and other groups leave 0 as the
				// upper pressure for the tube list.
				if (ResultsLANBENOR.OP_55 == 0)
				{
					if (reffrig.PED_GROUP == 1)
						rmaxpression = 1000 / ResultsLANBENOR.OP_68;
					else if (reffrig.PED_GROUP == 2)
						rmaxpression = 3500 / ResultsLANBENOR.OP_68;
				}
				else if (ResultsLANBENOR.OP_55 > 0)
				{
					rmaxpression = 200;
				}
				double scambioinoxfino = welveVia.Geometries.GetInstance().GetTubeDiameter(welveVia.ResultsLANBENOR.GEOM_ZENLETIX, StringTable.Get(909));
				string sSetfinale = StringTable.Get(2902);
				if (welveVia.ResultsLANBENOR.NV / welveVia.ResultsLANBENOR.NC == 1)
				{
					sSetfinale = StringTable.Get(906);
					welveVia.ResultsLANBENOR.DM_DIA_C1 = scambioinoxfino;
				}
				ArrayList rettubtub = welveVia.XML_T_TUBI_COLLETT.GetInstance().ListByPressureRangeTubes(ResultsLANBENOR.OP_68, rmaxpression, StringTable.Get(1714), sSetfinale);
				// This first pass picks the largest diameter in the list, and the thinner wall on
				// a tie. That gives a starting tube against which the required diameter is
				// compared.
				for (int ri22 = 0; ri22 < rettubtub.Count; ri22++)
				{
					double cdiam = ((welveVia.XML_T_TUBO_COLLETT)rettubtub[ri22]).CoilDiameter;
					double spspixc = ((welveVia.XML_T_TUBO_COLLETT)rettubtub[ri22]).SP_COLL;
					if (cdiam > ResultsLANBENOR.CollectorTubeOne.CoilDiameter)
						ResultsLANBENOR.CollectorTubeOne = (welveVia.XML_T_TUBO_COLLETT)rettubtub[ri22];
					else if (cdiam == ResultsLANBENOR.CollectorTubeOne.CoilDiameter)
					{
						if (spspixc < ResultsLANBENOR.CollectorTubeOne.SP_COLL)
							ResultsLANBENOR.CollectorTubeOne = (welveVia.XML_T_TUBO_COLLETT)rettubtub[ri22];
					}
				}
				ResultsLANBENOR.DM_LG_TU_M1 = ParameterCache.GetInstance().GetParameterValue(StringTable.Get(2905));
				// When each collector has one circuit, the method fills the first collector and
				// returns early, skipping sizing, volumes, charge and the PED category.
				if (ResultsLANBENOR.NV / welveVia.ResultsLANBENOR.NC == 1)
				{
					ResultsLANBENOR.NU_CAP = 0;
					ResultsLANBENOR.NU_MAN1 = 2;
					ResultsLANBENOR.NU_COLL1 = 0;
					ResultsLANBENOR.DN_COLL1 = ResultsLANBENOR.CollectorTubeOne.Id.ToString();
					ResultsLANBENOR.NU_DI_NVI = 0;
					ResultsLANBENOR.SP_COLL1 = ResultsLANBENOR.CollectorTubeOne.SP_COLL;
					ResultsLANBENOR.DM_LG_TU_M1 = ParameterCache.GetInstance().GetParameterValue(StringTable.Get(2905));
					return true;
				}
				if (ResultsLANBENOR.DPS_HG == 0)
					ResultsLANBENOR.DPS_HG = reffrig.DPS_HG;
				if (ResultsLANBENOR.VMAX_HG == 0)
					ResultsLANBENOR.VMAX_HG = reffrig.VMAX_HG;
				if (ResultsLANBENOR.VMAX_LQ == 0)
					ResultsLANBENOR.VMAX_LQ = reffrig.VMAX_LQ;
				double imh = 0.729 * Math.Pow(ResultsLANBENOR.RMF1, 0.3885) * Math.Pow(ResultsLANBENOR.TH_EGM, 0.0555) / Math.Pow(ResultsLANBENOR.TH_EGD, 0.2220) / Math.Pow(ResultsLANBENOR.DPS_HG, 0.2220);
				double imvap = 1.128 * Math.Pow(ResultsLANBENOR.RMF1 / ResultsLANBENOR.TH_EGD / ResultsLANBENOR.VMAX_HG, 0.5);
				// diacal is the larger of the two estimates. It is multiplied by 1000 before it is
				// compared with the tube's diameter less twice its wall.
				double diacal = Math.Max(imh, imvap);
				// If even the largest tube is too small, the flow is split over nCpar =
				// ceil(ratio²) parallel collectors; a ratio of 1.3 gives 2. A ratio above 1 always
				// gives at least 2, so the warning is always set in this branch.
				if (diacal * 1000 > ResultsLANBENOR.CollectorTubeOne.CoilDiameter - 2 * ResultsLANBENOR.CollectorTubeOne.SP_COLL)
				{
					double nCpar = Math.Ceiling(Math.Pow(diacal * 1000 / (ResultsLANBENOR.CollectorTubeOne.CoilDiameter - 2 * ResultsLANBENOR.CollectorTubeOne.SP_COLL), 2));
					ResultsLANBENOR.NC *= nCpar;
					ResultsLANBENOR.RMF1 = ResultsLANBENOR.RMF_TOT / ResultsLANBENOR.NC;
					double imh2 = 0.729 * Math.Pow(ResultsLANBENOR.RMF1, 0.3885) * Math.Pow(ResultsLANBENOR.TH_EGM, 0.0555) / Math.Pow(ResultsLANBENOR.TH_EGD, 0.2220) / Math.Pow(ResultsLANBENOR.DPS_HG, 0.2220);
					double imvap2 = 1.128 * Math.Pow(ResultsLANBENOR.RMF1 / ResultsLANBENOR.TH_EGD / ResultsLANBENOR.VMAX_HG, 0.5);
					diacal = Math.Max(imh2, imvap2);
					if (nCpar > 1)
						ResultsLANBENOR.dicWarning[StringTable.Get(1628)] = StringTable.Get(1628);
				}
				// Among tubes whose bore exceeds the requirement, this picks the smallest
				// diameter, and the thicker wall on a tie. It starts from the largest tube chosen
				// above.
				for (int ri22 = 0; ri22 < rettubtub.Count; ri22++)
				{
					double cdiam = ((welveVia.XML_T_TUBO_COLLETT)rettubtub[ri22]).CoilDiameter;
					double spspixc = ((welveVia.XML_T_TUBO_COLLETT)rettubtub[ri22]).SP_COLL;
					if (cdiam - 2 * spspixc > diacal * 1000)
					{
						if (cdiam < ResultsLANBENOR.CollectorTubeOne.CoilDiameter || ResultsLANBENOR.CollectorTubeOne.CoilDiameter == 0)
							ResultsLANBENOR.CollectorTubeOne = (welveVia.XML_T_TUBO_COLLETT)rettubtub[ri22];
						else if (cdiam == ResultsLANBENOR.CollectorTubeOne.CoilDiameter)
						{
							if (ResultsLANBENOR.CollectorTubeOne.SP_COLL < ((welveVia.XML_T_TUBO_COLLETT)rettubtub[ri22]).SP_COLL)
								ResultsLANBENOR.CollectorTubeOne = (welveVia.XML_T_TUBO_COLLETT)rettubtub[ri22];
						}
					}
					ResultsLANBENOR.DM_DIA_C1 = ResultsLANBENOR.CollectorTubeOne.CoilDiameter;
					ResultsLANBENOR.SP_COLL1 = ResultsLANBENOR.CollectorTubeOne.SP_COLL;
				}
				ResultsLANBENOR.DN_COLL1 = ResultsLANBENOR.CollectorTubeOne.Id.ToString();
				ResultsLANBENOR.NU_COLL1 = ResultsLANBENOR.NC;
				// The second collector is sized the same way from the TH_LGM and TH_LGD values. A
				// diameter of 0 on the current tube counts as no choice yet.
				double hm = 0.729 * Math.Pow(ResultsLANBENOR.RMF1, 0.3885) * Math.Pow(ResultsLANBENOR.TH_LGM, 0.0555) / Math.Pow(ResultsLANBENOR.TH_LGD, 0.2220) / Math.Pow(ResultsLANBENOR.DPS_HG, 0.2220);
				double vm = 1.128 * Math.Pow(ResultsLANBENOR.RMF1 / ResultsLANBENOR.TH_LGD / ResultsLANBENOR.VMAX_HG, 0.5);
				diacal = Math.Max(hm, vm);
				for (int ri22 = 0; ri22 < rettubtub.Count; ri22++)
				{
					double cdiam = ((welveVia.XML_T_TUBO_COLLETT)rettubtub[ri22]).CoilDiameter;
					double spspixc = ((welveVia.XML_T_TUBO_COLLETT)rettubtub[ri22]).SP_COLL;
					if (cdiam - 2 * spspixc > diacal * 1000)
					{
						if (cdiam < ResultsLANBENOR.CollectorTubeTwo.CoilDiameter || ResultsLANBENOR.CollectorTubeTwo.CoilDiameter == 0)
							ResultsLANBENOR.CollectorTubeTwo = (welveVia.XML_T_TUBO_COLLETT)rettubtub[ri22];
						else if (cdiam == ResultsLANBENOR.CollectorTubeTwo.CoilDiameter)
						{
							if (ResultsLANBENOR.CollectorTubeTwo.SP_COLL < ((welveVia.XML_T_TUBO_COLLETT)rettubtub[ri22]).SP_COLL)
								ResultsLANBENOR.CollectorTubeTwo = (welveVia.XML_T_TUBO_COLLETT)rettubtub[ri22];
						}
					}
					ResultsLANBENOR.DM_DIA_C3 = ResultsLANBENOR.CollectorTubeTwo.CoilDiameter;
					ResultsLANBENOR.SP_COLL3 = ResultsLANBENOR.CollectorTubeTwo.SP_COLL;
					ResultsLANBENOR.DN_COLL3 = ResultsLANBENOR.CollectorTubeTwo.Id.ToString();
				}
				ParameterCache GB = ParameterCache.GetInstance();
				double diamCurvaC = GB.GetParameterValue(StringTable.Get(2914));
				double diametroTubo = GB.GetParameterValue(StringTable.Get(2905)) / 100;
				double thicknesESfin = welveVia.Geometries.GetInstance().GetNipLength(welveVia.ResultsLANBENOR.GEOM_ZENLETIX, StringTable.Get(1714), welveVia.ResultsLANBENOR.SURF);
				double offsetrettilineo = 1;
				if (ResultsLANBENOR.OP_64 == 1)
				{
					// For example, NT 20, NC 2 and pitch 25 with OP_64 1 give (10 − 1) × 0.25 =
					// 2.25.
					offsetrettilineo = ((ResultsLANBENOR.NT / ResultsLANBENOR.NC) - 1) * ResultsLANBENOR.DM_PAS_TU / 100;
				}
				else
				{
					offsetrettilineo = (ResultsLANBENOR.NT - 1) * ResultsLANBENOR.DM_PAS_TU / 100;
				}
				// Each term is π/4 × bore² × length, with the same /100 scaling.
				double LlunghezzainFlange = Math.Pow((ResultsLANBENOR.TDI) * 10.0, 2) * Math.PI / 4 * (ResultsLANBENOR.DM_FL + 3) / 100;
				double LlunghezzainPassotubi = Math.Pow((ResultsLANBENOR.TDI) * 10.0, 2) * Math.PI / 4 * (ResultsLANBENOR.DM_PAS_TU + 3) / 100;
				double LlunghezzainSpessorecurva = Math.Pow((ResultsLANBENOR.TDI) * 10.0, 2) * Math.PI / 4 * (thicknesESfin) / 100;
				double LlunghezzainPassotubiCircolari = Math.Pow((ResultsLANBENOR.DM_DIA_C1 / 100.0 - 2 * ResultsLANBENOR.SP_COLL1 / 100), 2) * Math.PI / 4 * offsetrettilineo;
				double LlunghezzainPassoC = Math.Pow((ResultsLANBENOR.DM_DIA_C1 / 100.0 - 2 * ResultsLANBENOR.SP_COLL1 / 100), 2) * Math.PI / 4 * diametroTubo; //diametro tubo interno = diametro esterno - 2 spessore;
				double LlunghezzainPassotubiCircolariC = Math.Pow((ResultsLANBENOR.DM_DIA_C3 / 100.0 - 2 * ResultsLANBENOR.SP_COLL3 / 100), 2) * Math.PI / 4 * offsetrettilineo;
				double LlunghezzainPassoCC = Math.Pow((ResultsLANBENOR.DM_DIA_C3 / 100.0 - 2 * ResultsLANBENOR.SP_COLL3 / 100), 2) * Math.PI / 4 * diametroTubo; //diametro tubo interno = diametro esterno - 2 spessore;

				// Tubes per collector: 20 × 4 − 2 = 78 over NC 2 gives 39. The second count also
				// takes off NV 13, giving 32.5.
				double lunghezzainSPtotale = (ResultsLANBENOR.NT * ResultsLANBENOR.NR - ResultsLANBENOR.NU_TU_SALT) / ResultsLANBENOR.NC;
				double lunghezzainSP = (ResultsLANBENOR.NT * ResultsLANBENOR.NR - ResultsLANBENOR.NU_TU_SALT - ResultsLANBENOR.NV) / ResultsLANBENOR.NC;

				double numeroCurveCircolari = 2 * ResultsLANBENOR.NV / ResultsLANBENOR.NC;
				double numeroCurvePrincipali = 1;
				double numeroCurveCircolariC = 1;
				double numeroCurvePrincipaliC = 1;

				double LlunghezzainPasso = lunghezzainSPtotale * LlunghezzainFlange;
				double LlunghezzainPasso2 = lunghezzainSP * LlunghezzainPassotubi;
				double LlunghezzainPasso3 = numeroCurveCircolari * LlunghezzainSpessorecurva;
				double LlunghezzainCollettoriPrincipali = numeroCurvePrincipali * LlunghezzainPassotubiCircolari;
				double LlunghezzainCollettoriPrincipali2 = numeroCurvePrincipaliC * LlunghezzainPassotubiCircolariC;
				double LlunghezzainLineare2 = numeroCurvePrincipali * LlunghezzainPassoC;
				double LlunghezzainLineare2C = numeroCurvePrincipaliC * LlunghezzainPassoCC;

				// VOL_CIRC1 adds both collectors and the circuit tubes; VOL_TOT multiplies that by
				// NC.
				ResultsLANBENOR.VOL_CO1 = LlunghezzainPassotubiCircolari + LlunghezzainLineare2;
				double VOL_CO2 = LlunghezzainPassotubiCircolariC + LlunghezzainLineare2C;
				double VOL_CIRC2 = LlunghezzainPasso + LlunghezzainPasso2 + LlunghezzainPasso3;
				ResultsLANBENOR.VOL_CIRC1 = ResultsLANBENOR.VOL_CO1 + VOL_CO2 + VOL_CIRC2;
				ResultsLANBENOR.VOL_TOT = ResultsLANBENOR.VOL_CIRC1 * ResultsLANBENOR.NC;

				// Charge per collector is the simulated total over NC, plus each collector volume
				// times its density divided by 1000. CHARGE_COIL multiplies by NC again.
				double CHARG1circ = ResultsLANBENOR.CHARGETOT / ResultsLANBENOR.NC;
				double CHARG1cir2 = (LlunghezzainCollettoriPrincipali + LlunghezzainLineare2) * ResultsLANBENOR.TH_CD_HG / 1000.0;
				double CHARG1cir3 = (LlunghezzainCollettoriPrincipali2 + LlunghezzainLineare2C) * ResultsLANBENOR.TH_CD_LQ / 1000.0;
				double CHARG1cir4 = 0.0;
				double CHARG1cir5 = 0.0;
				ResultsLANBENOR.CHARGE_CIRC = CHARG1circ + CHARG1cir2 + CHARG1cir3 + CHARG1cir4 + CHARG1cir5;
				ResultsLANBENOR.CHARGE_COIL = ResultsLANBENOR.CHARGE_CIRC * ResultsLANBENOR.NC;

				// Must run after DM_DIA_C1, VOL_CO1 and VOL_CIRC1 are set. Its return value is not
				// checked, but a failure leaves its message in error.
				SelectPedCategory(reffrig.PED_GROUP, ref error);

				if (reffrig.PED_GROUP == 1)
				{
					ResultsLANBENOR.dicWarning[StringTable.Get(1606)] = StringTable.Get(1606);
				}
				return true;
			}
			catch (Exception ex)
			{
				error = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Copies the tube and strip thicknesses, builds the coil code and appends the record to
		/// the list. TUBO_SCAMBIO and ALETTA must be set; ALETTA is set only for candidates with a
		/// non-zero PA, and a null one throws and returns false with the message.
		/// </summary>
		internal static bool StoreVariant(ref VariableList variantList, ref Variables variables, ref string error)
		{
			try
			{
				variables.SP_TUBO = variables.TUBO_SCAMBIO.SP_TUBI;
				variables.SP_NASTRO = variables.ALETTA.SP_NASTRO;
				variables.DESCR_BATT = "";
				// The code joins GEOM, SURF, rows, turns, rounded DM_FL, PA × 100 (2.5 becomes
				// 250), NV and CoilCount with a fixed separator. Suffixes for OperationOption02
				// (1–4) and OperationOption09 (1–6) follow.
				string bat = StringTable.Get(2822) + variables.GEOM + StringTable.Get(2827) + variables.SURF + StringTable.Get(2827) + variables.NumberR.ToString(StringTable.Get(2830)) + StringTable.Get(2827) + variables.TurnsNt.ToString(StringTable.Get(2830)) + StringTable.Get(2827) + Math.Round(variables.DM_FL, 0).ToString(StringTable.Get(2835)) + StringTable.Get(2827) + (variables.PA * 100).ToString() + StringTable.Get(2827) + variables.NV.ToString(StringTable.Get(2844)) + StringTable.Get(2827) + variables.CoilCount.ToString(StringTable.Get(1482));
				#region codici batteria
				if (variables.OperationOption02 == 1)
				{
					bat += StringTable.Get(2851);
				}
				else if (variables.OperationOption02 == 2)
				{
					bat += StringTable.Get(2856);
				}
				else if (variables.OperationOption02 == 3)
				{
					bat += StringTable.Get(2861);
				}
				else if (variables.OperationOption02 == 4)
				{
					bat += StringTable.Get(2866);
				}
				if (variables.OperationOption09 == 1 || variables.OperationOption09 == 2)
				{
					bat += StringTable.Get(2871);
				}
				else if (variables.OperationOption09 == 3)
				{
					bat += StringTable.Get(2876);
				}
				else if (variables.OperationOption09 == 4)
				{
					bat += StringTable.Get(2881);
				}
				else if (variables.OperationOption09 == 5)
				{
					bat += StringTable.Get(2886);
				}
				else if (variables.OperationOption09 == 6)
				{
					bat += StringTable.Get(2891);
				}
				#endregion
				variables.CODICE_BATTERIA = bat;
				variantList.Add(variables);
				return true;
			}
			catch (Exception ex)
			{
				error = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Rates the inner bore (uno) and the first collector's volume (due) against OP_68. If the
		/// bore rating is not lower, it is used; otherwise the rating comes from VOL_CIRC1 with the
		/// same thresholds as due. Groups other than 1 and 2 look up -1.
		/// </summary>
		internal static bool SelectPedCategory(int pedGroup, ref string error)
		{
			try
			{
				double diax = welveVia.ResultsLANBENOR.DM_DIA_C1 - 2 * welveVia.ResultsLANBENOR.CollectorTubeOne.SP_COLL;
				int uno = -1, due = -1, totGen = -1;
				// For example, in group 2 with OP_68 28 and bore 40, 28 × 40 = 1120 exceeds 1000,
				// so uno is 3. VOL_CO1 0.5 gives due 2, and the result is 3.
				if (pedGroup == 2)
				{
					if (welveVia.ResultsLANBENOR.OP_68 <= 0.5)
					{
						uno = 1;
					}
					else if (diax <= 32)
					{
						uno = 2;
					}
					else if (diax <= 2000 && welveVia.ResultsLANBENOR.OP_68 * diax <= 1000)
					{
						uno = 2;
					}
					else if (diax <= 100)
					{
						uno = 3;
					}
					else if (diax <= 7000 && welveVia.ResultsLANBENOR.OP_68 * diax <= 3500)
					{
						uno = 3;
					}
					else if (diax <= 250)
					{
						uno = 4;
					}
					else if (diax <= 10000 && welveVia.ResultsLANBENOR.OP_68 * diax <= 5000)
					{
						uno = 4;
					}
					else
					{
						uno = 5;
					}
					if (welveVia.ResultsLANBENOR.OP_68 <= 0.5)
					{
						due = 1;
					}
					else if (welveVia.ResultsLANBENOR.VOL_CO1 <= 1 && welveVia.ResultsLANBENOR.OP_68 <= 1000)
					{
						due = 2;
					}
					else if (welveVia.ResultsLANBENOR.VOL_CO1 <= 1 && welveVia.ResultsLANBENOR.OP_68 <= 3000)
					{
						due = 5;
					}
					else if (welveVia.ResultsLANBENOR.VOL_CO1 <= 1 && welveVia.ResultsLANBENOR.OP_68 > 3000)
					{
						due = 6;
					}
					else if (welveVia.ResultsLANBENOR.VOL_CO1 <= 100 && welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CO1 <= 50)
					{
						due = 2;
					}
					else if (welveVia.ResultsLANBENOR.VOL_CO1 <= 400 && welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CO1 <= 200)
					{
						due = 3;
					}
					else if (welveVia.ResultsLANBENOR.VOL_CO1 <= 2000 && welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CO1 <= 1000)
					{
						due = 4;
					}
					else if (welveVia.ResultsLANBENOR.VOL_CO1 <= 750 && welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CO1 <= 3000)
					{
						due = 5;
					}
					else if (welveVia.ResultsLANBENOR.VOL_CO1 > 750 && welveVia.ResultsLANBENOR.OP_68 <= 4)
					{
						due = 5;
					}
					else
					{
						due = 6;
					}
					if (uno >= due)
					{
						totGen = uno;
					}
					else if (welveVia.ResultsLANBENOR.OP_68 <= 0.5)
					{
						totGen = 1;
					}
					else if (welveVia.ResultsLANBENOR.VOL_CIRC1 <= 1 && welveVia.ResultsLANBENOR.OP_68 <= 1000)
					{
						totGen = 2;
					}
					else if (welveVia.ResultsLANBENOR.VOL_CIRC1 <= 1 && welveVia.ResultsLANBENOR.OP_68 <= 3000)
					{
						totGen = 5;
					}
					else if (welveVia.ResultsLANBENOR.VOL_CIRC1 <= 1 && welveVia.ResultsLANBENOR.OP_68 > 3000)
					{
						totGen = 6;
					}
					else if (welveVia.ResultsLANBENOR.VOL_CIRC1 <= 100 && welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CIRC1 <= 50)
					{
						totGen = 2;
					}
					else if (welveVia.ResultsLANBENOR.VOL_CIRC1 <= 400 && welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CIRC1 <= 200)
					{
						totGen = 3;
					}
					else if (welveVia.ResultsLANBENOR.VOL_CIRC1 <= 2000 && welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CIRC1 <= 1000)
					{
						totGen = 4;
					}
					else if (welveVia.ResultsLANBENOR.VOL_CIRC1 <= 750 && welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CIRC1 <= 3000)
					{
						totGen = 5;
					}
					else if (welveVia.ResultsLANBENOR.VOL_CIRC1 > 750 && welveVia.ResultsLANBENOR.OP_68 <= 4)
					{
						totGen = 5;
					}
					else
					{
						totGen = 6;
					}
				}
				else if (pedGroup == 1)
				{
					// In group 1 the same bore of 40 at OP_68 28 fails the product test and falls
					// to uno 4.
					if (welveVia.ResultsLANBENOR.OP_68 <= 0.5)
					{
						uno = 1;
					}
					else if (diax <= 25)
					{
						uno = 2;
					}
					else if (diax <= 100 && welveVia.ResultsLANBENOR.OP_68 * diax <= 1000)
					{
						uno = 3;
					}
					else if (diax <= 100)
					{
						uno = 4;
					}
					else if (diax <= 350 && welveVia.ResultsLANBENOR.OP_68 * diax <= 3500)
					{
						uno = 4;
					}
					else
					{
						uno = 5;
					}
					if (welveVia.ResultsLANBENOR.OP_68 <= 0.5)
					{
						due = 1;
					}
					else if (welveVia.ResultsLANBENOR.VOL_CO1 <= 1 && welveVia.ResultsLANBENOR.OP_68 <= 200)
					{
						due = 2;
					}
					else if (welveVia.ResultsLANBENOR.VOL_CO1 <= 1 && welveVia.ResultsLANBENOR.OP_68 <= 1000)
					{
						due = 5;
					}
					else if (welveVia.ResultsLANBENOR.VOL_CO1 <= 1 && welveVia.ResultsLANBENOR.OP_68 > 1000)
					{
						due = 6;
					}
					else if (welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CO1 <= 25)
					{
						due = 2;
					}
					else if (welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CO1 <= 50)
					{
						due = 3;
					}
					else if (welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CO1 <= 200)
					{
						due = 4;
					}
					else if (welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CO1 <= 1000)
					{
						due = 5;
					}
					else
					{
						due = 6;
					}
					if (uno >= due)
					{
						totGen = uno;
					}
					else if (welveVia.ResultsLANBENOR.OP_68 <= 0.5)
					{
						totGen = 1;
					}
					else if (welveVia.ResultsLANBENOR.VOL_CIRC1 <= 1 && welveVia.ResultsLANBENOR.OP_68 <= 200)
					{
						totGen = 2;
					}
					else if (welveVia.ResultsLANBENOR.VOL_CIRC1 <= 1 && welveVia.ResultsLANBENOR.OP_68 <= 1000)
					{
						totGen = 5;
					}
					else if (welveVia.ResultsLANBENOR.VOL_CIRC1 <= 1 && welveVia.ResultsLANBENOR.OP_68 > 1000)
					{
						totGen = 6;
					}
					else if (welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CIRC1 <= 25)
					{
						totGen = 2;
					}
					else if (welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CIRC1 <= 50)
					{
						totGen = 3;
					}
					else if (welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CIRC1 <= 200)
					{
						totGen = 4;
					}
					else if (welveVia.ResultsLANBENOR.OP_68 * welveVia.ResultsLANBENOR.VOL_CIRC1 <= 1000)
					{
						totGen = 5;
					}
					else
					{
						totGen = 6;
					}
				}
				// The chosen number is turned into text through the option table and stored as
				// CAT_PED.
				welveVia.ResultsLANBENOR.CAT_PED = welveVia.XML_T_OPTIONS.GetInstance().FindOptionDescription(StringTable.Get(2923), totGen);
				return true;
			}
			catch (Exception ex)
			{
				error = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Copies the outputs of the last simulation from ResultsLANBENOR into the record. Inputs
		/// still at -999999 take the result value, and the other outputs are overwritten. It must
		/// follow each Evaluate call, since the next evaluation replaces the shared results.
		/// </summary>
		private static void CopyResults(ref Variables variables)
		{
			if (variables.TH_AIR_SPD.Equals(-999999))
				variables.TH_AIR_SPD = welveVia.ResultsLANBENOR.TH_AIR_SPD;
			if (variables.TH_REF_SLM.Equals(-999999))
				variables.TH_REF_SLM = welveVia.ResultsLANBENOR.TH_REF_SLM;
			if (variables.TH_REF_AP.Equals(-999999))
				variables.TH_REF_AP = welveVia.ResultsLANBENOR.TH_A_PB;
			variables.ThermalCdpdTotal = welveVia.ResultsLANBENOR.TH_CDPD_TOT;
			variables.ThermalTotalHta = welveVia.ResultsLANBENOR.TH_TOT_HTA;
			variables.TH_TOT_PW = welveVia.ResultsLANBENOR.TH_TOT_PW;
			variables.TH_APD_WET = welveVia.ResultsLANBENOR.TH_APD_WET;
			variables.TH_APD_DRY = welveVia.ResultsLANBENOR.TH_APD_DRY;
			variables.TH_APD_WET3 = welveVia.ResultsLANBENOR.TH_APD_WET3;
			variables.DisplacementArea = welveVia.ResultsLANBENOR.DPA;
			variables.TH_LAT_DB = welveVia.ResultsLANBENOR.TH_LAT_DB;
			variables.TH_LAU_REL = welveVia.ResultsLANBENOR.TH_LAU_REL;
			variables.TH_LAU_ABS = welveVia.ResultsLANBENOR.TH_LAU_ABS;
			if (variables.TH_LAT_WB.Equals(-999999))
				variables.TH_LAT_WB = welveVia.ResultsLANBENOR.TH_LAT_WB;
			if (variables.TH_VOL_A_FL.Equals(-999999))
				variables.TH_VOL_A_FL = welveVia.ResultsLANBENOR.TH_VOL_A_FL;
			if (variables.TH_MAS_MA_FL.Equals(-999999))
				variables.TH_MAS_MA_FL = welveVia.ResultsLANBENOR.TH_MAS_MA_FL;
			if (variables.TH_EAT_WB == (-999999))
				variables.TH_EAT_WB = welveVia.ResultsLANBENOR.TH_EAT_WB;
			if (variables.TH_EAU_ABS == (-999999))
				variables.TH_EAU_ABS = welveVia.ResultsLANBENOR.TH_EAU_ABS;
			if (variables.TH_EAU_REL == (-999999))
				variables.TH_EAU_REL = welveVia.ResultsLANBENOR.TH_EAU_REL;
			if (variables.DM_DIA_C1 == (-999999))
				variables.DM_DIA_C1 = welveVia.ResultsLANBENOR.DM_DIA_C1;
			// Collector ids that are missing or set to a special string take the selected tube id
			// from the results.
			if ((variables.DN_COLL1 == null || ((variables.DN_COLL1 == "" || (variables.DN_COLL1 == StringTable.Get(2334) || (variables.DN_COLL1 == StringTable.Get(2339) || variables.DN_COLL1 == StringTable.Get(2315)))))))
				variables.DN_COLL1 = welveVia.ResultsLANBENOR.DN_COLL1;
			if ((variables.DN_COLL3 == null || ((variables.DN_COLL3 == "" || (variables.DN_COLL3 == StringTable.Get(2334) || (variables.DN_COLL3 == StringTable.Get(2339) || variables.DN_COLL3 == StringTable.Get(2315)))))))
				variables.DN_COLL3 = welveVia.ResultsLANBENOR.DN_COLL3;
			variables.TH_LAT_WB = welveVia.ResultsLANBENOR.TH_LAT_WB;
			variables.AlphaA = welveVia.ResultsLANBENOR.ALFAA;
			variables.TH_LAT_HTA = welveVia.ResultsLANBENOR.TH_LAT_HTA;
			variables.TH_LAT_PW = welveVia.ResultsLANBENOR.TH_LAT_PW;
			variables.ThermalSensitivityHta = welveVia.ResultsLANBENOR.TH_SEN_HTA;
			variables.ThermalSensitivityPw = welveVia.ResultsLANBENOR.TH_SEN_PW;
			variables.ThermalTotalHta = welveVia.ResultsLANBENOR.TH_TOT_HTA;
			variables.CHARGETOT = welveVia.ResultsLANBENOR.CHARGETOT;
			variables.CHARGESOT = welveVia.ResultsLANBENOR.CHARGESOT;
			variables.CHARGEC = welveVia.ResultsLANBENOR.CHARGEC;
			variables.CHARGESUR = welveVia.ResultsLANBENOR.CHARGESUR;
			variables.CHARGECC = welveVia.ResultsLANBENOR.CHARGECC;
			variables.ThStartSuctionHg = welveVia.ResultsLANBENOR.TH_ST_HG;
			// The pressure result is divided by 100000 before it is stored.
			variables.ThermalCpHg = welveVia.ResultsLANBENOR.TH_CP_HG / 100000;
			variables.ThermalCtHg = welveVia.ResultsLANBENOR.TH_CT_HG;
			variables.ThermalChHg = welveVia.ResultsLANBENOR.TH_CH_HG;
			variables.ThermalCdHg = welveVia.ResultsLANBENOR.TH_CD_HG;
			variables.ThCpDownstream = welveVia.ResultsLANBENOR.TH_CP_DW;
			variables.ThermalCtDw = welveVia.ResultsLANBENOR.TH_CT_DW;
			variables.ThermalChDw = welveVia.ResultsLANBENOR.TH_CH_DW;
			variables.ThermalCdDw = welveVia.ResultsLANBENOR.TH_CD_DW;
			variables.ThermalCpLq = welveVia.ResultsLANBENOR.TH_CP_LQ;
			variables.ThermalCtLq = welveVia.ResultsLANBENOR.TH_CT_LQ;
			variables.ThermalChLq = welveVia.ResultsLANBENOR.TH_CH_LQ;
			variables.ThermalCdLq = welveVia.ResultsLANBENOR.TH_CD_LQ;
			variables.ThermalCpSc = welveVia.ResultsLANBENOR.TH_CP_SC;
			variables.ThermalCtSc = welveVia.ResultsLANBENOR.TH_CT_SC;
			variables.ThermalStSc = welveVia.ResultsLANBENOR.TH_ST_SC;
			variables.ThermalChSc = welveVia.ResultsLANBENOR.TH_CH_SC;
			variables.ThermalCdSc = welveVia.ResultsLANBENOR.TH_CD_SC;
			variables.ThermalDts = welveVia.ResultsLANBENOR.TH_DTS;
			variables.TH_GLIDE = welveVia.ResultsLANBENOR.TH_GLIDE;
			variables.TH_AT_DW = welveVia.ResultsLANBENOR.TH_AT_DW;
			variables.TH_AT_BB = welveVia.ResultsLANBENOR.TH_AT_BB;
			variables.ALFAS = welveVia.ResultsLANBENOR.ALFAS;
			variables.ALFAC = welveVia.ResultsLANBENOR.ALFAC;
			variables.ALFASOT = welveVia.ResultsLANBENOR.ALFASOT;
			variables.AlphaA = welveVia.ResultsLANBENOR.ALFAA;
			variables.ThermalDpfCd = welveVia.ResultsLANBENOR.TH_DPF_CD;
			variables.ThermalDpfDs = welveVia.ResultsLANBENOR.TH_DPF_DS;
			variables.ThermalDpfSc = welveVia.ResultsLANBENOR.TH_DPF_SC;
			variables.TH_ES_SG = welveVia.ResultsLANBENOR.TH_ES_SG;
			variables.ThermalCtSc = welveVia.ResultsLANBENOR.TH_CT_SC;
			variables.TH_OVERSURF = welveVia.ResultsLANBENOR.TH_OVERSURF;
			// This is the ratio of sensible to total power. TH_TOT_PW of 0 yields infinity.
			variables.SHR = variables.ThermalSensitivityPw / variables.TH_TOT_PW;
			variables.TH_RT_MP = welveVia.ResultsLANBENOR.TH_RT_MP;
			variables.RmfTotal = welveVia.ResultsLANBENOR.RMF_TOT;
			// An unset NumberP is recomputed from the tubes. For example, (20 × 4 − 2) / 13 gives
			// 6.
			if (variables.NumberP.Equals(-999999))
				variables.NumberP = (variables.TurnsNt * variables.NumberR - variables.NU_TU_SALT) / variables.NV;
			variables.TH_REF_AD_DEN = welveVia.ResultsLANBENOR.TH_REF_AD_DEN;
			variables.ThermalCsHg = welveVia.ResultsLANBENOR.TH_CS_HG;
			variables.DimensionLgTuM1 = welveVia.ResultsLANBENOR.DM_LG_TU_M1;
			variables.VOL_CIRC = welveVia.ResultsLANBENOR.VOL_CIRC1;
			variables.VOL_TOT = welveVia.ResultsLANBENOR.VOL_TOT;
			variables.CHARGE_CIRC = welveVia.ResultsLANBENOR.CHARGE_CIRC;
			variables.CatalogPed = welveVia.ResultsLANBENOR.CAT_PED;
			variables.TH_EGT = welveVia.ResultsLANBENOR.TH_EGT;
			variables.TH_EGP = welveVia.ResultsLANBENOR.TH_EGP;
			variables.TH_EGD = welveVia.ResultsLANBENOR.TH_EGD;
			variables.TH_EGH = welveVia.ResultsLANBENOR.TH_EGH;
			variables.TH_EGV = welveVia.ResultsLANBENOR.TH_EGV;
			variables.TH_LGT = welveVia.ResultsLANBENOR.TH_LGT;
			variables.TH_LGP = welveVia.ResultsLANBENOR.TH_LGP;
			variables.TH_LGD = welveVia.ResultsLANBENOR.TH_LGD;
			variables.TH_LGH = welveVia.ResultsLANBENOR.TH_LGH;
			variables.TH_LGV = welveVia.ResultsLANBENOR.TH_LGV;
			variables.TH_EGM = welveVia.ResultsLANBENOR.TH_EGM;
			variables.TH_LGM = welveVia.ResultsLANBENOR.TH_LGM;
			variables.TH_LAD = welveVia.ResultsLANBENOR.TH_LAD;
			variables.TH_VOL_LA_FL = welveVia.ResultsLANBENOR.TH_VOL_LA_FL;
			variables.CHARGECOIL = welveVia.ResultsLANBENOR.CHARGE_COIL;
			variables.VOL_CO1 = welveVia.ResultsLANBENOR.VOL_CO1;
			variables.DM_DIA_C3 = welveVia.ResultsLANBENOR.DM_DIA_C3;
		}
	}
}
