/*
 * Sizes one coil segment. The heat duty comes from a water-side enthalpy change read from
 * welveVia.ResultsLANBENOR, and the overall coefficient from a chain of series resistances that
 * includes one of three air-side correlations. Estimated surface temperatures at both ends,
 * compared with the inlet dew point, choose a dry, wet or partly wet surface. A dry stretch is
 * sized by log-mean temperature difference, and a wet one by log-mean enthalpy difference after
 * SolveByIterativeSecant sets the surface temperature and wet coefficient. The summed area feeds
 * the pressure-drop helper, and any failed difference check goes through FlagSegmentFailure before
 * returning at once.
 */
using System;
using System.Linq;
using System.Text;

namespace CoilDesign
{
    partial class CoilSegmentSolver
    {
        #region Methods

        /// <summary>
        /// Reads inputs from both its parameters and welveVia.ResultsLANBENOR, and hands results
        /// back through ref and out parameters. On an early return, areas already set keep their
        /// values and totalPressureDrop keeps the TH_EP_SG value assigned at the start.
        /// </summary>
        private void ComputeSegmentHeatTransfer(double waterInletTemp, ref double previousPressureDrop, double reservedInput, double waterOutletTemp, ref double totalPressureDrop, ref double segmentPressureDrop, double airInletTemp, double airInletWetBulb, ref double airOutletTemp, ref double airOutletWetBulb, double waterMassFlow, double airMassFlow, ref double wetArea, ref double dryArea, ref double heatDuty, ref double frostHeat, double atmosphericPressure, double airSideParam1, double airSideParam2, double airSideParam3, double airSideParam4, double airSideParam5, double airSideParam6, double airSideParam7, double waterSideCoefficient, ref double solverValue1, double pressureDropInput, ref double solverValue2, ref double pressureDropDetail, double tubeLength, out int errorCode, out string errorMessage, out double airSideCoefficient)
        {
            double waterOutlet = waterOutletTemp; 
            errorCode = 0; 
            errorMessage = ""; 
            // Preset so that a failure return still leaves a defined total drop; only a full pass
            // replaces it with the previous drop plus this segment's drop.
            totalPressureDrop = welveVia.ResultsLANBENOR.TH_EP_SG; 
            PsychrometricCoil g = new PsychrometricCoil(); 
            dryArea = 0; 
            wetArea = 0; 
            frostHeat = 0;
            // Stays zero unless the surface is partly wet, so the final heatDuty + dryHeatDuty
            // adds a dry share only in that case.
            double dryHeatDuty = 0; 

            // Duty is the water enthalpy difference TH_EH_SG − TH_EH_DW times water mass flow; the
            // wet branch later recomputes it from water temperatures.
            heatDuty = (welveVia.ResultsLANBENOR.TH_EH_SG - welveVia.ResultsLANBENOR.TH_EH_DW) * waterMassFlow; 
            double dewPoint = g.DewPointOfMixture(airInletTemp, airInletWetBulb, atmosphericPressure); 
            double inletEnthalpy = g.SaturationEnthalpy(airInletWetBulb, atmosphericPressure); 
            // Capped at TH_EAU_ABS; the wet loop starts both the outlet humidity ratio and the
            // frost heat from this value.
            double inletHumidityRatio = Math.Min(welveVia.ResultsLANBENOR.TH_EAU_ABS, g.HumidityRatio(airInletTemp, airInletWetBulb, atmosphericPressure));
            // Air enthalpy falls by the duty per unit of air mass flow: for example, a duty of
            // 5000 with airMassFlow 2 lowers it by 2500.
            double outletEnthalpy = inletEnthalpy - (heatDuty / airMassFlow); 
            // First estimate of the outlet air temperature, used only for the outlet surface
            // temperature; the wet loop replaces it.
            airOutletTemp = airInletTemp - (heatDuty / (airMassFlow * 0.24 * 4186)); 

            double airSpecificHeat = g.HumidAirSpecificHeat(airInletTemp, airInletWetBulb, atmosphericPressure); 
            // ALFAAR_ZENLETIX chooses the air-side method: 1 selects the dry method, 2 the wet
            // method, and any other value the film coefficient method; each one sets
            // airSideCoefficient.
            if (welveVia.ResultsLANBENOR.ALFAAR_ZENLETIX == 1) { g.CalculateDryCoilHeatTransfer(airInletTemp, airInletWetBulb, atmosphericPressure, airSideParam1, airSideParam2, airSideParam3, airSideParam4, welveVia.ResultsLANBENOR.GEOM, airSideParam5, airSideParam6, airSideParam7, out airSideCoefficient); } else if (welveVia.ResultsLANBENOR.ALFAAR_ZENLETIX == 2) { g.CalculateWetCoilHeatTransfer(airInletTemp, airInletWetBulb, atmosphericPressure, airSideParam1, airSideParam2, airSideParam3, airSideParam4, welveVia.ResultsLANBENOR.GEOM, airSideParam5, airSideParam6, airSideParam7, out airSideCoefficient); } else { g.CalculateCoilFilmCoefficient(airInletTemp, airInletWetBulb, atmosphericPressure, airSideParam1, airSideParam2, airSideParam3, airSideParam4, welveVia.ResultsLANBENOR.GEOM, airSideParam5, airSideParam6, airSideParam7, out airSideCoefficient); } 
            welveVia.ResultsLANBENOR.Helpers.ComputeSinglePhaseGasHtc(waterMassFlow, waterInletTemp, out waterSideCoefficient); 
            double secantFactor = 1.0; 
            double finEfficiency; 
            double surfaceEffectiveness = 0; 
            // For GEOM 5 or 6 the surface counts as fully effective; otherwise fin efficiency
            // lowers it by the RA2/RA1 share, so RA2/RA1 = 0.9 with a fin efficiency of 0.8 gives
            // 1 − 0.9·0.2 = 0.82.
            if (welveVia.ResultsLANBENOR.GEOM == 5 || welveVia.ResultsLANBENOR.GEOM == 6) { surfaceEffectiveness = 1; } else { CoilCorrelations cs = new CoilCorrelations(); cs.ComputeFlowCoefficient(airSideCoefficient, out finEfficiency); surfaceEffectiveness = (1.0 - welveVia.ResultsLANBENOR.RA2 / welveVia.ResultsLANBENOR.RA1 * (1.0 - finEfficiency)); } 
            // Adds series resistances and inverts the sum: water film, TH_TUB_FF, two cylindrical
            // layers (log of diameter ratio over 2π·conductivity·tubeLength/NV), TH_FIN_FF over
            // RA1, and the air film scaled by RA1 and surface effectiveness.
            double overallCoefficient = 1 / (1 / (waterSideCoefficient) + welveVia.ResultsLANBENOR.TH_TUB_FF + Math.Log(welveVia.ResultsLANBENOR.TDE / welveVia.ResultsLANBENOR.TDI) / (6.283185307179586 * welveVia.ResultsLANBENOR.TH_TCON * (tubeLength / welveVia.ResultsLANBENOR.NV)) + Math.Log((welveVia.ResultsLANBENOR.TDE + welveVia.ResultsLANBENOR.DM_SPV) / welveVia.ResultsLANBENOR.TDE) / (6.283185307179586 * welveVia.ResultsLANBENOR.TH_VCON * (tubeLength / welveVia.ResultsLANBENOR.NV)) + welveVia.ResultsLANBENOR.TH_FIN_FF / welveVia.ResultsLANBENOR.RA1 + 1 / (welveVia.ResultsLANBENOR.RA1 * airSideCoefficient * surfaceEffectiveness)); 
            
            // Each end's surface sits below the air temperature by the share U/(h·RA1) of the
            // air-to-water difference; comparing both ends with the dew point picks the regime.
            double surfaceTempIn = airInletTemp - ((airInletTemp - waterInletTemp) * overallCoefficient / airSideCoefficient / welveVia.ResultsLANBENOR.RA1); 
            double surfaceTempOut = airOutletTemp - ((airOutletTemp - waterOutlet) * overallCoefficient / airSideCoefficient / welveVia.ResultsLANBENOR.RA1); 
            bool wetSurface = true;
            // When both ends are at or below the dew point, this block is skipped and the whole
            // segment is treated as wet.
            if (!(surfaceTempIn <= dewPoint && surfaceTempOut <= dewPoint))
            {
                if (surfaceTempIn > dewPoint && surfaceTempOut > dewPoint)
                {
                    double deltaIn = airInletTemp - waterInletTemp; 
                    double deltaOut = airOutletTemp - waterOutlet; 
                    double meanDelta = (deltaIn + deltaOut) / 2; 
                    // A ratio of zero or less, from differences of opposite sign or a zero inlet
                    // difference, leaves no log mean, so the segment fails.
                    if (deltaIn / deltaOut <= 0)
                    {
                        errorMessage = FlagSegmentFailure(airOutletTemp);
                        return;
                    }
                    // Within 0.1 % of equal ends the arithmetic mean stands, which avoids the 0/0
                    // of the log form; otherwise differences of 20 and 10 give 10/ln 2 ≈ 14.4.
                    if (Math.Abs(deltaIn / deltaOut - 1) > 0.001)
                    {
                        meanDelta = (deltaIn - deltaOut) / Math.Log(deltaIn / deltaOut); 
                    }
                    double area = heatDuty / meanDelta / overallCoefficient; 
                    dryArea = Math.Max(area, 0); 
                    // With no condensation, the outlet wet bulb follows from the outlet enthalpy
                    // alone.
                    airOutletWetBulb = g.WetBulbFromEnthalpy(outletEnthalpy, atmosphericPressure); 
                    wetSurface = false;
                }
                else
                {
                    // Partly wet: the dry stretch ends where the surface temperature reaches the
                    // dew point, found by linear interpolation between the two ends.
                    double waterRise = waterOutlet - waterInletTemp; 
                    double airDrop = waterRise * waterMassFlow * welveVia.ResultsLANBENOR.Helpers.LiquidSpecificHeat / airMassFlow / airSpecificHeat; 
                    // For example, surface temperatures of 12 at the inlet and 6 at the outlet
                    // with a dew point of 10 give (12−10)/(12−6) = 1/3, so a water rise of 6 puts
                    // the boundary at waterOutlet − 2.
                    double waterBoundaryTemp = waterOutlet - waterRise * (surfaceTempIn - dewPoint) / (surfaceTempIn - surfaceTempOut); 
                    double airBoundaryTemp = airInletTemp - airDrop * (surfaceTempIn - dewPoint) / (surfaceTempIn - surfaceTempOut); 
                    double deltaIn = airInletTemp - waterInletTemp; 
                    double deltaOut = airBoundaryTemp - waterBoundaryTemp; 
                    double meanDelta = (deltaIn + deltaOut) / 2; 
                    if (deltaIn / deltaOut <= 0)
                    {
                        errorMessage = FlagSegmentFailure(airOutletTemp);
                        return;
                    }
                    if (Math.Abs(deltaIn / deltaOut - 1) > 0.001) { meanDelta = (deltaIn - deltaOut) / Math.Log(deltaIn / deltaOut); }
                    // The dry share of the duty is the water temperature change across the dry
                    // stretch; it is added back only after the wet area is sized.
                    dryHeatDuty = (waterOutlet - waterBoundaryTemp) * waterMassFlow * welveVia.ResultsLANBENOR.Helpers.LiquidSpecificHeat; 
                    double area = dryHeatDuty / meanDelta / overallCoefficient; 
                    dryArea = Math.Max(area, 0); 
                    double boundaryEnthalpy = inletEnthalpy - (waterOutlet - waterBoundaryTemp) * welveVia.ResultsLANBENOR.Helpers.LiquidSpecificHeat * waterMassFlow / airMassFlow; 
                    // From here the wet part starts at the boundary, so the wet loop, the wet duty
                    // and the pressure-drop call all see the boundary water temperature and
                    // enthalpy.
                    waterInletTemp = waterBoundaryTemp; 
                    inletEnthalpy = boundaryEnthalpy; 
                }
            }

            if (wetSurface)
            {
                double previousFrostHeat = 0;
                double surfaceTemp;
                double wetCoefficient;
                // The loop exits on a surface above 0 °C, or once the frost heat changes by less
                // than 5 % between passes, or not at all, as with a zero frost heat on the first
                // pass.
                while (true)
                {
                    double meanEnthalpy = (inletEnthalpy + outletEnthalpy) / 2;
                    double meanWaterTemp = (waterOutlet + waterInletTemp) / 2;
                    // If saturated air at the mean water temperature holds more enthalpy than the
                    // mean air, the wet model has no driving potential and the segment fails.
                    if (g.SaturationEnthalpy(meanWaterTemp, atmosphericPressure) > meanEnthalpy)
                    {
                        errorMessage = FlagSegmentFailure(airOutletTemp);
                        return;
                    }
                    surfaceTemp = 0;
                    wetCoefficient = 0;
                    // Solves for the wet surface temperature and wet coefficient at the mean
                    // states; from here on, errorCode and errorMessage carry the solver's result.
                    SolveByIterativeSecant(1, waterMassFlow, meanWaterTemp, secantFactor, meanEnthalpy, atmosphericPressure, ref surfaceTemp, ref wetCoefficient, ref airSideCoefficient, ref solverValue1, ref solverValue2, out errorCode, out errorMessage);
                    airOutletWetBulb = g.WetBulbFromEnthalpy(outletEnthalpy, atmosphericPressure);
                    double surfaceHumidityRatio = g.HumidityRatio(surfaceTemp, surfaceTemp, atmosphericPressure);
                    double surfaceEnthalpy = g.SaturationEnthalpy(surfaceTemp, atmosphericPressure);
                    // Humidity ratio moves toward the saturated surface state in proportion to the
                    // enthalpy drop, so half the inlet-to-surface enthalpy gap removes half the
                    // humidity gap.
                    double outletHumidityRatio = inletHumidityRatio - (inletEnthalpy - outletEnthalpy) / (inletEnthalpy - surfaceEnthalpy) * (inletHumidityRatio - surfaceHumidityRatio);
                    airOutletTemp = (outletEnthalpy - 2.491146e+06 * outletHumidityRatio) / ((0.24 + 0.46 * outletHumidityRatio) * 4186.8);
                    // An outlet below its wet bulb is not kept; the air is then taken as saturated
                    // at the wet bulb.
                    if (airOutletTemp < airOutletWetBulb)
                    {
                        airOutletTemp = airOutletWetBulb;
                        outletHumidityRatio = g.HumidityRatio(airOutletWetBulb, airOutletWetBulb, atmosphericPressure);
                    }
                    // Frost is counted only for a surface at or below 0, and a warmer surface ends
                    // the loop with frostHeat left at zero.
                    if (!(surfaceTemp <= 0))
                    {
                        break;
                    }
                    // Frost heat is the moisture removed per unit time, air flow times the drop in
                    // humidity ratio, multiplied by 335000.
                    frostHeat = airMassFlow * (inletHumidityRatio - outletHumidityRatio) * 335000;
                    if (frostHeat == previousFrostHeat || Math.Abs((frostHeat - previousFrostHeat) / frostHeat) < 0.05)
                    {
                        break;
                    }
                    previousFrostHeat = frostHeat;
                }

                // Wet sizing uses the log-mean difference between air enthalpy and saturated-air
                // enthalpy at the water temperature at each end.
                double waterInletEnthalpy = g.SaturationEnthalpy(waterInletTemp, atmosphericPressure);
                double waterOutletEnthalpy = g.SaturationEnthalpy(waterOutlet, atmosphericPressure);
                double enthalpyDeltaIn = inletEnthalpy - waterInletEnthalpy;
                double enthalpyDeltaOut = outletEnthalpy - waterOutletEnthalpy;
                double meanEnthalpyDelta = (enthalpyDeltaIn + enthalpyDeltaOut) / 2;
                if (enthalpyDeltaIn / enthalpyDeltaOut <= 0)
                {
                    errorMessage = FlagSegmentFailure(airOutletTemp);
                    return;
                }
                if (Math.Abs(enthalpyDeltaIn / enthalpyDeltaOut - 1) > 0.001)
                {
                    meanEnthalpyDelta = (enthalpyDeltaIn - enthalpyDeltaOut) / Math.Log(enthalpyDeltaIn / enthalpyDeltaOut);
                }
                // This duty covers only the water change over the wet stretch, so the wet area is
                // sized on it before the dry share is added.
                heatDuty = (waterOutlet - waterInletTemp) * welveVia.ResultsLANBENOR.Helpers.LiquidSpecificHeat * waterMassFlow;
                double area = heatDuty / meanEnthalpyDelta / wetCoefficient;
                wetArea = Math.Max(area, 0);
                heatDuty = heatDuty + dryHeatDuty;
            }

            double totalArea = dryArea + wetArea; 
            // Pressure drop is computed over the combined dry and wet area.
            welveVia.ResultsLANBENOR.Helpers.ComputeSuperheatedGasHtc(waterMassFlow, totalArea, waterInletTemp, pressureDropInput, out segmentPressureDrop, out pressureDropDetail); 
            // Drops build up along the coil by adding this segment's drop to the one carried in
            // previousPressureDrop.
            totalPressureDrop = (previousPressureDrop + segmentPressureDrop); 
        }

        /// <summary>
        /// Marks the segment as failed by setting IFLAG to 2 and storing the current outlet air
        /// temperature in TH_AT_DW, then returns message 1723 from StringTable; errorCode is not
        /// changed here.
        /// </summary>
        private static string FlagSegmentFailure(double airOutletTemp)
        {
            welveVia.ResultsLANBENOR.IFLAG = 2; 
            welveVia.ResultsLANBENOR.TH_AT_DW = airOutletTemp;
            return StringTable.GetString(1723); 
        }
        #endregion
    }
}
