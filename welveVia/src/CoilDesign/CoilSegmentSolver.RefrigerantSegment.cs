/*
 * Sizes one refrigerant coil segment: from the refrigerant inlet and outlet enthalpy, the inlet
 * pressure and the entering air, it finds the dry and wet surface area needed, the heat and frost
 * load, the air outlet state, the outlet refrigerant temperature and the refrigerant pressure
 * drop. An outer loop looks up refrigerant properties at the current outlet pressure, computes the
 * areas, then moves the outlet pressure by the computed pressure drop, until the outlet
 * temperature changes by no more than 0.1. The area step splits the segment where the surface
 * temperature reaches the inlet dew point. The dry part uses a log-mean temperature difference
 * with SolveByFalsePosition, and the wet part a log-mean enthalpy difference with
 * SolveByIterativeSecant, repeated for frost when the wet surface is at or below 0. Results return
 * through ref and out parameters; several steps return early on a non-empty errorMessage, and
 * failed cases set ResultsLANBENOR.IFLAG to 2.
 */
using System;

namespace CoilDesign
{
    partial class CoilSegmentSolver
    {
        private void SolveCoilSegment(int fluidId, double enthalpyIn, double enthalpyOut, double fluidTempIn,
          double pressureIn, double airTempIn, double airWetBulbIn, ref double airTempOut,
          ref double airWetBulbOut, double fluidMassFlow, double airMassFlow, ref double wetArea,
          ref double dryArea, ref double heatLoad, ref double latentHeat, double airPressure,
          double spare1, double spare2, double spare3, double spare4,
          double spare5, double spare6, double spare7, double dropFactor,
          ref double airSideFactor, ref double fluidSideFactor, ref double surfaceFactor, ref double fluidTempOut,
          ref double pressureDrop, ref double pressureDropState, double tolerance, out int errorCode, out string errorMessage)
        {
            // pressureOut is the estimate the outer loop refines, and pressureMean feeds the
            // mean-state lookup; both start at the inlet pressure, so the first pass assumes no
            // pressure drop.
            double pressureOut = pressureIn;
            double pressureMean = pressureIn;

            // dryUa, wetSurfaceTemp and wetUa are passed by ref to the solvers and keep their
            // values from one pass to the next; iteration drives the damping and the 40-pass limit
            // below.
            int iteration = 0;
            double dryUa = 0;
            double wetSurfaceTemp = 0;
            double wetUa = 0;
            for (; ; )
            {
                iteration++;

                int propertyMode = 1;
                double satTemp = 0;
                double propertyPressure = pressureOut;
                double propertyOut1 = 0;
                double propertyOut2 = 0;

                // qualityOut is where enthalpyOut lies between Helpers.LowerTemperature and
                // Helpers.VaporEnthalpy as read after this lookup; e.g. 200000, 400000 and 350000
                // give 0.75.
                welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(propertyMode, ref satTemp, ref propertyPressure, ref propertyOut1, ref propertyOut2, out errorCode, out errorMessage);
                if (errorMessage != "") return;
                double qualityOut = (enthalpyOut - welveVia.ResultsLANBENOR.Helpers.LowerTemperature) / (welveVia.ResultsLANBENOR.Helpers.VaporEnthalpy - welveVia.ResultsLANBENOR.Helpers.LowerTemperature);
                fluidTempOut = satTemp + welveVia.ResultsLANBENOR.Helpers.LatentHeat * qualityOut + welveVia.ResultsLANBENOR.absoluteZero;

                // satTemp is reset and the pressure switched to the inlet, so this lookup
                // describes the inlet state; qualityIn and qualityOut are used only by the
                // pressure drop call.
                satTemp = 0;
                propertyPressure = pressureIn;
                welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(propertyMode, ref satTemp, ref propertyPressure, ref propertyOut1, ref propertyOut2, out errorCode, out errorMessage);
                if (errorMessage != "") return;
                double qualityIn = (enthalpyIn - welveVia.ResultsLANBENOR.Helpers.LowerTemperature) / (welveVia.ResultsLANBENOR.Helpers.VaporEnthalpy - welveVia.ResultsLANBENOR.Helpers.LowerTemperature);
                // Reset each pass, so an early exit reports only the current pass's areas and
                // frost load.
                dryArea = 0;
                wetArea = 0;
                latentHeat = 0;

                double dryHeat = 0;

                // First estimate of the air outlet temperature from an energy balance with fixed
                // factors; the dry or wet branch replaces it, but its mean is first compared with
                // the mean refrigerant temperature.
                airTempOut = airTempIn - fluidMassFlow * (enthalpyIn - enthalpyOut) / (airMassFlow * 0.24 * 4186);
                double airTempMean = (airTempIn + airTempOut) / 2;
                double enthalpyMean = (enthalpyIn + enthalpyOut) / 2;
                double fluidTempMean = (fluidTempIn + fluidTempOut) / 2;

                if (!(fluidTempMean > airTempMean))
                {
                    // The mean quality is capped at 1 before the dry solve.
                    double qualityMean = (enthalpyMean - welveVia.ResultsLANBENOR.Helpers.LowerTemperature) / (welveVia.ResultsLANBENOR.Helpers.VaporEnthalpy - welveVia.ResultsLANBENOR.Helpers.LowerTemperature);
                    if (qualityMean > 1) qualityMean = 1;
                    propertyMode = 1;
                    satTemp = 0;
                    propertyPressure = pressureMean;
                    welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(propertyMode, ref satTemp, ref propertyPressure, ref propertyOut1, ref propertyOut2, out errorCode, out errorMessage);
                    PsychrometricCoil psychro = new PsychrometricCoil();
                    // dewPoint decides which part of the surface condenses; humidityIn is capped
                    // by TH_EAU_ABS; airEnthalpyIn is the saturation enthalpy at the inlet wet
                    // bulb.
                    double dewPoint = psychro.DewPointOfMixture(airTempIn, airWetBulbIn, airPressure);
                    double humidityIn = Math.Min(welveVia.ResultsLANBENOR.TH_EAU_ABS, psychro.HumidityRatio(airTempIn, airWetBulbIn, airPressure));
                    double airEnthalpyIn = psychro.SaturationEnthalpy(airWetBulbIn, airPressure);
                    psychro.DryAirDensity(airTempIn, airWetBulbIn, airPressure);
                    psychro.MoistAirDensity(airTempIn, airWetBulbIn, airPressure);
                    double airSpecificHeat = psychro.HumidAirSpecificHeat(airTempIn, airWetBulbIn, airPressure);
                    // Start values for what remains of the segment; the partly wet case moves them
                    // to the dew point split, so the wet calculation covers only the rest.
                    double fluidTempStart = fluidTempIn;
                    double enthalpyStart = enthalpyIn;
                    double airEnthalpyStart = airEnthalpyIn;
                    if (!(airTempMean < fluidTempMean))
                    {
                        // Dry solve at mean conditions gives dryUa and updates surfaceFactor and
                        // fluidSideFactor; dryUa then sets the end surface temperatures.
                        SolveByFalsePosition(fluidId, fluidMassFlow, fluidTempMean, qualityMean, airTempMean, airPressure, ref dryUa, ref surfaceFactor, airSideFactor, ref fluidSideFactor, tolerance, out errorCode, out errorMessage);
                        if (errorMessage != "") return;

                        heatLoad = fluidMassFlow * (enthalpyStart - enthalpyOut);
                        // Each end's surface temperature lies between air and refrigerant in the
                        // proportion dryUa / airSideFactor / RA1; e.g. air 30, refrigerant 10 and
                        // a ratio 0.4 give 30 - 20 * 0.4 = 22.
                        double surfaceTempStart = airTempIn - (airTempIn - fluidTempStart) * dryUa / airSideFactor / welveVia.ResultsLANBENOR.RA1;
                        double surfaceTempEnd = airTempOut - (airTempOut - fluidTempOut) * dryUa / airSideFactor / welveVia.ResultsLANBENOR.RA1;

                        if (airTempOut <= fluidTempOut)
                        {
                            welveVia.ResultsLANBENOR.IFLAG = 2;
                            return;
                        }

                        double dtStart, dtEnd, dtMean, requiredArea, airEnthalpyOut;

                        // Both ends above dew point: the whole segment is dry and no wet area is
                        // computed.
                        if (surfaceTempStart > dewPoint && surfaceTempEnd > dewPoint)
                        {
                            // Recomputed with the humid air specific heat, replacing the first
                            // estimate.
                            airTempOut = airTempIn - heatLoad / (airMassFlow * airSpecificHeat);
                            dtStart = airTempIn - fluidTempStart;
                            dtEnd = airTempOut - fluidTempOut;
                            dtMean = (dtStart + dtEnd) / 2;
                            // A ratio at or below zero means the end differences have opposite
                            // signs or the inlet one is zero, so no log mean exists; this break
                            // leaves the outer loop and ends in IFLAG 2.
                            if (dtStart / dtEnd <= 0) break;

                            // E.g. 10 and 5 give (10 - 5) / ln 2 ≈ 7.21; when the ratio is within
                            // 0.001 of 1 the arithmetic mean is kept, avoiding a near 0/0.
                            if (Math.Abs(dtStart / dtEnd - 1) > 0.001)
                            {
                                dtMean = (dtStart - dtEnd) / Math.Log(dtStart / dtEnd);
                            }
                            requiredArea = heatLoad / dtMean / dryUa;
                            dryArea = Math.Max(requiredArea, 0);

                            // All dry heat comes off the air's enthalpy, and the outlet wet bulb
                            // is found from it.
                            airEnthalpyOut = airEnthalpyStart - heatLoad / (airMassFlow);
                            airWetBulbOut = psychro.WetBulbFromEnthalpy(airEnthalpyOut, airPressure);

                            psychro.DewPointOfMixture(airTempIn, airWetBulbIn, airPressure);
                            psychro.VaporPressure(airTempIn, airWetBulbIn, airPressure);

                            psychro.DewPointOfMixture(airTempOut, airWetBulbOut, airPressure);
                            double vaporPressureOut = psychro.VaporPressure(airTempOut, airWetBulbOut, airPressure);
                        }
                        else
                        {
                            // With only one end below dew point, the part before the surface
                            // reaches dew point is solved dry first and the rest falls through to
                            // the wet calculation; with both ends below, the whole segment is wet.
                            if (!(surfaceTempStart <= dewPoint && surfaceTempEnd <= dewPoint))
                            {
                                double fluidTempSpan = fluidTempStart - fluidTempOut;
                                double airTempDrop = (enthalpyStart - enthalpyOut) * fluidMassFlow / airMassFlow / airSpecificHeat;
                                // The split is interpolated linearly along the surface
                                // temperature; e.g. surface 12 at the start, 4 at the end and dew
                                // point 8 give (12 - 8) / (12 - 4) = 0.5, so enthalpy, refrigerant
                                // and air temperature each go halfway along their drop.
                                double enthalpySplit = enthalpyStart - (enthalpyStart - enthalpyOut) * (surfaceTempStart - dewPoint) / (surfaceTempStart - surfaceTempEnd);
                                double fluidTempSplit = fluidTempStart - fluidTempSpan * (surfaceTempStart - dewPoint) / (surfaceTempStart - surfaceTempEnd);
                                double airTempSplit = airTempIn - airTempDrop * (surfaceTempStart - dewPoint) / (surfaceTempStart - surfaceTempEnd);

                                enthalpyMean = (enthalpyStart + enthalpySplit) / 2;
                                fluidTempMean = (fluidTempStart + fluidTempSplit) / 2;
                                qualityMean = (enthalpyMean - welveVia.ResultsLANBENOR.Helpers.LowerTemperature) / (welveVia.ResultsLANBENOR.Helpers.VaporEnthalpy - welveVia.ResultsLANBENOR.Helpers.LowerTemperature);
                                airTempMean = (airTempIn + airTempSplit) / 2;
                                // Means are retaken over the dry part only; air colder than the
                                // refrigerant there ends the outer loop with IFLAG 2.
                                if (airTempMean < fluidTempMean) break;

                                // Rerun over the dry part, so dryUa matches that part alone.
                                SolveByFalsePosition(fluidId, fluidMassFlow, fluidTempMean, qualityMean, airTempMean, airPressure, ref dryUa, ref surfaceFactor, airSideFactor, ref fluidSideFactor, tolerance, out errorCode, out errorMessage);
                                dtStart = airTempIn - fluidTempStart;
                                dtEnd = airTempSplit - fluidTempSplit;
                                dtMean = (dtStart + dtEnd) / 2;
                                if (dtStart / dtEnd <= 0) break;

                                if (Math.Abs(dtStart / dtEnd - 1) > 0.001)
                                {
                                    dtMean = (dtStart - dtEnd) / Math.Log(dtStart / dtEnd);
                                }
                                // Refrigerant duty of the dry part, added to the wet duty later so
                                // heatLoad covers the whole segment.
                                dryHeat = (enthalpyStart - enthalpySplit) * fluidMassFlow;
                                requiredArea = dryHeat / dtMean / dryUa;
                                dryArea = Math.Max(requiredArea, 0);

                                // The air loses the dry part's heat, then every start value moves
                                // to the split point.
                                double airEnthalpySplit = airEnthalpyStart - ((enthalpyStart - enthalpySplit) * fluidMassFlow) / (airMassFlow);
                                enthalpyStart = enthalpySplit;
                                fluidTempStart = fluidTempSplit;
                                airEnthalpyStart = airEnthalpySplit;
                            }

                            // Zero on the first pass, so the first wet estimate carries no frost
                            // load; later passes take the frost load off the heat the air must
                            // give up.
                            double previousLatentHeat = 0;
                            double airEnthalpyMean;
                            double surfaceHumidity;
                            double surfaceEnthalpy;
                            double humidityOut;
                            for (; ; )
                            {
                                airEnthalpyOut = airEnthalpyStart - ((fluidMassFlow * (enthalpyStart - enthalpyOut) - previousLatentHeat) / (airMassFlow));
                                airEnthalpyMean = (airEnthalpyStart + airEnthalpyOut) / 2;
                                fluidTempMean = (fluidTempStart + fluidTempOut) / 2;
                                enthalpyMean = (enthalpyStart + enthalpyOut) / 2;
                                qualityMean = (enthalpyMean - welveVia.ResultsLANBENOR.Helpers.LowerTemperature) / (welveVia.ResultsLANBENOR.Helpers.VaporEnthalpy - welveVia.ResultsLANBENOR.Helpers.LowerTemperature);
                                // If saturated air at the mean refrigerant temperature already
                                // holds more enthalpy than the mean air, the wet surface cannot
                                // cool the air, and the call ends with IFLAG 2.
                                if (psychro.SaturationEnthalpy(fluidTempMean, airPressure) > airEnthalpyMean)
                                {
                                    welveVia.ResultsLANBENOR.IFLAG = 2;
                                    return;
                                }

                                // Gives the wet surface temperature and wetUa for the mean state
                                // and updates the three factors.
                                SolveByIterativeSecant(fluidId, fluidMassFlow, fluidTempMean, qualityMean, airEnthalpyMean, airPressure, ref wetSurfaceTemp, ref wetUa, ref airSideFactor, ref fluidSideFactor, ref surfaceFactor, out errorCode, out errorMessage);
                                airWetBulbOut = psychro.WetBulbFromEnthalpy(airEnthalpyOut, airPressure);
                                // Saturated air at the wet surface, using its temperature as both
                                // dry bulb and wet bulb.
                                surfaceHumidity = psychro.HumidityRatio(wetSurfaceTemp, wetSurfaceTemp, airPressure);
                                surfaceEnthalpy = psychro.SaturationEnthalpy(wetSurfaceTemp, airPressure);
                                // Humidity falls in the same proportion as enthalpy moves toward
                                // the surface state; e.g. 50000 to 40000 against a surface of
                                // 30000 is 0.5, so 0.010 against a surface 0.006 gives 0.008.
                                humidityOut = humidityIn - ((airEnthalpyStart - airEnthalpyOut) / (airEnthalpyStart - surfaceEnthalpy)) * (humidityIn - surfaceHumidity);
                                // Solves the air enthalpy expression for dry bulb temperature at
                                // the new humidity.
                                airTempOut = (airEnthalpyOut - 2491146 * humidityOut) / ((0.24 + 0.46 * humidityOut) * 4186.8);
                                // A dry bulb below the wet bulb cannot occur, so it is held at the
                                // wet bulb and humidity is recomputed there.
                                if (airTempOut < airWetBulbOut)
                                {
                                    airTempOut = airWetBulbOut;
                                    humidityOut = psychro.HumidityRatio(airTempOut, airWetBulbOut, airPressure);
                                }
                                // A surface above 0 carries no frost, so one pass is enough.
                                if (!(wetSurfaceTemp <= 0)) break;

                                // Frost load uses 335000 J/kg of fusion on the condensed water.
                                // The loop stops once it changes by less than 5%, or not at all.
                                latentHeat = airMassFlow * (humidityIn - humidityOut) * 335000;
                                // The equality test comes first, so two passes with zero frost
                                // load stop without dividing zero by zero.
                                if (latentHeat == previousLatentHeat || Math.Abs((latentHeat - previousLatentHeat) / latentHeat) < 0.05) break;
                                previousLatentHeat = latentHeat;
                            }

                            // Wet part: air enthalpy minus saturation enthalpy at the refrigerant
                            // temperature at each end, with the same sign check and log mean as
                            // the dry part.
                            double fluidSatEnthalpyEnd = psychro.SaturationEnthalpy(fluidTempOut, airPressure);
                            double fluidSatEnthalpyStart = psychro.SaturationEnthalpy(fluidTempStart, airPressure);
                            double dhStart = airEnthalpyStart - fluidSatEnthalpyStart;
                            double dhEnd = airEnthalpyOut - fluidSatEnthalpyEnd;
                            double dhMean = (dhStart + dhEnd) / 2;
                            if (dhStart / dhEnd <= 0) break;

                            if (Math.Abs(dhStart / dhEnd - 1) > 0.001)
                            {
                                dhMean = (dhStart - dhEnd) / Math.Log(dhStart / dhEnd);
                            }
                            // Duty from the wet part's start, which is the split point when the
                            // segment was split, otherwise the segment inlet.
                            heatLoad = ((enthalpyStart - enthalpyOut) * fluidMassFlow);

                            requiredArea = heatLoad / dhMean / wetUa;
                            wetArea = Math.Max(requiredArea, 0);

                            // dryHeat stays zero unless the segment was split, so heatLoad is the
                            // whole segment duty either way.
                            heatLoad = heatLoad + dryHeat;

                            double dewPointIn = psychro.DewPointOfMixture(airTempIn, airWetBulbIn, airPressure);
                            double vaporPressureIn = psychro.VaporPressure(airTempIn, airWetBulbIn, airPressure);

                            psychro.DewPointOfMixture(airTempOut, airWetBulbOut, airPressure);
                            double vaporPressureOut = psychro.VaporPressure(airTempOut, airWetBulbOut, airPressure);
                        }

                        // Pressure drop is computed over the total area with both qualities; a NaN
                        // result counts as no drop.
                        double totalArea = dryArea + wetArea;
                        welveVia.ResultsLANBENOR.Helpers.ComputeFilmCondensationHtc(fluidMassFlow, qualityOut, qualityIn, totalArea,
                          welveVia.ResultsLANBENOR.Helpers.LiquidDensity, welveVia.ResultsLANBENOR.Helpers.VaporDensity, welveVia.ResultsLANBENOR.Helpers.LiquidViscosity,
                          welveVia.ResultsLANBENOR.Helpers.VaporViscosity, dropFactor, welveVia.ResultsLANBENOR.Helpers.SurfaceTension, out pressureDrop, ref pressureDropState);
                        if (double.IsNaN(pressureDrop))
                        {
                            pressureDrop = 0;
                        }
                        double pressureBefore = pressureOut;
                        // TH_EXCH_TYP 1 adds the drop to the inlet pressure; any other value
                        // subtracts it.
                        if (welveVia.ResultsLANBENOR.TH_EXCH_TYP == 1)
                        {
                            pressureOut = pressureIn + pressureDrop;
                        }
                        else
                        {
                            pressureOut = pressureIn - pressureDrop;
                        }
                        // pressureBefore and pressureAfter keep the last two outlet pressures for
                        // the damping below; pressureMean feeds the next pass's mean-state lookup.
                        double pressureAfter = pressureOut;
                        pressureMean = (pressureOut + pressureIn) / 2;
                        propertyMode = 1;
                        propertyPressure = pressureOut;
                        satTemp = 0;
                        welveVia.ResultsLANBENOR.Helpers.InterpolateRefrigerantState(propertyMode, ref satTemp, ref propertyPressure, ref propertyOut1, ref propertyOut2, out errorCode, out errorMessage);
                        // Outlet temperature at the updated pressure; a change above 0.1 sends
                        // control back for another pass.
                        double newFluidTempOut = satTemp + welveVia.ResultsLANBENOR.absoluteZero + welveVia.ResultsLANBENOR.Helpers.LatentHeat * qualityOut;
                        if (Math.Abs(fluidTempOut - newFluidTempOut) > 0.1)
                        {
                            // After 20 passes the pressure is averaged between the last two values
                            // to damp oscillation. Still unsettled after 40 passes, the segment is
                            // given up with IFLAG 2.
                            if (iteration > 20)
                            {
                                pressureOut = (pressureBefore + pressureAfter) / 2;
                                if (iteration >= 40) break;
                            }
                            continue;
                        }
                        // Converged: the new value is kept and the call returns without touching
                        // IFLAG.
                        fluidTempOut = newFluidTempOut;
                        return;
                    }
                }
                // Reached when the mean refrigerant temperature is above the mean air temperature.
                break;
            }
            // Reached only through break: a reversed temperature or enthalpy difference,
            // refrigerant warmer than the air, or an outlet temperature unsettled after 40 passes.
            welveVia.ResultsLANBENOR.IFLAG = 2;
        }
    }
}
