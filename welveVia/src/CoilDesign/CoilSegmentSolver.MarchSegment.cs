/*
 * Sizes one coil segment where refrigerant goes from a given inlet to a given outlet enthalpy
 * while cooling air. It returns the dry and wet areas, the heat and latent loads, the air outlet
 * state and the refrigerant outlet pressure, temperature and quality. An outer loop guesses the
 * outlet pressure and reads saturation data through ResultsLANBENOR.Helpers. It takes coefficients
 * from SolveByFalsePosition for dry surface and SolveByIterativeSecant for wet surface, splitting
 * the segment at the dew point when only part is wet. The area found gives a pressure drop, hence
 * a new outlet pressure, and the loop repeats until the outlet temperature settles within 0.1;
 * most failure paths set ResultsLANBENOR.IFLAG to 2.
 */
using System;
using welveVia;

namespace CoilDesign
{
	internal partial class CoilSegmentSolver
	{
		/// <summary>
		/// Success is a plain return with the outputs filled; a return after a solver error message
		/// leaves IFLAG untouched, while every other failure sets IFLAG to 2.
		/// </summary>
		internal void MarchSegment(double pressureDropMode, int circuitIndex, double refrigerantOutletEnthalpy, double refrigerantInletEnthalpy, double refrigerantInletTemperature, double refrigerantInletPressure, double airInletDryBulb, double airInletWetBulb, ref double airOutletDryBulb, ref double airOutletWetBulb, double refrigerantMassFlow, double airMassFlow, ref double wetArea, ref double dryArea, ref double heatLoad, ref double latentLoad, double atmosphericPressure, double reserved1, double reserved2, double reserved3, double reserved4, double reserved5, double reserved6, double reserved7, double tubeDiameter, ref double airFlowFactor, ref double refrigerantSideCoefficient, ref double airSideCoefficient, ref double refrigerantOutletTemperature, ref double pressureDrop, ref double pressureDropDetail, double solverTolerance, ref double refrigerantOutletPressure, ref double refrigerantOutletQuality, ref double dryLogMeanTemperatureDifference, ref double wetLogMeanEnthalpyDifference, out int errorCode, out string errorMessage)
		{
			// The freon record is read only by the first outlet-pressure guess in mode 1.
			XML_T_FREON freon = XML_T_FREON_REFRIG.GetInstance().FindFreon(ResultsLANBENOR.NAMGAS);
			// A first guess of the outlet pressure, refined later from the computed pressure drop.
			// For example, with N = 4 and TH_DPF_SH + TH_DPF_EV = 8000, the second branch takes
			// 2000 off the inlet pressure.
			if (pressureDropMode == 1.0)
			{
				refrigerantOutletPressure = refrigerantInletPressure - freon.DPR_OK * 1000.0 / ResultsLANBENOR.N / 4.0;
			}
			else
			{
				refrigerantOutletPressure = refrigerantInletPressure - (ResultsLANBENOR.TH_DPF_SH + ResultsLANBENOR.TH_DPF_EV) / ResultsLANBENOR.N;
			}
			double averagePressure = (refrigerantInletPressure + refrigerantOutletPressure) / 2.0;
			// Computed once before the loop; the dry branch uses it as is, while the wet branch
			// overwrites it.
			heatLoad = refrigerantMassFlow * (refrigerantOutletEnthalpy - refrigerantInletEnthalpy);
			PsychrometricCoil psychrometrics = new PsychrometricCoil();
			// Air inlet enthalpy is the saturation enthalpy at the inlet wet bulb; the outlet
			// enthalpy follows by taking the refrigerant heat per unit of air mass flow from it.
			double airInletEnthalpy = psychrometrics.SaturationEnthalpy(airInletWetBulb, atmosphericPressure);
			double airOutletEnthalpy = airInletEnthalpy - heatLoad / airMassFlow;
			int iteration = 0;
			double dryCoefficient = 0.0;
			double surfaceTemperature = 0.0;
			double wetCoefficient = 0.0;
			// Kept apart because the partial-wet split overwrites refrigerantInletEnthalpy and
			// refrigerantInletTemperature with split-point values, and each pass must restart from
			// the true inlet.
			double inletEnthalpy = refrigerantInletEnthalpy;
			double inletTemperature = refrigerantInletTemperature;
			while (true)
			{
				iteration++;
				refrigerantInletEnthalpy = inletEnthalpy;
				refrigerantInletTemperature = inletTemperature;
				int propertyMode = 1;
				double saturationTemperature = 0.0;
				double propertyPressure = refrigerantInletPressure;
				double extraProperty1 = 0.0;
				double extraProperty2 = 0.0;
				// Mode 1 at the fixed inlet pressure; the Helpers fields read next hold that
				// state, so quality is (h - LowerTemperature) / (VaporEnthalpy -
				// LowerTemperature).
				ResultsLANBENOR.Helpers.InterpolateRefrigerantState(propertyMode, ref saturationTemperature, ref propertyPressure, ref extraProperty1, ref extraProperty2, out errorCode, out errorMessage);
				double inletQuality = (inletEnthalpy - ResultsLANBENOR.Helpers.LowerTemperature) / (ResultsLANBENOR.Helpers.VaporEnthalpy - ResultsLANBENOR.Helpers.LowerTemperature);
				saturationTemperature = 0.0;
				propertyPressure = refrigerantOutletPressure;
				// Reinterpolated at the current outlet-pressure guess, so each pass starts from
				// the outlet temperature implied by the latest pressure.
				ResultsLANBENOR.Helpers.InterpolateRefrigerantState(propertyMode, ref saturationTemperature, ref propertyPressure, ref extraProperty1, ref extraProperty2, out errorCode, out errorMessage);
				refrigerantOutletQuality = (refrigerantOutletEnthalpy - ResultsLANBENOR.Helpers.LowerTemperature) / (ResultsLANBENOR.Helpers.VaporEnthalpy - ResultsLANBENOR.Helpers.LowerTemperature);
				refrigerantOutletTemperature = saturationTemperature + ResultsLANBENOR.Helpers.LatentHeat * refrigerantOutletQuality + ResultsLANBENOR.absoluteZero;
				// Areas and loads are cleared so a pass that skips the split or dry branch leaves
				// no values from the pass before.
				dryArea = 0.0;
				wetArea = 0.0;
				latentLoad = 0.0;
				double partialHeatLoad = 0.0;
				// A rough air outlet from a fixed 0.24 × 4186 product, kept at least 0.1 above the
				// refrigerant outlet temperature.
				airOutletDryBulb = airInletDryBulb - refrigerantMassFlow * (refrigerantOutletEnthalpy - inletEnthalpy) / (airMassFlow * 0.24 * 4186.0);
				airOutletDryBulb = Math.Max(airOutletDryBulb, refrigerantOutletTemperature + 0.1);
				double averageAirTemperature = (airInletDryBulb + airOutletDryBulb) / 2.0;
				double averageEnthalpy = (refrigerantOutletEnthalpy + inletEnthalpy) / 2.0;
				double averageRefrigerantTemperature = (refrigerantOutletTemperature + inletTemperature) / 2.0;
				// Refrigerant warmer than air on average means no cooling; the break leads to
				// IFLAG 2.
				if (averageRefrigerantTemperature > averageAirTemperature)
				{
					break;
				}
				propertyMode = 1;
				saturationTemperature = 0.0;
				// averagePressure starts from the first guess and is updated after each
				// pressure-drop pass.
				propertyPressure = averagePressure;
				ResultsLANBENOR.Helpers.InterpolateRefrigerantState(propertyMode, ref saturationTemperature, ref propertyPressure, ref extraProperty1, ref extraProperty2, out errorCode, out errorMessage);
				double averageQuality = (averageEnthalpy - ResultsLANBENOR.Helpers.LowerTemperature) / (ResultsLANBENOR.Helpers.VaporEnthalpy - ResultsLANBENOR.Helpers.LowerTemperature);
				// Capped so a superheated average enthalpy does not give a quality above 1 to the
				// coefficient solver.
				if (averageQuality > 1.0)
				{
					averageQuality = 1.0;
				}
				double dewPoint = psychrometrics.DewPointOfMixture(airInletDryBulb, airInletWetBulb, atmosphericPressure);
				// The humidity ratio is capped at ResultsLANBENOR.TH_EAU_ABS.
				double inletHumidityRatio = Math.Min(ResultsLANBENOR.TH_EAU_ABS, psychrometrics.HumidityRatio(airInletDryBulb, airInletWetBulb, atmosphericPressure));
				double airSpecificHeat = psychrometrics.HumidAirSpecificHeat(airInletDryBulb, airInletWetBulb, atmosphericPressure);
				double segmentAirInletEnthalpy = airInletEnthalpy;
				// Updates dryCoefficient, airSideCoefficient and refrigerantSideCoefficient for
				// the whole-segment averages.
				SolveByFalsePosition(circuitIndex, refrigerantMassFlow, averageRefrigerantTemperature, averageQuality, averageAirTemperature, atmosphericPressure, ref dryCoefficient, ref airSideCoefficient, airFlowFactor, ref refrigerantSideCoefficient, solverTolerance, out errorCode, out errorMessage);
				if (errorMessage == StringTable.Get(1278))
				{
					return;
				}
				// Surface temperature at each end lies between air and refrigerant, moved toward
				// the refrigerant by the fraction dryCoefficient / airFlowFactor / RA1.
				double surfaceTemperatureIn = airInletDryBulb - (airInletDryBulb - refrigerantInletTemperature) * dryCoefficient / airFlowFactor / ResultsLANBENOR.RA1;
				double surfaceTemperatureOut = airOutletDryBulb - (airOutletDryBulb - refrigerantOutletTemperature) * dryCoefficient / airFlowFactor / ResultsLANBENOR.RA1;
				if (airOutletDryBulb <= refrigerantOutletTemperature)
				{
					ResultsLANBENOR.IFLAG = 2.0;
					return;
				}
				bool fullyWet = surfaceTemperatureIn <= dewPoint && surfaceTemperatureOut <= dewPoint;
				bool fullyDry = surfaceTemperatureIn > dewPoint && surfaceTemperatureOut > dewPoint;
				// Here one end is above the dew point and the other at or below it, so the two
				// surface temperatures differ and the split fraction below has a nonzero divisor.
				if (!fullyWet && !fullyDry)
				{
					double refrigerantTemperatureRise = refrigerantOutletTemperature - inletTemperature;
					double airTemperatureDrop = (refrigerantOutletEnthalpy - inletEnthalpy) * refrigerantMassFlow / airMassFlow / airSpecificHeat;
					// The split point is placed by linear interpolation of surface temperature:
					// with 14 at inlet, 6 at outlet and dew point 10, the fraction is (14 - 10) /
					// (14 - 6) = 0.5, halfway in enthalpy, temperature and air temperature.
					double splitEnthalpy = inletEnthalpy + (refrigerantOutletEnthalpy - inletEnthalpy) * (surfaceTemperatureIn - dewPoint) / (surfaceTemperatureIn - surfaceTemperatureOut);
					double splitTemperature = inletTemperature + refrigerantTemperatureRise * (surfaceTemperatureIn - dewPoint) / (surfaceTemperatureIn - surfaceTemperatureOut);
					double splitAirTemperature = airInletDryBulb - airTemperatureDrop * (surfaceTemperatureIn - dewPoint) / (surfaceTemperatureIn - surfaceTemperatureOut);
					averageEnthalpy = (inletEnthalpy + splitEnthalpy) / 2.0;
					averageRefrigerantTemperature = (inletTemperature + splitTemperature) / 2.0;
					averageQuality = (averageEnthalpy - ResultsLANBENOR.Helpers.LowerTemperature) / (ResultsLANBENOR.Helpers.VaporEnthalpy - ResultsLANBENOR.Helpers.LowerTemperature);
					averageAirTemperature = (airInletDryBulb + splitAirTemperature) / 2.0;
					if (averageAirTemperature < averageRefrigerantTemperature)
					{
						break;
					}
					// Coefficients are solved again for the dry part only, using its own averages.
					SolveByFalsePosition(circuitIndex, refrigerantMassFlow, averageRefrigerantTemperature, averageQuality, averageAirTemperature, atmosphericPressure, ref dryCoefficient, ref airSideCoefficient, airFlowFactor, ref refrigerantSideCoefficient, solverTolerance, out errorCode, out errorMessage);
					double splitDifferenceIn = airInletDryBulb - inletTemperature;
					double splitDifferenceOut = splitAirTemperature - splitTemperature;
					dryLogMeanTemperatureDifference = (splitDifferenceIn + splitDifferenceOut) / 2.0;
					// A zero or negative ratio means the end differences have opposite signs and
					// the logarithm has no value, so the pass gives up.
					if (splitDifferenceIn / splitDifferenceOut <= 0.0)
					{
						break;
					}
					// Near-equal ends keep the arithmetic mean, which avoids 0/0 in the log form;
					// with 10 and 5 the log mean is 5 / ln 2 ≈ 7.21 against a mean of 7.5.
					if (Math.Abs(splitDifferenceIn / splitDifferenceOut - 1.0) > 0.001)
					{
						dryLogMeanTemperatureDifference = (splitDifferenceIn - splitDifferenceOut) / Math.Log(splitDifferenceIn / splitDifferenceOut);
					}
					partialHeatLoad = (splitEnthalpy - inletEnthalpy) * refrigerantMassFlow;
					double splitRequiredArea = partialHeatLoad / dryLogMeanTemperatureDifference / dryCoefficient;
					dryArea = Math.Max(splitRequiredArea, 0.0);
					// The split point becomes the new inlet of the segment, so the wet branch
					// below covers only the remainder; fullyDry stays false, so that branch is
					// taken.
					double splitAirEnthalpy = segmentAirInletEnthalpy - partialHeatLoad / airMassFlow;
					refrigerantInletEnthalpy = splitEnthalpy;
					refrigerantInletTemperature = splitTemperature;
					segmentAirInletEnthalpy = splitAirEnthalpy;
					fullyWet = true;
				}
				if (fullyDry)
				{
					// Recomputed with the humid-air specific heat instead of the fixed product
					// used earlier.
					airOutletDryBulb = airInletDryBulb - heatLoad / (airMassFlow * airSpecificHeat);
					double temperatureDifferenceIn = airInletDryBulb - refrigerantInletTemperature;
					double temperatureDifferenceOut = airOutletDryBulb - refrigerantOutletTemperature;
					dryLogMeanTemperatureDifference = (temperatureDifferenceIn + temperatureDifferenceOut) / 2.0;
					if (temperatureDifferenceIn / temperatureDifferenceOut <= 0.0)
					{
						break;
					}
					if (Math.Abs(temperatureDifferenceIn / temperatureDifferenceOut - 1.0) > 0.001)
					{
						dryLogMeanTemperatureDifference = (temperatureDifferenceIn - temperatureDifferenceOut) / Math.Log(temperatureDifferenceIn / temperatureDifferenceOut);
					}
					double requiredArea = heatLoad / dryLogMeanTemperatureDifference / dryCoefficient;
					dryArea = Math.Max(requiredArea, 0.0);
					// Sensible-only cooling, so the wet bulb comes from the unchanged outlet
					// enthalpy.
					airOutletWetBulb = psychrometrics.WetBulbFromEnthalpy(airOutletEnthalpy, atmosphericPressure);
				}
				else
				{
					double previousLatentLoad = 0.0;
					double segmentAirOutletEnthalpy;
					while (true)
					{
						// Each pass takes the previous latent load off the outlet air enthalpy
						// before the wet coefficient is solved again.
						segmentAirOutletEnthalpy = airOutletEnthalpy - previousLatentLoad / airMassFlow;
						double averageAirEnthalpy = (segmentAirInletEnthalpy + segmentAirOutletEnthalpy) / 2.0;
						averageRefrigerantTemperature = (refrigerantOutletTemperature + refrigerantInletTemperature) / 2.0;
						averageEnthalpy = (refrigerantOutletEnthalpy + refrigerantInletEnthalpy) / 2.0;
						averageQuality = (averageEnthalpy - ResultsLANBENOR.Helpers.LowerTemperature) / (ResultsLANBENOR.Helpers.VaporEnthalpy - ResultsLANBENOR.Helpers.LowerTemperature);
						// A saturation enthalpy at the refrigerant temperature above the average
						// air enthalpy leaves no driving difference, so the segment is given up.
						if (psychrometrics.SaturationEnthalpy(averageRefrigerantTemperature, atmosphericPressure) > averageAirEnthalpy)
						{
							ResultsLANBENOR.IFLAG = 2.0;
							return;
						}
						SolveByIterativeSecant(circuitIndex, refrigerantMassFlow, averageRefrigerantTemperature, averageQuality, averageAirEnthalpy, atmosphericPressure, ref surfaceTemperature, ref wetCoefficient, ref airFlowFactor, ref refrigerantSideCoefficient, ref airSideCoefficient, out errorCode, out errorMessage);
						airOutletWetBulb = psychrometrics.WetBulbFromEnthalpy(segmentAirOutletEnthalpy, atmosphericPressure);
						double surfaceHumidityRatio = psychrometrics.HumidityRatio(surfaceTemperature, surfaceTemperature, atmosphericPressure);
						double surfaceEnthalpy = psychrometrics.SaturationEnthalpy(surfaceTemperature, atmosphericPressure);
						// The humidity ratio moves toward the saturated surface value in the same
						// proportion as the enthalpy: with air at 50 going to 40 and a surface at
						// 30, it moves halfway.
						double outletHumidityRatio = inletHumidityRatio - (segmentAirInletEnthalpy - segmentAirOutletEnthalpy) / (segmentAirInletEnthalpy - surfaceEnthalpy) * (inletHumidityRatio - surfaceHumidityRatio);
						airOutletDryBulb = (segmentAirOutletEnthalpy - 2491146.0 * outletHumidityRatio) / ((0.24 + 0.46 * outletHumidityRatio) * 4186.8);
						// The dry bulb is not allowed below the wet bulb; the humidity ratio is
						// recomputed for the clamped state.
						if (airOutletDryBulb < airOutletWetBulb)
						{
							airOutletDryBulb = airOutletWetBulb;
							outletHumidityRatio = psychrometrics.HumidityRatio(airOutletDryBulb, airOutletWetBulb, atmosphericPressure);
						}
						// Only a surface at or below zero gives a latent load and a further pass;
						// otherwise latentLoad stays zero.
						if (!(surfaceTemperature <= 0.0))
						{
							break;
						}
						latentLoad = airMassFlow * (inletHumidityRatio - outletHumidityRatio) * 335000.0;
						// Stops once the latent load changes by less than 5 percent between
						// passes, or not at all, as with a zero latent load on the first pass.
						if (latentLoad == previousLatentLoad || Math.Abs((latentLoad - previousLatentLoad) / latentLoad) < 0.05)
						{
							break;
						}
						previousLatentLoad = latentLoad;
					}
					// Wet driving force is air enthalpy minus saturation enthalpy at the
					// refrigerant temperature, log-averaged over the ends with the same guards as
					// the dry case.
					double refrigerantInletSaturationEnthalpy = psychrometrics.SaturationEnthalpy(refrigerantInletTemperature, atmosphericPressure);
					double refrigerantOutletSaturationEnthalpy = psychrometrics.SaturationEnthalpy(refrigerantOutletTemperature, atmosphericPressure);
					double enthalpyDifferenceIn = segmentAirInletEnthalpy - refrigerantInletSaturationEnthalpy;
					double enthalpyDifferenceOut = segmentAirOutletEnthalpy - refrigerantOutletSaturationEnthalpy;
					wetLogMeanEnthalpyDifference = (enthalpyDifferenceIn + enthalpyDifferenceOut) / 2.0;
					if (enthalpyDifferenceIn / enthalpyDifferenceOut <= 0.0)
					{
						break;
					}
					if (Math.Abs(enthalpyDifferenceIn / enthalpyDifferenceOut - 1.0) > 0.001)
					{
						wetLogMeanEnthalpyDifference = (enthalpyDifferenceIn - enthalpyDifferenceOut) / Math.Log(enthalpyDifferenceIn / enthalpyDifferenceOut);
					}
					// Covers the wet part from the current segment inlet; the dry part found at
					// the split is added after the area is computed.
					heatLoad = (refrigerantOutletEnthalpy - refrigerantInletEnthalpy) * refrigerantMassFlow;
					double wetRequiredArea = heatLoad / wetLogMeanEnthalpyDifference / wetCoefficient;
					wetArea = Math.Max(wetRequiredArea, 0.0);
					heatLoad += partialHeatLoad;
				}
				double totalArea = dryArea + wetArea;
				// The total area feeds this call, whose pressureDrop output sets the next
				// outlet-pressure estimate.
				ResultsLANBENOR.Helpers.ComputeFilmCondensationHtc(refrigerantMassFlow, inletQuality, refrigerantOutletQuality, totalArea, ResultsLANBENOR.Helpers.LiquidDensity, ResultsLANBENOR.Helpers.VaporDensity, ResultsLANBENOR.Helpers.LiquidViscosity, ResultsLANBENOR.Helpers.VaporViscosity, tubeDiameter, ResultsLANBENOR.Helpers.SurfaceTension, out pressureDrop, ref pressureDropDetail);
				double previousOutletPressure = refrigerantOutletPressure;
				refrigerantOutletPressure = refrigerantInletPressure - pressureDrop;
				double newOutletPressure = refrigerantOutletPressure;
				averagePressure = (refrigerantInletPressure + refrigerantOutletPressure) / 2.0;
				propertyMode = 1;
				propertyPressure = refrigerantOutletPressure;
				saturationTemperature = 0.0;
				ResultsLANBENOR.Helpers.InterpolateRefrigerantState(propertyMode, ref saturationTemperature, ref propertyPressure, ref extraProperty1, ref extraProperty2, out errorCode, out errorMessage);
				refrigerantOutletQuality = (refrigerantOutletEnthalpy - ResultsLANBENOR.Helpers.LowerTemperature) / (ResultsLANBENOR.Helpers.VaporEnthalpy - ResultsLANBENOR.Helpers.LowerTemperature);
				double computedOutletTemperature = saturationTemperature + ResultsLANBENOR.absoluteZero + ResultsLANBENOR.Helpers.LatentHeat * refrigerantOutletQuality;
				// Settled once the temperature from the new pressure is within 0.1 of the one this
				// pass assumed.
				if (Math.Abs(refrigerantOutletTemperature - computedOutletTemperature) > 0.1)
				{
					if (iteration <= 20)
					{
						continue;
					}
					// After more than 20 passes without settling, the outlet pressure is set to
					// the midpoint of the last two estimates, damping oscillation between them.
					// Still unsettled after 40 passes, the segment is given up with IFLAG 2.
					refrigerantOutletPressure = (previousOutletPressure + newOutletPressure) / 2.0;
					if (iteration >= 40)
					{
						break;
					}
					continue;
				}
				// The settled value replaces the one assumed at the start of the pass.
				refrigerantOutletTemperature = computedOutletTemperature;
				return;
			}
			// Every break in the loop ends here.
			ResultsLANBENOR.IFLAG = 2.0;
		}
	}
}
