/*
 * Supplies tube-side fluid properties and heat-transfer figures for a coil calculation. Three fits
 * in concentration and temperature, one temperature-only fit and one water fit return specific
 * heat, viscosity, conductivity and density through out parameters, and the three two-variable
 * fits also return a freezing temperature. ComputeCoilHeatTransfer picks a fit by
 * welveVia.ResultsLANBENOR.ILIQ and writes its results into that class's static TH_ fields. It
 * then reads them back with TDI and DM_FL to get the Reynolds number and ALFAW, and reports
 * problems through dicWarning and errorMessage. ComputeFlowCoefficient separately derives
 * finEfficiency from geometry fields of the same class using BesselFunctions, so those fields must
 * be set before either call.
 */
using System;

namespace CoilDesign
{
    /// <summary>
    /// Has no fields: results leave through out parameters and, in the two compute methods, through
    /// static fields of welveVia.ResultsLANBENOR, so one instance can serve any number of calls.
    /// </summary>
    internal class CoilCorrelations
    {
        internal CoilCorrelations()
        {
        }

        // This section contains different subroutines useful for calculations.
        internal void EvaluateFluidFitRegionThree(double concentration, double temperature, out double specificHeat, out double viscosity, out double thermalConductivity, out double density, out double freezingTemperature)
        {
            // Each of the five 6×4 tables holds the coefficients of one two-variable polynomial:
            // row i multiplies (concentration − z1)^i and column j multiplies (temperature −
            // z2)^j. Entries with i + j above 5 are zero, so each fit has total degree at most
            // five.
            double[,] a;
            double[,] b;
            double[,] cr;
            double[,] d;
            double[,] e;
            double z1;
            double z2;
            a = new double[,]
				{{3925d, 3.876d, 0.00023d, 0.00001322d},
				{-27.95d, 0.1733d, 0.00004769d, 0.000003008d},
				{-0.0962d, -0.003908d, 0.00001951d, 0.00000003366d},
				{0.00758d, 0.00002283d, -0.0000009149d, 0d},
				{-0.0001213d, 0.000002545d, 0d, 0d},
				{0.0000002235d, 0d, 0d, 0d}};
            b = new double[,]
				{{0.3545d, 0.0004421d, -0.0000002942d, -0.0000000111d},
				{-0.004334d, -0.00002021d, -0.000000004865d, 0.0000000002972d},
				{0.00003021d, 0.0000004239d, 0.000000001007d, -0.000000000007325d},
				{0.0000006904d, -0.000000003203d, -0.00000000001439d, 0d},
				{-0.00000001512d, -0.0000000003486d, 0d, 0d},
				{-0.000000001012d, 0d, 0d, 0d}};
            cr = new double[,]
				{{2.214d, -0.0571d, 0.0004679d, -0.000001374d},
				{0.0008025d, 0.0002618d, -0.000008472d, 0.0000001478d},
				{-0.000733d, 0.000007056d, 0.0000002473d, -0.00000001329d},
				{0.0000004285d, 0.0000003239d, -0.00000001234d, 0d},
				{0.00000004313d, 0.000000008582d, 0d, 0d},
				{0.000000007654d, 0d, 0d, 0d}};
            d = new double[,]
				{{954.4d, -0.6416d, -0.002495d, 0.00001729d},
				{-1.729d, -0.01824d, 0.0003116d, -0.0000006425d},
				{-0.02193d, 0.0005847d, -0.000002517d, -0.00000002875d},
				{0.0006217d, 0.000004208d, -0.0000003460d, 0d},
				{0.000002288d, -0.0000004141d, 0d, 0d},
				{-0.0000006412d, 0d, 0d, 0d}};
            e = new double[,]
				{{-28.42d, 0.000009753d, -0.00001236d, 0.0000006378d},
				{-0.8563d, 0.00005274d, 0.000001843d, -0.0000001428d},
				{0.00405d, -0.000003058d, -0.0000001531d, 0.000000005543d},
				{-0.0001179d, -0.00000009416d, 0.000000004676d, 0d},
				{-0.000001992d, 0.000000005409d, 0d, 0d},
				{0.0000002951d, 0d, 0d, 0d}};

            // z1 and z2 are the centre point of the fit. At concentration 38.925 and temperature
            // −4.9038 every term except [0,0] vanishes, giving specificHeat 3925, density 954.4,
            // freezingTemperature −28.42 and viscosity exp(2.214)/1000 ≈ 0.00915.
            z1 = 38.925d;
            z2 = -4.9038d;
            // The outputs start at zero because the loop accumulates into them with +=, and out
            // parameters must be assigned before they are read.
            freezingTemperature = 0;
            specificHeat = 0;
            thermalConductivity = 0;
            viscosity = 0;
            density = 0;
            // The double loop visits all 24 coefficient pairs. Math.Pow with an integer-valued
            // exponent keeps the sign of a negative offset, so odd powers below the centre come
            // out negative. Math.Pow(x, 0) is 1 even when x is zero, which yields the constant
            // term.
            for (int i = 0; i <= 5; i++)
            {
                for (int j = 0; j <= 3; j++)
                {
                    specificHeat += a[i, j] * Math.Pow(concentration - z1, (double)i) * Math.Pow(temperature - z2, (double)j);
                    thermalConductivity += b[i, j] * Math.Pow(concentration - z1, (double)i) * Math.Pow(temperature - z2, (double)j);
                    viscosity += cr[i, j] * Math.Pow(concentration - z1, (double)i) * Math.Pow(temperature - z2, (double)j);
                    density += d[i, j] * Math.Pow(concentration - z1, (double)i) * Math.Pow(temperature - z2, (double)j);
                    freezingTemperature += e[i, j] * Math.Pow(concentration - z1, (double)i) * Math.Pow(temperature - z2, (double)j);
                }
            }

            // The cr table fits the natural logarithm of viscosity, so the sum is exponentiated
            // and divided by 1000 here; this keeps viscosity positive for any input.
            viscosity = Math.Exp(viscosity) / 1000d;
        }
        /// <summary>
        /// Uses the same scheme as region three with its own tables and centre point (38.1615,
        /// 6.3333); at that point specificHeat is 3501, density 1056 and viscosity exp(1.453)/1000
        /// ≈ 0.00428. The int loop indices convert implicitly to double for Math.Pow, so the
        /// results match the explicit casts used in region three.
        /// </summary>
        internal void EvaluateFluidFitRegionOne(double concentration, double temperature, out double specificHeat, out double viscosity, out double thermalConductivity, out double density, out double freezingTemperature)
        {
            double[,] a;
            double[,] b;
            double[,] cr;
            double[,] d;
            double[,] e;
            double z1;
            double z2;

            a = new double[,]
				{{3501d,3.954d,0.00006065d,-0.000005979d},
				{-24.19d,0.1031d,0.00004312d,0.000005168d},
				{0.004613d,-0.00006595d,0.0000162d,-0.000000325d},
				{0.006028d,0.00005642d,-0.0000007777d,0d},
				{-0.00007977d,0.0000005190d,0d,0d},
				{-0.000003380d,0d,0d,0d}};
            b = new double[,]
				{{0.4211d,0.0007995d,-0.00000005509d,-0.00000001460d},
				{-0.003694d,-0.00001751d,0.00000006656d,0.000000002017d},
				{0.00002095d,0.0000002078d,-0.000000002394d,-0.00000000006772d},
				{0.0000003663d,-0.000000005272d,-0.0000000001126d,0d},
				{-0.000000006389d,-0.0000000001112d,0d,0d},
				{-0.0000000001820d,0d,0d,0d}};
            cr = new double[,]
				{{1.453d,-0.03747d,0.0002842d,-0.0000008025d},
				{0.0292d,-0.0001131d,0.000001729d,-0.00000005073d},
				{0.0001264d,0.000000006785d,-0.00000001685d,-0.000000001082d},
				{0.000004386d,-0.0000002191d,-0.00000000009117d,0d},
				{-0.00000009223d,-0.000000004294d,0d,0d},
				{-0.000000003655d,0d,0d,0d}};
            d = new double[,]
				{{1056d,-0.3987d,-0.003068d,0.00001233d},
				{1.505d,-0.008953d,0.00006378d,-0.0000001152d},
				{0.001634d,0.0001541d,-0.000001874d,-0.000000009809d},
				{-0.0002317d,0.000002549d,-0.00000005523d,0d},
				{-0.000008510d,-0.00000003848d,0d,0.0d},
				{-0.0000001128d,0d,0d,0d}};
            e = new double[,]
				{{-21.96d,0.000009186d,-0.000001136d,0.00000001798d},
				{-1.015d,-0.000003391d,0.00000007548d,0.0000000008493d},
				{-0.01414d,0.0000002355d,0.000000002159d,-0.0000000001311d},
				{-0.00003727d,0.0000000006091d,-0.0000000001465d,0d},
				{-0.0000001398d,-0.0000000002269d,0d,0d},
				{0.00000002512d,0d,0d,0d}};
            z1 = 38.1615d;
            z2 = 6.3333d;
            freezingTemperature = 0d;
            specificHeat = 0d;
            thermalConductivity = 0d;
            viscosity = 0d;
            density = 0d;
            for (int i = 0; i <= 5; i++)
            {
                for (int j = 0; j <= 3; j++)
                {
                    specificHeat += a[i, j] * Math.Pow(concentration - z1, i) * Math.Pow(temperature - z2, j);
                    thermalConductivity += b[i, j] * Math.Pow(concentration - z1, i) * Math.Pow(temperature - z2, j);
                    viscosity += cr[i, j] * Math.Pow(concentration - z1, i) * Math.Pow(temperature - z2, j);
                    density += d[i, j] * Math.Pow(concentration - z1, i) * Math.Pow(temperature - z2, j);
                    freezingTemperature += e[i, j] * Math.Pow(concentration - z1, i) * Math.Pow(temperature - z2, j);
                }
            }

            viscosity = Math.Exp(viscosity) / 1000d;
        }
        /// <summary>
        /// A third table set of the same form, centred at concentration 42.7686 and temperature
        /// 5.3571. Literals without the d suffix that contain a decimal point are still double, so
        /// those table entries are unaffected.
        /// </summary>
        internal void EvaluateFluidFitRegionTwo(double concentration, double temperature, out double specificHeat, out double viscosity, out double thermalConductivity, out double density, out double freezingTemperature)
        {
            double[,] a;
            double[,] b;
            double[,] cr;
            double[,] d;
            double[,] e;
            double z1;
            double z2;

            a = new double[,]
				{{3679d, 1.571d, 0.01331d, 0.0000001975d},
				{-19.33d,	0.1118d, -0.001108d,	0.000004924d},
				{	-0.04879d,	-0.0002338d,	0.00002753d,	-0.0000003148d},
				{	0.004749d,	-0.00002621d,	0.000001286d,	0d},
				{	-0.0002871d, -0.00000009050d,	0d,	0d},
				{	-0.00001068d, 0d,	0d,	0d}};
            b = new double[,]
				{{0.3806d,	0.0005765d,	-0.0000003477d, -0.000000006041},
				{-0.003815d, -0.00001423d,	-0.00000001203d,	-0.0000000005854},
				{0.00000842d,	0.0000001081d,	0.000000001959d,	0.0000000001271},
				{	-0.000001110d,	-0.000000001612d,	0.0000000003005d,	0d},
				{0.0000000055030d,	0.0000000001437d,	0d,	0d},
				{0.000000001290d,	0d,	0d,	0d}};
            cr = new double[,]
				{{2.274d,	-0.05342d,	0.0005372d, -0.000004955d},
				{0.04500d,	-0.0005488d,	0.000001845d,	0.0000001192d},
				{	-0.00007808d,	0.000001453d,	-0.0000002816d,	0.000000008562d},
				{	0.000006565d,	-0.0000004032d,	-0.000000001212d,	0d},
				{0.0000006441d,	-0.00000001430d,	0d,	0d},
				{0.00000001092d,	0d,	0d,	0d}};
            d = new double[,]
				{{1042d,	-0.4907d,	-0.002819d,	-0.0000005895d},
				{0.8081d,	-0.009652d,	0.00007168d,	0.0000002404d},
				{	-0.007156,	0.0001088d,	-0.000003328d,	0.0000001153d},
				{	0.0001190d,	-0.000006226d,	-0.00000003026d,	0d},
				{-0.00001170d,	-0.0000002915d,	0d,	0d},
				{-0.0000006033d,	0d,	0d,	0d}};
            e = new double[,]
				{{-23.60d,	0.0002970d,	0.0000001871d,	0.0000001590d},
				{-1.088d,	0.00004693d,	-0.0000009089d,	-0.0000000009845d},
				{-0.02815d,	0.000001613d,	0.00000005066d,	-0.000000001251d},
				{-0.0005285,	-0.0000001786d,	0.000000002051d,	0d},
				{0.000009794d,	-0.000000005668d,	0d,	0d},
				{0.0000004270d,	0d,	0d,	0d}};
            z1 = 42.7686d;
            z2 = 5.3571d;
            freezingTemperature = 0d;
            specificHeat = 0d;
            thermalConductivity = 0d;
            viscosity = 0d;
            density = 0d;
            for (int i = 0; i <= 5; i++)
            {
                for (int j = 0; j <= 3; j++)
                {
                    specificHeat += a[i, j] * Math.Pow(concentration - z1, i) * Math.Pow(temperature - z2, j);
                    thermalConductivity += b[i, j] * Math.Pow(concentration - z1, i) * Math.Pow(temperature - z2, j);
                    viscosity += cr[i, j] * Math.Pow(concentration - z1, i) * Math.Pow(temperature - z2, j);
                    density += d[i, j] * Math.Pow(concentration - z1, i) * Math.Pow(temperature - z2, j);
                    freezingTemperature += e[i, j] * Math.Pow(concentration - z1, i) * Math.Pow(temperature - z2, j);
                }
            }

            viscosity = Math.Exp(viscosity) / 1000d;
        }
        /// <summary>
        /// Uses temperature-only polynomials with no concentration input and no freezing output. At
        /// temperature 0 each reduces to its constant term: specificHeat 4217.4,
        /// thermalConductivity 0.55657, viscosity 0.001766 and density 1000.1. Viscosity here is a
        /// direct polynomial rather than the exponential form of the region fits.
        /// </summary>
        internal void EvaluateLiquidFitSingleVariable(double temperature, out double specificHeat, out double viscosity, out double thermalConductivity, out double density)
        {
            specificHeat = 0d;
            thermalConductivity = 0d;
            viscosity = 0d;
            density = 0d;

            specificHeat = 2.7126E-06 * Math.Pow(temperature, 4d) -
                0.00067526 * Math.Pow(temperature, 3d) + 0.06807 * Math.Pow(temperature, 2d) - 2.7734 * temperature + 4217.4d;
            thermalConductivity = 3.7745E-08 * Math.Pow(temperature, 3d) -
                0.000015142 * Math.Pow(temperature, 2d) + 0.0023477 * temperature + 0.55657d;
            viscosity = 3.0884E-11 * Math.Pow(temperature, 4d) -
                8.5902E-09 * Math.Pow(temperature, 3d) + 9.409E-07 * Math.Pow(temperature, 2d) - 5.3792E-05 * temperature + 0.001766d;
            density = 1.5147E-05 * Math.Pow(temperature, 3d) -
                0.0057914 * Math.Pow(temperature, 2d) + 0.01179d * temperature + 1000.1d;
        }
        /// <summary>
        /// Fills the property fields for the fluid chosen by ILIQ and checks the entering
        /// temperature TH_EFT against the freezing temperature. It then returns the Reynolds number
        /// through reynolds and stores the tube-side coefficient in ALFAW.
        /// </summary>
        internal void ComputeCoilHeatTransfer(double concentration, double temperature, double massFlowRate, double auxiliaryValue, out double reynolds, ref string errorMessage)
        {
            // The out arguments are static fields, so the chosen fit writes straight into the
            // shared results that the rest of this method reads. Cases 0 and 4 do not write
            // TH_TFR, and an ILIQ outside 0–4 writes nothing, so previous values stay in place.
            switch (welveVia.ResultsLANBENOR.ILIQ)
            {
                case 0:
                    EvaluateLiquidFitSingleVariable(temperature, out welveVia.ResultsLANBENOR.TH_CPL, out welveVia.ResultsLANBENOR.TH_RMUL, out welveVia.ResultsLANBENOR.TH_CTL, out welveVia.ResultsLANBENOR.TH_DL);
                    break;
                case 1:
                    EvaluateFluidFitRegionOne(concentration, temperature, out welveVia.ResultsLANBENOR.TH_CPL, out welveVia.ResultsLANBENOR.TH_RMUL, out welveVia.ResultsLANBENOR.TH_CTL, out welveVia.ResultsLANBENOR.TH_DL, out welveVia.ResultsLANBENOR.TH_TFR);
                    break;
                case 2:
                    EvaluateFluidFitRegionTwo(concentration, temperature, out welveVia.ResultsLANBENOR.TH_CPL, out welveVia.ResultsLANBENOR.TH_RMUL, out welveVia.ResultsLANBENOR.TH_CTL, out welveVia.ResultsLANBENOR.TH_DL, out welveVia.ResultsLANBENOR.TH_TFR);
                    break;
                case 3:
                    EvaluateFluidFitRegionThree(concentration, temperature, out welveVia.ResultsLANBENOR.TH_CPL, out welveVia.ResultsLANBENOR.TH_RMUL, out welveVia.ResultsLANBENOR.TH_CTL, out welveVia.ResultsLANBENOR.TH_DL, out welveVia.ResultsLANBENOR.TH_TFR);
                    break;
                case 4:
                    EvaluateWaterPropertyFit(concentration, temperature, out welveVia.ResultsLANBENOR.TH_CPL, out welveVia.ResultsLANBENOR.TH_RMUL, out welveVia.ResultsLANBENOR.TH_CTL, out welveVia.ResultsLANBENOR.TH_DL);
                    break;
            }

            // ILIQ 99 skips the freezing check. The warning entry is reset to an empty string
            // first, so a warning from an earlier call does not carry over. Example with TH_TFR =
            // −10: a TH_EFT of −10 sets the error, −9.5 sets the warning, and −9 passes because −9
            // is not below −9.
            if (welveVia.ResultsLANBENOR.ILIQ != 99)
            {
                welveVia.ResultsLANBENOR.dicWarning[StringTable.GetString(1054)] = "";
                if (welveVia.ResultsLANBENOR.TH_EFT <= welveVia.ResultsLANBENOR.TH_TFR)
                {
                    // The error is only recorded in errorMessage; the method does not return here
                    // and still computes reynolds and ALFAW.
                    errorMessage = StringTable.GetString(1065);
                }
                else if (welveVia.ResultsLANBENOR.TH_EFT < welveVia.ResultsLANBENOR.TH_TFR + 1d)
                {
                    welveVia.ResultsLANBENOR.dicWarning[StringTable.GetString(1054)] = StringTable.GetString(1054);
                }
            }

            // The Reynolds number is built from mass flow as 4·ṁ/(π·D·μ), so neither a velocity
            // nor the fitted density TH_DL is needed.
            reynolds = 4 * massFlowRate / (Math.PI * welveVia.ResultsLANBENOR.TDI * welveVia.ResultsLANBENOR.TH_RMUL);
            // The Prandtl number cp·μ/k is taken from the properties just fitted; it enters only
            // the turbulent coefficient.
            var prandtl = welveVia.ResultsLANBENOR.TH_CPL * welveVia.ResultsLANBENOR.TH_RMUL / welveVia.ResultsLANBENOR.TH_CTL;
            var viscosityCentipoise = welveVia.ResultsLANBENOR.TH_RMUL * 1000d;
            // The laminar correlation is evaluated in the scaled units these variable names
            // describe, with viscosity and diameter multiplied by 1000 and conductivity and
            // specific heat by the given factors. Its result is multiplied by 1.163 at the end.
            var conductivityKcal = welveVia.ResultsLANBENOR.TH_CTL * 0.859845d;
            var specificHeatKcal = welveVia.ResultsLANBENOR.TH_CPL * 0.0002388d;
            var innerDiameterMm = welveVia.ResultsLANBENOR.TDI * 1000d;
            var flowLength = welveVia.ResultsLANBENOR.DM_FL;
            // The laminar coefficient grows with the cube root of Re·μ·cp/k·D/L, so doubling the
            // flow length DM_FL lowers it by 2^(1/3) ≈ 1.26. Both coefficients are computed before
            // the branch so the transition range can blend them.
            var laminarCoefficient = (2851 * (conductivityKcal / innerDiameterMm) * Math.Pow(reynolds * viscosityCentipoise * specificHeatKcal / conductivityKcal * innerDiameterMm / flowLength, 0.333330d)) * 1.163d;
            var turbulentCoefficient = (0.023d * Math.Pow(reynolds, 0.8d) * Math.Pow(prandtl, 0.33d) * welveVia.ResultsLANBENOR.TH_CTL / welveVia.ResultsLANBENOR.TDI);

            // Both flow-regime warnings are cleared on each call, so only the regime found now is
            // flagged.
            welveVia.ResultsLANBENOR.dicWarning[StringTable.GetString(1485)] ="";
            welveVia.ResultsLANBENOR.dicWarning[StringTable.GetString(1496)] = "";

            // Below Re 400 only the laminar coefficient is used, and the early return leaves the
            // transition warning cleared.
            if (reynolds < 400)
            {
                welveVia.ResultsLANBENOR.dicWarning[StringTable.GetString(1485)] = StringTable.GetString(1485);
                welveVia.ResultsLANBENOR.ALFAW = laminarCoefficient;
                return;
            }

            // Above 4000 the turbulent form alone is used and neither regime warning is set.
            if (reynolds > 4000)
            {
                welveVia.ResultsLANBENOR.ALFAW = turbulentCoefficient;
            }
            else
            {
                // Between 400 and 4000 the coefficient is blended linearly over the 3600-wide
                // span; at Re 2200 the weight is (2200 − 400)/3600 = 0.5, halfway between the two.
                // At exactly 400 or 4000 the blend equals the laminar or the turbulent value, so
                // ALFAW is continuous across both boundaries.
                welveVia.ResultsLANBENOR.ALFAW = laminarCoefficient + (turbulentCoefficient - laminarCoefficient) * (reynolds - 400d) / 3600d;
                welveVia.ResultsLANBENOR.dicWarning[StringTable.GetString(1496)] = StringTable.GetString(1496);
            }
        }
        /// <summary>
        /// DEQ and TDE are halved into outer and tube radii and SPA into a half thickness; together
        /// with TH_ACON and the coefficient passed in, they give finEfficiency through
        /// Bessel-function values at two arguments.
        /// </summary>
        internal void ComputeFlowCoefficient(double heatTransferCoefficient, out double finEfficiency)
        {
            var outerRadius = welveVia.ResultsLANBENOR.DEQ / 2;
            var tubeRadius = welveVia.ResultsLANBENOR.TDE / 2;
            var finHeight = outerRadius - tubeRadius;
            var halfFinThickness = welveVia.ResultsLANBENOR.SPA / 2;
            var radiusRatio = outerRadius / tubeRadius;
            // Because finHeight/(radiusRatio − 1) simplifies to tubeRadius, innerArgument equals
            // m·tubeRadius, where m = sqrt(h/(TH_ACON·SPA/2)), and outerArgument equals
            // m·outerRadius. For example, tube radius 5 and outer radius 10 give a ratio of 2, so
            // outerArgument is twice innerArgument. DEQ must differ from TDE, or radiusRatio − 1
            // is zero.
            var innerArgument = finHeight * Math.Sqrt(heatTransferCoefficient / (welveVia.ResultsLANBENOR.TH_ACON * halfFinThickness)) / (radiusRatio - 1);
            var outerArgument = innerArgument * radiusRatio;

            BesselFunctions bessel = new BesselFunctions();

            double pairOuter;
            double pairOuterSecond;
            // Each Bessel call also returns a second value that this method never reads.
            bessel.ComputeBesselPair(outerArgument, 1, out pairOuter, out pairOuterSecond);

            double tableValue;
            double tableSecond;
            bessel.ComputeBesselWithTable(outerArgument, 1, out tableValue, out tableSecond);

            var tableOuter = tableValue;
            // outerRatio is the ratio of the two first-order values at the outer argument; it
            // weights the table values at the inner argument in both parts of the fraction below.
            var outerRatio = pairOuter / tableOuter;

            double pairInnerZero;
            double pairInnerOne;
            double pairInnerZeroSecond;
            bessel.ComputeBesselPair(innerArgument, 0, out pairInnerZero, out pairInnerZeroSecond);

            double pairInnerOneSecond;
            bessel.ComputeBesselPair(innerArgument, 1, out pairInnerOne, out pairInnerOneSecond);

            // tableValue and tableSecond are reused by every table call, so each result is copied
            // to its own variable before the next call overwrites it.
            bessel.ComputeBesselWithTable(innerArgument, 0, out tableValue, out tableSecond);
            var tableInnerZero = tableValue;

            bessel.ComputeBesselWithTable(innerArgument, 1, out tableValue, out tableSecond);
            var tableInnerOne = tableValue;

            var numerator = (pairInnerOne - outerRatio * tableInnerOne) / (pairInnerZero + outerRatio * tableInnerZero);
            // This equals innerArgument·(1 − radiusRatio²), which is negative whenever the outer
            // radius exceeds the tube radius; with a ratio of 2 it is −3·innerArgument.
            var denominator = innerArgument * (1 - Math.Pow(outerArgument / innerArgument, 2));

            finEfficiency = 2 * numerator / denominator;
        }
        /// <summary>
        /// Uses temperature polynomials up to the fifth power with small concentration terms, and
        /// produces no freezing temperature. Viscosity subtracts a term in 1/concentration, so
        /// concentration must be nonzero: at zero the division yields an infinity.
        /// </summary>
        internal void EvaluateWaterPropertyFit(double concentration, double temperature, out double specificHeat, out double viscosity, out double thermalConductivity, out double density)
        {
            specificHeat = 0d;
            thermalConductivity = 0d;
            viscosity = 0d;
            density = 0d;

            specificHeat = 4214.1406 -
                0.0000026767993 * concentration -
                2.3221087 * temperature +
                0.051986825 * Math.Pow(temperature, 2) -
                0.00048649458 * Math.Pow(temperature, 3) +
                0.0000024303981 * Math.Pow(temperature, 4) -
                0.0000000041639352 * Math.Pow(temperature, 5);

            density = 999.94393 +
                0.00000047090814 * concentration +
                0.034627534 * temperature -
                0.0069550344 * Math.Pow(temperature, 2) +
                0.000035724016 * Math.Pow(temperature, 3) -
                0.00000013196688 * Math.Pow(temperature, 4) +
                0.00000000019008251 * Math.Pow(temperature, 5);

            // The term 0.06653884 * 1 / concentration evaluates left to right, which is the same
            // as 0.06653884 / concentration.
            viscosity = 0.0017446029 -
                0.06653884 * 1 / concentration -
                0.000050017438 * temperature +
                0.00000079372312 * Math.Pow(temperature, 2) -
                0.0000000068889677 * Math.Pow(temperature, 3) +
                0.00000000003009407 * Math.Pow(temperature, 4) -
                0.000000000000051421651 * Math.Pow(temperature, 5);

            // Conductivity is the only property here with a squared concentration term and a
            // concentration × temperature cross term; at concentration and temperature 0 it is
            // 0.5641422.
            thermalConductivity = 0.5641422 -
                0.0000000016656051 * concentration + 0.0018573243 * temperature +
                0.00000000000000053402625 * Math.Pow(concentration, 2) -
                0.0000072279644 * Math.Pow(temperature, 2) +
                0.000000000022729619 * concentration * temperature;

        }
    }
}
