/*
 * Computes moist-air properties and, from them, the air-side film coefficient, air pressure drop
 * and coil surface temperature of a finned-tube coil. Pressures use a scale on which 760 is a
 * standard atmosphere, and enthalpies come out in J/kg. SaturationPressure underlies the other
 * psychrometric helpers, which in turn supply density, specific heat and the conductivity term to
 * the heat-transfer and pressure-drop methods. Those methods pick empirical correlations by an
 * integer finType and read geometry from static fields of ResultsLANBENOR, which they also write
 * back. Some coefficients are loaded from ParameterCache or Geometries only while their field is
 * still zero. CalculateSurfaceTemperature iterates an enthalpy balance, inverting enthalpies with
 * WetBulbFromEnthalpy.
 */
using System;
using welveVia;

namespace CoilDesign {
	/// <summary>
	/// Declares no fields, so an instance carries no state between calls; every value that outlives
	/// a call sits in the static ResultsLANBENOR fields, and CalculateSurfaceTemperature creates
	/// its own CoilCorrelations each time.
	/// </summary>
	internal class PsychrometricCoil {
		internal PsychrometricCoil() {
		}

		/// <summary>
		/// Evaluates sqrt(T) / (a + b/T − c/T² + d/T³) with T in kelvin, switching to a second
		/// coefficient set once T passes 300 K (26.85 °C), so 30 °C (303.15 K) takes the first set
		/// and 20 °C the second. Every caller in this class stores the result as the conductivity
		/// in Prandtl = cp·μ/k and in Nusselt-to-film conversions.
		/// </summary>
		internal double AirDensity(double dryBulb) {
			double kelvin;
			kelvin = dryBulb + 273.15;
			if (kelvin > 300.0) {
				return Math.Pow(kelvin, 0.5) / (328.052 + 167320.0 / kelvin - 30295300 / Math.Pow(kelvin, 2.0) + 3058620000 / Math.Pow(kelvin, 3.0));
			}
			else {
				return Math.Pow(kelvin, 0.5) / (385.859 + 91144.0 / kelvin - 2686670 / Math.Pow(kelvin, 2.0) + 55260400 / Math.Pow(kelvin, 3.0));
			}
		}

		/// <summary>
		/// Gives saturation vapour pressure over liquid water from 0 °C upward and over ice below,
		/// as 760·10^(sum of four terms), on the same 760 scale as the pressure arguments
		/// elsewhere. Water terms are built on 373.16/T and ice terms on 273.16/T. Check values:
		/// 100 °C gives a ratio of 1, every water term is zero, and the result is exactly 760.
		/// </summary>
		internal double SaturationPressure(double temperature) {
			double[] waterCoefficients;
			waterCoefficients = new double[6];
			double[] iceCoefficients;
			iceCoefficients = new double[4];
			double[] terms;
			terms = new double[4];
			double kelvin;
			// With an offset of 273.16, kelvin drops below 273.16 exactly when temperature is
			// below 0, so 0 °C itself takes the water branch.
			kelvin = temperature + 273.16;
			waterCoefficients[0] = -7.90298;
			waterCoefficients[1] = 5.02808;
			waterCoefficients[2] = -1.3816e-07;
			waterCoefficients[3] = 11.344;
			waterCoefficients[4] = 0.0081328;
			waterCoefficients[5] = -3.49149;
			iceCoefficients[0] = -9.096936;
			iceCoefficients[1] = -3.56654;
			iceCoefficients[2] = 0.876817;
			iceCoefficients[3] = -2.2195983;
			// Ice branch example: at exactly 273.16 K the ratio is 1, the first three terms vanish
			// and only the constant −2.2195983 is left, giving 760·10^−2.2196 ≈ 4.58.
			if (kelvin < 273.16) {
				double iceRatio;
				iceRatio = 273.16 / kelvin;
				terms[0] = iceCoefficients[0] * (iceRatio - 1.0);
				terms[1] = iceCoefficients[1] * Math.Log10(iceRatio);
				terms[2] = iceCoefficients[2] * (1.0 - 1.0 / iceRatio);
				terms[3] = iceCoefficients[3];
			}
			else {
				double waterRatio;
				waterRatio = 373.16 / kelvin;
				// The last two water terms use powers of ten that each reduce to zero at a ratio
				// of 1, which is why 100 °C returns exactly 760.
				terms[0] = waterCoefficients[0] * (waterRatio - 1.0);
				terms[1] = waterCoefficients[1] * Math.Log10(waterRatio);
				terms[2] = waterCoefficients[2] * (Math.Pow(10.0, waterCoefficients[3] * (1.0 - 1.0 / waterRatio)) - 1.0);
				terms[3] = waterCoefficients[4] * (Math.Pow(10.0, waterCoefficients[5] * (waterRatio - 1.0)) - 1.0);
			}
			return 760.0 * Math.Pow(10.0, terms[0] + terms[1] + terms[2] + terms[3]);
		}

		/// <summary>
		/// Passes altitude through a quadratic fit, divides by 1.01325 and multiplies by 760, so
		/// the result is a total pressure on the 760 scale. Altitude 0 gives 1.0131/1.01325·760 ≈
		/// 759.89.
		/// </summary>
		internal double PressureCorrection(double altitude) {
			return (4.97929E-09 * Math.Pow(altitude, 2.0) - 0.000119002 * altitude + 1.0131) / 1.01325 * 760.0;
		}

		/// <summary>
		/// Inverts vapour pressure to a dew point in °C with a quadratic in ln(pressure), using one
		/// fit above 4.54066 and another below. Example: 10 gives ln = 2.3026 and −17.833 + 23.48 +
		/// 5.56 ≈ 11.21; 2 takes the lower fit and gives about −9.71.
		/// </summary>
		internal double DewPointFromPressure(double vaporPressure) {
			double logPressure;
			// The logarithm is taken before the range test; for zero (−∞) or negative input (NaN)
			// its value goes unused because the first branch returns.
			logPressure = Math.Log(vaporPressure);
			// Any pressure below 0.0004, including zero and negative values, is reported as a
			// floor of −70.
			if (vaporPressure < 0.0004) {
				return -70.0;
			}
			else if (vaporPressure > 4.54066) {
				return -17.833 + 10.1979 * logPressure + 1.0496 * logPressure * logPressure;
			}
			else {
				return -17.298 + 10.6098 * logPressure + 0.4959 * logPressure * logPressure;
			}
		}

		/// <summary>
		/// Saturated-air enthalpy at dryBulb: the humidity ratio comes from the saturation
		/// pressure, then 0.24·t + (595 + 0.46·t)·W in kcal per kg is converted by 4186.8 J/kcal.
		/// pressure must stay above the saturation pressure or W goes infinite or negative. The
		/// formula matches SaturationEnthalpy, and WetBulbFromEnthalpy inverts it.
		/// </summary>
		internal double MoistAirEnthalpy(double dryBulb, double pressure) {
			double saturationPressure;
			saturationPressure = this.SaturationPressure(dryBulb);
			double humidityRatio;
			humidityRatio = 0.62198 * saturationPressure / (pressure - saturationPressure);
			return (0.24 * dryBulb + (595.0 + 0.46 * dryBulb) * humidityRatio) * 4186.8;
		}

		/// <summary>
		/// Finds the temperature whose saturated enthalpy (MoistAirEnthalpy) equals the given
		/// enthalpy, using the secant method seeded with 25 °C and 20 °C. It stops once the
		/// enthalpy residual is at most 10 J/kg. No iteration count is kept, so the loop ends only
		/// when the residual test passes.
		/// </summary>
		internal double WetBulbFromEnthalpy(double enthalpy, double pressure) {
			double previousTemperature;
			previousTemperature = 25.0;
			double previousEnthalpy;
			previousEnthalpy = this.MoistAirEnthalpy(previousTemperature, pressure);
			double previousError;
			previousError = enthalpy - previousEnthalpy;
			double temperature;
			temperature = 20.0;
			double currentEnthalpy;
			currentEnthalpy = this.MoistAirEnthalpy(temperature, pressure);
			double error;
			error = enthalpy - currentEnthalpy;
			double residual;
			do {
				double nextTemperature;
				// Secant step: the line through (previousTemperature, previousError) and
				// (temperature, error) is extended to zero error. Two equal errors in a row would
				// make the denominator zero.
				nextTemperature = (previousTemperature - temperature) * previousError / (error - previousError) + previousTemperature;
				// A step past 95 °C is pulled back by repeatedly halving the distance to the
				// current estimate; from 20 °C a jump to 120 becomes 70. This keeps the saturation
				// pressure below a total of 760, where at 100 °C the humidity ratio's denominator
				// would reach zero.
				while (nextTemperature > 95.0) {
					nextTemperature = (nextTemperature + temperature) / 2.0;
				}
				// The shift must happen in this order: the old current point becomes the previous
				// point before the new estimate replaces it, so the next secant step uses the two
				// latest points.
				previousTemperature = temperature;
				temperature = nextTemperature;
				previousError = error;
				currentEnthalpy = this.MoistAirEnthalpy(temperature, pressure);
				error = enthalpy - currentEnthalpy;
				residual = Math.Abs(error);
			} while (residual > 10.0);
			return temperature;
		}

		/// <summary>
		/// Derives all moist-air properties from dry bulb, wet bulb and total pressure in one pass.
		/// The single-value methods further down repeat these same formulas one property at a time.
		/// Worked case used in the notes below: dryBulb 30, wetBulb 20, pressure 760.
		/// </summary>
		public void ComputePsychrometricState(double dryBulb, double wetBulb, double pressure, out double dewPoint, out double humidityRatio, out double enthalpy, out double relativeHumidity, out double vaporPressure, out double specificHeat, out double dryAirDensity, out double moistAirDensity) {
			double saturationPressure;
			saturationPressure = this.SaturationPressure(wetBulb);
			double saturatedRatio;
			// Saturated humidity ratio at the wet bulb; with a saturation pressure of about 17.53
			// this is 0.62198·17.53/742.47 ≈ 0.014685.
			saturatedRatio = 0.62198 * saturationPressure / (pressure - saturationPressure);
			// An energy balance between the wet-bulb and dry-bulb states: (0.24·(20 − 30) +
			// 604.2·0.014685) / 608.8 ≈ 0.010632.
			humidityRatio = (0.24 * (wetBulb - dryBulb) + (595.0 + 0.46 * wetBulb) * saturatedRatio) / (595.0 + 0.46 * dryBulb);
			// Partial vapour pressure from the humidity ratio: 760·0.010632/0.632612 ≈ 12.77.
			vaporPressure = pressure * humidityRatio / (0.62198 + humidityRatio);
			// Only bit-identical dry and wet bulbs count as saturated. In that case the saturation
			// values are used directly instead of being passed through the balance.
			if (dryBulb.Equals(wetBulb)) {
				humidityRatio = saturatedRatio;
			}
			if (dryBulb.Equals(wetBulb)) {
				vaporPressure = saturationPressure;
			}
			dewPoint = this.DewPointFromPressure(vaporPressure);
			// A fraction, not a percentage: 12.77 over a saturation pressure at 30 °C of about
			// 31.82 gives about 0.40.
			relativeHumidity = vaporPressure / this.SaturationPressure(dryBulb);
			// The two constants are 0.24 and 0.46 kcal/(kg·K) times 4186.8, the same factors used
			// in the enthalpy formulas, so this is J/(kg·K) per kilogram of dry air.
			specificHeat = 1004.832 + 1925.928 * humidityRatio;
			// Built from the saturated ratio at the wet bulb, not from humidityRatio, so it equals
			// SaturationEnthalpy(wetBulb, pressure).
			enthalpy = (saturatedRatio * 595.0 + (0.46 * saturatedRatio + 0.24) * wetBulb) * 4186.8;
			// R·T/p with the dry-air gas constant, the absolute temperature and the dry-air
			// partial pressure multiplied by 133.2. The result is a volume per kilogram:
			// 287.05·303.15/(747.23·133.2) ≈ 0.874.
			dryAirDensity = 287.0520809957016 * (dryBulb + 273.15) / ((pressure - vaporPressure) * 133.2);
			double vaporDensity;
			// The same form with the water-vapour gas constant and the vapour partial pressure:
			// about 82.3 in the example. A zero vapour pressure (bone-dry air) makes this
			// infinite.
			vaporDensity = 461.90666666666664 * (dryBulb + 273.15) / (vaporPressure * 133.2);
			// Combines the two volumes as reciprocals: 1/(1/0.874 + 1/82.3) ≈ 0.865. The
			// heat-transfer methods take the reciprocal of this value (≈1.156) as the air density.
			moistAirDensity = 1.0 / (1.0 / dryAirDensity + 1.0 / vaporDensity);
		}

		/// <summary>
		/// Follows the dew-point path of ComputePsychrometricState: humidity ratio, then partial
		/// pressure (or the wet-bulb saturation pressure when the bulbs are identical), then
		/// DewPointFromPressure.
		/// </summary>
		internal double DewPointOfMixture(double dryBulb, double wetBulb, double pressure) {
			double saturationPressure;
			saturationPressure = this.SaturationPressure(wetBulb);
			double humidityRatio;
			humidityRatio = this.HumidityRatio(dryBulb, wetBulb, pressure);
			double vaporPressure;
			vaporPressure = pressure * humidityRatio / (0.62198 + humidityRatio);
			if (dryBulb.Equals(wetBulb)) {
				vaporPressure = saturationPressure;
			}
			return this.DewPointFromPressure(vaporPressure);
		}

		/// <summary>
		/// Humidity ratio from the wet-bulb energy balance, 0.010632 in the 30/20/760 example;
		/// identical bulbs return the saturated ratio at wetBulb.
		/// </summary>
		public double HumidityRatio(double dryBulb, double wetBulb, double pressure) {
			double saturationPressure;
			saturationPressure = this.SaturationPressure(wetBulb);
			double saturatedRatio;
			saturatedRatio = 0.62198 * saturationPressure / (pressure - saturationPressure);
			double ratio;
			ratio = (0.24 * (wetBulb - dryBulb) + (595.0 + 0.46 * wetBulb) * saturatedRatio) / (595.0 + 0.46 * dryBulb);
			if (dryBulb.Equals(wetBulb)) {
				ratio = saturatedRatio;
			}
			return ratio;
		}

		/// <summary>
		/// Saturated-air enthalpy in J/kg, the same value MoistAirEnthalpy gives for the same
		/// inputs, arranged as W·595 + (0.46·W + 0.24)·t before the kcal-to-J factor.
		/// </summary>
		internal double SaturationEnthalpy(double temperature, double pressure) {
			double saturationPressure;
			saturationPressure = this.SaturationPressure(temperature);
			double ratio;
			ratio = 0.62198 * saturationPressure / (pressure - saturationPressure);
			return (ratio * 595.0 + (0.46 * ratio + 0.24) * temperature) * 4186.8;
		}

		/// <summary>
		/// Returns partial vapour pressure over saturation pressure at the dry bulb, the same
		/// fraction ComputePsychrometricState reports as relativeHumidity (about 0.40 for
		/// 30/20/760).
		/// </summary>
		public double SpecificVolume(double dryBulb, double wetBulb, double pressure) {
			return this.VaporPressure(dryBulb, wetBulb, pressure) / this.SaturationPressure(dryBulb);
		}

		/// <summary>
		/// Partial pressure p·W/(0.62198 + W). Identical bulbs use the saturation pressure at
		/// wetBulb directly, as in ComputePsychrometricState.
		/// </summary>
		internal double VaporPressure(double dryBulb, double wetBulb, double pressure) {
			double ratio;
			ratio = this.HumidityRatio(dryBulb, wetBulb, pressure);
			double vaporPressure;
			vaporPressure = pressure * ratio / (0.62198 + ratio);
			if (dryBulb.Equals(wetBulb)) {
				vaporPressure = this.SaturationPressure(wetBulb);
			}
			return vaporPressure;
		}

		/// <summary>
		/// Moist-air specific heat in J/(kg·K): 1004.832 + 1925.928·W, which is 0.24 and 0.46 kcal
		/// factors times 4186.8.
		/// </summary>
		internal double HumidAirSpecificHeat(double dryBulb, double wetBulb, double pressure) {
			return 1004.832 + 1925.928 * this.HumidityRatio(dryBulb, wetBulb, pressure);
		}

		/// <summary>
		/// Dry-air volume per kilogram, R·T over the dry-air partial pressure times 133.2; it
		/// matches the dryAirDensity output of ComputePsychrometricState.
		/// </summary>
		public double DryAirDensity(double dryBulb, double wetBulb, double pressure) {
			return 287.0520809957016 * (dryBulb + 273.15) / ((pressure - this.VaporPressure(dryBulb, wetBulb, pressure)) * 133.2);
		}

		/// <summary>
		/// Combines the dry-air and vapour volumes by reciprocals. The heat-transfer and
		/// pressure-drop methods invert the result to get density, and VaporPressure is evaluated
		/// twice along the way.
		/// </summary>
		public double MoistAirDensity(double dryBulb, double wetBulb, double pressure) {
			double vaporDensity;
			vaporDensity = 461.90666666666664 * (dryBulb + 273.15) / (this.VaporPressure(dryBulb, wetBulb, pressure) * 133.2);
			return 1.0 / (1.0 / this.DryAirDensity(dryBulb, wetBulb, pressure) + 1.0 / vaporDensity);
		}

		/// <summary>
		/// Slope of saturated enthalpy against temperature, in J/(kg·K), by a central difference
		/// over ±0.3 K divided by 0.6. For example, 10 °C compares 10.3 and 9.7. Pressure is fixed
		/// at 760 whatever the caller's pressure is.
		/// </summary>
		public double SaturationSlope(double temperature) {
			double pressure;
			pressure = 760.0;
			double upper;
			upper = temperature + 0.3;
			double upperEnthalpy;
			upperEnthalpy = this.SaturationEnthalpy(upper, pressure);
			double lower;
			lower = temperature - 0.3;
			double lowerEnthalpy;
			lowerEnthalpy = this.SaturationEnthalpy(lower, pressure);
			return (upperEnthalpy - lowerEnthalpy) / 0.6;
		}

		/// <summary>
		/// This method writes many results into ResultsLANBENOR as a side effect (XJ_P, XJ_L, XJ_V,
		/// XJ_S, XJ, LIN_STG_COEF), as well as returning the film coefficient. Fin types 7 and 8
		/// return early and leave those fields untouched.
		/// </summary>
		public void CalculateDryCoilHeatTransfer(double dryBulb, double wetBulb, double pressure, double velocity, double finPitch, double finnedLength, double tubesPerRow, int finType, double finAngle, double louverHeight, double louverPitch, out double filmCoefficient) {
			double specificVolume;
			// MoistAirDensity returns a volume per kilogram, so its reciprocal on the next line is
			// the density used in every Reynolds number below.
			specificVolume = this.MoistAirDensity(dryBulb, wetBulb, pressure);
			double density;
			density = 1.0 / specificVolume;
			double conductivity;
			// AirDensity's result takes the conductivity role in the Prandtl number and in the
			// natural-convection film coefficient.
			conductivity = this.AirDensity(dryBulb);
			double viscosity;
			// Viscosity as a linear fit in °C: 20 °C gives (0.91 + 17.055)·10⁻⁶ ≈ 1.797·10⁻⁵.
			viscosity = (0.0455 * dryBulb + 17.055) / 1000000.0;
			int finCount;
			// Whole fin pitches along the finned length plus one; a length of 0.5 and a pitch of
			// 0.002 give 251. A zero pitch makes the division infinite, so the count is forced to
			// 0, which leaves a bare-tube geometry with no fin area.
			finCount = (int)(finnedLength / finPitch) + 1;
			if (finPitch == 0.0) {
				finCount = 0;
			}
			double faceArea;
			// faceArea is the full frontal area. freeFlowArea removes the fin thickness (SPA per
			// fin) from the length and TDE from each PT band. Their ratio turns face velocity into
			// the faster free-flow velocity (velocity / areaRatio) used below.
			faceArea = finnedLength * ResultsLANBENOR.PT * tubesPerRow;
			double freeFlowArea;
			freeFlowArea = (finnedLength - finCount * ResultsLANBENOR.SPA) * (ResultsLANBENOR.PT - ResultsLANBENOR.TDE) * tubesPerRow;
			double areaRatio;
			areaRatio = freeFlowArea / faceArea;
			double tubeArea;
			// Tube surface exposed between fins; totalArea then adds two fin faces per fin, each a
			// PT·PL rectangle less a circle of diameter TDE.
			tubeArea = ResultsLANBENOR.NR * tubesPerRow * Math.PI * ResultsLANBENOR.TDE * (finnedLength - ResultsLANBENOR.SPA * finCount);
			double totalArea;
			totalArea = ResultsLANBENOR.NR * tubesPerRow * finCount * 2.0 * (ResultsLANBENOR.PT * ResultsLANBENOR.PL - Math.PI * Math.Pow(ResultsLANBENOR.TDE, 2.0) / 4.0) + tubeArea;
			double hydraulicDiameter;
			// Hydraulic diameter as four times the free-flow volume (free area times NR·PL) over
			// the total surface area.
			hydraulicDiameter = 4.0 * freeFlowArea * ResultsLANBENOR.NR * ResultsLANBENOR.PL / totalArea;
			double collarDiameter;
			collarDiameter = 0.0;
			double reynolds;
			reynolds = 0.0;
			double expA;
			expA = 0.0;
			double expB;
			expB = 0.0;
			double expC;
			expC = 0.0;
			double expD;
			expD = 0.0;
			double colburn;
			colburn = 0.0;
			double plainColburn;
			plainColburn = 0.0;
			double staggeredColburn;
			staggeredColburn = 0.0;
			double louverColburn;
			louverColburn = 0.0;
			double waveColburn;
			waveColburn = 0.0;
			double expE;
			expE = 0.0;
			double expF;
			expF = 0.0;
			double effectivePitch;
			effectivePitch = 0.0;
			double tanAngle;
			tanAngle = 0.0;
			double expG;
			expG = 0.0;
			double expH;
			expH = 0.0;
			double prandtl;
			prandtl = 0.0;
			double maxVelocity;
			maxVelocity = 0.0;
			double tubeReynolds;
			tubeReynolds = 0.0;
			double coefficient;
			coefficient = 0.0;
			double exponent;
			exponent = 0.0;
			// Inline tube-bank block: the face velocity is scaled by PT/(PT − TDE) and a tube
			// Reynolds number is formed on TDE.
			maxVelocity = velocity * (ResultsLANBENOR.PT / (ResultsLANBENOR.PT - ResultsLANBENOR.TDE));
			tubeReynolds = maxVelocity * ResultsLANBENOR.TDE * density / viscosity;
			// Defaults of 0.8 and 0.4 apply at tube Reynolds 100 or below. The bands are then
			// 100–1000 → 0.51/0.5, 1000–200000 → 0.27/0.63 and above that 0.021/0.84; for example,
			// 5000 takes 0.27 and 0.63.
			coefficient = 0.8;
			exponent = 0.4;
			if (tubeReynolds > 100.0 && tubeReynolds <= 1000.0) {
				coefficient = 0.51;
				exponent = 0.5;
			}
			else if (tubeReynolds > 1000.0 && tubeReynolds <= 200000.0) {
				coefficient = 0.27;
				exponent = 0.63;
			}
			else if (tubeReynolds > 200000.0) {
				coefficient = 0.021;
				exponent = 0.84;
			}
			// Above 13 rows only the flat 0.678 factor applies. Fewer rows add a quartic in NR; at
			// NR = 4 the quartic is about 0.900, so the coefficient becomes 0.678·0.900 times the
			// band value.
			if (ResultsLANBENOR.NR > 13.0) {
				coefficient = 0.678 * coefficient;
			}
			else {
				coefficient = 0.678 * coefficient * (-6.218E-05 * Math.Pow(ResultsLANBENOR.NR, 4.0) + 0.00216084 * Math.Pow(ResultsLANBENOR.NR, 3.0) - 0.02781288 * Math.Pow(ResultsLANBENOR.NR, 2.0) + 0.16513062 * ResultsLANBENOR.NR + 0.56193389);
			}
			prandtl = this.HumidAirSpecificHeat(dryBulb, wetBulb, pressure) * viscosity / conductivity;
			double nusselt;
			nusselt = coefficient * Math.Pow(tubeReynolds, exponent) * Math.Pow(prandtl, 0.36);
			double inlineColburn;
			// Colburn factor j = Nu/(Re·Pr^(1/3)) from a Nusselt number built with Pr^0.36. It is
			// kept only for the inline/staggered ratio below.
			inlineColburn = nusselt / tubeReynolds / Math.Pow(prandtl, 0.3333333333333333);
			double diagonalPitch;
			// Staggered block: when the diagonal pitch is below (PT + TDE)/2, the diagonal gap is
			// narrower, so the peak velocity is taken there rather than in the transverse gap.
			diagonalPitch = Math.Pow(Math.Pow(ResultsLANBENOR.PL, 2.0) + Math.Pow(ResultsLANBENOR.PT / 2.0, 2.0), 0.5);
			if (diagonalPitch < (ResultsLANBENOR.PT + ResultsLANBENOR.TDE) / 2.0) {
				maxVelocity = velocity * ResultsLANBENOR.PT / 2.0 / (diagonalPitch - ResultsLANBENOR.TDE);
			}
			else {
				maxVelocity = velocity * (ResultsLANBENOR.PT / (ResultsLANBENOR.PT - ResultsLANBENOR.TDE));
			}
			tubeReynolds = maxVelocity * ResultsLANBENOR.TDE * density / viscosity;
			coefficient = 0.9;
			exponent = 0.4;
			if (tubeReynolds > 100.0 && tubeReynolds <= 1000.0) {
				coefficient = 0.51;
				exponent = 0.5;
			}
			else if (tubeReynolds > 1000.0 && tubeReynolds <= 200000.0) {
				// In the 1000–200000 band the staggered coefficient depends on PT/PL:
				// 0.35·(PT/PL)^0.2 up to a ratio of 2, and a flat 0.4 beyond it.
				if (ResultsLANBENOR.PT / ResultsLANBENOR.PL <= 2.0) {
					coefficient = 0.35 * Math.Pow(ResultsLANBENOR.PT / ResultsLANBENOR.PL, 0.2);
				}
				else {
					coefficient = 0.4;
				}
				exponent = 0.6;
			}
			else if (tubeReynolds > 200000.0) {
				coefficient = 0.022;
				exponent = 0.84;
			}
			if (ResultsLANBENOR.NR > 13.0) {
				coefficient = 0.825 * coefficient;
			}
			else {
				// Row correction for staggered banks; at NR = 4 the quartic is about 0.887.
				coefficient = 0.825 * coefficient * (-4.542E-05 * Math.Pow(ResultsLANBENOR.NR, 4.0) + 0.00183045 * Math.Pow(ResultsLANBENOR.NR, 3.0) - 0.02747712 * Math.Pow(ResultsLANBENOR.NR, 2.0) + 0.18652161 * ResultsLANBENOR.NR + 0.47484989);
			}
			prandtl = this.HumidAirSpecificHeat(dryBulb, wetBulb, pressure) * viscosity / conductivity;
			nusselt = coefficient * Math.Pow(tubeReynolds, exponent) * Math.Pow(prandtl, 0.36);
			staggeredColburn = nusselt / tubeReynolds / Math.Pow(prandtl, 0.3333333333333333);
			double layoutRatio;
			// Inline-to-staggered j ratio. It is applied to the fin j, and stored in LIN_STG_COEF,
			// only in the default branch below.
			layoutRatio = inlineColburn / staggeredColburn;
			collarDiameter = ResultsLANBENOR.TDE + 2.0 * ResultsLANBENOR.SPA;
			// Fin correlations use the free-flow velocity and the diameter TDE + 2·SPA.
			reynolds = velocity / areaRatio * collarDiameter * density / viscosity;
			// The expA–expD exponents feed the plain-fin j only. expC and expD are overwritten
			// right after for the louver form, so plainColburn must be computed before those
			// lines.
			expA = -0.361 - 0.042 * ResultsLANBENOR.NR / Math.Log(reynolds) + 0.158 * Math.Log(ResultsLANBENOR.NR * Math.Pow(finPitch / collarDiameter, 0.41));
			expB = -1.224 - 0.076 * Math.Pow(ResultsLANBENOR.PL / collarDiameter, 1.42) / Math.Log(reynolds);
			expC = -0.083 + 0.058 * ResultsLANBENOR.NR / Math.Log(reynolds);
			expD = -5.735 + 1.21 * Math.Log(reynolds / ResultsLANBENOR.NR);
			plainColburn = 0.062 * Math.Pow(reynolds, expA) * Math.Pow(ResultsLANBENOR.NR, expB) * Math.Pow(finPitch / collarDiameter, expC) * Math.Pow(finPitch / hydraulicDiameter, expD) * Math.Pow(finPitch / ResultsLANBENOR.PT, -0.93);
			// Louver exponents reuse the expC and expD variables; louverHeight/louverPitch enters
			// through its logarithm.
			expC = -0.6027 + 0.02593 * Math.Pow(ResultsLANBENOR.PL / hydraulicDiameter, 0.52) * Math.Pow(ResultsLANBENOR.NR, -0.52) * Math.Log(louverHeight / louverPitch);
			expD = -0.4776 + 0.40774 * (Math.Pow(ResultsLANBENOR.NR, 0.7) / (Math.Log(reynolds) - 4.4));
			expE = -0.58655 * Math.Pow(finPitch / hydraulicDiameter, 2.3) * Math.Pow(ResultsLANBENOR.PL / ResultsLANBENOR.PT, -1.6) * Math.Pow(ResultsLANBENOR.NR, -0.65);
			expF = 375.25 * (Math.Log(reynolds) - 3.0) / reynolds;
			louverColburn = 1.0118 * Math.Pow(reynolds, expC) * Math.Pow(finPitch / ResultsLANBENOR.PL, expD) * Math.Pow(louverHeight / louverPitch, expE) * Math.Pow(ResultsLANBENOR.PL / ResultsLANBENOR.PT, expF) * Math.Pow(ResultsLANBENOR.NR, 0.3545);
			// Wave-fin block: Math.Tan and Math.Cos take radians, so finAngle must be in radians.
			// A zero angle makes tanAngle^−0.256 and tanAngle^−0.692 infinite.
			tanAngle = Math.Tan(finAngle);
			effectivePitch = finPitch - ResultsLANBENOR.SPA * Math.Cos(finAngle);
			expG = -0.0545 - 0.0538 * tanAngle - 0.302 * Math.Pow(ResultsLANBENOR.NR, -0.24) * Math.Pow(effectivePitch / ResultsLANBENOR.PL, -1.3) * Math.Pow(ResultsLANBENOR.PL / ResultsLANBENOR.PT, 0.379) * Math.Pow(ResultsLANBENOR.PL / hydraulicDiameter, -1.35) * Math.Pow(tanAngle, -0.256);
			expH = -1.29 * Math.Pow(ResultsLANBENOR.PL / ResultsLANBENOR.PT, 1.77 - 9.43 * tanAngle) * Math.Pow(collarDiameter / hydraulicDiameter, 0.229 - 1.43 * tanAngle) * Math.Pow(ResultsLANBENOR.NR, -0.166 - 1.08 * tanAngle) * Math.Pow(effectivePitch / ResultsLANBENOR.PT, -0.174 * Math.Log(0.5 * ResultsLANBENOR.NR));
			waveColburn = 0.092378 * Math.Pow(reynolds, expG) * Math.Pow(collarDiameter / hydraulicDiameter, expH) * Math.Pow(effectivePitch / ResultsLANBENOR.PT, -1.03) * Math.Pow(ResultsLANBENOR.PL / collarDiameter, 0.432) * Math.Pow(tanAngle, -0.692) * Math.Pow(ResultsLANBENOR.NR, -0.737);
			collarDiameter = ResultsLANBENOR.TDE + 2.0 * ResultsLANBENOR.SPA;
			double outsideReynolds;
			outsideReynolds = velocity / areaRatio * ResultsLANBENOR.TDE * density / viscosity;
			reynolds = velocity / areaRatio * collarDiameter * density / viscosity;
			// A j form based on the Reynolds number on TDE alone. It survives as the final colburn
			// only when the default branch matches no finType case.
			colburn = 0.699 * Math.Pow(outsideReynolds, -0.48) * Math.Pow(ResultsLANBENOR.PT / ResultsLANBENOR.PL, -0.502) * Math.Pow(finPitch / ResultsLANBENOR.TDE, 0.0312) * Math.Pow(ResultsLANBENOR.PD / ResultsLANBENOR.XF, 0.06);
			double slitColburn;
			slitColburn = 0.0;
			// Below 4 rows this j is scaled by a row-dependent factor into slitColburn; at 4 rows
			// or more slitColburn stays 0. The exponent 0.607·(4 − NR) falls to zero as NR reaches
			// 4.
			if (ResultsLANBENOR.NR < 4.0) {
				double slitBase;
				slitBase = 2.24 * Math.Pow(outsideReynolds, -0.092);
				double rowFactor;
				rowFactor = Math.Pow(ResultsLANBENOR.NR / 4.0, -0.031);
				double rowPower;
				rowPower = Math.Pow(slitBase * rowFactor, 0.607 * (4.0 - ResultsLANBENOR.NR));
				double slitFactor;
				slitFactor = 0.991 * rowPower;
				slitColburn = colburn * slitFactor;
			}
			double grashof;
			// Types 7 and 8 ignore every forced-convection j above and compute a
			// natural-convection film coefficient directly.
			switch (finType) {
				case 7: {
					// Row factor from a quartic in NR, replaced by 0.7 above 13 rows.
					coefficient = -3.869822253E-05 * Math.Pow(ResultsLANBENOR.NR, 4.0) + 0.00097618511567 * Math.Pow(ResultsLANBENOR.NR, 3.0) - 0.00819829153359 * Math.Pow(ResultsLANBENOR.NR, 2.0) + 0.00477453696097 * ResultsLANBENOR.NR + 0.98385172118055;
					if (ResultsLANBENOR.NR > 13.0) {
						coefficient = 0.7;
					}
					// Product of 9.806, 1/(dryBulb − absoluteZero), a fixed 40, the cube of
					// tubesPerRow·PT and ρ². Dividing by μ and multiplying by cp/k folds the
					// Prandtl number into the same product.
					grashof = 9.806 * (1.0 / (dryBulb - ResultsLANBENOR.absoluteZero)) * 40.0 * Math.Pow(tubesPerRow * ResultsLANBENOR.PT, 3.0) * Math.Pow(density, 2.0) * this.HumidAirSpecificHeat(dryBulb, wetBulb, pressure) / viscosity / conductivity;
					nusselt = 0.695 * Math.Pow(grashof, 0.36) * Math.Pow(totalArea / tubeArea, -0.15) * coefficient;
					// Film coefficient = Nu·k/L, with L = tubesPerRow·PT, the same length cubed in
					// grashof.
					filmCoefficient = nusselt * conductivity / (tubesPerRow * ResultsLANBENOR.PT);
					return;
				}

				case 8: {
					// Same structure as type 7 with its own quartic, a 0.64 floor above 13 rows,
					// and 0.59 with exponent 0.35 in the Nusselt number.
					coefficient = -1.276673853E-05 * Math.Pow(ResultsLANBENOR.NR, 4.0) + 0.00041753727401 * Math.Pow(ResultsLANBENOR.NR, 3.0) - 0.00522987491976 * Math.Pow(ResultsLANBENOR.NR, 2.0) - 0.00130922704635 * ResultsLANBENOR.NR + 0.98788506329312;
					if (ResultsLANBENOR.NR > 13.0) {
						coefficient = 0.64;
					}
					grashof = 9.806 * (1.0 / (dryBulb - ResultsLANBENOR.absoluteZero)) * 40.0 * Math.Pow(tubesPerRow * ResultsLANBENOR.PT, 3.0) * Math.Pow(density, 2.0) * this.HumidAirSpecificHeat(dryBulb, wetBulb, pressure) / viscosity / conductivity;
					nusselt = 0.59 * Math.Pow(grashof, 0.35) * Math.Pow(totalArea / tubeArea, -0.15) * coefficient;
					filmCoefficient = nusselt * conductivity / (tubesPerRow * ResultsLANBENOR.PT);
					return;
				}

				default: {
					ParameterCache cache;
					cache = ParameterCache.GetInstance();
					// A zero fin pitch overrides finType and uses the staggered bare-tube j.
					if (finPitch == 0.0) {
						colburn = staggeredColburn;
					}
					else if (finType == 1) {
						// K_XJ_FIN scales the plain j in place, so XJ_P stored below also carries
						// the factor for type 1.
						plainColburn *= ResultsLANBENOR.K_XJ_FIN;
						colburn = plainColburn;
					}
					else if (finType == 2) {
						// A zero K_XJ_LV is treated as not yet loaded and is fetched once from
						// ParameterCache; a value that is truly zero would be fetched again on
						// every call.
						if (ResultsLANBENOR.K_XJ_LV == 0.0) {
							ResultsLANBENOR.K_XJ_LV = cache.GetParameterValue(StringTable.GetString(858));
						}
						// Takes the larger of the scaled louver j and the scaled plain j, so the
						// enhanced fin never falls below its plain-fin figure.
						colburn = Math.Max(louverColburn * ResultsLANBENOR.K_XJ_FIN, plainColburn * ResultsLANBENOR.K_XJ_LV);
						// Between LIM1_PA and LIM2_PA the gain over plain fades linearly to zero
						// at LIM2_PA. With limits 1.8 and 2.2 and a pitch of 2.0, half the gain
						// remains. Above LIM2_PA the plain j is used.
						if (finPitch > ResultsLANBENOR.LIM1_PA && finPitch < ResultsLANBENOR.LIM2_PA) {
							colburn = plainColburn + (colburn - plainColburn) / (ResultsLANBENOR.LIM2_PA - ResultsLANBENOR.LIM1_PA) * (ResultsLANBENOR.LIM2_PA - finPitch);
						}
						else if (finPitch > ResultsLANBENOR.LIM2_PA) {
							colburn = plainColburn;
						}
					}
					else if (finType == 3) {
						if (ResultsLANBENOR.K_XJ_VW == 0.0) {
							ResultsLANBENOR.K_XJ_VW = cache.GetParameterValue(StringTable.GetString(867));
						}
						// K_XJ_SUP is written to shared state on every type-3 call, as sqrt(XF² +
						// PD²)/XF.
						ResultsLANBENOR.K_XJ_SUP = Math.Sqrt(Math.Pow(ResultsLANBENOR.XF, 2.0) + Math.Pow(ResultsLANBENOR.PD, 2.0)) / ResultsLANBENOR.XF;
						colburn = Math.Max(waveColburn * ResultsLANBENOR.K_XJ_FIN * ResultsLANBENOR.K_XJ_SUP, plainColburn * ResultsLANBENOR.K_XJ_VW);
						if (finPitch > ResultsLANBENOR.LIM1_PA && finPitch < ResultsLANBENOR.LIM2_PA) {
							colburn = plainColburn + (colburn - plainColburn) / (ResultsLANBENOR.LIM2_PA - ResultsLANBENOR.LIM1_PA) * (ResultsLANBENOR.LIM2_PA - finPitch);
						}
						else if (finPitch > ResultsLANBENOR.LIM2_PA) {
							colburn = plainColburn;
						}
					}
					else if (finType == 4) {
						if (ResultsLANBENOR.K_XJ_SW == 0.0) {
							ResultsLANBENOR.K_XJ_SW = cache.GetParameterValue(StringTable.GetString(876));
						}
						// For type 4, K_XJ_SUP is recomputed with an arcsine-based expression in
						// XF and PD and is also left in shared state.
						ResultsLANBENOR.K_XJ_SUP = 2.0 * Math.Asin(ResultsLANBENOR.XF * ResultsLANBENOR.PD / (2.0 * (Math.Pow(ResultsLANBENOR.PD / 2.0, 2.0) + Math.Pow(ResultsLANBENOR.XF / 2.0, 2.0)))) * (Math.Pow(ResultsLANBENOR.PD / 2.0, 2.0) + Math.Pow(ResultsLANBENOR.XF / 2.0, 2.0)) / ResultsLANBENOR.PD / ResultsLANBENOR.XF;
						colburn = Math.Max(waveColburn * ResultsLANBENOR.K_XJ_FIN * ResultsLANBENOR.K_XJ_SUP, plainColburn * ResultsLANBENOR.K_XJ_SW);
						if (finPitch > ResultsLANBENOR.LIM1_PA && finPitch < ResultsLANBENOR.LIM2_PA) {
							colburn = plainColburn + (colburn - plainColburn) / (ResultsLANBENOR.LIM2_PA - ResultsLANBENOR.LIM1_PA) * (ResultsLANBENOR.LIM2_PA - finPitch);
						}
						else if (finPitch > ResultsLANBENOR.LIM2_PA) {
							colburn = plainColburn;
						}
					}
					// When TB_LAYOUT matches this table entry, the chosen j is multiplied by the
					// inline/staggered ratio computed earlier.
					if (ResultsLANBENOR.TB_LAYOUT == StringTable.GetString(885)) {
						colburn *= layoutRatio;
					}
					double lowerVelocity;
					// Two velocity limits from ParameterCache bound a blend: below the lower one
					// only the plain j applies, and above the upper one only the enhanced j.
					lowerVelocity = ParameterCache.GetInstance().GetParameterValue(StringTable.GetString(888));
					double upperVelocity;
					upperVelocity = ParameterCache.GetInstance().GetParameterValue(StringTable.GetString(897));
					if (velocity < lowerVelocity) {
						colburn = plainColburn;
					}
					else if (velocity < upperVelocity) {
						// Linear blend by face velocity; with limits 1 and 3 and a velocity of
						// 1.5, the result is 0.75 plain plus 0.25 enhanced.
						colburn = plainColburn * (upperVelocity - velocity) / (upperVelocity - lowerVelocity) + colburn * (velocity - lowerVelocity) / (upperVelocity - lowerVelocity);
					}
					prandtl = this.HumidAirSpecificHeat(dryBulb, wetBulb, pressure) * viscosity / conductivity;
					// h = j·G·cp/Pr^(2/3), where G = ρ·velocity/areaRatio is the mass velocity
					// through the free-flow area.
					filmCoefficient = colburn * (velocity / areaRatio) * density * this.HumidAirSpecificHeat(dryBulb, wetBulb, pressure) / Math.Pow(prandtl, 0.6666666666666666);
					// Only this branch stores the component j values and the layout ratio; types 7
					// and 8 leave the previous values in place.
					ResultsLANBENOR.XJ_P = plainColburn;
					ResultsLANBENOR.XJ_L = louverColburn;
					ResultsLANBENOR.XJ_V = waveColburn;
					ResultsLANBENOR.XJ_S = slitColburn;
					ResultsLANBENOR.XJ = colburn;
					ResultsLANBENOR.LIN_STG_COEF = layoutRatio;
					return;
				}
			}
		}

		/// <summary>
		/// Wet-surface film coefficient. Types 5 and 6 start from the tube-bank j, and every other
		/// type starts from j = 1. Unless SURF matches the entry at index 906, a geometry fit
		/// replaces j. Unlike the dry method, massFluxTerm uses the face velocity, not the
		/// free-flow velocity, and Pr^0.666.
		/// </summary>
		public void CalculateWetCoilHeatTransfer(double dryBulb, double wetBulb, double pressure, double velocity, double finPitch, double finnedLength, double tubesPerRow, int finType, double finAngle, double louverHeight, double louverPitch, out double filmCoefficient) {
			double specificVolume;
			specificVolume = this.MoistAirDensity(dryBulb, wetBulb, pressure);
			double density;
			density = 1.0 / specificVolume;
			double conductivity;
			conductivity = this.AirDensity(dryBulb);
			double specificHeat;
			specificHeat = this.HumidAirSpecificHeat(dryBulb, wetBulb, pressure);
			double viscosity;
			viscosity = (0.0455 * dryBulb + 17.055) / 1000000.0;
			int finCount;
			finCount = (int)(finnedLength / finPitch) + 1;
			if (finPitch == 0.0) {
				finCount = 0;
			}
			double faceArea;
			faceArea = finnedLength * ResultsLANBENOR.PT * tubesPerRow;
			double freeFlowArea;
			freeFlowArea = (finnedLength - finCount * ResultsLANBENOR.SPA) * (ResultsLANBENOR.PT - ResultsLANBENOR.TDE) * tubesPerRow;
			double tubeArea;
			tubeArea = ResultsLANBENOR.NR * tubesPerRow * Math.PI * ResultsLANBENOR.TDE * (finnedLength - ResultsLANBENOR.SPA * finCount);
			double totalArea;
			totalArea = ResultsLANBENOR.NR * tubesPerRow * finCount * 2.0 * (ResultsLANBENOR.PT * ResultsLANBENOR.PL - Math.PI * Math.Pow(ResultsLANBENOR.TDE, 2.0) / 4.0) + tubeArea;
			double hydraulicDiameter;
			hydraulicDiameter = 4.0 * freeFlowArea * ResultsLANBENOR.NR * ResultsLANBENOR.PL / totalArea;
			double reynolds;
			// This Reynolds number uses the face velocity and the hydraulic diameter, not the
			// collar diameter the dry method uses; the geometry fit below raises it to K3_GEOM.
			reynolds = velocity * hydraulicDiameter * density / viscosity;
			double prandtl;
			prandtl = specificHeat * viscosity / conductivity;
			double massFluxTerm;
			massFluxTerm = velocity * density * specificHeat / Math.Pow(prandtl, 0.666);
			double colburn;
			// Starting j of 1.0: a finType other than 5 or 6 combined with SURF equal to entry 906
			// returns massFluxTerm unchanged.
			colburn = 1.0;
			double maxVelocity;
			maxVelocity = 0.0;
			double tubeReynolds;
			tubeReynolds = 0.0;
			double coefficient;
			coefficient = 0.0;
			double exponent;
			exponent = 0.0;
			if (finType == 5) {
				maxVelocity = velocity * (ResultsLANBENOR.PT / (ResultsLANBENOR.PT - ResultsLANBENOR.TDE));
				tubeReynolds = maxVelocity * ResultsLANBENOR.TDE * density / viscosity;
				coefficient = 0.8;
				exponent = 0.4;
				if (tubeReynolds > 100.0 && tubeReynolds <= 1000.0) {
					coefficient = 0.51;
					exponent = 0.5;
				}
				else if (tubeReynolds > 1000.0 && tubeReynolds <= 200000.0) {
					coefficient = 0.27;
					exponent = 0.63;
				}
				else if (tubeReynolds > 200000.0) {
					coefficient = 0.021;
					exponent = 0.84;
				}
				if (ResultsLANBENOR.NR > 13.0) {
					coefficient = 0.678 * coefficient;
				}
				else {
					coefficient = 0.678 * coefficient * (-6.218E-05 * Math.Pow(ResultsLANBENOR.NR, 4.0) + 0.00216084 * Math.Pow(ResultsLANBENOR.NR, 3.0) - 0.02781288 * Math.Pow(ResultsLANBENOR.NR, 2.0) + 0.16513062 * ResultsLANBENOR.NR + 0.56193389);
				}
				prandtl = this.HumidAirSpecificHeat(dryBulb, wetBulb, pressure) * viscosity / conductivity;
				// Same inline tube-bank j as in the dry method, written as one expression.
				colburn = coefficient * Math.Pow(tubeReynolds, exponent) * Math.Pow(prandtl, 0.36) / tubeReynolds / Math.Pow(prandtl, 0.3333333333333333);
			}
			else if (finType == 6) {
				double diagonalPitch;
				diagonalPitch = Math.Pow(Math.Pow(ResultsLANBENOR.PL, 2.0) + Math.Pow(ResultsLANBENOR.PT / 2.0, 2.0), 0.5);
				if (diagonalPitch < (ResultsLANBENOR.PT + ResultsLANBENOR.TDE) / 2.0) {
					maxVelocity = velocity * ResultsLANBENOR.PT / 2.0 / (diagonalPitch - ResultsLANBENOR.TDE);
				}
				else {
					maxVelocity = velocity * (ResultsLANBENOR.PT / (ResultsLANBENOR.PT - ResultsLANBENOR.TDE));
				}
				tubeReynolds = maxVelocity * ResultsLANBENOR.TDE * density / viscosity;
				coefficient = 0.9;
				exponent = 0.4;
				if (tubeReynolds > 100.0 && tubeReynolds <= 1000.0) {
					coefficient = 0.51;
					exponent = 0.5;
				}
				else if (tubeReynolds > 1000.0 && tubeReynolds <= 200000.0) {
					if (ResultsLANBENOR.PT / ResultsLANBENOR.PL <= 2.0) {
						coefficient = 0.35 * Math.Pow(ResultsLANBENOR.PT / ResultsLANBENOR.PL, 0.2);
					}
					else {
						coefficient = 0.4;
					}
					exponent = 0.6;
				}
				else if (tubeReynolds > 200000.0) {
					coefficient = 0.022;
					exponent = 0.84;
				}
				if (ResultsLANBENOR.NR > 13.0) {
					coefficient = 0.825 * coefficient;
				}
				else {
					coefficient = 0.825 * coefficient * (-4.542E-05 * Math.Pow(ResultsLANBENOR.NR, 4.0) + 0.00183045 * Math.Pow(ResultsLANBENOR.NR, 3.0) - 0.02747712 * Math.Pow(ResultsLANBENOR.NR, 2.0) + 0.18652161 * ResultsLANBENOR.NR + 0.47484989);
				}
				prandtl = this.HumidAirSpecificHeat(dryBulb, wetBulb, pressure) * viscosity / conductivity;
				colburn = coefficient * Math.Pow(tubeReynolds, exponent) * Math.Pow(prandtl, 0.36) / tubeReynolds / Math.Pow(prandtl, 0.3333333333333333);
			}
			// All six geometry coefficients at zero is taken as not yet loaded. They are then
			// fetched together by GEOM_ZENLETIX and GEOM, and SURF is filled from the geometry
			// only when it is still empty.
			if (ResultsLANBENOR.K0_GEOM == 0.0 && ResultsLANBENOR.K1_GEOM == 0.0 && ResultsLANBENOR.K2_GEOM == 0.0 && ResultsLANBENOR.K3_GEOM == 0.0 && ResultsLANBENOR.K5_GEOM == 0.0 && ResultsLANBENOR.K6_GEOM == 0.0) {
				Geometry geometry;
				geometry = Geometries.GetInstance().FindGeometry(ResultsLANBENOR.GEOM_ZENLETIX, ResultsLANBENOR.GEOM);
				ResultsLANBENOR.K0_GEOM = geometry.K0;
				ResultsLANBENOR.K1_GEOM = geometry.K1;
				ResultsLANBENOR.K2_GEOM = geometry.K2;
				ResultsLANBENOR.K3_GEOM = geometry.K3;
				ResultsLANBENOR.K5_GEOM = geometry.K5;
				ResultsLANBENOR.K6_GEOM = geometry.K6;
				if (ResultsLANBENOR.SURF == "") {
					ResultsLANBENOR.SURF = geometry.SURF;
				}
			}
			double rowFactor;
			rowFactor = 1.0;
			// SURF equal to entry 909 takes K5_GEOM or K6_GEOM as a fixed factor for one or two
			// rows. Other surfaces raise velocity to those exponents and cap the result at 1; for
			// example, velocity 0.5 with K5_GEOM = −0.1 gives 1.07, capped to 1.0. Three or more
			// rows use 1.
			if (ResultsLANBENOR.SURF != StringTable.GetString(906)) {
				if (ResultsLANBENOR.SURF == StringTable.GetString(909)) {
					if (ResultsLANBENOR.NR == 1.0) {
						rowFactor = ResultsLANBENOR.K5_GEOM;
					}
					else if (ResultsLANBENOR.NR == 2.0) {
						rowFactor = ResultsLANBENOR.K6_GEOM;
					}
					else {
						rowFactor = 1.0;
					}
				}
				else if (ResultsLANBENOR.NR == 1.0) {
					rowFactor = Math.Min(1.0, Math.Pow(velocity, ResultsLANBENOR.K5_GEOM));
				}
				else if (ResultsLANBENOR.NR == 2.0) {
					rowFactor = Math.Min(1.0, Math.Pow(velocity, ResultsLANBENOR.K6_GEOM));
				}
				else {
					rowFactor = 1.0;
				}
				// Replaces any tube-bank j from types 5 and 6 with
				// K0·v^K1·(PA/2.12)^K2·Re^K3·rowFactor.
				colburn = ResultsLANBENOR.K0_GEOM * Math.Pow(velocity, ResultsLANBENOR.K1_GEOM) * Math.Pow(ResultsLANBENOR.PA / 2.12, ResultsLANBENOR.K2_GEOM) * Math.Pow(reynolds, ResultsLANBENOR.K3_GEOM) * rowFactor;
			}
			filmCoefficient = colburn * massFluxTerm;
		}

		/// <summary>
		/// Film coefficient from one correlation per finType. It uses none of the K_XJ factors,
		/// pitch or velocity blending, or layout ratio of the dry method. Only types 1–6 reach the
		/// end and write XJ and XJP; types 7 and 8 return the natural-convection value, and any
		/// other finType leaves j at 0 and gives a zero film coefficient.
		/// </summary>
		public void CalculateCoilFilmCoefficient(double dryBulb, double wetBulb, double pressure, double velocity, double finPitch, double finnedLength, double tubesPerRow, int finType, double finAngle, double louverHeight, double louverPitch, out double filmCoefficient) {
			double specificVolume;
			specificVolume = this.MoistAirDensity(dryBulb, wetBulb, pressure);
			double density;
			density = 1.0 / specificVolume;
			double conductivity;
			conductivity = this.AirDensity(dryBulb);
			double viscosity;
			viscosity = (0.0455 * dryBulb + 17.055) / 1000000.0;
			int finCount;
			finCount = (int)(finnedLength / finPitch) + 1;
			if (finPitch == 0.0) {
				finCount = 0;
			}
			double faceArea;
			faceArea = finnedLength * ResultsLANBENOR.PT * tubesPerRow;
			double freeFlowArea;
			freeFlowArea = (finnedLength - finCount * ResultsLANBENOR.SPA) * (ResultsLANBENOR.PT - ResultsLANBENOR.TDE) * tubesPerRow;
			double areaRatio;
			areaRatio = freeFlowArea / faceArea;
			double tubeArea;
			tubeArea = ResultsLANBENOR.NR * tubesPerRow * Math.PI * ResultsLANBENOR.TDE * (finnedLength - ResultsLANBENOR.SPA * finCount);
			double totalArea;
			totalArea = ResultsLANBENOR.NR * tubesPerRow * finCount * 2.0 * (ResultsLANBENOR.PT * ResultsLANBENOR.PL - Math.PI * Math.Pow(ResultsLANBENOR.TDE, 2.0) / 4.0) + tubeArea;
			double hydraulicDiameter;
			hydraulicDiameter = 4.0 * freeFlowArea * ResultsLANBENOR.NR * ResultsLANBENOR.PL / totalArea;
			double collarDiameter;
			collarDiameter = 0.0;
			double reynolds;
			reynolds = 0.0;
			double expA;
			expA = 0.0;
			double expB;
			expB = 0.0;
			double expC;
			expC = 0.0;
			double expD;
			expD = 0.0;
			double colburn;
			colburn = 0.0;
			double plainColburn;
			plainColburn = 0.0;
			double expE;
			expE = 0.0;
			double expF;
			expF = 0.0;
			double outsideReynolds;
			outsideReynolds = 0.0;
			double rowFactor;
			rowFactor = 0.0;
			double rowPower;
			rowPower = 0.0;
			double slitFactor;
			slitFactor = 0.0;
			double effectivePitch;
			effectivePitch = 0.0;
			double tanAngle;
			tanAngle = 0.0;
			double expG;
			expG = 0.0;
			double expH;
			expH = 0.0;
			double prandtl;
			prandtl = 0.0;
			double maxVelocity;
			maxVelocity = 0.0;
			double tubeReynolds;
			tubeReynolds = 0.0;
			double coefficient;
			coefficient = 0.0;
			double exponent;
			exponent = 0.0;
			// The plain-fin j is computed for every type because XJP is written from it at the
			// end, whatever finType chose.
			collarDiameter = ResultsLANBENOR.TDE + 2.0 * ResultsLANBENOR.SPA;
			reynolds = velocity / areaRatio * collarDiameter * density / viscosity;
			expA = -0.361 - 0.042 * ResultsLANBENOR.NR / Math.Log(reynolds) + 0.158 * Math.Log(ResultsLANBENOR.NR * Math.Pow(finPitch / collarDiameter, 0.41));
			expB = -1.224 - 0.076 * Math.Pow(ResultsLANBENOR.PL / collarDiameter, 1.42) / Math.Log(reynolds);
			expC = -0.083 + 0.058 * ResultsLANBENOR.NR / Math.Log(reynolds);
			expD = -5.735 + 1.21 * Math.Log(reynolds / ResultsLANBENOR.NR);
			plainColburn = 0.062 * Math.Pow(reynolds, expA) * Math.Pow(ResultsLANBENOR.NR, expB) * Math.Pow(finPitch / collarDiameter, expC) * Math.Pow(finPitch / hydraulicDiameter, expD) * Math.Pow(finPitch / ResultsLANBENOR.PT, -0.93);
			double nusselt;
			double diagonalPitch;
			double grashof;
			switch (finType) {
				case 1: {
					colburn = plainColburn;
					break;
				}
				case 2: {
					// Recomputes the same collar diameter and Reynolds number already held, then
					// evaluates the louver exponents and j as in the dry method.
					collarDiameter = ResultsLANBENOR.TDE + 2.0 * ResultsLANBENOR.SPA;
					reynolds = velocity / areaRatio * collarDiameter * density / viscosity;
					expC = -0.6027 + 0.02593 * Math.Pow(ResultsLANBENOR.PL / hydraulicDiameter, 0.52) * Math.Pow(ResultsLANBENOR.NR, -0.52) * Math.Log(louverHeight / louverPitch);
					expD = -0.4776 + 0.40774 * (Math.Pow(ResultsLANBENOR.NR, 0.7) / (Math.Log(reynolds) - 4.4));
					expE = -0.58655 * Math.Pow(finPitch / hydraulicDiameter, 2.3) * Math.Pow(ResultsLANBENOR.PL / ResultsLANBENOR.PT, -1.6) * Math.Pow(ResultsLANBENOR.NR, -0.65);
					expF = 375.25 * (Math.Log(reynolds) - 3.0) / reynolds;
					colburn = 1.0118 * Math.Pow(reynolds, expC) * Math.Pow(finPitch / ResultsLANBENOR.PL, expD) * Math.Pow(louverHeight / louverPitch, expE) * Math.Pow(ResultsLANBENOR.PL / ResultsLANBENOR.PT, expF) * Math.Pow(ResultsLANBENOR.NR, 0.3545);
					break;
				}
				case 3: {
					// Wave-fin j as in the dry method; finAngle is in radians for Math.Tan and
					// Math.Cos.
					tanAngle = Math.Tan(finAngle);
					effectivePitch = finPitch - ResultsLANBENOR.SPA * Math.Cos(finAngle);
					collarDiameter = ResultsLANBENOR.TDE + 2.0 * ResultsLANBENOR.SPA;
					reynolds = velocity / areaRatio * collarDiameter * density / viscosity;
					expG = -0.0545 - 0.0538 * tanAngle - 0.302 * Math.Pow(ResultsLANBENOR.NR, -0.24) * Math.Pow(effectivePitch / ResultsLANBENOR.PL, -1.3) * Math.Pow(ResultsLANBENOR.PL / ResultsLANBENOR.PT, 0.379) * Math.Pow(ResultsLANBENOR.PL / hydraulicDiameter, -1.35) * Math.Pow(tanAngle, -0.256);
					expH = -1.29 * Math.Pow(ResultsLANBENOR.PL / ResultsLANBENOR.PT, 1.77 - 9.43 * tanAngle) * Math.Pow(collarDiameter / hydraulicDiameter, 0.229 - 1.43 * tanAngle) * Math.Pow(ResultsLANBENOR.NR, -0.166 - 1.08 * tanAngle) * Math.Pow(effectivePitch / ResultsLANBENOR.PT, -0.174 * Math.Log(0.5 * ResultsLANBENOR.NR));
					colburn = 0.092378 * Math.Pow(reynolds, expG) * Math.Pow(collarDiameter / hydraulicDiameter, expH) * Math.Pow(effectivePitch / ResultsLANBENOR.PT, -1.03) * Math.Pow(ResultsLANBENOR.PL / collarDiameter, 0.432) * Math.Pow(tanAngle, -0.692) * Math.Pow(ResultsLANBENOR.NR, -0.737);
					break;
				}
				case 4: {
					collarDiameter = ResultsLANBENOR.TDE + 2.0 * ResultsLANBENOR.SPA;
					// Here the row factor below 4 rows multiplies colburn directly. The dry method
					// keeps the same product in a separate slitColburn.
					outsideReynolds = velocity / areaRatio * ResultsLANBENOR.TDE * density / viscosity;
					reynolds = velocity / areaRatio * collarDiameter * density / viscosity;
					colburn = 0.699 * Math.Pow(outsideReynolds, -0.48) * Math.Pow(ResultsLANBENOR.PT / ResultsLANBENOR.PL, -0.502) * Math.Pow(finPitch / ResultsLANBENOR.TDE, 0.0312) * Math.Pow(ResultsLANBENOR.PD / ResultsLANBENOR.XF, 0.06);
					if (ResultsLANBENOR.NR < 4.0) {
						double slitBase;
						slitBase = 2.24 * Math.Pow(outsideReynolds, -0.092);
						rowFactor = Math.Pow(ResultsLANBENOR.NR / 4.0, -0.031);
						rowPower = Math.Pow(slitBase * rowFactor, 0.607 * (4.0 - ResultsLANBENOR.NR));
						slitFactor = 0.991 * rowPower;
						colburn *= slitFactor;
					}
					break;
				}
				case 5: {
					// Inline tube-bank j, identical to the dry method's inline block.
					maxVelocity = velocity * (ResultsLANBENOR.PT / (ResultsLANBENOR.PT - ResultsLANBENOR.TDE));
					tubeReynolds = maxVelocity * ResultsLANBENOR.TDE * density / viscosity;
					coefficient = 0.8;
					exponent = 0.4;
					if (tubeReynolds > 100.0 && tubeReynolds <= 1000.0) {
						coefficient = 0.51;
						exponent = 0.5;
					}
					else if (tubeReynolds > 1000.0 && tubeReynolds <= 200000.0) {
						coefficient = 0.27;
						exponent = 0.63;
					}
					else if (tubeReynolds > 200000.0) {
						coefficient = 0.021;
						exponent = 0.84;
					}
					if (ResultsLANBENOR.NR > 13.0) {
						coefficient = 0.678 * coefficient;
					}
					else {
						coefficient = 0.678 * coefficient * (-6.218E-05 * Math.Pow(ResultsLANBENOR.NR, 4.0) + 0.00216084 * Math.Pow(ResultsLANBENOR.NR, 3.0) - 0.02781288 * Math.Pow(ResultsLANBENOR.NR, 2.0) + 0.16513062 * ResultsLANBENOR.NR + 0.56193389);
					}
					prandtl = this.HumidAirSpecificHeat(dryBulb, wetBulb, pressure) * viscosity / conductivity;
					nusselt = coefficient * Math.Pow(tubeReynolds, exponent) * Math.Pow(prandtl, 0.36);
					colburn = nusselt / tubeReynolds / Math.Pow(prandtl, 0.3333333333333333);
					break;
				}
				case 6: {
					// Staggered tube-bank j, identical to the dry method's staggered block.
					diagonalPitch = Math.Pow(Math.Pow(ResultsLANBENOR.PL, 2.0) + Math.Pow(ResultsLANBENOR.PT / 2.0, 2.0), 0.5);
					if (diagonalPitch < (ResultsLANBENOR.PT + ResultsLANBENOR.TDE) / 2.0) {
						maxVelocity = velocity * ResultsLANBENOR.PT / 2.0 / (diagonalPitch - ResultsLANBENOR.TDE);
					}
					else {
						maxVelocity = velocity * (ResultsLANBENOR.PT / (ResultsLANBENOR.PT - ResultsLANBENOR.TDE));
					}
					tubeReynolds = maxVelocity * ResultsLANBENOR.TDE * density / viscosity;
					coefficient = 0.9;
					exponent = 0.4;
					if (tubeReynolds > 100.0 && tubeReynolds <= 1000.0) {
						coefficient = 0.51;
						exponent = 0.5;
					}
					else if (tubeReynolds > 1000.0 && tubeReynolds <= 200000.0) {
						if (ResultsLANBENOR.PT / ResultsLANBENOR.PL <= 2.0) {
							coefficient = 0.35 * Math.Pow(ResultsLANBENOR.PT / ResultsLANBENOR.PL, 0.2);
						}
						else {
							coefficient = 0.4;
						}
						exponent = 0.6;
					}
					else if (tubeReynolds > 200000.0) {
						coefficient = 0.022;
						exponent = 0.84;
					}
					if (ResultsLANBENOR.NR > 13.0) {
						coefficient = 0.825 * coefficient;
					}
					else {
						coefficient = 0.825 * coefficient * (-4.542E-05 * Math.Pow(ResultsLANBENOR.NR, 4.0) + 0.00183045 * Math.Pow(ResultsLANBENOR.NR, 3.0) - 0.02747712 * Math.Pow(ResultsLANBENOR.NR, 2.0) + 0.18652161 * ResultsLANBENOR.NR + 0.47484989);
					}
					prandtl = this.HumidAirSpecificHeat(dryBulb, wetBulb, pressure) * viscosity / conductivity;
					nusselt = coefficient * Math.Pow(tubeReynolds, exponent) * Math.Pow(prandtl, 0.36);
					colburn = nusselt / tubeReynolds / Math.Pow(prandtl, 0.3333333333333333);
					break;
				}
				case 7: {
					// Natural-convection types compute the film coefficient and return early, so
					// XJ and XJP keep their previous values.
					coefficient = -3.869822253E-05 * Math.Pow(ResultsLANBENOR.NR, 4.0) + 0.00097618511567 * Math.Pow(ResultsLANBENOR.NR, 3.0) - 0.00819829153359 * Math.Pow(ResultsLANBENOR.NR, 2.0) + 0.00477453696097 * ResultsLANBENOR.NR + 0.98385172118055;
					if (ResultsLANBENOR.NR > 13.0) {
						coefficient = 0.7;
					}
					grashof = 9.806 * (1.0 / (dryBulb - ResultsLANBENOR.absoluteZero)) * 40.0 * Math.Pow(tubesPerRow * ResultsLANBENOR.PT, 3.0) * Math.Pow(density, 2.0) * this.HumidAirSpecificHeat(dryBulb, wetBulb, pressure) / viscosity / conductivity;
					nusselt = 0.695 * Math.Pow(grashof, 0.36) * Math.Pow(totalArea / tubeArea, -0.15) * coefficient;
					filmCoefficient = nusselt * conductivity / (tubesPerRow * ResultsLANBENOR.PT);
					return;
				}

				case 8: {
					coefficient = -1.276673853E-05 * Math.Pow(ResultsLANBENOR.NR, 4.0) + 0.00041753727401 * Math.Pow(ResultsLANBENOR.NR, 3.0) - 0.00522987491976 * Math.Pow(ResultsLANBENOR.NR, 2.0) - 0.00130922704635 * ResultsLANBENOR.NR + 0.98788506329312;
					if (ResultsLANBENOR.NR > 13.0) {
						coefficient = 0.64;
					}
					grashof = 9.806 * (1.0 / (dryBulb - ResultsLANBENOR.absoluteZero)) * 40.0 * Math.Pow(tubesPerRow * ResultsLANBENOR.PT, 3.0) * Math.Pow(density, 2.0) * this.HumidAirSpecificHeat(dryBulb, wetBulb, pressure) / viscosity / conductivity;
					nusselt = 0.59 * Math.Pow(grashof, 0.35) * Math.Pow(totalArea / tubeArea, -0.15) * coefficient;
					filmCoefficient = nusselt * conductivity / (tubesPerRow * ResultsLANBENOR.PT);
					return;
				}
			}
			prandtl = this.HumidAirSpecificHeat(dryBulb, wetBulb, pressure) * viscosity / conductivity;
			// XJ holds the j of the selected type and XJP the plain-fin j, for types 1–6 only.
			ResultsLANBENOR.XJ = colburn;
			ResultsLANBENOR.XJP = plainColburn;
			filmCoefficient = colburn * (velocity / areaRatio) * density * this.HumidAirSpecificHeat(dryBulb, wetBulb, pressure) / Math.Pow(prandtl, 0.6666666666666666);
		}

		/// <summary>
		/// This computes the air pressure drop from a friction factor chosen by fin type. Types 7
		/// and 8 return 0 without updating ResultsLANBENOR. A type outside 1 to 8 leaves friction at
		/// 0.
		/// </summary>
		public void CalculateApdHeatTransfer(double relativeHumidity, double dryBulb, double wetBulb, double pressure, double velocity, double finPitch, double finnedLength, double tubesPerRow, int finType, double finAngle, double louverHeight, double louverPitch, out double pressureDrop) {
			// Assigned first so that the early returns for types 7 and 8, and any type with no
			// friction, still return a defined 0.
			pressureDrop = 0.0;
			double specificVolume;
			specificVolume = this.MoistAirDensity(dryBulb, wetBulb, pressure);
			double density;
			density = 1.0 / specificVolume;
			double viscosity;
			viscosity = (0.0455 * dryBulb + 17.055) / 1000000.0;
			double finCount;
			// finCount is a double here but still goes through int truncation, so it takes the
			// same whole values as in the film methods.
			finCount = (int)(finnedLength / finPitch) + 1;
			if (finPitch == 0.0) {
				finCount = 0.0;
			}
			double faceArea;
			faceArea = finnedLength * ResultsLANBENOR.PT * tubesPerRow;
			double freeFlowArea;
			freeFlowArea = (finnedLength - finCount * ResultsLANBENOR.SPA) * (ResultsLANBENOR.PT - ResultsLANBENOR.TDE) * tubesPerRow;
			double areaRatio;
			areaRatio = freeFlowArea / faceArea;
			double tubeArea;
			tubeArea = ResultsLANBENOR.NR * tubesPerRow * Math.PI * ResultsLANBENOR.TDE * (finnedLength - ResultsLANBENOR.SPA * finCount);
			double totalArea;
			totalArea = ResultsLANBENOR.NR * tubesPerRow * finCount * 2.0 * (ResultsLANBENOR.PT * ResultsLANBENOR.PL - Math.PI * Math.Pow(ResultsLANBENOR.TDE, 2.0) / 4.0) + tubeArea;
			double hydraulicDiameter;
			hydraulicDiameter = 4.0 * freeFlowArea * ResultsLANBENOR.NR * ResultsLANBENOR.PL / totalArea;
			double collarDiameter;
			collarDiameter = 0.0;
			double reynolds;
			reynolds = 0.0;
			double expA;
			expA = 0.0;
			double expB;
			expB = 0.0;
			double expC;
			expC = 0.0;
			double expD;
			expD = 0.0;
			double expE;
			expE = 0.0;
			double expF;
			expF = 0.0;
			double expG;
			expG = 0.0;
			double expH;
			expH = 0.0;
			double expI;
			expI = 0.0;
			double louverFriction;
			louverFriction = 0.0;
			double friction;
			friction = 0.0;
			double effectivePitch;
			effectivePitch = 0.0;
			double tubeCrossSection;
			tubeCrossSection = 0.0;
			double tubeSpacingArea;
			tubeSpacingArea = 0.0;
			double pitchRatio;
			pitchRatio = 0.0;
			double tubeFriction;
			tubeFriction = 0.0;
			double finFriction;
			finFriction = 0.0;
			double tubeTerm;
			tubeTerm = 0.0;
			double maxVelocity;
			maxVelocity = 0.0;
			double tubeReynolds;
			tubeReynolds = 0.0;
			double transverseRatio;
			transverseRatio = 0.0;
			double longitudinalRatio;
			longitudinalRatio = 0.0;
			double diagonalRatio;
			diagonalRatio = 0.0;
			double laminarBase;
			laminarBase = 0.0;
			double turbulentTerm;
			turbulentTerm = 0.0;
			double blendFactor;
			blendFactor = 0.0;
			double massVelocity;
			massVelocity = 0.0;
			double diagonalPitch;
			diagonalPitch = 0.0;
			double effectiveRows;
			effectiveRows = 0.0;
			switch (finType) {
				case 1: {
					collarDiameter = ResultsLANBENOR.TDE + 2.0 * ResultsLANBENOR.SPA;
					reynolds = velocity / areaRatio * collarDiameter * density / viscosity;
					// Plain-fin friction with the collar-diameter Reynolds number; expB and expC
					// divide by ln(Re), so a Reynolds number of 1 would divide by zero.
					expA = 1.25 * (-0.764 + 0.739 * (ResultsLANBENOR.PT / ResultsLANBENOR.PL) + 0.177 * (finPitch / collarDiameter) - 0.00758 / ResultsLANBENOR.NR);
					expB = -15.689 + 64.021 / Math.Log(reynolds);
					expC = 1.696 - 15.696 / Math.Log(reynolds);
					friction = 0.0149 * Math.Pow(reynolds, expA) * Math.Pow(ResultsLANBENOR.PT / ResultsLANBENOR.PL, expB) * Math.Pow(finPitch / collarDiameter, expC);
					break;
				}
				case 2: {
					collarDiameter = ResultsLANBENOR.TDE + 2.0 * ResultsLANBENOR.SPA;
					reynolds = velocity / areaRatio * collarDiameter * density / viscosity;
					// Louver friction exponents; the area ratio totalArea/tubeArea enters through
					// its logarithm.
					expE = 0.160425 - 0.0101 * Math.Pow(finPitch / ResultsLANBENOR.PL, 0.58) * Math.Pow(louverHeight / louverPitch, -2.0) * Math.Log(totalArea / tubeArea) * Math.Pow(ResultsLANBENOR.PL / ResultsLANBENOR.PT, 1.9);
					expF = -6.4367 * (1.0 / Math.Log(reynolds));
					expG = 0.07191 * Math.Log(reynolds);
					expH = -2.0585 * Math.Pow(finPitch / ResultsLANBENOR.PT, 1.67) * Math.Log(reynolds);
					expI = 0.1036 * Math.Log(ResultsLANBENOR.PL / ResultsLANBENOR.PT);
					louverFriction = 0.06393 * Math.Pow(reynolds, expE) * Math.Pow(finPitch / collarDiameter, expF) * Math.Pow(hydraulicDiameter / collarDiameter, expG) * Math.Pow(louverHeight / louverPitch, expH) * Math.Pow(ResultsLANBENOR.NR, expI) * Math.Pow(Math.Log(reynolds) - 4.0, -1.093);
					// For louvre fins whose GEOM_ZENLETIX matches none of the three listed strings,
					// the break leaves friction at 0, so the dry pressure drop comes out as 0.
					if (ResultsLANBENOR.GEOM_ZENLETIX == StringTable.GetString(912)) {
						// The table entry 912 variant multiplies by 6.125·0.7113·v^0.21 and
						// divides by Re^0.279.
						friction = louverFriction * 6.125 * (0.7113 * Math.Pow(velocity, 0.21)) / Math.Pow(reynolds, 0.279);
					}
					else {
						// Reached for any geometry other than 912: entries 919 and 926 get through
						// the two negated tests to the 8.75 form, and every other geometry hits
						// the break.
						if (!(ResultsLANBENOR.GEOM_ZENLETIX == StringTable.GetString(919))) {
							if (!(ResultsLANBENOR.GEOM_ZENLETIX == StringTable.GetString(926))) {
								break;
							}
						}
						friction = louverFriction * 8.75 / Math.Pow(reynolds, 0.279);
					}
					break;
				}
				case 3: {
					effectivePitch = finPitch - ResultsLANBENOR.SPA * Math.Cos(finAngle);
					collarDiameter = ResultsLANBENOR.TDE + 2.0 * ResultsLANBENOR.SPA;
					reynolds = velocity / areaRatio * collarDiameter * density / viscosity;
					expA = -0.141 * Math.Pow(finPitch / ResultsLANBENOR.PL, 0.0512) * Math.Pow(ResultsLANBENOR.PD / ResultsLANBENOR.XF, -0.472) * Math.Pow(ResultsLANBENOR.PL / ResultsLANBENOR.PT, 0.35) * Math.Pow(ResultsLANBENOR.PT / hydraulicDiameter, 0.449 * (ResultsLANBENOR.PD / ResultsLANBENOR.XF)) * Math.Pow(ResultsLANBENOR.NR, -0.049 + 0.237 * (ResultsLANBENOR.PD / ResultsLANBENOR.XF));
					expB = -0.562 * Math.Pow(Math.Log(reynolds), -0.0923) * Math.Pow(ResultsLANBENOR.NR, 0.013);
					expC = 0.302 * Math.Pow(reynolds, 0.03) * Math.Pow(ResultsLANBENOR.PT / collarDiameter, 0.026);
					expD = -0.306 + 3.63 * ResultsLANBENOR.PD / ResultsLANBENOR.XF;
					// For wavy fins, a GEOM_ZENLETIX not listed here leaves friction at 0.
					if (ResultsLANBENOR.GEOM_ZENLETIX == StringTable.GetString(933) || (ResultsLANBENOR.GEOM_ZENLETIX == StringTable.GetString(940) || ResultsLANBENOR.GEOM_ZENLETIX == StringTable.GetString(947))) {
						// Entries 933, 940 and 947 share the 0.2036 prefactor; entry 954 uses
						// 0.2452 with the same exponents.
						friction = 0.2036 * Math.Pow(reynolds, expA) * Math.Pow(ResultsLANBENOR.PD / ResultsLANBENOR.XF, expB) * Math.Pow(effectivePitch / ResultsLANBENOR.PL, expC) * Math.Pow(ResultsLANBENOR.PL / collarDiameter, expD) * Math.Pow(collarDiameter / hydraulicDiameter, 0.383) * Math.Pow(ResultsLANBENOR.PL / ResultsLANBENOR.PT, -0.247);
					}
					else if (ResultsLANBENOR.GEOM_ZENLETIX == StringTable.GetString(954)) {
						friction = 0.2452 * Math.Pow(reynolds, expA) * Math.Pow(ResultsLANBENOR.PD / ResultsLANBENOR.XF, expB) * Math.Pow(effectivePitch / ResultsLANBENOR.PL, expC) * Math.Pow(ResultsLANBENOR.PL / collarDiameter, expD) * Math.Pow(collarDiameter / hydraulicDiameter, 0.383) * Math.Pow(ResultsLANBENOR.PL / ResultsLANBENOR.PT, -0.247);
					}
					break;
				}
				case 4: {
					collarDiameter = ResultsLANBENOR.TDE + 2.0 * ResultsLANBENOR.SPA;
					reynolds = velocity / areaRatio * collarDiameter * density / viscosity;
					// Sectional areas for the fin-and-tube split. The friction is a fin part
					// weighted by AF/totalArea plus a tube part weighted by the remainder and by 1
					// − SPA/finPitch.
					tubeCrossSection = Math.PI * ResultsLANBENOR.TDE * ResultsLANBENOR.TDE / 4.0 * ResultsLANBENOR.NR * tubesPerRow;
					tubeSpacingArea = ResultsLANBENOR.PL * ResultsLANBENOR.NR * (ResultsLANBENOR.PL - ResultsLANBENOR.TDE);
					pitchRatio = ResultsLANBENOR.PT / ResultsLANBENOR.TDE;
					tubeFriction = 21.3 * Math.Pow(pitchRatio - 1.0, -0.33) * Math.Pow(reynolds, -0.525);
					finFriction = 0.635 * Math.Pow(reynolds, -0.521) * Math.Pow(ResultsLANBENOR.PT / ResultsLANBENOR.TDE, 1.318);
					tubeTerm = 1.12 * tubeFriction * ResultsLANBENOR.NR * tubeSpacingArea / tubeCrossSection / 8.0;
					// Three geometry variants; 961 scales the fin part by 0.7, 919 uses it
					// unscaled, and 968 recomputes both parts with smaller constants and without
					// the 1.12 factor. Other geometries leave friction at 0.
					if (ResultsLANBENOR.GEOM_ZENLETIX == StringTable.GetString(961)) {
						friction = 0.7 * Math.Pow(ResultsLANBENOR.PD / ResultsLANBENOR.XF, -0.55) * finFriction * ResultsLANBENOR.AF / totalArea + tubeTerm * (1.0 - ResultsLANBENOR.AF / totalArea) * (1.0 - ResultsLANBENOR.SPA / finPitch);
					}
					else if (ResultsLANBENOR.GEOM_ZENLETIX == StringTable.GetString(919)) {
						friction = Math.Pow(ResultsLANBENOR.PD / ResultsLANBENOR.XF, -0.55) * finFriction * ResultsLANBENOR.AF / totalArea + tubeTerm * (1.0 - ResultsLANBENOR.AF / totalArea) * (1.0 - ResultsLANBENOR.SPA / finPitch);
					}
					else if (ResultsLANBENOR.GEOM_ZENLETIX == StringTable.GetString(968)) {
						tubeFriction = 1.42 * Math.Pow(pitchRatio - 1.0, -0.33) * Math.Pow(reynolds, -0.525);
						finFriction = 0.508 * Math.Pow(reynolds, -0.521) * Math.Pow(ResultsLANBENOR.PT / ResultsLANBENOR.TDE, 1.318);
						tubeTerm = tubeFriction * ResultsLANBENOR.NR * tubeSpacingArea / tubeCrossSection / 8.0;
						friction = 0.575 * Math.Pow(ResultsLANBENOR.PD / ResultsLANBENOR.XF, -0.55) * finFriction * ResultsLANBENOR.AF / totalArea + tubeTerm * (1.0 - ResultsLANBENOR.AF / totalArea) * (1.0 - ResultsLANBENOR.SPA / finPitch);
					}
					break;
				}
				case 5: {
					maxVelocity = velocity * (ResultsLANBENOR.PT / (ResultsLANBENOR.PT - ResultsLANBENOR.TDE));
					tubeReynolds = maxVelocity * ResultsLANBENOR.TDE * density / viscosity;
					transverseRatio = ResultsLANBENOR.PT / ResultsLANBENOR.TDE;
					longitudinalRatio = ResultsLANBENOR.PL / ResultsLANBENOR.TDE;
					// Inline bank friction: a laminar part falling as 1/Re, plus a turbulent part
					// weighted by 1 − exp(−(Re + 1000)/2000). At Re = 1000 that weight is 1 − e⁻¹
					// ≈ 0.632.
					laminarBase = 879.645943005142 * (Math.Pow(Math.Pow(longitudinalRatio, 0.5) - 0.6, 2.0) + 0.75) / (4.0 * transverseRatio * longitudinalRatio - Math.PI) / Math.Pow(transverseRatio, 1.6);
					double laminarTerm;
					laminarTerm = laminarBase / tubeReynolds;
					turbulentTerm = ((0.22 + 1.2 * Math.Pow(1.0 - 0.94 / longitudinalRatio, 0.6) / Math.Pow(transverseRatio - 0.85, 1.3)) * Math.Pow(10.0, 0.47 * (longitudinalRatio / transverseRatio - 1.5)) + 0.03 * (longitudinalRatio - 1.0) * (transverseRatio - 1.0)) / Math.Pow(tubeReynolds, 0.1 * longitudinalRatio / transverseRatio);
					blendFactor = 1.0 - Math.Exp(-(tubeReynolds + 1000.0) / 2000.0);
					friction = laminarTerm + turbulentTerm * blendFactor;
					// The bank pressure drop is taken from per-row friction, NR rows and the
					// peak-velocity dynamic pressure, then converted back into the area-weighted
					// friction form. The common formula after the switch therefore returns this
					// same drop.
					pressureDrop = friction * ResultsLANBENOR.NR * density * Math.Pow(maxVelocity, 2.0) / 2.0;
					massVelocity = velocity / areaRatio * density;
					friction = pressureDrop * 2.0 * density / Math.Pow(massVelocity, 2.0) / (totalArea / freeFlowArea);
					break;
				}
				case 6: {
					diagonalPitch = Math.Pow(Math.Pow(ResultsLANBENOR.PL, 2.0) + Math.Pow(ResultsLANBENOR.PT / 2.0, 2.0), 0.5);
					if (diagonalPitch < (ResultsLANBENOR.PT + ResultsLANBENOR.TDE) / 2.0) {
						maxVelocity = velocity * ResultsLANBENOR.PT / 2.0 / (diagonalPitch - ResultsLANBENOR.TDE);
						// When the diagonal gap governs, one row fewer is counted in the pressure
						// drop.
						effectiveRows = ResultsLANBENOR.NR - 1.0;
					}
					else {
						maxVelocity = velocity * (ResultsLANBENOR.PT / (ResultsLANBENOR.PT - ResultsLANBENOR.TDE));
						effectiveRows = ResultsLANBENOR.NR;
					}
					tubeReynolds = maxVelocity * ResultsLANBENOR.TDE * density / viscosity;
					transverseRatio = ResultsLANBENOR.PT / ResultsLANBENOR.TDE;
					longitudinalRatio = ResultsLANBENOR.PL / ResultsLANBENOR.TDE;
					diagonalRatio = Math.Pow(Math.Pow(transverseRatio / 2.0, 2.0) + Math.Pow(longitudinalRatio, 2.0), 0.5);
					// The laminar denominator uses the transverse ratio when longitudinalRatio ≥
					// 0.5·sqrt(2·transverseRatio + 1), and the diagonal ratio otherwise.
					if (longitudinalRatio >= 0.5 * Math.Pow(2.0 * transverseRatio + 1.0, 0.5)) {
						laminarBase = 879.645943005142 * (Math.Pow(Math.Pow(longitudinalRatio, 0.5) - 0.6, 2.0) + 0.75) / (4.0 * transverseRatio * longitudinalRatio - Math.PI) / Math.Pow(transverseRatio, 1.6);
					}
					else {
						laminarBase = 879.645943005142 * (Math.Pow(Math.Pow(longitudinalRatio, 0.5) - 0.6, 2.0) + 0.75) / (4.0 * transverseRatio * longitudinalRatio - Math.PI) / Math.Pow(diagonalRatio, 1.6);
					}
					double laminarTerm;
					laminarTerm = laminarBase / tubeReynolds;
					turbulentTerm = (2.5 + 1.2 / Math.Pow(transverseRatio - 0.85, 1.08) + 0.4 * Math.Pow(longitudinalRatio / transverseRatio - 1.0, 3.0) - 0.01 * Math.Pow(transverseRatio / longitudinalRatio - 1.0, 3.0)) / Math.Pow(tubeReynolds, 0.25);
					// The staggered weight is 1 − exp(−(Re + 200)/1000), which is about 0.632 at
					// Re = 800.
					blendFactor = 1.0 - Math.Exp(-(tubeReynolds + 200.0) / 1000.0);
					friction = laminarTerm + turbulentTerm * blendFactor;
					pressureDrop = friction * effectiveRows * density * Math.Pow(maxVelocity, 2.0) / 2.0;
					massVelocity = velocity / areaRatio * density;
					friction = pressureDrop * 2.0 * density / Math.Pow(massVelocity, 2.0) / (totalArea / freeFlowArea);
					break;
				}
				case 7: {
					pressureDrop = 0.0;
					return;
				}
				case 8: {
					pressureDrop = 0.0;
					return;
				}
			}
			// Pressure drop = f·G²·(totalArea/freeFlowArea)/(2ρ), with G the free-flow mass
			// velocity.
			massVelocity = velocity / areaRatio * density;
			pressureDrop = friction * Math.Pow(massVelocity, 2.0) * (totalArea / freeFlowArea) / (2.0 * density);
			ResultsLANBENOR.F = friction;
			// The dry result stored in shared state carries K_DPA_FIN, but the out value keeps the
			// unscaled drop.
			ResultsLANBENOR.TH_APD_DRY = pressureDrop * ResultsLANBENOR.K_DPA_FIN;
			// With IFLAG at 1 the unscaled drop is multiplied by a wetness factor built from the
			// collar Reynolds number, NR, relativeHumidity and the pitch ratios, then by
			// K_DPA_WET. That wet value becomes both the out value and TH_APD_WET.
			if (ResultsLANBENOR.IFLAG == 1.0) {
				collarDiameter = ResultsLANBENOR.TDE + 2.0 * ResultsLANBENOR.SPA;
				reynolds = velocity / areaRatio * collarDiameter * density / viscosity;
				double wetExpA;
				wetExpA = 0.1911 - 0.023 * Math.Pow(reynolds, 0.5) - 1332.0 / Math.Pow(reynolds, 1.5);
				double wetExpB;
				wetExpB = -0.0233 + 0.0274 * ResultsLANBENOR.NR - 0.0807 * relativeHumidity;
				double wetExpC;
				wetExpC = -0.2621 - (0.0193 * Math.Log(finPitch / collarDiameter) - 0.0426) / Math.Pow(finPitch / collarDiameter, 2.0);
				// A zero fin pitch sets this exponent to 1 after the fact, because the log of
				// finPitch/collarDiameter is infinite at zero.
				if (finPitch == 0.0) {
					wetExpC = 1.0;
				}
				double wetExpD;
				wetExpD = 0.31 + 0.084 * ResultsLANBENOR.NR + 3.7676 * Math.Log(ResultsLANBENOR.NR) / Math.Pow(ResultsLANBENOR.NR, 2.0);
				double wetFactor;
				wetFactor = 1.488 * Math.Pow(reynolds, wetExpA) + Math.Pow(finPitch / collarDiameter, wetExpB) * Math.Pow(ResultsLANBENOR.PT / collarDiameter, wetExpC) * Math.Pow(Math.Pow(ResultsLANBENOR.PT / ResultsLANBENOR.PL, wetExpD), -2.0 * Math.Pow(relativeHumidity, 2.0)) + 3.0 * relativeHumidity;
				pressureDrop = pressureDrop * wetFactor * ResultsLANBENOR.K_DPA_WET;
				ResultsLANBENOR.TH_APD_WET = pressureDrop;
			}
		}

		/// <summary>
		/// Pressure drop in two stages. First a friction-factor result by finType, with K_DPA_FIN
		/// applied inside each correlation, fills F and TH_APD_DRY/WET. Then a K11–K13 geometry fit
		/// at the mean air state replaces TH_APD_DRY, TH_APD_WET, TH_APD_WET3 and the out value.
		/// With IFLAG at 1, wet multipliers from ParameterCache and the heat duties in
		/// ResultsLANBENOR follow.
		/// </summary>
		public void CalculateApdHeatTransferAlt(double relativeHumidity, double dryBulb, double wetBulb, double pressure, double velocity, double finPitch, double finnedLength, double tubesPerRow, int finType, double finAngle, double louverHeight, double louverPitch, out double pressureDrop) {
			pressureDrop = 0.0;
			double specificVolume;
			specificVolume = this.MoistAirDensity(dryBulb, wetBulb, pressure);
			double density;
			density = 1.0 / specificVolume;
			double viscosity;
			viscosity = (0.0455 * dryBulb + 17.055) / 1000000.0;
			double finCount;
			finCount = (int)(finnedLength / finPitch) + 1;
			if (finPitch == 0.0) {
				finCount = 0.0;
			}
			double faceArea;
			faceArea = finnedLength * ResultsLANBENOR.PT * tubesPerRow;
			double freeFlowArea;
			freeFlowArea = (finnedLength - finCount * ResultsLANBENOR.SPA) * (ResultsLANBENOR.PT - ResultsLANBENOR.TDE) * tubesPerRow;
			double areaRatio;
			areaRatio = freeFlowArea / faceArea;
			double tubeArea;
			tubeArea = ResultsLANBENOR.NR * tubesPerRow * Math.PI * ResultsLANBENOR.TDE * (finnedLength - ResultsLANBENOR.SPA * finCount);
			double totalArea;
			totalArea = ResultsLANBENOR.NR * tubesPerRow * finCount * 2.0 * (ResultsLANBENOR.PT * ResultsLANBENOR.PL - Math.PI * Math.Pow(ResultsLANBENOR.TDE, 2.0) / 4.0) + tubeArea;
			double hydraulicDiameter;
			hydraulicDiameter = 4.0 * freeFlowArea * ResultsLANBENOR.NR * ResultsLANBENOR.PL / totalArea;
			double collarDiameter;
			collarDiameter = 0.0;
			double reynolds;
			reynolds = 0.0;
			double expA;
			expA = 0.0;
			double expB;
			expB = 0.0;
			double expC;
			expC = 0.0;
			double expD;
			expD = 0.0;
			double expE;
			expE = 0.0;
			double expF;
			expF = 0.0;
			double expG;
			expG = 0.0;
			double expH;
			expH = 0.0;
			double expI;
			expI = 0.0;
			double louverFriction;
			louverFriction = 0.0;
			double friction;
			friction = 0.0;
			double effectivePitch;
			effectivePitch = 0.0;
			double maxVelocity;
			maxVelocity = 0.0;
			double tubeReynolds;
			tubeReynolds = 0.0;
			double transverseRatio;
			transverseRatio = 0.0;
			double longitudinalRatio;
			longitudinalRatio = 0.0;
			double diagonalRatio;
			diagonalRatio = 0.0;
			double laminarBase;
			laminarBase = 0.0;
			double turbulentTerm;
			turbulentTerm = 0.0;
			double blendFactor;
			blendFactor = 0.0;
			double massVelocity;
			massVelocity = 0.0;
			double diagonalPitch;
			diagonalPitch = 0.0;
			double effectiveRows;
			effectiveRows = 0.0;
			// Both tube-bank frictions are computed before the switch, whatever finType is,
			// because types 5 and 6 use them directly and the layout ratio needs both.
			maxVelocity = velocity * (ResultsLANBENOR.PT / (ResultsLANBENOR.PT - ResultsLANBENOR.TDE));
			tubeReynolds = maxVelocity * ResultsLANBENOR.TDE * density / viscosity;
			transverseRatio = ResultsLANBENOR.PT / ResultsLANBENOR.TDE;
			longitudinalRatio = ResultsLANBENOR.PL / ResultsLANBENOR.TDE;
			laminarBase = 879.645943005142 * (Math.Pow(Math.Pow(longitudinalRatio, 0.5) - 0.6, 2.0) + 0.75) / (4.0 * transverseRatio * longitudinalRatio - Math.PI) / Math.Pow(transverseRatio, 1.6);
			double inlineLaminar;
			inlineLaminar = laminarBase / tubeReynolds;
			turbulentTerm = ((0.22 + 1.2 * Math.Pow(1.0 - 0.94 / longitudinalRatio, 0.6) / Math.Pow(transverseRatio - 0.85, 1.3)) * Math.Pow(10.0, 0.47 * (longitudinalRatio / transverseRatio - 1.5)) + 0.03 * (longitudinalRatio - 1.0) * (transverseRatio - 1.0)) / Math.Pow(tubeReynolds, 0.1 * longitudinalRatio / transverseRatio);
			blendFactor = 1.0 - Math.Exp(-(tubeReynolds + 1000.0) / 2000.0);
			friction = inlineLaminar + turbulentTerm * blendFactor;
			pressureDrop = friction * ResultsLANBENOR.NR * density * Math.Pow(maxVelocity, 2.0) / 2.0;
			massVelocity = velocity / areaRatio * density;
			double inlineFriction;
			inlineFriction = pressureDrop * 2.0 * density / Math.Pow(massVelocity, 2.0) / (totalArea / freeFlowArea);
			diagonalPitch = Math.Pow(Math.Pow(ResultsLANBENOR.PL, 2.0) + Math.Pow(ResultsLANBENOR.PT / 2.0, 2.0), 0.5);
			if (diagonalPitch < (ResultsLANBENOR.PT + ResultsLANBENOR.TDE) / 2.0) {
				maxVelocity = velocity * ResultsLANBENOR.PT / 2.0 / (diagonalPitch - ResultsLANBENOR.TDE);
				effectiveRows = ResultsLANBENOR.NR - 1.0;
			}
			else {
				maxVelocity = velocity * (ResultsLANBENOR.PT / (ResultsLANBENOR.PT - ResultsLANBENOR.TDE));
				effectiveRows = ResultsLANBENOR.NR;
			}
			tubeReynolds = maxVelocity * ResultsLANBENOR.TDE * density / viscosity;
			transverseRatio = ResultsLANBENOR.PT / ResultsLANBENOR.TDE;
			longitudinalRatio = ResultsLANBENOR.PL / ResultsLANBENOR.TDE;
			diagonalRatio = Math.Pow(Math.Pow(transverseRatio / 2.0, 2.0) + Math.Pow(longitudinalRatio, 2.0), 0.5);
			if (longitudinalRatio >= 0.5 * Math.Pow(2.0 * transverseRatio + 1.0, 0.5)) {
				laminarBase = 879.645943005142 * (Math.Pow(Math.Pow(longitudinalRatio, 0.5) - 0.6, 2.0) + 0.75) / (4.0 * transverseRatio * longitudinalRatio - Math.PI) / Math.Pow(transverseRatio, 1.6);
			}
			else {
				laminarBase = 879.645943005142 * (Math.Pow(Math.Pow(longitudinalRatio, 0.5) - 0.6, 2.0) + 0.75) / (4.0 * transverseRatio * longitudinalRatio - Math.PI) / Math.Pow(diagonalRatio, 1.6);
			}
			double staggeredLaminar;
			staggeredLaminar = laminarBase / tubeReynolds;
			turbulentTerm = (2.5 + 1.2 / Math.Pow(transverseRatio - 0.85, 1.08) + 0.4 * Math.Pow(longitudinalRatio / transverseRatio - 1.0, 3.0) - 0.01 * Math.Pow(transverseRatio / longitudinalRatio - 1.0, 3.0)) / Math.Pow(tubeReynolds, 0.25);
			blendFactor = 1.0 - Math.Exp(-(tubeReynolds + 200.0) / 1000.0);
			friction = staggeredLaminar + turbulentTerm * blendFactor;
			pressureDrop = friction * effectiveRows * density * Math.Pow(maxVelocity, 2.0) / 2.0;
			massVelocity = velocity / areaRatio * density;
			double staggeredFriction;
			staggeredFriction = pressureDrop * 2.0 * density / Math.Pow(massVelocity, 2.0) / (totalArea / freeFlowArea);
			double layoutFriction;
			// The inline/staggered friction ratio; it is added to friction below when TB_LAYOUT
			// matches.
			layoutFriction = inlineFriction / staggeredFriction;
			switch (finType) {
				case 1: {
					collarDiameter = ResultsLANBENOR.TDE + 2.0 * ResultsLANBENOR.SPA;
					reynolds = velocity / areaRatio * collarDiameter * density / viscosity;
					expA = 1.25 * (-0.764 + 0.739 * (ResultsLANBENOR.PT / ResultsLANBENOR.PL) + 0.177 * (finPitch / collarDiameter) - 0.00758 / ResultsLANBENOR.NR);
					expB = -15.689 + 64.021 / Math.Log(reynolds);
					expC = 1.696 - 15.696 / Math.Log(reynolds);
					// Same plain-fin friction as CalculateApdHeatTransfer, but with K_DPA_FIN
					// applied here rather than on the final drop.
					friction = ResultsLANBENOR.K_DPA_FIN * 0.0149 * Math.Pow(reynolds, expA) * Math.Pow(ResultsLANBENOR.PT / ResultsLANBENOR.PL, expB) * Math.Pow(finPitch / collarDiameter, expC);
					break;
				}
				case 2: {
					collarDiameter = ResultsLANBENOR.TDE + 2.0 * ResultsLANBENOR.SPA;
					reynolds = velocity / areaRatio * collarDiameter * density / viscosity;
					expE = 0.160425 - 0.0101 * Math.Pow(finPitch / ResultsLANBENOR.PL, 0.58) * Math.Pow(louverHeight / louverPitch, -2.0) * Math.Log(totalArea / tubeArea) * Math.Pow(ResultsLANBENOR.PL / ResultsLANBENOR.PT, 1.9);
					expF = -6.4367 * (1.0 / Math.Log(reynolds));
					expG = 0.07191 * Math.Log(reynolds);
					expH = -2.0585 * Math.Pow(finPitch / ResultsLANBENOR.PT, 1.67) * Math.Log(reynolds);
					expI = 0.1036 * Math.Log(ResultsLANBENOR.PL / ResultsLANBENOR.PT);
					louverFriction = 0.06393 * Math.Pow(reynolds, expE) * Math.Pow(finPitch / collarDiameter, expF) * Math.Pow(hydraulicDiameter / collarDiameter, expG) * Math.Pow(louverHeight / louverPitch, expH) * Math.Pow(ResultsLANBENOR.NR, expI) * Math.Pow(Math.Log(reynolds) - 4.0, -1.093);
					// A single louver form with the 8.575 prefactor is used for every geometry,
					// unlike the geometry-keyed forms in CalculateApdHeatTransfer.
					friction = ResultsLANBENOR.K_DPA_FIN * louverFriction * 8.575 * (0.7113 * Math.Pow(velocity, 0.21)) / Math.Pow(reynolds, 0.279);
					break;
				}
				// Types 3 and 4 share one wavy-fin friction with a 0.2 prefactor.
				case 3:
				case 4: {
					effectivePitch = finPitch - ResultsLANBENOR.SPA * Math.Cos(finAngle);
					collarDiameter = ResultsLANBENOR.TDE + 2.0 * ResultsLANBENOR.SPA;
					reynolds = velocity / areaRatio * collarDiameter * density / viscosity;
					expA = -0.141 * Math.Pow(finPitch / ResultsLANBENOR.PL, 0.0512) * Math.Pow(ResultsLANBENOR.PD / ResultsLANBENOR.XF, -0.472) * Math.Pow(ResultsLANBENOR.PL / ResultsLANBENOR.PT, 0.35) * Math.Pow(ResultsLANBENOR.PT / hydraulicDiameter, 0.449 * (ResultsLANBENOR.PD / ResultsLANBENOR.XF)) * Math.Pow(ResultsLANBENOR.NR, -0.049 + 0.237 * (ResultsLANBENOR.PD / ResultsLANBENOR.XF));
					expB = -0.562 * Math.Pow(Math.Log(reynolds), -0.0923) * Math.Pow(ResultsLANBENOR.NR, 0.013);
					expC = 0.302 * Math.Pow(reynolds, 0.03) * Math.Pow(ResultsLANBENOR.PT / collarDiameter, 0.026);
					expD = -0.306 + 3.63 * ResultsLANBENOR.PD / ResultsLANBENOR.XF;
					friction = ResultsLANBENOR.K_DPA_FIN * 0.2 * Math.Pow(reynolds, expA) * Math.Pow(ResultsLANBENOR.PD / ResultsLANBENOR.XF, expB) * Math.Pow(effectivePitch / ResultsLANBENOR.PL, expC) * Math.Pow(ResultsLANBENOR.PL / collarDiameter, expD) * Math.Pow(collarDiameter / hydraulicDiameter, 0.383) * Math.Pow(ResultsLANBENOR.PL / ResultsLANBENOR.PT, -0.247);
					break;
				}
				case 5: {
					friction = inlineFriction;
					break;
				}
				case 6: {
					friction = staggeredFriction;
					break;
				}
				// Types 7 and 8 return before any shared result is written. A finType outside 1–8
				// matches no case and keeps the raw staggered sum left in friction just above.
				case 7: {
					pressureDrop = 0.0;
					return;
				}
				case 8: {
					pressureDrop = 0.0;
					return;
				}
			}
			// The layout ratio is added to the friction factor here, while the dry film method
			// multiplies j by its ratio.
			if (ResultsLANBENOR.TB_LAYOUT == StringTable.GetString(885)) {
				friction += layoutFriction;
			}
			massVelocity = velocity / areaRatio * density;
			pressureDrop = friction * Math.Pow(massVelocity, 2.0) * (totalArea / freeFlowArea) / (2.0 * density);
			ResultsLANBENOR.F = friction;
			// TH_APD_DRY is the same value as pressureDrop above, and TH_APD_WET starts as a copy
			// for the case where IFLAG is not 1.
			ResultsLANBENOR.TH_APD_DRY = friction * Math.Pow(massVelocity, 2.0) * (totalArea / freeFlowArea) / (2.0 * density);
			ResultsLANBENOR.TH_APD_WET = ResultsLANBENOR.TH_APD_DRY;
			double meanTemperature;
			double meanHumidity;
			double velocityFactor;
			if (ResultsLANBENOR.IFLAG == 1.0) {
				collarDiameter = ResultsLANBENOR.TDE + 2.0 * ResultsLANBENOR.SPA;
				reynolds = velocity / areaRatio * collarDiameter * density / viscosity;
				double wetExpA;
				wetExpA = 0.1911 - 0.023 * Math.Pow(reynolds, 0.5) - 1332.0 / Math.Pow(reynolds, 1.5);
				double wetExpB;
				wetExpB = -0.0233 + 0.0274 * ResultsLANBENOR.NR - 0.0807 * relativeHumidity;
				double wetExpC;
				wetExpC = -0.2621 - (0.0193 * Math.Log(finPitch / collarDiameter) - 0.0426) / Math.Pow(finPitch / collarDiameter, 2.0);
				if (finPitch == 0.0) {
					wetExpC = 1.0;
				}
				double wetExpD;
				wetExpD = 0.31 + 0.084 * ResultsLANBENOR.NR + 3.7676 * Math.Log(ResultsLANBENOR.NR) / Math.Pow(ResultsLANBENOR.NR, 2.0);
				double wetFactor;
				wetFactor = 1.488 * Math.Pow(reynolds, wetExpA) + Math.Pow(finPitch / collarDiameter, wetExpB) * Math.Pow(ResultsLANBENOR.PT / collarDiameter, wetExpC) * Math.Pow(Math.Pow(ResultsLANBENOR.PT / ResultsLANBENOR.PL, wetExpD), -2.0 * Math.Pow(relativeHumidity, 2.0)) + 3.0 * relativeHumidity;
				ParameterCache.GetInstance().GetParameterValue(StringTable.GetString(975));
				ParameterCache.GetInstance().GetParameterValue(StringTable.GetString(984));
				// The wet value scales the stored dry drop by the wetness factor and K_DPA_WET.
				pressureDrop = ResultsLANBENOR.TH_APD_DRY * wetFactor * ResultsLANBENOR.K_DPA_WET;
				ResultsLANBENOR.TH_APD_WET = pressureDrop;
			}
			// From here on, the air state is the mean of the entering and leaving conditions held
			// in ResultsLANBENOR, not the dryBulb and wetBulb arguments.
			meanTemperature = (dryBulb + ResultsLANBENOR.TH_LAT_DB) / 2.0;
			// Mean absolute humidity between TH_EAU_ABS and TH_LAU_ABS.
			meanHumidity = (ResultsLANBENOR.TH_EAU_ABS + ResultsLANBENOR.TH_LAU_ABS) / 2.0;
			viscosity = (0.0455 * meanTemperature + 17.055) / 1000000.0;
			// Ideal-gas specific volume with a fixed constant in place of the pressure argument:
			// at 20 °C and W = 0.01 it gives 0.0045546·293.15·0.632 ≈ 0.844, a density of about
			// 1.185.
			specificVolume = 0.0045546 * (meanTemperature + 273.15) * (0.622 + meanHumidity);
			density = 1.0 / specificVolume;
			// Fourth-root correction on ρ/μ; it equals 1 when ρ/μ is 66628. For example, ρ = 1.2
			// and μ = 1.8·10⁻⁵ give about 1.0001.
			velocityFactor = Math.Pow(density / viscosity / 66628.0, 0.25);
			// All three coefficients at zero is taken as not yet loaded; they are then fetched
			// together from Geometries by GEOM_ZENLETIX and GEOM.
			if (ResultsLANBENOR.K11_GEOM == 0.0 && ResultsLANBENOR.K12_GEOM == 0.0 && ResultsLANBENOR.K13_GEOM == 0.0) {
				Geometry geometry;
				geometry = Geometries.GetInstance().FindGeometry(ResultsLANBENOR.GEOM_ZENLETIX, ResultsLANBENOR.GEOM);
				ResultsLANBENOR.K11_GEOM = geometry.K11;
				ResultsLANBENOR.K12_GEOM = geometry.K12;
				ResultsLANBENOR.K13_GEOM = geometry.K13;
			}
			// SURF entry 909 uses K11·v^K13/PA^K12. Every other surface uses (K11 + K12/PA)·v^K13.
			// Both scale by NR, the viscosity factor and 9.81.
			if (ResultsLANBENOR.SURF == StringTable.GetString(909)) {
				pressureDrop = ResultsLANBENOR.K11_GEOM * Math.Pow(velocity, ResultsLANBENOR.K13_GEOM) / Math.Pow(ResultsLANBENOR.PA, ResultsLANBENOR.K12_GEOM) * ResultsLANBENOR.NR * velocityFactor * 9.81;
			}
			else {
				pressureDrop = (ResultsLANBENOR.K11_GEOM + ResultsLANBENOR.K12_GEOM / ResultsLANBENOR.PA) * Math.Pow(velocity, ResultsLANBENOR.K13_GEOM) * ResultsLANBENOR.NR * velocityFactor * 9.81;
			}
			// For SURF entry 993 the drop is raised by max(1.06 − 0.01·NR, 1): 4% for 2 rows, and
			// no change from 6 rows up.
			if (ResultsLANBENOR.SURF == StringTable.GetString(993)) {
				pressureDrop = pressureDrop * Math.Max(1.06 - 0.01 * ResultsLANBENOR.NR, 1.0);
			}
			// From here on, the dry, wet and wet3 figures and the out value all come from the
			// geometry fit. Of the friction-factor stage above, only F is left in shared state.
			ResultsLANBENOR.TH_APD_DRY = pressureDrop;
			ResultsLANBENOR.TH_APD_WET = ResultsLANBENOR.TH_APD_DRY;
			ResultsLANBENOR.TH_APD_WET3 = ResultsLANBENOR.TH_APD_DRY;
			// Wet adjustments use six coefficients from ParameterCache and the latent, sensible
			// and total duties already stored in ResultsLANBENOR; a zero TH_TOT_HTA or TH_LAT_HTA
			// would divide by zero.
			if (ResultsLANBENOR.IFLAG == 1.0) {
				double pressureFactor;
				pressureFactor = 1.0;
				double wetCoefA;
				wetCoefA = ParameterCache.GetInstance().GetParameterValue(StringTable.GetString(975));
				double wetCoefB;
				wetCoefB = ParameterCache.GetInstance().GetParameterValue(StringTable.GetString(984));
				double wetCoefC;
				wetCoefC = ParameterCache.GetInstance().GetParameterValue(StringTable.GetString(996));
				double wetCoefD;
				wetCoefD = ParameterCache.GetInstance().GetParameterValue(StringTable.GetString(1005));
				double wetCoefE;
				wetCoefE = ParameterCache.GetInstance().GetParameterValue(StringTable.GetString(1014));
				double wetCoefF;
				wetCoefF = ParameterCache.GetInstance().GetParameterValue(StringTable.GetString(1023));
				double condensateFlow;
				// Condensate rate from the air mass flow and the drop in absolute humidity across
				// the coil, scaled by 3600.
				condensateFlow = ResultsLANBENOR.TH_MAS_MA_FL * (ResultsLANBENOR.TH_EAU_ABS - ResultsLANBENOR.TH_LAU_ABS) * 3600.0;
				// When OP_02 is 4, the latent-share term is also multiplied by wetCoefC; otherwise
				// wetCoefA alone scales it.
				if (ResultsLANBENOR.OP_02 == 4.0) {
					pressureFactor = 1.0 + wetCoefC * wetCoefA * (ResultsLANBENOR.TH_LAT_HTA / ResultsLANBENOR.TH_TOT_HTA * Math.Pow(ResultsLANBENOR.PA, wetCoefB) * collarDiameter * 1000.0 / (ResultsLANBENOR.PT * 1000.0 * ResultsLANBENOR.PL * 1000.0));
				}
				else {
					pressureFactor = 1.0 + wetCoefA * (ResultsLANBENOR.TH_LAT_HTA / ResultsLANBENOR.TH_TOT_HTA * Math.Pow(ResultsLANBENOR.PA, wetCoefB) * collarDiameter * 1000.0 / (ResultsLANBENOR.PT * 1000.0 * ResultsLANBENOR.PL * 1000.0));
				}
				// TH_APD_WET scales the geometry-fit dry drop by the factor just built; it does
				// not scale the out value.
				ResultsLANBENOR.TH_APD_WET = ResultsLANBENOR.TH_APD_DRY * pressureFactor;
				double condensateFactor;
				condensateFactor = 0.0;
				// When OP_04 is 4, wetCoefC multiplies the fin-pitch term; otherwise that term has
				// a coefficient of 1. Fin pitch is scaled by 1000 before it is raised to wetCoefF.
				if (ResultsLANBENOR.OP_04 == 4.0) {
					condensateFactor = ResultsLANBENOR.TH_SEN_HTA / ResultsLANBENOR.TH_TOT_HTA + wetCoefE * (ResultsLANBENOR.TH_LAT_HTA / ResultsLANBENOR.TH_TOT_HTA) * (condensateFlow / ResultsLANBENOR.TH_LAT_HTA + wetCoefC * Math.Pow(finPitch * 1000.0, wetCoefF) + wetCoefD * collarDiameter * 1000.0 / (ResultsLANBENOR.PT * 1000.0 * ResultsLANBENOR.PL * 1000.0));
				}
				else {
					condensateFactor = ResultsLANBENOR.TH_SEN_HTA / ResultsLANBENOR.TH_TOT_HTA + wetCoefE * (ResultsLANBENOR.TH_LAT_HTA / ResultsLANBENOR.TH_TOT_HTA) * (condensateFlow / ResultsLANBENOR.TH_LAT_HTA + 1.0 * Math.Pow(finPitch * 1000.0, wetCoefF) + wetCoefD * collarDiameter * 1000.0 / (ResultsLANBENOR.PT * 1000.0 * ResultsLANBENOR.PL * 1000.0));
				}
				// The factor is floored at 1, so TH_APD_WET3 is never below the dry drop. Above
				// 2.5 a warning is stored under its own table text as key, so repeated calls keep
				// a single entry.
				condensateFactor = Math.Max(condensateFactor, 1.0);
				if (condensateFactor > 2.5) {
					ResultsLANBENOR.dicWarning[StringTable.GetString(1032)] = StringTable.GetString(1032);
				}
				ResultsLANBENOR.TH_APD_WET3 = ResultsLANBENOR.TH_APD_DRY * condensateFactor;
			}
		}

		/// <summary>
		/// Finds the air-side surface state between a fluid at fluidTemperature and air of enthalpy
		/// airEnthalpy. It iterates until the surface and wall temperature guesses each move less
		/// than 0.2 between passes. overallCoefficient comes from the last pass, and
		/// surfaceTemperature is the saturated temperature of the final surface enthalpy. No pass
		/// limit is kept.
		/// </summary>
		public void CalculateSurfaceTemperature(double fluidTemperature, double airEnthalpy, double pressure, double filmCoefficient, int finType, out double overallCoefficient, out double surfaceTemperature) {
			double airTemperature;
			// Starting guesses sit 8 K and 4 K above the fluid, so the first wall-minus-fluid
			// difference is 4 and the enthalpy slope below is finite.
			airTemperature = fluidTemperature + 8.0;
			double wallTemperature;
			wallTemperature = fluidTemperature + 4.0;
			double fluidEnthalpy;
			fluidEnthalpy = this.SaturationEnthalpy(fluidTemperature, pressure);
			double specificHeat;
			// The first pass takes cp at the fluid temperature; every later pass uses cp at the
			// previous wall guess, set at the top of the loop body after the fin parameter is
			// formed.
			specificHeat = this.HumidAirSpecificHeat(fluidTemperature, fluidTemperature, pressure);
			bool iterate;
			iterate = true;
			double surfaceEnthalpy;
			surfaceEnthalpy = 0.0;
			CoilCorrelations correlations = new CoilCorrelations();
			do {
				double finParameter;
				// Fin parameter h·(dh_s/dT)/cp, with the saturation slope taken at the current
				// air-side guess.
				finParameter = filmCoefficient * this.SaturationSlope(airTemperature) / specificHeat;
				double surfaceEfficiency;
				surfaceEfficiency = 0.0;
				// Types 5 and 6 treat the whole surface as fully effective, so the fin-efficiency
				// call is skipped.
				if (finType == 5 || finType == 6) {
					surfaceEfficiency = 1.0;
				}
				else {
					double finEfficiency;
					// The value returned through finEfficiency is reduced linearly by
					// finParameter·DM_SPV/TH_VCON when DM_SPV is positive, then weighted by
					// RA2/RA1 into the surface efficiency.
					correlations.ComputeFlowCoefficient(finParameter, out finEfficiency);
					if (ResultsLANBENOR.DM_SPV > 0.0) {
						finEfficiency = (1.0 - finParameter * ResultsLANBENOR.DM_SPV / ResultsLANBENOR.TH_VCON) * finEfficiency;
					}
					surfaceEfficiency = 1.0 - ResultsLANBENOR.RA2 / ResultsLANBENOR.RA1 * (1.0 - finEfficiency);
				}
				specificHeat = this.HumidAirSpecificHeat(wallTemperature, wallTemperature, pressure);
				double wallEnthalpy;
				wallEnthalpy = this.SaturationEnthalpy(wallTemperature, pressure);
				// Enthalpy-based overall coefficient. The resistances 1/ALFAW, TH_TUB_FF and the
				// two logarithmic terms are scaled by the saturated-enthalpy slope between wall
				// and fluid. The air-side term cp/RA1·(1/(h·η) + TH_FIN_FF) is added, and the
				// reciprocal of the sum is taken.
				overallCoefficient = 1.0 / ((wallEnthalpy - fluidEnthalpy) / (wallTemperature - fluidTemperature) * (1.0 / ResultsLANBENOR.ALFAW + ResultsLANBENOR.TH_TUB_FF + ResultsLANBENOR.TDI * Math.Log(ResultsLANBENOR.TDE / ResultsLANBENOR.TDI) / (2.0 * ResultsLANBENOR.TH_TCON * 1.0) + ResultsLANBENOR.TDI * Math.Log((ResultsLANBENOR.TDE + ResultsLANBENOR.DM_SPV) / ResultsLANBENOR.TDE) / (2.0 * ResultsLANBENOR.TH_VCON * 1.0)) + specificHeat / ResultsLANBENOR.RA1 * (1.0 / (filmCoefficient * surfaceEfficiency) + ResultsLANBENOR.TH_FIN_FF));
				double heatFlux;
				// Heat flux is the enthalpy difference between air and the saturated fluid state
				// times the overall coefficient.
				heatFlux = (airEnthalpy - fluidEnthalpy) * overallCoefficient;
				// Surface enthalpy is the air enthalpy less the drop across the air-side film.
				surfaceEnthalpy = airEnthalpy - heatFlux * (specificHeat / filmCoefficient / ResultsLANBENOR.RA1);
				double newAirTemperature;
				newAirTemperature = 0.0;
				double newWallTemperature;
				newWallTemperature = 0.0;
				if (finType == 5 || finType == 6) {
					// For types 5 and 6 the wall guess is held fixed and only the surface
					// temperature is tested for convergence.
					newAirTemperature = this.WetBulbFromEnthalpy(surfaceEnthalpy, pressure);
					newWallTemperature = wallTemperature;
					if (Math.Abs(newAirTemperature - airTemperature) < 0.2) {
						iterate = false;
					}
				}
				else {
					double effectiveEnthalpy;
					// Separates the surface enthalpy into its RA2 share by removing the RA1 − RA2
					// part held at the wall enthalpy; the next air-side guess is the saturated
					// temperature of that share.
					effectiveEnthalpy = (ResultsLANBENOR.RA1 * surfaceEnthalpy - wallEnthalpy * (ResultsLANBENOR.RA1 - ResultsLANBENOR.RA2)) / ResultsLANBENOR.RA2;
					newAirTemperature = this.WetBulbFromEnthalpy(effectiveEnthalpy, pressure);
					// New wall guess: the fluid temperature plus the heat flux over ALFAW.
					newWallTemperature = fluidTemperature + heatFlux / ResultsLANBENOR.ALFAW;
					if (Math.Abs(newAirTemperature - airTemperature) < 0.2 && Math.Abs(newWallTemperature - wallTemperature) < 0.2) {
						iterate = false;
					}
				}
				// Both guesses are replaced even on the converging pass, so the reported
				// coefficient belongs to the last pass's inputs.
				airTemperature = newAirTemperature;
				wallTemperature = newWallTemperature;
			} while (iterate);
			// Converts the surface enthalpy from the final pass into its saturated temperature.
			surfaceTemperature = this.WetBulbFromEnthalpy(surfaceEnthalpy, pressure);
		}
	}
}
