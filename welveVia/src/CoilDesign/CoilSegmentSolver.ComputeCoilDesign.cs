/*
 * Sizes a finned-tube evaporator circuit by nested iteration, reading its inputs from the shared
 * welveVia.ResultsLANBENOR object and writing its results back to it. It loads the refrigerant
 * table into a new RefrigerantHeatExchanger held in Helpers and divides the geometry inputs by
 * 1000. It then fixes the saturation state, the superheated suction enthalpy and the liquid
 * enthalpy at the coil inlet. An inner loop solves one superheat segment and N two-phase segments
 * with the SolveCoilSegment overloads, adjusting the refrigerant mass flow until the summed area
 * is within 1 percent of the target area. When OP_VENT is 1 or 2, an outer loop reruns that sizing
 * and moves the air flow between the Q_MIN and Q_MAX limits until the coil's wet pressure drop
 * meets the fan curve. Per-circuit totals are then scaled by NV and turned into powers, charge,
 * pressure drops, outlet air state and oversurface, and ComputeCollectorLayout runs last.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;

namespace CoilDesign {
    internal partial class CoilSegmentSolver {
        /// <summary>
        /// A non-empty errorMessage is the failure signal, and the method returns at once with
        /// ResultsLANBENOR partly updated. The method itself assigns errorCode only 0 (at the
        /// start) and -1 (when the fan cannot move enough air); every other value comes from the
        /// helper call that failed.
        /// </summary>
        internal void ComputeCoilDesign(out Int32 errorCode, out String errorMessage) {
            double suctionSatTemp;
            double inletAbsHumidity;
            double outletAbsHumidity;
            double latentPower;
            double sensiblePower;
            double outletDryBulb;
            double outletWetBulb;
            // TH_ST_SG may still hold the -999999 "not given" marker here; the pressure branch
            // below replaces it when only the evaporating pressure is known.
            suctionSatTemp = welveVia.ResultsLANBENOR.TH_ST_SG;
            inletAbsHumidity = 0;
            outletAbsHumidity = 0;
            latentPower = 0;
            sensiblePower = 0;
            outletDryBulb = 0;
            outletWetBulb = 0;
            // IFLAG is reset because SolveCoilSegment raises it to 2 to ask for a restart with
            // less refrigerant flow, and later code sets it to 1 to mark a dehumidifying result.
            welveVia.ResultsLANBENOR.IFLAG = 0;
            welveVia.ResultsLANBENOR.IALF = 0;
            // XHH is rescaled in place on the shared results object, so a second call on the same
            // object divides it by 1000 again.
            welveVia.ResultsLANBENOR.XHH = welveVia.ResultsLANBENOR.XHH / 1000;
            welveVia.ResultsLANBENOR.IMIX = welveVia.XML_T_FREON_REFRIG.GetInstance().FindFreon(welveVia.ResultsLANBENOR.NAMGAS).IMIX;
            errorCode = 0;
            // Helpers is replaced on every call. The later code reads its output properties
            // (LatentHeat, UpperTemperature, VaporDensity and so on) right after each
            // InterpolateRefrigerantState call, so each read reflects only the most recent call.
            // refrigerantData1 from the table load is passed by ref into every SolveCoilSegment
            // call.
            welveVia.ResultsLANBENOR.Helpers = new RefrigerantHeatExchanger();
            Double refrigerantData1;
            Double refrigerantData2;
            welveVia.ResultsLANBENOR.Helpers.LoadRefrigerantTable(welveVia.ResultsLANBENOR.NAMGAS, out refrigerantData1, out refrigerantData2, out errorMessage);
            // If the refrigerant named by NAMGAS cannot be loaded, the method stops before any
            // geometry is written.
            if (errorMessage != "") {
                return;
            }
            welveVia.ResultsLANBENOR.TDI = welveVia.ResultsLANBENOR.DM_DIA_TB / 1000;
            // TDE adds twice DM_SP_TB to DM_DIA_TB before scaling. For example, 9 and 0.35 give
            // TDI = 0.009 and TDE = 0.0097.
            welveVia.ResultsLANBENOR.TDE = (welveVia.ResultsLANBENOR.DM_DIA_TB + 2 * welveVia.ResultsLANBENOR.DM_SP_TB) / 1000;
            welveVia.ResultsLANBENOR.PL = welveVia.ResultsLANBENOR.DM_PAS_RA / 1000;
            welveVia.ResultsLANBENOR.PT = welveVia.ResultsLANBENOR.DM_PAS_TU / 1000;
            welveVia.ResultsLANBENOR.SPA = welveVia.ResultsLANBENOR.SP_NASTRO / 1000;
            welveVia.ResultsLANBENOR.PAL = welveVia.ResultsLANBENOR.PA / 1000;
            // DEQ is the diameter of a circle with the same area as one PL × PT pitch cell. For
            // example, PL = 0.022 and PT = 0.025 give sqrt(4·0.00055/π) ≈ 0.0265.
            welveVia.ResultsLANBENOR.DEQ = Math.Pow(4 * welveVia.ResultsLANBENOR.PL * welveVia.ResultsLANBENOR.PT / Math.PI, 0.5);
            PsychrometricCoil psychro;
            Double inletDryBulb;
            Double inletRelHumidity;
            Double superheat;
            Double condensingTemp;
            Double subcooling;
            Double vaporPressure;
            Double inletHumidityRatio;
            Double inletEnthalpy;
            Double inletWetBulb;
            Double inletSatEnthalpy;
            Double inletAirDensity;
            Double tubeLength;
            Double targetArea;
            Double airMassFlow;
            Double bendCount;
            Double circuitLength;
            Double bendFactor;
            Double refrigerantTemp;
            Double superheatedTemp;
            Double pressure;
            Double temperature;
            Int32 stateMode;
            Double density;
            Double enthalpy;
            Double evapPressure;
            Double superheatedEnthalpy;
            Double currentAirFlow;
            Double previousAirFlow;
            Double pressureDropError;
            Double previousPressureDropError;
            Double fanPressure;
            Double airPressureDrop;
            Int32 fanIterations;
            Double airVolumeFlow;
            Boolean massFlowMode;
            Double superheatAux;
            Double liquidEnthalpy;
            Double refrigerantFlow;
            Int32 passCount;
            Double retryCount;
            Double minOutletEnthalpy;
            Double upperFlowBound;
            Double lowerFlowBound;
            Double lastFlow;
            Double previousFlow;
            Double previousAreaError;
            Double superheatStart;
            Double refrigerantHtc;
            Double totalArea;
            Double totalPower;
            Double dryArea;
            Double wetArea;
            Double totalSolHeat;
            Double superheatPressureDrop;
            Double segmentSolHeat;
            Double segmentPower;
            Double segmentDryArea;
            Double segmentWetArea;
            Double airDryBulb;
            Double airWetBulb;
            Double superheatCharge;
            List<Double> segmentAreas;
            List<Double> cumulativeAreas;
            List<Double> cumulativePowers;
            Double superheatArea;
            Double refrigerantPressure;
            Double segmentEnthalpy;
            Double segmentInletDryBulb;
            Double segmentInletWetBulb;
            Double enthalpyStep;
            Double segmentOutletTemp;
            Double segmentPressureDrop;
            Double areaError;
            Double outletAirDensity;
            Double evapPressureDrop;
            Double outletQuality;
            Double meanQuality;

            // For IMICRO = 1, each of the NG grooves takes away twice the base half-width
            // tan(GAM/2)·XHH and adds twice the flank length XHH/cos(GAM/2). That perimeter change
            // is stretched by 1/cos(BET) and added to the smooth perimeter π·TDI. The ratio to
            // π·TDI, raised to the power 1.2, is stored in COEFTR. Any other IMICRO value leaves
            // COEFTR as it was.
            if (welveVia.ResultsLANBENOR.IMICRO == 1) {
                var halfAngle = welveVia.ResultsLANBENOR.GAM / 2;
                var grooveBase = Math.Tan(halfAngle) * welveVia.ResultsLANBENOR.XHH;
                var grooveFlank = welveVia.ResultsLANBENOR.XHH / Math.Cos(halfAngle);
                var smoothPerimeter = Math.PI * welveVia.ResultsLANBENOR.TDI;
                welveVia.ResultsLANBENOR.COEFTR = Math.Pow((Math.PI * welveVia.ResultsLANBENOR.TDI + (-2 * welveVia.ResultsLANBENOR.NG * grooveBase + 2 * welveVia.ResultsLANBENOR.NG * grooveFlank) / Math.Cos(welveVia.ResultsLANBENOR.BET)) / smoothPerimeter, 1.2);
            }

            psychro = new PsychrometricCoil();
            inletDryBulb = welveVia.ResultsLANBENOR.TH_EAT_DB;
            inletRelHumidity = welveVia.ResultsLANBENOR.TH_EAU_REL;
            superheat = welveVia.ResultsLANBENOR.TH_SUP_HTG;
            condensingTemp = welveVia.ResultsLANBENOR.TH_TC;
            subcooling = welveVia.ResultsLANBENOR.TH_DT_SUB;
            // The vapour pressure is the saturation pressure at the inlet dry bulb scaled by
            // relative humidity. The humidity ratio then follows as 0.622·Pv/(P − Pv), so Pv must
            // be in the same units as TH_A_PB. For example, Pv = 1700 and P = 101325 give about
            // 0.0106.
            vaporPressure = psychro.SaturationPressure(inletDryBulb) * inletRelHumidity / 100;
            inletHumidityRatio = 0.622 * vaporPressure / (welveVia.ResultsLANBENOR.TH_A_PB - vaporPressure);
            // This is moist-air enthalpy in kcal/kg, (0.24 + 0.46·w)·T + 595·w, converted to J/kg
            // with 4186.8. For example, w = 0.01 and T = 27 give 12.554 kcal/kg, which is about
            // 52562 J/kg.
            inletEnthalpy = ((0.24 + 0.46 * inletHumidityRatio) * inletDryBulb + inletHumidityRatio * 595) * 4186.8;
            // The wet bulb is recovered from the enthalpy rather than taken from input.
            // inletSatEnthalpy at that wet bulb is the top of the air enthalpy drop used for the
            // upper refrigerant-flow bound.
            inletWetBulb = psychro.WetBulbFromEnthalpy(inletEnthalpy, welveVia.ResultsLANBENOR.TH_A_PB);
            inletSatEnthalpy = psychro.SaturationEnthalpy(inletWetBulb, welveVia.ResultsLANBENOR.TH_A_PB);
            inletAirDensity = psychro.DryAirDensity(inletDryBulb, inletWetBulb, welveVia.ResultsLANBENOR.TH_A_PB);
            // GEOM 5 and 6 are treated as having no fins, so RA1 is just the outer-to-inner
            // diameter ratio and RA2 is zero. RA3 is not recomputed on this path and keeps its
            // previous value.
            if (welveVia.ResultsLANBENOR.GEOM == 5 || welveVia.ResultsLANBENOR.GEOM == 6) {
                welveVia.ResultsLANBENOR.RA1 = welveVia.ResultsLANBENOR.TDE / welveVia.ResultsLANBENOR.TDI;
                welveVia.ResultsLANBENOR.RA2 = 0;
            }
            else {
                // RA1 is the outside area per fin pitch divided by the inside tube area per fin
                // pitch (PAL·TDI·π). The outside area is both faces of a fin cell, 2·(PL·PT −
                // π/4·TDE²), plus the bare tube between fins, (PAL − SPA)·TDE·π. RA2 keeps only
                // the fin term, and RA3 is the open fraction between fins and tubes.
                welveVia.ResultsLANBENOR.RA1 = (2 * (welveVia.ResultsLANBENOR.PL * welveVia.ResultsLANBENOR.PT - 0.7853981633974483 * Math.Pow(welveVia.ResultsLANBENOR.TDE, 2)) + (welveVia.ResultsLANBENOR.PAL - welveVia.ResultsLANBENOR.SPA) * welveVia.ResultsLANBENOR.TDE * Math.PI) / (welveVia.ResultsLANBENOR.PAL * welveVia.ResultsLANBENOR.TDI * Math.PI);
                welveVia.ResultsLANBENOR.RA2 = 2 * (welveVia.ResultsLANBENOR.PL * welveVia.ResultsLANBENOR.PT - 0.7853981633974483 * Math.Pow(welveVia.ResultsLANBENOR.TDE, 2)) / (welveVia.ResultsLANBENOR.PAL * welveVia.ResultsLANBENOR.TDI * Math.PI);
                welveVia.ResultsLANBENOR.RA3 = (welveVia.ResultsLANBENOR.PAL - welveVia.ResultsLANBENOR.SPA) / welveVia.ResultsLANBENOR.PAL * (welveVia.ResultsLANBENOR.PT - welveVia.ResultsLANBENOR.TDE) / welveVia.ResultsLANBENOR.PT;
            }

            // The total tube length is AF/PT·NR, less NU_TU_SALT tubes of length DM_FL/1000.
            // Everything derived from it below depends on this subtraction.
            tubeLength = welveVia.ResultsLANBENOR.AF / welveVia.ResultsLANBENOR.PT * welveVia.ResultsLANBENOR.NR - welveVia.ResultsLANBENOR.NU_TU_SALT * welveVia.ResultsLANBENOR.DM_FL / 1000;

            var innerArea = tubeLength * Math.PI * welveVia.ResultsLANBENOR.TDI;
            // TH_TOT_HTA is the whole coil's air-side area, found by scaling the inner tube area
            // by RA1.
            welveVia.ResultsLANBENOR.TH_TOT_HTA = innerArea * welveVia.ResultsLANBENOR.RA1;
            // targetArea is the inner area of one circuit (divided by NV), reduced by the
            // TH_OVERSURF fraction. The inner loop drives the summed segment area toward this
            // value.
            targetArea = innerArea / welveVia.ResultsLANBENOR.NV * (1 - welveVia.ResultsLANBENOR.TH_OVERSURF);
            // The air mass flow is split evenly over the NV circuits. The fan branches recompute
            // it inside the loop, so this value is only used when OP_VENT is not 1 or 2.
            airMassFlow = welveVia.ResultsLANBENOR.TH_AIR_SPD * welveVia.ResultsLANBENOR.AF / inletAirDensity / welveVia.ResultsLANBENOR.NV;
            bendCount = welveVia.ResultsLANBENOR.NR / welveVia.ResultsLANBENOR.NV * (welveVia.ResultsLANBENOR.DM_FH / 1000 / welveVia.ResultsLANBENOR.PT) - 1 - welveVia.ResultsLANBENOR.NU_TU_SALT / welveVia.ResultsLANBENOR.NV;
            circuitLength = tubeLength / welveVia.ResultsLANBENOR.NV;
            // bendFactor stretches the circuit length by the bends, each counted as EQCUR inner
            // diameters. For example, a circuit length of 10, 20 bends, EQCUR = 30 and TDI = 0.008
            // give (10 + 4.8)/10 = 1.48.
            bendFactor = (circuitLength + bendCount * welveVia.ResultsLANBENOR.EQCUR * welveVia.ResultsLANBENOR.TDI) / circuitLength;
            refrigerantTemp = 0;
            superheatedTemp = 0;
            pressure = 0;
            temperature = 0;
            stateMode = 0;
            density = 0;
            enthalpy = 0;
            evapPressure = 0;
            superheatedEnthalpy = 0;

            // -999999 marks an input as not given. When only the evaporating pressure is known,
            // mode 1 is called with a zero temperature and the pressure filled in, and the
            // returned temperature plus Helpers.LatentHeat becomes the saturated suction
            // temperature.
            if (welveVia.ResultsLANBENOR.TH_EP_SG != -999999 && welveVia.ResultsLANBENOR.TH_ST_SG == -999999) {
                evapPressure = welveVia.ResultsLANBENOR.TH_EP_SG;
                pressure = welveVia.ResultsLANBENOR.TH_EP_SG;
                temperature = 0;
                stateMode = 1;
                welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref temperature, ref pressure, ref density, ref enthalpy, out errorCode, out errorMessage);
                if (errorMessage != "") {
                    return;
                }
                // The helper works in a temperature scale offset by absoluteZero, so values are
                // converted back by adding absoluteZero here and by subtracting it before each
                // call below.
                suctionSatTemp = temperature + welveVia.ResultsLANBENOR.Helpers.LatentHeat + welveVia.ResultsLANBENOR.absoluteZero;
                welveVia.ResultsLANBENOR.TH_ST_SG = suctionSatTemp;
            }

            // The suction temperature plus the superheat gives the outlet refrigerant temperature
            // TH_ET_SG. Mode 6 then returns the matching saturation pressure from the saturation
            // temperature.
            refrigerantTemp = suctionSatTemp;
            superheatedTemp = refrigerantTemp + superheat;
            welveVia.ResultsLANBENOR.TH_ET_SG = superheatedTemp;
            pressure = 0;
            temperature = refrigerantTemp - welveVia.ResultsLANBENOR.absoluteZero;
            stateMode = 6;
            density = 0;
            enthalpy = 0;
            welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref temperature, ref pressure, ref density, ref enthalpy, out errorCode, out errorMessage);
            if (errorMessage != "") {
                return;
            }
            evapPressure = pressure;
            // TH_EP_DW starts equal to the suction pressure and is replaced at the dew point once
            // the superheat pressure drop is known.
            welveVia.ResultsLANBENOR.TH_EP_DW = pressure;
            welveVia.ResultsLANBENOR.TH_EP_SG = pressure;
            welveVia.ResultsLANBENOR.TH_GLIDE = welveVia.ResultsLANBENOR.Helpers.LatentHeat;
            // The superheated enthalpy is Helpers.UpperTemperature from the mode 6 call plus
            // LiquidSpecificHeat times the superheat. With zero superheat it equals
            // UpperTemperature.
            superheatedEnthalpy = welveVia.ResultsLANBENOR.Helpers.UpperTemperature + welveVia.ResultsLANBENOR.Helpers.LiquidSpecificHeat * (superheatedTemp - refrigerantTemp);
            welveVia.ResultsLANBENOR.TH_EH_SG = superheatedEnthalpy;
            currentAirFlow = 0;
            previousAirFlow = 0;
            pressureDropError = 0;
            previousPressureDropError = 0;
            fanPressure = 0;
            airPressureDrop = 0;
            fanIterations = 0;
            airVolumeFlow = 0;

            // With a fan model, the search starts halfway between Q_MIN and Q_MAX and is converted
            // by /3600 and times NU_VENT. For example, Q_MAX 6000, Q_MIN 4000 and 2 fans give
            // 2.78.
            if (welveVia.ResultsLANBENOR.OP_VENT > 0) {
                airVolumeFlow = (welveVia.ResultsLANBENOR.Q_MAX + welveVia.ResultsLANBENOR.Q_MIN) / 2 / 3600 * welveVia.ResultsLANBENOR.NU_VENT;
                fanIterations = 0;
            }

            // massFlowMode becomes true only in the OP_VENT = 2 branch. From then on, later passes
            // rebuild air speed and volume from TH_MAS_MA_FL instead of from airVolumeFlow.
            massFlowMode = false;
            // The outer loop reruns the whole sizing for each air flow tried. It ends when OP_VENT
            // ≤ 0, when the fan pressure is matched within ERR_DP_OK, or when OP_VENT has any
            // other positive value. It also ends through an error return.
            while (true) {
                // OP_VENT = 1, and the first OP_VENT = 2 pass, set the face speed, volume flow,
                // standard-density mass flow and per-circuit air mass flow from the current
                // airVolumeFlow.
                if (welveVia.ResultsLANBENOR.OP_VENT == 1 || (!massFlowMode && welveVia.ResultsLANBENOR.OP_VENT == 2)) {
                    welveVia.ResultsLANBENOR.TH_AIR_SPD = airVolumeFlow / welveVia.ResultsLANBENOR.AF;
                    welveVia.ResultsLANBENOR.TH_VOL_A_FL = welveVia.ResultsLANBENOR.TH_AIR_SPD * welveVia.ResultsLANBENOR.AF * 3600;
                    welveVia.ResultsLANBENOR.TH_MAS_MA_FL = welveVia.ResultsLANBENOR.TH_AIR_SPD * welveVia.ResultsLANBENOR.AF * welveVia.ResultsLANBENOR.TH_REF_AD_DEN;
                    airMassFlow = welveVia.ResultsLANBENOR.TH_AIR_SPD * welveVia.ResultsLANBENOR.AF / psychro.DryAirDensity(welveVia.ResultsLANBENOR.TH_EAT_DB, welveVia.ResultsLANBENOR.TH_EAT_WB, welveVia.ResultsLANBENOR.TH_A_PB) / welveVia.ResultsLANBENOR.NV;
                }
                else if (massFlowMode) {
                    // In mass-flow mode the volume flow and face speed come from TH_MAS_MA_FL and
                    // TH_REF_AD_DEN. The air pressure drop is refreshed with flag 0 before the
                    // per-circuit air mass flow is rebuilt.
                    welveVia.ResultsLANBENOR.TH_VOL_A_FL = welveVia.ResultsLANBENOR.TH_MAS_MA_FL * 3600 / welveVia.ResultsLANBENOR.TH_REF_AD_DEN;
                    welveVia.ResultsLANBENOR.TH_AIR_SPD = welveVia.ResultsLANBENOR.TH_VOL_A_FL / 3600 / welveVia.ResultsLANBENOR.AF;
                    psychro.CalculateApdHeatTransferAlt(0, welveVia.ResultsLANBENOR.TH_EAT_DB, welveVia.ResultsLANBENOR.TH_EAT_WB, welveVia.ResultsLANBENOR.TH_A_PB, welveVia.ResultsLANBENOR.TH_AIR_SPD, welveVia.ResultsLANBENOR.PA / 1000, welveVia.ResultsLANBENOR.DM_FL / 1000, welveVia.ResultsLANBENOR.NT, welveVia.ResultsLANBENOR.GEOM, welveVia.ResultsLANBENOR.DM_TETA, welveVia.ResultsLANBENOR.DM_LH / 1000, welveVia.ResultsLANBENOR.DM_LP / 1000, out airPressureDrop);
                    airMassFlow = welveVia.ResultsLANBENOR.TH_AIR_SPD * welveVia.ResultsLANBENOR.AF / psychro.DryAirDensity(welveVia.ResultsLANBENOR.TH_EAT_DB, welveVia.ResultsLANBENOR.TH_EAT_WB, welveVia.ResultsLANBENOR.TH_A_PB) / welveVia.ResultsLANBENOR.NV;
                }

                // Below 0.1 of superheat, the outlet properties are taken at saturation from the
                // suction pressure. Otherwise they are taken at the superheated outlet
                // temperature. The error check is deferred until both branches have copied their
                // values.
                if (superheat < 0.1) {
                    stateMode = 1;
                    temperature = 0;
                    pressure = welveVia.ResultsLANBENOR.TH_EP_SG;
                    welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref temperature, ref pressure, ref density, ref enthalpy, out errorCode, out errorMessage);
                    welveVia.ResultsLANBENOR.TH_EH_SG = welveVia.ResultsLANBENOR.Helpers.UpperTemperature;
                    welveVia.ResultsLANBENOR.TH_ED_SG = welveVia.ResultsLANBENOR.Helpers.VaporDensity;
                    welveVia.ResultsLANBENOR.TH_EM_SG = welveVia.ResultsLANBENOR.Helpers.LiquidViscosity;
                    welveVia.ResultsLANBENOR.TH_ECT_SG = welveVia.ResultsLANBENOR.Helpers.VaporConductivity;
                }
                else {
                    stateMode = 1;
                    temperature = welveVia.ResultsLANBENOR.TH_ET_SG - welveVia.ResultsLANBENOR.absoluteZero;
                    pressure = welveVia.ResultsLANBENOR.TH_EP_SG;
                    welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref temperature, ref pressure, ref density, ref enthalpy, out errorCode, out errorMessage);
                    welveVia.ResultsLANBENOR.TH_EH_SG = enthalpy;
                    welveVia.ResultsLANBENOR.TH_ED_SG = density;
                    welveVia.ResultsLANBENOR.TH_EM_SG = welveVia.ResultsLANBENOR.Helpers.ScaledConductivity;
                    welveVia.ResultsLANBENOR.TH_ECT_SG = welveVia.ResultsLANBENOR.Helpers.ScaledViscosity;
                }

                if (errorMessage != "") {
                    return;
                }
                // superheatAux briefly holds the saturation temperature here. It is zeroed again
                // before the inner loop, where it is passed by ref to the superheat solver.
                superheatAux = refrigerantTemp;

                if (superheat == 0) {
                    temperature = superheatAux + 0.001 - welveVia.ResultsLANBENOR.absoluteZero;
                }
                else {
                    temperature = superheatAux + superheat / 2 - welveVia.ResultsLANBENOR.absoluteZero;
                }

                // These are the mid-superheat properties (the *_SM fields), evaluated halfway
                // through the superheat or at saturation when the superheat is under 0.1. PRV is
                // formed as specific heat times viscosity over conductivity, using the helper
                // outputs named here.
                if (superheat < 0.1) {
                    stateMode = 1;
                    temperature = 0;
                    pressure = welveVia.ResultsLANBENOR.TH_EP_SG;
                    welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref temperature, ref pressure, ref density, ref enthalpy, out errorCode, out errorMessage);
                    welveVia.ResultsLANBENOR.TH_ED_SM = welveVia.ResultsLANBENOR.Helpers.VaporDensity;
                    welveVia.ResultsLANBENOR.TH_EM_SM = welveVia.ResultsLANBENOR.Helpers.LiquidViscosity;
                    welveVia.ResultsLANBENOR.TH_ECT_SM = welveVia.ResultsLANBENOR.Helpers.VaporConductivity;
                    welveVia.ResultsLANBENOR.PRV = welveVia.ResultsLANBENOR.Helpers.LiquidSpecificHeat * welveVia.ResultsLANBENOR.Helpers.LiquidViscosity / welveVia.ResultsLANBENOR.Helpers.VaporConductivity;
                }
                else {
                    stateMode = 1;
                    temperature = superheatAux + superheat / 2 - welveVia.ResultsLANBENOR.absoluteZero;
                    pressure = welveVia.ResultsLANBENOR.TH_EP_SG;
                    welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref temperature, ref pressure, ref density, ref enthalpy, out errorCode, out errorMessage);
                    welveVia.ResultsLANBENOR.TH_ED_SM = density;
                    welveVia.ResultsLANBENOR.TH_EM_SM = welveVia.ResultsLANBENOR.Helpers.ScaledConductivity;
                    welveVia.ResultsLANBENOR.TH_ECT_SM = welveVia.ResultsLANBENOR.Helpers.ScaledViscosity;
                    welveVia.ResultsLANBENOR.PRV = welveVia.ResultsLANBENOR.Helpers.ScaledDensity * welveVia.ResultsLANBENOR.Helpers.ScaledConductivity / welveVia.ResultsLANBENOR.Helpers.ScaledViscosity;
                }

                if (errorMessage != "") {
                    return;
                }
                liquidEnthalpy = 0;

                // For the refrigerant that matches string-table entry 1756, when both the suction
                // temperature and pressure are given, the inlet liquid enthalpy is taken directly
                // from TH_ELH and no lookup is made.
                if (welveVia.ResultsLANBENOR.NAMGAS == StringTable.GetString(1756) && welveVia.ResultsLANBENOR.TH_ST_SG != -999999 && welveVia.ResultsLANBENOR.TH_EP_SG != -999999) {
                    liquidEnthalpy = welveVia.ResultsLANBENOR.TH_ELH;
                }
                else {
                    stateMode = 1;
                    // Mode 1 at the condensing temperature with a zero pressure gives
                    // Helpers.LowerTemperature, which is used as the saturated-liquid enthalpy.
                    temperature = condensingTemp - welveVia.ResultsLANBENOR.absoluteZero;
                    pressure = 0;
                    welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref temperature, ref pressure, ref density, ref enthalpy, out errorCode, out errorMessage);
                    if (errorMessage != "") {
                        return;
                    }

                    liquidEnthalpy = welveVia.ResultsLANBENOR.Helpers.LowerTemperature;

                    // With subcooling, a second lookup is made at the subcooled temperature.
                    // pressure still holds what the previous call left, and the returned enthalpy
                    // replaces the saturated value.
                    if (subcooling > 0) {
                        var subcooledTemp = condensingTemp - subcooling - welveVia.ResultsLANBENOR.absoluteZero;
                        stateMode = 1;
                        welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref subcooledTemp, ref pressure, ref density, ref enthalpy, out errorCode, out errorMessage);
                        if (errorMessage != "") {
                            return;
                        }

                        liquidEnthalpy = enthalpy;
                    }
                }

                // The first refrigerant flow guess uses half the air's sensible duty, with cp =
                // 0.24·4186, down to the refrigerant temperature, divided by the refrigerant
                // enthalpy rise. For example, air flow 0.5, Tin 27, Tref 5 and a rise of 150000
                // give about 0.0368.
                refrigerantFlow = airMassFlow * 0.24 * 4186 * (inletDryBulb - refrigerantTemp) / 2 / (superheatedEnthalpy - liquidEnthalpy);
                autoSizeEnabled = true;
                passCount = 0;
                retryCount = 0;
                // The lowest possible outlet air enthalpy is the lower of two values: saturated
                // air at the refrigerant temperature minus LatentHeat, and inlet-humidity air
                // cooled to the refrigerant temperature. upperFlowBound is the refrigerant flow
                // that would absorb that largest air enthalpy drop.
                minOutletEnthalpy = Math.Min(psychro.SaturationEnthalpy(refrigerantTemp - welveVia.ResultsLANBENOR.Helpers.LatentHeat, welveVia.ResultsLANBENOR.TH_A_PB), ((0.24 + 0.46 * inletHumidityRatio) * refrigerantTemp + inletHumidityRatio * 595) * 4186.8);
                upperFlowBound = airMassFlow * (inletSatEnthalpy - minOutletEnthalpy) / (superheatedEnthalpy - liquidEnthalpy);
                lowerFlowBound = 0;
                superheatAux = 0;
                lastFlow = 0;
                previousFlow = 0;
                previousAreaError = 0;
                superheatStart = 0;
                refrigerantHtc = 0;

                // Each pass rebuilds the coil at the current refrigerantFlow. Passes stop when the
                // area error is within 1 percent, when the secant step stalls, or when more than
                // 100 IFLAG = 2 restarts have happened.
                while (true) {
                    // Every pass starts again from the suction temperature and from inlet air, and
                    // clears all accumulators and the charge and pressure-drop totals. No state
                    // from a previous pass leaks into the sums.
                    refrigerantTemp = suctionSatTemp;
                    passCount = passCount + 1;
                    welveVia.ResultsLANBENOR.IFLAG = 0;
                    totalArea = 0;
                    totalPower = 0;
                    dryArea = 0;
                    wetArea = 0;
                    totalSolHeat = 0;
                    superheatPressureDrop = 0;
                    segmentSolHeat = 0;
                    segmentPower = 0;
                    segmentDryArea = 0;
                    segmentWetArea = 0;
                    airDryBulb = inletDryBulb;
                    airWetBulb = inletWetBulb;
                    welveVia.ResultsLANBENOR.CHARGETOT = 0;
                    welveVia.ResultsLANBENOR.CHARGEEV = 0;
                    welveVia.ResultsLANBENOR.TH_DPF_EV = 0;
                    superheatCharge = 0;
                    // The three lists hold one entry for the superheat segment followed by one per
                    // two-phase segment, N + 1 in a full pass. The oversurface interpolation at
                    // the end reads them.
                    segmentAreas = new List<double>();
                    cumulativeAreas = new List<double>();
                    cumulativePowers = new List<double>();

                    // With positive superheat, the superheat segment is solved from the outlet
                    // end, starting from the inlet air. It also returns the air-side coefficient
                    // ALFAA that the two-phase segments use.
                    if (superheat > 0) {
                        SolveCoilSegment(refrigerantTemp, superheatedTemp, ref evapPressure, ref superheatPressureDrop, inletDryBulb, inletWetBulb, ref airDryBulb, ref airWetBulb, refrigerantFlow, airMassFlow, ref segmentWetArea, ref segmentDryArea, ref segmentPower, ref segmentSolHeat, welveVia.ResultsLANBENOR.TH_A_PB, welveVia.ResultsLANBENOR.TH_AIR_SPD, welveVia.ResultsLANBENOR.PA / 1000, welveVia.ResultsLANBENOR.DM_FL / 1000, welveVia.ResultsLANBENOR.NT, welveVia.ResultsLANBENOR.DM_TETA, welveVia.ResultsLANBENOR.DM_LH / 1000, welveVia.ResultsLANBENOR.DM_LP / 1000, superheatStart, ref refrigerantHtc, bendFactor, ref refrigerantData1, ref superheatAux, ref superheatCharge, tubeLength, out errorCode, out errorMessage, out welveVia.ResultsLANBENOR.ALFAA);
                        if (errorMessage != "") {
                            return;
                        }
                    }
                    else {
                        // With no superheat zone there is no superheat segment to solve, but the
                        // air-side coefficient is still needed for the two-phase segments. The
                        // method is chosen by ALFAAR_ZENLETIX.
                        if (welveVia.ResultsLANBENOR.ALFAAR_ZENLETIX == 1) {
                            psychro.CalculateDryCoilHeatTransfer(inletDryBulb, inletWetBulb, welveVia.ResultsLANBENOR.TH_A_PB, welveVia.ResultsLANBENOR.TH_AIR_SPD, welveVia.ResultsLANBENOR.PA / 1000, welveVia.ResultsLANBENOR.DM_FL / 1000, welveVia.ResultsLANBENOR.NT, welveVia.ResultsLANBENOR.GEOM, welveVia.ResultsLANBENOR.DM_TETA, welveVia.ResultsLANBENOR.DM_LH / 1000, welveVia.ResultsLANBENOR.DM_LP / 1000, out welveVia.ResultsLANBENOR.ALFAA);
                        }
                        else if (welveVia.ResultsLANBENOR.ALFAAR_ZENLETIX == 2) {
                            psychro.CalculateWetCoilHeatTransfer(inletDryBulb, inletWetBulb, welveVia.ResultsLANBENOR.TH_A_PB, welveVia.ResultsLANBENOR.TH_AIR_SPD, welveVia.ResultsLANBENOR.PA / 1000, welveVia.ResultsLANBENOR.DM_FL / 1000, welveVia.ResultsLANBENOR.NT, welveVia.ResultsLANBENOR.GEOM, welveVia.ResultsLANBENOR.DM_TETA, welveVia.ResultsLANBENOR.DM_LH / 1000, welveVia.ResultsLANBENOR.DM_LP / 1000, out welveVia.ResultsLANBENOR.ALFAA);
                        }
                        else {
                            psychro.CalculateCoilFilmCoefficient(inletDryBulb, inletWetBulb, welveVia.ResultsLANBENOR.TH_A_PB, welveVia.ResultsLANBENOR.TH_AIR_SPD, welveVia.ResultsLANBENOR.PA / 1000, welveVia.ResultsLANBENOR.DM_FL / 1000, welveVia.ResultsLANBENOR.NT, welveVia.ResultsLANBENOR.GEOM, welveVia.ResultsLANBENOR.DM_TETA, welveVia.ResultsLANBENOR.DM_LH / 1000, welveVia.ResultsLANBENOR.DM_LP / 1000, out welveVia.ResultsLANBENOR.ALFAA);
                        }
                    }

                    // A zero-superheat pass still adds a first list entry. Its segment values are
                    // the zeros set at the start of the pass.
                    superheatArea = segmentDryArea + segmentWetArea;
                    totalPower = totalPower + segmentPower;
                    totalSolHeat = totalSolHeat + segmentSolHeat;
                    totalArea = totalArea + segmentDryArea + segmentWetArea;
                    dryArea = dryArea + segmentDryArea;
                    wetArea = wetArea + segmentWetArea;
                    segmentAreas.Add(superheatArea);
                    cumulativeAreas.Add(totalArea);
                    cumulativePowers.Add(totalPower * welveVia.ResultsLANBENOR.NV / 1000);
                    welveVia.ResultsLANBENOR.CHARGETOT = welveVia.ResultsLANBENOR.CHARGETOT + superheatCharge;
                    welveVia.ResultsLANBENOR.CHARGESUR = welveVia.ResultsLANBENOR.CHARGETOT;
                    stateMode = 1;
                    temperature = 0;
                    // The dew-point pressure is the suction pressure plus the superheat pressure
                    // drop. The saturated-vapour enthalpy there, UpperTemperature, is the first
                    // two-phase segment's starting enthalpy.
                    pressure = evapPressure + superheatPressureDrop;
                    welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref temperature, ref pressure, ref density, ref enthalpy, out errorCode, out errorMessage);
                    if (errorMessage != "") {
                        return;
                    }

                    welveVia.ResultsLANBENOR.TH_ET_DW = temperature + welveVia.ResultsLANBENOR.absoluteZero + welveVia.ResultsLANBENOR.Helpers.LatentHeat;
                    welveVia.ResultsLANBENOR.TH_EP_DW = pressure;
                    welveVia.ResultsLANBENOR.TH_EH_DW = welveVia.ResultsLANBENOR.Helpers.UpperTemperature;
                    welveVia.ResultsLANBENOR.TH_ED_DW = welveVia.ResultsLANBENOR.Helpers.VaporDensity;
                    welveVia.ResultsLANBENOR.TH_DPF_SH = superheatPressureDrop;
                    var vaporEnthalpy = welveVia.ResultsLANBENOR.Helpers.UpperTemperature;
                    refrigerantPressure = evapPressure + superheatPressureDrop;
                    // The two-phase march runs against the refrigerant flow. It starts at
                    // saturated vapour and steps enthalpy down toward the inlet liquid enthalpy,
                    // adding each segment's pressure drop. The air state carries on from where the
                    // superheat segment left it.
                    segmentEnthalpy = vaporEnthalpy;
                    segmentInletDryBulb = airDryBulb;
                    segmentInletWetBulb = airWetBulb;

                    // With no superheat, the march starts from superheatedEnthalpy, found at
                    // suction conditions, rather than from the dew-point value. The step size is
                    // still based on the dew-point vapour enthalpy.
                    if (superheat <= 0) {
                        segmentEnthalpy = superheatedEnthalpy;
                    }

                    // The enthalpy span is cut into N equal steps. For example, vapour 400000,
                    // liquid 250000 and N = 10 give 15000 per segment.
                    enthalpyStep = (vaporEnthalpy - liquidEnthalpy) / welveVia.ResultsLANBENOR.N;
                    segmentOutletTemp = 0;
                    segmentPressureDrop = 0;
                    // restartPass lets an IFLAG = 2 restart skip the convergence bookkeeping below
                    // and go straight into a new pass.
                    Boolean restartPass = false;

                    for (Int32 segment = 1;
                    segment <= welveVia.ResultsLANBENOR.N;
                    segment = segment + 1) {
                        Double nextEnthalpy = segmentEnthalpy - enthalpyStep;
                        Double segmentCharge = 0;
                        SolveCoilSegment(
                        segment,
                        segmentEnthalpy,
                        nextEnthalpy,
                        refrigerantTemp,
                        refrigerantPressure,
                        segmentInletDryBulb,
                        segmentInletWetBulb,
                        ref airDryBulb,
                        ref airWetBulb,
                        refrigerantFlow,
                        airMassFlow,
                        ref segmentWetArea,
                        ref segmentDryArea,
                        ref segmentPower,
                        ref segmentSolHeat,
                        welveVia.ResultsLANBENOR.TH_A_PB,
                        welveVia.ResultsLANBENOR.TH_AIR_SPD,
                        welveVia.ResultsLANBENOR.PA / 1000,
                        welveVia.ResultsLANBENOR.DM_FL / 1000,
                        welveVia.ResultsLANBENOR.NT,
                        welveVia.ResultsLANBENOR.DM_TETA,
                        welveVia.ResultsLANBENOR.DM_LH / 1000,
                        welveVia.ResultsLANBENOR.DM_LP / 1000,
                        bendFactor,
                        ref welveVia.ResultsLANBENOR.ALFAA,
                        ref refrigerantHtc,
                        ref refrigerantData1,
                        ref segmentOutletTemp,
                        ref segmentPressureDrop,
                        ref segmentCharge,
                        tubeLength,
                        out errorCode,
                        out errorMessage
                        );
                        if (errorMessage != "") {
                            return;
                        }

                        // The refrigerant-side coefficients of the first segment (next to the dew
                        // point) and the last segment (next to the inlet) are kept as ALFAEVU and
                        // ALFAEVI.
                        if (segment == 1) {
                            welveVia.ResultsLANBENOR.ALFAEVU = refrigerantHtc;
                        }

                        if (segment == welveVia.ResultsLANBENOR.N) {
                            welveVia.ResultsLANBENOR.ALFAEVI = refrigerantHtc;
                        }

                        // Charge and pressure drop from the two-phase segments go into the
                        // evaporating totals CHARGEEV and TH_DPF_EV as well as the overall charge.
                        totalPower = totalPower + segmentPower;
                        totalSolHeat = totalSolHeat + segmentSolHeat;
                        totalArea = totalArea + segmentDryArea + segmentWetArea;
                        dryArea = dryArea + segmentDryArea;
                        wetArea = wetArea + segmentWetArea;
                        welveVia.ResultsLANBENOR.CHARGETOT = welveVia.ResultsLANBENOR.CHARGETOT + segmentCharge;
                        welveVia.ResultsLANBENOR.CHARGEEV = welveVia.ResultsLANBENOR.CHARGEEV + segmentCharge;
                        welveVia.ResultsLANBENOR.TH_DPF_EV = welveVia.ResultsLANBENOR.TH_DPF_EV + segmentPressureDrop;
                        segmentAreas.Add(segmentDryArea + segmentWetArea);
                        cumulativeAreas.Add(totalArea);
                        cumulativePowers.Add(totalPower * welveVia.ResultsLANBENOR.NV / 1000);
                        inletAbsHumidity = psychro.HumidityRatio(segmentInletDryBulb, segmentInletWetBulb, welveVia.ResultsLANBENOR.TH_A_PB);
                        outletAbsHumidity = psychro.HumidityRatio(airDryBulb, airWetBulb, welveVia.ResultsLANBENOR.TH_A_PB);

                        // A segment is not allowed to add moisture to the air, so a rise in
                        // humidity ratio is clamped to zero latent transfer.
                        if (inletAbsHumidity - outletAbsHumidity < 0) {
                            outletAbsHumidity = inletAbsHumidity;
                        }

                        // 2491146 equals 595 × 4186.8, the same latent term used in the inlet
                        // enthalpy formula. Multiplied by the humidity-ratio drop, it gives the
                        // condensation power, and segmentSolHeat is added to that. These
                        // per-segment values are overwritten each time; the final split is
                        // recomputed after the loops.
                        latentPower = airMassFlow * 2491146 * (inletAbsHumidity - outletAbsHumidity) + segmentSolHeat;

                        if (segmentPower < 0) {
                            latentPower = 0;
                        }

                        sensiblePower = segmentPower - latentPower;

                        // IFLAG = 2 from SolveCoilSegment means this flow cannot be solved. The
                        // current flow becomes the new upper bound, the lower bound is dropped to
                        // 0, and after more than 100 such retries the pass ends with error string
                        // 1324.
                        if (welveVia.ResultsLANBENOR.IFLAG == 2) {
                            retryCount = retryCount + 1;

                            if (refrigerantFlow < upperFlowBound) {
                                upperFlowBound = refrigerantFlow;
                            }

                            lowerFlowBound = 0;

                            if (retryCount > 100) {
                                errorMessage = StringTable.GetString(1324);
                                break;
                            }

                            // The flow is scaled by the larger of 0.8 and the fourth root of
                            // (segment − 1)/N. A quotient of 0.8 gives a factor of about 0.946,
                            // and any quotient below 0.4096 falls to the 0.8 floor.
                            refrigerantFlow = refrigerantFlow * Math.Max(0.8, Math.Pow((Double)((segment - 1) / welveVia.ResultsLANBENOR.N), 0.25));
                            autoSizeEnabled = true;
                            welveVia.ResultsLANBENOR.dicWarning[StringTable.GetString(1694)] = "";
                            // Decrementing passCount makes the restarted pass reuse the same
                            // number. A restart during pass 1 therefore repeats the ±15 percent
                            // first step instead of taking a secant step.
                            passCount = passCount - 1;
                            restartPass = true;
                            break;
                        }

                        // The next segment starts where this one ended: at lower enthalpy, higher
                        // pressure, the air state this segment produced and the segment's outlet
                        // refrigerant temperature.
                        segmentEnthalpy = nextEnthalpy;
                        refrigerantPressure = refrigerantPressure + segmentPressureDrop;
                        segmentInletDryBulb = airDryBulb;
                        segmentInletWetBulb = airWetBulb;
                        refrigerantTemp = segmentOutletTemp;
                    }

                    if (restartPass) {
                        continue;
                    }

                    // This is reached when the retry limit broke out of the segment loop without
                    // restartPass, so the error message is already set and the method returns.
                    if (retryCount > 100) {
                        errorMessage = StringTable.GetString(1324);
                        return;
                    }

                    outletDryBulb = airDryBulb;
                    outletWetBulb = airWetBulb;
                    // The area error is a percentage of the target. For example, a target of 2.0
                    // and a total of 1.9 give +5, meaning the coil is too small for this flow and
                    // more flow is needed.
                    areaError = (targetArea - totalArea) / targetArea * 100;

                    // A positive error raises the lower flow bound to this flow, and a negative
                    // error lowers the upper bound. This keeps a bracket for the bisection
                    // fallback.
                    if (areaError > 0 && lowerFlowBound < refrigerantFlow) {
                        lowerFlowBound = refrigerantFlow;
                    }

                    if (areaError < 0 && upperFlowBound > refrigerantFlow) {
                        upperFlowBound = refrigerantFlow;
                    }

                    if (Math.Abs(areaError) <= 1) {
                        break;
                    }
                    else {
                        welveVia.ResultsLANBENOR.dicWarning[StringTable.GetString(1694)] = "";

                        // Pass 1 has no previous error to pair with, so the flow is moved by a
                        // fixed 15 percent in the direction of the error.
                        if (passCount == 1) {
                            lastFlow = refrigerantFlow;

                            if (areaError > 0) {
                                refrigerantFlow = refrigerantFlow * 1.15;
                            }

                            if (areaError < 0) {
                                refrigerantFlow = refrigerantFlow * 0.85;
                            }
                        }
                        else {
                            // The loop stops if the last two flows differ by less than 0.01
                            // percent, even if the area error is still above 1 percent.
                            if (Math.Abs((lastFlow - previousFlow) / lastFlow) < 0.0001) {
                                break;
                            }

                            previousFlow = lastFlow;
                            lastFlow = refrigerantFlow;
                            // This is a secant step on area error against flow. For example, flows
                            // 0.020 then 0.023 with errors +5 then −2 give 0.020 + 5/7 × 0.003 ≈
                            // 0.0221.
                            refrigerantFlow = previousFlow - previousAreaError / (areaError - previousAreaError) * (lastFlow - previousFlow);
                            autoSizeEnabled = true;

                            // If the secant step leaves the bracket, the flow is set to the
                            // midpoint of the upper and lower bounds instead.
                            if (refrigerantFlow > upperFlowBound || refrigerantFlow < lowerFlowBound) {
                                refrigerantFlow = (upperFlowBound + lowerFlowBound) / 2;
                            }
                        }

                        // A negative flow is replaced by half the previous flow, so the next pass
                        // always runs at a positive refrigerant flow.
                        if (refrigerantFlow < 0) {
                            refrigerantFlow = lastFlow / 2;
                            autoSizeEnabled = true;
                        }

                        previousAreaError = areaError;
                    }
                }

                welveVia.ResultsLANBENOR.TH_LAT_DB = outletDryBulb;
                welveVia.ResultsLANBENOR.TH_LAT_WB = outletWetBulb;
                // The sensible area is the dry inner area of all circuits scaled by RA1. The
                // latent area is whatever remains of the total air-side area.
                welveVia.ResultsLANBENOR.TH_SEN_HTA = dryArea * welveVia.ResultsLANBENOR.NV * welveVia.ResultsLANBENOR.RA1;
                welveVia.ResultsLANBENOR.TH_LAT_HTA = welveVia.ResultsLANBENOR.TH_TOT_HTA - welveVia.ResultsLANBENOR.TH_SEN_HTA;
                // TH_LAD stores the reciprocal of the outlet moist-air density, and the outlet
                // volume flow is built from the mass flow and TH_LAD.
                outletAirDensity = psychro.MoistAirDensity(welveVia.ResultsLANBENOR.TH_LAT_DB, welveVia.ResultsLANBENOR.TH_LAT_WB, welveVia.ResultsLANBENOR.TH_A_PB);
                welveVia.ResultsLANBENOR.TH_LAD = 1 / outletAirDensity;
                welveVia.ResultsLANBENOR.TH_VOL_LA_FL = welveVia.ResultsLANBENOR.TH_MAS_MA_FL * 3600 / welveVia.ResultsLANBENOR.TH_LAD;

                // Without a fan model, one converged sizing is the result.
                if (welveVia.ResultsLANBENOR.OP_VENT <= 0) {
                    break;
                }

                if (welveVia.ResultsLANBENOR.TH_LAT_HTA > 0.1) {
                    welveVia.ResultsLANBENOR.IFLAG = 1;
                }

                welveVia.ResultsLANBENOR.TH_LAU_ABS = psychro.HumidityRatio(welveVia.ResultsLANBENOR.TH_LAT_DB, welveVia.ResultsLANBENOR.TH_LAT_WB, welveVia.ResultsLANBENOR.TH_A_PB);

                // The fan curve is a fourth-order polynomial in the flow per fan
                // (airVolumeFlow/NU_VENT). For example, K0 = 200, K1 = −50 and the other
                // coefficients zero at 2 give 100.
                if (welveVia.ResultsLANBENOR.OP_VENT == 1) {
                    fanPressure = welveVia.ResultsLANBENOR.K0 + welveVia.ResultsLANBENOR.K1 * (airVolumeFlow / welveVia.ResultsLANBENOR.NU_VENT) + welveVia.ResultsLANBENOR.K2 * Math.Pow(airVolumeFlow / welveVia.ResultsLANBENOR.NU_VENT, 2) + welveVia.ResultsLANBENOR.K3 * Math.Pow(airVolumeFlow / welveVia.ResultsLANBENOR.NU_VENT, 3) + welveVia.ResultsLANBENOR.K4 * Math.Pow(airVolumeFlow / welveVia.ResultsLANBENOR.NU_VENT, 4);
                    psychro.CalculateApdHeatTransferAlt(1, welveVia.ResultsLANBENOR.TH_EAT_DB, welveVia.ResultsLANBENOR.TH_EAT_WB, welveVia.ResultsLANBENOR.TH_A_PB, welveVia.ResultsLANBENOR.TH_AIR_SPD, welveVia.ResultsLANBENOR.PA / 1000, welveVia.ResultsLANBENOR.DM_FL / 1000, welveVia.ResultsLANBENOR.NT, welveVia.ResultsLANBENOR.GEOM, welveVia.ResultsLANBENOR.DM_TETA, welveVia.ResultsLANBENOR.DM_LH / 1000, welveVia.ResultsLANBENOR.DM_LP / 1000, out airPressureDrop);
                    // The match is judged on TH_APD_WET against the fan pressure. The local
                    // airPressureDrop is only used for the stall test that follows.
                    pressureDropError = welveVia.ResultsLANBENOR.TH_APD_WET - fanPressure;

                    // If the flow is already at or below Q_MIN per fan and the coil still needs
                    // more pressure than the fan gives, no operating point exists. The method
                    // fails with string 1195 and errorCode −1.
                    if (airVolumeFlow / welveVia.ResultsLANBENOR.NU_VENT <= welveVia.ResultsLANBENOR.Q_MIN / 3600 && airPressureDrop > fanPressure) {
                        errorMessage = StringTable.GetString(1195);
                        errorCode = -1;
                        return;
                    }

                    if (Math.Abs(pressureDropError) < welveVia.ResultsLANBENOR.ERR_DP_OK) {
                        break;
                    }

                    fanIterations = fanIterations + 1;

                    // The first correction moves the air flow by 5 percent: down if the coil drop
                    // exceeds the fan pressure, up otherwise.
                    if (fanIterations == 1) {
                        currentAirFlow = airVolumeFlow;

                        if (pressureDropError > 0) {
                            airVolumeFlow = airVolumeFlow * 0.95;
                        }
                        else {
                            airVolumeFlow = airVolumeFlow * 1.05;
                        }
                    }
                    else {
                        // Later corrections are secant steps on the pressure mismatch against air
                        // flow, clamped to the Q_MIN to Q_MAX range converted by /3600 and
                        // NU_VENT.
                        airVolumeFlow = previousAirFlow - previousPressureDropError / (pressureDropError - previousPressureDropError) * (currentAirFlow - previousAirFlow);

                        if (airVolumeFlow > welveVia.ResultsLANBENOR.Q_MAX / 3600 * welveVia.ResultsLANBENOR.NU_VENT) {
                            airVolumeFlow = welveVia.ResultsLANBENOR.Q_MAX / 3600 * welveVia.ResultsLANBENOR.NU_VENT;
                        }

                        if (airVolumeFlow < welveVia.ResultsLANBENOR.Q_MIN / 3600 * welveVia.ResultsLANBENOR.NU_VENT) {
                            airVolumeFlow = welveVia.ResultsLANBENOR.Q_MIN / 3600 * welveVia.ResultsLANBENOR.NU_VENT;
                        }
                    }

                    // The last two flows and errors are shifted here so the next secant step pairs
                    // the new point with this one.
                    previousAirFlow = currentAirFlow;
                    currentAirFlow = airVolumeFlow;
                    previousPressureDropError = pressureDropError;
                    fanPressure = welveVia.ResultsLANBENOR.K0 + welveVia.ResultsLANBENOR.K1 * (airVolumeFlow / welveVia.ResultsLANBENOR.NU_VENT) + welveVia.ResultsLANBENOR.K2 * Math.Pow(airVolumeFlow / welveVia.ResultsLANBENOR.NU_VENT, 2) + welveVia.ResultsLANBENOR.K3 * Math.Pow(airVolumeFlow / welveVia.ResultsLANBENOR.NU_VENT, 3) + welveVia.ResultsLANBENOR.K4 * Math.Pow(airVolumeFlow / welveVia.ResultsLANBENOR.NU_VENT, 4);
                    welveVia.ResultsLANBENOR.IALF = 0;
                }
                else if (welveVia.ResultsLANBENOR.OP_VENT == 2) {
                    // In OP_VENT = 2 the air flow to test is the outlet volume flow from this
                    // pass. The new air mass flow set at the end of this branch is what the next
                    // pass sizes against, through massFlowMode.
                    airVolumeFlow = welveVia.ResultsLANBENOR.TH_VOL_LA_FL / 3600;
                    welveVia.ResultsLANBENOR.TH_AIR_SPD = airVolumeFlow / welveVia.ResultsLANBENOR.AF;
                    psychro.CalculateApdHeatTransferAlt(1, welveVia.ResultsLANBENOR.TH_EAT_DB, welveVia.ResultsLANBENOR.TH_EAT_WB, welveVia.ResultsLANBENOR.TH_A_PB, welveVia.ResultsLANBENOR.TH_AIR_SPD, welveVia.ResultsLANBENOR.PA / 1000, welveVia.ResultsLANBENOR.DM_FL / 1000, welveVia.ResultsLANBENOR.NT, welveVia.ResultsLANBENOR.GEOM, welveVia.ResultsLANBENOR.DM_TETA, welveVia.ResultsLANBENOR.DM_LH / 1000, welveVia.ResultsLANBENOR.DM_LP / 1000, out airPressureDrop);
                    fanPressure = welveVia.ResultsLANBENOR.K0 + welveVia.ResultsLANBENOR.K1 * (airVolumeFlow / welveVia.ResultsLANBENOR.NU_VENT) + welveVia.ResultsLANBENOR.K2 * Math.Pow(airVolumeFlow / welveVia.ResultsLANBENOR.NU_VENT, 2) + welveVia.ResultsLANBENOR.K3 * Math.Pow(airVolumeFlow / welveVia.ResultsLANBENOR.NU_VENT, 3) + welveVia.ResultsLANBENOR.K4 * Math.Pow(airVolumeFlow / welveVia.ResultsLANBENOR.NU_VENT, 4);
                    pressureDropError = welveVia.ResultsLANBENOR.TH_APD_WET - fanPressure;

                    if (airVolumeFlow / welveVia.ResultsLANBENOR.NU_VENT <= welveVia.ResultsLANBENOR.Q_MIN / 3600 && airPressureDrop > fanPressure) {
                        errorMessage = StringTable.GetString(1195);
                        errorCode = -1;
                        return;
                    }

                    if (Math.Abs(pressureDropError) < welveVia.ResultsLANBENOR.ERR_DP_OK) {
                        break;
                    }

                    fanIterations = fanIterations + 1;

                    if (fanIterations == 1) {
                        currentAirFlow = airVolumeFlow;

                        if (pressureDropError > 0) {
                            airVolumeFlow = airVolumeFlow * 0.95;
                        }
                        else {
                            airVolumeFlow = airVolumeFlow * 1.05;
                        }
                    }
                    else {
                        airVolumeFlow = previousAirFlow - previousPressureDropError / (pressureDropError - previousPressureDropError) * (currentAirFlow - previousAirFlow);

                        if (airVolumeFlow > welveVia.ResultsLANBENOR.Q_MAX / 3600 * welveVia.ResultsLANBENOR.NU_VENT) {
                            airVolumeFlow = welveVia.ResultsLANBENOR.Q_MAX / 3600 * welveVia.ResultsLANBENOR.NU_VENT;
                        }

                        if (airVolumeFlow < welveVia.ResultsLANBENOR.Q_MIN / 3600 * welveVia.ResultsLANBENOR.NU_VENT) {
                            airVolumeFlow = welveVia.ResultsLANBENOR.Q_MIN / 3600 * welveVia.ResultsLANBENOR.NU_VENT;
                        }
                    }

                    previousAirFlow = currentAirFlow;
                    currentAirFlow = airVolumeFlow;
                    previousPressureDropError = pressureDropError;
                    welveVia.ResultsLANBENOR.IALF = 0;
                    welveVia.ResultsLANBENOR.TH_MAS_MA_FL = airVolumeFlow * welveVia.ResultsLANBENOR.TH_LAD;
                    massFlowMode = true;
                }
                else {
                    break;
                }
            }

            // After the loops, airDryBulb and airWetBulb still hold the outlet air of the last
            // pass. The whole-coil latent and sensible split is taken from that outlet air.
            segmentPower = totalPower;
            inletAbsHumidity = psychro.HumidityRatio(inletDryBulb, inletWetBulb, welveVia.ResultsLANBENOR.TH_A_PB);
            outletAbsHumidity = psychro.HumidityRatio(airDryBulb, airWetBulb, welveVia.ResultsLANBENOR.TH_A_PB);

            if (inletAbsHumidity - outletAbsHumidity < 0) {
                outletAbsHumidity = inletAbsHumidity;
            }

            latentPower = airMassFlow * 2491146 * (inletAbsHumidity - outletAbsHumidity) + totalSolHeat;
            sensiblePower = segmentPower - latentPower;
            // Power and charge were summed for one circuit, so each is multiplied by NV for the
            // whole coil.
            segmentPower = segmentPower * welveVia.ResultsLANBENOR.NV;
            sensiblePower = sensiblePower * welveVia.ResultsLANBENOR.NV;
            latentPower = latentPower * welveVia.ResultsLANBENOR.NV;
            welveVia.ResultsLANBENOR.CHARGETOT = welveVia.ResultsLANBENOR.CHARGETOT * welveVia.ResultsLANBENOR.NV;
            welveVia.ResultsLANBENOR.CHARGESUR = welveVia.ResultsLANBENOR.CHARGESUR * welveVia.ResultsLANBENOR.NV;
            welveVia.ResultsLANBENOR.CHARGEEV = welveVia.ResultsLANBENOR.CHARGEEV * welveVia.ResultsLANBENOR.NV;
            // refrigerantPressure ends at the inlet end of the march, so subtracting the suction
            // pressure gives the full pressure drop. It is stored in TH_EVPD_TOT divided by 1000.
            evapPressureDrop = refrigerantPressure - evapPressure;
            stateMode = 1;
            temperature = 0;
            pressure = refrigerantPressure;
            welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref temperature, ref pressure, ref density, ref enthalpy, out errorCode, out errorMessage);
            if (errorMessage != "") {
                return;
            }

            welveVia.ResultsLANBENOR.TH_EP_LQ = pressure;
            welveVia.ResultsLANBENOR.TH_EH_LQ = liquidEnthalpy;
            welveVia.ResultsLANBENOR.TH_DPF_SH = superheatPressureDrop;
            // The inlet quality places the liquid enthalpy between saturated liquid and saturated
            // vapour at the inlet pressure. For example, 250000 between 200000 and 400000 gives
            // 0.25.
            outletQuality = (liquidEnthalpy - welveVia.ResultsLANBENOR.Helpers.LowerTemperature) / (welveVia.ResultsLANBENOR.Helpers.UpperTemperature - welveVia.ResultsLANBENOR.Helpers.LowerTemperature);
            // The inlet density is a homogeneous mix. For example, quality 0.25 with densities
            // 1200 and 20 gives 1/(0.75/1200 + 0.25/20) ≈ 76.2.
            welveVia.ResultsLANBENOR.TH_ED_LQ = 1 / ((1 - outletQuality) / welveVia.ResultsLANBENOR.Helpers.LiquidDensity + outletQuality / welveVia.ResultsLANBENOR.Helpers.VaporDensity);
            // The inlet refrigerant temperature is the saturation value plus the quality's share
            // of LatentHeat. This makes it the temperature at the point where the refrigerant
            // enters.
            segmentOutletTemp = temperature + welveVia.ResultsLANBENOR.absoluteZero + outletQuality * welveVia.ResultsLANBENOR.Helpers.LatentHeat;
            welveVia.ResultsLANBENOR.TH_ET_LQ = segmentOutletTemp;
            welveVia.ResultsLANBENOR.TH_TOT_PW = segmentPower;
            welveVia.ResultsLANBENOR.TH_SEN_PW = sensiblePower;
            welveVia.ResultsLANBENOR.TH_LAT_PW = welveVia.ResultsLANBENOR.TH_TOT_PW - welveVia.ResultsLANBENOR.TH_SEN_PW;
            inletSatEnthalpy = psychro.SaturationEnthalpy(welveVia.ResultsLANBENOR.TH_EAT_WB, welveVia.ResultsLANBENOR.TH_A_PB);
            welveVia.ResultsLANBENOR.TH_LAU_REL = psychro.SpecificVolume(welveVia.ResultsLANBENOR.TH_LAT_DB, welveVia.ResultsLANBENOR.TH_LAT_WB, welveVia.ResultsLANBENOR.TH_A_PB);
            welveVia.ResultsLANBENOR.TH_LAU_ABS = psychro.HumidityRatio(welveVia.ResultsLANBENOR.TH_LAT_DB, welveVia.ResultsLANBENOR.TH_LAT_WB, welveVia.ResultsLANBENOR.TH_A_PB);
            stateMode = 1;
            temperature = 0;
            pressure = (welveVia.ResultsLANBENOR.TH_EP_DW + welveVia.ResultsLANBENOR.TH_EP_LQ) / 2 + welveVia.ResultsLANBENOR.absoluteZero;
            welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(stateMode, ref temperature, ref pressure, ref density, ref enthalpy, out errorCode, out errorMessage);
            if (errorMessage != "") {
                return;
            }

            meanQuality = (welveVia.ResultsLANBENOR.TH_EH_LQ - welveVia.ResultsLANBENOR.Helpers.LowerTemperature) / (welveVia.ResultsLANBENOR.Helpers.UpperTemperature - welveVia.ResultsLANBENOR.Helpers.LowerTemperature);
            // TH_RT_MP averages the temperature at the inlet quality with the dew-point
            // temperature, saturation value plus LatentHeat, at the mean-pressure lookup.
            welveVia.ResultsLANBENOR.TH_RT_MP = (temperature + meanQuality * welveVia.ResultsLANBENOR.Helpers.LatentHeat + (temperature + welveVia.ResultsLANBENOR.Helpers.LatentHeat)) / 2 + welveVia.ResultsLANBENOR.absoluteZero;
            welveVia.ResultsLANBENOR.TH_EVPD_TOT = evapPressureDrop / 1000;
            // When a required power is given and no oversurface was set, the area where cumulative
            // power first reaches that power is found by linear interpolation. TH_OVERSURF is then
            // the percentage by which the full area exceeds it.
            if (welveVia.ResultsLANBENOR.TH_TOT_PW_RQ > 0 && welveVia.ResultsLANBENOR.TH_OVERSURF == 0) {
                for (var index = 0;
                index < cumulativePowers.Count;
                index++) {
                    if (index == 0) {
                        if (Math.Abs(cumulativePowers[index]) >= Math.Abs(welveVia.ResultsLANBENOR.TH_TOT_PW_RQ)) {
                            welveVia.ResultsLANBENOR.TH_OVERSURF = 100 * (totalArea / cumulativeAreas[index] - 1);
                        }
                    }
                    else if (Math.Abs(cumulativePowers[index]) >= Math.Abs(welveVia.ResultsLANBENOR.TH_TOT_PW_RQ)) {
                        if (Math.Abs(cumulativePowers[index - 1]) <= Math.Abs(welveVia.ResultsLANBENOR.TH_TOT_PW_RQ)) {
                            // For example, cumulative powers 5 and 8, cumulative area 3 before the
                            // crossing, a segment area of 2 and a required power of 6 give 3 + 2/3
                            // ≈ 3.67. With a total area of 5, this gives an oversurface of about
                            // 36 percent.
                            var requiredArea = cumulativeAreas[index - 1] + segmentAreas[index] * (welveVia.ResultsLANBENOR.TH_TOT_PW_RQ - Math.Abs(cumulativePowers[index - 1])) / (Math.Abs(cumulativePowers[index]) - Math.Abs(cumulativePowers[index - 1]));
                            welveVia.ResultsLANBENOR.TH_OVERSURF = (totalArea / requiredArea - 1) * 100;
                        }
                    }
                }
            }

            airPressureDrop = 0;
            if (latentPower <= 0 || welveVia.ResultsLANBENOR.TH_EAT_DB <= welveVia.ResultsLANBENOR.TH_EFT) {
                // ritorna l'umidità assoluta alla temperatura entrante e non quella uscente.
                welveVia.ResultsLANBENOR.TH_LAU_ABS = welveVia.ResultsLANBENOR.TH_EAU_ABS;

                // queste variabili sono aggiunte per temperature entranti superiori a quelle di temperatura di rugiada.
                welveVia.ResultsLANBENOR.TH_LAT_HTA = 0;
                welveVia.ResultsLANBENOR.TH_LAT_PW = 0;
                welveVia.ResultsLANBENOR.TH_SEN_PW = welveVia.ResultsLANBENOR.TH_TOT_PW;
                welveVia.ResultsLANBENOR.TH_SEN_HTA = welveVia.ResultsLANBENOR.TH_TOT_HTA;
            }

            // An outlet humidity ratio more than 0.0001 below the inlet value marks the result as
            // dehumidifying.
            if (welveVia.ResultsLANBENOR.TH_EAU_ABS - welveVia.ResultsLANBENOR.TH_LAU_ABS > 0.0001) {
                welveVia.ResultsLANBENOR.IFLAG = 1;
            }

            // The air pressure drop is taken at inlet conditions with flag 1. Both ALFAAR_ZENLETIX
            // 1 and 2 use CalculateApdHeatTransferAlt, and any other value uses
            // CalculateApdHeatTransfer.
            if (welveVia.ResultsLANBENOR.ALFAAR_ZENLETIX == 1) {
                psychro.CalculateApdHeatTransferAlt(1, inletDryBulb, inletWetBulb, welveVia.ResultsLANBENOR.TH_A_PB, welveVia.ResultsLANBENOR.TH_AIR_SPD, welveVia.ResultsLANBENOR.PA / 1000, welveVia.ResultsLANBENOR.DM_FL / 1000, welveVia.ResultsLANBENOR.NT, welveVia.ResultsLANBENOR.GEOM, welveVia.ResultsLANBENOR.DM_TETA, welveVia.ResultsLANBENOR.DM_LH / 1000, welveVia.ResultsLANBENOR.DM_LP / 1000, out airPressureDrop);
            }
            else if (welveVia.ResultsLANBENOR.ALFAAR_ZENLETIX == 2) {
                psychro.CalculateApdHeatTransferAlt(1, inletDryBulb, inletWetBulb, welveVia.ResultsLANBENOR.TH_A_PB, welveVia.ResultsLANBENOR.TH_AIR_SPD, welveVia.ResultsLANBENOR.PA / 1000, welveVia.ResultsLANBENOR.DM_FL / 1000, welveVia.ResultsLANBENOR.NT, welveVia.ResultsLANBENOR.GEOM, welveVia.ResultsLANBENOR.DM_TETA, welveVia.ResultsLANBENOR.DM_LH / 1000, welveVia.ResultsLANBENOR.DM_LP / 1000, out airPressureDrop);
            }
            else {
                psychro.CalculateApdHeatTransfer(1, inletDryBulb, inletWetBulb, welveVia.ResultsLANBENOR.TH_A_PB, welveVia.ResultsLANBENOR.TH_AIR_SPD, welveVia.ResultsLANBENOR.PA / 1000, welveVia.ResultsLANBENOR.DM_FL / 1000, welveVia.ResultsLANBENOR.NT, welveVia.ResultsLANBENOR.GEOM, welveVia.ResultsLANBENOR.DM_TETA, welveVia.ResultsLANBENOR.DM_LH / 1000, welveVia.ResultsLANBENOR.DM_LP / 1000, out airPressureDrop);
            }

            // correzione pressione in base a percentuale latente
            welveVia.ResultsLANBENOR.DPA = welveVia.ResultsLANBENOR.TH_APD_DRY + (welveVia.ResultsLANBENOR.TH_APD_WET - welveVia.ResultsLANBENOR.TH_APD_DRY) * welveVia.ResultsLANBENOR.TH_LAT_PW / welveVia.ResultsLANBENOR.TH_TOT_PW;
            welveVia.ResultsLANBENOR.TH_EEV = segmentOutletTemp;
            welveVia.ResultsLANBENOR.ATOT = totalArea;
            welveVia.ResultsLANBENOR.ASUR = superheatArea;

            // A circuit count of zero is filled in from OP_55: 1 when OP_55 is zero, otherwise the
            // NC of the matching entry in the circuit table.
            if (welveVia.ResultsLANBENOR.NC == 0) {
                if (welveVia.ResultsLANBENOR.OP_55 == 0) {
                    welveVia.ResultsLANBENOR.NC = 1;
                }
                else {
                    welveVia.ResultsLANBENOR.NC = welveVia.XML_T_SUDD_CIRCUITI.GetInstance().FindCircuitById(welveVia.ResultsLANBENOR.OP_55).NC;
                }
            }

            // RMF_TOT is the flow of all NV circuits, RMF1 is that total divided by NC, and RMF is
            // back to the per-circuit value.
            welveVia.ResultsLANBENOR.RMF_TOT = refrigerantFlow * welveVia.ResultsLANBENOR.NV;
            welveVia.ResultsLANBENOR.RMF1 = welveVia.ResultsLANBENOR.RMF_TOT / welveVia.ResultsLANBENOR.NC;
            welveVia.ResultsLANBENOR.RMF = welveVia.ResultsLANBENOR.RMF_TOT / welveVia.ResultsLANBENOR.NV;
            // The power outputs lose their sign and are divided by 1000 here, after DPA and the
            // dry-coil override have used the signed values.
            welveVia.ResultsLANBENOR.TH_TOT_PW = Math.Abs(welveVia.ResultsLANBENOR.TH_TOT_PW) / 1000;
            welveVia.ResultsLANBENOR.TH_SEN_PW = Math.Abs(welveVia.ResultsLANBENOR.TH_SEN_PW) / 1000;
            welveVia.ResultsLANBENOR.TH_LAT_PW = Math.Abs(welveVia.ResultsLANBENOR.TH_LAT_PW) / 1000;
            // NI reports the number of sizing passes in the last outer iteration, not counting
            // IFLAG = 2 restarts.
            welveVia.ResultsLANBENOR.NI = passCount;
            welveVia.ResultsLANBENOR.TITI = outletQuality;

            // With zero superheat there is no superheated outlet, so the outlet density falls back
            // to the dew-point density. TH_AT_DW takes the inlet or outlet air dry bulb depending
            // on TH_EXCH_TYP.
            if (welveVia.ResultsLANBENOR.TH_SUP_HTG == 0) {
                welveVia.ResultsLANBENOR.TH_AT_DW = (welveVia.ResultsLANBENOR.TH_EXCH_TYP == 1) ? welveVia.ResultsLANBENOR.TH_EAT_DB : welveVia.ResultsLANBENOR.TH_LAT_DB;
                welveVia.ResultsLANBENOR.TH_ED_SG = welveVia.ResultsLANBENOR.TH_ED_DW;
            }

            // The suction velocity is the per-circuit mass flow over density and over the tube
            // bore area π/4·TDI². For example, 0.01, 10 and TDI 0.01 give about 12.7.
            welveVia.ResultsLANBENOR.TH_ES_SG = refrigerantFlow / welveVia.ResultsLANBENOR.TH_ED_SG / (welveVia.ResultsLANBENOR.TDI * welveVia.ResultsLANBENOR.TDI * .7853981633974483);
            // These scalings by 100 and 1000 happen only once, here, after every use of TH_LAU_REL
            // and TH_LAU_ABS above.
            welveVia.ResultsLANBENOR.TH_LAU_REL = welveVia.ResultsLANBENOR.TH_LAU_REL * 100;
            welveVia.ResultsLANBENOR.TH_LAU_ABS = welveVia.ResultsLANBENOR.TH_LAU_ABS * 1000;
            welveVia.ResultsLANBENOR.QSOLTOT = totalSolHeat;

            // The collector layout is computed last, from the values already stored on
            // ResultsLANBENOR. errorMessage is passed by ref, so this call can still set a failure
            // after the thermal results are complete.
            CoilCalculator3.ComputeCollectorLayout(ref errorMessage);
        }
    }
}
