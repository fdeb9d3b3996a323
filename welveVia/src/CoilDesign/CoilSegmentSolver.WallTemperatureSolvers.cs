/*
 * Two root finders solve a heat balance for one tube surface temperature. Each one repeatedly
 * evaluates a heat rate on one side of the wall and a rate from a heat transfer coefficient on the
 * other, until the two agree within 1%. SolveByFalsePosition works on temperatures, using a secant
 * update clamped between the wall guess and the first tubes' bulk temperature, and returns a
 * combined coefficient built from series resistances. SolveByIterativeSecant works on
 * psychrometric enthalpies and starts either from a blend or from the surface temperature stored
 * in lastGuess by its previous converged call; it switches to bisection once a sign change appears
 * after ten iterations, and returns an overall coefficient and an outer film temperature. Both
 * read geometry and resistance values from welveVia.ResultsLANBENOR and leave the loop only on
 * convergence or on a non-finite residual.
 */
using System;
namespace CoilDesign
{

	internal partial class CoilSegmentSolver
    { 
/// <summary>
/// Iterative algorithm to obtain tube wall temperature distributions based on heat balance
/// </summary>
/// <param name="tubeNumber">Tube number</param>
/// <param name="location">Location along coil length</param>
/// <param name="wallTemperatureGuess">Guess value of tube wall temperature</param>
/// <param name="heatFlux">Heat flux</param>
/// <param name="firstTubesBulkTemperature">Bulk temperature of first tubes</param>
/// <param name="fluidDensity">Fluid density</param>
/// <param name="innerCoefficient">Inner heat transfer coefficient</param>
/// <param name="fluidVelocity">Fluid velocity</param>
/// <param name="massFlux">Mass flux</param>
/// <param name="outerCoefficient">Outer heat transfer coefficient</param>
/// <param name="lastTubesBulkTemperature">Bulk temperature of last tubes</param>
/// <param name="iterations">Number of iterations used</param>
/// <param name="message">Message to display</param>
        private void SolveByFalsePosition(int tubeNumber, double location, double wallTemperatureGuess, double heatFlux,
                double firstTubesBulkTemperature, double fluidDensity, ref double innerCoefficient,
                ref double fluidVelocity, double massFlux, ref double outerCoefficient,
                double lastTubesBulkTemperature, out int iterations, out string message)
        {
            // The search starts halfway between the wall guess and the first tubes' bulk
            // temperature; for example, a guess of 10 and a bulk of 30 give 20. Later clamps keep
            // trials inside this same interval.
            double wallTemperature = wallTemperatureGuess + (firstTubesBulkTemperature - wallTemperatureGuess) * 0.5;
            int iteration = 0;
            // olderTemperature and previousResidual hold the trial before the latest one and its
            // residual, while lastTemperature holds the latest trial, whose residual is computed
            // on the next pass.
            double olderTemperature = 0d;
            double previousResidual = 0d;
            double lastTemperature = 0d;
            while (true)
            {
                iteration += 1;
                double flowCoefficient = default(double);
                double surfaceEfficiency;
                // For GEOM 5 or 6 the flow coefficient is not computed and the whole surface
                // counts at unit efficiency.
                if (welveVia.ResultsLANBENOR.GEOM == 5 || welveVia.ResultsLANBENOR.GEOM == 6)
                {
                    surfaceEfficiency = 1.0;
                }
                else
                {
                    CoilCorrelations correlations = new CoilCorrelations();
                    correlations.ComputeFlowCoefficient(massFlux, out flowCoefficient);
                    // Only the RA2 share of RA1 is derated by the coefficient; for example,
                    // RA2/RA1 = 0.9 and a coefficient of 0.7 give 1 − 0.9 × 0.3 = 0.73.
                    surfaceEfficiency = 1.0 - welveVia.ResultsLANBENOR.RA2 / welveVia.ResultsLANBENOR.RA1 * (1.0 - flowCoefficient);
                }
                // The heat is driven by the gap from the first tubes' bulk temperature down to the
                // trial wall temperature, so it is positive while the trial is below the bulk.
                double outerHeat = (firstTubesBulkTemperature - wallTemperature) * surfaceEfficiency * welveVia.ResultsLANBENOR.RA1 * massFlux;
                double temperatureDifference = wallTemperature - wallTemperatureGuess;
                double heatLoad = outerHeat;
                // The coefficient is recomputed on each pass from the current temperature
                // difference and heat load, so innerHeat is not linear in wallTemperature;
                // iterations and message are set only by this call.
                welveVia.ResultsLANBENOR.Helpers.ComputeEvaporationHtc(
                    tubeNumber, location, wallTemperatureGuess, temperatureDifference,
                    heatFlux, heatLoad, fluidVelocity, welveVia.ResultsLANBENOR.IMIX, true,
                    out outerCoefficient, out iterations, out message);
                double innerHeat = outerCoefficient * (wallTemperature - wallTemperatureGuess);

                // A positive residual means the outer side delivers more than the coefficient side
                // takes, and the first step then moves the trial up.
                double residual = outerHeat - innerHeat;
                // A non-finite residual stops the search with a string table message, and the ref
                // coefficients keep whatever this pass wrote.
                if (double.IsInfinity(residual) || double.IsNaN(residual))
                {
                    message = StringTable.GetString(1734);
                    return;
                }
                // The mismatch is taken relative to the mean of the two heats: outer 100 and inner
                // 99.5 give 0.5/99.75 ≈ 0.005, which converges, while 100 and 99 give about
                // 0.01005, which does not.
                if (Math.Abs(residual / (innerHeat + outerHeat) * 2.0) < 0.01)
                {
                    // This is the inverse of a sum of series resistances: the reciprocal
                    // coefficient, TH_TUB_FF, two logarithmic terms of the cylindrical shell form
                    // scaled to TDI (TDI to TDE, then TDE to TDE + DM_SPV), TH_FIN_FF per RA1, and
                    // an outer term from RA1, massFlux and surface efficiency.
                    innerCoefficient = 1.0 / (1.0 / outerCoefficient + welveVia.ResultsLANBENOR.TH_TUB_FF + welveVia.ResultsLANBENOR.TDI * Math.Log(
                            welveVia.ResultsLANBENOR.TDE / welveVia.ResultsLANBENOR.TDI) / (2.0 * welveVia.ResultsLANBENOR.TH_TCON) + welveVia.ResultsLANBENOR.TDI * Math.Log(
                            (welveVia.ResultsLANBENOR.TDE + welveVia.ResultsLANBENOR.DM_SPV) / welveVia.ResultsLANBENOR.TDE) / (2.0 * welveVia.ResultsLANBENOR.TH_VCON) + welveVia.ResultsLANBENOR.TH_FIN_FF / welveVia.ResultsLANBENOR.RA1 + 1.0 / (
                            welveVia.ResultsLANBENOR.RA1 * massFlux * surfaceEfficiency));
                    return;
                }
                // With only one point there is no secant yet, so the first move is a fixed 0.5
                // step in the direction of the residual's sign.
                if (iteration == 1)
                {
                    lastTemperature = wallTemperature;
                    if (residual > 0.0)
                    {
                        wallTemperature += 0.5;
                    }
                    else
                    {
                        wallTemperature -= 0.5;
                    }
                    // A step that lands below the guess or above the bulk temperature is replaced
                    // by the midpoint between the previous trial and that limit.
                    if (wallTemperatureGuess - wallTemperature > 0.0)
                    {
                        wallTemperature = (lastTemperature + wallTemperatureGuess) / 2.0;
                    }
                    if (wallTemperature - firstTubesBulkTemperature > 0.0)
                    {
                        wallTemperature = (lastTemperature + firstTubesBulkTemperature) / 2.0;
                    }
                }
                else
                {
                    // At this point wallTemperature equals lastTemperature, whose residual is the
                    // current one, and previousResidual belongs to olderTemperature, so this is
                    // the root of the line through the last two points.
                    wallTemperature = olderTemperature - previousResidual / (residual - previousResidual) * (lastTemperature - olderTemperature);
                    // These clamps average with olderTemperature, whereas the first-step clamps
                    // average with lastTemperature.
                    if (wallTemperatureGuess - wallTemperature > 0.0)
                    {
                        wallTemperature = (olderTemperature + wallTemperatureGuess) / 2.0;
                    }
                    if (wallTemperature - firstTubesBulkTemperature > 0.0)
                    {
                        wallTemperature = (olderTemperature + firstTubesBulkTemperature) / 2.0;
                    }
                }
                // The history shifts so that the next secant uses this pass's trial and residual.
                olderTemperature = lastTemperature;
                lastTemperature = wallTemperature;
                previousResidual = residual;
            }
        }
/// <summary>
/// Iterative algorithm to obtain tube wall temperature distributions based on heat balance
/// </summary>
/// <param name="tubeNumber">Tube number</param>
/// <param name="location">Location along coil length</param>
/// <param name="wallTemperatureGuess">Guess value of tube wall temperature</param>
/// <param name="heatFlux">Heat flux</param>
/// <param name="processBulkTemperature">Process bulk temperature</param>
/// <param name="fluidDensity">Fluid density</param>
/// <param name="outerFilmTemperature">Outer film temperature which is used to compute fluid properties</param>
/// <param name="overallCoefficient">Overall heat transfer coefficient</param>
/// <param name="massFlux">Mass flux</param>
/// <param name="outerCoefficient">Outer heat transfer coefficient</param>
/// <param name="fluidVelocity">Fluid velocity</param>
/// <param name="iterations">Iterations</param>
/// <param name="message">Message</param>
        private void SolveByIterativeSecant(int tubeNumber, double location, double wallTemperatureGuess, double heatFlux,
                double processBulkTemperature, double fluidDensity, ref double outerFilmTemperature,
                ref double overallCoefficient, ref double massFlux, ref double outerCoefficient, ref double fluidVelocity,
                  out int iterations, out string message)
        {
            PsychrometricCoil psychrometrics = new PsychrometricCoil();
            double wallEnthalpy = psychrometrics.SaturationEnthalpy(
                wallTemperatureGuess, fluidDensity);
            // The start lies 80% of the way from the wall's saturation enthalpy toward
            // processBulkTemperature, which this method uses as an enthalpy throughout; for
            // example, 40 and 60 give 56 before conversion to a temperature.
            double enthalpy = wallEnthalpy + (processBulkTemperature - wallEnthalpy) * 0.8;
            double surfaceTemperature = psychrometrics.WetBulbFromEnthalpy(
                enthalpy, fluidDensity);
            // When autoSizeEnabled is false, the start is the surface temperature saved in
            // lastGuess by the last converged call; clearing the flag makes later calls reuse
            // lastGuess until the flag is set again.
            if (!autoSizeEnabled)
            {
                surfaceTemperature = lastGuess;
            }
            autoSizeEnabled = false;
            // Secant steps are kept between the wall guess and the temperature matching
            // processBulkTemperature.
            double upperBound = psychrometrics.WetBulbFromEnthalpy(
                processBulkTemperature, fluidDensity);
            double lowerBound = wallTemperatureGuess;
            // This flag becomes 1.0 once bisection starts and is never reset within the call.
            double bisectionMode = 0d;
            int iteration = 0;
            double previousResidual = 0d;
            double lastTemperature = 0d;
            double olderTemperature = 0d;
            double highBound = 0d;
            double lowBound = 0d;
            iterations = 0;
            message = "";
            CoilCorrelations correlations = new CoilCorrelations();
            while (true)
            {
                iteration += 1;
                enthalpy = psychrometrics.SaturationEnthalpy(surfaceTemperature, fluidDensity);
                double specificHeat = psychrometrics.HumidAirSpecificHeat(surfaceTemperature, surfaceTemperature, fluidDensity);
                // The RA2 share is driven by the enthalpy gap from processBulkTemperature to
                // saturation at the trial surface, scaled by massFlux over specific heat.
                double finHeat = welveVia.ResultsLANBENOR.RA2 * massFlux / specificHeat * (processBulkTemperature - enthalpy);
                double wetParameter = massFlux * psychrometrics.SaturationSlope(surfaceTemperature) / specificHeat;
                double finEfficiency = 0d;
                double meanSurfaceTemperature = 0d;
                double meanSurfaceEnthalpy = 0d;
                if (welveVia.ResultsLANBENOR.GEOM == 5 || welveVia.ResultsLANBENOR.GEOM == 6)
                {
                    finEfficiency = 1.0;
                    meanSurfaceTemperature = surfaceTemperature;
                    meanSurfaceEnthalpy = enthalpy;
                }
                else
                {
                    // The efficiency comes from wetParameter and is then scaled by K_ETAW.
                    correlations.ComputeFlowCoefficient(wetParameter, out finEfficiency);
                    finEfficiency *= welveVia.ResultsLANBENOR.K_ETAW;
                    // Because finHeat carries the same factor, this reduces to bulk − (bulk −
                    // enthalpy)/efficiency; for example, 60, 40 and 0.8 give 60 − 20/0.8 = 35.
                    meanSurfaceEnthalpy = processBulkTemperature - finHeat / (finEfficiency * welveVia.ResultsLANBENOR.RA2 * massFlux / specificHeat);
                    meanSurfaceTemperature = psychrometrics.WetBulbFromEnthalpy(meanSurfaceEnthalpy, fluidDensity);
                }
                // The unfinned area (RA1 − RA2) is added with its own driving force. On the GEOM
                // 5/6 path, meanSurfaceEnthalpy is the saturation enthalpy at the surface.
                double airHeat = finHeat + (welveVia.ResultsLANBENOR.RA1 - welveVia.ResultsLANBENOR.RA2) * massFlux / specificHeat * (processBulkTemperature - meanSurfaceEnthalpy);

                double insideCoefficient;
                double insideHeat;
                double residual;
                // heatFlux values up to 0.99 use the evaporation correlation, while larger values
                // use the single-phase gas correlation, which takes no heat load.
                if (heatFlux <= 0.99)
                {
                    double temperatureDifference;
                    temperatureDifference = meanSurfaceTemperature - wallTemperatureGuess;
                    double heatLoad;
                    heatLoad = airHeat;
                    // Non-positive inputs are replaced by 0.1 and 10 before the evaporation
                    // correlation is called.
                    if (temperatureDifference <= 0.0)
                    {
                        temperatureDifference = 0.1;
                    }
                    if (heatLoad <= 0.0)
                    {
                        heatLoad = 10.0;
                    }
                    welveVia.ResultsLANBENOR.Helpers.ComputeEvaporationHtc(
                        tubeNumber, location, wallTemperatureGuess, temperatureDifference,
                        heatFlux, heatLoad, fluidVelocity, welveVia.ResultsLANBENOR.IMIX, false,
                        out outerCoefficient, out iterations, out message);
                    // Only in this branch do iterations and message come from the correlation; in
                    // the other branch they stay 0 and "".
                    insideCoefficient = outerCoefficient;
                }
                else
                {
                    double singlePhaseCoefficient;
                    welveVia.ResultsLANBENOR.Helpers.ComputeSinglePhaseGasHtc(
                        location, wallTemperatureGuess, out singlePhaseCoefficient);
                    insideCoefficient = singlePhaseCoefficient;
                }
                insideHeat = insideCoefficient * (meanSurfaceTemperature - wallTemperatureGuess);
                residual = airHeat - insideHeat;
                if (double.IsInfinity(residual) || double.IsNaN(residual))
                {
                    message = StringTable.GetString(1745);
                    return;
                }
                // This is the same 1% test, relative to the mean of the two heats, as in the
                // false-position solver.
                if (Math.Abs(residual / (insideHeat + airHeat) * 2.0) < 0.01)
                {
                    // The tube-side resistances are moved onto an enthalpy basis by the slope
                    // between surface and wall enthalpies, and specificHeat times the surface
                    // resistance plus TH_FIN_FF is added.
                    overallCoefficient =
                        1.0 / ((meanSurfaceEnthalpy - wallEnthalpy) / (meanSurfaceTemperature - wallTemperatureGuess) * (1.0 / insideCoefficient + welveVia.ResultsLANBENOR.TH_TUB_FF
                        + welveVia.ResultsLANBENOR.TDI * Math.Log(welveVia.ResultsLANBENOR.TDE / welveVia.ResultsLANBENOR.TDI) / (
                        2.0 * welveVia.ResultsLANBENOR.TH_TCON) + welveVia.ResultsLANBENOR.TDI * Math.Log((welveVia.ResultsLANBENOR.TDE + welveVia.ResultsLANBENOR.DM_SPV) / welveVia.ResultsLANBENOR.TDE) / (2.0 * welveVia.ResultsLANBENOR.TH_VCON))
                        + specificHeat * (1.0 / (massFlux * (welveVia.ResultsLANBENOR.RA2 * finEfficiency +
                        welveVia.ResultsLANBENOR.RA1 - welveVia.ResultsLANBENOR.RA2)) + welveVia.ResultsLANBENOR.TH_FIN_FF));
                    // The film enthalpy sits below processBulkTemperature by the mean of the two
                    // heats spread over RA1; the converged trial is kept in lastGuess as the start
                    // for the next call.
                    double filmEnthalpy = processBulkTemperature - (airHeat + insideHeat) * 0.5 * specificHeat / massFlux / welveVia.ResultsLANBENOR.RA1;
                    outerFilmTemperature = psychrometrics.WetBulbFromEnthalpy(filmEnthalpy, fluidDensity);
                    lastGuess = surfaceTemperature;
                    return;
                }
                // Bisection begins only after ten iterations and only when the residual changed
                // sign between the last two trials, so those two trials straddle the sign change.
                if (bisectionMode != 1.0)
                {
                    if (iteration != 1 && iteration > 10 && residual / previousResidual < 0.0)
                    {
                        bisectionMode = 1.0;
                        // highBound is the end with a positive residual, not necessarily the
                        // higher temperature; here surfaceTemperature equals lastTemperature,
                        // whose residual is the current one.
                        if (residual > 0.0)
                        {
                            highBound = lastTemperature;
                            lowBound = olderTemperature;
                        }
                        else
                        {
                            lowBound = lastTemperature;
                            highBound = olderTemperature;
                        }
                        surfaceTemperature = (highBound + lowBound) / 2.0;
                        // The continue skips the history update below, which bisection does not
                        // use.
                        continue;
                    }
                }
                else
                {
                    // Each bisection pass replaces the bound whose residual sign matches, halving
                    // the bracket.
                    if (residual > 0.0)
                    {
                        highBound = surfaceTemperature;
                    }
                    if (residual < 0.0)
                    {
                        lowBound = surfaceTemperature;
                    }
                    surfaceTemperature = (highBound + lowBound) / 2.0;
                    continue;
                }
                // The first step is a fixed 0.5 and, unlike later steps, is not checked against
                // the bounds.
                if (iteration == 1)
                {
                    lastTemperature = surfaceTemperature;
                    if (residual > 0.0)
                    {
                        surfaceTemperature += 0.5;
                    }
                    else
                    {
                        surfaceTemperature -= 0.5;
                    }
                }
                else
                {
                    surfaceTemperature = olderTemperature - previousResidual / (residual - previousResidual) * (lastTemperature - olderTemperature);
                    // For an out-of-range step, if the last two residuals differ in sign the code
                    // bisects between them; otherwise it moves halfway from the last trial toward
                    // the limit on the residual's side.
                    if (surfaceTemperature > upperBound || surfaceTemperature < lowerBound)
                    {
                        if (residual / previousResidual < 0.0)
                        {
                            surfaceTemperature = (lastTemperature + olderTemperature) / 2.0;
                        }
                        else if (residual > 0.0)
                        {
                            surfaceTemperature = (upperBound + lastTemperature) / 2.0;
                        }
                        else if (residual < 0.0)
                        {
                            surfaceTemperature = (lowerBound + lastTemperature) / 2.0;
                        }
                    }
                }
                // The history shifts so that the next secant uses this pass's trial and residual.
                olderTemperature = lastTemperature;
                lastTemperature = surfaceTemperature;
                previousResidual = residual;
            }
        }
    }
}
