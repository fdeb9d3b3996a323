/*
 * Sizes one coil segment in which the fluid takes up the heat the air gives up, producing the dry
 * and wet surface areas, the heat duty, the frost heat, the air outlet state and the fluid
 * pressure drop through the ref and out parameters. The fluid pressure is first looked up from the
 * inlet temperature. An outer loop then repeats a full heat-transfer pass: it builds the air-side
 * coefficient and an overall dry conductance, classifies the surface as dry, wet or split from its
 * two end temperatures, and sizes each part by a log-mean temperature or enthalpy difference. The
 * summed area feeds a pressure-drop calculation whose outlet pressure gives a new fluid
 * temperature, and the pass repeats until that temperature moves by no more than 0.1. The final
 * air outlet temperature, and a failure flag on error, are also stored in shared ResultsLANBENOR
 * fields.
 */
using System;
using welveVia;

namespace CoilDesign
{
    internal partial class CoilSegmentSolver
    {
        /// <summary>
        /// The airSideInput values pass unchanged to the chosen film correlation. The
        /// internalCoefficient argument is replaced by a recomputed value on every pass. Most ref
        /// values are overwritten rather than read.
        /// </summary>
        private void SolveCoilSegment(
            double fluidInletTemperature,
            double fluidOutletTemperature,
            ref double fluidPressure,
            ref double pressureDrop,
            double airInletTemperature,
            double airInletWetBulb,
            ref double airOutletTemperature,
            ref double airOutletWetBulb,
            double fluidMassFlow,
            double airMassFlow,
            ref double wetArea,
            ref double dryArea,
            ref double totalHeat,
            ref double frostHeat,
            double airPressure,
            double airSideInput1,
            double airSideInput2,
            double airSideInput3,
            double airSideInput4,
            double airSideInput5,
            double airSideInput6,
            double airSideInput7,
            double internalCoefficient,
            ref double secantValue1,
            double flowLength,
            ref double secantValue2,
            ref double fluidTemperature,
            ref double pressureDropDetail,
            double tubeLength,
            out int errorCode,
            out string errorMessage,
            out double airSideCoefficient)
        {
            // fluidTemperature is the fluid inlet temperature of the current pass; later passes
            // replace it with the temperature derived from the outlet pressure.
            fluidTemperature = fluidInletTemperature;
            double initialOutletTemperature = fluidOutletTemperature;
            double outletTemperature = fluidOutletTemperature;
            double kelvinTemperature = fluidTemperature - ResultsLANBENOR.absoluteZero;
            double pressure = 0d;
            int propertyMode = 6;
            double propertyAux1 = 0d;
            double propertyAux2 = 0d;
            // Mode 6 takes the temperature on the kelvinTemperature scale and fills pressure; mode
            // 1 is used later for the reverse lookup.
            ResultsLANBENOR.Helpers.InterpolateRefrigerantState(propertyMode, ref kelvinTemperature, ref pressure, ref propertyAux1, ref propertyAux2, out errorCode, out errorMessage);
            fluidPressure = pressure;
            PsychrometricCoil psychro = new PsychrometricCoil();

            while (true)
            {
                // Areas and frost heat are zeroed on every pass so that a repeated pass never adds
                // to the previous pass's results.
                dryArea = 0d;
                wetArea = 0d;
                frostHeat = 0d;
                double specificHeat;
                double dryHeat = 0d;
                // First estimate of the air outlet temperature from an energy balance with fixed
                // air constants; it is needed only to place the outlet-end surface temperature
                // before the chosen branch recomputes it.
                airOutletTemperature = airInletTemperature - fluidMassFlow * (outletTemperature - fluidTemperature) * ResultsLANBENOR.Helpers.LiquidSpecificHeat / (airMassFlow * 0.24 * 4186d);
                double dewPoint = psychro.DewPointOfMixture(airInletTemperature, airInletWetBulb, airPressure);
                double inletEnthalpy = psychro.SaturationEnthalpy(airInletWetBulb, airPressure);
                // The inlet humidity ratio is capped at TH_EAU_ABS.
                double inletHumidity = Math.Min(ResultsLANBENOR.TH_EAU_ABS, psychro.HumidityRatio(airInletTemperature, airInletWetBulb, airPressure));
                specificHeat = psychro.HumidAirSpecificHeat(airInletTemperature, airInletWetBulb, airPressure);

                // ALFAAR_ZENLETIX picks the air-side film correlation: 1 is dry, 2 is wet, and any
                // other value uses the general coil one.
                if (ResultsLANBENOR.ALFAAR_ZENLETIX == 1)
                {
                    psychro.CalculateDryCoilHeatTransfer(airInletTemperature, airInletWetBulb, airPressure, airSideInput1, airSideInput2, airSideInput3, airSideInput4, ResultsLANBENOR.GEOM, airSideInput5, airSideInput6, airSideInput7, out airSideCoefficient);
                }
                else if (ResultsLANBENOR.ALFAAR_ZENLETIX == 2)
                {
                    psychro.CalculateWetCoilHeatTransfer(airInletTemperature, airInletWetBulb, airPressure, airSideInput1, airSideInput2, airSideInput3, airSideInput4, ResultsLANBENOR.GEOM, airSideInput5, airSideInput6, airSideInput7, out airSideCoefficient);
                }
                else
                {
                    psychro.CalculateCoilFilmCoefficient(airInletTemperature, airInletWetBulb, airPressure, airSideInput1, airSideInput2, airSideInput3, airSideInput4, ResultsLANBENOR.GEOM, airSideInput5, airSideInput6, airSideInput7, out airSideCoefficient);
                }

                // The fluid-side coefficient is recomputed from the current fluid temperature, so
                // it tracks the pressure-corrected temperature of each pass.
                ResultsLANBENOR.Helpers.ComputeSinglePhaseGasHtc(fluidMassFlow, fluidTemperature, out internalCoefficient);
                // Both values are restored here because the partially wet branch overwrites them
                // with split-point values; without the reset, the next pass would start from the
                // split point.
                outletTemperature = initialOutletTemperature;
                double inletAirEnthalpy = inletEnthalpy;
                double offsetFactor = 1d;
                double surfaceEfficiency;
                // For other geometries, finned-surface efficiency weights the fin loss by the
                // RA2/RA1 ratio: with RA2/RA1 = 0.9 and a fin efficiency of 0.8, it is 1 - 0.9 *
                // 0.2 = 0.82.
                if (ResultsLANBENOR.GEOM == 5 || ResultsLANBENOR.GEOM == 6)
                {
                    surfaceEfficiency = 1d;
                }
                else
                {
                    CoilCorrelations correlations = new CoilCorrelations();
                    correlations.ComputeFlowCoefficient(airSideCoefficient, out double finEfficiency);
                    surfaceEfficiency = 1d - ResultsLANBENOR.RA2 / ResultsLANBENOR.RA1 * (1d - finEfficiency);
                }

                // Series sum of resistances: fluid film, tube fouling, conduction through the tube
                // wall (TDI to TDE), a second layer of thickness DM_SPV, fin fouling, and the air
                // film reduced by surface efficiency. Each is scaled to the RA1 reference, and the
                // inverse is the overall conductance.
                double dryConductance = 1d / (1d / internalCoefficient
                    + ResultsLANBENOR.TH_TUB_FF
                    + Math.Log(ResultsLANBENOR.TDE / ResultsLANBENOR.TDI) / (2d * Math.PI * ResultsLANBENOR.TH_TCON * (tubeLength / ResultsLANBENOR.NV))
                    + Math.Log((ResultsLANBENOR.TDE + ResultsLANBENOR.DM_SPV) / ResultsLANBENOR.TDE) / (2d * Math.PI * ResultsLANBENOR.TH_VCON * (tubeLength / ResultsLANBENOR.NV))
                    + ResultsLANBENOR.TH_FIN_FF / ResultsLANBENOR.RA1
                    + 1d / (ResultsLANBENOR.RA1 * airSideCoefficient * surfaceEfficiency));
                // Fluid-side duty for the whole segment; it is positive when the fluid outlet is
                // warmer than its inlet.
                totalHeat = (outletTemperature - fluidTemperature) * ResultsLANBENOR.Helpers.LiquidSpecificHeat * fluidMassFlow;
                // Counterflow pairing: the air inlet end meets the fluid outlet, and the air
                // outlet end meets the fluid inlet. The surface lies the fraction U/(h·RA1) of the
                // air-to-fluid gap below the air, e.g. air 25, fluid 12 and a fraction of 0.4 give
                // 25 - 13 * 0.4 = 19.8.
                double inletSurfaceTemperature = airInletTemperature - (airInletTemperature - outletTemperature) * dryConductance / airSideCoefficient / ResultsLANBENOR.RA1;
                double outletSurfaceTemperature = airOutletTemperature - (airOutletTemperature - fluidTemperature) * dryConductance / airSideCoefficient / ResultsLANBENOR.RA1;
                double outletEnthalpy = 0d;
                bool failed = false;
                bool wetSurface = false;

                // Both ends at or below the dew point mean the surface is wet throughout, both
                // above mean it is dry, and a mixed pair means the dew point is crossed inside the
                // segment.
                if (inletSurfaceTemperature <= dewPoint && outletSurfaceTemperature <= dewPoint)
                {
                    // batteria completamente bagnata
                    wetSurface = true;
                }
                else if (inletSurfaceTemperature > dewPoint && outletSurfaceTemperature > dewPoint)
                {
                    // batteria completamente secca
                    airOutletTemperature = airInletTemperature - totalHeat / (airMassFlow * psychro.HumidAirSpecificHeat(airInletTemperature, airInletWetBulb, airPressure));
                    // Log-mean temperature difference between the two ends, using the air outlet
                    // temperature recomputed with the humid-air specific heat.
                    double differenceIn = airInletTemperature - outletTemperature;
                    double differenceOut = airOutletTemperature - fluidTemperature;
                    double meanDifference = (differenceIn + differenceOut) / 2d;
                    // A zero or negative ratio means the end differences have opposite signs or
                    // the inlet one is zero, so no log-mean exists and the pass fails.
                    if (differenceIn / differenceOut <= 0d)
                    {
                        failed = true;
                    }
                    else
                    {
                        // Near-equal ends keep the arithmetic mean, which avoids a 0/0 at a ratio
                        // of 1; otherwise, differences of 10 and 5 give 5 / ln 2 ≈ 7.21.
                        if (Math.Abs(differenceIn / differenceOut - 1d) > 0.001)
                        {
                            meanDifference = (differenceIn - differenceOut) / Math.Log(differenceIn / differenceOut);
                        }
                        // Area follows from Q = U·A·ΔT and is clamped at zero; in this branch
                        // dryHeat stays 0 and totalHeat keeps its line-105 value.
                        double area = totalHeat / meanDifference / dryConductance;
                        dryArea = Math.Max(area, 0d);
                        // The air loses exactly the fluid duty per unit air mass, and the outlet
                        // wet bulb follows from that enthalpy.
                        outletEnthalpy = inletAirEnthalpy - totalHeat / airMassFlow;
                        airOutletWetBulb = psychro.WetBulbFromEnthalpy(outletEnthalpy, airPressure);
                        psychro.DewPointOfMixture(airInletTemperature, airInletWetBulb, airPressure);
                        psychro.VaporPressure(airInletTemperature, airInletWetBulb, airPressure);
                        psychro.DewPointOfMixture(airOutletTemperature, airOutletWetBulb, airPressure);
                        psychro.VaporPressure(airOutletTemperature, airOutletWetBulb, airPressure);
                        specificHeat = psychro.HumidAirSpecificHeat(airOutletTemperature, airOutletWetBulb, airPressure);
                    }
                }
                else
                {
                    // batteria parzialmente bagnata
                    double fluidTemperatureRise = outletTemperature - fluidTemperature;
                    // Air temperature drop matching the fluid rise by energy balance.
                    double airTemperatureDrop = fluidTemperatureRise * fluidMassFlow * ResultsLANBENOR.Helpers.LiquidSpecificHeat / airMassFlow / specificHeat;
                    // The split point is placed by linear interpolation of surface temperature
                    // from the air inlet end. With inlet surface 14, outlet surface 6 and dew
                    // point 10, the fraction is 0.5, so a fluid rise from 7 to 12 splits at 12 - 5
                    // * 0.5 = 9.5.
                    double splitFluidTemperature = outletTemperature - fluidTemperatureRise * (inletSurfaceTemperature - dewPoint) / (inletSurfaceTemperature - outletSurfaceTemperature);
                    double splitAirTemperature = airInletTemperature - airTemperatureDrop * (inletSurfaceTemperature - dewPoint) / (inletSurfaceTemperature - outletSurfaceTemperature);
                    double differenceIn = airInletTemperature - outletTemperature;
                    double differenceOut = splitAirTemperature - splitFluidTemperature;
                    double meanDifference = (differenceIn + differenceOut) / 2d;
                    if (differenceIn / differenceOut <= 0d)
                    {
                        failed = true;
                    }
                    else
                    {
                        if (Math.Abs(differenceIn / differenceOut - 1d) > 0.001)
                        {
                            meanDifference = (differenceIn - differenceOut) / Math.Log(differenceIn / differenceOut);
                        }
                        // Heat of the dry part only, from the fluid outlet down to the split
                        // temperature; it is added back after the wet part is sized.
                        dryHeat = (outletTemperature - splitFluidTemperature) * fluidMassFlow * ResultsLANBENOR.Helpers.LiquidSpecificHeat;
                        double area = dryHeat / meanDifference / dryConductance;
                        dryArea = Math.Max(area, 0d);
                        double splitEnthalpy = inletAirEnthalpy - (outletTemperature - splitFluidTemperature) * ResultsLANBENOR.Helpers.LiquidSpecificHeat * fluidMassFlow / airMassFlow;
                        // The wet block then treats the remaining part as its own coil, from the
                        // split point to the fluid inlet.
                        outletTemperature = splitFluidTemperature;
                        inletAirEnthalpy = splitEnthalpy;
                        wetSurface = true;
                    }
                }

                if (!failed && wetSurface)
                {
                    // previousFrostHeat starts at 0, so the first round uses the fluid duty alone.
                    double previousFrostHeat = 0d;
                    double wetConductance = 0d;
                    while (true)
                    {
                        // Frost heat from the previous round lowers the air enthalpy drop the
                        // fluid duty has to account for.
                        outletEnthalpy = inletAirEnthalpy - (fluidMassFlow * ResultsLANBENOR.Helpers.LiquidSpecificHeat * (outletTemperature - fluidTemperature) - previousFrostHeat) / airMassFlow;
                        double meanEnthalpy = (inletAirEnthalpy + outletEnthalpy) / 2d;
                        double meanFluidTemperature = (outletTemperature + fluidTemperature) / 2d;
                        double saturationEnthalpy = psychro.SaturationEnthalpy(meanFluidTemperature, airPressure);
                        specificHeat = psychro.HumidAirSpecificHeat(meanFluidTemperature, meanFluidTemperature, airPressure);
                        // A saturated-air enthalpy at the mean fluid temperature above the mean
                        // air enthalpy leaves no driving potential for a wet surface.
                        if (saturationEnthalpy > meanEnthalpy)
                        {
                            failed = true;
                            break;
                        }
                        double surfaceTemperature = 0d;
                        wetConductance = 0d;
                        // The secant solver supplies the mean wet surface temperature and the wet
                        // conductance, and may update the air-side coefficient.
                        SolveByIterativeSecant(1, fluidMassFlow, meanFluidTemperature, offsetFactor, meanEnthalpy, airPressure, ref surfaceTemperature, ref wetConductance, ref airSideCoefficient, ref secantValue1, ref secantValue2, out errorCode, out errorMessage);
                        // This return leaves IFLAG and TH_AT_DW unset and keeps the solver's error
                        // values.
                        if (errorMessage != "")
                        {
                            return;
                        }
                        airOutletWetBulb = psychro.WetBulbFromEnthalpy(outletEnthalpy, airPressure);
                        double surfaceHumidity = psychro.HumidityRatio(surfaceTemperature, surfaceTemperature, airPressure);
                        double surfaceEnthalpy = psychro.SaturationEnthalpy(surfaceTemperature, airPressure);
                        // Humidity moves along a straight line toward the saturated surface state
                        // in proportion to the enthalpy drop. If enthalpies are 50000 in, 40000
                        // out and 30000 at the surface, half the humidity gap is removed.
                        double outletHumidity = inletHumidity - (inletAirEnthalpy - outletEnthalpy) / (inletAirEnthalpy - surfaceEnthalpy) * (inletHumidity - surfaceHumidity);
                        specificHeat = psychro.HumidAirSpecificHeat(surfaceTemperature, surfaceTemperature, airPressure);
                        airOutletTemperature = (outletEnthalpy - 2.491146e+06 * outletHumidity) / ((0.24 + 0.46 * outletHumidity) * 4186.8);
                        // An outlet temperature below the wet bulb is clamped to it, and the air
                        // is taken as saturated there.
                        if (airOutletTemperature < airOutletWetBulb)
                        {
                            airOutletTemperature = airOutletWetBulb;
                            outletHumidity = psychro.HumidityRatio(airOutletWetBulb, airOutletWetBulb, airPressure);
                            specificHeat = psychro.HumidAirSpecificHeat(airOutletWetBulb, airOutletWetBulb, airPressure);
                        }
                        // A surface above zero forms no frost, so one round is enough.
                        if (!(surfaceTemperature <= 0d))
                        {
                            break;
                        }
                        // brina sulla superficie
                        frostHeat = airMassFlow * (inletHumidity - outletHumidity) * 335000d;
                        // The frost loop stops once the frost heat changes by less than 5% between
                        // rounds, or not at all, as with a frostHeat of 0 on the first round.
                        if (frostHeat == previousFrostHeat || Math.Abs((frostHeat - previousFrostHeat) / frostHeat) < 0.05)
                        {
                            break;
                        }
                        previousFrostHeat = frostHeat;
                    }

                    if (!failed)
                    {
                        // Log-mean enthalpy difference, pairing air inlet with the fluid outlet
                        // and air outlet with the fluid inlet, using saturated-air enthalpy at
                        // each fluid temperature.
                        double fluidEnthalpy = psychro.SaturationEnthalpy(fluidTemperature, airPressure);
                        double outletFluidEnthalpy = psychro.SaturationEnthalpy(outletTemperature, airPressure);
                        specificHeat = psychro.HumidAirSpecificHeat(outletTemperature, outletTemperature, airPressure);
                        double enthalpyDifferenceIn = inletAirEnthalpy - outletFluidEnthalpy;
                        double enthalpyDifferenceOut = outletEnthalpy - fluidEnthalpy;
                        double meanEnthalpyDifference = (enthalpyDifferenceIn + enthalpyDifferenceOut) / 2d;
                        if (enthalpyDifferenceIn / enthalpyDifferenceOut <= 0d)
                        {
                            failed = true;
                        }
                        else
                        {
                            if (Math.Abs(enthalpyDifferenceIn / enthalpyDifferenceOut - 1d) > 0.001)
                            {
                                meanEnthalpyDifference = (enthalpyDifferenceIn - enthalpyDifferenceOut) / Math.Log(enthalpyDifferenceIn / enthalpyDifferenceOut);
                            }
                            // Duty is recomputed over the wet part only, because outletTemperature
                            // holds the split temperature when the dry part was split off.
                            totalHeat = (outletTemperature - fluidTemperature) * ResultsLANBENOR.Helpers.LiquidSpecificHeat * fluidMassFlow;
                            double area = totalHeat / meanEnthalpyDifference / wetConductance;
                            wetArea = Math.Max(area, 0d);
                            // The dry part's heat is added back to give the segment total; it is 0
                            // when the surface is fully wet.
                            totalHeat = totalHeat + dryHeat;
                            psychro.DewPointOfMixture(airInletTemperature, airInletWetBulb, airPressure);
                            psychro.VaporPressure(airInletTemperature, airInletWetBulb, airPressure);
                            psychro.DewPointOfMixture(airOutletTemperature, airOutletWetBulb, airPressure);
                            psychro.VaporPressure(airOutletTemperature, airOutletWetBulb, airPressure);
                            specificHeat = psychro.HumidAirSpecificHeat(airOutletTemperature, airOutletWetBulb, airPressure);
                        }
                    }
                }

                // Any failed branch sets IFLAG to 2, records the current air outlet temperature,
                // and returns message 1723 without a pressure-drop update.
                if (failed)
                {
                    ResultsLANBENOR.IFLAG = 2d;
                    ResultsLANBENOR.TH_AT_DW = airOutletTemperature;
                    errorMessage = StringTable.GetText(1723);
                    return;
                }

                // NaN areas are zeroed so that the summed area passed to the pressure-drop call
                // stays a number.
                if (double.IsNaN(dryArea))
                {
                    dryArea = 0d;
                }
                if (double.IsNaN(pressureDrop))
                {
                    pressureDrop = 0d;
                }
                double totalArea = dryArea + wetArea;
                // Pressure drop depends on the total sized area, which ties the fluid temperature
                // to this pass's heat-transfer result.
                ResultsLANBENOR.Helpers.ComputeSuperheatedGasHtc(fluidMassFlow, totalArea, fluidTemperature, flowLength, out pressureDrop, out pressureDropDetail);
                propertyMode = 1;
                // fluidPressure is not changed inside the loop, so each pass adds its drop to the
                // pressure found from the original inlet temperature.
                pressure = fluidPressure + pressureDrop;
                kelvinTemperature = 0d;
                ResultsLANBENOR.Helpers.InterpolateRefrigerantState(propertyMode, ref kelvinTemperature, ref pressure, ref propertyAux1, ref propertyAux2, out errorCode, out errorMessage);
                // The lookup result is converted back with the same absoluteZero offset used at
                // the start, then shifted by LatentHeat scaled by offsetFactor.
                double newFluidTemperature = kelvinTemperature + ResultsLANBENOR.absoluteZero + offsetFactor * ResultsLANBENOR.Helpers.LatentHeat;
                // A shift of more than 0.1 starts a new pass with this temperature; a smaller one
                // ends the loop.
                if (Math.Abs(fluidTemperature - newFluidTemperature) > 0.1)
                {
                    fluidTemperature = newFluidTemperature;
                    continue;
                }
                fluidTemperature = newFluidTemperature;
                // TH_AT_DW receives the air outlet temperature of the converged pass.
                ResultsLANBENOR.TH_AT_DW = airOutletTemperature;
                return;
            }
        }
    }
}
