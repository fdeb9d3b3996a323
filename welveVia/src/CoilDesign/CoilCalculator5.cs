/*
 * Sizes and rates a coil in which a liquid in finned tubes exchanges heat with air. Inputs,
 * intermediate values and results live in the static fields of ResultsLANBENOR, which every method
 * here reads and writes. RunCoilCalculation checks the air speed and rates the coil once.
 * SizeCircuit first estimates NV from a straight-tube pressure drop, then changes NV and NumberR
 * between full ratings until the fluid pressure drop and the power or leaving-air target agree.
 * Each rating runs through InitializeGeometry, which sets fluid properties and surface ratios, may
 * iterate the air flow against a fan curve, and hands one circuit to SolveLeavingFluidTemperature
 * or SolveFluidMassFlow; these march the circuit through CalculateCoilElement and end in
 * FinalizeResults, after which ComputeHeaderPressureDrop and CoilCalculator4.ComputeVolumes run.
 * Because ResultsLANBENOR.LoadInputs copies the inputs over these fields, it must run before any
 * derived value is written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using welveVia;
using OemBatReportDll;

namespace CoilDesign
{
    /// <summary>
    /// Has no fields of its own. Every method works through the static fields of ResultsLANBENOR
    /// and, in SizeCircuit, through a Variables value passed by ref. What a method sees therefore
    /// depends on which methods ran before it in the same calculation.
    /// </summary>
    internal class CoilCalculator5
    {
        internal CoilCalculator5()
        {
        }

        /// <summary>
        /// Runs one rating with the flows already set: LoadInputs, an air-speed check, then
        /// InitializeGeometry bracketed by ReservedHook. It returns 0 on every path, so the outcome
        /// is carried only by errorMessage and the ResultsLANBENOR fields. The status that
        /// InitializeGeometry reports is dropped here.
        /// </summary>
        internal int RunCoilCalculation(Variables variables, ref string errorMessage)
        {
            ResultsLANBENOR.LoadInputs(ref variables);
            // The speed check applies only with no fan selected (OP_VENT 0) and a given
            // TH_AIR_SPD; throughout this file the value -999999 marks an input as not given. A
            // speed of 0.05 or 12 ends the call with the error text, while 2.5 passes. With a fan,
            // InitializeGeometry sets the speed from the fan flow instead.
            if (ResultsLANBENOR.OP_VENT == 0d)
            {
                if (ResultsLANBENOR.TH_AIR_SPD != -999999d)
                {
                    if (ResultsLANBENOR.TH_AIR_SPD < 0.1 || ResultsLANBENOR.TH_AIR_SPD > 10d)
                    {
                        errorMessage = StringTable.GetString(1043);
                        return 0;
                    }
                }
            }
            // ReservedHook is called with false as its first argument here, while SizeCircuit
            // passes true around each trial rating. In both places the second argument is true
            // before the rating and false after it.
            ResultsLANBENOR.ReservedHook(false, true);
            int status = 0;
            // With estimateFlow false, UpdateMassFlow returns at once, so the rating uses the
            // fluid mass flow already held in ResultsLANBENOR. InitializeGeometry resets
            // errorMessage to an empty string on entry, so only an error it raises itself
            // survives.
            this.InitializeGeometry(false, out status, out errorMessage);
            ResultsLANBENOR.ReservedHook(false, false);
            return 0;
        }

        /// <summary>
        /// Sizing mode: finds the number of circuits (NV) and rows (NumberR) that give a fluid
        /// pressure drop close to TH_FPD_RQ while meeting the capacity or leaving-air target. The
        /// results are written to ResultsLANBENOR.NR and NV, and the caller's NV, NumberR and PA are
        /// put back afterwards. Any exception is turned into a generic error text.
        /// </summary>
        internal void SizeCircuit(ref Variables variables, ref string errorMessage)
        {
            try
            {
                // The fluid properties found here at TH_EFT stay in locals. Only specific heat and
                // density are written back, after LoadInputs. Viscosity feeds the header flow
                // factor and the Reynolds number further down.
                CoilCorrelations correlations = new CoilCorrelations();
                double specificHeat = 0d;
                double viscosity = 0d;
                double conductivity = 0d;
                double density = 0d;
                double freezingTemperature = 0d;
                double concentration = variables.TH_FL_PERC;
                double wallViscosity = 0d;
                // firstRun is true only for the first trial rating of the search.
                // InitializeGeometry passes it on to UpdateMassFlow, so only that first rating may
                // replace TH_MAS_F_FL_S with an estimate.
                bool firstRun = true;
                // ILIQ selects the property source. 1 uses the single-variable liquid fit, 2 to 4
                // use fits by concentration that also return a freezing temperature, 5 (read from
                // ResultsLANBENOR) uses the water fit with TH_FP, and any other value takes the
                // properties given in variables.
                if (variables.ILIQ == 1)
                {
                    correlations.EvaluateLiquidFitSingleVariable(variables.TH_EFT, out specificHeat, out viscosity, out conductivity, out density);
                }
                else if (variables.ILIQ == 2)
                {
                    // When TH_FL_PERC_V is given, a sixth-degree polynomial in it replaces the
                    // concentration passed to the fit; otherwise TH_FL_PERC is used as it stands.
                    // The branches for ILIQ 3 and 4 follow the same pattern with their own
                    // coefficients, the same sets InitializeGeometry uses to fill TH_FL_PERC.
                    if (variables.TH_FL_PERC_V != -999999d)
                    {
                        concentration = 8E-11 * Math.Pow(variables.TH_FL_PERC_V, 6d) - 2.0332E-08 * Math.Pow(variables.TH_FL_PERC_V, 5d) + 1.86007E-06 * Math.Pow(variables.TH_FL_PERC_V, 4d) - 6.5882446E-05 * Math.Pow(variables.TH_FL_PERC_V, 3d) - 0.0009783185 * Math.Pow(variables.TH_FL_PERC_V, 2d) + 1.130993024803 * variables.TH_FL_PERC_V + 0.01613428627;
                    }
                    correlations.EvaluateFluidFitRegionOne(concentration, variables.TH_EFT, out specificHeat, out viscosity, out conductivity, out density, out freezingTemperature);
                }
                else if (variables.ILIQ == 3)
                {
                    if (variables.TH_FL_PERC_V != -999999d)
                    {
                        concentration = 8.3E-11 * Math.Pow(variables.TH_FL_PERC_V, 6d) - 2.6857E-08 * Math.Pow(variables.TH_FL_PERC_V, 5d) + 3.164866E-06 * Math.Pow(variables.TH_FL_PERC_V, 4d) - 0.000156198191 * Math.Pow(variables.TH_FL_PERC_V, 3d) + 0.002255936975 * Math.Pow(variables.TH_FL_PERC_V, 2d) + 1.026579816891 * variables.TH_FL_PERC_V + 0.016256454852;
                    }
                    correlations.EvaluateFluidFitRegionTwo(concentration, variables.TH_EFT, out specificHeat, out viscosity, out conductivity, out density, out freezingTemperature);
                    correlations.EvaluateFluidFitRegionTwo(concentration, variables.TH_EFT, out specificHeat, out wallViscosity, out conductivity, out density, out freezingTemperature);
                }
                else if (variables.ILIQ == 4)
                {
                    if (variables.TH_FL_PERC_V != -999999d)
                    {
                        concentration = 1.34E-10 * Math.Pow(variables.TH_FL_PERC_V, 6d) - 3.5353E-08 * Math.Pow(variables.TH_FL_PERC_V, 5d) + 3.535736E-06 * Math.Pow(variables.TH_FL_PERC_V, 4d) - 0.000147831488 * Math.Pow(variables.TH_FL_PERC_V, 3d) + 0.003535380521 * Math.Pow(variables.TH_FL_PERC_V, 2d) + 0.779082669324 * variables.TH_FL_PERC_V + 0.009910944595;
                    }
                    correlations.EvaluateFluidFitRegionThree(concentration, variables.TH_EFT, out specificHeat, out viscosity, out conductivity, out density, out freezingTemperature);
                }
                else if (ResultsLANBENOR.ILIQ == 5)
                {
                    correlations.EvaluateWaterPropertyFit(ResultsLANBENOR.TH_FP, ResultsLANBENOR.TH_EFT, out specificHeat, out viscosity, out conductivity, out density);
                }
                else
                {
                    // With user-given properties no freezing temperature is computed. Unless ILIQ
                    // is 99, the freezing test below then compares TH_EFT with the start value 0.
                    conductivity = variables.TH_CTL;
                    viscosity = variables.TH_RMUL;
                    specificHeat = variables.TH_CPL;
                    density = variables.TH_DL;
                }
                // ILIQ 99 skips the freezing test. The warning entry is emptied first, so a
                // warning left by an earlier call does not linger. At or below the freezing
                // temperature errorMessage is set but sizing goes on; less than 1 degree above it
                // only the warning is stored. Example: with freezing at -10, TH_EFT -10 gives the
                // error and -9.5 the warning.
                if (ResultsLANBENOR.ILIQ != 99)
                {
                    ResultsLANBENOR.dicWarning[StringTable.GetString(1054)] = "";
                    if (variables.TH_EFT <= freezingTemperature)
                    {
                        errorMessage = StringTable.GetString(1065);
                    }
                    else if (variables.TH_EFT < freezingTemperature + 1d)
                    {
                        ResultsLANBENOR.dicWarning[StringTable.GetString(1054)] = StringTable.GetString(1054);
                    }
                }
                // LoadInputs copies the inputs into ResultsLANBENOR again, so the fluid properties
                // found above must be written after this call or they would be overwritten.
                ResultsLANBENOR.LoadInputs(ref variables);
                ResultsLANBENOR.TH_CPL = specificHeat;
                ResultsLANBENOR.TH_DL = density;
                double volumeFlow = 0d;
                // The fluid mass flow is found in one of four ways, tried in order. A required
                // power or a required leaving-air temperature, together with a given flow, uses
                // that flow. A required power with TH_LFT uses a heat balance. A leaving-air
                // target with TH_LFT estimates it from the air side. If none applies, volumeFlow
                // stays 0 and TH_MAS_F_FL_S keeps its loaded value.
                if (variables.TH_TOT_PW_RQ != -999999d && (variables.TH_MAS_F_FL != -999999d || variables.TH_VOL_F_FL != -999999d))
                {
                    // A given volume flow takes precedence over a given mass flow, and only the
                    // volume case also writes TH_MAS_F_FL.
                    if (variables.TH_VOL_F_FL != -999999d)
                    {
                        // A given volume flow (m³/h) is turned into a mass flow (kg/s) with the
                        // density just found. A given mass flow is used as it is.
                        ResultsLANBENOR.TH_MAS_F_FL_S = variables.TH_VOL_F_FL / 3600d * density;
                        ResultsLANBENOR.TH_MAS_F_FL = ResultsLANBENOR.TH_MAS_F_FL_S;
                    }
                    else if (variables.TH_MAS_F_FL != -999999d)
                    {
                        ResultsLANBENOR.TH_MAS_F_FL_S = variables.TH_MAS_F_FL;
                    }
                    // volumeFlow is the mass flow turned back into the units of TH_VOL_F_FL with
                    // the fitted density. It is used only for header sizing, and only when no
                    // volume flow was given.
                    volumeFlow = ResultsLANBENOR.TH_MAS_F_FL_S * 3600d / density;
                }
                else if (variables.TH_LAT_DB_RQ != -999999d && (variables.TH_MAS_F_FL != -999999d || variables.TH_VOL_F_FL != -999999d))
                {
                    if (variables.TH_VOL_F_FL != -999999d)
                    {
                        ResultsLANBENOR.TH_MAS_F_FL_S = variables.TH_VOL_F_FL / 3600d * density;
                        ResultsLANBENOR.TH_MAS_F_FL = ResultsLANBENOR.TH_MAS_F_FL_S;
                    }
                    else if (variables.TH_MAS_F_FL != -999999d)
                    {
                        ResultsLANBENOR.TH_MAS_F_FL_S = variables.TH_MAS_F_FL;
                    }
                    // TH_CAL_FRE records the direction of the exchange: -1 when the entering air
                    // is warmer than the fluid, +1 otherwise. The search below uses the sign to
                    // decide whether the leaving-air target counts as met at or above
                    // TH_LAT_DB_RQ, or at or below it.
                    if (variables.TH_EAT_DB > variables.TH_EFT)
                    {
                        variables.TH_CAL_FRE = -1d;
                    }
                    else
                    {
                        variables.TH_CAL_FRE = 1d;
                    }
                    volumeFlow = ResultsLANBENOR.TH_MAS_F_FL_S * 3600d / density;
                }
                else if (variables.TH_TOT_PW_RQ != -999999d && ResultsLANBENOR.TH_LFT != -999999d)
                {
                    // Heat balance on the fluid: power times 1000 over specific heat times the
                    // absolute fluid temperature change. Example: 50 with specific heat 4186 and a
                    // 5 degree change gives 50000 / 20930 ≈ 2.39. The absolute value keeps the
                    // flow positive for heating and cooling alike.
                    ResultsLANBENOR.TH_MAS_F_FL_S = variables.TH_TOT_PW_RQ * 1000d / (specificHeat * Math.Abs(ResultsLANBENOR.TH_LFT - variables.TH_EFT));
                    ResultsLANBENOR.TH_MAS_F_FL = ResultsLANBENOR.TH_MAS_F_FL_S;
                    volumeFlow = ResultsLANBENOR.TH_MAS_F_FL_S * 3600d / density;
                }
                else if (variables.TH_LAT_DB_RQ != -999999d && ResultsLANBENOR.TH_LFT != -999999d)
                {
                    // Here the fluid flow comes from the air side, so the air mass flow must be
                    // known first. It is taken from the air speed over the finned face when
                    // TH_AIR_SPD is given, otherwise from TH_VOL_A_FL.
                    PsychrometricCoil psychrometrics = new PsychrometricCoil();
                    if (ResultsLANBENOR.TH_AIR_SPD != -999999d)
                    {
                        double finnedLength = variables.DM_FL;
                        // Without DM_FL, the finned length is the total length DM_LG_TOT less a
                        // stored parameter.
                        if (finnedLength == -999999d)
                        {
                            finnedLength = variables.DM_LG_TOT - ParameterCache.GetInstance().GetParameterValue(StringTable.GetString(1076));
                        }
                        // The reference air density is derived only when it was not given. The
                        // entering wet bulb is found first, from relative humidity TH_EAU_REL or,
                        // failing that, from absolute humidity, by way of the moist-air enthalpy.
                        if (ResultsLANBENOR.TH_REF_AD_DEN == -999999d)
                        {
                            if (variables.TH_EAU_REL != -999999d && variables.TH_EAT_DB != -999999d && variables.TH_REF_AP != -999999d)
                            {
                                // The usual psychrometric steps. Vapour pressure is the saturation
                                // pressure at the dry bulb times relative humidity / 100. The
                                // humidity ratio is 0.622 p / (P − p). The enthalpy is (0.24 +
                                // 0.46 W) T + 595 W in kilocalories per kilogram, times 4186.8 to
                                // give joules.
                                double vapourPressure = psychrometrics.SaturationPressure(variables.TH_EAT_DB) * ResultsLANBENOR.TH_EAU_REL / 100d;
                                double humidityRatio = 0.622 * vapourPressure / (variables.TH_REF_AP - vapourPressure);
                                double enthalpy = ((0.24 + 0.46 * humidityRatio) * variables.TH_EAT_DB + humidityRatio * 595d) * 4186.8;
                                ResultsLANBENOR.TH_EAT_WB = psychrometrics.WetBulbFromEnthalpy(enthalpy, variables.TH_REF_AP);
                            }
                            else if (ResultsLANBENOR.TH_EAU_ABS != -999999d && variables.TH_EAT_DB != -999999d && variables.TH_REF_AP != -999999d)
                            {
                                double enthalpy = ((0.24 + 0.46 * ResultsLANBENOR.TH_EAU_ABS) * variables.TH_EAT_DB + ResultsLANBENOR.TH_EAU_ABS * 595d) * 4186.8;
                                ResultsLANBENOR.TH_EAT_WB = psychrometrics.WetBulbFromEnthalpy(enthalpy, variables.TH_REF_AP);
                            }
                            psychrometrics.DryAirDensity(variables.TH_EAT_DB, ResultsLANBENOR.TH_EAT_WB, variables.TH_REF_AP);
                            double moistAirValue = psychrometrics.MoistAirDensity(variables.TH_EAT_DB, ResultsLANBENOR.TH_EAT_WB, variables.TH_REF_AP);
                            // The MoistAirDensity result is inverted and scaled by 1 + TH_EAU_ABS.
                            // InitializeGeometry takes the same inverse for TH_LAD.
                            ResultsLANBENOR.TH_REF_AD_DEN = (1d + ResultsLANBENOR.TH_EAU_ABS) / moistAirValue;
                        }
                        // DM_FL and DM_FH are each divided by 1000 elsewhere, so their product is
                        // divided by 1000000 here. Example: speed 2.5 over 1000 by 500 gives 2.5 ×
                        // 0.5 = 1.25, times the density.
                        ResultsLANBENOR.TH_MAS_MA_FL = ResultsLANBENOR.TH_AIR_SPD * (finnedLength * variables.DM_FH) / 1000000d * ResultsLANBENOR.TH_REF_AD_DEN;
                    }
                    if (ResultsLANBENOR.TH_MAS_MA_FL == -999999d)
                    {
                        ResultsLANBENOR.TH_MAS_MA_FL = ResultsLANBENOR.TH_VOL_A_FL / 3600d * ResultsLANBENOR.TH_REF_AD_DEN;
                    }
                    if (variables.TH_EAT_DB > variables.TH_EFT)
                    {
                        variables.TH_CAL_FRE = -1d;
                    }
                    else
                    {
                        variables.TH_CAL_FRE = 1d;
                    }
                    // IMODO 1 makes UpdateMassFlow compute TH_MAS_F_FL_S from the air-side target,
                    // using the TH_MAS_MA_FL just set. The result is copied into TH_MAS_F_FL, so
                    // the first rating starts from it.
                    ResultsLANBENOR.IMODO = 1;
                    UpdateMassFlow(true);
                    ResultsLANBENOR.TH_MAS_F_FL = ResultsLANBENOR.TH_MAS_F_FL_S;
                    volumeFlow = ResultsLANBENOR.TH_MAS_F_FL_S * 3600d / density;
                }
                // Header sizing uses the flow scaled by a factor built from stored parameters,
                // built the same way as in ComputeHeaderPressureDrop. Example: base 1.2, viscosity
                // 0.002 with exponent 0.2 gives (0.002 / 0.00100274)^0.2 ≈ 1.148. A reference drop
                // of 40 against TH_FPD_RQ 20 gives √2 ≈ 1.414, so the factor is about 1.95.
                ParameterCache parameters = ParameterCache.GetInstance();
                double baseFactor = parameters.GetParameterValue(StringTable.GetString(1085));
                double viscosityExponent = parameters.GetParameterValue(StringTable.GetString(1094));
                double referencePressureDrop = parameters.GetParameterValue(StringTable.GetString(1103));
                parameters.GetParameterValue(StringTable.GetString(1112));
                double flowFactor = 1d;
                // OP_31 2 leaves out the base factor, and OP_31 4 halves the result.
                if (variables.OP_31 != 2)
                {
                    flowFactor *= baseFactor;
                }
                flowFactor *= Math.Pow(viscosity / 0.00100274, viscosityExponent);
                // Math.Max keeps this term at 1 or more, so a required drop above the reference
                // never shrinks the header flow.
                flowFactor *= Math.Max(1d, Math.Pow(referencePressureDrop / variables.TH_FPD_RQ, 0.5));
                if (variables.OP_31 == 4)
                {
                    flowFactor /= 2d;
                }
                // ESTIMATE is set by UpdateMassFlow when it estimates the flow from the
                // leaving-air target. Unless MATCH is set, the header is then sized for 15 % more
                // flow.
                if (ResultsLANBENOR.ESTIMATE && !ResultsLANBENOR.MATCH)
                {
                    flowFactor *= 1.15;
                }
                double headerFlow = 0d;
                if (variables.TH_VOL_F_FL != -999999d)
                {
                    headerFlow = variables.TH_VOL_F_FL * 1000d * flowFactor;
                }
                else
                {
                    headerFlow = volumeFlow * 1000d * flowFactor;
                }
                // The header size is chosen only when none was given, from the flow per NC.
                if (variables.OP_HDR_SZ_ID == -999999d)
                {
                    variables.OP_HDR_SZ_ID = XML_T_HDRS_SELECT.GetInstance().GetOpHdrSzId(headerFlow / ResultsLANBENOR.NC);
                }
                int originalCircuits = 0;
                double originalRows = 0d;
                double originalFinPitch = 0d;
                // tolerance bounds the relative error of the first NV estimate. tubeDropFraction
                // is the share of TH_FPD_RQ allowed for the tubes. velocityFactor multiplies area
                // and density to give the starting flow per circuit.
                double tolerance = parameters.GetParameterValue(StringTable.GetString(1121));
                double tubeDropFraction = parameters.GetParameterValue(StringTable.GetString(1130));
                double velocityFactor = parameters.GetParameterValue(StringTable.GetString(1139));
                double targetTubeDrop = variables.TH_FPD_RQ * tubeDropFraction;
                double innerDiameter = variables.TUBO_SCAMBIO.TDI / 1000d;
                // Mass flow in one circuit at velocityFactor: π/4 d² × velocityFactor × density.
                // Example: TDI 8 gives d = 0.008 and an area of 5.03e-5, so with a factor of 1 and
                // density 1000 the flow is about 0.0503.
                double circuitMassFlow = velocityFactor * (0.7853981633974483 * Math.Pow(innerDiameter, 2d)) * density;
                double relativeError = 1d;
                // Reynolds number 4 m / (π d μ), with the Blasius friction factor above 2000 and
                // 64 / Re below. Example: Re 10000 gives 0.3164 / 10 = 0.0316, and Re 1000 gives
                // 0.064. The factor is computed once here and reused by the estimate loop.
                double reynolds = 4d * circuitMassFlow / (Math.PI * innerDiameter * viscosity);
                double friction = 0d;
                if (reynolds > 2000d)
                {
                    friction = 0.3164 / Math.Pow(reynolds, 0.25);
                }
                else
                {
                    friction = 64d / reynolds;
                }
                // rowsIncreased and rowsDecreased record which way rows have moved, so the search
                // stops instead of swinging back and forth. bestCircuits and bestRows keep the
                // last configuration recorded before a row change and start at 0. Rows stay within
                // 1 to 12 and NV at 1 or more.
                bool stopSearch = false;
                bool rowsIncreased = false;
                bool rowsDecreased = false;
                int bestCircuits = 0;
                double bestRows = 0d;
                int minCircuits = 1;
                double maxRows = 12d;
                double minRows = 1d;
                // The caller's NV, NumberR and PA are saved here and put back at the end. The
                // search itself works on variables.
                originalCircuits = variables.NV;
                originalRows = variables.NumberR;
                originalFinPitch = variables.PA;
                int status = 0;
                // A missing PA is filled with the first entry of CoilCalculator4.PressureList, and
                // missing rows with a stored parameter, for the trial ratings only.
                if (variables.PA == -999999d)
                {
                    variables.PA = CoilCalculator4.PressureList[0];
                }
                if (originalRows == -999999d)
                {
                    variables.NumberR = parameters.GetParameterValue(StringTable.GetString(1148));
                }
                // NV is searched for only when it was not given. Otherwise the given NV and the
                // rows, given or defaulted, go straight to the results.
                if (originalCircuits == -999999d)
                {
                    variables.NV = 0;
                    relativeError = 1d;
                    // First estimate: total mass flow over the flow per circuit, rounded by
                    // Convert.ToInt32 and capped by the tubes available per OP_35. Example: 2.0 /
                    // 0.25 = 8. With NT 10, 4 rows, no NU_TU_SALT and OP_35 1 the cap is 40, so NV
                    // is 8.
                    variables.NV = Math.Min(Convert.ToInt32(ResultsLANBENOR.TH_MAS_F_FL / circuitMassFlow), (int)Math.Truncate((ResultsLANBENOR.NT * variables.NumberR - variables.NU_TU_SALT) / variables.OP_35));
                    // Refines NV until the straight-tube drop per circuit is within tolerance of
                    // targetTubeDrop, or until a step gives back the same NV.
                    while (Math.Abs(relativeError) > tolerance)
                    {
                        // Tubes per circuit less one is the bend count. The circuit length is the
                        // straight length plus EQCUR inner diameters for each bend.
                        double bendsPerCircuit = (ResultsLANBENOR.NT * variables.NumberR - variables.NU_TU_SALT) / variables.NV - 1d;
                        double circuitLength = variables.DM_FL / 1000d * (ResultsLANBENOR.NT * variables.NumberR - variables.NU_TU_SALT) / variables.NV + bendsPerCircuit * ResultsLANBENOR.EQCUR * innerDiameter;
                        // Darcy drop f × L / d × ½ × G² / ρ, with G the mass flux m / (π d² / 4),
                        // then divided by 1000 before it is compared with targetTubeDrop.
                        double tubeDrop = friction * circuitLength / innerDiameter * 0.5 * Math.Pow(circuitMassFlow / (Math.PI * (Math.Pow(innerDiameter, 2d) / 4d)), 2d) / density / 1000d;
                        relativeError = (tubeDrop - targetTubeDrop) / targetTubeDrop;
                        if (Math.Abs(relativeError) > tolerance)
                        {
                            // NV is scaled by the drop ratio to the power 0.33, floored, and
                            // capped like the first estimate. Example: NV 8 with a drop twice the
                            // target gives 8 × 1.257 = 10.06, so 10, and the flow per circuit
                            // becomes the total over 10.
                            int circuits = (int)RoundingHelper.Round(variables.NV * Math.Pow(tubeDrop / targetTubeDrop, 0.33), 1d, RoundingMode.Floor);
                            circuits = Math.Min(circuits, (int)Math.Truncate((ResultsLANBENOR.NT * variables.NumberR - variables.NU_TU_SALT) / variables.OP_35));
                            circuitMassFlow = ResultsLANBENOR.TH_MAS_F_FL / circuits;
                            // A scaling that returns the same NV would repeat forever, so the loop
                            // stops there even while the error is still above tolerance.
                            if (variables.NV == circuits)
                            {
                                variables.NV = circuits;
                                break;
                            }
                            variables.NV = circuits;
                        }
                    }
                    // OP_35 adjusts NV when there are few tubes per circuit. With OP_35 1 and
                    // TurnsNt × NumberR = 20, NV 25 (under 1 each) becomes 20, and NV 10 (2 each,
                    // under 3) becomes 6. With OP_35 2, NV 15 (1.33 each, under 2) becomes 10.
                    if (variables.OP_35 == 1)
                    {
                        if (variables.TurnsNt * variables.NumberR / variables.NV < 1d)
                        {
                            variables.NV = (int)(variables.TurnsNt * variables.NumberR);
                        }
                        else if (variables.TurnsNt * variables.NumberR / variables.NV < 3d)
                        {
                            variables.NV = (int)Math.Truncate(variables.TurnsNt * variables.NumberR / 3d);
                        }
                    }
                    else if (variables.OP_35 == 2)
                    {
                        if (variables.TurnsNt * variables.NumberR / variables.NV < 2d)
                        {
                            variables.NV = (int)Math.Truncate(variables.TurnsNt * variables.NumberR / 2d);
                        }
                    }
                    // Each trial's rows and NV are recorded as their texts joined together. This
                    // lets the search tell when a pressure correction leads back to a
                    // configuration it has already rated.
                    List<string> triedConfigurations = new List<string>();
                    // Each pass loads the inputs, computes the coil length, rates the coil, then
                    // moves NV, and sometimes NumberR, by the rated pressure drop or the target.
                    // The loop ends only through its breaks: on a limit, on a repeat, or when a
                    // row move has gone far enough.
                    while (!stopSearch)
                    {
                        // Leaving the row range ends the search with whatever NV and NumberR it
                        // holds at that point.
                        if (variables.NumberR > maxRows || variables.NumberR < minRows)
                        {
                            break;
                        }
                        // An NV below 1, or above the tubes available per OP_35, restores the last
                        // recorded best. That is still 0 and 0 when nothing was recorded yet.
                        if (variables.NV < minCircuits || variables.NV > Math.Truncate(variables.NumberR * variables.TurnsNt / variables.OP_35))
                        {
                            variables.NV = bestCircuits;
                            variables.NumberR = bestRows;
                            break;
                        }
                        // LoadInputs copies the current trial's NV and NumberR into
                        // ResultsLANBENOR before rating. An error from ComputeCoilLength returns
                        // at once, which also skips writing NR and NV and putting back the
                        // caller's NV, NumberR and PA.
                        ResultsLANBENOR.LoadInputs(ref variables);
                        ResultsLANBENOR.ReservedHook(true, true);
                        triedConfigurations.Add(variables.NumberR.ToString() + variables.NV.ToString());
                        CoilCalculator4.ComputeCoilLength(ref variables, ref errorMessage);
                        if (errorMessage != "")
                        {
                            return;
                        }
                        // Only the first pass lets InitializeGeometry estimate the flow. The
                        // header and tube drops the rating leaves in ResultsLANBENOR drive the
                        // moves below.
                        this.InitializeGeometry(firstRun, out status, out errorMessage);
                        firstRun = false;
                        ResultsLANBENOR.ReservedHook(true, false);
                        double totalDrop = ResultsLANBENOR.TH_FPD_HDR + ResultsLANBENOR.TH_FPD_TUB;
                        // TH_FPD_OK is stored in variables, while the loop compares the drop with
                        // TH_FPD_RQ and with minimumDrop. The band widens as NV falls. Example:
                        // TH_FPD_RQ 30, 10 % either side and NV 8 give 30 × 1.2 = 36 and 30 × 0.8
                        // = 24.
                        variables.TH_FPD_OK = variables.TH_FPD_RQ * (1d + variables.TH_PERC_FPD_OK / 100d + 0.8 / variables.NV);
                        double minimumDrop = variables.TH_FPD_RQ * (1d - variables.TH_PERC_FPD_MIN / 100d - 0.8 / variables.NV);
                        double exponent = 0.3333333333333333;
                        double correction = 1d;
                        // Drop too high: NV grows by the cube root of a ratio, rounded up. The
                        // ratio is the tube part (TH_FPD_TUB plus the DPH2 term) over what
                        // TH_FPD_RQ leaves after the DPH1, DPH3 and DPH4 terms. In IMODO 1 the
                        // step is also scaled by PF7, or by a stored parameter when PF7 is 0.
                        // Example: ratio 1.331 and NV 9 give 9 × 1.1 = 9.9, so 10.
                        if (totalDrop > variables.TH_FPD_RQ)
                        {
                            if (ResultsLANBENOR.IMODO == 1)
                            {
                                correction = ResultsLANBENOR.PF7 != 0d ? ResultsLANBENOR.PF7 : parameters.GetParameterValue(StringTable.GetString(1157));
                            }
                            variables.NV = (int)Math.Ceiling(variables.NV * correction * Math.Pow((ResultsLANBENOR.TH_FPD_TUB + ResultsLANBENOR.DPH2 * 9806d / 1000d * 2d) / (variables.TH_FPD_RQ - (ResultsLANBENOR.DPH1 + ResultsLANBENOR.DPH3 + ResultsLANBENOR.DPH4) * 9806d / 1000d * 2d), exponent));
                            // If the new NV with these rows was rated before, a row is added to
                            // break the cycle. At a single row the search instead restores the
                            // best configuration and stops.
                            if (triedConfigurations.Contains(variables.NumberR.ToString() + variables.NV.ToString()))
                            {
                                if (variables.NumberR == 1d)
                                {
                                    variables.NV = bestCircuits;
                                    variables.NumberR = bestRows;
                                    break;
                                }
                                variables.NumberR += 1d;
                                rowsIncreased = true;
                            }
                        }
                        else if (totalDrop < minimumDrop)
                        {
                            if (ResultsLANBENOR.IMODO == 1)
                            {
                                correction = ResultsLANBENOR.PF8 != 0d ? ResultsLANBENOR.PF8 : parameters.GetParameterValue(StringTable.GetString(1166));
                            }
                            variables.NV = (int)Math.Floor(variables.NV * correction * Math.Pow((ResultsLANBENOR.TH_FPD_TUB + ResultsLANBENOR.DPH2 * 9806d / 1000d * 2d) / (variables.TH_FPD_RQ - (ResultsLANBENOR.DPH1 + ResultsLANBENOR.DPH3 + ResultsLANBENOR.DPH4) * 9806d / 1000d * 2d), exponent));
                            if (triedConfigurations.Contains(variables.NumberR.ToString() + variables.NV.ToString()))
                            {
                                if (variables.NumberR == 1d)
                                {
                                    variables.NV = bestCircuits;
                                    variables.NumberR = bestRows;
                                    break;
                                }
                                variables.NumberR += 1d;
                                rowsIncreased = true;
                            }
                        }
                        else if (variables.TH_TOT_PW_RQ != -999999d && Math.Abs(ResultsLANBENOR.TH_TOT_PW) >= variables.TH_TOT_PW_RQ || (variables.TH_LAT_DB_RQ != -999999d && variables.TH_CAL_FRE == 1d && ResultsLANBENOR.TH_LAT_DB >= variables.TH_LAT_DB_RQ) || (variables.TH_LAT_DB_RQ != -999999d && variables.TH_CAL_FRE == -1d && ResultsLANBENOR.TH_LAT_DB <= variables.TH_LAT_DB_RQ))
                        {
                            // Target met after rows were added, or with rows given by the caller:
                            // the current configuration is kept. Otherwise it is recorded as best
                            // and the search tries one row less.
                            if (rowsIncreased || originalRows != -999999d)
                            {
                                break;
                            }
                            bestCircuits = variables.NV;
                            bestRows = variables.NumberR;
                            // Removing a row scales NV by 1 − 1 / NumberR^e and by the pressure
                            // correction, rounded to nearest. e is PF1 in IMODO 1 and PF2
                            // otherwise, falling back to a stored parameter when 0. Example: 4
                            // rows with e 1 give 0.75, so NV 12 with a neutral correction becomes
                            // 9 before rows drop to 3.
                            double rowFactor = 1d;
                            if (ResultsLANBENOR.IMODO == 1)
                            {
                                rowFactor = 1d - 1d / Math.Pow(variables.NumberR, ResultsLANBENOR.PF1 != 0d ? ResultsLANBENOR.PF1 : parameters.GetParameterValue(StringTable.GetString(1175)));
                            }
                            else
                            {
                                rowFactor = 1d - 1d / Math.Pow(variables.NumberR, ResultsLANBENOR.PF2 != 0d ? ResultsLANBENOR.PF2 : parameters.GetParameterValue(StringTable.GetString(1175)));
                            }
                            variables.NV = (int)Math.Round(variables.NV * rowFactor * Math.Pow((ResultsLANBENOR.TH_FPD_TUB + ResultsLANBENOR.DPH2 * 9806d / 1000d * 2d) / (variables.TH_FPD_RQ - (ResultsLANBENOR.DPH1 + ResultsLANBENOR.DPH3 + ResultsLANBENOR.DPH4) * 9806d / 1000d * 2d), exponent));
                            variables.NumberR -= 1d;
                            rowsDecreased = true;
                        }
                        else
                        {
                            // Target missed after a row was removed, or with rows given: the last
                            // recorded best is restored, or the current values when none was
                            // recorded, and the search stops.
                            if (rowsDecreased || originalRows != -999999d)
                            {
                                variables.NV = ((bestCircuits == 0) ? variables.NV : bestCircuits);
                                variables.NumberR = ((bestRows == 0d) ? variables.NumberR : bestRows);
                                break;
                            }
                            // Otherwise the configuration is recorded and a row is added, scaling
                            // NV by 1 + 1 / (NumberR + 1)^e with PF3 or PF4. Example: 4 rows and e
                            // 1 give 1.2, so NV 10 becomes 12 with 5 rows under a neutral
                            // correction.
                            bestCircuits = variables.NV;
                            bestRows = variables.NumberR;
                            double rowFactor = 1d;
                            if (ResultsLANBENOR.IMODO == 1)
                            {
                                rowFactor = 1d + 1d / Math.Pow(variables.NumberR + 1d, ResultsLANBENOR.PF3 != 0d ? ResultsLANBENOR.PF3 : parameters.GetParameterValue(StringTable.GetString(1175)));
                            }
                            else
                            {
                                rowFactor = 1d + 1d / Math.Pow(variables.NumberR + 1d, ResultsLANBENOR.PF4 != 0d ? ResultsLANBENOR.PF4 : parameters.GetParameterValue(StringTable.GetString(1175)));
                            }
                            variables.NumberR += 1d;
                            variables.NV = (int)Math.Round(variables.NV * rowFactor * Math.Pow((ResultsLANBENOR.TH_FPD_TUB + ResultsLANBENOR.DPH2 * 9806d / 1000d * 2d) / (variables.TH_FPD_RQ - (ResultsLANBENOR.DPH1 + ResultsLANBENOR.DPH3 + ResultsLANBENOR.DPH4) * 9806d / 1000d * 2d), exponent));
                            rowsIncreased = true;
                        }
                    }
                }
                // Only these two fields carry the sizing result.
                ResultsLANBENOR.NR = variables.NumberR;
                ResultsLANBENOR.NV = variables.NV;
                // The caller's inputs are put back; only ResultsLANBENOR carries the sized NR and
                // NV.
                variables.NV = originalCircuits;
                variables.NumberR = originalRows;
                variables.PA = originalFinPitch;
            }
            catch (Exception)
            {
                // Any exception leaves a generic message and skips putting back NV, NumberR and
                // PA.
                errorMessage = StringTable.GetString(1184);
            }
        }

        /// <summary>
        /// Rates the coil at the geometry held in ResultsLANBENOR: fluid properties, tube and fin
        /// ratios, then the circuit solver. When a fan is selected, the air flow is iterated until
        /// the coil pressure drop matches the fan curve or the flow stays clamped at a limit of the
        /// fan's range. Header drops and volumes follow. status is −1 only when the fan cannot
        /// reach the coil pressure drop.
        /// </summary>
        internal void InitializeGeometry(bool estimateFlow, out int status, out string errorMessage)
        {
            // status stays 0 unless the fan cannot reach the coil drop. errorMessage starts empty
            // and may be set by the freezing test, the circuit solvers or the header drop.
            status = 0;
            errorMessage = "";
            // IALF 1 means ALFAA is given, and CalculateCoilElement then keeps it as the air
            // coefficient. With IALF 0 the first element computes the coefficient and sets IALF to
            // 1, so it is computed once per rating.
            ResultsLANBENOR.IALF = 0d;
            if (ResultsLANBENOR.ALFAA != -999999d)
            {
                ResultsLANBENOR.IALF = 1d;
            }
            PsychrometricCoil psychrometrics = new PsychrometricCoil();
            CoilCorrelations correlations = new CoilCorrelations();
            // Properties at TH_EFT are written straight into ResultsLANBENOR here. ILIQ 0 uses the
            // single-variable fit, 1 to 3 use fits by TH_FL_PERC, and 4 uses the water fit; any
            // other value keeps the loaded properties.
            if (ResultsLANBENOR.ILIQ == 0)
            {
                // For ILIQ 0 the two percentages are copied into each other without conversion,
                // and TH_FL_PERC wins when both are given.
                if (ResultsLANBENOR.TH_FL_PERC != -999999d)
                {
                    ResultsLANBENOR.TH_FL_PERC_V = ResultsLANBENOR.TH_FL_PERC;
                }
                else if (ResultsLANBENOR.TH_FL_PERC_V != -999999d)
                {
                    ResultsLANBENOR.TH_FL_PERC = ResultsLANBENOR.TH_FL_PERC_V;
                }
                correlations.EvaluateLiquidFitSingleVariable(ResultsLANBENOR.TH_EFT, out ResultsLANBENOR.TH_CPL, out ResultsLANBENOR.TH_RMUL, out ResultsLANBENOR.TH_CTL, out ResultsLANBENOR.TH_DL);
            }
            else if (ResultsLANBENOR.ILIQ == 1)
            {
                // For ILIQ 1 to 3, whichever of TH_FL_PERC and TH_FL_PERC_V is given fills the
                // other through a pair of sixth-degree polynomials, with TH_FL_PERC taking
                // precedence. The fit always reads TH_FL_PERC.
                if (ResultsLANBENOR.TH_FL_PERC != -999999d)
                {
                    ResultsLANBENOR.TH_FL_PERC_V = -9.7E-11 * Math.Pow(ResultsLANBENOR.TH_FL_PERC, 6d) + 2.5509E-08 * Math.Pow(ResultsLANBENOR.TH_FL_PERC, 5d) - 2.467526E-06 * Math.Pow(ResultsLANBENOR.TH_FL_PERC, 4d) + 0.000103685647 * Math.Pow(ResultsLANBENOR.TH_FL_PERC, 3d) - 0.00037396472 * Math.Pow(ResultsLANBENOR.TH_FL_PERC, 2d) + 0.890442436852 * ResultsLANBENOR.TH_FL_PERC - 0.017982370555;
                }
                else if (ResultsLANBENOR.TH_FL_PERC_V != -999999d)
                {
                    ResultsLANBENOR.TH_FL_PERC = 8E-11 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 6d) - 2.0332E-08 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 5d) + 1.86007E-06 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 4d) - 6.5882446E-05 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 3d) - 0.0009783185 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 2d) + 1.130993024803 * ResultsLANBENOR.TH_FL_PERC_V + 0.01613428627;
                }
                correlations.EvaluateFluidFitRegionOne(ResultsLANBENOR.TH_FL_PERC, ResultsLANBENOR.TH_EFT, out ResultsLANBENOR.TH_CPL, out ResultsLANBENOR.TH_RMUL, out ResultsLANBENOR.TH_CTL, out ResultsLANBENOR.TH_DL, out ResultsLANBENOR.TH_TFR);
            }
            else if (ResultsLANBENOR.ILIQ == 2)
            {
                if (ResultsLANBENOR.TH_FL_PERC != -999999d)
                {
                    ResultsLANBENOR.TH_FL_PERC_V = -8.5E-11 * Math.Pow(ResultsLANBENOR.TH_FL_PERC, 6d) + 2.7809E-08 * Math.Pow(ResultsLANBENOR.TH_FL_PERC, 5d) - 3.310513E-06 * Math.Pow(ResultsLANBENOR.TH_FL_PERC, 4d) + 0.000166640191 * Math.Pow(ResultsLANBENOR.TH_FL_PERC, 3d) - 0.0025994219 * Math.Pow(ResultsLANBENOR.TH_FL_PERC, 2d) + 0.977387767889 * ResultsLANBENOR.TH_FL_PERC - 0.017183071817;
                }
                else if (ResultsLANBENOR.TH_FL_PERC_V != -999999d)
                {
                    ResultsLANBENOR.TH_FL_PERC = 8.3E-11 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 6d) - 2.6857E-08 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 5d) + 3.164866E-06 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 4d) - 0.000156198191 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 3d) + 0.002255936975 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 2d) + 1.026579816891 * ResultsLANBENOR.TH_FL_PERC_V + 0.016256454852;
                }
                correlations.EvaluateFluidFitRegionTwo(ResultsLANBENOR.TH_FL_PERC, ResultsLANBENOR.TH_EFT, out ResultsLANBENOR.TH_CPL, out ResultsLANBENOR.TH_RMUL, out ResultsLANBENOR.TH_CTL, out ResultsLANBENOR.TH_DL, out ResultsLANBENOR.TH_TFR);
                // A second evaluation at TIW sets VISCL. Its outputs also replace TH_CPL, TH_CTL,
                // TH_DL and TH_TFR with their values at TIW.
                correlations.EvaluateFluidFitRegionTwo(ResultsLANBENOR.TH_FL_PERC, ResultsLANBENOR.TIW, out ResultsLANBENOR.TH_CPL, out ResultsLANBENOR.VISCL, out ResultsLANBENOR.TH_CTL, out ResultsLANBENOR.TH_DL, out ResultsLANBENOR.TH_TFR);
            }
            else if (ResultsLANBENOR.ILIQ == 3)
            {
                if (ResultsLANBENOR.TH_FL_PERC != -999999d)
                {
                    ResultsLANBENOR.TH_FL_PERC_V = -4.3E-11 * Math.Pow(ResultsLANBENOR.TH_FL_PERC, 6d) + 9.941E-09 * Math.Pow(ResultsLANBENOR.TH_FL_PERC, 5d) - 7.06025E-07 * Math.Pow(ResultsLANBENOR.TH_FL_PERC, 4d) - 8.92887E-07 * Math.Pow(ResultsLANBENOR.TH_FL_PERC, 3d) - 0.001005271483 * Math.Pow(ResultsLANBENOR.TH_FL_PERC, 2d) + 1.248553157238 * ResultsLANBENOR.TH_FL_PERC + 0.007761700697;
                }
                else if (ResultsLANBENOR.TH_FL_PERC_V != -999999d)
                {
                    ResultsLANBENOR.TH_FL_PERC = 1.34E-10 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 6d) - 3.5353E-08 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 5d) + 3.535736E-06 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 4d) - 0.000147831488 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 3d) + 0.003535380521 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 2d) + 0.779082669324 * ResultsLANBENOR.TH_FL_PERC_V + 0.009910944595;
                }
                correlations.EvaluateFluidFitRegionThree(ResultsLANBENOR.TH_FL_PERC, ResultsLANBENOR.TH_EFT, out ResultsLANBENOR.TH_CPL, out ResultsLANBENOR.TH_RMUL, out ResultsLANBENOR.TH_CTL, out ResultsLANBENOR.TH_DL, out ResultsLANBENOR.TH_TFR);
            }
            else if (ResultsLANBENOR.ILIQ == 4)
            {
                correlations.EvaluateWaterPropertyFit(ResultsLANBENOR.TH_FP, ResultsLANBENOR.TH_EFT, out ResultsLANBENOR.TH_CPL, out ResultsLANBENOR.TH_RMUL, out ResultsLANBENOR.TH_CTL, out ResultsLANBENOR.TH_DL);
            }
            // The same freezing test as in SizeCircuit, against TH_TFR.
            if (ResultsLANBENOR.ILIQ != 99)
            {
                ResultsLANBENOR.dicWarning[StringTable.GetString(1054)] = "";
                if (ResultsLANBENOR.TH_EFT <= ResultsLANBENOR.TH_TFR)
                {
                    errorMessage = StringTable.GetString(1065);
                }
                else if (ResultsLANBENOR.TH_EFT < ResultsLANBENOR.TH_TFR + 1d)
                {
                    ResultsLANBENOR.dicWarning[StringTable.GetString(1054)] = StringTable.GetString(1054);
                }
            }
            // IMODO is 1 when a leaving fluid temperature is given, and the circuit solver then
            // finds the mass flow. Otherwise IMODO is 0, the solver finds TH_LFT, and a given
            // volume flow is turned into TH_MAS_F_FL.
            ResultsLANBENOR.IMODO = 0;
            if (ResultsLANBENOR.TH_LFT != -999999d)
            {
                ResultsLANBENOR.IMODO = 1;
            }
            else if (ResultsLANBENOR.TH_VOL_F_FL != -999999d)
            {
                ResultsLANBENOR.TH_MAS_F_FL = ResultsLANBENOR.TH_VOL_F_FL / 3600d * ResultsLANBENOR.TH_DL;
            }
            // UpdateMassFlow changes TH_MAS_F_FL_S only with estimateFlow true, IMODO 1 and no
            // DM_DIA_C1.
            UpdateMassFlow(estimateFlow);
            // Tube and fin sizes are scaled by 1/1000. The outer diameter adds two wall
            // thicknesses, so 9.5 and 0.35 give 10.2 / 1000 = 0.0102. DEQ is the diameter of a
            // circle whose area is PL × PT.
            ResultsLANBENOR.TDI = ResultsLANBENOR.DM_DIA_TB / 1000d;
            ResultsLANBENOR.TDE = (ResultsLANBENOR.DM_DIA_TB + 2d * ResultsLANBENOR.DM_SP_TB) / 1000d;
            ResultsLANBENOR.PL = ResultsLANBENOR.DM_PAS_RA / 1000d;
            ResultsLANBENOR.PT = ResultsLANBENOR.DM_PAS_TU / 1000d;
            ResultsLANBENOR.SPA = ResultsLANBENOR.SP_NASTRO / 1000d;
            ResultsLANBENOR.PAL = ResultsLANBENOR.PA / 1000d;
            ResultsLANBENOR.DEQ = Math.Pow(4d * ResultsLANBENOR.PL * ResultsLANBENOR.PT / Math.PI, 0.5);
            // Entering-air saturation enthalpy at the wet bulb, and humidity ratio capped at
            // TH_EAU_ABS. The solvers take both by value and update their own copies from section
            // to section.
            double saturationEnthalpy = psychrometrics.SaturationEnthalpy(ResultsLANBENOR.TH_EAT_WB, ResultsLANBENOR.TH_A_PB);
            double inletHumidity = Math.Min(ResultsLANBENOR.TH_EAU_ABS, psychrometrics.HumidityRatio(ResultsLANBENOR.TH_EAT_DB, ResultsLANBENOR.TH_EAT_WB, ResultsLANBENOR.TH_A_PB));
            // For GEOM 5 and 6, RA1 is the outer-to-inner diameter ratio and there is no fin term;
            // CalculateCoilElement also sets ETAST to 1 for them.
            if (ResultsLANBENOR.GEOM == 5 || ResultsLANBENOR.GEOM == 6)
            {
                ResultsLANBENOR.RA1 = ResultsLANBENOR.TDE / ResultsLANBENOR.TDI;
                ResultsLANBENOR.RA2 = 0d;
            }
            else
            {
                // Outside area per inside area over one fin pitch. The numerator is two fin faces
                // of the PL × PT cell less the tube hole (π/4 TDE²), plus the tube between fins,
                // (PAL − SPA) π TDE. The denominator is the inner tube surface PAL π TDI. RA2
                // keeps only the fin faces, and RA3 is the open fraction across PT between fins.
                ResultsLANBENOR.RA1 = (2d * (ResultsLANBENOR.PL * ResultsLANBENOR.PT - 0.7853981633974483 * Math.Pow(ResultsLANBENOR.TDE, 2d)) + (ResultsLANBENOR.PAL - ResultsLANBENOR.SPA) * ResultsLANBENOR.TDE * Math.PI) / (ResultsLANBENOR.PAL * ResultsLANBENOR.TDI * Math.PI);
                ResultsLANBENOR.RA2 = 2d * (ResultsLANBENOR.PL * ResultsLANBENOR.PT - 0.7853981633974483 * Math.Pow(ResultsLANBENOR.TDE, 2d)) / (ResultsLANBENOR.PAL * ResultsLANBENOR.TDI * Math.PI);
                ResultsLANBENOR.RA3 = (ResultsLANBENOR.PAL - ResultsLANBENOR.SPA) / ResultsLANBENOR.PAL * (ResultsLANBENOR.PT - ResultsLANBENOR.TDE) / ResultsLANBENOR.PT;
            }
            // Straight tube length: AF / PT times NR, less DM_FL / 1000 for each of NU_TU_SALT.
            double tubeLength = ResultsLANBENOR.AF / ResultsLANBENOR.PT * ResultsLANBENOR.NR - ResultsLANBENOR.NU_TU_SALT * ResultsLANBENOR.DM_FL / 1000d;
            double innerArea = tubeLength * Math.PI * ResultsLANBENOR.TDI;
            // TH_TOT_HTA is the inner area times RA1. circuitArea is one circuit's share of the
            // inner area, reduced by TH_OVERSURF, and is the area the circuit solvers try to
            // cover.
            ResultsLANBENOR.TH_TOT_HTA = innerArea * ResultsLANBENOR.RA1;
            double circuitArea = innerArea / ResultsLANBENOR.NV * (1d - ResultsLANBENOR.TH_OVERSURF);
            // Air flow for one circuit: TH_AIR_SPD × AF divided by the DryAirDensity result and by
            // NV. It is recomputed inside the fan loop whenever the speed changes.
            double airFlowPerCircuit = ResultsLANBENOR.TH_AIR_SPD * ResultsLANBENOR.AF / psychrometrics.DryAirDensity(ResultsLANBENOR.TH_EAT_DB, ResultsLANBENOR.TH_EAT_WB, ResultsLANBENOR.TH_A_PB) / ResultsLANBENOR.NV;
            double previousFanFlow = 0d;
            double olderFanFlow = 0d;
            double pressureError = 0d;
            double previousPressureError = 0d;
            double fanPressure = 0d;
            double airPressureDrop = 0d;
            int iteration = 0;
            double fanFlow = 0d;
            // With a fan, the search starts at the middle of the Q_MIN–Q_MAX range, divided by
            // 3600 and times NU_VENT. Example: 1800 and 5400 with NU_VENT 2 give 3600 / 3600 × 2 =
            // 2.
            if (ResultsLANBENOR.OP_VENT > 0d)
            {
                fanFlow = (ResultsLANBENOR.Q_MAX + ResultsLANBENOR.Q_MIN) / 2d / 3600d * ResultsLANBENOR.NU_VENT;
            }
            // Without a fan the loop makes one pass. With OP_VENT 1 or 2 it re-rates the coil at
            // each new fan flow until the pressure error is within ERR_DP_OK, the flow sticks at a
            // clamp, or the fan fails at its minimum flow.
            while (true)
            {
                if (ResultsLANBENOR.OP_VENT > 0d)
                {
                    // Before each rating, the fan flow sets the speed, the volume flow (× 3600),
                    // the air mass flow and the air flow per circuit.
                    ResultsLANBENOR.TH_AIR_SPD = fanFlow / ResultsLANBENOR.AF;
                    ResultsLANBENOR.TH_VOL_A_FL = ResultsLANBENOR.TH_AIR_SPD * ResultsLANBENOR.AF * 3600d;
                    ResultsLANBENOR.TH_MAS_MA_FL = ResultsLANBENOR.TH_AIR_SPD * ResultsLANBENOR.AF * ResultsLANBENOR.TH_REF_AD_DEN;
                    airFlowPerCircuit = ResultsLANBENOR.TH_AIR_SPD * ResultsLANBENOR.AF / psychrometrics.DryAirDensity(ResultsLANBENOR.TH_EAT_DB, ResultsLANBENOR.TH_EAT_WB, ResultsLANBENOR.TH_A_PB) / ResultsLANBENOR.NV;
                }
                // IMODO 1 solves the mass flow per circuit with TH_LFT fixed; IMODO 0 solves
                // TH_LFT with the mass flow fixed. Both write their results through out and ref
                // parameters straight into ResultsLANBENOR fields.
                if (ResultsLANBENOR.IMODO == 1)
                {
                    // NV and 3600 cancel, so the start guess is π/4 × (DM_DIA_TB / 1000)² × TH_DL.
                    double fluidFlowPerCircuit = 1d * ResultsLANBENOR.NV * (Math.PI * Math.Pow(ResultsLANBENOR.DM_DIA_TB / 1000d, 2d) / 4d) * 3600d * ResultsLANBENOR.TH_DL / ResultsLANBENOR.NV / 3600d;
                    this.SolveFluidMassFlow(ResultsLANBENOR.TH_FL_PERC, ref ResultsLANBENOR.TH_LFT, ResultsLANBENOR.TH_EFT, ResultsLANBENOR.TH_EAT_DB, ResultsLANBENOR.TH_EAT_WB, ResultsLANBENOR.N, fluidFlowPerCircuit, airFlowPerCircuit, ResultsLANBENOR.TH_A_PB, inletHumidity, saturationEnthalpy, ResultsLANBENOR.PA / 1000d, ResultsLANBENOR.DM_FL / 1000d, ResultsLANBENOR.DM_FH / 1000d, ResultsLANBENOR.NT, circuitArea, ResultsLANBENOR.TH_REF_SLM, ResultsLANBENOR.NU_TU_SALT, tubeLength, ResultsLANBENOR.TH_AIR_SPD, ResultsLANBENOR.DM_TETA, ResultsLANBENOR.DM_LH / 1000d, ResultsLANBENOR.DM_LP / 1000d, ResultsLANBENOR.TH_TOT_HTA, out ResultsLANBENOR.DPA, out ResultsLANBENOR.TH_LAT_HTA, out ResultsLANBENOR.TH_SEN_HTA, out ResultsLANBENOR.TH_LAT_DB, out ResultsLANBENOR.TH_LAT_WB, out ResultsLANBENOR.TH_LAT_PW, out ResultsLANBENOR.TH_TOT_PW, out ResultsLANBENOR.TH_SEN_PW, out ResultsLANBENOR.TH_LAU_REL, ref ResultsLANBENOR.TH_MAS_F_FL, ref ResultsLANBENOR.ALFAA, ref errorMessage);
                }
                else
                {
                    double fluidFlowPerCircuit = ResultsLANBENOR.TH_MAS_F_FL / ResultsLANBENOR.NV;
                    // The leaving-temperature guess lies a quarter of the way from TH_EFT to the
                    // entering air. Example: TH_EFT 7 and air at 27 give a step of 5, so the guess
                    // is 12.
                    double temperatureStep = (ResultsLANBENOR.TH_EAT_DB - ResultsLANBENOR.TH_EFT) / 4d;
                    double leavingTemperatureGuess = ResultsLANBENOR.TH_EFT + temperatureStep;
                    this.SolveLeavingFluidTemperature(ResultsLANBENOR.TH_FL_PERC, leavingTemperatureGuess, ResultsLANBENOR.TH_EFT, ResultsLANBENOR.N, ResultsLANBENOR.TH_EAT_DB, ResultsLANBENOR.TH_EAT_WB, fluidFlowPerCircuit, airFlowPerCircuit, ResultsLANBENOR.TH_A_PB, inletHumidity, saturationEnthalpy, ResultsLANBENOR.PA / 1000d, ResultsLANBENOR.DM_FL / 1000d, ResultsLANBENOR.DM_FH / 1000d, ResultsLANBENOR.NT, circuitArea, ResultsLANBENOR.TIW, ResultsLANBENOR.TH_REF_SLM, ResultsLANBENOR.NU_TU_SALT, tubeLength, ResultsLANBENOR.TH_EAT_DB, ResultsLANBENOR.TH_EAT_WB, ResultsLANBENOR.TH_AIR_SPD, ResultsLANBENOR.DM_TETA, ResultsLANBENOR.DM_LH / 1000d, ResultsLANBENOR.DM_LP / 1000d, ResultsLANBENOR.TH_TOT_HTA, out ResultsLANBENOR.DPA, out ResultsLANBENOR.TH_LAT_HTA, out ResultsLANBENOR.TH_SEN_HTA, out ResultsLANBENOR.TH_LFT, out ResultsLANBENOR.TH_LAT_DB, out ResultsLANBENOR.TH_LAT_WB, out ResultsLANBENOR.TH_LAT_PW, out ResultsLANBENOR.TH_TOT_PW, out ResultsLANBENOR.TH_LAU_REL, out ResultsLANBENOR.TH_SEN_PW, ref ResultsLANBENOR.TH_MAS_F_FL, ref ResultsLANBENOR.ALFAA, ref errorMessage);
                }
                // TH_VOL_F_FL is filled from the solved mass flow only when it was not given.
                if (ResultsLANBENOR.TH_VOL_F_FL == -999999d)
                {
                    ResultsLANBENOR.TH_VOL_F_FL = ResultsLANBENOR.TH_MAS_F_FL / ResultsLANBENOR.TH_DL;
                }
                // The powers are made positive and divided by 1000, whichever way the heat flows.
                ResultsLANBENOR.TH_TOT_PW = Math.Abs(ResultsLANBENOR.TH_TOT_PW) / 1000d;
                ResultsLANBENOR.TH_SEN_PW = Math.Abs(ResultsLANBENOR.TH_SEN_PW) / 1000d;
                ResultsLANBENOR.TH_LAT_PW = Math.Abs(ResultsLANBENOR.TH_LAT_PW) / 1000d;
                // DPA blends the dry and wet air drops by the latent share of the total power.
                // Example: 50 dry, 80 wet and a latent quarter give 50 + 30 × 0.25 = 57.5.
                ResultsLANBENOR.DPA = ResultsLANBENOR.TH_APD_DRY + (ResultsLANBENOR.TH_APD_WET - ResultsLANBENOR.TH_APD_DRY) * ResultsLANBENOR.TH_LAT_PW / ResultsLANBENOR.TH_TOT_PW;
                // TH_LAD is the inverse of the MoistAirDensity result at the leaving state, and
                // TH_VOL_LA_FL is the leaving volume flow derived from it.
                double leavingAirValue = psychrometrics.MoistAirDensity(ResultsLANBENOR.TH_LAT_DB, ResultsLANBENOR.TH_LAT_WB, ResultsLANBENOR.TH_A_PB);
                ResultsLANBENOR.TH_LAD = 1d / leavingAirValue;
                ResultsLANBENOR.TH_VOL_LA_FL = ResultsLANBENOR.TH_MAS_MA_FL * 3600d / ResultsLANBENOR.TH_LAD;
                // Without a fan (OP_VENT 0 or less) one rating is enough.
                if (!(ResultsLANBENOR.OP_VENT > 0d))
                {
                    break;
                }
                ResultsLANBENOR.TH_LAU_ABS = psychrometrics.HumidityRatio(ResultsLANBENOR.TH_LAT_DB, ResultsLANBENOR.TH_LAT_WB, ResultsLANBENOR.TH_A_PB);
                if (ResultsLANBENOR.OP_VENT == 1d)
                {
                    // OP_VENT 1 matches the wet air drop TH_APD_WET against the fan pressure;
                    // airPressureDrop is used only for the minimum-flow test. On the first pass
                    // fanPressure is still 0, so the error equals TH_APD_WET and a positive error
                    // cuts the flow by 5 %.
                    psychrometrics.CalculateApdHeatTransferAlt(1d, ResultsLANBENOR.TH_EAT_DB, ResultsLANBENOR.TH_EAT_WB, ResultsLANBENOR.TH_A_PB, ResultsLANBENOR.TH_AIR_SPD, ResultsLANBENOR.PA / 1000d, ResultsLANBENOR.DM_FL / 1000d, ResultsLANBENOR.NT, ResultsLANBENOR.GEOM, ResultsLANBENOR.DM_TETA, ResultsLANBENOR.DM_LH / 1000d, ResultsLANBENOR.DM_LP / 1000d, out airPressureDrop);
                    pressureError = ResultsLANBENOR.TH_APD_WET - fanPressure;
                    // At or below Q_MIN per fan, with the drop above the fan pressure, status
                    // becomes −1 and the method returns, skipping the header drop and the volumes.
                    if (fanFlow / ResultsLANBENOR.NU_VENT <= ResultsLANBENOR.Q_MIN / 3600d && airPressureDrop > fanPressure)
                    {
                        errorMessage = StringTable.GetString(1195);
                        status = -1;
                        return;
                    }
                    if (Math.Abs(pressureError) < ResultsLANBENOR.ERR_DP_OK)
                    {
                        break;
                    }
                    iteration++;
                    // The first step is a fixed ±5 % change; after that a secant step on the
                    // pressure error, clamped to the fan's Q_MIN–Q_MAX range. A clamp back to the
                    // flow just rated gives the secant no new point, so the match ends there.
                    if (iteration == 1)
                    {
                        previousFanFlow = fanFlow;
                        if (pressureError > 0d)
                        {
                            fanFlow *= 0.95;
                        }
                        else
                        {
                            fanFlow *= 1.05;
                        }
                    }
                    else
                    {
                        // Example of a secant step: flows 2 then 1.9 with errors 10 then 4 give 2
                        // − 10 / (4 − 10) × (1.9 − 2) ≈ 1.833.
                        fanFlow = olderFanFlow - previousPressureError / (pressureError - previousPressureError) * (previousFanFlow - olderFanFlow);
                        if (fanFlow > ResultsLANBENOR.Q_MAX / 3600d * ResultsLANBENOR.NU_VENT)
                        {
                            fanFlow = ResultsLANBENOR.Q_MAX / 3600d * ResultsLANBENOR.NU_VENT;
                        }
                        if (fanFlow < ResultsLANBENOR.Q_MIN / 3600d * ResultsLANBENOR.NU_VENT)
                        {
                            fanFlow = ResultsLANBENOR.Q_MIN / 3600d * ResultsLANBENOR.NU_VENT;
                        }
                        if (fanFlow == previousFanFlow)
                        {
                            break;
                        }
                    }
                    // The flows and error are shifted for the next secant step. The fan curve, a
                    // fourth-degree polynomial in flow per fan with coefficients K0 to K4, then
                    // gives the pressure at the new flow.
                    olderFanFlow = previousFanFlow;
                    previousFanFlow = fanFlow;
                    previousPressureError = pressureError;
                    fanPressure = ResultsLANBENOR.K0 + ResultsLANBENOR.K1 * (fanFlow / ResultsLANBENOR.NU_VENT) + ResultsLANBENOR.K2 * Math.Pow(fanFlow / ResultsLANBENOR.NU_VENT, 2d) + ResultsLANBENOR.K3 * Math.Pow(fanFlow / ResultsLANBENOR.NU_VENT, 3d) + ResultsLANBENOR.K4 * Math.Pow(fanFlow / ResultsLANBENOR.NU_VENT, 4d);
                    // IALF 0 makes the next rating recompute the air coefficient at the new speed.
                    ResultsLANBENOR.IALF = 0d;
                }
                else
                {
                    // OP_VENT 2 evaluates the fan at the leaving-air volume flow of the rating
                    // just made, then takes the same ±5 % and secant steps. Any other positive
                    // OP_VENT stops after one rating.
                    if (ResultsLANBENOR.OP_VENT != 2d)
                    {
                        break;
                    }
                    fanFlow = ResultsLANBENOR.TH_VOL_LA_FL / 3600d;
                    ResultsLANBENOR.TH_AIR_SPD = fanFlow / ResultsLANBENOR.AF;
                    psychrometrics.CalculateApdHeatTransferAlt(1d, ResultsLANBENOR.TH_EAT_DB, ResultsLANBENOR.TH_EAT_WB, ResultsLANBENOR.TH_A_PB, ResultsLANBENOR.TH_AIR_SPD, ResultsLANBENOR.PA / 1000d, ResultsLANBENOR.DM_FL / 1000d, ResultsLANBENOR.NT, ResultsLANBENOR.GEOM, ResultsLANBENOR.DM_TETA, ResultsLANBENOR.DM_LH / 1000d, ResultsLANBENOR.DM_LP / 1000d, out airPressureDrop);
                    fanPressure = ResultsLANBENOR.K0 + ResultsLANBENOR.K1 * (fanFlow / ResultsLANBENOR.NU_VENT) + ResultsLANBENOR.K2 * Math.Pow(fanFlow / ResultsLANBENOR.NU_VENT, 2d) + ResultsLANBENOR.K3 * Math.Pow(fanFlow / ResultsLANBENOR.NU_VENT, 3d) + ResultsLANBENOR.K4 * Math.Pow(fanFlow / ResultsLANBENOR.NU_VENT, 4d);
                    pressureError = ResultsLANBENOR.TH_APD_WET - fanPressure;
                    if (fanFlow / ResultsLANBENOR.NU_VENT <= ResultsLANBENOR.Q_MIN / 3600d && airPressureDrop > fanPressure)
                    {
                        errorMessage = StringTable.GetString(1195);
                        status = -1;
                        return;
                    }
                    if (Math.Abs(pressureError) < ResultsLANBENOR.ERR_DP_OK)
                    {
                        break;
                    }
                    iteration++;
                    if (iteration == 1)
                    {
                        previousFanFlow = fanFlow;
                        if (pressureError > 0d)
                        {
                            fanFlow *= 0.95;
                        }
                        else
                        {
                            fanFlow *= 1.05;
                        }
                    }
                    else
                    {
                        fanFlow = olderFanFlow - previousPressureError / (pressureError - previousPressureError) * (previousFanFlow - olderFanFlow);
                        if (fanFlow > ResultsLANBENOR.Q_MAX / 3600d * ResultsLANBENOR.NU_VENT)
                        {
                            fanFlow = ResultsLANBENOR.Q_MAX / 3600d * ResultsLANBENOR.NU_VENT;
                        }
                        if (fanFlow < ResultsLANBENOR.Q_MIN / 3600d * ResultsLANBENOR.NU_VENT)
                        {
                            fanFlow = ResultsLANBENOR.Q_MIN / 3600d * ResultsLANBENOR.NU_VENT;
                        }
                        if (fanFlow == previousFanFlow)
                        {
                            break;
                        }
                    }
                    olderFanFlow = previousFanFlow;
                    previousFanFlow = fanFlow;
                    previousPressureError = pressureError;
                    ResultsLANBENOR.IALF = 0d;
                }
            }
            // The humidities are scaled by 100 and 1000 only once, after the loop, so repeated
            // ratings inside the loop do not compound the scaling.
            ResultsLANBENOR.TH_LAU_REL *= 100d;
            ResultsLANBENOR.TH_LAU_ABS *= 1000d;
            // The header drops need TH_VOL_F_FL from the rating, and the volumes are computed
            // last.
            ComputeHeaderPressureDrop(ref errorMessage);
            ResultsLANBENOR.DCOLLINT = 1d;
            ResultsLANBENOR.DCOLLEXT = 1d;
            ResultsLANBENOR.MATCOLL = StringTable.GetString(1206);
            CoilCalculator4.ComputeVolumes(ref errorMessage);
        }

        /// <summary>
        /// Finds one circuit's leaving fluid temperature for a fixed mass flow per circuit. Each
        /// guess is marched through sectionCount equal fluid-temperature steps, and the guess is
        /// moved until the area the sections need matches circuitArea. The results go out through
        /// FinalizeResults.
        /// </summary>
        private void SolveLeavingFluidTemperature(double concentration, double leavingFluidGuess, double enteringFluidTemperature, double sectionCount, double airDryBulb, double airWetBulb, double fluidFlow, double airFlow, double pressure, double inletHumidity, double inletEnthalpy, double finPitch, double finnedLength, double finnedHeight, double tubesPerRow, double circuitArea, double inletWaterTemperature, double foulingFactor, double returnBends, double tubeLength, double enteringDryBulb, double enteringWetBulb, double airSpeed, double tubeAngle, double louverHeight, double louverPitch, double totalArea, out double airPressureDrop, out double latentArea, out double sensibleArea, out double leavingFluidTemperature, out double leavingDryBulb, out double leavingWetBulb, out double latentPower, out double totalPower, out double leavingRelativeHumidity, out double sensiblePower, ref double fluidMassFlow, ref double airCoefficient, ref string errorMessage)
        {
            double previousError = 0d;
            double sectionDryBulb = 0d;
            double sectionWetBulb = 0d;
            leavingDryBulb = 0d;
            double olderGuess = 0d;
            double previousGuess = 0d;
            int attempt = 0;
            int iterationCount = 0;
            while (true)
            {
                // iterationCount also counts restarts after IFLAG 2, so after 15 passes of either
                // kind the next complete march is accepted as converged.
                iterationCount++;
                double totalHeat = 0d;
                double totalFrostHeat = 0d;
                attempt++;
                ResultsLANBENOR.IFLAG = 0d;
                double coveredArea = 0d;
                double dryAreaSum = 0d;
                double wetAreaSum = 0d;
                // Example: guess 12, TH_EFT 7 and 4 sections give a step of 1.25 per section.
                double temperatureStep = (leavingFluidGuess - enteringFluidTemperature) / sectionCount;
                double sectionOutTemperature = 0d;
                double sectionInTemperature = 0d;
                // With TH_EXCH_TYP 1 the march starts at the fluid's leaving end (out = guess, in
                // = guess − step) and walks back toward TH_EFT. The air always enters at the first
                // section, so it meets the leaving fluid first. Otherwise the march starts at
                // TH_EFT and walks forward.
                if (ResultsLANBENOR.TH_EXCH_TYP == 1d)
                {
                    sectionOutTemperature = leavingFluidGuess;
                    sectionInTemperature = sectionOutTemperature - temperatureStep;
                }
                else
                {
                    sectionInTemperature = enteringFluidTemperature;
                    sectionOutTemperature = sectionInTemperature + temperatureStep;
                }
                double coilDryBulb = airDryBulb;
                double coilWetBulb = airWetBulb;
                double frostHeat = 0d;
                double wetArea = 0d;
                double dryArea = 0d;
                double sectionHeat = 0d;
                List<double> sectionAreas = new List<double>();
                List<double> cumulativeAreas = new List<double>();
                List<double> cumulativePowers = new List<double>();
                bool restart = false;
                for (int section = 1; section <= sectionCount; section++)
                {
                    // Each section gets the air leaving the previous one and the area covered so
                    // far. The element updates inletEnthalpy and inletHumidity by ref and returns
                    // its heat, its dry and wet areas, and the leaving air state.
                    this.CalculateCoilElement(concentration, sectionInTemperature, sectionOutTemperature, coilDryBulb, coilWetBulb, fluidFlow, airFlow, coveredArea, pressure, ref inletEnthalpy, ref inletHumidity, leavingDryBulb, airWetBulb, airDryBulb, enteringFluidTemperature, finPitch, finnedLength, tubesPerRow, airSpeed, tubeAngle, louverHeight, louverPitch, ref frostHeat, ref wetArea, ref dryArea, ref airCoefficient, ref sectionDryBulb, ref sectionWetBulb, ref sectionHeat, tubeLength, ref errorMessage);
                    totalHeat += sectionHeat;
                    totalFrostHeat += frostHeat;
                    // IFLAG 2 means a driving difference in a section changed sign. The guess is
                    // pulled halfway toward olderGuess and the march restarts without counting an
                    // attempt. On the first attempt the guess is reset to halfway between TH_EFT
                    // and the current guess instead.
                    if (ResultsLANBENOR.IFLAG == 2d)
                    {
                        leavingFluidGuess = (leavingFluidGuess + olderGuess) / 2d;
                        previousGuess = leavingFluidGuess;
                        if (attempt == 1)
                        {
                            leavingFluidGuess = enteringFluidTemperature + temperatureStep * sectionCount / 2d;
                        }
                        attempt--;
                        restart = true;
                        break;
                    }
                    coilDryBulb = sectionDryBulb;
                    coilWetBulb = sectionWetBulb;
                    coveredArea += dryArea + wetArea;
                    dryAreaSum += dryArea;
                    wetAreaSum += wetArea;
                    sectionAreas.Add(dryArea + wetArea);
                    cumulativeAreas.Add(coveredArea);
                    // cumulativePowers holds the circuit heat so far times NV / 1000. This is the
                    // scale TH_TOT_PW takes after InitializeGeometry divides the powers by 1000.
                    cumulativePowers.Add(totalHeat * ResultsLANBENOR.NV / 1000d);
                    if (ResultsLANBENOR.TH_EXCH_TYP == 1d)
                    {
                        sectionOutTemperature = sectionInTemperature;
                        sectionInTemperature = sectionOutTemperature - temperatureStep;
                    }
                    else
                    {
                        sectionInTemperature = sectionOutTemperature;
                        sectionOutTemperature = sectionInTemperature + temperatureStep;
                    }
                }
                if (restart)
                {
                    continue;
                }
                leavingDryBulb = sectionDryBulb;
                leavingWetBulb = sectionWetBulb;
                // Percent of the circuit area left unused. Example: circuitArea 2.0 with 1.8
                // covered gives +10, and 2.2 covered gives −10.
                double areaError = (circuitArea - coveredArea) / circuitArea * 100d;
                // The guess is accepted when the area error is within COEFFICIENTE_1 percent, or
                // after 15 passes.
                if (Math.Abs(areaError) <= ResultsLANBENOR.COEFFICIENTE_1 || iterationCount >= 15)
                {
                    // When a power is required and TH_OVERSURF is still 0, the section where the
                    // cumulative power crosses the requirement is found and the area needed is
                    // interpolated within it. Example: cumulative areas 1.0 and 2.0, powers 40 and
                    // 60, a requirement of 50 and a section area of 1.0 give 1.5, so TH_OVERSURF =
                    // |2.0 / 1.5 − 1| × 100 ≈ 33.3.
                    if (ResultsLANBENOR.TH_TOT_PW_RQ > 0d && ResultsLANBENOR.TH_OVERSURF == 0d)
                    {
                        for (int j = 0; j < cumulativePowers.Count; j++)
                        {
                            if (j == 0)
                            {
                                // If the first section alone already meets the requirement,
                                // TH_OVERSURF is 100 times the covered area over that section's
                                // area.
                                if (Math.Abs(cumulativePowers[j]) >= Math.Abs(ResultsLANBENOR.TH_TOT_PW_RQ))
                                {
                                    ResultsLANBENOR.TH_OVERSURF = 100d * (coveredArea / cumulativeAreas[j]);
                                }
                            }
                            else if (Math.Abs(cumulativePowers[j]) >= Math.Abs(ResultsLANBENOR.TH_TOT_PW_RQ) && Math.Abs(cumulativePowers[j - 1]) <= Math.Abs(ResultsLANBENOR.TH_TOT_PW_RQ))
                            {
                                double requiredArea = cumulativeAreas[j - 1] + sectionAreas[j] * (ResultsLANBENOR.TH_TOT_PW_RQ - Math.Abs(cumulativePowers[j - 1])) / (Math.Abs(cumulativePowers[j]) - Math.Abs(cumulativePowers[j - 1]));
                                ResultsLANBENOR.TH_OVERSURF = Math.Abs((coveredArea / requiredArea - 1.0) * 100d);
                            }
                        }
                    }
                    leavingFluidTemperature = leavingFluidGuess;
                    this.FinalizeResults(airDryBulb, airWetBulb, pressure, totalHeat, sectionDryBulb, sectionWetBulb, airFlow, fluidFlow, totalFrostHeat, leavingDryBulb, leavingWetBulb, wetAreaSum, dryAreaSum, enteringFluidTemperature, leavingFluidTemperature, foulingFactor, returnBends, tubeLength, airSpeed, tubeAngle, louverHeight, finnedLength, louverPitch, totalArea, finPitch, finnedLength, tubesPerRow, out airPressureDrop, out latentArea, out sensibleArea, out latentPower, out totalPower, out sensiblePower, out leavingRelativeHumidity, ref fluidMassFlow);
                    return;
                }
                // The first correction is a fixed step from TIW (inletWaterTemperature, not
                // TH_EFT): the total fluid change is scaled by 1.15 when area is left over and by
                // 0.85 when it falls short. Later corrections are secant steps on the area error.
                if (attempt == 1)
                {
                    previousGuess = leavingFluidGuess;
                    if (areaError > 0d)
                    {
                        leavingFluidGuess = inletWaterTemperature + temperatureStep * sectionCount * 1.15;
                    }
                    else if (areaError < 0d)
                    {
                        leavingFluidGuess = inletWaterTemperature + temperatureStep * sectionCount * 0.85;
                    }
                }
                else
                {
                    // Secant step through the last two guesses. Example: guesses 12 and 13 with
                    // errors 10 and 4 give 12 − 10 / (4 − 10) × 1 ≈ 13.67.
                    leavingFluidGuess = olderGuess - previousError / (areaError - previousError) * (previousGuess - olderGuess);
                }
                // For ILIQ 0, a guess below 0 ends the solve with an error and zero outputs.
                if (ResultsLANBENOR.ILIQ == 0 && leavingFluidGuess < 0d)
                {
                    errorMessage = StringTable.GetString(1211);
                    airPressureDrop = 0d;
                    latentArea = 0d;
                    sensibleArea = 0d;
                    latentPower = 0d;
                    totalPower = 0d;
                    sensiblePower = 0d;
                    leavingRelativeHumidity = 0d;
                    leavingFluidTemperature = 0d;
                    return;
                }
                // The new guess is halved back toward the previous one until both lie on the same
                // side of the air dry bulb. Example: air at 25, previous 12 and new 28 give (28 −
                // 25) / (12 − 25) < 0, so the guess becomes 20, which passes.
                while ((leavingFluidGuess - airDryBulb) / (previousGuess - airDryBulb) <= 0d)
                {
                    leavingFluidGuess = (leavingFluidGuess + previousGuess) / 2d;
                }
                olderGuess = previousGuess;
                previousGuess = leavingFluidGuess;
                previousError = areaError;
            }
        }

        /// <summary>
        /// Turns one circuit's marched heat into circuit totals, tube pressure drop, areas and air
        /// drop. The calls in InitializeGeometry pass ResultsLANBENOR fields as the out and ref
        /// targets, so each assignment to an out parameter writes its field at once, and the direct
        /// field writes at the end override those assignments.
        /// </summary>
        private void FinalizeResults(double airDryBulb, double airWetBulb, double pressure, double totalHeat, double sectionDryBulb, double sectionWetBulb, double airFlow, double fluidFlow, double frostHeat, double leavingDryBulb, double leavingWetBulb, double wetArea, double dryArea, double enteringFluidTemperature, double leavingFluidTemperature, double foulingFactor, double returnBends, double tubeLength, double airSpeed, double tubeAngle, double louverHeight, double unusedFinnedLength, double louverPitch, double totalArea, double finPitch, double finnedLength, double tubesPerRow, out double airPressureDrop, out double latentArea, out double sensibleArea, out double latentPower, out double totalPower, out double sensiblePower, out double leavingRelativeHumidity, ref double fluidMassFlow)
        {
            PsychrometricCoil psychrometrics = new PsychrometricCoil();
            double heat = totalHeat;
            // The outlet humidity is clamped to the inlet value, so the latent heat from the
            // humidity drop is never negative.
            double inletHumidity = psychrometrics.HumidityRatio(airDryBulb, airWetBulb, pressure);
            double outletHumidity = psychrometrics.HumidityRatio(sectionDryBulb, sectionWetBulb, pressure);
            if (inletHumidity - outletHumidity < 0d)
            {
                outletHumidity = inletHumidity;
            }
            // 2491146 equals 595 × 4186.8, the water term of the enthalpy expression used in
            // SizeCircuit. frostHeat adds the total the solver summed over the sections.
            double latentHeat = airFlow * 2491146d * (inletHumidity - outletHumidity) + frostHeat;
            double sensibleHeat = heat - latentHeat;
            // TH_MAS_F_FL is set first because fluidMassFlow is that same field passed by ref, so
            // the volume flow uses the new circuit total. Example: 0.25 per circuit and NV 8 give
            // 2.0.
            ResultsLANBENOR.TH_MAS_F_FL = fluidFlow * ResultsLANBENOR.NV;
            ResultsLANBENOR.TH_VOL_F_FL = fluidMassFlow * 3600d / ResultsLANBENOR.TH_DL;
            leavingRelativeHumidity = psychrometrics.SpecificVolume(leavingDryBulb, leavingWetBulb, pressure);
            totalPower = heat * ResultsLANBENOR.NV;
            sensiblePower = sensibleHeat * ResultsLANBENOR.NV;
            latentPower = latentHeat * ResultsLANBENOR.NV;
            // The tube drop uses the same friction law as SizeCircuit's estimate, but with
            // TH_RMUL, TDI and the converged flow per circuit.
            double reynolds = 4d * fluidFlow / (Math.PI * ResultsLANBENOR.TDI * ResultsLANBENOR.TH_RMUL);
            double friction;
            if (reynolds > 2000d)
            {
                friction = 0.3164 / Math.Pow(reynolds, 0.25);
            }
            else
            {
                friction = 64d / reynolds;
            }
            // Bends per circuit are tubes per circuit less one. Example: NT 10, NR 4, no
            // returnBends and NV 8 give (40 − 0 − 8) / 8 = 4, and RLTEQ adds 4 × EQCUR × TDI to
            // the straight length per circuit.
            double bendsPerCircuit = (ResultsLANBENOR.NT * ResultsLANBENOR.NR - returnBends - ResultsLANBENOR.NV) / ResultsLANBENOR.NV;
            ResultsLANBENOR.RLTEQ = tubeLength / ResultsLANBENOR.NV + bendsPerCircuit * ResultsLANBENOR.EQCUR * ResultsLANBENOR.TDI;
            ResultsLANBENOR.TH_FPD_TUB = friction * ResultsLANBENOR.RLTEQ / ResultsLANBENOR.TDI * 0.5 * Math.Pow(fluidFlow / (Math.PI * (Math.Pow(ResultsLANBENOR.TDI, 2d) / 4d)), 2d) / ResultsLANBENOR.TH_DL / 1000d;
            ResultsLANBENOR.TH_LAU_ABS = psychrometrics.HumidityRatio(ResultsLANBENOR.TH_LAT_DB, ResultsLANBENOR.TH_LAT_WB, ResultsLANBENOR.TH_A_PB);
            // The sensible area is the summed dry inner area of one circuit times NV and RA1. The
            // latent area is the rest of totalArea.
            sensibleArea = dryArea * ResultsLANBENOR.NV * ResultsLANBENOR.RA1;
            latentArea = totalArea - sensibleArea;
            // ALFAAR_ZENLETIX selects the air-drop correlation, as it selects the air coefficient
            // in CalculateCoilElement.
            if (ResultsLANBENOR.ALFAAR_ZENLETIX == 1)
            {
                psychrometrics.CalculateApdHeatTransferAlt(leavingRelativeHumidity, airDryBulb, airWetBulb, pressure, airSpeed, finPitch, finnedLength, tubesPerRow, ResultsLANBENOR.GEOM, tubeAngle, louverHeight, louverPitch, out airPressureDrop);
            }
            else if (ResultsLANBENOR.ALFAAR_ZENLETIX == 2)
            {
                psychrometrics.CalculateApdHeatTransferAlt(leavingRelativeHumidity, airDryBulb, airWetBulb, pressure, airSpeed, finPitch, finnedLength, tubesPerRow, ResultsLANBENOR.GEOM, tubeAngle, louverHeight, louverPitch, out airPressureDrop);
            }
            else
            {
                psychrometrics.CalculateApdHeatTransfer(leavingRelativeHumidity, airDryBulb, airWetBulb, pressure, airSpeed, finPitch, finnedLength, tubesPerRow, ResultsLANBENOR.GEOM, tubeAngle, louverHeight, louverPitch, out airPressureDrop);
            }
            // Fluid velocity: volume flow per circuit over π/4 TDI².
            ResultsLANBENOR.TH_F_VEL = fluidFlow / ResultsLANBENOR.TH_DL / (Math.Pow(ResultsLANBENOR.TDI, 2d) * Math.PI / 4d);
            // With no latent heat, or air no warmer than the fluid, everything is treated as
            // sensible. TH_TOT_PW and TH_TOT_HTA already hold this rating's values, so the
            // sensible fields copy them.
            if (latentHeat <= 0d || ResultsLANBENOR.TH_EAT_DB <= ResultsLANBENOR.TH_EFT)
            {
                ResultsLANBENOR.TH_LAU_ABS = ResultsLANBENOR.TH_EAU_ABS;
                ResultsLANBENOR.TH_LAT_HTA = 0d;
                ResultsLANBENOR.TH_LAT_PW = 0d;
                ResultsLANBENOR.TH_SEN_PW = ResultsLANBENOR.TH_TOT_PW;
                ResultsLANBENOR.TH_SEN_HTA = ResultsLANBENOR.TH_TOT_HTA;
            }
            // QSOLTOT keeps frostHeat as summed by the solver.
            ResultsLANBENOR.QSOLTOT = frostHeat;
        }

        /// <summary>
        /// Counterpart of SolveLeavingFluidTemperature for IMODO 1. leavingFluidTemperature is held
        /// fixed, so every section has the same fluid temperature step, and the flow per circuit is
        /// adjusted until the sections need circuitArea. The march, the area error, the TH_OVERSURF
        /// step and FinalizeResults work as in that method.
        /// </summary>
        private void SolveFluidMassFlow(double concentration, ref double leavingFluidTemperature, double enteringFluidTemperature, double airDryBulb, double airWetBulb, int sectionCount, double fluidFlow, double airFlow, double pressure, double inletHumidity, double inletEnthalpy, double finPitch, double finnedLength, double finnedHeight, double tubesPerRow, double circuitArea, double foulingFactor, double returnBends, double tubeLength, double airSpeed, double tubeAngle, double louverHeight, double louverPitch, double totalArea, out double airPressureDrop, out double latentArea, out double sensibleArea, out double leavingDryBulb, out double leavingWetBulb, out double latentPower, out double totalPower, out double sensiblePower, out double leavingRelativeHumidity, ref double fluidMassFlow, ref double airCoefficient, ref string errorMessage)
        {
            double olderFlow = 0d;
            double previousError = 0d;
            leavingDryBulb = 0d;
            double previousFlow = 0d;
            int attempt = 0;
            int iterationCount = 0;
            double dryArea = 0d;
            double wetArea = 0d;
            while (true)
            {
                iterationCount++;
                double totalHeat = 0d;
                double totalFrostHeat = 0d;
                attempt++;
                ResultsLANBENOR.IFLAG = 0d;
                double coveredArea = 0d;
                double dryAreaSum = 0d;
                double wetAreaSum = 0d;
                // The step is fixed for the whole solve; only fluidFlow changes between marches.
                double temperatureStep = (leavingFluidTemperature - enteringFluidTemperature) / sectionCount;
                double sectionOutTemperature = 0d;
                double sectionInTemperature = 0d;
                if (ResultsLANBENOR.TH_EXCH_TYP == 1d)
                {
                    sectionOutTemperature = leavingFluidTemperature;
                    sectionInTemperature = sectionOutTemperature - temperatureStep;
                }
                else
                {
                    sectionInTemperature = enteringFluidTemperature;
                    sectionOutTemperature = sectionInTemperature + temperatureStep;
                }
                double coilDryBulb = airDryBulb;
                double coilWetBulb = airWetBulb;
                double sectionDryBulb = 0d;
                double sectionWetBulb = 0d;
                double frostHeat = 0d;
                double sectionHeat = 0d;
                List<double> sectionAreas = new List<double>();
                List<double> cumulativeAreas = new List<double>();
                List<double> cumulativePowers = new List<double>();
                bool restart = false;
                for (int section = 1; section <= sectionCount; section++)
                {
                    this.CalculateCoilElement(concentration, sectionInTemperature, sectionOutTemperature, coilDryBulb, coilWetBulb, fluidFlow, airFlow, coveredArea, pressure, ref inletEnthalpy, ref inletHumidity, leavingDryBulb, airWetBulb, airDryBulb, enteringFluidTemperature, finPitch, finnedLength, tubesPerRow, airSpeed, tubeAngle, louverHeight, louverPitch, ref frostHeat, ref wetArea, ref dryArea, ref airCoefficient, ref sectionDryBulb, ref sectionWetBulb, ref sectionHeat, tubeLength, ref errorMessage);
                    totalHeat += sectionHeat;
                    totalFrostHeat += frostHeat;
                    // On IFLAG 2 the flow is halved toward olderFlow. Because olderFlow starts at
                    // 0, a restart before any secant step halves the flow.
                    if (ResultsLANBENOR.IFLAG == 2d)
                    {
                        fluidFlow = (fluidFlow + olderFlow) / 2d;
                        previousFlow = fluidFlow;
                        attempt--;
                        restart = true;
                        break;
                    }
                    coilDryBulb = sectionDryBulb;
                    coilWetBulb = sectionWetBulb;
                    coveredArea += dryArea + wetArea;
                    dryAreaSum += dryArea;
                    wetAreaSum += wetArea;
                    sectionAreas.Add(dryArea + wetArea);
                    cumulativeAreas.Add(coveredArea);
                    cumulativePowers.Add(totalHeat * ResultsLANBENOR.NV / 1000d);
                    if (ResultsLANBENOR.TH_EXCH_TYP == 1d)
                    {
                        sectionOutTemperature = sectionInTemperature;
                        sectionInTemperature = sectionOutTemperature - temperatureStep;
                    }
                    else
                    {
                        sectionInTemperature = sectionOutTemperature;
                        sectionOutTemperature = sectionInTemperature + temperatureStep;
                    }
                }
                if (restart)
                {
                    continue;
                }
                leavingDryBulb = sectionDryBulb;
                leavingWetBulb = sectionWetBulb;
                double areaError = (circuitArea - coveredArea) / circuitArea * 100d;
                if (Math.Abs(areaError) <= ResultsLANBENOR.COEFFICIENTE_1 || iterationCount >= 15)
                {
                    if (ResultsLANBENOR.TH_TOT_PW_RQ > 0d && ResultsLANBENOR.TH_OVERSURF == 0d)
                    {
                        for (int j = 0; j < cumulativePowers.Count; j++)
                        {
                            if (j == 0)
                            {
                                if (Math.Abs(cumulativePowers[j]) >= Math.Abs(ResultsLANBENOR.TH_TOT_PW_RQ))
                                {
                                    ResultsLANBENOR.TH_OVERSURF = 100d * (coveredArea / cumulativeAreas[j]);
                                }
                            }
                            else if (Math.Abs(cumulativePowers[j]) >= Math.Abs(ResultsLANBENOR.TH_TOT_PW_RQ) && Math.Abs(cumulativePowers[j - 1]) <= Math.Abs(ResultsLANBENOR.TH_TOT_PW_RQ))
                            {
                                double requiredArea = cumulativeAreas[j - 1] + sectionAreas[j] * (ResultsLANBENOR.TH_TOT_PW_RQ - Math.Abs(cumulativePowers[j - 1])) / (Math.Abs(cumulativePowers[j]) - Math.Abs(cumulativePowers[j - 1]));
                                ResultsLANBENOR.TH_OVERSURF = Math.Abs((coveredArea / requiredArea - 1.0) * 100d);
                            }
                        }
                    }
                    this.FinalizeResults(airDryBulb, airWetBulb, pressure, totalHeat, sectionDryBulb, sectionWetBulb, airFlow, fluidFlow, totalFrostHeat, leavingDryBulb, leavingWetBulb, wetAreaSum, dryAreaSum, enteringFluidTemperature, leavingFluidTemperature, foulingFactor, returnBends, tubeLength, airSpeed, tubeAngle, louverHeight, finnedLength, louverPitch, totalArea, finPitch, finnedLength, tubesPerRow, out airPressureDrop, out latentArea, out sensibleArea, out latentPower, out totalPower, out sensiblePower, out leavingRelativeHumidity, ref fluidMassFlow);
                    return;
                }
                // The first correction gives 10 % more flow when area is left over and 10 % less
                // when it falls short. Example: 0.2 with a +5 % area error becomes 0.22. Later
                // corrections are secant steps.
                if (attempt == 1)
                {
                    previousFlow = fluidFlow;
                    if (areaError > 0d)
                    {
                        fluidFlow *= 1.1;
                    }
                    else if (areaError < 0d)
                    {
                        fluidFlow *= 0.9;
                    }
                }
                else
                {
                    fluidFlow = olderFlow - previousError / (areaError - previousError) * (previousFlow - olderFlow);
                }
                // A negative secant result is replaced by half the older flow.
                if (fluidFlow < 0d)
                {
                    fluidFlow = olderFlow / 2d;
                }
                // leavingFluidTemperature does not change in this method, so for ILIQ 0 a negative
                // value ends the first pass that does not converge, with an error and zeroed
                // outputs.
                if (ResultsLANBENOR.ILIQ == 0 && leavingFluidTemperature < 0d)
                {
                    errorMessage = StringTable.GetString(1222);
                    totalPower = 0d;
                    sensiblePower = 0d;
                    sensibleArea = 0d;
                    leavingRelativeHumidity = 0d;
                    latentPower = 0d;
                    latentArea = 0d;
                    airPressureDrop = 0d;
                    return;
                }
                olderFlow = previousFlow;
                previousFlow = fluidFlow;
                previousError = areaError;
            }
        }

        /// <summary>
        /// Computes the fluid drop in the headers and their connections into DPH1 to DPH4 and
        /// TH_FPD_HDR, choosing a header size first when none is set. SizeCircuit reads these DPH
        /// terms to split the required drop between headers and tubes. Any exception is swallowed
        /// and the earlier values stay in place.
        /// </summary>
        private static void ComputeHeaderPressureDrop(ref string errorMessage)
        {
            try
            {
                CoilCorrelations correlations = new CoilCorrelations();
                // Properties start from the fields. ILIQ 0 to 3 replace the locals with values at
                // TH_EFT, while ILIQ 4 refits into the fields themselves and leaves the locals at
                // the earlier field values.
                double specificHeat = ResultsLANBENOR.TH_CPL;
                double viscosity = ResultsLANBENOR.TH_RMUL;
                double conductivity = ResultsLANBENOR.TH_CTL;
                double density = ResultsLANBENOR.TH_DL;
                double freezingTemperature = 0d;
                double concentration = ResultsLANBENOR.TH_FL_PERC;
                double wallViscosity = 0d;
                // The ILIQ numbering here matches InitializeGeometry. The concentration is
                // recomputed from TH_FL_PERC_V when it is given.
                if (ResultsLANBENOR.ILIQ == 0)
                {
                    correlations.EvaluateLiquidFitSingleVariable(ResultsLANBENOR.TH_EFT, out specificHeat, out viscosity, out conductivity, out density);
                }
                else if (ResultsLANBENOR.ILIQ == 1)
                {
                    if (ResultsLANBENOR.TH_FL_PERC_V != -999999d)
                    {
                        concentration = 8E-11 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 6d) - 2.0332E-08 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 5d) + 1.86007E-06 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 4d) - 6.5882446E-05 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 3d) - 0.0009783185 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 2d) + 1.130993024803 * ResultsLANBENOR.TH_FL_PERC_V + 0.01613428627;
                    }
                    correlations.EvaluateFluidFitRegionOne(concentration, ResultsLANBENOR.TH_EFT, out specificHeat, out viscosity, out conductivity, out density, out freezingTemperature);
                }
                else if (ResultsLANBENOR.ILIQ == 2)
                {
                    if (ResultsLANBENOR.TH_FL_PERC_V != -999999d)
                    {
                        concentration = 8.3E-11 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 6d) - 2.6857E-08 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 5d) + 3.164866E-06 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 4d) - 0.000156198191 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 3d) + 0.002255936975 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 2d) + 1.026579816891 * ResultsLANBENOR.TH_FL_PERC_V + 0.016256454852;
                    }
                    correlations.EvaluateFluidFitRegionTwo(concentration, ResultsLANBENOR.TH_EFT, out specificHeat, out viscosity, out conductivity, out density, out freezingTemperature);
                    correlations.EvaluateFluidFitRegionTwo(concentration, ResultsLANBENOR.TH_EFT, out specificHeat, out wallViscosity, out conductivity, out density, out freezingTemperature);
                }
                else if (ResultsLANBENOR.ILIQ == 3)
                {
                    if (ResultsLANBENOR.TH_FL_PERC_V != -999999d)
                    {
                        concentration = 1.34E-10 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 6d) - 3.5353E-08 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 5d) + 3.535736E-06 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 4d) - 0.000147831488 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 3d) + 0.003535380521 * Math.Pow(ResultsLANBENOR.TH_FL_PERC_V, 2d) + 0.779082669324 * ResultsLANBENOR.TH_FL_PERC_V + 0.009910944595;
                    }
                    correlations.EvaluateFluidFitRegionThree(concentration, ResultsLANBENOR.TH_EFT, out specificHeat, out viscosity, out conductivity, out density, out freezingTemperature);
                }
                else if (ResultsLANBENOR.ILIQ == 4)
                {
                    correlations.EvaluateWaterPropertyFit(ResultsLANBENOR.TH_FP, ResultsLANBENOR.TH_EFT, out ResultsLANBENOR.TH_CPL, out ResultsLANBENOR.TH_RMUL, out ResultsLANBENOR.TH_CTL, out ResultsLANBENOR.TH_DL);
                }
                // The same freezing test; for ILIQ 0 and 4 freezingTemperature stays 0.
                if (ResultsLANBENOR.ILIQ != 99)
                {
                    ResultsLANBENOR.dicWarning[StringTable.GetString(1054)] = "";
                    if (ResultsLANBENOR.TH_EFT <= freezingTemperature)
                    {
                        errorMessage = StringTable.GetString(1065);
                    }
                    else if (ResultsLANBENOR.TH_EFT < freezingTemperature + 1d)
                    {
                        ResultsLANBENOR.dicWarning[StringTable.GetString(1054)] = StringTable.GetString(1054);
                    }
                }
                // collectorOptionId selects the option set whose header tubes are listed below.
                int collectorOptionId = XML_T_OPTIONS.GetInstance().FindOptionId(StringTable.GetString(1233), StringTable.GetString(1244));
                // A header size of 0, or none given, is chosen here with the same flow factor as
                // in SizeCircuit, but from TH_VOL_F_FL and without dividing by NC.
                if (ResultsLANBENOR.OP_HDR_SZ_ID == 0 || ResultsLANBENOR.OP_HDR_SZ_ID == -999999d)
                {
                    ParameterCache parameters = ParameterCache.GetInstance();
                    double baseFactor = parameters.GetParameterValue(StringTable.GetString(1085));
                    double viscosityExponent = parameters.GetParameterValue(StringTable.GetString(1094));
                    double referencePressureDrop = parameters.GetParameterValue(StringTable.GetString(1103));
                    parameters.GetParameterValue(StringTable.GetString(1112));
                    double flowFactor = 1d;
                    if (ResultsLANBENOR.OP_31 != 2d)
                    {
                        flowFactor *= baseFactor;
                    }
                    flowFactor *= Math.Pow(viscosity / 0.00100274, viscosityExponent);
                    flowFactor *= Math.Max(1d, Math.Pow(referencePressureDrop / ResultsLANBENOR.TH_FPD_RQ, 0.5));
                    if (ResultsLANBENOR.OP_31 == 4d)
                    {
                        flowFactor /= 2d;
                    }
                    double headerFlow = ResultsLANBENOR.TH_VOL_F_FL * 1000d * flowFactor;
                    ResultsLANBENOR.OP_HDR_SZ_ID = XML_T_HDRS_SELECT.GetInstance().GetOpHdrSzId(headerFlow);
                }
                // The drops are computed only when exactly one header tube matches. Otherwise DPH1
                // to DPH4 and TH_FPD_HDR keep their earlier values.
                ArrayList headerTubes = XML_T_TUBI_COLLETT.GetInstance().ListByOpSizeAndCoil(collectorOptionId, ResultsLANBENOR.OP_HDR_SZ_ID, StringTable.GetString(1257));
                if (headerTubes.Count == 1)
                {
                    XML_T_TUBO_COLLETT headerTube = (XML_T_TUBO_COLLETT)headerTubes[0];
                    // Header bore area π/4 × (CoilDiameter − 2 × SP_COLL)², both divided by 1000.
                    // Example: 42 and 1.5 give a bore of 0.039, so about 0.00119.
                    double headerArea = 0.7853981633974483 * Math.Pow(headerTube.CoilDiameter / 1000d - 2d * headerTube.SP_COLL / 1000d, 2d);
                    double headerDiameter = headerTube.CoilDiameter;
                    double headerThickness = headerTube.SP_COLL;
                    bool activeOnly = true;
                    // Without an active geometry for GEOM_ZENLETIX the method returns before any
                    // drop is written.
                    Geometry geometry = Geometries.GetInstance().FindGeometryBySurfaceState(ResultsLANBENOR.GEOM_ZENLETIX, "", activeOnly, StringTable.GetString(1257));
                    if (geometry == null)
                    {
                        return;
                    }
                    // headerTube is reused for the tube named by the geometry's PN_TU_NIP, whose
                    // bore gives nippleArea. headerDiameter and headerThickness keep the header's
                    // values.
                    headerTube = XML_T_TUBI_COLLETT.GetInstance().FindTubeByCollName(geometry.PN_TU_NIP);
                    double nippleArea = 0.7853981633974483 * Math.Pow(headerTube.CoilDiameter / 1000d - 2d * headerTube.SP_COLL / 1000d, 2d);
                    // VH is the flow per second over headerArea × NC, and nippleVelocity shares
                    // the flow over NV nipples. Example: 3.6 per hour is 0.001 per second, so with
                    // area 0.00119 and NC 1, VH ≈ 0.84.
                    ResultsLANBENOR.VH = ResultsLANBENOR.TH_VOL_F_FL / 3600d / (headerArea * ResultsLANBENOR.NC);
                    double nippleVelocity = ResultsLANBENOR.TH_VOL_F_FL / 3600d / (nippleArea * ResultsLANBENOR.NV);
                    // DPH1 and DPH4 grow with VH^1.75 and viscosity^0.25 and fall with the
                    // bore^1.25. DPH2 and DPH3 grow with density times the squared nipple or
                    // header velocity. TH_FPD_HDR is their sum times 9806 / 1000 × 2, the same
                    // scaling SizeCircuit applies to these terms.
                    ResultsLANBENOR.DPH1 = 1.036 * Math.Pow(viscosity * 1000d, 0.25) * Math.Pow(ResultsLANBENOR.VH, 1.75) * ResultsLANBENOR.DM_FH / 1000d / ResultsLANBENOR.NC * Math.Pow(headerDiameter - 2d * headerThickness, -1.25);
                    ResultsLANBENOR.DPH2 = 0.11474999999999999 * density / 1000d * Math.Pow(nippleVelocity, 2d);
                    ResultsLANBENOR.DPH3 = 0.056100000000000004 * density / 1000d * Math.Pow(ResultsLANBENOR.VH, 2d);
                    ResultsLANBENOR.DPH4 = 2.864 * Math.Pow(viscosity * 1000d, 0.25) * Math.Pow(ResultsLANBENOR.VH, 1.75) * Math.Pow(headerDiameter - 2d * headerThickness, -1.25) * 0.2;
                    ResultsLANBENOR.TH_FPD_HDR = (ResultsLANBENOR.DPH1 + ResultsLANBENOR.DPH2 + ResultsLANBENOR.DPH3 + ResultsLANBENOR.DPH4) * 9806d / 1000d * 2d;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Estimates TH_MAS_F_FL_S from the target before a rating. It does so only when
        /// estimateFlow is true, DM_DIA_C1 is not given and IMODO is 1; every other case leaves the
        /// flow unchanged.
        /// </summary>
        public static void UpdateMassFlow(bool estimateFlow)
        {
            if (!estimateFlow)
            {
                return;
            }
            if (ResultsLANBENOR.DM_DIA_C1 == -999999d && ResultsLANBENOR.IMODO == 1)
            {
                // A positive TH_TOT_PW gives the flow by a fluid heat balance. Example: 50000 with
                // TH_CPL 4186 and a 5 degree change gives about 2.39.
                if (ResultsLANBENOR.TH_TOT_PW > 0d)
                {
                    ResultsLANBENOR.TH_MAS_F_FL_S = Math.Abs(ResultsLANBENOR.TH_TOT_PW / (ResultsLANBENOR.TH_CPL * (ResultsLANBENOR.TH_LFT - ResultsLANBENOR.TH_EFT)));
                    return;
                }
                if (ResultsLANBENOR.TH_LAT_DB_RQ > 0d)
                {
                    PsychrometricCoil psychrometrics = new PsychrometricCoil();
                    // With air no warmer than the fluid, the flow is the sensible air heat needed
                    // to reach TH_LAT_DB_RQ, divided by the fluid heat per unit flow.
                    if (ResultsLANBENOR.TH_EAT_DB <= ResultsLANBENOR.TH_EFT)
                    {
                        double airSpecificHeat = psychrometrics.HumidAirSpecificHeat(ResultsLANBENOR.TH_EAT_DB, ResultsLANBENOR.TH_EAT_WB, ResultsLANBENOR.TH_A_PB);
                        ResultsLANBENOR.TH_MAS_F_FL_S = Math.Abs(ResultsLANBENOR.TH_MAS_MA_FL * airSpecificHeat * (ResultsLANBENOR.TH_LAT_DB_RQ - ResultsLANBENOR.TH_EAT_DB) / (ResultsLANBENOR.TH_CPL * (ResultsLANBENOR.TH_LFT - ResultsLANBENOR.TH_EFT)));
                        return;
                    }
                    // Otherwise BPF places the target between the mean fluid temperature and the
                    // entering air, and DHA is the enthalpy the air gives up. Example: TH_EFT 7
                    // and TH_LFT 12 give a mean of 9.5; entering air at 27 and a target of 13 give
                    // BPF = 3.5 / 17.5 = 0.2, so DHA = 0.8 × (HAI − HWM).
                    double meanFluidTemperature = (ResultsLANBENOR.TH_EFT + ResultsLANBENOR.TH_LFT) / 2d;
                    ResultsLANBENOR.HWM = psychrometrics.SaturationEnthalpy(meanFluidTemperature, ResultsLANBENOR.TH_A_PB);
                    ResultsLANBENOR.HAI = psychrometrics.SaturationEnthalpy(ResultsLANBENOR.TH_EAT_WB, ResultsLANBENOR.TH_A_PB);
                    ResultsLANBENOR.BPF = (ResultsLANBENOR.TH_LAT_DB_RQ - meanFluidTemperature) / (ResultsLANBENOR.TH_EAT_DB - meanFluidTemperature);
                    ResultsLANBENOR.DHA = (ResultsLANBENOR.HAI - ResultsLANBENOR.HWM) * (1d - ResultsLANBENOR.BPF);
                    ResultsLANBENOR.TH_MAS_F_FL_S = Math.Abs(ResultsLANBENOR.TH_MAS_MA_FL * ResultsLANBENOR.DHA / (ResultsLANBENOR.TH_CPL * (ResultsLANBENOR.TH_LFT - ResultsLANBENOR.TH_EFT)));
                    ResultsLANBENOR.TH_VOL_F_FL_S = ResultsLANBENOR.TH_MAS_F_FL_S / ResultsLANBENOR.TH_DL * 3600d;
                    // ESTIMATE set here makes SizeCircuit enlarge the header flow factor by 15 %
                    // unless MATCH is set.
                    ResultsLANBENOR.ESTIMATE = true;
                }
            }
        }

        /// <summary>
        /// Sizes one section of a circuit for a given fluid temperature change, returning its heat,
        /// its dry and wet inner areas and the leaving air state. The area guess that feeds the
        /// film coefficient is iterated until it settles. IFLAG tells the caller when a section has
        /// gone wet (1) or when a driving difference changed sign (2).
        /// </summary>
        private void CalculateCoilElement(double concentration, double fluidInTemperature, double fluidOutTemperature, double airDryBulb, double airWetBulb, double fluidFlow, double airFlow, double previousArea, double pressure, ref double airEnthalpy, ref double airHumidity, double leavingDryBulb, double coilAirWetBulb, double coilAirDryBulb, double enteringFluidTemperature, double finPitch, double finnedLength, double tubesPerRow, double airSpeed, double tubeAngle, double louverHeight, double louverPitch, ref double frostHeat, ref double wetArea, ref double dryArea, ref double airCoefficient, ref double airOutDryBulb, ref double airOutWetBulb, ref double sectionHeat, double tubeLength, ref string errorMessage)
        {
            // The mean fluid temperature of the section feeds the film coefficient and the wet
            // surface calculation.
            double meanFluidTemperature = (fluidInTemperature + fluidOutTemperature) / 2d;
            int pass = 0;
            dryArea = 0d;
            wetArea = 0d;
            frostHeat = 0d;
            double filmCoefficient = 0d;
            // Start guess: the surface of a tube four inner diameters long, π TDI × 4 TDI, added
            // to the area already covered upstream.
            double areaGuess = Math.PI * ResultsLANBENOR.TDI * (4d * ResultsLANBENOR.TDI) + previousArea;
            // partialDryHeat keeps its value across passes. Once IFLAG is 1 later passes skip the
            // split, so a dry part found once is added to every later wet sectionHeat.
            double partialDryHeat = 0d;
            CoilCorrelations correlations = new CoilCorrelations();
            PsychrometricCoil psychrometrics = new PsychrometricCoil();
            while (true)
            {
                pass++;
                if (pass != 1)
                {
                    // Later guesses take the middle of this section's area, beyond previousArea.
                    // The loop ends when filmCoefficient exceeds 9000 or the guess moves less than
                    // 3 %. Example: a move from 1.00 to 1.02 is 2 %, so the areas and heat of the
                    // last pass stand.
                    double newAreaGuess = (dryArea + wetArea) / 2d + previousArea;
                    if (filmCoefficient > 9000d || Math.Abs((areaGuess - newAreaGuess) / areaGuess) < 0.03)
                    {
                        return;
                    }
                    areaGuess = newAreaGuess;
                }
                // An error from the film coefficient ends the element at once, with its outputs
                // left as they are.
                correlations.ComputeCoilHeatTransfer(concentration, meanFluidTemperature, fluidFlow, areaGuess, out filmCoefficient, ref errorMessage);
                if (errorMessage != "")
                {
                    return;
                }
                double dewPoint = psychrometrics.DewPointOfMixture(airDryBulb, airWetBulb, pressure);
                psychrometrics.DryAirDensity(airDryBulb, airWetBulb, pressure);
                psychrometrics.MoistAirDensity(airDryBulb, airWetBulb, pressure);
                double airSpecificHeat = psychrometrics.HumidAirSpecificHeat(airDryBulb, airWetBulb, pressure);
                // airEnthalpy and airHumidity are written to the caller's variables by ref on
                // every pass, and airHumidity is capped at TH_EAU_ABS.
                airEnthalpy = psychrometrics.SaturationEnthalpy(airWetBulb, pressure);
                airHumidity = Math.Min(ResultsLANBENOR.TH_EAU_ABS, psychrometrics.HumidityRatio(airDryBulb, airWetBulb, pressure));
                // The first leaving dry bulb assumes all heat is sensible. Example: a fluid change
                // of 1.25, TH_CPL 4186, fluid 0.1, air 0.5 and air specific heat 1020 give 1.25 ×
                // 4186 × 0.1 / 0.5 / 1020 ≈ 1.03 degrees below the entering air.
                airOutDryBulb = airDryBulb - (fluidOutTemperature - fluidInTemperature) * ResultsLANBENOR.TH_CPL * fluidFlow / airFlow / airSpecificHeat;
                // The air coefficient is computed once per rating, with the correlation chosen by
                // ALFAAR_ZENLETIX, at the coil inlet air state the caller passed.
                if (ResultsLANBENOR.IALF == 0d)
                {
                    if (ResultsLANBENOR.ALFAAR_ZENLETIX == 1)
                    {
                        psychrometrics.CalculateDryCoilHeatTransfer(coilAirDryBulb, coilAirWetBulb, pressure, airSpeed, finPitch, finnedLength, tubesPerRow, ResultsLANBENOR.GEOM, tubeAngle, louverHeight, louverPitch, out airCoefficient);
                    }
                    else if (ResultsLANBENOR.ALFAAR_ZENLETIX == 2)
                    {
                        psychrometrics.CalculateWetCoilHeatTransfer(coilAirDryBulb, coilAirWetBulb, pressure, airSpeed, finPitch, finnedLength, tubesPerRow, ResultsLANBENOR.GEOM, tubeAngle, louverHeight, louverPitch, out airCoefficient);
                    }
                    else
                    {
                        psychrometrics.CalculateCoilFilmCoefficient(coilAirDryBulb, coilAirWetBulb, pressure, airSpeed, finPitch, finnedLength, tubesPerRow, ResultsLANBENOR.GEOM, tubeAngle, louverHeight, louverPitch, out airCoefficient);
                    }
                    ResultsLANBENOR.IALF = 1d;
                }
                // IFLAG stays 1 once a section has gone wet and is reset only at the start of each
                // march. Every later section of that march therefore skips this dry test and is
                // sized wet.
                if (ResultsLANBENOR.IFLAG != 1d)
                {
                    double finEfficiency = 0d;
                    // ETAST is 1 for GEOM 5 and 6. Otherwise it is 1 less the fin share RA2 / RA1
                    // times the fin inefficiency. A positive DM_SPV scales the fin efficiency by 1
                    // − airCoefficient × DM_SPV / TH_VCON.
                    if (ResultsLANBENOR.GEOM == 5 || ResultsLANBENOR.GEOM == 6)
                    {
                        ResultsLANBENOR.ETAST = 1d;
                    }
                    else
                    {
                        correlations.ComputeFlowCoefficient(airCoefficient, out finEfficiency);
                        if (ResultsLANBENOR.DM_SPV > 0d)
                        {
                            finEfficiency = (1d - airCoefficient * ResultsLANBENOR.DM_SPV / ResultsLANBENOR.TH_VCON) * finEfficiency;
                        }
                        ResultsLANBENOR.ETAST = 1d - ResultsLANBENOR.RA2 / ResultsLANBENOR.RA1 * (1d - finEfficiency);
                    }
                    // RKAPS, referred to the inner area, is the inverse of the series terms:
                    // 1/ALFAW, TH_TUB_FF, the tube-wall log term with TH_TCON, the log term over
                    // DM_SPV with TH_VCON, TH_FIN_FF / RA1, and 1 / (RA1 × airCoefficient ×
                    // ETAST).
                    ResultsLANBENOR.RKAPS = 1d / (1d / ResultsLANBENOR.ALFAW + ResultsLANBENOR.TH_TUB_FF + Math.Log(ResultsLANBENOR.TDE / ResultsLANBENOR.TDI) * ResultsLANBENOR.TDI / (2d * ResultsLANBENOR.TH_TCON) + Math.Log((ResultsLANBENOR.TDE + ResultsLANBENOR.DM_SPV) / ResultsLANBENOR.TDE) * ResultsLANBENOR.TDE / (2d * ResultsLANBENOR.TH_VCON) + ResultsLANBENOR.TH_FIN_FF / ResultsLANBENOR.RA1 + 1d / (ResultsLANBENOR.RA1 * airCoefficient * ResultsLANBENOR.ETAST));
                    // The base and surface temperatures at the air outlet decide whether any part
                    // of the section falls below the dew point plus COEFFICIENTE_2.
                    double baseTemperature = airOutDryBulb - (airOutDryBulb - fluidInTemperature) * ResultsLANBENOR.RKAPS / airCoefficient / ResultsLANBENOR.RA1 / ResultsLANBENOR.ETAST;
                    double surfaceTemperature = airOutDryBulb - ResultsLANBENOR.ETAST * (airOutDryBulb - baseTemperature);
                    if (surfaceTemperature < dewPoint + ResultsLANBENOR.COEFFICIENTE_2)
                    {
                        double inletBaseTemperature = 0d;
                        double outletBaseTemperature = 0d;
                        // The inlet and outlet base temperatures pair the air ends with the fluid
                        // ends by TH_EXCH_TYP, as in the march.
                        if (ResultsLANBENOR.TH_EXCH_TYP == 1d)
                        {
                            inletBaseTemperature = airDryBulb - (airDryBulb - fluidOutTemperature) * ResultsLANBENOR.RKAPS / airCoefficient / ResultsLANBENOR.RA1 / ResultsLANBENOR.ETAST;
                            outletBaseTemperature = airOutDryBulb - (airOutDryBulb - fluidInTemperature) * ResultsLANBENOR.RKAPS / airCoefficient / ResultsLANBENOR.RA1 / ResultsLANBENOR.ETAST;
                        }
                        else
                        {
                            inletBaseTemperature = airDryBulb - (airDryBulb - fluidInTemperature) * ResultsLANBENOR.RKAPS / airCoefficient / ResultsLANBENOR.RA1 / ResultsLANBENOR.ETAST;
                            outletBaseTemperature = airOutDryBulb - (airOutDryBulb - fluidOutTemperature) * ResultsLANBENOR.RKAPS / airCoefficient / ResultsLANBENOR.RA1 / ResultsLANBENOR.ETAST;
                        }
                        double inletSurfaceTemperature = airDryBulb - ResultsLANBENOR.ETAST * (airDryBulb - inletBaseTemperature);
                        double outletSurfaceTemperature = airOutDryBulb - ResultsLANBENOR.ETAST * (airOutDryBulb - outletBaseTemperature);
                        // With a dry inlet surface, the section is split where the surface reaches
                        // the dew point, found by linear interpolation between the inlet and
                        // outlet surface temperatures. Example: inlet 16, outlet 8 and dew point
                        // 12 put the split halfway, so dewFluidTemperature is fluidOutTemperature
                        // less half the fluid change.
                        if (!(inletSurfaceTemperature <= dewPoint))
                        {
                            double fluidRange = fluidOutTemperature - fluidInTemperature;
                            double airRange = fluidRange * fluidFlow * ResultsLANBENOR.TH_CPL / airFlow / airSpecificHeat;
                            double dewFluidTemperature = fluidOutTemperature - fluidRange * (inletSurfaceTemperature - dewPoint) / (inletSurfaceTemperature - outletSurfaceTemperature);
                            double outletDifference = airDryBulb - airRange * (inletSurfaceTemperature - dewPoint) / (inletSurfaceTemperature - outletSurfaceTemperature) - dewFluidTemperature;
                            double inletDifference;
                            if (ResultsLANBENOR.TH_EXCH_TYP == 1d)
                            {
                                inletDifference = airDryBulb - fluidOutTemperature;
                            }
                            else
                            {
                                inletDifference = airDryBulb - fluidInTemperature;
                            }
                            double meanDifference = (inletDifference + outletDifference) / 2d;
                            // Opposite signs of the end differences leave the log mean undefined,
                            // so IFLAG 2 returns and the caller picks a new guess.
                            if (inletDifference / outletDifference <= 0d)
                            {
                                ResultsLANBENOR.IFLAG = 2d;
                                return;
                            }
                            // The log mean difference is used unless the ends are within 0.1 % of
                            // each other; there the log nears 0 / 0 and the arithmetic mean is
                            // kept. Example: 20 and 10 give 10 / ln 2 ≈ 14.43 instead of 15.
                            if (Math.Abs(inletDifference / outletDifference - 1d) > 0.001)
                            {
                                meanDifference = (inletDifference - outletDifference) / Math.Log(inletDifference / outletDifference);
                            }
                            // The dry part carries the fluid heat between fluidOutTemperature and
                            // the dew temperature. fluidOutTemperature and airEnthalpy are then
                            // moved to the split, so the wet loop below sizes only the rest of the
                            // section.
                            partialDryHeat = (fluidOutTemperature - dewFluidTemperature) * fluidFlow * ResultsLANBENOR.TH_CPL;
                            dryArea = partialDryHeat / meanDifference / ResultsLANBENOR.RKAPS;
                            double dewAirEnthalpy = airEnthalpy - (fluidOutTemperature - dewFluidTemperature) * ResultsLANBENOR.TH_CPL * fluidFlow / airFlow;
                            fluidOutTemperature = dewFluidTemperature;
                            airEnthalpy = dewAirEnthalpy;
                        }
                    }
                    else
                    {
                        // With the surface above the dew point the whole section is dry and is
                        // sized by the log mean difference. The leaving wet bulb comes from the
                        // enthalpy after the sensible heat, and continue returns to the area
                        // check.
                        double inletDifference = 0d;
                        double outletDifference = 0d;
                        if (ResultsLANBENOR.TH_EXCH_TYP == 1d)
                        {
                            inletDifference = airDryBulb - fluidOutTemperature;
                            outletDifference = airOutDryBulb - fluidInTemperature;
                        }
                        else
                        {
                            inletDifference = airDryBulb - fluidInTemperature;
                            outletDifference = airOutDryBulb - fluidOutTemperature;
                        }
                        double meanDifference = (inletDifference + outletDifference) / 2d;
                        if (inletDifference / outletDifference <= 0d)
                        {
                            ResultsLANBENOR.IFLAG = 2d;
                            return;
                        }
                        if (Math.Abs(inletDifference / outletDifference - 1d) > 0.001)
                        {
                            meanDifference = (inletDifference - outletDifference) / Math.Log(inletDifference / outletDifference);
                        }
                        sectionHeat = (fluidOutTemperature - fluidInTemperature) * ResultsLANBENOR.TH_CPL * fluidFlow;
                        dryArea = sectionHeat / meanDifference / ResultsLANBENOR.RKAPS;
                        double dryLeavingEnthalpy = airEnthalpy - (fluidOutTemperature - fluidInTemperature) * ResultsLANBENOR.TH_CPL * fluidFlow / airFlow;
                        airOutWetBulb = psychrometrics.WetBulbFromEnthalpy(dryLeavingEnthalpy, pressure);
                        continue;
                    }
                }
                double previousFrostHeat = 0d;
                double leavingEnthalpy = 0d;
                double wetCoefficient = 0d;
                double wetSurfaceTemperature = 0d;
                // Wet loop: leaving enthalpy from the fluid heat less any frost heat, then surface
                // temperature and wet coefficient at the mean enthalpy, then leaving humidity and
                // dry bulb. It repeats only while the surface is at or below 0, to settle
                // frostHeat.
                while (true)
                {
                    ResultsLANBENOR.IFLAG = 1d;
                    leavingEnthalpy = airEnthalpy - ((fluidOutTemperature - fluidInTemperature) * ResultsLANBENOR.TH_CPL * fluidFlow - previousFrostHeat) / airFlow;
                    double meanEnthalpy = (airEnthalpy + leavingEnthalpy) / 2d;
                    psychrometrics.CalculateSurfaceTemperature(meanFluidTemperature, meanEnthalpy, pressure, airCoefficient, ResultsLANBENOR.GEOM, out wetCoefficient, out wetSurfaceTemperature);
                    airOutWetBulb = psychrometrics.WetBulbFromEnthalpy(leavingEnthalpy, pressure);
                    double surfaceHumidity = psychrometrics.HumidityRatio(wetSurfaceTemperature, wetSurfaceTemperature, pressure);
                    double surfaceEnthalpy = psychrometrics.SaturationEnthalpy(wetSurfaceTemperature, pressure);
                    // Leaving humidity follows the straight line from the inlet air to saturated
                    // air at the surface. Example: half the enthalpy drop to the surface, inlet
                    // 0.010 and surface 0.006 give 0.008.
                    double leavingHumidity = airHumidity - (airEnthalpy - leavingEnthalpy) / (airEnthalpy - surfaceEnthalpy) * (airHumidity - surfaceHumidity);
                    // Inverts the enthalpy expression (0.24 + 0.46 W) T × 4186.8 + 595 × 4186.8 ×
                    // W, since 2491146 is 595 × 4186.8. A dry bulb below the wet bulb is raised to
                    // it, with saturated humidity.
                    airOutDryBulb = (leavingEnthalpy - 2491146d * leavingHumidity) / ((0.24 + 0.46 * leavingHumidity) * 4186.8);
                    if (airOutDryBulb < airOutWetBulb)
                    {
                        airOutDryBulb = airOutWetBulb;
                        leavingHumidity = psychrometrics.HumidityRatio(airOutWetBulb, airOutWetBulb, pressure);
                    }
                    if (!(wetSurfaceTemperature <= 0d))
                    {
                        break;
                    }
                    // frostHeat is the air flow times the humidity removed times 335000. The loop
                    // feeds it back into the leaving enthalpy until it changes by less than 5 %.
                    frostHeat = airFlow * (airHumidity - leavingHumidity) * 335000d;
                    // The ratio is taken over frostHeat itself; an unchanged frost heat (as a zero
                    // one, with no moisture removed) ends the loop before the ratio is taken.
                    if (frostHeat == previousFrostHeat || Math.Abs((frostHeat - previousFrostHeat) / frostHeat) < 0.05)
                    {
                        break;
                    }
                    previousFrostHeat = frostHeat;
                }
                // The wet area uses the log mean enthalpy difference between the air and saturated
                // air at the fluid temperatures. The ends are paired by TH_EXCH_TYP, with the same
                // sign check and near-equal fallback as the dry case.
                double inletSaturationEnthalpy = psychrometrics.SaturationEnthalpy(fluidInTemperature, pressure);
                double outletSaturationEnthalpy = psychrometrics.SaturationEnthalpy(fluidOutTemperature, pressure);
                double inletEnthalpyDifference = 0d;
                double outletEnthalpyDifference = 0d;
                if (ResultsLANBENOR.TH_EXCH_TYP == 1d)
                {
                    inletEnthalpyDifference = airEnthalpy - outletSaturationEnthalpy;
                    outletEnthalpyDifference = leavingEnthalpy - inletSaturationEnthalpy;
                }
                else
                {
                    inletEnthalpyDifference = airEnthalpy - inletSaturationEnthalpy;
                    outletEnthalpyDifference = leavingEnthalpy - outletSaturationEnthalpy;
                }
                double meanEnthalpyDifference = (inletEnthalpyDifference + outletEnthalpyDifference) / 2d;
                if (inletEnthalpyDifference / outletEnthalpyDifference <= 0d)
                {
                    ResultsLANBENOR.IFLAG = 2d;
                    return;
                }
                if (Math.Abs(inletEnthalpyDifference / outletEnthalpyDifference - 1d) > 0.001)
                {
                    meanEnthalpyDifference = (inletEnthalpyDifference - outletEnthalpyDifference) / Math.Log(inletEnthalpyDifference / outletEnthalpyDifference);
                }
                sectionHeat = (fluidOutTemperature - fluidInTemperature) * ResultsLANBENOR.TH_CPL * fluidFlow;
                // wetArea is sized with wetCoefficient on the wet part's heat only; partialDryHeat
                // is added afterwards, so sectionHeat covers the whole section.
                wetArea = sectionHeat / meanEnthalpyDifference / wetCoefficient;
                sectionHeat = sectionHeat + partialDryHeat;
            }
        }
    }
}
