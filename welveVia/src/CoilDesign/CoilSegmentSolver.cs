/*
 * Sizes a coil from the shared `welveVia.ResultsLANBENOR` state. `SizeCoil` loads the inputs,
 * checks the air speed, then runs one calculation between two `ReservedHook` calls.
 * `IterateCoilDesign` first works out a target duty, either from the total power given or from the
 * air-side enthalpy change. It then sets a starting circuit and pass count. It loops over
 * `ComputeCoilDesign`, changing the pass count to bring the fluid pressure drop into range and
 * changing the row count to meet the power or leaving-temperature target. The chosen NR, NV and NP
 * go to `ResultsLANBENOR`, and the caller's NV, NumberR, NumberP and PA are put back.
 */
using System;

namespace CoilDesign
{
	internal partial class CoilSegmentSolver
	{
		private double lastGuess;

		private bool autoSizeEnabled = true;

		internal CoilSegmentSolver()
		{
		}

		/// <summary>
		/// Returns the status from the chosen calculation, or 0 with `error` set when the air speed
		/// is out of range. The early return skips both `ReservedHook` calls.
		/// </summary>
		internal int SizeCoil(welveVia.Variables variables, ref string error)
		{
			welveVia.ResultsLANBENOR.LoadInputs(ref variables);
			// The speed check runs only when `OP_VENT` is 0 and a speed is given (not -999999). It
			// then rejects values outside 0.1 to 10, so 0.05 and 12 both fail.
			if (welveVia.ResultsLANBENOR.OP_VENT == 0 && welveVia.ResultsLANBENOR.TH_AIR_SPD != -999999)
			{
				if (welveVia.ResultsLANBENOR.TH_AIR_SPD < 0.1 || welveVia.ResultsLANBENOR.TH_AIR_SPD > 10)
				{
					error = StringTable.GetString(1043);
					return 0;
				}
			}
			welveVia.ResultsLANBENOR.ReservedHook(false, true);
			int result = 0;
			// Exchanger type 1 uses the direct design calculation. Any other type sets N to 5
			// before the simulation.
			if (variables.TH_EXCH_TYP == 1)
			{
				ComputeCoilDesign(out result, out error);
			}
			else
			{
				welveVia.ResultsLANBENOR.N = 5;
				RunSimulation(out result, out error);
			}
			welveVia.ResultsLANBENOR.ReservedHook(false, false);
			return result;
		}

		internal void IterateCoilDesign(ref welveVia.Variables variables, ref string error)
		{
			try
			{
				// Mode 1 targets total power and mode 2 targets leaving dry-bulb temperature. Mode
				// 0 leaves the row search with no target, so the loop stops at the first row step.
				int mode = 0;
				if (variables.TH_TOT_PW_RQ != -999999)
				{
					mode = 1;
				}
				else if (variables.TH_LAT_DB_RQ != -999999)
				{
					mode = 2;
					// `TH_CAL_FRE` is -1 when the entering air is warmer than the fluid entry
					// temperature, and 1 otherwise.
					if (variables.TH_EAT_DB > variables.TH_EFT)
					{
						variables.TH_CAL_FRE = -1;
					}
					else
					{
						variables.TH_CAL_FRE = 1;
					}
				}
				welveVia.ResultsLANBENOR.Helpers = new RefrigerantHeatExchanger();
				double tableValueA;
				double tableValueB;
				welveVia.ResultsLANBENOR.Helpers.LoadRefrigerantTable(variables.TH_REFR, out tableValueA, out tableValueB, out error);
				int status = 0;
				double suctionTemperature = variables.ThStartSuctionSg;
				int stateMode = 1;
				double statePressure = 0;
				double stateTemperature = 0;
				double stateExtra1 = 0;
				double stateExtra2 = 0;
				// The suction value is taken from the evaporator pressure only when that pressure
				// is set and no start suction value is given.
				if (variables.ThEvapPressureDown != -999999)
				{
					if (variables.ThStartSuctionSg == -999999)
					{
						statePressure = variables.ThEvapPressureDown;
						welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateExtra1, ref stateExtra2, out status, out error);
						suctionTemperature = stateTemperature + welveVia.ResultsLANBENOR.Helpers.LatentHeat + welveVia.ResultsLANBENOR.absoluteZero;
					}
				}
				statePressure = 0;
				// The second lookup starts from the suction value less the subcooling. The
				// helper's upper and lower values then give the enthalpy difference per kg of
				// refrigerant.
				stateTemperature = suctionTemperature - variables.TH_DT_SUB - welveVia.ResultsLANBENOR.absoluteZero;
				stateExtra1 = 0;
				stateExtra2 = 0;
				welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref stateTemperature, ref statePressure, ref stateExtra1, ref stateExtra2, out status, out error);
				double enthalpyDifference = welveVia.ResultsLANBENOR.Helpers.UpperTemperature - welveVia.ResultsLANBENOR.Helpers.LowerTemperature + variables.ThSuperheatHtg * welveVia.ResultsLANBENOR.Helpers.LiquidSpecificHeat * 0.8;
				double airPressure = variables.TH_REF_AP;
				if (airPressure == -999999)
				{
					airPressure = 760;
				}
				double requiredPower = 0;
				if (variables.TH_TOT_PW_RQ == -999999)
				{
					PsychrometricCoil psychrometrics = new PsychrometricCoil();
					double humidityRatio = 0;
					double wetBulb = 0;
					double airMassFlow;
					double inletEnthalpy;
					// An absolute humidity takes priority, then relative humidity, then wet bulb.
					// With none given, the humidity ratio and wet bulb stay 0.
					if (variables.TH_EAU_ABS == -999999)
					{
						if (variables.TH_EAU_REL != -999999)
						{
							double vapourPressure = psychrometrics.SaturationPressure(variables.TH_EAT_DB) * variables.TH_EAU_REL / 100;
							humidityRatio = 0.622 * vapourPressure / (airPressure - vapourPressure);
							double enthalpy = ((0.24 + 0.46 * humidityRatio) * variables.TH_EAT_DB + humidityRatio * 595) * 4186.8;
							wetBulb = psychrometrics.WetBulbFromEnthalpy(enthalpy, airPressure);
						}
						else if (variables.TH_EAT_WB != -999999)
						{
							humidityRatio = psychrometrics.HumidityRatio(variables.TH_EAT_DB, variables.TH_EAT_WB, airPressure);
							wetBulb = variables.TH_EAT_WB;
						}
					}
					else
					{
						humidityRatio = variables.TH_EAU_ABS;
						double enthalpy = ((0.24 + 0.46 * humidityRatio) * variables.TH_EAT_DB + humidityRatio * 595) * 4186.8;
						wetBulb = psychrometrics.WetBulbFromEnthalpy(enthalpy, airPressure);
					}
					airMassFlow = variables.TH_MAS_MA_FL;
					if (airMassFlow == -999999)
					{
						double moistAirDensity = psychrometrics.MoistAirDensity(variables.TH_EAT_DB, wetBulb, airPressure);
						double airDensity = variables.TH_REF_AD_DEN;
						if (airDensity == -999999)
						{
							airDensity = (1 + humidityRatio) / moistAirDensity;
						}
						// `DM_FL` and `DM_FH` are divided by 1000 each. For example, 1000 and 500
						// give a 0.5 face area, and a speed of 2.5 with density 1.2 gives a mass
						// flow of 1.5.
						double faceArea = variables.DM_FL / 1000 * variables.DM_FH / 1000;
						if (variables.TH_AIR_SPD != -999999)
						{
							airMassFlow = variables.TH_AIR_SPD * faceArea * airDensity;
						}
						else if (variables.TH_VOL_A_FL != -999999)
						{
							airMassFlow = variables.TH_VOL_A_FL / 3600 * airDensity;
						}
					}
					inletEnthalpy = ((0.24 + 0.46 * humidityRatio) * variables.TH_EAT_DB + humidityRatio * 595) * 4186.8;
					// Power is the enthalpy change from heating or cooling the air to the required
					// leaving dry bulb at the same humidity, times the air mass flow. `Math.Abs`
					// makes it positive in both directions.
					requiredPower = Math.Abs(((0.24 + 0.46 * humidityRatio) * variables.TH_LAT_DB + humidityRatio * 595) * 4186.8 - inletEnthalpy) * airMassFlow;
				}
				else
				{
					requiredPower = variables.TH_TOT_PW_RQ * 1000;
				}
				ParameterCache cache = ParameterCache.GetInstance();
				// The caller's values are saved here because the loop overwrites them. Every
				// normal exit and each error return puts them back.
				int originalNV = variables.NV;
				double originalNP = variables.NumberP;
				double originalNR = variables.NumberR;
				double originalPA = variables.PA;
				bool done = false;
				bool adjusted = false;
				int bestNV = 0;
				double bestNR = 0;
				double bestNP = 0;
				double maxRows = 12;
				double minRows = 0;
				// An unset PA takes the first value in the pressure list, when the list has one.
				if (variables.PA == -999999 && CoilCalculator3.PressureValues.Count > 0)
				{
					variables.PA = CoilCalculator3.PressureValues[0];
				}
				if (originalNR == -999999)
				{
					variables.NumberR = cache.GetParameterValue(StringTable.GetString(1148));
				}
				welveVia.XML_T_FREON freon = welveVia.XML_T_FREON_REFRIG.GetInstance().FindFreon(variables.TH_REFR);
				int circuitStep = variables.OP_35;
				double totalTubes = variables.NumberR * variables.TurnsNt;
				// For example, 4 rows × 10 turns gives 40 tubes, and a step of 2 gives at most 20
				// passes.
				double maxPasses = Math.Truncate(totalTubes / variables.OP_35);
				if (variables.NV == -999999 && variables.NumberP == -999999)
				{
					// The refrigerant flow is the duty over the enthalpy difference, and the
					// circuit count is that flow over the flow one tube can carry.
					// `Convert.ToInt32` rounds half-way values to even, so 40 tubes over 6
					// circuits gives 6.67 and 7 passes.
					welveVia.ResultsLANBENOR.TH_MAS_F_FL = requiredPower / enthalpyDifference;
					double tubeArea = variables.TUBO_SCAMBIO.TDI * variables.TUBO_SCAMBIO.TDI / 1E+06 * Math.PI / 4;
					double circuitMassFlow = freon.G_EV * tubeArea;
					variables.NV = Convert.ToInt32(welveVia.ResultsLANBENOR.TH_MAS_F_FL / circuitMassFlow);
					variables.NumberP = Convert.ToInt32(totalTubes / variables.NV);
				}
				else if (variables.NV != -999999)
				{
					if (variables.NumberP == -999999)
					{
						variables.NumberP = Convert.ToInt32(totalTubes / variables.NV);
					}
				}
				// The parity follows the step: with step 1 an even count drops to odd (8 becomes
				// 7), and with step 2 an odd count drops to even (7 becomes 6).
				if ((circuitStep == 1 && !ValidationHelper.IsOdd((int)variables.NumberP)) || (circuitStep == 2 && ValidationHelper.IsOdd((int)variables.NumberP)))
				{
					variables.NumberP -= 1;
				}
				if (variables.NumberP < circuitStep)
				{
					variables.NumberP = circuitStep;
				}
				else if (variables.NumberP > maxPasses)
				{
					variables.NumberP = maxPasses;
				}
				// These are the tubes not used by passes × circuits. For example, 40 − 7 × 5 = 5.
				variables.NU_TU_SALT = variables.TurnsNt * variables.NumberR - variables.NumberP * variables.NV;
				while (!done)
				{
					// The search stops when the rows go above 12 (clamped to 12) or reach 0.
					if (variables.NumberR > maxRows)
					{
						variables.NumberR = maxRows;
						break;
					}
					if (variables.NumberR == minRows)
					{
						variables.NumberR = minRows;
						break;
					}
					welveVia.ResultsLANBENOR.LoadInputs(ref variables);
					bool dischargeOk = CoilCalculator3.ComputeDischargeLine(ref variables, ref error);
					// An error from either calculation restores the caller's four values before
					// returning.
					if (error != "")
					{
						variables.NV = originalNV;
						variables.NumberR = originalNR;
						variables.NumberP = originalNP;
						variables.PA = originalPA;
						return;
					}
					welveVia.ResultsLANBENOR.ReservedHook(true, true);
					ComputeCoilDesign(out status, out error);
					if (error != "")
					{
						variables.NV = originalNV;
						variables.NumberR = originalNR;
						variables.NumberP = originalNP;
						variables.PA = originalPA;
						return;
					}
					welveVia.ResultsLANBENOR.ReservedHook(true, false);
					bool passesChanged = false;
					double minPressureDrop = variables.TH_FPD_MIN_EV;
					if (welveVia.ResultsLANBENOR.TH_EVPD_TOT > variables.TH_FPD_RQ)
					{
						// When the drop is too high, passes fall by twice the drop ratio,
						// truncated and capped at 4, but never below the step. For example, drop
						// 30 against 10 gives 8 − 6 = 2. If that leaves the count unchanged, it
						// tries a plain −2, still held at the step.
						if (variables.NumberP == Math.Max(variables.NumberP - 2 * Math.Min(4, Math.Truncate(welveVia.ResultsLANBENOR.TH_EVPD_TOT / variables.TH_FPD_RQ)), (double)circuitStep))
						{
							variables.NumberP = Math.Max(variables.NumberP - 2, (double)circuitStep);
						}
						else
						{
							variables.NumberP = Math.Max(variables.NumberP - 2 * Math.Min(4, Math.Truncate(welveVia.ResultsLANBENOR.TH_EVPD_TOT / variables.TH_FPD_RQ)), (double)circuitStep);
						}
						passesChanged = true;
					}
					else
					{
						// When the drop is too low, passes rise by up to 2 × 2, capped at
						// `maxPasses`. This step is skipped when `bestNP` already equals `NumberP
						// + 2`.
						if (welveVia.ResultsLANBENOR.TH_EVPD_TOT < minPressureDrop && bestNP != variables.NumberP + 2)
						{
							if (variables.NumberP == Math.Min(variables.NumberP + 2 * Math.Min(2, Math.Truncate(minPressureDrop / welveVia.ResultsLANBENOR.TH_EVPD_TOT)), maxPasses))
							{
								variables.NumberP = Math.Min(variables.NumberP + 2, maxPasses);
							}
							else
							{
								variables.NumberP = Math.Min(variables.NumberP + 2 * Math.Min(2, Math.Truncate(minPressureDrop / welveVia.ResultsLANBENOR.TH_EVPD_TOT)), maxPasses);
							}
							passesChanged = true;
						}
					}
					// Rows change only when the passes are settled or held at a bound. Otherwise
					// the loop keeps adjusting passes.
					if (!passesChanged || (variables.NumberP == circuitStep || variables.NumberP == maxPasses))
					{
						if (mode == 1)
						{
							// Enough power records the layout and tries one row fewer. A shortfall
							// after an earlier success restores that layout; otherwise it adds a
							// row. `adjusted`, fixed rows or reaching 1 row stop the downward
							// search.
							if (Math.Abs(welveVia.ResultsLANBENOR.TH_TOT_PW) > variables.TH_TOT_PW_NOM)
							{
								bestNV = variables.NV;
								bestNR = variables.NumberR;
								bestNP = variables.NumberP;
								if (adjusted || originalNR != -999999 || variables.NumberR == minRows + 1)
								{
									break;
								}
								variables.NumberR -= 1;
							}
							else
							{
								if (bestNR > 0)
								{
									if (originalNV == -999999)
									{
										variables.NV = bestNV;
									}
									if (originalNR == -999999)
									{
										variables.NumberR = bestNR;
									}
									if (originalNP == -999999)
									{
										variables.NumberP = bestNP;
									}
									done = true;
									break;
								}
								if (originalNR != -999999)
								{
									bestNV = variables.NV;
									bestNR = variables.NumberR;
									bestNP = variables.NumberP;
									done = true;
									break;
								}
								adjusted = true;
								variables.NumberR += 1;
							}
						}
						else if (mode == 2)
						{
							// This works like mode 1, but success means the leaving dry bulb is at
							// or below the required value, and only the row count is kept.
							if (welveVia.ResultsLANBENOR.TH_LAT_DB <= variables.TH_LAT_DB_RQ)
							{
								bestNR = variables.NumberR;
								if (adjusted || originalNR != -999999 || variables.NumberR == minRows + 1)
								{
									break;
								}
								variables.NumberR -= 1;
							}
							else
							{
								if (bestNR > 0)
								{
									variables.NumberR = bestNR;
									done = true;
									break;
								}
								if (originalNR != -999999)
								{
									bestNV = variables.NV;
									bestNR = variables.NumberR;
									done = true;
									break;
								}
								adjusted = true;
								variables.NumberR += 1;
							}
						}
						else
						{
							break;
						}
						// After a row change, the tube and pass limits are recomputed. For
						// example, 5 rows × 10 turns gives 50 tubes and at most 25 passes. With 7
						// passes, NV = 7, 1 tube is left over, and `NteValue` is 49.
						totalTubes = variables.NumberR * variables.TurnsNt;
						maxPasses = Math.Truncate(totalTubes / variables.OP_35);
						variables.NumberP = Math.Min(variables.NumberP, maxPasses);
						variables.NV = (int)Math.Truncate(totalTubes / variables.NumberP);
						variables.NU_TU_SALT = variables.TurnsNt * variables.NumberR - variables.NumberP * variables.NV;
						variables.NteValue = totalTubes - variables.NU_TU_SALT;
					}
					else
					{
						// A circuit count fixed by the caller ends the search with the current
						// layout. Otherwise NV is derived again from the new pass count.
						if (originalNV != -999999)
						{
							bestNV = variables.NV;
							bestNR = variables.NumberR;
							bestNP = variables.NumberP;
							break;
						}
						variables.NV = (int)Math.Truncate(totalTubes / variables.NumberP);
						variables.NU_TU_SALT = variables.TurnsNt * variables.NumberR - variables.NumberP * variables.NV;
					}
				}
				// The result is published only through `ResultsLANBENOR`, and `variables` goes
				// back to its input values.
				welveVia.ResultsLANBENOR.NR = variables.NumberR;
				welveVia.ResultsLANBENOR.NV = variables.NV;
				welveVia.ResultsLANBENOR.NP = variables.NumberP;
				variables.NV = originalNV;
				variables.NumberR = originalNR;
				variables.NumberP = originalNP;
				variables.PA = originalPA;
			}
			catch
			{
				// Any exception only sets the error text. NV, NumberR, NumberP and PA are not
				// restored on this path.
				error = StringTable.GetString(1184);
			}
		}
	}
}
