/*
 * Sizes coil batteries. It fills defaults into a Variables record, builds a list of PA values
 * (largest first) and a list of NumberR candidates, then runs CoilCalculator5 for each combination
 * and keeps the candidates whose pressure drop and power fall in range. RunCalculation drives the
 * sequence: ApplyInputDefaults, geometry lookup and validation, list setup, PrepareCoilData, then
 * SearchBatteryCandidates. The static PressureList, NrCandidates and NrIndex are written by
 * RunCalculation and read by SearchBatteryCandidates, so they must be set in that order and are
 * shared by every caller. Computed values travel through the static ResultsLANBENOR, and
 * throughout the code -999999 marks a value as not given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using System.Xml.Serialization;

using welveVia;

namespace CoilDesign
{
	internal class CoilCalculator4
	{
		/// <summary>
		/// Backing store for PressureList. RunCalculation replaces it with a new list on every run
		/// and leaves it sorted largest first. SearchBatteryCandidates reads this field directly,
		/// so both calls see whatever the last run built.
		/// </summary>
		private static List<double> pressureList = new List<double>();
		/// <summary>
		/// NumberR values for the search. When NumberR is not given, RunCalculation frames the real
		/// row counts with -999999 at the front and 999999 at the end, and SearchBatteryCandidates
		/// stops as soon as it reaches either marker.
		/// </summary>
		private static List<double> nrCandidates = new List<double>();
		/// <summary>
		/// Position in nrCandidates where the search starts. SearchBatteryCandidates begins one
		/// above it and decrements before each use, so the first row count tried is
		/// nrCandidates[nrIndex] and later ones move toward the front.
		/// </summary>
		private static int nrIndex = 0;

		internal static List<double> PressureList
		{
			get { return pressureList; }
			set { pressureList = value; }
		}
		internal static List<double> NrCandidates
		{
			get { return nrCandidates; }
			set { nrCandidates = value; }
		}
		internal static int NrIndex
		{
			get { return nrIndex; }
			set { nrIndex = value; }
		}

		/// <summary>
		/// Normalises the input record in place before any lookup. It maps option codes to counts,
		/// turns percentage inputs into fractions and replaces -999999 with defaults from the
		/// parameter cache or config file. It also resolves the header tube from DN_COLL1 or
		/// DN_COLL3 and finally forces a fixed set of option values. Any exception returns false,
		/// and steps already done stay applied because the record is changed as it goes. The
		/// divisions are in place, so a second call on the same record divides again.
		/// </summary>
		internal static bool ApplyInputDefaults(ref Variables variables)
		{

			try
			{
				// OptionCode55 of 1 or 2 is used as the count itself, 4 gives 3 and 6 gives 4; any
				// other value leaves CoilCount as it was.
				if (variables.OptionCode55 == 1 || variables.OptionCode55 == 2)
				{
					variables.CoilCount = variables.OptionCode55;
				}
				else if (variables.OptionCode55 == 4)
				{
					variables.CoilCount = 3;
				}
				else if (variables.OptionCode55 == 6)
				{
					variables.CoilCount = 4;
				}
				// Read from the config file on every call, so it replaces any TH_PERC_FPD_MIN
				// already in the record.
				variables.TH_PERC_FPD_MIN = ValidationHelper.ParseDecimal(ValidationHelper.ReadConfigValue(ParameterCache.GetInstance().ConfigFilePath, StringTable.Get(2200)));

				// A positive TH_OVR_PW_RQ is divided by 10 and later used as 1 + TH_OVR_PW_RQ: an
				// input of 1 becomes 0.1, so a TH_TOT_PW_NOM of 100 gives a TH_TOT_PW_RQ of 110.
				// Zero, negative values and -999999 all become 0.
				if (variables.TH_OVR_PW_RQ > 0)
				{
					variables.TH_OVR_PW_RQ = variables.TH_OVR_PW_RQ / 10;
				}
				else
				{
					variables.TH_OVR_PW_RQ = 0;
				}

				// Sizes above 9 are shifted down by 2, so 11 becomes 9. The fixed assignments at
				// the end of the method set OP_31 to 1, so only the size change remains when the
				// method returns.
				if (variables.OP_HDR_SZ_ID > 9)
				{
					variables.OP_HDR_SZ_ID = variables.OP_HDR_SZ_ID - 2;
					variables.OP_31 = 4;
				}
				// Dimensions left at -999999 are reset to 0 so that later arithmetic does not
				// carry the marker.
				if (variables.DM_Z_IAX_SLAB == -999999)
				{
					variables.DM_Z_IAX_SLAB = 0;
				}
				if (variables.DimensionLgC1 == -999999)
				{
					variables.DimensionLgC1 = 0;
				}
				if (variables.DimensionLgC2 == -999999)
				{
					variables.DimensionLgC2 = 0;
				}
				// Unlike the neighbouring dimensions, an unset DimensionPgSc takes a parameter
				// cache value instead of 0.
				if (variables.DimensionPgSc == -999999)
				{
					variables.DimensionPgSc = ParameterCache.GetInstance().GetParameterValue(StringTable.Get(2231));
				}
				// DimensionXSpM is filled from config only when the config entry reads as a
				// decimal and the record has no value; otherwise it keeps the input or stays
				// -999999.
				if (ValidationHelper.IsDecimalText(ValidationHelper.ReadConfigValue(ParameterCache.GetInstance().ConfigFilePath, StringTable.Get(3179))))
				{
					if (variables.DimensionXSpM == -999999)
					{
						variables.DimensionXSpM = ValidationHelper.ParseDecimal(ValidationHelper.ReadConfigValue(ParameterCache.GetInstance().ConfigFilePath, StringTable.Get(3179)));
					}
				}
				if (variables.NU_TU_SALT == -999999)
				{
					variables.NU_TU_SALT = 0;
				}
				// COIL_USE is fixed here. The geometry, header tube and tube table lookups later
				// in the run all filter on it.
				variables.COIL_USE = StringTable.Get(1257);
				ParameterCache parameters = ParameterCache.GetInstance();
				variables.DimensionXaCop = parameters.GetParameterValue(StringTable.Get(2263));
				variables.DimensionXpCop = parameters.GetParameterValue(StringTable.Get(2263));

				if (variables.CALC_TYPE == -999999)
				{
					variables.CALC_TYPE = 1;
				}

				// PLANT comes from the plant table, keyed by the cache's IDPLANT, and
				// RunCalculation later uses it to select matching fins.
				variables.PLANT = XML_T_PLANTS.GetInstance().GetPlantCode(ParameterCache.GetInstance().IDPLANT);

				// Tolerance percentages become fractions: a TH_LOW_PW_OK of 5 becomes 0.05 and a
				// TH_HIG_PW_OK of 10 becomes 0.1, giving TH_TOT_PW_MN = 0.95 × RQ and TH_TOT_PW_MX
				// = 1.1 × RQ. Unset values become 0, which collapses the band to RQ.
				if (variables.TH_LOW_PW_OK != -999999)
				{
					variables.TH_LOW_PW_OK = variables.TH_LOW_PW_OK / 100;
				}
				else
				{
					variables.TH_LOW_PW_OK = 0;
				}
				if (variables.TH_HIG_PW_OK != -999999)
				{
					variables.TH_HIG_PW_OK = variables.TH_HIG_PW_OK / 100;
				}
				else
				{
					variables.TH_HIG_PW_OK = 0;
				}

				// An unset TH_FPD_RQ is taken from TH_FPD_RQ_C when TH_EAT_DB exceeds TH_EFT (for
				// example 27 against 7) and from TH_FPD_RQ_H otherwise. If the chosen value is
				// also 0 or -999999, a parameter cache value is used.
				if (variables.TH_FPD_RQ == -999999)
				{
					if (variables.TH_EAT_DB > variables.TH_EFT)
					{
						variables.TH_FPD_RQ = variables.TH_FPD_RQ_C;
					}
					else
					{
						variables.TH_FPD_RQ = variables.TH_FPD_RQ_H;
					}
					if (variables.TH_FPD_RQ == 0 || variables.TH_FPD_RQ == -999999)
					{
						variables.TH_FPD_RQ = parameters.GetParameterValue(StringTable.Get(1112));
					}
				}

				variables.OP_33 = 1;
				// INPUT_NP and INPUT_NV record whether NumberP and NV came from the input.
				// SearchBatteryCandidates checks INPUT_NV before replacing NV with its own
				// estimate.
				if (variables.NumberP != -999999)
				{
					variables.INPUT_NP = true;
				}
				if (variables.NV != -999999)
				{
					variables.INPUT_NV = true;
				}

				// DN_COLL1 selects the header tube when it is non-null, non-empty and none of the
				// three excluded table strings, the same test that IsHeaderIdSet applies. The text
				// must parse with Convert.ToInt32, and a null lookup result makes the property
				// read throw; both cases end in the catch and a false return. The tube found
				// overrides the OP_HDR_SZ_ID adjustment made above.
				bool headerTubeFound = false;
				if (variables.DN_COLL1 != null)
				{
					if (variables.DN_COLL1 != "")
					{
						if (variables.DN_COLL1 != StringTable.Get(2334))
						{
							if (variables.DN_COLL1 != StringTable.Get(2339))
							{
								if (variables.DN_COLL1 != StringTable.Get(2315))
								{
									XML_T_TUBO_COLLETT headerTube = XML_T_TUBI_COLLETT.GetInstance().FindFirstTubeById(Convert.ToInt32(variables.DN_COLL1));
									variables.DM_DIA_C1 = headerTube.CoilDiameter;
									variables.TUBO_COLLETTORE = headerTube;
									variables.OP_HDR_SZ_ID = headerTube.HeaderSizeId;
									headerTubeFound = true;
								}
							}
						}
					}
				}
				// DN_COLL3 is consulted only when DN_COLL1 did not produce a tube, under the same
				// rules.
				if (!headerTubeFound && variables.DN_COLL3 != null)
				{
					if (variables.DN_COLL3 != "")
					{
						if (variables.DN_COLL3 != StringTable.Get(2334))
						{
							if (variables.DN_COLL3 != StringTable.Get(2339))
							{
								if (variables.DN_COLL3 != StringTable.Get(2315))
								{
									XML_T_TUBO_COLLETT headerTube = XML_T_TUBI_COLLETT.GetInstance().FindFirstTubeById(Convert.ToInt32(variables.DN_COLL3));
									variables.DM_DIA_C1 = headerTube.CoilDiameter;
									variables.TUBO_COLLETTORE = headerTube;
									variables.OP_HDR_SZ_ID = headerTube.HeaderSizeId;
								}
							}
						}
					}
				}

				if (variables.DimensionCpgCi == -999999)
				{
					variables.DimensionCpgCi = 0;
				}
				if (variables.DimensionCpgCs == -999999)
				{
					variables.DimensionCpgCs = 0;
				}
				if (variables.DimensionCpgSaSp == -999999)
				{
					variables.DimensionCpgSaSp = 0;
				}

				if (variables.OperationOption04 == -999999 || variables.OperationOption04 == 0)
				{
					variables.OperationOption04 = XML_T_OPTIONS.GetInstance().FindOptionId(StringTable.Get(2272), StringTable.Get(2283));
				}
				if (variables.OperationOption05 == -999999 || variables.OperationOption05 == 0)
				{
					variables.OperationOption05 = XML_T_OPTIONS.GetInstance().FindOptionId(StringTable.Get(2304), StringTable.Get(2283));
				}
				// An OP_36 below 1 sets OP_68 to 14, and an OP_36 of exactly 2 sets it to 40; an
				// OP_36 of 1 or above 2 leaves OP_68 unchanged.
				if (variables.OP_36 < 1)
				{
					variables.OP_68 = 14;
				}
				else if (variables.OP_36 == 2)
				{
					variables.OP_68 = 40;
				}

				// These fixed values are assigned last, so they replace any value set earlier in
				// this method, including OperationOption04, OperationOption05 and OP_31.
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
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Runs a full selection: defaults, geometry, validation, the PA list, tube layout and the
		/// candidate search. It returns false with errorMessage set when defaults fail, no geometry
		/// matches, validation reports text, the verification limit is broken, preparation or the
		/// search fails, or anything throws (the exception message is then used). On success,
		/// results holds the candidates added by SearchBatteryCandidates, and bestVariables may
		/// have been replaced by the candidate closest in power.
		/// </summary>
		internal static bool RunCalculation(ref VariableList results, UnitConfiguration unitConfiguration, ref Variables variables, ref Variables bestVariables, string context, ref string errorMessage)
		{

			Geometry geometry;
			double fpdTolerancePercent;
			bool nvFromResults;

			try
			{

				if (!ApplyInputDefaults(ref variables))
				{
					errorMessage = StringTable.Get(1184);
					return false;
				}

				// The third argument is true when SURF equals one specific table string. The
				// geometry found rewrites SURF and OTTIM and is stored in GEOMETRIA, which every
				// later dimension step reads.
				geometry = Geometries.GetInstance().FindGeometryBySurfaceState(variables.GEOM, variables.SURF, variables.SURF == StringTable.Get(2354), variables.COIL_USE);
				if (geometry == null)
				{
					errorMessage = StringTable.Get(2373);
					return false;
				}
				variables.SURF = geometry.SURF;
				variables.OTTIM = geometry.OTTIM;
				variables.GEOMETRIA = geometry;

				// ValidateInputs reports problems as text; only an empty string lets the run
				// continue.
				errorMessage = ValidationHelper.ValidateInputs(variables, StringTable.Get(1257));
				if (errorMessage != "")
				{
					return false;
				}
				// TH_FPD_OK widens TH_FPD_RQ by the larger of the config percentage and
				// bestVariables.TH_PERC_FPD_OK: an RQ of 40 with 10 and 15 gives 40 × 1.15 = 46.
				// SearchBatteryCandidates recomputes TH_FPD_OK for each candidate.
				fpdTolerancePercent = ValidationHelper.ParseDecimal(ValidationHelper.ReadConfigValue(ParameterCache.GetInstance().ConfigFilePath, StringTable.Get(3202)));
				if (variables.TH_FPD_RQ != -999999)
				{
					variables.TH_FPD_OK = variables.TH_FPD_RQ + (variables.TH_FPD_RQ * (Math.Max(fpdTolerancePercent, bestVariables.TH_PERC_FPD_OK) / 100));
				}

				// Builds the power band from the nominal value: a NOM of 100 with TH_OVR_PW_RQ
				// 0.1, TH_HIG_PW_OK 0.05 and TH_LOW_PW_OK 0.05 gives RQ 110, MX 115.5 and MN
				// 104.5. When NOM is unset, PrepareCoilData fills it from ResultsLANBENOR and
				// builds the same band.
				if (variables.TH_TOT_PW_NOM != -999999)
				{
					variables.TH_TOT_PW_RQ = variables.TH_TOT_PW_NOM * (1 + variables.TH_OVR_PW_RQ);
					variables.TH_TOT_PW_MX = variables.TH_TOT_PW_RQ * (1 + variables.TH_HIG_PW_OK);
					variables.TH_TOT_PW_MN = variables.TH_TOT_PW_RQ * (1 - variables.TH_LOW_PW_OK);
				}
				// PressureList is built in one of four ways, tested in this order. A given PA
				// without PA_MIN is the only entry. PA_MIN adds PA plus up to two following table
				// entries. Verification uses a single parameter value. Otherwise the values come
				// from OPT_FS_FC or OPT_FS_FH, or from config when those are empty.
				PressureList = new List<double>();
				if (variables.PA != -999999 && !variables.PA_MIN)
				{
					PressureList.Add(variables.PA);
				}
				else if (variables.PA_MIN)
				{
					PressureList.Add(variables.PA);
					// PA_MIN walks the table by ID + 1 from the entry matching PA and stops at the
					// first missing entry or a VALORE_REALE of 0, so the list holds one to three
					// values.
					XML_T_FINSPACE finSpace = XML_T_FINSSPACE.GetInstance().FindByUnitAndValue(variables.PA, StringTable.Get(2495));

					if (finSpace != null)
					{
						finSpace = XML_T_FINSSPACE.GetInstance().FindByUnitAndId(finSpace.ID + 1, StringTable.Get(2495));
						if (finSpace != null)
						{
							if (finSpace.VALORE_REALE != 0)
							{
								PressureList.Add(finSpace.VALORE_REALE);
								finSpace = XML_T_FINSSPACE.GetInstance().FindByUnitAndId(finSpace.ID + 1, StringTable.Get(2495));
								if (finSpace != null)
								{
									if (finSpace.VALORE_REALE != 0)
									{
										PressureList.Add(finSpace.VALORE_REALE);
									}
								}
							}
						}
					}

					PressureList.Sort();
					PressureList.Reverse();
				}
				else if (variables.CALCOLO_VERIFICA)
				{
					PressureList.Add(ParameterCache.GetInstance().GetParameterValue(StringTable.Get(2500)));
				}
				else
				{
					XML_T_FINSSPACE.GetInstance().FindEntriesByUnit(StringTable.Get(2495));
					// A TH_EAT_DB above TH_EFT selects the OPT_FS_FC list and its config key;
					// otherwise the OPT_FS_FH pair is used.
					if (variables.TH_EAT_DB > variables.TH_EFT)
					{
						List<string> list = new List<string>();

						// Values are separated by semicolons and empty pieces are skipped, so
						// '2.1;2.5;' adds 2.1 and 2.5. If every piece is empty, nothing is added
						// and PressureList stays empty.
						if (variables.OPT_FS_FC != "")
						{
							list = variables.OPT_FS_FC.Split(';').ToList();
						}
						else
						{
							list = ValidationHelper.LoadXmlValues(ParameterCache.GetInstance().ConfigFilePath, StringTable.Get(2509), StringTable.Get(3245));
						}
						bool hasValue = false;
						foreach (string n in list)
						{
							if (n != "")
							{
								hasValue = true;
								break;
							}
						}
						if (list.Count > 0 & hasValue)
						{
							foreach (string n in list)
							{
								string ff = n;
								if (ff != "")
								{
									PressureList.Add(ValidationHelper.ParseDecimal(ff));
								}
							}
						}
					}
					else
					{
						List<string> list = new List<string>();
						if (variables.OPT_FS_FH != "")
						{
							list = variables.OPT_FS_FH.Split(';').ToList();
						}
						else
						{
							list = ValidationHelper.LoadXmlValues(ParameterCache.GetInstance().ConfigFilePath, StringTable.Get(2509), StringTable.Get(3264));
						}
						bool hasValue = false;
						foreach (string n in list)
						{
							if (n != "")
							{
								hasValue = true;
								break;
							}
						}
						if (list.Count > 0 & hasValue)
						{
							foreach (string n in list)
							{
								string ff = n;
								if (ff != "")
								{
									PressureList.Add(ValidationHelper.ParseDecimal(ff));
								}
							}
						}
					}
				}

				// When PA was not fixed, the list is clipped to the range the matching fins
				// support, intersected with the list's own range. Fins spanning 2.0 to 3.0 and a
				// list of 2.5, 2.1 and 1.8 give bounds of 2.0 and 2.5, so 1.8 is removed. With no
				// matching fins the bounds become 999999 and -999999 and every entry is removed.
				// With an empty list, Min() throws and the run returns the exception message.
				if (variables.PA == -999999 || variables.PA_MIN)
				{
					ArrayList fins = XML_T_ALETTE.GetInstance().FindMatchingFins(variables.PLANT, variables.GEOM, variables.OperationOption02, variables.SURF);
					double lowestPitch = 999999;
					double highestPitch = -999999;
					foreach (XML_T_ALETTA fin in fins)
					{
						lowestPitch = Math.Min(fin.PA_NA_MN, lowestPitch);
						highestPitch = Math.Max(fin.PA_NA_MX, highestPitch);
					}
					lowestPitch = Math.Max(PressureList.Min(), lowestPitch);
					highestPitch = Math.Min(PressureList.Max(), highestPitch);
					// Walks backward so that removals do not shift entries not yet visited. Remove
					// drops the first equal value, and equal values always share the same outcome
					// here.
					for (int k = PressureList.Count - 1; k >= 0; k--)
					{
						if (PressureList[k] >= lowestPitch && PressureList[k] <= highestPitch)
						{
							continue;
						}
						PressureList.Remove(PressureList[k]);
					}
				}
				// Largest first: SearchBatteryCandidates tries PA values in this order and uses
				// the next entry as the smaller neighbour when predicting NV.
				PressureList.Sort();
				PressureList.Reverse();
				if (variables.CALCOLO_VERIFICA)
				{
					// In verification, NV may not exceed (TurnsNt − k) × NumberR / OP_35, where k
					// is 1 only when OP_10 is 3. TurnsNt 20, NumberR 4 and OP_35 2 allow 40, so an
					// NV of 41 fails. ApplyInputDefaults has already set OP_10 to 1 on this path,
					// so k is 0 here.
					if (variables.NV > (variables.TurnsNt - ((variables.OP_10 == 3) ? 1 : 0)) * variables.NumberR / variables.OP_35)
					{
						errorMessage = StringTable.Get(2543);
						return false;
					}
				}
				if (!PrepareCoilData(ref variables, ref errorMessage))
				{
					return false;
				}

				// With NumberR unset, the candidates are the cached row numbers up to 20, placed
				// between the two markers: rows 2, 4, 6 and 24 give [-999999, 2, 4, 6, 999999].
				// NrIndex then points at ResultsLANBENOR.NR (an NR of 4 gives index 2, so 4 and
				// then 2 are tried), or at index 1 when NR is 0. If NR is not in the list, IndexOf
				// returns -1 and the search ends without trying anything.
				NrCandidates = new List<double>();
				NrIndex = 0;
				if (variables.NumberR == -999999)
				{
					ArrayList rowsNumberList = RowNumberCache.GetInstance().RowsNumberList;
					NrCandidates.Add(-999999);
					for (int m = 0; m < rowsNumberList.Count; m++)
					{
						NumberedRow row = (NumberedRow)rowsNumberList[m];
						if (ValidationHelper.ParseDecimal(row.Text) <= 20)
						{
							NrCandidates.Add(ValidationHelper.ParseDecimal(row.Text));
						}
					}
					NrCandidates.Add(999999);

					double resultRows = ResultsLANBENOR.NR;
					if (resultRows == 0)
					{
						NrIndex = 1;
					}
					else
					{
						NrIndex = NrCandidates.IndexOf(resultRows);
					}
				}
				else
				{
					// A given NumberR is the only candidate; with NrIndex at 0 the search tries it
					// once and stops.
					NrCandidates.Add(variables.NumberR);
				}

				// NV is borrowed from ResultsLANBENOR for the search and reset to -999999 only
				// after a successful search, so on success the caller's record still shows NV as
				// not given.
				nvFromResults = false;
				if (variables.NV == -999999)
				{
					variables.NV = ResultsLANBENOR.NV;
					nvFromResults = true;
				}
				if (!SearchBatteryCandidates(ref results, unitConfiguration, ref variables, ref bestVariables, context, ref errorMessage))
				{
					return false;
				}
				if (nvFromResults)
				{
					variables.NV = -999999;
				}
				return true;
			}
			catch (Exception ex)
			{
				errorMessage = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Derives TurnsNt, DM_FH, DM_Y and DM_HFT from whichever input is set, in this priority:
		/// DM_FH_MAX, then TurnsNt (unless GEOM equals one table string), then DM_HFT, then DM_FH.
		/// When none of them is positive, nothing changes and true is returned.
		/// </summary>
		internal static bool ComputeTubeLayout(ref Variables variables, ref string errorMessage)
		{
			try
			{
				if (variables.DM_FH_MAX > 0)
				{

					// Example: DM_FH_MAX 1000, DM_PAS_TU 25 and DM_NOM_SD_PLT 12.5 give TurnsNt
					// 40, DM_FH 1000 and DM_HFT 1025.
					variables.TurnsNt = Math.Truncate(variables.DM_FH_MAX / variables.GEOMETRIA.DM_PAS_TU);
					variables.DM_FH = variables.GEOMETRIA.DM_PAS_TU * variables.TurnsNt;
					variables.DM_Y = variables.GEOMETRIA.DM_NOM_SD_PLT;
					variables.DM_HFT = variables.DM_FH + 2 * variables.DM_Y;

				}
				else
				{
					if (variables.TurnsNt > 0 && (variables.GEOM != StringTable.Get(2354)))
					{
						variables.DM_FH = variables.GEOMETRIA.DM_PAS_TU * variables.TurnsNt;
						variables.DM_Y = variables.GEOMETRIA.DM_NOM_SD_PLT;
						variables.DM_HFT = variables.DM_FH + 2 * variables.DM_Y;
					}
					else
					{
						if (variables.DM_HFT > 0)
						{
							// From a total height, the turns are truncated and then rounded up
							// when the leftover is at least DM_PAS_TU − 10. With DM_PAS_TU 25 and
							// DM_NOM_SD_PLT 20, a DM_HFT of 1010 gives DM_FH_MAX 970, TurnsNt 38,
							// DM_FH 950 and a leftover of 20 ≥ 15, so TurnsNt becomes 39, DM_FH
							// 975 and DM_Y 17.5. A DM_HFT of 1000 leaves 10, keeps 38 turns and
							// gives DM_Y 25.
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
							// Here DM_FH is kept as given even when it is not a whole number of
							// DM_PAS_TU steps; only TurnsNt is truncated.
							variables.TurnsNt = Math.Truncate(variables.DM_FH / variables.GEOMETRIA.DM_PAS_TU);
							variables.DM_Y = variables.GEOMETRIA.DM_NOM_SD_PLT;
							variables.DM_HFT = variables.DM_FH + 2 * variables.DM_Y;
						}
					}
				}

				return true;
			}
			catch (Exception ex)
			{
				errorMessage = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Prepares layout and header data along one of two paths. Verification looks up the header
		/// tube, computes layout and coil length, fills NV and NU_TU_SALT, and returns at once.
		/// Design computes the layout, resolves the header tube by id or by size and calls
		/// CoilCalculator5.SizeCircuit, then fills an unset TH_TOT_PW_NOM from ResultsLANBENOR. Any
		/// non-empty errorMessage after the design path returns false.
		/// </summary>
		internal static bool PrepareCoilData(ref Variables variables, ref string errorMessage)
		{
			try
			{
				ParameterCache parameters = ParameterCache.GetInstance();
				parameters.GetParameterValue(StringTable.Get(3292));
				parameters.GetParameterValue(StringTable.Get(3301));
				CoilCalculator5 calculator = new CoilCalculator5();
				if (variables.CALCOLO_VERIFICA)
				{
					// A missing header tube is not an error in verification; the record keeps its
					// current TUBO_COLLETTORE, HeadMaterial and OP_68.
					XML_T_TUBO_COLLETT headerTube = XML_T_TUBI_COLLETT.GetInstance().FindTubeByHeaderAndCoil(variables.COIL_USE, variables.OP_HDR_SZ_ID, variables.OperationOption08);
					if (headerTube != null)
					{
						variables.TUBO_COLLETTORE = headerTube;
						variables.HeadMaterial = headerTube.HeadMaterial;
						variables.OP_68 = headerTube.OP_PRESS;
					}
					if (!ComputeTubeLayout(ref variables, ref errorMessage))
					{
						return false;
					}
					if (!ComputeCoilLength(ref variables, ref errorMessage))
					{
						return false;
					}
					if (variables.NV == -999999)
					{
						// In verification with no circuit count, NV = tubes in the face / passes,
						// truncated. The tubes left over are stored in NU_TU_SALT.
						variables.NV = (int)Math.Truncate(variables.TurnsNt * variables.NumberR / variables.NumberP);
						// Example: TurnsNt 20, NumberR 4 and NumberP 6 give NV 13 and NU_TU_SALT
						// 80 − 78 = 2.
						variables.NU_TU_SALT = variables.TurnsNt * variables.NumberR - variables.NV * variables.NumberP;
					}
					return true;
				}
				else
				{
					if (!ComputeTubeLayout(ref variables, ref errorMessage))
					{
						return false;
					}
					// When a header diameter is already known and OperationOption08 is set, the
					// tube is looked up by header id, OperationOption08 and OP_32, and no match is
					// an error. With OperationOption08 unset, this branch does nothing.
					if (variables.DM_DIA_C1 != -999999)
					{
						if (variables.OperationOption08 != -999999)
						{
							// DN_COLL1 is used when it is set, and also when neither id is set;
							// DN_COLL3 is used only when it alone is set. Convert.ToInt32 turns a
							// null id into 0 and throws on other text that is not a number.
							string headerId = (IsHeaderIdSet(variables.DN_COLL1) || !IsHeaderIdSet(variables.DN_COLL3)) ? variables.DN_COLL1 : variables.DN_COLL3;
							XML_T_TUBO_COLLETT headerTube = XML_T_TUBI_COLLETT.GetInstance().FindTubeByIdAndOp32(Convert.ToInt32(headerId), variables.OperationOption08, variables.OP_32);
							if (headerTube != null)
							{
								variables.DM_DIA_C1 = headerTube.CoilDiameter;
								variables.OP_68 = headerTube.OP_PRESS;
								variables.TUBO_COLLETTORE = headerTube;
								variables.HeadMaterial = headerTube.HeadMaterial;
								calculator.SizeCircuit(ref variables, ref errorMessage);
							}
							else
							{
								errorMessage = StringTable.Get(3310);
								return false;
							}
						}
					}
					else if (variables.DM_DIA_C1 == -999999)
					{
						if (variables.OperationOption08 != -999999)
						{
							if (variables.OperationOption08 == XML_T_OPTIONS.GetInstance().FindOptionId(StringTable.Get(1233), StringTable.Get(1244)))
							{
								variables.HeadMaterial = StringTable.Get(1206);
							}
							else
							{
								variables.HeadMaterial = StringTable.Get(3321);
							}
							calculator.SizeCircuit(ref variables, ref errorMessage);
							XML_T_TUBO_COLLETT headerTube = XML_T_TUBI_COLLETT.GetInstance().FindTubeByHeaderAndCoil(variables.COIL_USE, variables.OP_HDR_SZ_ID, variables.OperationOption08);
							if (headerTube != null)
							{
								variables.DM_DIA_CM = headerTube.CoilDiameter;
								variables.OP_HDR_SZ_ID = headerTube.HeaderSizeId;
								variables.OP_PRESSM = headerTube.OP_PRESS;
								variables.TUBO_COLLETTORE_M = headerTube;
							}
							else
							{
								errorMessage = StringTable.Get(3326);
								return false;
							}
						}
					}
				}
				// errorMessage may have been set by SizeCircuit, which returns no flag here; any
				// text at this point fails the call.
				if (errorMessage == "")
				{
					bool nrFromResults = false;
					bool nvFromResults = false;
					// NumberR and NV are borrowed from ResultsLANBENOR and put back to -999999
					// before returning, so the caller still sees them as not given.
					if (variables.NumberR == -999999)
					{
						variables.NumberR = ResultsLANBENOR.NR;
						nrFromResults = true;
					}
					if (variables.NV == -999999)
					{
						variables.NV = ResultsLANBENOR.NV;
						nvFromResults = true;
					}
					if (variables.TH_TOT_PW_NOM == -999999)
					{
						if (variables.TH_LAT_DB_RQ != -999999)
						{
							if (variables.TH_EAT_DB != -999999)
							{
								// Scales the computed power by the ratio of temperature
								// differences: TH_TOT_PW 10, TH_EAT_DB 27, TH_LAT_DB_RQ 15 and a
								// computed TH_LAT_DB of 17 give 10 × 12 / 10 = 12. Without a
								// required leaving temperature or an entering temperature, the
								// computed power is used as is.
								variables.TH_TOT_PW_NOM = ResultsLANBENOR.TH_TOT_PW * (variables.TH_EAT_DB - variables.TH_LAT_DB_RQ) / (variables.TH_EAT_DB - ResultsLANBENOR.TH_LAT_DB);
							}
							else
							{
								variables.TH_TOT_PW_NOM = ResultsLANBENOR.TH_TOT_PW;
							}
						}
						else
						{
							variables.TH_TOT_PW_NOM = ResultsLANBENOR.TH_TOT_PW;
						}
						// This is the same band RunCalculation builds when TH_TOT_PW_NOM is given.
						variables.TH_TOT_PW_RQ = variables.TH_TOT_PW_NOM * (1 + variables.TH_OVR_PW_RQ);
						variables.TH_TOT_PW_MX = variables.TH_TOT_PW_RQ * (1 + variables.TH_HIG_PW_OK);
						variables.TH_TOT_PW_MN = variables.TH_TOT_PW_RQ * (1 - variables.TH_LOW_PW_OK);
					}
					if (nrFromResults)
					{
						variables.NumberR = -999999;
					}
					if (nvFromResults)
					{
						variables.NV = -999999;
					}
				}
				else
				{
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				errorMessage = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Picks the tube processing and expansion entries, then closes the length balance
		/// DM_LG_TOT = DM_FL + DM_C + DM_E by solving for whichever of DM_FL and DM_LG_TOT is not
		/// given. Unlike its neighbours, it writes exceptions to the log file and returns false
		/// without setting errorMessage.
		/// </summary>
		internal static bool ComputeCoilLength(ref Variables variables, ref string errorMessage)
		{
			try
			{
				double finLength;
				if (variables.DM_FL > 0)
				{
					finLength = variables.DM_FL;
				}
				else
				{
					// Without DM_FL, the table lookups use the total length less a parameter cache
					// value.
					finLength = variables.DM_LG_TOT - ParameterCache.GetInstance().GetParameterValue(StringTable.Get(1076));
				}
				ArrayList arrayList = XML_T_LAV_TUBI.GetInstance().FindTubes(variables.COIL_USE, variables.GEOM, variables.OperationOption01, variables.OperationOption09, finLength);
				if (arrayList.Count > 0)
				{
					// Within the list, the last item flagged for each field wins. Only
					// LAV_TUBO_MA_TUBI_Y is cleared first, so the two HP entries keep any earlier
					// value when no item is flagged. If no item is flagged for MA_TUBI, the read
					// below throws and the method returns false.
					variables.LAV_TUBO_MA_TUBI_Y = null;
					foreach (XML_T_LAV_TUBO item in arrayList)
					{
						if (item.MA_TUBI == StringTable.Get(1705))
						{
							variables.LAV_TUBO_MA_TUBI_Y = item;
						}
						if (item.MA_HP_PT == StringTable.Get(1705))
						{
							variables.LAV_TUBO_MA_HP_PT_Y = item;
						}
						if (item.MA_HP_ST == StringTable.Get(1705))
						{
							variables.LAV_TUBO_MA_HP_ST_Y = item;
						}
					}
					if (variables.LAV_TUBO_MA_TUBI_Y.MA_TUBI == StringTable.Get(906))
					{
						ResultsLANBENOR.dicWarning[StringTable.Get(1595)] = StringTable.Get(1595);
					}
				}
				else
				{
					// An empty tube list only records a warning; the expansion lookup below then
					// reads whatever HP entries the record already holds.
					ResultsLANBENOR.dicWarning[StringTable.Get(1595)] = StringTable.Get(1595);
				}
				ArrayList arrayList2 = XML_T_MANDRINATURE.GetInstance().SelectBestMatch(variables.COIL_USE, variables.GEOM, variables.NumberR, finLength, variables.TurnsNt, variables.OperationOption01, variables.OperationOption09, variables.LAV_TUBO_MA_HP_ST_Y.MA_HP_ST, variables.LAV_TUBO_MA_HP_PT_Y.MA_HP_PT);
				// Exactly one expansion entry must match; none or several is an error.
				if (arrayList2.Count == 1)
				{
					XML_T_MANDRINATURA expansion = (XML_T_MANDRINATURA)arrayList2[0];
					variables.MANDRINATURA = expansion;
				}
				else
				{
					errorMessage = StringTable.Get(2572);
					return false;
				}
				// DM_E is chosen by geometry. For two geometries it depends on MA_EX_TY alone:
				// above 1 takes DM_E2, exactly 1 takes DM_E1, and below 1 keeps DM_E. One geometry
				// takes DM_E2 when MA_EX_TY is above 1 or there are more than 2 rows, and one
				// decides by rows alone. Other geometries keep the existing DM_E.
				if (variables.GEOM == StringTable.Get(947) || variables.GEOM == StringTable.Get(926))
				{
					if (variables.MANDRINATURA.MA_EX_TY > 1)
					{
						variables.DM_E = variables.GEOMETRIA.DM_E2;
					}
					else if (variables.MANDRINATURA.MA_EX_TY == 1)
					{
						variables.DM_E = variables.GEOMETRIA.DM_E1;
					}
				}
				else if (variables.GEOM == StringTable.Get(940))
				{
					if (variables.MANDRINATURA.MA_EX_TY > 1 || variables.NumberR > 2)
					{
						variables.DM_E = variables.GEOMETRIA.DM_E2;
					}
					else
					{
						variables.DM_E = variables.GEOMETRIA.DM_E1;
					}
				}
				else if (variables.GEOM == StringTable.Get(954))
				{
					if (variables.NumberR > 2)
					{
						variables.DM_E = variables.GEOMETRIA.DM_E2;
					}
					else
					{
						variables.DM_E = variables.GEOMETRIA.DM_E1;
					}
				}
				variables.DM_DIA_C_TMP = XML_T_TUBI_COLLETT.GetInstance().GetDiameter(variables.OP_HDR_SZ_ID, variables.COIL_USE);
				// Example: DM_D 20 and a header diameter of 30 give DM_C 60. With DM_E 30, a DM_FL
				// of 1200 gives DM_LG_TOT 1290, or a DM_LG_TOT of 1290 gives DM_FL 1200.
				variables.DM_C = variables.GEOMETRIA.DM_D + variables.DM_DIA_C_TMP + 10;
				if (variables.DM_FL > 0)
				{
					variables.DM_LG_TOT = variables.DM_FL + variables.DM_C + variables.DM_E;
				}
				else
				{
					variables.DM_FL = variables.DM_LG_TOT - variables.DM_C - variables.DM_E;
				}

				// Stored in the shared results so that the volume and drop calculations use the
				// same fin length.
				ResultsLANBENOR.DM_FL = variables.DM_FL;

				return true;
			}
			catch (Exception ex)
			{
				MessageLog.LogException(ex, ParameterCache.GetInstance().LogFilePath);
				return false;
			}
		}

		/// <summary>
		/// Searches the row counts from nrIndex downward and, for each one, the PA values in
		/// pressureList from largest down. Each candidate is a copy of variables with PA and
		/// NumberR set; the press, fin and strip weight are chosen, CoilCalculator5 runs, and
		/// CopyResults pulls its output. In design mode, the total fluid drop is compared with a
		/// window around TH_FPD_RQ and NV is re-estimated. A new NV reruns the same row count,
		/// while a repeated one moves to the next lower. Accepted candidates get a battery code and
		/// go into results.
		/// </summary>
		internal static bool SearchBatteryCandidates(ref VariableList results, UnitConfiguration unitConfiguration, ref Variables variables, ref Variables bestVariables, string context, ref string errorMessage)
		{
			try
			{
				ParameterCache parameters = ParameterCache.GetInstance();
				ArrayList presses = XML_T_PRESSE.GetInstance().FindPressesByGeomSurf(variables.GEOM, variables.SURF);
				// Presses are required only when SURF differs from one table string. If the list
				// is empty and PA is non-zero, presses[0] below throws and the exception message
				// is returned.
				if (variables.SURF != StringTable.Get(906))
				{
					if (presses.Count == 0)
					{
						errorMessage = StringTable.Get(3337);
						return false;
					}
				}
				bool keepSearching = true;
				// nrPosition starts one above nrIndex because each pass without an NV change
				// decrements it before use.
				int nrPosition = nrIndex + 1;
				double rowCount = 0;
				parameters.GetParameterValue(StringTable.Get(3348));
				parameters.GetParameterValue(StringTable.Get(3357));
				parameters.GetParameterValue(StringTable.Get(3366));
				parameters.GetParameterValue(StringTable.Get(3375));
				parameters.GetParameterValue(StringTable.Get(3384));
				bool pitchOutOfRange = false;
				// testedPitches is not cleared between row counts, so a PA value passed over at
				// one row count is skipped at every later one. triedCircuits holds the NV values
				// already tried at the current row count and is cleared whenever the row count
				// moves.
				List<double> testedPitches = new List<double>();
				int nextCircuits = 0;
				int circuitsOk = 0;
				bool circuitsChanged = false;
				List<int> triedCircuits = new List<int>();
				while (keepSearching)
				{
					// A circuitsChanged value of true means the last candidate asked for an NV not
					// yet tried; the same row count is then rerun with that NV instead of moving
					// down.
					if (!circuitsChanged)
					{
						triedCircuits.Clear();
						nrPosition--;
					}
					circuitsChanged = false;
					if (nrPosition < 0)
					{
						break;
					}
					if (nrPosition > nrCandidates.Count - 1)
					{
						break;
					}
					rowCount = nrCandidates[nrPosition];
					// Reaching either marker in nrCandidates ends the search.
					if (rowCount == -999999 || rowCount == 999999)
					{
						break;
					}
					foreach (double pitch in pressureList)
					{
						if (testedPitches.Contains(pitch))
						{
							continue;
						}
						// Each candidate is a fresh copy, so changes made while testing it do not
						// reach variables.
						Variables candidate = new Variables(variables, unitConfiguration);
						candidate.PA = pitch;
						candidate.NumberR = rowCount;
						candidate.KG_NASTRO = 0;
						// A PA of 0 skips press, fin and strip weight selection and goes straight
						// to the calculation.
						if (candidate.PA != 0)
						{
							// PA values out of range for the geometry are skipped. The flag is
							// cleared by the next in-range candidate, so after the loop it
							// reflects only the last one seen.
							if (candidate.PA > candidate.GEOMETRIA.PA_NA_MX || candidate.PA < candidate.GEOMETRIA.PA_NA_MN)
							{
								pitchOutOfRange = true;
								continue;
							}
							// Once the list is narrowed to one press, it is kept for every later
							// candidate.
							if (presses.Count > 1)
							{
								presses = XML_T_PRESSE.GetInstance().FindBestPress(candidate.GEOMETRIA.ID, candidate.SURF, candidate.OP_44, candidate.OP_48, candidate.PA, candidate.TurnsNt, candidate.NumberR);
								if (presses.Count == 0)
								{
									errorMessage = StringTable.Get(2780);
									return false;
								}
							}
							candidate.PRESSA = (XML_T_PRESSA)presses[0];
							pitchOutOfRange = false;
							string finTypeReverse = "";
							string finTypePlain = "";
							// An OP_44 of 2, 3 or 5 selects the reverse type and leaves the plain
							// type empty. Otherwise row counts 1, 2, 3, 4, 6, 11 and 12 share one
							// plain type, 5, 7, 8, 9 and 10 each have their own, and any other
							// count is an error.
							if (candidate.OP_44 == 2 || candidate.OP_44 == 3 || candidate.OP_44 == 5)
							{
								finTypeReverse = StringTable.Get(1705);
							}
							else if (rowCount == 1 || rowCount == 2 || rowCount == 3 || rowCount == 4 || rowCount == 6 || rowCount == 11 || rowCount == 12)
							{
								finTypePlain = StringTable.Get(1708);
							}
							else if (rowCount == 5)
							{
								finTypePlain = StringTable.Get(1711);
							}
							else if (rowCount == 7)
							{
								finTypePlain = StringTable.Get(1714);
							}
							else if (rowCount == 8)
							{
								finTypePlain = StringTable.Get(1717);
							}
							else if (rowCount == 9)
							{
								finTypePlain = StringTable.Get(909);
							}
							else if (rowCount == 10)
							{
								finTypePlain = StringTable.Get(1257);
							}
							else
							{
								errorMessage = StringTable.Get(3393);
								return false;
							}
							ArrayList fins = XML_T_ALETTE.GetInstance().FindLowestFin(candidate.GEOM, candidate.OperationOption02, candidate.SURF, finTypeReverse, finTypePlain, candidate.OperationOption03, candidate.OP_44, candidate.NumberR, candidate.PA);
							XML_T_ALETTA fin = (XML_T_ALETTA)fins[0];
							// An entry with ID 0 means no fin matched. A specific plain type falls
							// back once to the shared type; if that also gives ID 0, the search
							// fails.
							if (fin.ID == 0 && finTypePlain != StringTable.Get(1708) && finTypePlain != "")
							{
								finTypePlain = StringTable.Get(1708);
								fins = XML_T_ALETTE.GetInstance().FindLowestFin(candidate.GEOM, candidate.OperationOption02, candidate.SURF, finTypeReverse, finTypePlain, candidate.OperationOption03, candidate.OP_44, candidate.NumberR, candidate.PA);
							}
							fin = (XML_T_ALETTA)fins[0];
							if (fin.ID == 0)
							{
								errorMessage = StringTable.Get(2802);
								return false;
							}
							candidate.NU_RA_UT = fin.NU_RA_NAS;
							candidate.CONSUMO_NASTRO_X_RANGO = fin.DM_LAR_NAS / candidate.NU_RA_UT;
							candidate.ALETTA = fin;
							double collarFactor = parameters.GetParameterValue(StringTable.Get(2813));
							// NU_COL_TOT is DM_FL / PA × TurnsNt × NumberR, so 1000 / 2.5 × 20 × 4
							// = 32000. KG_NASTRO multiplies this by KG_M2_FIN, the strip width per
							// rank and DM_PAS_TU stretched by PA × collarFactor percent. It then
							// divides by 1,000,000 and adds the press's MA_PR_SCA share.
							candidate.NU_COL_TOT = candidate.DM_FL / candidate.PA * (candidate.TurnsNt * candidate.NumberR);
							candidate.KG_NASTRO = candidate.ALETTA.KG_M2_FIN * candidate.NU_COL_TOT * (candidate.ALETTA.DM_LAR_NAS / candidate.NU_RA_UT) * (candidate.GEOMETRIA.DM_PAS_TU * (1 + candidate.PA * collarFactor / 100.0)) / 1000000.0 * (1.0 + candidate.PRESSA.MA_PR_SCA);
						}
						bool tryNextPitch = true;
						List<double> extraValues = new List<double>();
						bool resultFound = false;
						// The NV estimated by the previous candidate is applied unless NV came
						// from the input.
						if (nextCircuits > 0 && !variables.INPUT_NV)
						{
							candidate.NV = nextCircuits;
						}
						CoilCalculator5 calculator = new CoilCalculator5();
						int calculationResult = calculator.RunCoilCalculation(candidate, ref errorMessage);
						// A non-zero code from the calculation ends the whole search, with the
						// code as errorMessage.
						if (calculationResult != 0)
						{
							errorMessage = calculationResult.ToString();
							return false;
						}
						// CopyResults must run before the checks below, because it fills
						// TH_FPD_TOT and refreshes the DPH terms that circuitScale reads.
						CopyResults(ref candidate, ref errorMessage);
						double powerGap = Math.Abs(candidate.TH_TOT_PW - candidate.TH_TOT_PW_RQ);
						double bestPowerGap = Math.Abs(bestVariables.TH_TOT_PW - candidate.TH_TOT_PW_RQ);
						// bestVariables keeps the candidate nearest in power to TH_TOT_PW_RQ, or
						// takes the first candidate when it has no COIL_USE yet. With an RQ of
						// 100, a best of 92 (gap 8) is replaced by a candidate of 105 (gap 5).
						if (powerGap < bestPowerGap || (bestVariables.COIL_USE == "" || bestVariables.COIL_USE == null))
						{
							bestVariables = new Variables(candidate, unitConfiguration);
						}
						// Acceptance window: TH_FPD_RQ 40, TH_PERC_FPD_OK 10, TH_PERC_FPD_MIN 20
						// and NV 8 give an upper limit of 40 × 1.2 = 48 and a lower limit of 40 ×
						// 0.7 = 28. The 0.8 / NV term widens the window as NV falls.
						candidate.TH_FPD_OK = candidate.TH_FPD_RQ * (1.0 + candidate.TH_PERC_FPD_OK / 100.0 + 0.8 / candidate.NV);
						double minimumFpd = candidate.TH_FPD_RQ * (1.0 - candidate.TH_PERC_FPD_MIN / 100.0 - 0.8 / candidate.NV);
						if (!candidate.CALCOLO_VERIFICA)
						{
							// circuitScale is the cube root of (tube drop plus the nipple term)
							// over (required drop less the other header terms), with each header
							// term multiplied by 19.612. A tube drop of 54 plus 2, against 40 less
							// 8, gives 56 / 32 = 1.75 and a scale of about 1.205.
							double circuitScale = Math.Pow((candidate.TH_FPD_TUB + ResultsLANBENOR.DPH2 * 9806.0 / 1000.0 * 2.0) / (candidate.TH_FPD_RQ - (ResultsLANBENOR.DPH1 + ResultsLANBENOR.DPH3 + ResultsLANBENOR.DPH4) * 9806.0 / 1000.0 * 2.0), 1.0 / 3.0);
							double correction = 1;
							// When the drop is too high, NV is raised by rounding up: NV 8 × 1 ×
							// 1.205 = 9.64 gives 10. The correction is PF7, or a parameter when
							// PF7 is 0, and applies only when TH_LFT is set. Repeating an NV
							// already tried leaves circuitsChanged false, so the row count moves
							// down.
							if (candidate.TH_FPD_TOT > candidate.TH_FPD_OK)
							{
								if (candidate.TH_LFT != -999999)
								{
									correction = (ResultsLANBENOR.PF7 != 0.0) ? ResultsLANBENOR.PF7 : parameters.GetParameterValue(StringTable.Get(1157));
								}
								nextCircuits = (int)Math.Ceiling(candidate.NV * correction * circuitScale);
								if (!triedCircuits.Contains(nextCircuits))
								{
									triedCircuits.Add(nextCircuits);
									circuitsChanged = true;
								}
								else
								{
									circuitsChanged = false;
								}
								keepSearching = true;
								tryNextPitch = false;
								resultFound = false;
							}
							else if (candidate.TH_FPD_TOT < minimumFpd)
							{
								if (candidate.TH_LFT != -999999)
								{
									correction = (ResultsLANBENOR.PF8 != 0.0) ? ResultsLANBENOR.PF8 : parameters.GetParameterValue(StringTable.Get(1166));
								}
								nextCircuits = (int)Math.Floor(candidate.NV * correction * circuitScale);
								if (!triedCircuits.Contains(nextCircuits))
								{
									triedCircuits.Add(nextCircuits);
									circuitsChanged = true;
								}
								else
								{
									circuitsChanged = false;
								}
								keepSearching = true;
								tryNextPitch = false;
								resultFound = false;
							}
							else if (candidate.TH_TOT_PW_RQ != -999999 && Math.Abs(ResultsLANBENOR.TH_TOT_PW) > candidate.TH_TOT_PW_MN || (candidate.TH_LAT_DB_RQ != -999999 && (candidate.TH_CAL_FRE == 1.0 && ResultsLANBENOR.TH_LAT_DB > candidate.TH_LAT_DB_RQ) || candidate.TH_LAT_DB_RQ != -999999 && candidate.TH_CAL_FRE == -1.0 && ResultsLANBENOR.TH_LAT_DB < candidate.TH_LAT_DB_RQ))
							{
								keepSearching = true;
								tryNextPitch = false;
								resultFound = true;
								double rowFactor = 1;
								if (ResultsLANBENOR.IMODO == 1)
								{
									rowFactor = 1.0 - 1.0 / Math.Pow(candidate.NumberR, (ResultsLANBENOR.PF1 != 0.0) ? ResultsLANBENOR.PF1 : parameters.GetParameterValue(StringTable.Get(1175)));
								}
								else
								{
									rowFactor = 1.0 - 1.0 / Math.Pow(candidate.NumberR, (ResultsLANBENOR.PF2 != 0.0) ? ResultsLANBENOR.PF2 : parameters.GetParameterValue(StringTable.Get(1175)));
								}
								nextCircuits = (int)Math.Round(candidate.NV * rowFactor * circuitScale);
							}
							else
							{
								int pitchPosition = pressureList.IndexOf(pitch);
								if (pitchPosition != pressureList.Count - 1)
								{
									double pitchFactor = 1.0;
									if (ResultsLANBENOR.IMODO == 1)
									{
										pitchFactor = Math.Pow(pitch / pressureList[pitchPosition + 1], (ResultsLANBENOR.PF5 != 0.0) ? ResultsLANBENOR.PF5 : parameters.GetParameterValue(StringTable.Get(1175)));
									}
									else
									{
										pitchFactor = 1.0;
									}
									nextCircuits = (int)Math.Round(candidate.NV * pitchFactor * circuitScale);
								}
								testedPitches.Add(pitch);
								keepSearching = true;
								tryNextPitch = true;
								resultFound = false;
							}
						}
						else
						{
							// In verification, the first candidate calculated is accepted and the
							// search ends.
							keepSearching = false;
							tryNextPitch = false;
							resultFound = true;
						}
						// An NV change leaves this PA loop; circuitsChanged then decides whether
						// the same row count is rerun.
						if (!tryNextPitch && !resultFound)
						{
							break;
						}
						if (resultFound)
						{
							// CopyResults runs a second time on the accepted candidate before its
							// header width and code are set.
							CopyResults(ref candidate, ref errorMessage);
							foreach (string value in ValidationHelper.LoadXmlValues(ParameterCache.GetInstance().ConfigFilePath, StringTable.Get(2751), StringTable.Get(2760)))
							{
								extraValues.Add(ValidationHelper.ParseDecimal(value));
							}
							if (ComputeHeaderWidth(ref candidate, ref errorMessage))
							{
								candidate.SP_TUBO = candidate.TUBO_SCAMBIO.SP_TUBI;
								candidate.SP_NASTRO = candidate.ALETTA.SP_NASTRO;
								candidate.DM_DIA_CP = -999999;
								candidate.DM_DIA_CM = -999999;
								candidate.DM_DIA_CG = -999999;
								// The code joins GEOM, SURF, NumberR, TurnsNt, the rounded DM_FL,
								// PA × 100 (2.5 becomes 250), NV and CoilCount with a separator.
								// It then adds one suffix for OperationOption02 values 1 to 4 and
								// one for OperationOption09 values 1 to 6; other values add
								// nothing.
								string batteryCode = StringTable.Get(3402) + candidate.GEOM + StringTable.Get(2827) + candidate.SURF + StringTable.Get(2827) + candidate.NumberR.ToString(StringTable.Get(2830)) + StringTable.Get(2827) + candidate.TurnsNt.ToString(StringTable.Get(2830));
								batteryCode = batteryCode + StringTable.Get(2827) + Math.Round(candidate.DM_FL, 0).ToString(StringTable.Get(2835)) + StringTable.Get(2827) + (candidate.PA * 100.0).ToString();
								batteryCode = batteryCode + StringTable.Get(2827) + candidate.NV.ToString(StringTable.Get(2844)) + StringTable.Get(2827) + candidate.CoilCount.ToString(StringTable.Get(1482));
								if (candidate.OperationOption02 == 1)
								{
									batteryCode += StringTable.Get(2851);
								}
								else if (candidate.OperationOption02 == 2)
								{
									batteryCode += StringTable.Get(2856);
								}
								else if (candidate.OperationOption02 == 3)
								{
									batteryCode += StringTable.Get(2861);
								}
								else if (candidate.OperationOption02 == 4)
								{
									batteryCode += StringTable.Get(2866);
								}
								if (candidate.OperationOption09 == 1 || candidate.OperationOption09 == 2)
								{
									batteryCode += StringTable.Get(2871);
								}
								else if (candidate.OperationOption09 == 3)
								{
									batteryCode += StringTable.Get(2876);
								}
								else if (candidate.OperationOption09 == 4)
								{
									batteryCode += StringTable.Get(2881);
								}
								else if (candidate.OperationOption09 == 5)
								{
									batteryCode += StringTable.Get(2886);
								}
								else if (candidate.OperationOption09 == 6)
								{
									batteryCode += StringTable.Get(2891);
								}
								candidate.CODICE_BATTERIA = batteryCode;
								candidate.DESCR_BATT = DescribeBattery(candidate);
								circuitsOk++;
								results.Add(candidate);
								// Every accepted result leaves this PA loop. Design mode then
								// moves to the next lower row count carrying the new NV, while
								// verification ends the search.
								if (!tryNextPitch)
								{
									break;
								}
							}
						}
					}
				}
				// When nothing was accepted, errorMessage gets the out-of-range message if a
				// skipped PA left the flag set. Otherwise results gets bestVariables with a code
				// and header width, so the caller still receives the closest candidate.
				if (pitchOutOfRange && results.Count == 0)
				{
					errorMessage = StringTable.Get(2780);
				}
				else if (circuitsOk == 0)
				{
					string batteryCode = StringTable.Get(3402) + bestVariables.GEOM + bestVariables.SURF + StringTable.Get(2827) + bestVariables.NumberR.ToString(StringTable.Get(2830)) + StringTable.Get(2827) + bestVariables.TurnsNt.ToString(StringTable.Get(2830));
					batteryCode = batteryCode + StringTable.Get(2827) + Math.Round(bestVariables.DM_FL, 0).ToString(StringTable.Get(2835)) + StringTable.Get(2827) + (bestVariables.PA * 100.0).ToString();
					batteryCode = batteryCode + StringTable.Get(2827) + bestVariables.NV.ToString(StringTable.Get(2844)) + StringTable.Get(2827) + bestVariables.CoilCount.ToString(StringTable.Get(1482));
					if (bestVariables.OperationOption02 == 1)
					{
						batteryCode += StringTable.Get(2851);
					}
					else if (bestVariables.OperationOption02 == 2)
					{
						batteryCode += StringTable.Get(2856);
					}
					else if (bestVariables.OperationOption02 == 3)
					{
						batteryCode += StringTable.Get(2861);
					}
					else if (bestVariables.OperationOption02 == 4)
					{
						batteryCode += StringTable.Get(2866);
					}
					if (bestVariables.OperationOption09 == 1 || bestVariables.OperationOption09 == 2)
					{
						batteryCode += StringTable.Get(2871);
					}
					else if (bestVariables.OperationOption09 == 3)
					{
						batteryCode += StringTable.Get(2876);
					}
					else if (bestVariables.OperationOption09 == 4)
					{
						batteryCode += StringTable.Get(2881);
					}
					else if (bestVariables.OperationOption09 == 5)
					{
						batteryCode += StringTable.Get(2886);
					}
					else if (bestVariables.OperationOption09 == 6)
					{
						batteryCode += StringTable.Get(2891);
					}
					bestVariables.CODICE_BATTERIA = batteryCode;
					ComputeHeaderWidth(ref bestVariables, ref errorMessage);
					results.Add(bestVariables);
				}
				// Any message, including one set by the drop calculation inside CopyResults or by
				// the out-of-range case above, empties results and fails the search.
				if (errorMessage != "")
				{
					results.Clear();
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				errorMessage = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// DimensionW is the row depth plus 30, or twice the header diameter plus 40 when the
		/// headers are wider. DM_PAS_RA 22 with 4 rows gives 88, and a DM_DIA_C1 of 60 gives 120
		/// &gt; 88, so W is 160.
		/// </summary>
		internal static bool ComputeHeaderWidth(ref Variables variables, ref string errorMessage)
		{
			try
			{
				if (variables.GEOMETRIA.DM_PAS_RA * variables.NumberR >= 2 * variables.DM_DIA_C1)
				{
					variables.DimensionW = variables.GEOMETRIA.DM_PAS_RA * variables.NumberR + 30;
				}
				else
				{
					variables.DimensionW = 2 * variables.DM_DIA_C1 + 40;
				}
				return true;
			}
			catch (Exception ex)
			{
				errorMessage = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Works on the shared ResultsLANBENOR. Volume per circuit is tubes, return bends, nipples and
		/// the header share. The total and charge are then scaled by the circuit count and fluid
		/// density.
		/// </summary>
		internal static bool ComputeVolumes(ref string errorMessage)
		{
			try
			{
				ParameterCache parameters = ParameterCache.GetInstance();
				double fA;
				double headerLength;
				int num3;
				ArrayList arrayList;
				// An empty SURF is filled from GEOM values 1 to 6; any other GEOM leaves it empty
				// for the nip length lookup.
				if (welveVia.ResultsLANBENOR.SURF == "")
				{
					switch (welveVia.ResultsLANBENOR.GEOM)
					{
						case 1:
							welveVia.ResultsLANBENOR.SURF = StringTable.Get(2896);
							break;
						case 2:
							welveVia.ResultsLANBENOR.SURF = StringTable.Get(909);
							break;
						case 3:
						case 4:
							welveVia.ResultsLANBENOR.SURF = StringTable.Get(2899);
							break;
						case 5:
						case 6:
							welveVia.ResultsLANBENOR.SURF = StringTable.Get(906);
							break;
					}
				}
				parameters.GetParameterValue(StringTable.Get(2914));
				// fA is a parameter given in hundredths and serves as the length of each header
				// stub in headerTubeVolume.
				fA = parameters.GetParameterValue(StringTable.Get(2905)) / 100;
				double nipLength = welveVia.Geometries.GetInstance().GetNipLength(welveVia.ResultsLANBENOR.GEOM_ZENLETIX, StringTable.Get(1257), welveVia.ResultsLANBENOR.SURF);
				headerLength = 1;
				// Header length: NT 20, NC 2 and DM_PAS_TU 25 give (10 − 1) × 25 / 100 = 2.25 when
				// OP_64 is 1, and (20 − 1) × 25 / 100 = 4.75 otherwise.
				if (welveVia.ResultsLANBENOR.OP_64 == 1)
				{
					headerLength = (welveVia.ResultsLANBENOR.NT / welveVia.ResultsLANBENOR.NC - 1) * welveVia.ResultsLANBENOR.DM_PAS_TU / 100;
				}
				else
				{
					headerLength = (welveVia.ResultsLANBENOR.NT - 1) * welveVia.ResultsLANBENOR.DM_PAS_TU / 100;
				}
				num3 = welveVia.XML_T_OPTIONS.GetInstance().FindOptionId(StringTable.Get(1233), StringTable.Get(1244));
				arrayList = XML_T_TUBI_COLLETT.GetInstance().ListByOpSizeAndCoil(num3, welveVia.ResultsLANBENOR.OP_HDR_SZ_ID, StringTable.Get(1257));
				// Only a single matching header tube updates SP_COLL1, DM_DIA_C1 and DN_COLL1;
				// otherwise the existing values are used.
				if (arrayList.Count == 1)
				{
					XML_T_TUBO_COLLETT headerTube = (XML_T_TUBO_COLLETT)arrayList[0];
					welveVia.ResultsLANBENOR.SP_COLL1 = headerTube.SP_COLL;
					welveVia.ResultsLANBENOR.DM_DIA_C1 = headerTube.CoilDiameter;
					num3 = headerTube.Id;
					welveVia.ResultsLANBENOR.DN_COLL1 = num3.ToString();
				}
				// Each volume is a cross-section times a length. Tubes, return bends and nipples
				// use TDI, and the header uses DM_DIA_C1 less twice SP_COLL1. The tube and bend
				// lengths add 3 to DM_FL and DM_PAS_TU.
				double tubeVolume = Math.Pow(welveVia.ResultsLANBENOR.TDI * 10.0, 2.0) * Math.PI / 4 * ((welveVia.ResultsLANBENOR.DM_FL + 3) / 100.0);
				double bendVolume = Math.Pow(welveVia.ResultsLANBENOR.TDI * 10.0, 2.0) * Math.PI / 4 * ((welveVia.ResultsLANBENOR.DM_PAS_TU + 3) / 100.0);
				double nipVolume = Math.Pow(welveVia.ResultsLANBENOR.TDI * 10.0, 2.0) * Math.PI / 4 * (nipLength / 100.0);
				double headerVolume = Math.Pow(welveVia.ResultsLANBENOR.DM_DIA_C1 / 100.0 - 2.0 * welveVia.ResultsLANBENOR.SP_COLL1 / 100.0, 2.0) * Math.PI / 4 * headerLength;
				double headerTubeVolume = Math.Pow(welveVia.ResultsLANBENOR.DM_DIA_C1 / 100.0 - 2.0 * welveVia.ResultsLANBENOR.SP_COLL1 / 100.0, 2.0) * Math.PI / 4 * fA;
				// Per-circuit counts: NT 20, NR 4, NU_TU_SALT 0, NV 8 and NC 2 give 40 tubes, 36
				// bends and 8 nipples.
				double tubesPerCircuit = (welveVia.ResultsLANBENOR.NT * welveVia.ResultsLANBENOR.NR - welveVia.ResultsLANBENOR.NU_TU_SALT) / welveVia.ResultsLANBENOR.NC;
				double bendsPerCircuit = (welveVia.ResultsLANBENOR.NT * welveVia.ResultsLANBENOR.NR - welveVia.ResultsLANBENOR.NU_TU_SALT - welveVia.ResultsLANBENOR.NV) / welveVia.ResultsLANBENOR.NC;
				double nipsPerCircuit = (double)(2 * welveVia.ResultsLANBENOR.NV) / welveVia.ResultsLANBENOR.NC;
				double headersPerCircuit = 2.0;
				double headerTubesPerCircuit = 2.0;
				double circuitTubesVolume = tubesPerCircuit * tubeVolume;
				double circuitBendsVolume = bendsPerCircuit * bendVolume;
				double circuitNipsVolume = nipsPerCircuit * nipVolume;
				double circuitHeaderVolume = headersPerCircuit * headerVolume;
				double circuitHeaderTubeVolume = headerTubesPerCircuit * headerTubeVolume;
				double num20 = 0.0;
				double num21 = 0.0;
				double num22 = 0.0;
				double num23 = 0.0;
				double num24 = 0.0;
				// VOL_CO1 counts one header plus both header stubs, while VOL_CIRC1 counts two
				// headers.
				welveVia.ResultsLANBENOR.VOL_CO1 = headerVolume + circuitHeaderTubeVolume;
				welveVia.ResultsLANBENOR.VOL_CIRC1 = circuitTubesVolume + circuitBendsVolume + circuitNipsVolume + circuitHeaderVolume + circuitHeaderTubeVolume + num20 + num21 + num22 + num23 + num24;
				welveVia.ResultsLANBENOR.VOL_TOT = welveVia.ResultsLANBENOR.VOL_CIRC1 * welveVia.ResultsLANBENOR.NC;
				welveVia.ResultsLANBENOR.CHARGE_COIL = welveVia.ResultsLANBENOR.VOL_TOT * welveVia.ResultsLANBENOR.TH_DL;
				welveVia.ResultsLANBENOR.CHARGE_CIRC = welveVia.ResultsLANBENOR.CHARGE_COIL / welveVia.ResultsLANBENOR.NC;
				// ComputeCatalogCategory reads the VOL_CIRC1 and VOL_CO1 just set. Its return
				// value is not used, so a message it sets stays in errorMessage while this method
				// returns true.
				ComputeCatalogCategory(ref errorMessage);
				return true;
			}
			catch (Exception ex)
			{
				errorMessage = ex.Message;
				return false;
			}
		}

		internal static bool ComputeCatalogCategory(ref string errorMessage)
		{
			try
			{
				// num is 2 and num2 is 16, so only the first branch runs. num3 rates tDC: 150 ≤
				// 200 gives 2, while 400 gives 16 × 400 = 6400 > 5000 and then 3. num4 rates
				// VOL_CIRC1: 16 × 600 = 9600 ≤ 10000 gives 2, while 700 gives 11200 and then 3.
				int num = 2;
				double num2 = 16;
				// tDC is DM_DIA_C1 less twice CollectorTubeOne's SP_COLL. A null CollectorTubeOne
				// throws, and the method returns false with the exception message.
				double tDC = welveVia.ResultsLANBENOR.DM_DIA_C1 - 2 * welveVia.ResultsLANBENOR.CollectorTubeOne.SP_COLL;
				int num3 = -1;
				int num4 = -1;
				int num5 = -1;
				if (num == 2)
				{
					if (num2 <= 0.5)
					{
						num3 = 1;
					}
					else if (tDC <= 200)
					{
						num3 = 2;
					}
					else if (num2 <= 10.0)
					{
						num3 = 2;
					}
					else if (num2 * tDC <= 5000.0)
					{
						num3 = 2;
					}
					else if (num2 <= 500.0)
					{
						num3 = 3;
					}
					else
					{
						num3 = 4;
					}
					if (num2 <= 0.5)
					{
						num4 = 1;
					}
					else if (num2 <= 1000.0 && num2 * welveVia.ResultsLANBENOR.VOL_CIRC1 <= 10000.0)
					{
						num4 = 2;
					}
					else if (welveVia.ResultsLANBENOR.VOL_CIRC1 <= 10 && num2 > 1000.0)
					{
						num4 = 3;
					}
					else if (num2 <= 10.0)
					{
						num4 = 2;
					}
					else if (num2 <= 500.0)
					{
						num4 = 3;
					}
					else
					{
						num4 = 4;
					}
					// num5 takes num3 when it is at least num4; otherwise the num4 ladder is
					// repeated, so num5 ends up as the larger of the two.
					if (num3 >= num4)
					{
						num5 = num3;
					}
					else if (num2 <= 0.5)
					{
						num5 = 1;
					}
					else if (num2 <= 1000.0 && num2 * welveVia.ResultsLANBENOR.VOL_CIRC1 <= 10000.0)
					{
						num5 = 2;
					}
					else if (welveVia.ResultsLANBENOR.VOL_CIRC1 <= 10 && num2 > 1000.0)
					{
						num5 = 3;
					}
					else if (num2 <= 10.0)
					{
						num5 = 2;
					}
					else if (num2 <= 500.0)
					{
						num5 = 3;
					}
					else
					{
						num5 = 4;
					}
				}
				else if (num == 1)
				{
					// In this branch num4 rates VOL_CO1 while the num5 ladder rates VOL_CIRC1, so
					// num5 can differ from num4 when num3 is the smaller.
					if (num2 <= 0.5)
					{
						num3 = 1;
					}
					else if (tDC <= 25)
					{
						num3 = 2;
					}
					else if (num2 * tDC <= 2000)
					{
						num3 = 2;
					}
					else if (num2 <= 10.0)
					{
						num3 = 3;
					}
					else if (num2 <= 500.0)
					{
						num3 = 4;
					}
					else
					{
						num3 = 5;
					}
					if (num2 <= 0.5)
					{
						num4 = 1;
					}
					else if (welveVia.ResultsLANBENOR.VOL_CO1 <= 1.0 && num2 <= 500.0)
					{
						num4 = 2;
					}
					else if (welveVia.ResultsLANBENOR.VOL_CO1 <= 1.0 && num2 > 500.0)
					{
						num4 = 4;
					}
					else if (num2 * welveVia.ResultsLANBENOR.VOL_CO1 <= 200.0)
					{
						num4 = 2;
					}
					else if (num2 <= 10.0)
					{
						num4 = 3;
					}
					else if (num2 <= 500.0)
					{
						num4 = 4;
					}
					else
					{
						num4 = 5;
					}
					if (num3 >= num4)
					{
						num5 = num3;
					}
					else if (num2 <= 0.5)
					{
						num5 = 1;
					}
					else if (welveVia.ResultsLANBENOR.VOL_CIRC1 <= 1.0 && num2 <= 500.0)
					{
						num5 = 2;
					}
					else if (welveVia.ResultsLANBENOR.VOL_CIRC1 <= 1.0 && num2 > 500.0)
					{
						num5 = 4;
					}
					else if (num2 * welveVia.ResultsLANBENOR.VOL_CIRC1 <= 200.0)
					{
						num5 = 2;
					}
					else if (num2 <= 10.0)
					{
						num5 = 3;
					}
					else if (num2 <= 500.0)
					{
						num5 = 4;
					}
					else
					{
						num5 = 5;
					}
				}
				// Categories above 3 add a warning, and the description for num5 is looked up in
				// the options table.
				if (num5 > 3)
				{
					welveVia.ResultsLANBENOR.dicWarning[StringTable.Get(1617)] = StringTable.Get(1617);
				}
				welveVia.ResultsLANBENOR.CAT_PED = welveVia.XML_T_OPTIONS.GetInstance().FindOptionDescription(StringTable.Get(2923), num5);
				return true;
			}
			catch (Exception ex)
			{
				errorMessage = ex.Message;
				return false;
			}

		}

		internal static string DescribeBattery(welveVia.Variables variables)
		{
			return "";
		}

		/// <summary>
		/// Returns true only for a non-null, non-empty id that is none of the three excluded table
		/// strings. ApplyInputDefaults and CopyResults write out the same test inline.
		/// </summary>
		private static bool IsHeaderIdSet(string value)
		{
			return value != null && value != "" && value != StringTable.Get(2334) && value != StringTable.Get(2339) && value != StringTable.Get(2315);
		}

		/// <summary>
		/// Moves the calculator's output from ResultsLANBENOR into a candidate. Fields left at
		/// -999999 (and, for a few, 0) are filled so that inputs survive; the rest are overwritten.
		/// It has no catch, so an exception here reaches the handler in SearchBatteryCandidates,
		/// and its only error report is a message from ComputeHeaderPressureDrop.
		/// </summary>
		private static void CopyResults(ref welveVia.Variables variables, ref string errorMessage)
		{
			// Tested before CoilCount is replaced from NC, so OP_31 follows the count the
			// candidate had on entry.
			if (variables.CoilCount > 1)
			{
				variables.OP_31 = 4;
			}
			if (variables.NV == -999999)
			{
				variables.NV = welveVia.ResultsLANBENOR.NV;
			}
			if (welveVia.ResultsLANBENOR.NC > 0.0)
			{
				variables.CoilCount = (int)welveVia.ResultsLANBENOR.NC;
			}
			variables.TH_FL_PERC = welveVia.ResultsLANBENOR.TH_FL_PERC;
			variables.TH_FL_PERC_V = welveVia.ResultsLANBENOR.TH_FL_PERC_V;
			variables.TH_APD_WET = welveVia.ResultsLANBENOR.TH_APD_WET;
			variables.TH_APD_DRY = welveVia.ResultsLANBENOR.TH_APD_DRY;
			variables.TH_APD_WET3 = welveVia.ResultsLANBENOR.TH_APD_WET3;
			variables.DisplacementArea = welveVia.ResultsLANBENOR.DPA;
			variables.TH_LAT_DB = welveVia.ResultsLANBENOR.TH_LAT_DB;
			variables.TH_LAU_REL = welveVia.ResultsLANBENOR.TH_LAU_REL;
			variables.TH_F_VEL = welveVia.ResultsLANBENOR.TH_F_VEL;
			variables.ThermalSensitivityPw = welveVia.ResultsLANBENOR.TH_SEN_PW;
			variables.TH_LAU_ABS = welveVia.ResultsLANBENOR.TH_LAU_ABS;
			variables.ThermalTotalHta = welveVia.ResultsLANBENOR.TH_TOT_HTA;
			variables.TH_REF_AD_DEN = welveVia.ResultsLANBENOR.TH_REF_AD_DEN;
			variables.TH_LFT = welveVia.ResultsLANBENOR.TH_LFT;
			variables.TH_TOT_PW = welveVia.ResultsLANBENOR.TH_TOT_PW;
			if (variables.TH_LAT_WB == -999999)
			{
				variables.TH_LAT_WB = welveVia.ResultsLANBENOR.TH_LAT_WB;
			}
			if (variables.TH_EAT_DB == -999999)
			{
				variables.TH_EAT_DB = welveVia.ResultsLANBENOR.TH_EAT_DB;
			}
			if (variables.TH_EAU_REL == -999999)
			{
				variables.TH_EAU_REL = welveVia.ResultsLANBENOR.TH_EAU_REL;
			}
			if (variables.TH_EAT_WB == -999999)
			{
				variables.TH_EAT_WB = welveVia.ResultsLANBENOR.TH_EAT_WB;
			}
			if (variables.TH_EAU_ABS == -999999)
			{
				variables.TH_EAU_ABS = welveVia.ResultsLANBENOR.TH_EAU_ABS;
			}
			if (variables.TH_VOL_A_FL == -999999)
			{
				variables.TH_VOL_A_FL = welveVia.ResultsLANBENOR.TH_VOL_A_FL;
			}
			if (variables.TH_MAS_MA_FL == -999999)
			{
				variables.TH_MAS_MA_FL = welveVia.ResultsLANBENOR.TH_MAS_MA_FL;
			}
			if (variables.TH_AIR_SPD == -999999)
			{
				variables.TH_AIR_SPD = welveVia.ResultsLANBENOR.TH_AIR_SPD;
			}
			if (variables.TH_REF_SLM == -999999)
			{
				variables.TH_REF_SLM = welveVia.ResultsLANBENOR.TH_REF_SLM;
			}
			if (variables.TH_REF_AP == -999999)
			{
				variables.TH_REF_AP = welveVia.ResultsLANBENOR.TH_A_PB;
			}
			if (variables.TH_EFT == -999999)
			{
				variables.TH_EFT = welveVia.ResultsLANBENOR.TH_EFT;
			}
			if (variables.TH_VOL_F_FL == -999999)
			{
				variables.TH_VOL_F_FL = welveVia.ResultsLANBENOR.TH_VOL_F_FL;
			}
			if (variables.TH_MAS_F_FL == -999999)
			{
				variables.TH_MAS_F_FL = welveVia.ResultsLANBENOR.TH_MAS_F_FL;
			}
			if (variables.DM_DIA_C1 == -999999)
			{
				variables.DM_DIA_C1 = welveVia.ResultsLANBENOR.DM_DIA_C1;
			}
			if (variables.DN_COLL1 == null || variables.DN_COLL1 == "" || variables.DN_COLL1 == StringTable.Get(2334) || variables.DN_COLL1 == StringTable.Get(2339) || variables.DN_COLL1 == StringTable.Get(2315))
			{
				variables.DN_COLL1 = welveVia.ResultsLANBENOR.DN_COLL1;
			}
			// The header drop reads NV, CoilCount and DM_DIA_C1 as updated above, so these
			// assignments must stay ahead of it.
			variables.TH_FPD_HDR = ComputeHeaderPressureDrop(variables, ref errorMessage);
			variables.TH_FPD_TUB = welveVia.ResultsLANBENOR.TH_FPD_TUB;
			variables.TH_FPD_TOT = variables.TH_FPD_HDR + variables.TH_FPD_TUB;
			// TH_CAL_FRE is -1 when the entering air is warmer than TH_EFT and 1 otherwise. The
			// acceptance test in SearchBatteryCandidates compares TH_LAT_DB with the requirement
			// in that direction.
			if (variables.TH_EAT_DB > variables.TH_EFT)
			{
				variables.TH_CAL_FRE = -1.0;
			}
			else
			{
				variables.TH_CAL_FRE = 1.0;
			}
			variables.AlphaA = welveVia.ResultsLANBENOR.ALFAA;
			variables.TH_LAT_HTA = welveVia.ResultsLANBENOR.TH_LAT_HTA;
			variables.TH_LAT_PW = welveVia.ResultsLANBENOR.TH_LAT_PW;
			variables.ThermalSensitivityHta = welveVia.ResultsLANBENOR.TH_SEN_HTA;
			variables.ThermalSensitivityPw = welveVia.ResultsLANBENOR.TH_SEN_PW;
			variables.ThermalTotalHta = welveVia.ResultsLANBENOR.TH_TOT_HTA;
			variables.TH_TOT_PW = welveVia.ResultsLANBENOR.TH_TOT_PW;
			variables.TH_ES_SG = welveVia.ResultsLANBENOR.TH_ES_SG;
			// Example: TH_MAS_MA_FL 2, TH_EAU_ABS 0.012 and TH_LAU_ABS 9 give 2 × (12 − 9) × 3.6 =
			// 21.6.
			variables.TH_W_COND = variables.TH_MAS_MA_FL * (variables.TH_EAU_ABS * 1000 - variables.TH_LAU_ABS) * 3.6;
			variables.TH_ACON = welveVia.ResultsLANBENOR.TH_ACON;
			variables.TH_DL = welveVia.ResultsLANBENOR.TH_DL;
			if (variables.TH_OVERSURF == 0.0 || variables.TH_OVERSURF == -999999)
			{
				variables.TH_OVERSURF = welveVia.ResultsLANBENOR.TH_OVERSURF;
			}
			// A TH_TOT_PW of 0 makes SHR infinite or NaN rather than throwing, since these values
			// are doubles.
			variables.SHR = variables.ThermalSensitivityPw / variables.TH_TOT_PW;
			if (variables.NumberP == -999999)
			{
				// Example: TurnsNt 20, NumberR 4, NU_TU_SALT 0 and NV 8 give a NumberP of 10.
				variables.NumberP = (variables.TurnsNt * variables.NumberR - variables.NU_TU_SALT) / variables.NV;
			}
			variables.VOL_CIRC = welveVia.ResultsLANBENOR.VOL_CIRC1;
			variables.VOL_CO1 = welveVia.ResultsLANBENOR.VOL_CO1;
			variables.VOL_TOT = welveVia.ResultsLANBENOR.VOL_TOT;
			variables.CHARGE_CIRC = welveVia.ResultsLANBENOR.CHARGE_CIRC;
			variables.CHARGECOIL = welveVia.ResultsLANBENOR.CHARGE_COIL;
			variables.CHARGETOT = welveVia.ResultsLANBENOR.CHARGETOT;
			variables.CatalogPed = welveVia.ResultsLANBENOR.CAT_PED;
			if (variables.TH_CPL == -999999 || variables.TH_CPL == 0.0)
			{
				variables.TH_CPL = welveVia.ResultsLANBENOR.TH_CPL;
			}
			if (variables.TH_CTL == -999999 || variables.TH_CTL == 0.0)
			{
				variables.TH_CTL = welveVia.ResultsLANBENOR.TH_CTL;
			}
			if (variables.TH_RMUL == -999999 || variables.TH_RMUL == 0.0)
			{
				variables.TH_RMUL = welveVia.ResultsLANBENOR.TH_RMUL;
			}
			if (variables.TH_DL == -999999 || variables.TH_DL == 0.0)
			{
				variables.TH_DL = welveVia.ResultsLANBENOR.TH_DL;
			}
			variables.TH_LAD = welveVia.ResultsLANBENOR.TH_LAD;
			variables.TH_VOL_LA_FL = welveVia.ResultsLANBENOR.TH_VOL_LA_FL;
			variables.VH = welveVia.ResultsLANBENOR.VH;
			variables.TH_TFR = welveVia.ResultsLANBENOR.TH_TFR;
			// A null CollectorTubeOne throws here, after every other field has already been
			// copied.
			variables.DM_X_AF = welveVia.ResultsLANBENOR.CollectorTubeOne.AfterDiameter;
		}

		/// <summary>
		/// Header drop is the sum of four header terms DPH1 to DPH4, each multiplied by 9806 / 1000
		/// * 2. The terms are also left in ResultsLANBENOR for the circuit scaling in the search. Any
		/// exception returns 0 with no message.
		/// </summary>
		internal static double ComputeHeaderPressureDrop(welveVia.Variables variables, ref string errorMessage)
		{
			try
			{
				CoilCorrelations correlations = new CoilCorrelations();
				double wco = 0;
				double wpo = 0;
				double dpwo = 0;
				double vlo = 0;
				double flo = 0;
				// fl starts as TH_FL_PERC. For ILIQ 2 to 4, a given TH_FL_PERC_V replaces it
				// through a sixth-degree polynomial specific to each case, and the matching fit
				// fills wpo, vlo and flo for use below. ILIQ 1 has no flo output, so flo stays 0,
				// as it does for any other ILIQ.
				double fl = variables.TH_FL_PERC;
				double wc_2 = 0;
				if (variables.ILIQ == 1)
				{
					correlations.EvaluateLiquidFitSingleVariable(variables.TH_EFT, out wco, out wpo, out dpwo, out vlo);
				}
				else if (variables.ILIQ == 2)
				{
					if (variables.TH_FL_PERC_V != -999999 && variables.TH_FL_PERC_V != 0.0)
					{
						fl = 8E-11 * Math.Pow(variables.TH_FL_PERC_V, 6.0) - 2.0332E-08 * Math.Pow(variables.TH_FL_PERC_V, 5.0) + 1.86007E-06 * Math.Pow(variables.TH_FL_PERC_V, 4.0) - 6.5882446E-05 * Math.Pow(variables.TH_FL_PERC_V, 3.0) - 0.0009783185 * Math.Pow(variables.TH_FL_PERC_V, 2.0) + 1.130993024803 * variables.TH_FL_PERC_V + 0.01613428627;
					}
					correlations.EvaluateFluidFitRegionOne(fl, variables.TH_EFT, out wco, out wpo, out dpwo, out vlo, out flo);
				}
				else if (variables.ILIQ == 3)
				{
					if (variables.TH_FL_PERC_V != -999999 && variables.TH_FL_PERC_V != 0.0)
					{
						fl = 8.3E-11 * Math.Pow(variables.TH_FL_PERC_V, 6.0) - 2.6857E-08 * Math.Pow(variables.TH_FL_PERC_V, 5.0) + 3.164866E-06 * Math.Pow(variables.TH_FL_PERC_V, 4.0) - 0.000156198191 * Math.Pow(variables.TH_FL_PERC_V, 3.0) + 0.002255936975 * Math.Pow(variables.TH_FL_PERC_V, 2.0) + 1.026579816891 * variables.TH_FL_PERC_V + 0.016256454852;
					}

					correlations.EvaluateFluidFitRegionTwo(fl, variables.TH_EFT, out wco, out wpo, out dpwo, out vlo, out flo);
					correlations.EvaluateFluidFitRegionTwo(fl, variables.TH_EFT, out wco, out wc_2, out dpwo, out vlo, out flo);
				}
				else if (variables.ILIQ == 4)
				{
					if (variables.TH_FL_PERC_V != -999999 && variables.TH_FL_PERC_V != 0.0)
					{
						fl = 1.34E-10 * Math.Pow(variables.TH_FL_PERC_V, 6.0) - 3.5353E-08 * Math.Pow(variables.TH_FL_PERC_V, 5.0) + 3.535736E-06 * Math.Pow(variables.TH_FL_PERC_V, 4.0) - 0.000147831488 * Math.Pow(variables.TH_FL_PERC_V, 3.0) + 0.003535380521 * Math.Pow(variables.TH_FL_PERC_V, 2.0) + 0.779082669324 * variables.TH_FL_PERC_V + 0.009910944595;
					}

					correlations.EvaluateFluidFitRegionThree(fl, variables.TH_EFT, out wco, out wpo, out dpwo, out vlo, out flo);
				}
				// Unless ResultsLANBENOR.ILIQ is 99, the warning is first cleared. An entering
				// TH_EFT at or below flo then sets an error and returns 0, and one less than 1
				// above flo sets the warning: with flo at -10, -10 is an error and -9.5 a warning.
				if (welveVia.ResultsLANBENOR.ILIQ != 99)
				{
					welveVia.ResultsLANBENOR.dicWarning[StringTable.Get(1054)] = "";
					if (welveVia.ResultsLANBENOR.TH_EFT <= flo)
					{
						errorMessage = StringTable.Get(1065);
						return 0;
					}
					if (welveVia.ResultsLANBENOR.TH_EFT < flo + 1.0)
					{
						welveVia.ResultsLANBENOR.dicWarning[StringTable.Get(1054)] = StringTable.Get(1054);
					}
				}
				// A header tube with zero SP_COLL is reloaded by OperationOption08 and size when
				// exactly one match exists.
				if (variables.TUBO_COLLETTORE.SP_COLL == 0.0)
				{
					ArrayList arrayList = XML_T_TUBI_COLLETT.GetInstance().ListByOpSizeAndCoil(variables.OperationOption08, welveVia.ResultsLANBENOR.OP_HDR_SZ_ID, StringTable.Get(1257));
					if (arrayList.Count == 1)
					{
						variables.TUBO_COLLETTORE = (XML_T_TUBO_COLLETT)arrayList[0];
					}
				}
				// Flow areas use π/4 × (D/1000 − 2 × SP_COLL/1000)², once for the header and once
				// for the tube named by the geometry's PN_TU_NIP.
				double headerArea = 0.7853981633974483 * Math.Pow(variables.DM_DIA_C1 / 1000.0 - 2.0 * variables.TUBO_COLLETTORE.SP_COLL / 1000.0, 2.0);
				XML_T_TUBO_COLLETT nipTube = XML_T_TUBI_COLLETT.GetInstance().FindTubeByCollName(variables.GEOMETRIA.PN_TU_NIP);
				double nipArea = 0.7853981633974483 * Math.Pow(nipTube.CoilDiameter / 1000.0 - 2.0 * nipTube.SP_COLL / 1000.0, 2.0);
				// Velocities spread TH_VOL_F_FL / 3600 over CoilCount headers and NV nipples. An
				// NV or CoilCount of 0 yields infinity rather than an exception.
				double headerVelocity = welveVia.ResultsLANBENOR.TH_VOL_F_FL / 3600.0 / (headerArea * (double)variables.CoilCount);
				double nipVelocity = welveVia.ResultsLANBENOR.TH_VOL_F_FL / 3600.0 / (nipArea * (double)variables.NV);
				// DPH1 and DPH4 grow with velocity to the power 1.75 and with inner diameter to
				// the power -1.25. DPH2 and DPH3 are vlo / 1000 × velocity squared with fixed
				// coefficients, DPH2 using the nipple velocity and DPH3 the header velocity.
				welveVia.ResultsLANBENOR.DPH1 = 1.036 * Math.Pow(wpo * 1000.0, 0.25) * Math.Pow(headerVelocity, 1.75) * welveVia.ResultsLANBENOR.DM_FH / 1000.0 / welveVia.ResultsLANBENOR.NC * Math.Pow(variables.DM_DIA_C1 - 2.0 * variables.TUBO_COLLETTORE.SP_COLL, -1.25);
				welveVia.ResultsLANBENOR.DPH2 = 0.11474999999999999 * vlo / 1000.0 * Math.Pow(nipVelocity, 2.0);
				welveVia.ResultsLANBENOR.DPH3 = 0.05610000000000000 * vlo / 1000.0 * Math.Pow(headerVelocity, 2.0);
				welveVia.ResultsLANBENOR.DPH4 = 2.864 * Math.Pow(wpo * 1000.0, 0.25) * Math.Pow(headerVelocity, 1.75) * Math.Pow(variables.DM_DIA_C1 - 2.0 * variables.TUBO_COLLETTORE.SP_COLL, -1.25) * 0.2;
				// Example: DPH terms summing to 1.5 give 1.5 × 9806 / 1000 × 2 = 29.418.
				return (welveVia.ResultsLANBENOR.DPH1 + welveVia.ResultsLANBENOR.DPH2 + welveVia.ResultsLANBENOR.DPH3 + welveVia.ResultsLANBENOR.DPH4) * 9806 / 1000.0 * 2;
			}
			catch (Exception)
			{
				return 0;
			}
		}
	}
}
