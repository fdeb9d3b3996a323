/*
 * Loads a fixed-width refrigerant property table from an embedded resource into in-memory arrays,
 * answers state lookups by linear and bilinear interpolation in those arrays, and feeds the
 * interpolated properties into heat-transfer, pressure-drop and charge calculations for coil
 * tubes. LoadRefrigerantTable must run first on an instance, because it fills the saturation,
 * single-phase and supercritical arrays and tableCriticalPressure, which
 * InterpolateRefrigerantState reads. InterpolateRefrigerantState returns its solved values through
 * ref arguments and leaves the rest in the public scalar fields, which ComputeEvaporationHtc reads
 * right after its own lookup. Many inputs and outputs pass through static members of
 * welveVia.ResultsLANBENOR, so values written by one method feed later calls. For example,
 * ComputeEvaporationHtc writes KPT_EV_EV2 and ComputeFilmCondensationHtc multiplies its pressure
 * drop by it.
 */
using System;
using System.IO;
using System.Linq;

namespace CoilDesign
{
    internal partial class RefrigerantHeatExchanger
    {
        /// <summary>
        /// Critical pressure from the table header. InterpolateRefrigerantState sends every
        /// pressure above it to the supercritical blocks. It stays 0 until a header is parsed, so
        /// before loading, any positive pressure counts as supercritical.
        /// </summary>
        double tableCriticalPressure;
        double tableCriticalTemperature;
        /// <summary>
        /// Scalar results of the last InterpolateRefrigerantState call. Each call resets them to 0
        /// first (ScaledPressure is kept in mode 5), and only the fields the chosen region computes
        /// get new values. ComputeEvaporationHtc reads them straight after its own lookup.
        /// </summary>
        internal double ScaledPressure;
        internal double ScaledDensity;
        internal double ScaledViscosity;
        internal double ScaledConductivity;
        /// <summary>
        /// Set only in the single-phase region. The upper value is the lower one plus the
        /// interpolated LatentHeat, and in mode 1 a temperature between the two returns errorCode
        /// 3.
        /// </summary>
        internal double LowerSaturationTemperature;
        internal double UpperSaturationTemperature;
        /// <summary>
        /// In the single-phase region these hold interpolated saturation-row bounds. Mode 4
        /// compares the enthalpy argument with LowerTemperature and UpperTemperature, and mode 5
        /// compares ScaledPressure with LowerPressure and UpperPressure.
        /// </summary>
        internal double LowerTemperature;
        internal double UpperTemperature;
        internal double LowerPressure;
        internal double UpperPressure;
        /// <summary>
        /// Signed offsets from the saturation bounds. A positive value is measured up from the
        /// upper bound and a negative one down from the lower bound, matching the sign convention
        /// of the single-phase table columns.
        /// </summary>
        internal double TemperatureDelta;
        internal double TemperatureSpan;
        internal double PressureSpan;
        /// <summary>
        /// Saturation-line properties, all interpolated in the saturation region. In the
        /// single-phase region only LatentHeat among them is set. ComputeEvaporationHtc uses these
        /// densities, viscosities, specific heats, the conductivity and SurfaceTension in its
        /// correlations.
        /// </summary>
        internal double LiquidDensity;
        internal double VaporDensity;
        internal double VaporViscosity;
        internal double LiquidSpecificHeat;
        internal double VaporSpecificHeat;
        internal double VaporConductivity;
        internal double VaporEnthalpy;
        internal double LiquidViscosity;
        internal double LatentHeat;
        internal double SurfaceTension;
        /// <summary>
        /// Saturation table: row i of every one of these arrays describes the same saturation
        /// point. Rows must ascend in temperature and pressure for the bracket searches to work.
        /// Unused entries stay 0, and the lookups stop when the next temperature is below 0.1, so
        /// no more than 1000 rows fit.
        /// </summary>
        double[] saturationTemperature = new double[1000];
        double[] saturationPressure = new double[1000];
        double[] saturationLiquidDensity = new double[1000];
        double[] saturationVaporDensity = new double[1000];
        /// <summary>
        /// The mode 4 saturation lookup matches the enthalpy argument against
        /// saturationLowerTemperature. The single-phase region interpolates all four of these
        /// columns to get the enthalpy and ScaledPressure limits of the two-phase band.
        /// </summary>
        double[] saturationLowerTemperature = new double[1000];
        double[] saturationUpperTemperature = new double[1000];
        double[] saturationLowerPressure = new double[1000];
        double[] saturationUpperPressure = new double[1000];
        double[] saturationVaporViscosity = new double[1000];
        double[] saturationLiquidSpecificHeat = new double[1000];
        double[] saturationVaporSpecificHeat = new double[1000];
        double[] saturationVaporConductivity = new double[1000];
        double[] saturationVaporEnthalpy = new double[1000];
        double[] saturationLiquidViscosity = new double[1000];
        /// <summary>
        /// saturationLatentHeat is added to saturationTemperature in modes 6 and 7 and to build
        /// UpperSaturationTemperature. The code therefore uses it as a temperature offset between
        /// the lower and upper saturation temperatures.
        /// </summary>
        double[] saturationLatentHeat = new double[1000];
        double[] saturationSurfaceTension = new double[1000];
        /// <summary>
        /// Single-phase table indexed [saturation row, row within that row's block]. Each 1000 by
        /// 1000 double array allocates 8,000,000 bytes, so the fourteen two-dimensional arrays in
        /// this class take about 112 MB per instance.
        /// </summary>
        double[,] singlePhaseTemperatureDelta = new double[1000, 1000];
        double[,] singlePhaseDensity = new double[1000, 1000];
        double[,] singlePhaseTemperatureSpan = new double[1000, 1000];
        double[,] singlePhasePressureSpan = new double[1000, 1000];
        double[,] singlePhaseScaledDensity = new double[1000, 1000];
        double[,] singlePhaseScaledViscosity = new double[1000, 1000];
        double[,] singlePhaseScaledConductivity = new double[1000, 1000];
        /// <summary>
        /// Supercritical table: supercriticalPressure holds one header value per block, and the
        /// two-dimensional arrays hold that block's rows as [block, row]. A row whose temperature
        /// is below 0.1 closes a block.
        /// </summary>
        double[] supercriticalPressure = new double[1000];
        double[,] supercriticalTemperature = new double[1000, 1000];
        double[,] supercriticalDensity = new double[1000, 1000];
        double[,] supercriticalEnthalpy = new double[1000, 1000];
        double[,] supercriticalScaledPressure = new double[1000, 1000];
        double[,] supercriticalScaledDensity = new double[1000, 1000];
        double[,] supercriticalScaledViscosity = new double[1000, 1000];
        double[,] supercriticalScaledConductivity = new double[1000, 1000];

        /// <summary>
        /// Leaves every table empty and tableCriticalPressure at 0, so LoadRefrigerantTable has to
        /// be called before any lookup gives table values.
        /// </summary>
        public RefrigerantHeatExchanger()
        {

        }

        /// <summary>
        /// Copies the 23 scalar result fields only. The arrays and critical values of the new
        /// instance keep their defaults, so it needs its own LoadRefrigerantTable call before
        /// InterpolateRefrigerantState can give table results.
        /// </summary>
        internal RefrigerantHeatExchanger(RefrigerantHeatExchanger source)
        {
            ScaledPressure = source.ScaledPressure;
            ScaledDensity = source.ScaledDensity;
            ScaledViscosity = source.ScaledViscosity;
            ScaledConductivity = source.ScaledConductivity;
            LowerSaturationTemperature = source.LowerSaturationTemperature;
            UpperSaturationTemperature = source.UpperSaturationTemperature;
            LowerTemperature = source.LowerTemperature;
            UpperTemperature = source.UpperTemperature;
            LowerPressure = source.LowerPressure;
            UpperPressure = source.UpperPressure;
            TemperatureDelta = source.TemperatureDelta;
            TemperatureSpan = source.TemperatureSpan;
            PressureSpan = source.PressureSpan;
            LiquidDensity = source.LiquidDensity;
            VaporDensity = source.VaporDensity;
            VaporViscosity = source.VaporViscosity;
            LiquidSpecificHeat = source.LiquidSpecificHeat;
            VaporSpecificHeat = source.VaporSpecificHeat;
            VaporConductivity = source.VaporConductivity;
            VaporEnthalpy = source.VaporEnthalpy;
            LiquidViscosity = source.LiquidViscosity;
            LatentHeat = source.LatentHeat;
            SurfaceTension = source.SurfaceTension;
        }


        /// <summary>
        /// Picks the embedded resource for the named refrigerant, parses its header and table
        /// sections into this instance's arrays, and returns the header's critical pressure and
        /// temperature. For a name matching no entry it returns early with errorMessage set, both
        /// critical values at -1 and the arrays untouched.
        /// </summary>
        internal void LoadRefrigerantTable(string refrigerant, out double criticalPressure,
            out double criticalTemperature, out string errorMessage)
        {
            errorMessage = "";
            criticalPressure = -1;
            criticalTemperature = -1;
            // This assignment runs before the name is matched, so it happens even when the method
            // then returns early for an unknown refrigerant.
            welveVia.ResultsLANBENOR.RM = welveVia.XML_T_FREON_REFRIG.GetInstance().FindFreon(refrigerant).RM;

            byte[] db;

            // Each branch compares the name with one string-table entry and copies the matching
            // resource bytes. The first match wins, and a name matching none of the entries ends
            // the method with an error message.
            if (refrigerant == StringTable.Get(1763)) { db = PropertyResources.R22.ToArray(); }
            else if (refrigerant == StringTable.Get(1768)) { db = PropertyResources.R32.ToArray(); }
            else if (refrigerant == StringTable.Get(1773)) { db = PropertyResources.R290.ToArray(); }
            else if (refrigerant == StringTable.Get(1780)) { db = PropertyResources.R404A.ToArray(); }
            else if (refrigerant == StringTable.Get(1789)) { db = PropertyResources.R407A.ToArray(); }
            else if (refrigerant == StringTable.Get(1798)) { db = PropertyResources.R407C.ToArray(); }
            else if (refrigerant == StringTable.Get(1807)) { db = PropertyResources.R407F.ToArray(); }
            else if (refrigerant == StringTable.Get(1816)) { db = PropertyResources.R410A.ToArray(); }
            else if (refrigerant == StringTable.Get(1825)) { db = PropertyResources.R417A.ToArray(); }
            else if (refrigerant == StringTable.Get(1834)) { db = PropertyResources.R424A.ToArray(); }
            else if (refrigerant == StringTable.Get(1843)) { db = PropertyResources.R434A.ToArray(); }
            else if (refrigerant == StringTable.Get(1852)) { db = PropertyResources.R448A.ToArray(); }
            else if (refrigerant == StringTable.Get(1861)) { db = PropertyResources.R449A.ToArray(); }
            else if (refrigerant == StringTable.Get(1870)) { db = PropertyResources.R450A.ToArray(); }
            else if (refrigerant == StringTable.Get(1879)) { db = PropertyResources.R452A.ToArray(); }
            else if (refrigerant == StringTable.Get(1888)) { db = PropertyResources.R452B.ToArray(); }
            else if (refrigerant == StringTable.Get(1897)) { db = PropertyResources.R454B.ToArray(); }
            else if (refrigerant == StringTable.Get(1906)) { db = PropertyResources.R454C.ToArray(); }
            else if (refrigerant == StringTable.Get(1915)) { db = PropertyResources.R502.ToArray(); }
            else if (refrigerant == StringTable.Get(1922)) { db = PropertyResources.R507A.ToArray(); }
            else if (refrigerant == StringTable.Get(1931)) { db = PropertyResources.R513A.ToArray(); }
            else if (refrigerant == StringTable.Get(1940)) { db = PropertyResources.R717.ToArray(); }
            else if (refrigerant == StringTable.Get(1260)) { db = PropertyResources.R718.ToArray(); }
            else if (refrigerant == StringTable.Get(1756)) { db = PropertyResources.R744.ToArray(); }
            else if (refrigerant == StringTable.Get(1947)) { db = PropertyResources.R1234yf.ToArray(); }
            else if (refrigerant == StringTable.Get(1960)) { db = PropertyResources.R1234ze.ToArray(); }
            else if (refrigerant == StringTable.Get(1973)) { db = PropertyResources.R134A.ToArray(); }
            else if (refrigerant == StringTable.Get(1982)) { db = PropertyResources.R600A.ToArray(); }
            else if (refrigerant == StringTable.Get(1991)) { db = PropertyResources.R1270.ToArray(); }
            else if (refrigerant == StringTable.Get(2000)) { db = PropertyResources.R410K.ToArray(); }
            else if (refrigerant == StringTable.Get(2009)) { db = PropertyResources.R454A.ToArray(); }
            else { errorMessage = StringTable.Get(2018); return; }

            // The resource is read as text, one line at a time. ReadLine returns null at end of
            // stream, so a resource that ends inside a section makes the next Replace call throw
            // NullReferenceException.
            StreamReader MyDump = new StreamReader(new MemoryStream(db));
            string readline = MyDump.ReadLine();

            // Every line and field passes through the same substitution between two string-table
            // entries before parsing. All parsing uses NumberStyles.Any with the invariant
            // culture, so the result does not depend on the machine's culture settings.
            readline = readline.Replace(StringTable.Get(2029), StringTable.Get(2032));
            // Header layout: the critical pressure is in the first 14 characters, and the critical
            // temperature runs from character 15 to the end, with character 14 skipped. TryParse
            // sets its out value to 0 on failure, so an unparseable header gives 0 rather than
            // keeping -1.
            double.TryParse(readline.Substring(0, 14).Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out criticalPressure);
            double.TryParse(readline.Substring(15).Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out criticalTemperature);
            // Kept for InterpolateRefrigerantState, which compares every pressure against
            // tableCriticalPressure before choosing a region.
            tableCriticalPressure = criticalPressure;
            tableCriticalTemperature = criticalTemperature;
            // Saturation section. row starts at -1 and is incremented before use, so the first
            // saturation line lands at index 0. Each saturation line may be followed by its own
            // block of single-phase lines.
            int row = -1;
            bool finished;
            do
            {
                readline = MyDump.ReadLine();
                readline = readline.Replace(StringTable.Get(2029), StringTable.Get(2032));
                row++;
                // Fields are 14 characters wide, and end marks the exclusive end of the current
                // field. The loop runs while the field start lies inside the line. A 224-character
                // line yields exactly 16 fields (end 14, 28, ..., 224). A length that is not a
                // multiple of 14 makes the last Substring throw ArgumentOutOfRangeException.
                int end = 14;
                int column = 0;
                while (end < readline.Length + 14)
                {
                    string field = readline.Substring(end - 14, 14);
                    // The column index picks the target array, and columns past 15 are read but
                    // stored nowhere. A field that fails to parse stores 0, which later lookups
                    // treat as an end marker.
                    if (column == 0)
                    {
                        double.TryParse(field.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out saturationTemperature[row]);
                    }
                    else if (column == 1)
                    {
                        double.TryParse(field.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out saturationPressure[row]);
                    }
                    else if (column == 2)
                    {
                        double.TryParse(field.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out saturationLiquidDensity[row]);
                    }
                    else if (column == 3)
                    {
                        double.TryParse(field.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out saturationVaporDensity[row]);
                    }
                    else if (column == 4)
                    {
                        double.TryParse(field.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out saturationLowerTemperature[row]);
                    }
                    else if (column == 5)
                    {
                        double.TryParse(field.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out saturationUpperTemperature[row]);
                    }
                    else if (column == 6)
                    {
                        double.TryParse(field.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out saturationLowerPressure[row]);
                    }
                    else if (column == 7)
                    {
                        double.TryParse(field.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out saturationUpperPressure[row]);
                    }
                    else if (column == 8)
                    {
                        double.TryParse(field.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out saturationVaporViscosity[row]);
                    }
                    else if (column == 9)
                    {
                        double.TryParse(field.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out saturationLiquidSpecificHeat[row]);
                    }
                    else if (column == 10)
                    {
                        double.TryParse(field.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out saturationVaporSpecificHeat[row]);
                    }
                    else if (column == 11)
                    {
                        double.TryParse(field.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out saturationVaporConductivity[row]);
                    }
                    else if (column == 12)
                    {
                        double.TryParse(field.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out saturationVaporEnthalpy[row]);
                    }
                    else if (column == 13)
                    {
                        double.TryParse(field.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out saturationLiquidViscosity[row]);
                    }
                    else if (column == 14)
                    {
                        double.TryParse(field.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out saturationLatentHeat[row]);
                    }
                    else if (column == 15)
                    {
                        double.TryParse(field.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out saturationSurfaceTension[row]);
                    }
                    end = end + 14;
                    column++;

                }
                finished = false;

                // A saturation temperature of at least 0.01 marks a real row, so the single-phase
                // block after it is read. Anything lower, including 0 from a blank or unparseable
                // field, ends the saturation section. That last row stays in the arrays as the end
                // marker the lookups stop on.
                if (saturationTemperature[row] >= 0.01)
                {
                    // Each real row overwrites TSATMAX, so it ends up holding the temperature of
                    // the last real saturation row read.
                    welveVia.ResultsLANBENOR.TSATMAX = saturationTemperature[row];
                    // Single-phase rows for this saturation row go into [row, step], with step
                    // starting at 0. The block ends at a row whose first field is below -999,
                    // which is itself stored at its step index, or at end of stream.
                    int step = -1;
                    do
                    {
                        readline = MyDump.ReadLine();
                        step++;
                        int stepEnd = 14;
                        int stepColumn = 0;
                        while (stepEnd < readline.Length + 14)
                        {
                            string stepField = readline.Substring(stepEnd - 14, 14);
                            if (stepColumn == 0)
                            {
                                double.TryParse(stepField.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out singlePhaseTemperatureDelta[row, step]);
                            }
                            else if (stepColumn == 1)
                            {
                                double.TryParse(stepField.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out singlePhaseDensity[row, step]);
                            }
                            else if (stepColumn == 2)
                            {
                                double.TryParse(stepField.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out singlePhaseTemperatureSpan[row, step]);
                            }
                            else if (stepColumn == 3)
                            {
                                double.TryParse(stepField.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out singlePhasePressureSpan[row, step]);
                            }
                            else if (stepColumn == 4)
                            {
                                double.TryParse(stepField.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out singlePhaseScaledDensity[row, step]);
                            }
                            else if (stepColumn == 5)
                            {
                                double.TryParse(stepField.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out singlePhaseScaledViscosity[row, step]);
                            }
                            else if (stepColumn == 6)
                            {
                                double.TryParse(stepField.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out singlePhaseScaledConductivity[row, step]);
                            }
                            stepEnd = stepEnd + 14;
                            stepColumn++;
                        }
                        // Without this sentinel the inner loop would run to end of stream and take
                        // the following saturation lines as single-phase rows of the current
                        // block.
                        if (singlePhaseTemperatureDelta[row, step] < -999)
                        {
                            break;
                        }
                    }
                    while (!MyDump.EndOfStream);
                }
                else
                {
                    // Setting finished stops the outer loop, so the next line read is the first
                    // header of the supercritical section.
                    finished = true;
                }
            } while (!finished && !MyDump.EndOfStream);
            // Supercritical section. Each block starts with a line holding one pressure value,
            // parsed from the whole line rather than from a 14-character field, followed by
            // fixed-width rows. A header below 0.1 ends the section.
            row = -1;
            do
            {
                readline = MyDump.ReadLine();
                readline = readline.Replace(StringTable.Get(2029), StringTable.Get(2032));
                row++;
                double.TryParse(readline, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out supercriticalPressure[row]);
                bool lastBlock = false;
                if (supercriticalPressure[row] >= 0.1)
                {
                    int step = -1;
                    do
                    {
                        readline = MyDump.ReadLine();
                        step++;
                        int stepEnd = 14;
                        int stepColumn = 0;
                        while (stepEnd < readline.Length + 14)
                        {
                            string stepField = readline.Substring(stepEnd - 14, 14);
                            if (stepColumn == 0)
                            {
                                double.TryParse(stepField.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out supercriticalTemperature[row, step]);
                            }
                            else if (stepColumn == 1)
                            {
                                double.TryParse(stepField.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out supercriticalDensity[row, step]);
                            }
                            else if (stepColumn == 2)
                            {
                                double.TryParse(stepField.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out supercriticalEnthalpy[row, step]);
                            }
                            else if (stepColumn == 3)
                            {
                                double.TryParse(stepField.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out supercriticalScaledPressure[row, step]);
                            }
                            else if (stepColumn == 4)
                            {
                                double.TryParse(stepField.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out supercriticalScaledDensity[row, step]);
                            }
                            else if (stepColumn == 5)
                            {
                                double.TryParse(stepField.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out supercriticalScaledViscosity[row, step]);
                            }
                            else if (stepColumn == 6)
                            {
                                double.TryParse(stepField.Replace(StringTable.Get(2029), StringTable.Get(2032)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out supercriticalScaledConductivity[row, step]);
                            }
                            stepEnd = stepEnd + 14;
                            stepColumn++;
                        }
                        // A row with a temperature below 0.1, such as a zero or blank row, closes
                        // the block. It is stored in place and becomes the end marker the region 4
                        // searches stop on.
                        if (supercriticalTemperature[row, step] < 0.1)
                        {
                            break;
                        }
                    }
                    while (!MyDump.EndOfStream);
                }
                else
                {
                    lastBlock = true;
                }
                // lastBlock leaves the outer loop at the closing header, so no lines after it are
                // read.
                if (lastBlock)
                {
                    break;
                }
            } while (!MyDump.EndOfStream);
        }


        /// <summary>
        /// Solves one state from the loaded tables. mode says which inputs are given: 1 uses
        /// temperature and/or pressure, 4 the enthalpy argument plus pressure when known, 5
        /// pressure and the ScaledPressure field, and 6 and 7 temperature offset by all or half of
        /// the latent-heat column. Solved values return through the ref arguments and the public
        /// fields. errorCode 1 means an input outside the table, 2 a zero entry or zero-width
        /// bracket, and 3 an input inside the two-phase band.
        /// </summary>
        internal void InterpolateRefrigerantState(int mode, ref double temperature,
            ref double pressure, ref double density, ref double enthalpy,
            out int errorCode, out string errorMessage)
        {
            // region ends as -1 (no valid input combination), 1 (saturation lookup), 3
            // (single-phase at known pressure) or 4 (above the table critical pressure). The tests
            // below run in order, and later ones override earlier ones.
            int region = -1;
            errorCode = 0;
            errorMessage = "";
            // Every result field is cleared first, so a return on error leaves zeros rather than
            // values from the previous call. ScaledPressure is kept in mode 5, which reads it as
            // its input later in this same call.
            if (mode != 5)
            {
                ScaledPressure = 0;
            }
            ScaledDensity = 0;
            ScaledViscosity = 0;
            ScaledConductivity = 0;
            LowerSaturationTemperature = 0;
            UpperSaturationTemperature = 0;
            LowerTemperature = 0;
            UpperTemperature = 0;
            LowerPressure = 0;
            UpperPressure = 0;
            TemperatureDelta = 0;
            TemperatureSpan = 0;
            PressureSpan = 0;
            LiquidDensity = 0;
            VaporDensity = 0;
            VaporViscosity = 0;
            LiquidSpecificHeat = 0;
            VaporSpecificHeat = 0;
            VaporConductivity = 0;
            VaporEnthalpy = 0;
            LiquidViscosity = 0;
            LatentHeat = 0;
            SurfaceTension = 0;

            // A pressure below 0.1 makes pressure an unknown taken from the saturation table. In
            // mode 1 a temperature below 0.1 sends the call to the saturation lookup as well.
            if (mode == 1)
            {
                if (pressure < 0.1 || temperature < 0.1)
                {
                    region = 1;
                }
            }
            if (mode == 4)
            {
                if (pressure < 0.1)
                {
                    region = 1;
                }
            }
            if (mode == 6)
            {
                if (pressure < 0.1)
                {
                    region = 1;
                }
            }
            if (mode == 7)
            {
                if (pressure < 0.1)
                {
                    region = 1;
                }
            }
            // Exactly 0.1 falls between the < 0.1 and > 0.1 tests. In mode 1, a pressure of 0.1
            // with a temperature above 0.1 leaves region at -1. Mode 5 with pressure at or below
            // 0.1 also stays at -1, since mode 5 has no saturation branch.
            if (mode == 1)
            {
                if (pressure > 0.1 && temperature > 0.1)
                {
                    region = 3;
                }
            }
            if (mode == 5)
            {
                if (pressure > 0.1)
                {
                    region = 3;
                }
            }
            if (mode == 4)
            {
                if (pressure > 0.1)
                {
                    region = 3;
                }
            }
            // This test runs last, so in any mode a pressure above tableCriticalPressure goes to
            // the supercritical blocks, overriding the earlier choice. Modes 6 and 7 can reach
            // region 4 this way too.
            if (pressure > tableCriticalPressure)
            {
                region = 4;
            }
            // No region matched. Only the message is set and errorCode stays 0, so callers must
            // check errorMessage as well as errorCode. The ref arguments come back unchanged.
            if (region == -1)
            {
                errorMessage = StringTable.Get(2035);
            }
            else if (region == 1)
            {
                // Saturation region. index is the lower row of the bracketing pair and fraction
                // the position between the two rows. Every property below is a straight-line blend
                // of rows index and index + 1.
                double fraction = 0.0;
                int index = 0;
                if (mode == 1)
                {
                    // A temperature above 1 is the search key, and pressure is interpolated from
                    // it. Example: rows at 250 and 260 with pressures 2.0 and 2.6 and temperature
                    // 254 give fraction 0.4 and pressure 2.24.
                    if (temperature > 1)
                    {
                        int position = 0;
                        bool found = false;
                        do
                        {
                            // The search walks upward from row 0 and returns errorCode 1 once the
                            // next row's temperature is below 0.1. An input below the first row or
                            // above the last real row never brackets, so it ends here.
                            if (saturationTemperature[position + 1] < 0.1)
                            {
                                errorCode = 1;
                                errorMessage = StringTable.Get(2046);
                                return;
                            }
                            index = position;
                            if (temperature >= saturationTemperature[position] && temperature <= saturationTemperature[position + 1])
                            {
                                found = true;
                                break;
                            }
                            position++;
                        }
                        while (!found);
                        fraction = (temperature - saturationTemperature[index]) / (saturationTemperature[index + 1] - saturationTemperature[index]);
                        pressure = saturationPressure[index] + (saturationPressure[index + 1] - saturationPressure[index]) * fraction;
                    }
                    else
                    {
                        // With a temperature at or below 1 the pressure argument is the key. Only
                        // index is found here, and the shared code below turns pressure into
                        // fraction.
                        int position = 0;
                        bool found = false;
                        do
                        {
                            if (saturationTemperature[position + 1] < 0.1)
                            {
                                errorCode = 1;
                                errorMessage = StringTable.Get(2046);
                                return;
                            }
                            index = position;
                            if (pressure >= saturationPressure[position] && pressure <= saturationPressure[position + 1])
                            {
                                found = true;
                                break;
                            }
                            position++;
                        }
                        while (!found);
                    }
                }
                else if (mode == 6)
                {
                    // Mode 6 searches on saturationTemperature plus saturationLatentHeat and
                    // interpolates pressure from that bracket. The offset is added back to the
                    // output temperature further down.
                    int position = 0;
                    bool found = false;
                    do
                    {
                        if (saturationTemperature[position + 1] <= 0.1)
                        {
                            errorCode = 1;
                            errorMessage = StringTable.Get(2057);
                            return;
                        }
                        index = position;
                        if (temperature >= saturationTemperature[position] + saturationLatentHeat[position] && temperature <= saturationTemperature[position + 1] + saturationLatentHeat[position + 1])
                        {
                            found = true;
                            break;
                        }
                        position++;
                    }
                    while (!found);
                    // Example: keys 250 + 5 = 255 and 260 + 5 = 265 with temperature 258 give
                    // fraction 0.3, so pressures 2.0 and 2.6 yield 2.18.
                    fraction = (temperature - (saturationTemperature[index] + saturationLatentHeat[index])) / ((saturationTemperature[index + 1] + saturationLatentHeat[index + 1]) - (saturationTemperature[index] + saturationLatentHeat[index]));
                    pressure = saturationPressure[index] + (saturationPressure[index + 1] - saturationPressure[index]) * fraction;
                }
                else if (mode == 7)
                {
                    // Mode 7 uses the midpoint key, saturationTemperature plus half of
                    // saturationLatentHeat, and otherwise follows mode 6.
                    int position = 0;
                    bool found = false;
                    do
                    {
                        if (saturationTemperature[position + 1] <= 0.1)
                        {
                            errorCode = 1;
                            errorMessage = StringTable.Get(2068);
                            return;
                        }
                        index = position;
                        if (temperature >= saturationTemperature[position] + saturationLatentHeat[position] / 2 && temperature <= saturationTemperature[position + 1] + saturationLatentHeat[position + 1] / 2)
                        {
                            found = true;
                            break;
                        }
                        position++;
                    }
                    while (!found);
                    fraction = (temperature - (saturationTemperature[index] + saturationLatentHeat[index] / 2)) / ((saturationTemperature[index + 1] + saturationLatentHeat[index + 1] / 2) - (saturationTemperature[index] + saturationLatentHeat[index] / 2));
                    pressure = saturationPressure[index] + (saturationPressure[index + 1] - saturationPressure[index]) * fraction;
                }
                else if (mode == 4)
                {
                    // Mode 4 matches the enthalpy argument against the saturationLowerTemperature
                    // column and interpolates pressure from the bracket it finds.
                    int position = 0;
                    bool found = false;
                    do
                    {
                        if (saturationTemperature[position + 1] < 0.1)
                        {
                            errorCode = 1;
                            errorMessage = StringTable.Get(2079);
                            return;
                        }
                        index = position;
                        if (enthalpy >= saturationLowerTemperature[position] && enthalpy <= saturationLowerTemperature[position + 1])
                        {
                            found = true;
                            break;
                        }
                        position++;
                    }
                    while (!found);
                    fraction = (enthalpy - saturationLowerTemperature[index]) / (saturationLowerTemperature[index + 1] - saturationLowerTemperature[index]);
                    pressure = saturationPressure[index] + (saturationPressure[index + 1] - saturationPressure[index]) * fraction;
                }
                // Every branch meets here with pressure known, and fraction is recomputed from it.
                // For branches that interpolated pressure this reproduces their fraction, since
                // the blend is linear. In the mode 1 example, pressure 2.24 gives fraction 0.4
                // again and temperature 254.
                fraction = (pressure - saturationPressure[index]) / (saturationPressure[index + 1] - saturationPressure[index]);
                // temperature is overwritten with the plain saturation temperature at this
                // fraction. Modes 6 and 7 add their offset back below.
                temperature = saturationTemperature[index] + (saturationTemperature[index + 1] - saturationTemperature[index]) * fraction;
                LiquidDensity = saturationLiquidDensity[index] + (saturationLiquidDensity[index + 1] - saturationLiquidDensity[index]) * fraction;
                VaporDensity = saturationVaporDensity[index] + (saturationVaporDensity[index + 1] - saturationVaporDensity[index]) * fraction;
                LowerTemperature = saturationLowerTemperature[index] + (saturationLowerTemperature[index + 1] - saturationLowerTemperature[index]) * fraction;
                UpperTemperature = saturationUpperTemperature[index] + (saturationUpperTemperature[index + 1] - saturationUpperTemperature[index]) * fraction;
                LowerPressure = saturationLowerPressure[index] + (saturationLowerPressure[index + 1] - saturationLowerPressure[index]) * fraction;
                UpperPressure = saturationUpperPressure[index] + (saturationUpperPressure[index + 1] - saturationUpperPressure[index]) * fraction;
                VaporViscosity = saturationVaporViscosity[index] + (saturationVaporViscosity[index + 1] - saturationVaporViscosity[index]) * fraction;
                LiquidSpecificHeat = saturationLiquidSpecificHeat[index] + (saturationLiquidSpecificHeat[index + 1] - saturationLiquidSpecificHeat[index]) * fraction;
                VaporSpecificHeat = saturationVaporSpecificHeat[index] + (saturationVaporSpecificHeat[index + 1] - saturationVaporSpecificHeat[index]) * fraction;
                VaporConductivity = saturationVaporConductivity[index] + (saturationVaporConductivity[index + 1] - saturationVaporConductivity[index]) * fraction;
                VaporEnthalpy = saturationVaporEnthalpy[index] + (saturationVaporEnthalpy[index + 1] - saturationVaporEnthalpy[index]) * fraction;
                LiquidViscosity = saturationLiquidViscosity[index] + (saturationLiquidViscosity[index + 1] - saturationLiquidViscosity[index]) * fraction;
                LatentHeat = saturationLatentHeat[index] + (saturationLatentHeat[index + 1] - saturationLatentHeat[index]) * fraction;
                SurfaceTension = saturationSurfaceTension[index] + (saturationSurfaceTension[index + 1] - saturationSurfaceTension[index]) * fraction;
                // Mode 6 adds the full interpolated LatentHeat to the returned temperature and
                // mode 7 half of it, matching the key each searched on. Example: a saturation
                // temperature of 253 with LatentHeat 5 returns 258 in mode 6 and 255.5 in mode 7.
                if (mode == 6)
                {
                    temperature = temperature + LatentHeat;
                }
                if (mode == 7)
                {
                    temperature = temperature + LatentHeat / 2;
                }
                // A zero in the upper bracket row of any of the 13 listed columns sets errorCode
                // 2. The interpolated values stay in place and the method does not return early.
                if (saturationLiquidDensity[index + 1] == 0 || saturationVaporDensity[index + 1] == 0 || saturationLowerTemperature[index + 1] == 0 || saturationUpperTemperature[index + 1] == 0 || saturationLowerPressure[index + 1] == 0 || saturationUpperPressure[index + 1] == 0 || saturationVaporViscosity[index + 1] == 0 || saturationLiquidSpecificHeat[index + 1] == 0 || saturationVaporSpecificHeat[index + 1] == 0 || saturationVaporConductivity[index + 1] == 0 || saturationVaporEnthalpy[index + 1] == 0 || saturationLiquidViscosity[index + 1] == 0 || saturationSurfaceTension[index + 1] == 0)
                {
                    errorCode = 2;
                    errorMessage = StringTable.Get(2090);
                }
            }
            else if (region == 3)
            {
                // Single-phase region at known pressure. pressureIndex brackets pressure in the
                // saturation table. The single-phase blocks after rows pressureIndex and
                // pressureIndex + 1 are then searched separately and blended by pressureFraction.
                int position = 0;
                bool found = false;
                int pressureIndex;
                double pressureFraction = 0;
                double upperFraction = 0;
                double lowerFraction = 0;
                int lowerIndex = 0;
                int upperIndex = 0;
                do
                {
                    if (saturationTemperature[position + 1] < 0.1)
                    {
                        errorCode = 1;
                        errorMessage = StringTable.Get(2101);
                        return;
                    }
                    pressureIndex = position;
                    if (pressure >= saturationPressure[position] && pressure <= saturationPressure[position + 1])
                    {
                        found = true;
                        break;
                    }
                    position++;
                }
                while (!found);
                // Example: saturation pressures 2.0 and 2.6 with pressure 2.3 give
                // pressureFraction 0.5.
                pressureFraction = (pressure - saturationPressure[pressureIndex]) / (saturationPressure[pressureIndex + 1] - saturationPressure[pressureIndex]);
                // This search repeats the one above with the same column and test, so
                // saturationIndex equals pressureIndex. found is not set inside this loop, so only
                // the break or the end-marker return ends it.
                position = 0;
                found = false;
                int saturationIndex;
                do
                {
                    if (saturationTemperature[position + 1] < 0.1)
                    {
                        errorCode = 1;
                        errorMessage = StringTable.Get(2101);
                        return;
                    }
                    saturationIndex = position;
                    if (pressure >= saturationPressure[position] && pressure <= saturationPressure[position + 1])
                    {
                        break;
                    }
                    position++;
                }
                while (!found);
                // Saturation bounds at this pressure. LowerSaturationTemperature and LatentHeat
                // are interpolated, and the upper bound is their sum. With temperatures 250 and
                // 260 at fraction 0.5 and LatentHeat 5, the bounds are 255 and 260.
                double saturationFraction = (pressure - saturationPressure[saturationIndex]) / (saturationPressure[saturationIndex + 1] - saturationPressure[saturationIndex]);
                LowerSaturationTemperature = saturationTemperature[saturationIndex] + (saturationTemperature[saturationIndex + 1] - saturationTemperature[saturationIndex]) * saturationFraction;
                LatentHeat = saturationLatentHeat[saturationIndex] + (saturationLatentHeat[saturationIndex + 1] - saturationLatentHeat[saturationIndex]) * saturationFraction;
                UpperSaturationTemperature = LowerSaturationTemperature + LatentHeat;
                LowerTemperature = saturationLowerTemperature[saturationIndex] + (saturationLowerTemperature[saturationIndex + 1] - saturationLowerTemperature[saturationIndex]) * saturationFraction;
                UpperTemperature = saturationUpperTemperature[saturationIndex] + (saturationUpperTemperature[saturationIndex + 1] - saturationUpperTemperature[saturationIndex]) * saturationFraction;
                LowerPressure = saturationLowerPressure[saturationIndex] + (saturationLowerPressure[saturationIndex + 1] - saturationLowerPressure[saturationIndex]) * saturationFraction;
                UpperPressure = saturationUpperPressure[saturationIndex] + (saturationUpperPressure[saturationIndex + 1] - saturationUpperPressure[saturationIndex]) * saturationFraction;
                TemperatureDelta = 0;
                TemperatureSpan = 0;
                PressureSpan = 0;
                // Mode 1 turns temperature into a signed offset from the two-phase band. With
                // bounds 255 and 260, a temperature of 270 gives +10 and 250 gives -5. Anything
                // from 255 to 260 lies inside the band and returns errorCode 3.
                if (mode == 1)
                {
                    if (temperature > UpperSaturationTemperature)
                    {
                        TemperatureDelta = temperature - UpperSaturationTemperature;
                    }
                    else if (temperature < LowerSaturationTemperature)
                    {
                        TemperatureDelta = temperature - LowerSaturationTemperature;
                    }
                    else
                    {
                        errorCode = 3;
                        errorMessage = StringTable.Get(2112);
                        return;
                    }
                    // Finds lowerIndex, the bracket of TemperatureDelta within the block of row
                    // pressureIndex. The end test returns errorCode 1 when the next delta is below
                    // 0.00001 while the current one is above 0.1, the step past the last positive
                    // row.
                    int lowerStep = 0;
                    found = false;
                    do
                    {
                        if (singlePhaseTemperatureDelta[pressureIndex, lowerStep + 1] < 0.00001)
                        {
                            if (singlePhaseTemperatureDelta[pressureIndex, lowerStep] > 0.1)
                            {
                                errorCode = 1;
                                errorMessage = StringTable.Get(2123);
                                return;
                            }
                        }
                        lowerIndex = lowerStep;
                        if (TemperatureDelta >= singlePhaseTemperatureDelta[pressureIndex, lowerStep])
                        {
                            if (TemperatureDelta <= singlePhaseTemperatureDelta[pressureIndex, lowerStep + 1])
                            {
                                found = true;
                                break;
                            }
                        }
                        lowerStep++;
                    }
                    while (!found);
                    // Example: block deltas 5 and 15 with TemperatureDelta 10 give lowerFraction
                    // 0.5.
                    lowerFraction = (TemperatureDelta - singlePhaseTemperatureDelta[pressureIndex, lowerIndex]) / (singlePhaseTemperatureDelta[pressureIndex, lowerIndex + 1] - singlePhaseTemperatureDelta[pressureIndex, lowerIndex]);
                    // The same search in the block of row pressureIndex + 1 gives upperIndex and
                    // upperFraction. The two blocks can be spaced differently, so the two indices
                    // may differ.
                    int upperStep = 0;
                    found = false;
                    do
                    {
                        if (singlePhaseTemperatureDelta[pressureIndex, upperStep + 1] < 0.00001)
                        {
                            if (singlePhaseTemperatureDelta[pressureIndex, upperStep] > 0.1)
                            {
                                errorCode = 1;
                                errorMessage = StringTable.Get(2123);
                                return;
                            }
                        }
                        upperIndex = upperStep;
                        if (TemperatureDelta >= singlePhaseTemperatureDelta[pressureIndex + 1, upperStep])
                        {
                            if (TemperatureDelta <= singlePhaseTemperatureDelta[pressureIndex + 1, upperStep + 1])
                            {
                                found = true;
                                break;
                            }
                        }
                        upperStep++;
                    }
                    while (!found);
                    upperFraction = (TemperatureDelta - singlePhaseTemperatureDelta[pressureIndex + 1, upperIndex]) / (singlePhaseTemperatureDelta[pressureIndex + 1, upperIndex + 1] - singlePhaseTemperatureDelta[pressureIndex + 1, upperIndex]);
                }
                else if (mode == 4)
                {
                    // Mode 4 works the same way on the enthalpy argument. TemperatureSpan is
                    // measured from UpperTemperature or LowerTemperature, and values between those
                    // bounds return errorCode 3.
                    if (enthalpy > UpperTemperature)
                    {
                        TemperatureSpan = enthalpy - UpperTemperature;
                    }
                    else if (enthalpy < LowerTemperature)
                    {
                        TemperatureSpan = enthalpy - LowerTemperature;
                    }
                    else
                    {
                        errorCode = 3;
                        errorMessage = StringTable.Get(2112);
                        return;
                    }
                    // Brackets TemperatureSpan in the span column of the lower block, while the
                    // end-of-block test still reads the delta column.
                    int lowerStep = 0;
                    found = false;
                    do
                    {
                        if (singlePhaseTemperatureDelta[pressureIndex, lowerStep + 1] < 0.00001)
                        {
                            if (singlePhaseTemperatureDelta[pressureIndex, lowerStep] > 0.1)
                            {
                                errorCode = 1;
                                errorMessage = StringTable.Get(2123);
                                return;
                            }
                        }
                        lowerIndex = lowerStep;
                        if (TemperatureSpan >= singlePhaseTemperatureSpan[pressureIndex, lowerStep])
                        {
                            if (TemperatureSpan <= singlePhaseTemperatureSpan[pressureIndex, lowerStep + 1])
                            {
                                found = true;
                                break;
                            }
                        }
                        lowerStep++;
                    }
                    while (!found);
                    // Example: spans 20 and 30 with TemperatureSpan 24 give lowerFraction 0.4.
                    lowerFraction = (TemperatureSpan - singlePhaseTemperatureSpan[pressureIndex, lowerIndex]) / (singlePhaseTemperatureSpan[pressureIndex, lowerIndex + 1] - singlePhaseTemperatureSpan[pressureIndex, lowerIndex]);
                    int upperStep = 0;
                    found = false;
                    do
                    {
                        // End-of-data test follows upperStep in the upper pressure row's block.
                        if (singlePhaseTemperatureDelta[pressureIndex + 1, upperStep + 1] <= 0.00001 && singlePhaseTemperatureDelta[pressureIndex + 1, upperStep] >= 0.1)
                        {
                            errorCode = 1;
                            errorMessage = StringTable.Get(2134);
                            return;
                        }
                        upperIndex = upperStep;
                        if (TemperatureSpan >= singlePhaseTemperatureSpan[pressureIndex + 1, upperStep])
                        {
                            if (TemperatureSpan <= singlePhaseTemperatureSpan[pressureIndex + 1, upperStep + 1])
                            {
                                found = true;
                                break;
                            }
                        }
                        upperStep++;
                    }
                    while (!found);
                    upperFraction = (TemperatureSpan - singlePhaseTemperatureSpan[pressureIndex + 1, upperIndex]) / (singlePhaseTemperatureSpan[pressureIndex + 1, upperIndex + 1] - singlePhaseTemperatureSpan[pressureIndex + 1, upperIndex]);
                }
                else if (mode == 5)
                {
                    // ScaledPressure holds the caller's input, kept at the start of this call.
                    if (ScaledPressure > UpperPressure)
                    {
                        PressureSpan = ScaledPressure - UpperPressure;
                    }
                    else if (ScaledPressure < LowerPressure)
                    {
                        PressureSpan = ScaledPressure - LowerPressure;
                    }
                    else
                    {
                        errorCode = 3;
                        errorMessage = StringTable.Get(2112);
                        return;
                    }
                    // Mode 5 brackets PressureSpan, the offset of ScaledPressure from
                    // LowerPressure or UpperPressure, in the pressure-span column of the lower
                    // block, with the end test on the delta column.
                    int lowerStep = 0;
                    found = false;
                    do
                    {
                        if (singlePhaseTemperatureDelta[pressureIndex, lowerStep + 1] < 0.00001)
                        {
                            if (singlePhaseTemperatureDelta[pressureIndex, lowerStep] > 0.1)
                            {
                                errorCode = 1;
                                errorMessage = StringTable.Get(2145);
                                return;
                            }
                        }
                        lowerIndex = lowerStep;
                        if (PressureSpan >= singlePhasePressureSpan[pressureIndex, lowerStep])
                        {
                            if (PressureSpan <= singlePhasePressureSpan[pressureIndex, lowerStep + 1])
                            {
                                found = true;
                                break;
                            }
                        }
                        lowerStep++;
                    }
                    while (!found);
                    lowerFraction = (PressureSpan - singlePhasePressureSpan[pressureIndex, lowerIndex]) / (singlePhasePressureSpan[pressureIndex, lowerIndex + 1] - singlePhasePressureSpan[pressureIndex, lowerIndex]);
                    // Same search for PressureSpan in the upper pressure row's block, with the end
                    // test on that block's delta column.
                    int upperStep = 0;
                    found = false;
                    do
                    {
                        if (singlePhaseTemperatureDelta[pressureIndex + 1, upperStep + 1] < 0.00001)
                        {
                            if (singlePhaseTemperatureDelta[pressureIndex + 1, upperStep] > 0.1)
                            {
                                errorCode = 1;
                                errorMessage = StringTable.Get(2145);
                                return;
                            }
                        }
                        upperIndex = upperStep;
                        if (PressureSpan >= singlePhasePressureSpan[pressureIndex + 1, upperStep] && PressureSpan <= singlePhasePressureSpan[pressureIndex + 1, upperStep + 1])
                        {
                            found = true;
                            break;
                        }
                        upperStep++;
                    }
                    while (!found);
                    upperFraction = (PressureSpan - singlePhasePressureSpan[pressureIndex + 1, upperIndex]) / (singlePhasePressureSpan[pressureIndex + 1, upperIndex + 1] - singlePhasePressureSpan[pressureIndex + 1, upperIndex]);
                }
                // Bilinear blend: each property is interpolated within the lower and upper blocks
                // by their own fractions, then between the two blocks by pressureFraction.
                // Example: lowerSpan 10, upperSpan 14 and pressureFraction 0.25 give
                // TemperatureSpan 11.
                double lowerSpan = (singlePhaseTemperatureSpan[pressureIndex, lowerIndex] + ((singlePhaseTemperatureSpan[pressureIndex, lowerIndex + 1] - singlePhaseTemperatureSpan[pressureIndex, lowerIndex]) * lowerFraction));
                double upperSpan = (singlePhaseTemperatureSpan[pressureIndex + 1, upperIndex] + ((singlePhaseTemperatureSpan[pressureIndex + 1, upperIndex + 1] - singlePhaseTemperatureSpan[pressureIndex + 1, upperIndex]) * upperFraction));
                TemperatureSpan = (lowerSpan + ((upperSpan - lowerSpan) * pressureFraction));
                // A positive span is measured up from UpperTemperature and a negative one down
                // from LowerTemperature. A span of exactly 0 leaves the enthalpy argument
                // unchanged.
                if (TemperatureSpan > 0)
                {
                    enthalpy = UpperTemperature + TemperatureSpan;
                }
                else if (TemperatureSpan < 0)
                {
                    enthalpy = LowerTemperature + TemperatureSpan;
                }
                // density is blended the same way and returned through its ref argument.
                double lowerDensity = (singlePhaseDensity[pressureIndex, lowerIndex] + ((singlePhaseDensity[pressureIndex, lowerIndex + 1] - singlePhaseDensity[pressureIndex, lowerIndex]) * lowerFraction));
                double upperDensity = (singlePhaseDensity[pressureIndex + 1, upperIndex] + ((singlePhaseDensity[pressureIndex + 1, upperIndex + 1] - singlePhaseDensity[pressureIndex + 1, upperIndex]) * upperFraction));
                density = (lowerDensity + ((upperDensity - lowerDensity) * pressureFraction));
                double lowerPressureSpan = (singlePhasePressureSpan[pressureIndex, lowerIndex] + ((singlePhasePressureSpan[pressureIndex, lowerIndex + 1] - singlePhasePressureSpan[pressureIndex, lowerIndex]) * lowerFraction));
                double upperPressureSpan = (singlePhasePressureSpan[pressureIndex + 1, upperIndex] + ((singlePhasePressureSpan[pressureIndex + 1, upperIndex + 1] - singlePhasePressureSpan[pressureIndex + 1, upperIndex]) * upperFraction));
                PressureSpan = (lowerPressureSpan + ((upperPressureSpan - lowerPressureSpan) * pressureFraction));
                // PressureSpan rebuilds ScaledPressure by the same sign rule. A span of exactly 0
                // leaves ScaledPressure at its cleared value, or at the kept input in mode 5.
                if (PressureSpan > 0)
                {
                    ScaledPressure = UpperPressure + PressureSpan;
                }
                else if (PressureSpan < 0)
                {
                    ScaledPressure = LowerPressure + PressureSpan;
                }
                double lowerScaledDensity = (singlePhaseScaledDensity[pressureIndex, lowerIndex] + ((singlePhaseScaledDensity[pressureIndex, lowerIndex + 1] - singlePhaseScaledDensity[pressureIndex, lowerIndex]) * lowerFraction));
                double upperScaledDensity = (singlePhaseScaledDensity[pressureIndex + 1, upperIndex] + ((singlePhaseScaledDensity[pressureIndex + 1, upperIndex + 1] - singlePhaseScaledDensity[pressureIndex + 1, upperIndex]) * upperFraction));
                ScaledDensity = (lowerScaledDensity + ((upperScaledDensity - lowerScaledDensity) * pressureFraction));
                double lowerScaledViscosity = (singlePhaseScaledViscosity[pressureIndex, lowerIndex] + ((singlePhaseScaledViscosity[pressureIndex, lowerIndex + 1] - singlePhaseScaledViscosity[pressureIndex, lowerIndex]) * lowerFraction));
                double upperScaledViscosity = (singlePhaseScaledViscosity[pressureIndex + 1, upperIndex] + ((singlePhaseScaledViscosity[pressureIndex + 1, upperIndex + 1] - singlePhaseScaledViscosity[pressureIndex + 1, upperIndex]) * upperFraction));
                ScaledViscosity = (lowerScaledViscosity + ((upperScaledViscosity - lowerScaledViscosity) * pressureFraction));
                double lowerScaledConductivity = (singlePhaseScaledConductivity[pressureIndex, lowerIndex] + ((singlePhaseScaledConductivity[pressureIndex, lowerIndex + 1] - singlePhaseScaledConductivity[pressureIndex, lowerIndex]) * lowerFraction));
                double upperScaledConductivity = (singlePhaseScaledConductivity[pressureIndex + 1, upperIndex] + ((singlePhaseScaledConductivity[pressureIndex + 1, upperIndex + 1] - singlePhaseScaledConductivity[pressureIndex + 1, upperIndex]) * upperFraction));
                ScaledConductivity = (lowerScaledConductivity + ((upperScaledConductivity - lowerScaledConductivity) * pressureFraction));
                // For the searched quantity, both block values equal the input, so the blend
                // returns it. Mode 1 gets its temperature back, mode 4 its enthalpy and mode 5 its
                // ScaledPressure, while the other columns carry the solved values.
                double lowerDelta = (singlePhaseTemperatureDelta[pressureIndex, lowerIndex] + ((singlePhaseTemperatureDelta[pressureIndex, lowerIndex + 1] - singlePhaseTemperatureDelta[pressureIndex, lowerIndex]) * lowerFraction));
                double upperDelta = (singlePhaseTemperatureDelta[pressureIndex + 1, upperIndex] + ((singlePhaseTemperatureDelta[pressureIndex + 1, upperIndex + 1] - singlePhaseTemperatureDelta[pressureIndex + 1, upperIndex]) * upperFraction));
                TemperatureDelta = (lowerDelta + ((upperDelta - lowerDelta) * pressureFraction));
                if (TemperatureDelta > 0)
                {
                    temperature = UpperSaturationTemperature + TemperatureDelta;
                }
                else if (TemperatureDelta < 0)
                {
                    temperature = LowerSaturationTemperature + TemperatureDelta;
                }
                // errorCode 2 flags a zero in any of these four columns at the upper pressure
                // block, row lowerIndex + 1. The results are still returned.
                if (singlePhaseDensity[pressureIndex + 1, lowerIndex + 1] == 0 || singlePhaseScaledDensity[pressureIndex + 1, lowerIndex + 1] == 0 || singlePhaseScaledViscosity[pressureIndex + 1, lowerIndex + 1] == 0 || singlePhaseScaledConductivity[pressureIndex + 1, lowerIndex + 1] == 0)
                {
                    errorCode = 2;
                    errorMessage = StringTable.Get(2090);
                }
            }
            else if (region == 4)
            {
                // The pressure search starts at block 0.
                int position = 0;
                // pressureIndex brackets pressure between two supercritical block headers. Rows of
                // both blocks are then searched and blended by pressureFraction, as in the
                // single-phase region. A pressure beyond the last header returns errorCode 1.
                bool found = false;
                int pressureIndex = 0;
                int lowerIndex = 0;
                int upperIndex = 0;
                double pressureFraction = 0;
                double lowerFraction = 0;
                double upperFraction = 0;
                do
                {
                    if (supercriticalPressure[position + 1] < 0.1)
                    {
                        errorCode = 1;
                        errorMessage = StringTable.Get(2156);
                        return;
                    }
                    pressureIndex = position;
                    if (pressure >= supercriticalPressure[position] && pressure <= supercriticalPressure[position + 1])
                    {
                        found = true;
                        break;
                    }
                    position++;
                }
                while (!found);
                // Example: headers 8.0 and 9.0 with pressure 8.25 give pressureFraction 0.25.
                pressureFraction = (pressure - supercriticalPressure[pressureIndex]) / (supercriticalPressure[pressureIndex + 1] - supercriticalPressure[pressureIndex]);
                // Mode 1 brackets temperature in each block. For every mode, the end test reads
                // the temperature column, because a temperature below 0.1 closes a block.
                if (mode == 1)
                {
                    found = false;
                    position = 0;
                    do
                    {
                        if (supercriticalTemperature[pressureIndex, position + 1] < 0.1)
                        {
                            errorCode = 1;
                            errorMessage = StringTable.Get(2167);
                            return;
                        }
                        lowerIndex = position;
                        if (temperature >= supercriticalTemperature[pressureIndex, position])
                        {
                            if (temperature <= supercriticalTemperature[pressureIndex, position + 1])
                            {
                                found = true;
                                break;
                            }
                        }
                        position++;
                    }
                    while (!found);
                    // Two bracketing rows closer than 0.00001 would make the division for
                    // lowerFraction blow up, so errorCode 2 is returned first.
                    if (Math.Abs(supercriticalTemperature[pressureIndex, lowerIndex + 1] - supercriticalTemperature[pressureIndex, lowerIndex]) < 0.00001)
                    {
                        errorCode = 2;
                        errorMessage = StringTable.Get(2090);
                        return;
                    }
                    lowerFraction = (temperature - supercriticalTemperature[pressureIndex, lowerIndex]) / (supercriticalTemperature[pressureIndex, lowerIndex + 1] - supercriticalTemperature[pressureIndex, lowerIndex]);
                    found = false;
                    position = 0;
                    do
                    {
                        if (supercriticalTemperature[pressureIndex + 1, position + 1] < 0.1)
                        {
                            errorCode = 1;
                            errorMessage = StringTable.Get(2167);
                            return;
                        }
                        upperIndex = position;
                        if (temperature >= supercriticalTemperature[pressureIndex + 1, position + 0])
                        {
                            if (temperature <= supercriticalTemperature[pressureIndex + 1, position + 1])
                            {
                                found = true;
                                break;
                            }
                        }
                        position++;
                    }
                    while (!found);
                    if (Math.Abs(supercriticalTemperature[pressureIndex + 1, upperIndex + 1] - supercriticalTemperature[pressureIndex + 1, upperIndex]) < 0.00001)
                    {
                        errorCode = 2;
                        errorMessage = StringTable.Get(2090);
                        return;
                    }
                    upperFraction = (temperature - supercriticalTemperature[pressureIndex + 1, upperIndex]) / (supercriticalTemperature[pressureIndex + 1, upperIndex + 1] - supercriticalTemperature[pressureIndex + 1, upperIndex]);
                }
                else if (mode == 4)
                {
                    // Mode 4 brackets the enthalpy argument in supercriticalEnthalpy of each
                    // block. Rows must ascend in enthalpy within a block for the bracket to be
                    // found.
                    found = false;
                    position = 0;
                    do
                    {
                        if (supercriticalTemperature[pressureIndex, position + 1] < 0.1)
                        {
                            errorCode = 1;
                            errorMessage = StringTable.Get(2178);
                            return;
                        }
                        lowerIndex = position;
                        if (enthalpy >= supercriticalEnthalpy[pressureIndex, position])
                        {
                            if (enthalpy <= supercriticalEnthalpy[pressureIndex, position + 1])
                            {
                                found = true;
                                break;
                            }
                        }
                        position++;
                    }
                    while (!found);
                    lowerFraction = (enthalpy - supercriticalEnthalpy[pressureIndex, lowerIndex]) / (supercriticalEnthalpy[pressureIndex, lowerIndex + 1] - supercriticalEnthalpy[pressureIndex, lowerIndex]);
                    found = false;
                    position = 0;
                    do
                    {
                        if (supercriticalTemperature[pressureIndex + 1, position + 1] < 0.1)
                        {
                            errorCode = 1;
                            errorMessage = StringTable.Get(2167);
                            return;
                        }
                        upperIndex = position;
                        if (enthalpy >= supercriticalEnthalpy[pressureIndex + 1, position] && enthalpy <= supercriticalEnthalpy[pressureIndex + 1, position + 1])
                        {
                            found = true;
                            break;
                        }
                        position++;
                    }
                    while (!found);
                    upperFraction = (enthalpy - supercriticalEnthalpy[pressureIndex + 1, upperIndex]) / (supercriticalEnthalpy[pressureIndex + 1, upperIndex + 1] - supercriticalEnthalpy[pressureIndex + 1, upperIndex]);
                }
                else if (mode == 5)
                {
                    // Mode 5 brackets the ScaledPressure field, kept from the caller, in
                    // supercriticalScaledPressure of each block.
                    found = false;
                    position = 0;
                    do
                    {
                        if (supercriticalTemperature[pressureIndex, position + 1] < 0.1)
                        {
                            errorCode = 1;
                            errorMessage = StringTable.Get(2189);
                            return;
                        }
                        lowerIndex = position;
                        if (ScaledPressure >= supercriticalScaledPressure[pressureIndex, position])
                        {
                            if (ScaledPressure <= supercriticalScaledPressure[pressureIndex, position + 1])
                            {
                                found = true;
                                break;
                            }
                        }
                        position++;
                    }
                    while (!found);
                    // Example: bracketing values 1.2 and 1.6 with ScaledPressure 1.3 give
                    // lowerFraction 0.25.
                    lowerFraction = (ScaledPressure - supercriticalScaledPressure[pressureIndex, lowerIndex]) / (supercriticalScaledPressure[pressureIndex, lowerIndex + 1] - supercriticalScaledPressure[pressureIndex, lowerIndex]);
                    found = false;
                    position = 0;
                    do
                    {
                        if (supercriticalTemperature[pressureIndex + 1, position + 1] < 0.1)
                        {
                            errorCode = 1;
                            errorMessage = StringTable.Get(2178);
                            return;
                        }
                        upperIndex = position;
                        if (ScaledPressure >= supercriticalScaledPressure[pressureIndex + 1, position])
                        {
                            if (ScaledPressure <= supercriticalScaledPressure[pressureIndex + 1, position + 1])
                            {
                                found = true;
                                break;
                            }
                        }
                        position++;
                    }
                    while (!found);
                    upperFraction = (ScaledPressure - supercriticalScaledPressure[pressureIndex + 1, upperIndex]) / (supercriticalScaledPressure[pressureIndex + 1, upperIndex + 1] - supercriticalScaledPressure[pressureIndex + 1, upperIndex]);
                }
                // Modes other than 1, 4 and 5 skip the searches, so both indices and fractions
                // stay 0 and results come from the first row of each block, blended only by
                // pressure. Every mode then gets enthalpy, density, temperature and the scaled
                // values from this blend.
                double lowerEnthalpy = (supercriticalEnthalpy[pressureIndex, lowerIndex] + ((supercriticalEnthalpy[pressureIndex, lowerIndex + 1] - supercriticalEnthalpy[pressureIndex, lowerIndex]) * lowerFraction));
                double upperEnthalpy = (supercriticalEnthalpy[pressureIndex + 1, upperIndex] + ((supercriticalEnthalpy[pressureIndex + 1, upperIndex + 1] - supercriticalEnthalpy[pressureIndex + 1, upperIndex]) * upperFraction));
                enthalpy = (lowerEnthalpy + ((upperEnthalpy - lowerEnthalpy) * pressureFraction));
                double lowerDensity = (supercriticalDensity[pressureIndex, lowerIndex] + ((supercriticalDensity[pressureIndex, lowerIndex + 1] - supercriticalDensity[pressureIndex, lowerIndex]) * lowerFraction));
                double upperDensity = (supercriticalDensity[pressureIndex + 1, upperIndex] + ((supercriticalDensity[pressureIndex + 1, upperIndex + 1] - supercriticalDensity[pressureIndex + 1, upperIndex]) * upperFraction));
                density = (lowerDensity + ((upperDensity - lowerDensity) * pressureFraction));
                double lowerScaledPressure = (supercriticalScaledPressure[pressureIndex, lowerIndex] + ((supercriticalScaledPressure[pressureIndex, lowerIndex + 1] - supercriticalScaledPressure[pressureIndex, lowerIndex]) * lowerFraction));
                double upperScaledPressure = (supercriticalScaledPressure[pressureIndex + 1, upperIndex] + ((supercriticalScaledPressure[pressureIndex + 1, upperIndex + 1] - supercriticalScaledPressure[pressureIndex + 1, upperIndex]) * upperFraction));
                // ScaledPressure is overwritten by the blended value. In mode 5 this returns the
                // input, since both block values equal it.
                ScaledPressure = (lowerScaledPressure + ((upperScaledPressure - lowerScaledPressure) * pressureFraction));
                double lowerScaledDensity = (supercriticalScaledDensity[pressureIndex, lowerIndex] + ((supercriticalScaledDensity[pressureIndex, lowerIndex + 1] - supercriticalScaledDensity[pressureIndex, lowerIndex]) * lowerFraction));
                double upperScaledDensity = (supercriticalScaledDensity[pressureIndex + 1, upperIndex] + ((supercriticalScaledDensity[pressureIndex + 1, upperIndex + 1] - supercriticalScaledDensity[pressureIndex + 1, upperIndex]) * upperFraction));
                ScaledDensity = (lowerScaledDensity + ((upperScaledDensity - lowerScaledDensity) * pressureFraction));
                double lowerScaledViscosity = (supercriticalScaledViscosity[pressureIndex, lowerIndex] + ((supercriticalScaledViscosity[pressureIndex, lowerIndex + 1] - supercriticalScaledViscosity[pressureIndex, lowerIndex]) * lowerFraction));
                double upperScaledViscosity = (supercriticalScaledViscosity[pressureIndex + 1, upperIndex] + ((supercriticalScaledViscosity[pressureIndex + 1, upperIndex + 1] - supercriticalScaledViscosity[pressureIndex + 1, upperIndex]) * upperFraction));
                ScaledViscosity = (lowerScaledViscosity + ((upperScaledViscosity - lowerScaledViscosity) * pressureFraction));
                double lowerScaledConductivity = (supercriticalScaledConductivity[pressureIndex, lowerIndex] + ((supercriticalScaledConductivity[pressureIndex, lowerIndex + 1] - supercriticalScaledConductivity[pressureIndex, lowerIndex]) * lowerFraction));
                double upperScaledConductivity = (supercriticalScaledConductivity[pressureIndex + 1, upperIndex] + ((supercriticalScaledConductivity[pressureIndex + 1, upperIndex + 1] - supercriticalScaledConductivity[pressureIndex + 1, upperIndex]) * upperFraction));
                ScaledConductivity = (lowerScaledConductivity + ((upperScaledConductivity - lowerScaledConductivity) * pressureFraction));
                double lowerTemperature = (supercriticalTemperature[pressureIndex, lowerIndex] + ((supercriticalTemperature[pressureIndex, lowerIndex + 1] - supercriticalTemperature[pressureIndex, lowerIndex]) * lowerFraction));
                double upperTemperature = (supercriticalTemperature[pressureIndex + 1, upperIndex] + ((supercriticalTemperature[pressureIndex + 1, upperIndex + 1] - supercriticalTemperature[pressureIndex + 1, upperIndex]) * upperFraction));
                // temperature is written last. In mode 1 it comes back equal to the input by the
                // same reasoning.
                temperature = (lowerTemperature + ((upperTemperature - lowerTemperature) * pressureFraction));
            }

        }


        /// <summary>
        /// Single-phase heat-transfer coefficient from a Reynolds number and a
        /// 0.023·Re^0.8·PRV^0.33 power law. It is scaled by RINCEV and two correction factors, and
        /// also by COEFTR when IMICRO is 1.
        /// </summary>
        internal void ComputeSinglePhaseGasHtc(double massFlow, double inletTemperature, out double htc)
        {
            // Reynolds number is 4·massFlow/(π·TDI·TH_EM_SM). Example: massFlow 0.01, TDI 0.008
            // and TH_EM_SM 0.000012 give about 132,600.
            double reynolds = (4 * massFlow) / (Math.PI * welveVia.ResultsLANBENOR.TDI * welveVia.ResultsLANBENOR.TH_EM_SM);
            // The power-law product is multiplied by TH_ECT_SM and divided by TDI. For the
            // example, Re^0.8 is about 12,500.
            htc = 0.023 * Math.Pow(reynolds, 0.8) * Math.Pow(welveVia.ResultsLANBENOR.PRV, 0.33) * welveVia.ResultsLANBENOR.TH_ECT_SM / welveVia.ResultsLANBENOR.TDI;
            htc = (htc * (welveVia.ResultsLANBENOR.RINCEV * welveVia.ResultsLANBENOR.KCR_EV_SH * welveVia.ResultsLANBENOR.KCT_EV_SH));
            // IMICRO equal to 1 applies the extra COEFTR multiplier. Any other value leaves the
            // coefficient as computed.
            if (welveVia.ResultsLANBENOR.IMICRO == 1)
            {
                htc = htc * welveVia.ResultsLANBENOR.COEFTR;
            }
        }


        /// <summary>
        /// Flow-boiling coefficient for one tube position. Saturation properties come from
        /// InterpolateRefrigerantState, then a nucleate term (cooperHtc times a flow factor and a
        /// diameter factor) is added to a convective term, with glide effects folded in optionally.
        /// For IMICRO 1 the terms are recomputed with geometry inputs and the result is chosen by
        /// tube position. The final htc also goes to ALFAEV, and the KCT_EV_EV2 and KPT_EV_EV2
        /// factors written here feed later pressure-drop calls.
        /// </summary>
        internal void ComputeEvaporationHtc(int tubeIndex, double massFlow, double saturationTemperatureValue,
            double temperatureDifference, double vaporQuality, double heatFlux, double criticalPressure,
            int glideMode, bool applyTubeCorrection, out double htc, out int errorCode,
            out string errorMessage)
        {

            double quality = vaporQuality;
            double flux = heatFlux;
            // Quality of exactly 1 is lowered to 0.99. Otherwise flowFactor is 0, ScaledPressure
            // and nucleateHtc become 0, and the glide terms divide by nucleateHtc times
            // temperatureDifference.
            if (quality == 1)
            {
                quality = quality - 0.01;
            }
            int mode = 1;
            // The temperature is shifted by absoluteZero before the lookup, so the table is
            // searched on that shifted scale. With pressure 0 the lookup lands in the saturation
            // region and returns pressure plus the saturation properties in the fields.
            double stateValue = (saturationTemperatureValue - welveVia.ResultsLANBENOR.absoluteZero);
            double statePressure = 0;
            double stateDensity = 0;
            double stateEnthalpy = 0;
            // errorCode and errorMessage from the lookup are passed straight out, but the method
            // carries on. After a failed lookup the property fields are 0, and the correlations
            // below give NaN or infinity rather than stopping.
            InterpolateRefrigerantState(mode, ref stateValue, ref statePressure, ref stateDensity, ref stateEnthalpy, out errorCode, out errorMessage);

            double pressure = statePressure;
            // Mass flux divides by the flow area π·TDI²/4. Example: massFlow 0.01 and TDI 0.008
            // give 0.01/0.0000503 ≈ 199.
            double massFlux = massFlow / (Math.PI * Math.Pow(welveVia.ResultsLANBENOR.TDI, 2) / 4);
            // reducedPressure must lie strictly between 0 and 1 so that -Log10 of it is positive.
            // At exactly 1 the negative power of zero is infinite, and above 1 Math.Pow of a
            // negative base with a fractional exponent returns NaN.
            double reducedPressure = pressure / criticalPressure;
            double cooperHtc = 55 * Math.Pow(reducedPressure, 0.12) * Math.Pow(-Math.Log10(reducedPressure), -0.55) * Math.Pow(welveVia.ResultsLANBENOR.RM, -0.50) * Math.Pow(flux, 0.67);
            // flowFactor is capped at 1. At quality 0 the first power is infinite and the cap
            // makes it 1. As quality approaches 1, the factor falls toward 0.
            double flowFactor = Math.Pow((1 - quality) / (quality), 0.9) * Math.Pow(VaporDensity / LiquidDensity, 0.50) * Math.Pow(VaporEnthalpy / LiquidViscosity, 0.1);
            if (flowFactor > 1)
            {
                flowFactor = 1;
            }
            double factorCoefficient = 1.36;
            double factorExponent = 0.36;
            // ScaledPressure is reused to hold the factor 1.36·flowFactor^0.36, replacing the
            // value the lookup left. A flowFactor of 1 gives 1.36, and 0.5 gives about 1.06.
            ScaledPressure = factorCoefficient * Math.Pow(flowFactor, factorExponent);
            // diameterFactor is 1 at TDI 0.01 and grows for smaller tubes. TDI 0.005 gives 2^0.38
            // ≈ 1.30.
            double diameterFactor = Math.Pow(0.01 / (welveVia.ResultsLANBENOR.TDI), 0.38);
            double nucleateHtc = cooperHtc * ScaledPressure * diameterFactor;
            // stateValue is reused as an exponent: -0.15 below a mass flux of 500, otherwise
            // -0.21. Only the IMICRO branch below reads it.
            if (massFlux < 500)
            {
                stateValue = -0.15;
            }
            else
            {
                stateValue = -0.21;
            }
            // convectiveHtc scales with massFlux^0.8 and grows with quality through the
            // 2.63·quality·sqrt(LiquidDensity/VaporDensity) term. At quality 0 that bracket equals
            // 1.
            double convectiveHtc = 0.023 * VaporSpecificHeat / (welveVia.ResultsLANBENOR.TDI) * Math.Pow(massFlux * welveVia.ResultsLANBENOR.TDI / VaporEnthalpy, 0.80) * Math.Pow(VaporViscosity * VaporEnthalpy / VaporSpecificHeat, 0.333) * Math.Pow(1 - quality + 2.63 * quality * Math.Pow(LiquidDensity / VaporDensity, 0.50), 0.80);
            double diameterRatio = 0.01 / (welveVia.ResultsLANBENOR.TDI);
            double massFluxExponent;
            if (massFlux > 100)
            {
                massFluxExponent = 0.36;
            }
            else
            {
                massFluxExponent = -3;
            }
            // massFluxFactor is (100/massFlux)^0.36 above 100 and (massFlux/100)^3 at or below it.
            // massFlux 200 gives 0.78, 100 gives 1 and 50 gives 0.125. A mass flux of 0 gives 0,
            // since an infinite base raised to -3 is 0.
            double massFluxFactor = Math.Pow(100 / massFlux, massFluxExponent);
            double convectiveTerm = convectiveHtc * diameterRatio * massFluxFactor;
            // The span between UpperTemperature and LowerTemperature from the lookup, used in the
            // IMICRO stratified term.
            double enthalpyDifference = UpperTemperature - LowerTemperature;
            double stratifiedTerm = 0;
            // Without glide and outside the IMICRO branch, the result is the plain sum, since
            // stratifiedTerm is 0 here. ALFAEV_S keeps it for the 1.3 comparison in the IMICRO
            // branch.
            welveVia.ResultsLANBENOR.ALFAEV_S = nucleateHtc + convectiveTerm + stratifiedTerm;
            // glideMode 1 replaces ALFAEV_S by a series combination: the nucleate term reduced by
            // glideFactor and added to convectiveTerm, in series with a quality-weighted term over
            // vaporHtc. UpperTemperature must differ from LowerTemperature, since glideEnthalpy
            // divides.
            if (glideMode == 1)
            {
                double glideEnthalpy = UpperTemperature - LowerTemperature;
                // 1 - Exp(-glideRatio) runs from 0 at glideRatio 0 toward 1 for large values. For
                // positive inputs glideFactor therefore stays at or below 1.
                double glideRatio = (nucleateHtc * (temperatureDifference)) / (LiquidDensity * glideEnthalpy * .0003);
                double glideFactor = (Math.Pow(1 + (welveVia.ResultsLANBENOR.ALFAEV_S) / (nucleateHtc * (temperatureDifference)) * LatentHeat * (1 - Math.Exp(-glideRatio)), -1));
                double vaporReynolds = massFlux * quality * welveVia.ResultsLANBENOR.TDI / LiquidViscosity;
                double vaporPrandtl = LiquidSpecificHeat * LiquidViscosity / VaporConductivity;
                double vaporHtc = 0.023 * Math.Pow(vaporReynolds, 0.80) * Math.Pow(vaporPrandtl, 0.3333) * VaporConductivity / welveVia.ResultsLANBENOR.TDI;
                massFluxExponent = quality * LiquidSpecificHeat * LatentHeat / glideEnthalpy;
                welveVia.ResultsLANBENOR.ALFAEV_S = 1 / ((1 / ((nucleateHtc * glideFactor) + convectiveTerm) + quality * LiquidSpecificHeat * LatentHeat / glideEnthalpy / vaporHtc));
            }
            htc = (welveVia.ResultsLANBENOR.ALFAEV_S);
            // IMICRO 1 recomputes the nucleate and convective terms with the geometry inputs XHH,
            // NG, GAM and BET, and adds a stratified term that is nonzero only at low mass flux.
            if (welveVia.ResultsLANBENOR.IMICRO == 1)
            {

                // At or below massFlux 100, both factor constants are reshaped by
                // (massFlux/100)^4. At exactly 100 they return to 1.36 and 0.36, so the factor is
                // continuous at the switch. At 50 the exponent is 0.36·0.0625 = 0.0225.
                if (massFlux <= 100)
                {
                    factorCoefficient = 1.36 * Math.Sin(welveVia.ResultsLANBENOR.BET) + 1.36 * (1 - Math.Sin(welveVia.ResultsLANBENOR.BET)) * Math.Pow(massFlux / 100, 4);
                    factorExponent = 0.36 * Math.Pow(massFlux / 100, 4);
                }
                ScaledPressure = factorCoefficient * Math.Pow(flowFactor, factorExponent);
                nucleateHtc = cooperHtc * ScaledPressure * diameterFactor;
                double areaRatio = (2 * welveVia.ResultsLANBENOR.XHH * welveVia.ResultsLANBENOR.NG * (1 - Math.Sin(welveVia.ResultsLANBENOR.GAM / 2)) / (Math.PI * welveVia.ResultsLANBENOR.TDI * Math.Cos(welveVia.ResultsLANBENOR.GAM / 2)) + 1) / Math.Cos(welveVia.ResultsLANBENOR.BET);
                double bondNumber = 9.81 * LiquidDensity * welveVia.ResultsLANBENOR.XHH * Math.PI * welveVia.ResultsLANBENOR.TDI / (8 * SurfaceTension * welveVia.ResultsLANBENOR.NG);
                double froudeNumber = Math.Pow(massFlux / VaporDensity, 2) / (9.81 * welveVia.ResultsLANBENOR.TDI);
                // convectiveTerm now also includes areaRatio^2.14 and (bondNumber·froudeNumber)
                // raised to the -0.15 or -0.21 chosen earlier from massFlux.
                convectiveTerm = convectiveHtc * Math.Pow(areaRatio, 2.14) * Math.Pow(bondNumber * froudeNumber, stateValue) * diameterRatio * massFluxFactor;
                double stratifiedFactor;
                // stratifiedFactor is 0 above 100, 1.75·massFlux/100 up to 50, and 1 -
                // (massFlux/100)^3 in between. Both formulas give 0.875 at 50, and the last
                // reaches 0 at 100, so the factor is continuous.
                if (massFlux > 100)
                {
                    stratifiedFactor = 0;
                }
                else if (massFlux <= 50)
                {
                    stratifiedFactor = 1.75 * (massFlux / 100);
                }
                else
                {
                    stratifiedFactor = (1 - Math.Pow(massFlux / 100, 3));
                }
                // The term rises with massFlux·enthalpyDifference·sin(BET) divided by heatFlux, to
                // the power 0.4326, scaled by VaporSpecificHeat over XHH and by stratifiedFactor.
                stratifiedTerm = 0.332 * VaporSpecificHeat / welveVia.ResultsLANBENOR.XHH * Math.Pow(massFlux * enthalpyDifference * Math.Sin(welveVia.ResultsLANBENOR.BET) / flux, 0.4326) * stratifiedFactor;
                welveVia.ResultsLANBENOR.ALFAEV_R = nucleateHtc + convectiveTerm + stratifiedTerm;
                if (glideMode == 1)
                {
                    double glideEnthalpy = (UpperTemperature - LowerTemperature);
                    double glideRatio = (nucleateHtc * (temperatureDifference)) / (LiquidDensity * glideEnthalpy * 0.0003);
                    double glideFactor = (Math.Pow(1 + (welveVia.ResultsLANBENOR.ALFAEV_R) / ((nucleateHtc * (temperatureDifference))) * LatentHeat * (1 - Math.Exp(-glideRatio)), -1));
                    double vaporReynolds = massFlux * quality * welveVia.ResultsLANBENOR.TDI / LiquidViscosity;
                    double vaporPrandtl = LiquidSpecificHeat * LiquidViscosity / VaporConductivity;
                    double vaporHtc = 0.023 * Math.Pow(vaporReynolds, 0.80) * Math.Pow(vaporPrandtl, 0.3333) * VaporConductivity / welveVia.ResultsLANBENOR.TDI;
                    massFluxExponent = quality * LiquidSpecificHeat * LatentHeat / glideEnthalpy;
                    welveVia.ResultsLANBENOR.ALFAEV_R = 1 / ((1 / (nucleateHtc * glideFactor + convectiveTerm) + quality * LiquidSpecificHeat * LatentHeat / glideEnthalpy / vaporHtc));
                }
                // The result is raised to 1.3 times ALFAEV_S only for tubeIndex below 0.6·N. With
                // N of 10, tubes 0 to 5 qualify, and later tubes take ALFAEV_R as computed. The
                // warning entry is keyed by its own text, so repeated hits overwrite one entry.
                if (welveVia.ResultsLANBENOR.ALFAEV_R < welveVia.ResultsLANBENOR.ALFAEV_S * 1.3 && tubeIndex < 0.6 * welveVia.ResultsLANBENOR.N)
                {
                    htc = (welveVia.ResultsLANBENOR.ALFAEV_S * 1.3);
                    welveVia.ResultsLANBENOR.dicWarning[StringTable.Get(1694)] = StringTable.Get(1694);

                }
                else
                {
                    htc = (welveVia.ResultsLANBENOR.ALFAEV_R);
                }
            }
            welveVia.ResultsLANBENOR.KCT_EV_EV2 = 1;
            welveVia.ResultsLANBENOR.KPT_EV_EV2 = 1;
            // Both factors ramp linearly from 1 at htc 600 to KCT_EV_EV and KPT_EV_EV at htc 2000.
            // Example: htc 1300 with KCT_EV_EV 0.8 gives 1 - 0.2·700/1400 = 0.9.
            if (htc < 600)
            {
                welveVia.ResultsLANBENOR.KCT_EV_EV2 = 1;
                welveVia.ResultsLANBENOR.KPT_EV_EV2 = 1;
            }
            else if (htc < 2000)
            {
                welveVia.ResultsLANBENOR.KCT_EV_EV2 = (1 - (1 - welveVia.ResultsLANBENOR.KCT_EV_EV) * (htc - 600) / 1400);
                welveVia.ResultsLANBENOR.KPT_EV_EV2 = (1 - (1 - welveVia.ResultsLANBENOR.KPT_EV_EV) * (htc - 600) / 1400);
            }
            else
            {
                welveVia.ResultsLANBENOR.KCT_EV_EV2 = welveVia.ResultsLANBENOR.KCT_EV_EV;
                welveVia.ResultsLANBENOR.KPT_EV_EV2 = welveVia.ResultsLANBENOR.KPT_EV_EV;
            }
            // Only KCT_EV_EV2 is applied here. KPT_EV_EV2 stays in ResultsLANBENOR for
            // ComputeFilmCondensationHtc, which multiplies its pressure drop by it, so this method
            // must run first for that factor to match the current htc.
            if (applyTubeCorrection == true)
            {
                htc = htc * welveVia.ResultsLANBENOR.KCT_EV_EV2;
            }
            // ALFAEV receives the final coefficient, including the tube correction when it was
            // applied.
            welveVia.ResultsLANBENOR.ALFAEV = htc;
        }


        /// <summary>
        /// Computes pressure drop and refrigerant charge for a two-phase stretch between
        /// inletQuality and outletQuality; no heat-transfer coefficient is produced. Friction comes
        /// from a two-phase multiplier at the mean quality, acceleration from the momentum change
        /// between the ends, and charge from the mean void fraction. It reads KPT_EV_EV2 as set by
        /// ComputeEvaporationHtc.
        /// </summary>
        internal void ComputeFilmCondensationHtc(double massFlow, double inletQuality, double outletQuality,
            double heatTransferArea, double liquidDensity, double vaporDensity, double liquidViscosity,
            double vaporViscosity, double lengthFactor, double surfaceTension, out double pressureDrop,
            ref double refrigerantCharge)
        {

            // Tube length is the area divided by the inner circumference π·TDI, scaled by
            // lengthFactor. Example: area 0.5, TDI 0.008 and lengthFactor 1 give about 19.9.
            double tubeLength = ((heatTransferArea / (Math.PI * welveVia.ResultsLANBENOR.TDI)) * lengthFactor);
            double meanQuality = (inletQuality + outletQuality) / 2;
            double diameter = welveVia.ResultsLANBENOR.TDI;
            double massFlux = (massFlow / (Math.PI * Math.Pow((welveVia.ResultsLANBENOR.TDI), 2) / 4));
            // A mean quality of exactly 1 is nudged down, so 1 - meanQuality and its powers stay
            // nonzero in the multiplier terms.
            if (meanQuality == 1)
            {
                meanQuality = (meanQuality - 0.00000001);
            }
            // Both Reynolds numbers use the total mass flux, treating the whole flow as liquid or
            // as vapor.
            double liquidReynolds = (massFlux * diameter / liquidViscosity);
            double vaporReynolds = (massFlux * diameter / vaporViscosity);
            double vaporFriction;
            // Below Reynolds 2000 the friction factor is 16/Re, otherwise 0.079·Re^-0.25. Re 1000
            // gives 0.016, and Re 10000 gives 0.0079.
            if (vaporReynolds < 2000)
            {
                vaporFriction = 16 / vaporReynolds;
            }
            else
            {
                vaporFriction = 0.079 * Math.Pow(vaporReynolds, -0.25);
            }
            double liquidFriction;
            if (liquidReynolds < 2000)
            {
                liquidFriction = 16 / liquidReynolds;
            }
            else
            {
                liquidFriction = 0.079 * Math.Pow(liquidReynolds, -0.25);
            }
            // For IMICRO 1, a rough-tube friction value acts as a floor for both friction factors.
            // Example: XHH 0.0002, BET 0.3 and TDI 0.008 give roughness ≈ 0.0000569 and a floor of
            // about 0.0085.
            if (welveVia.ResultsLANBENOR.IMICRO == 1)
            {
                double innerDiameter = diameter;
                double roughness = (innerDiameter * 0.3 * (welveVia.ResultsLANBENOR.XHH / innerDiameter) / (0.10 + Math.Cos(welveVia.ResultsLANBENOR.BET)));
                double roughFriction = Math.Pow(1.74 - 2 * Math.Log10(2 * roughness / innerDiameter), -2) / 4;
                if (liquidFriction < roughFriction)
                {
                    liquidFriction = roughFriction;
                }
                if (vaporFriction < roughFriction)
                {
                    vaporFriction = roughFriction;
                }
            }
            // The frictional gradient for the whole flow as liquid. The two-phase gradient
            // multiplies it by multiplierRoot squared.
            double liquidOnlyGradient = (2 * liquidFriction * Math.Pow(massFlux, 2) / (diameter * liquidDensity));
            double driftVelocity = 1.18 * (Math.Pow(surfaceTension * 9.81 * (liquidDensity - vaporDensity) / (Math.Pow(liquidDensity, 2)), 0.25)) * (1 - meanQuality);
            double distributionParameter = 1 + 0.2 * (1 - meanQuality) * Math.Pow(9.81 * diameter * (Math.Pow(liquidDensity, 2) / Math.Pow(massFlux, 2)), 0.25);
            double homogeneousDensity = 1 / (((1 - meanQuality) / liquidDensity) + (meanQuality / vaporDensity));
            double weberNumber = (Math.Pow(massFlux, 2) * diameter / (homogeneousDensity * surfaceTension));
            double froudeNumber = (Math.Pow(massFlux, 2) / (9.81 * diameter * Math.Pow(homogeneousDensity, 2)));
            double propertyFactor = (Math.Pow(liquidDensity / vaporDensity, 0.91) * Math.Pow(vaporViscosity / liquidViscosity, 0.19) * Math.Pow(1 - vaporViscosity / liquidViscosity, 0.7));
            double qualityFactor = (Math.Pow(meanQuality, 0.78) * Math.Pow(1 - meanQuality, 0.224));
            double multiplierRoot = (Math.Pow((Math.Pow(1 - meanQuality, 2) + Math.Pow(meanQuality, 2) * (liquidDensity * vaporFriction) / (vaporDensity * liquidFriction) + 3.23 * qualityFactor * propertyFactor / (Math.Pow(froudeNumber, 0.045) * Math.Pow(weberNumber, 0.035))), 0.5));
            double frictionGradient = (liquidOnlyGradient * Math.Pow(multiplierRoot, 2));
            // The dimensionless vapor velocity meanQuality·massFlux/sqrt(9.81·D·ρv·(ρl - ρv))
            // picks the coefficient set. At 2.5 or more, the second set, with its own exponents
            // and a Weber-only denominator, replaces the first.
            if ((meanQuality * massFlux / (Math.Pow((9.81 * diameter * vaporDensity * (liquidDensity - vaporDensity)), 0.5))) >= 2.5)
            {
                homogeneousDensity = 1 / (((1 - meanQuality) / liquidDensity) + (meanQuality / vaporDensity));
                weberNumber = Math.Pow(massFlux, 2) * diameter / (homogeneousDensity * surfaceTension);
                froudeNumber = (Math.Pow(massFlux, 2) / (9.81 * diameter * Math.Pow(homogeneousDensity, 2)));
                propertyFactor = (Math.Pow(liquidDensity / vaporDensity, 0.3278) * Math.Pow(vaporViscosity / liquidViscosity, -1.181) * Math.Pow(1 - vaporViscosity / liquidViscosity, 3.477));
                qualityFactor = (Math.Pow(meanQuality, 0.6978));
                multiplierRoot = (Math.Pow((Math.Pow(1 - meanQuality, 2) + Math.Pow(meanQuality, 2) * (liquidDensity * vaporFriction) / (vaporDensity * liquidFriction) + 1.262 * qualityFactor * propertyFactor / (Math.Pow(weberNumber, 0.1458))), 0.5));
                frictionGradient = (liquidOnlyGradient * Math.Pow(multiplierRoot, 2));
            }
            // RDP scales only the frictional part. KPR_EV_EV and KPT_EV_EV2 scale the total
            // further down.
            double frictionalDrop = (tubeLength * frictionGradient * welveVia.ResultsLANBENOR.RDP);
            // The void fraction at each end uses quality·ρl / (C0·(quality·ρl + (1 - quality)·ρv)
            // + ρv·ρl·u/massFlux), where distributionParameter is C0 and driftVelocity is u. At
            // quality 1, C0 is 1 and u is 0, so the void fraction is 1.
            driftVelocity = 1.18 * (Math.Pow(surfaceTension * 9.81 * (liquidDensity - vaporDensity) / (Math.Pow(liquidDensity, 2)), 0.25)) * (1 - inletQuality);
            distributionParameter = 1 + 0.2 * (1 - inletQuality) * Math.Pow(9.81 * diameter * (Math.Pow(liquidDensity, 2) / Math.Pow(massFlux, 2)), 0.25);
            double inletVoidFraction = (inletQuality * (liquidDensity) / (distributionParameter * ((inletQuality * (liquidDensity)) + ((1 - (inletQuality)) * vaporDensity)) + vaporDensity * liquidDensity * driftVelocity / massFlux));
            driftVelocity = 1.18 * (Math.Pow(surfaceTension * 9.81 * (liquidDensity - vaporDensity) / (Math.Pow(liquidDensity, 2)), 0.25)) * (1 - outletQuality);
            distributionParameter = 1 + 0.2 * (1 - outletQuality) * Math.Pow(9.81 * diameter * (Math.Pow(liquidDensity, 2) / Math.Pow(massFlux, 2)), 0.25);
            double outletVoidFraction = (outletQuality * (liquidDensity) / (distributionParameter * ((outletQuality * (liquidDensity)) + ((1 - (outletQuality)) * vaporDensity)) + vaporDensity * liquidDensity * driftVelocity / massFlux));
            double outletVaporTerm = 0;
            double outletLiquidTerm = 0;
            double inletVaporTerm = 0;
            double inletLiquidTerm = 0;
            // Each momentum term is dropped when its void fraction is within 0.01 of 0 or 1, where
            // dividing by the fraction or by 1 minus it would blow up. At quality 1 the liquid
            // term is skipped, and at quality 0 the vapor term.
            if (outletVoidFraction > 0.01)
            {
                outletVaporTerm = (Math.Pow(outletQuality, 2)) / ((vaporDensity) * outletVoidFraction);
            }
            else
            {
                outletVaporTerm = 0;
            }
            if (outletVoidFraction < 0.99)
            {
                outletLiquidTerm = Math.Pow(1 - outletQuality, 2) / (liquidDensity * (1 - outletVoidFraction));
            }
            else
            {
                outletLiquidTerm = 0;
            }
            if (inletVoidFraction > 0.01)
            {
                inletVaporTerm = -(Math.Pow(inletQuality, 2) / ((vaporDensity) * inletVoidFraction));
            }
            else
            {
                inletVaporTerm = 0;
            }
            if (inletVoidFraction < 0.99)
            {
                inletLiquidTerm = -(Math.Pow((1 - inletQuality), 2) / (liquidDensity * (1 - inletVoidFraction)));
            }
            else
            {
                inletLiquidTerm = 0;
            }
            // massFlux² times the outlet momentum terms minus the inlet ones. The absolute value
            // makes the acceleration drop positive whichever way quality changes.
            double accelerationDrop = Math.Abs(Math.Pow(massFlux, 2) * (outletVaporTerm + outletLiquidTerm + inletVaporTerm + inletLiquidTerm));
            pressureDrop = frictionalDrop + accelerationDrop;
            pressureDrop = (pressureDrop * welveVia.ResultsLANBENOR.KPR_EV_EV * welveVia.ResultsLANBENOR.KPT_EV_EV2);
            double meanVoidFraction = (inletVoidFraction + outletVoidFraction) / 2;
            // Charge is the mixture density at the mean of the two end void fractions times the
            // tube volume. Example: void fraction 0.8, vaporDensity 30 and liquidDensity 1100 give
            // 0.8·30 + 0.2·1100 = 244 per unit volume.
            refrigerantCharge = ((meanVoidFraction * (vaporDensity)) + ((1 - meanVoidFraction) * (liquidDensity))) * (Math.PI * Math.Pow(welveVia.ResultsLANBENOR.TDI, 2) / 4) * tubeLength;
        }


        /// <summary>
        /// Pressure drop, charge and homogeneous velocity for a two-phase stretch at one quality.
        /// It uses the same friction, multiplier and void-fraction steps as
        /// ComputeFilmCondensationHtc, with the diameter argument for the flow terms and the TDI
        /// area for charge.
        /// </summary>
        internal void ComputeCondenserHtc(double massFlow, double quality, double diameter,
            double tubeLength, double liquidDensity, double vaporDensity, double liquidViscosity,
            double vaporViscosity, double surfaceTension, ref double pressureDrop, ref double refrigerantCharge,
            ref double velocity)
        {
            // massFlux uses the diameter argument rather than TDI. Example: massFlow 0.005 and
            // diameter 0.006 give 0.005/0.0000283 ≈ 177.
            double massFlux = massFlow / (Math.PI * Math.Pow(diameter, 2) / 4);
            // A quality of exactly 1 is nudged down, so the 1 - quality terms stay nonzero.
            if (quality == 1)
            {
                quality = (quality - 0.00000001);
            }
            double liquidReynolds = (massFlux * diameter / liquidViscosity);
            double vaporReynolds = (massFlux * diameter / vaporViscosity);
            double vaporFriction;
            if (vaporReynolds < 2000)
            {
                vaporFriction = 16 / vaporReynolds;
            }
            else
            {
                vaporFriction = 0.079 * Math.Pow(vaporReynolds, -0.25);
            }
            double liquidFriction;
            if (liquidReynolds < 2000)
            {
                liquidFriction = 16 / liquidReynolds;
            }
            else
            {
                liquidFriction = 0.079 * Math.Pow(liquidReynolds, -0.25);
            }
            double liquidOnlyGradient = (2 * liquidFriction * Math.Pow(massFlux, 2) / (diameter * liquidDensity));
            double driftVelocity = 1.18 * (Math.Pow(surfaceTension * 9.81 * (liquidDensity - vaporDensity) / (Math.Pow(liquidDensity, 2)), 0.25)) * (1 - quality);
            double distributionParameter = 1 + 0.2 * (1 - quality) * Math.Pow(9.81 * diameter * (Math.Pow(liquidDensity, 2) / Math.Pow(massFlux, 2)), 0.25);
            double homogeneousDensity = 1 / (((1 - quality) / liquidDensity) + (quality / vaporDensity));
            double weberNumber = (Math.Pow(massFlux, 2) * diameter / (homogeneousDensity * surfaceTension));
            double froudeNumber = (Math.Pow(massFlux, 2) / (9.81 * diameter * Math.Pow(homogeneousDensity, 2)));
            double propertyFactor = (Math.Pow(liquidDensity / vaporDensity, 0.91) * Math.Pow(vaporViscosity / liquidViscosity, 0.19) * Math.Pow(1 - vaporViscosity / liquidViscosity, 0.7));
            double qualityFactor = (Math.Pow(quality, 0.78) * Math.Pow(1 - quality, 0.224));
            double multiplierRoot = (Math.Pow((Math.Pow(1 - quality, 2) + Math.Pow(quality, 2) * (liquidDensity * vaporFriction) / (vaporDensity * liquidFriction) + 3.23 * qualityFactor * propertyFactor / (Math.Pow(froudeNumber, 0.045) * Math.Pow(weberNumber, 0.035))), 0.5));
            double frictionGradient = (liquidOnlyGradient * Math.Pow(multiplierRoot, 2));
            // The same switch as in ComputeFilmCondensationHtc, applied to this single quality. At
            // 2.5 or more, the second coefficient set replaces the first.
            if ((quality * massFlux / (Math.Pow((9.81 * diameter * vaporDensity * (liquidDensity - vaporDensity)), 0.5))) >= 2.5)
            {
                homogeneousDensity = 1 / (((1 - quality) / liquidDensity) + (quality / vaporDensity));
                weberNumber = Math.Pow(massFlux, 2) * diameter / (homogeneousDensity * surfaceTension);
                froudeNumber = (Math.Pow(massFlux, 2) / (9.81 * diameter * Math.Pow(homogeneousDensity, 2)));
                propertyFactor = (Math.Pow(liquidDensity / vaporDensity, 0.3278) * Math.Pow(vaporViscosity / liquidViscosity, -1.181) * Math.Pow(1 - vaporViscosity / liquidViscosity, 3.477));
                qualityFactor = (Math.Pow(quality, 0.6978));
                multiplierRoot = (Math.Pow((Math.Pow(1 - quality, 2) + Math.Pow(quality, 2) * (liquidDensity * vaporFriction) / (vaporDensity * liquidFriction) + 1.262 * qualityFactor * propertyFactor / (Math.Pow(weberNumber, 0.1458))), 0.5));
                frictionGradient = (liquidOnlyGradient * Math.Pow(multiplierRoot, 2));
            }
            // Here the frictional part alone is scaled by RDP_C, KPR_EV_EV and KPT_EV_EV, rather
            // than by the htc-dependent KPT_EV_EV2.
            double frictionalDrop = (tubeLength * frictionGradient * welveVia.ResultsLANBENOR.RDP_C * welveVia.ResultsLANBENOR.KPR_EV_EV * welveVia.ResultsLANBENOR.KPT_EV_EV);
            driftVelocity = 1.18 * (Math.Pow(surfaceTension * 9.81 * (liquidDensity - vaporDensity) / (Math.Pow(liquidDensity, 2)), 0.25)) * (1 - quality);
            distributionParameter = 1 + 0.2 * (1 - quality) * Math.Pow(9.81 * diameter * (Math.Pow(liquidDensity, 2) / Math.Pow(massFlux, 2)), 0.25);
            double firstVoidFraction = (quality * (liquidDensity) / (distributionParameter * ((quality * (liquidDensity)) + ((1 - quality) * vaporDensity)) + vaporDensity * liquidDensity * driftVelocity / massFlux));
            driftVelocity = 1.18 * (Math.Pow(surfaceTension * 9.81 * (liquidDensity - vaporDensity) / (Math.Pow(liquidDensity, 2)), 0.25)) * (1 - quality);
            distributionParameter = 1 + 0.2 * (1 - quality) * Math.Pow(9.81 * diameter * (Math.Pow(liquidDensity, 2) / Math.Pow(massFlux, 2)), 0.25);
            double secondVoidFraction = (quality * (liquidDensity) / (distributionParameter * ((quality * (liquidDensity)) + ((1 - quality) * vaporDensity)) + vaporDensity * liquidDensity * driftVelocity / massFlux));
            double outletVaporTerm = 0;
            double outletLiquidTerm = 0;
            double inletVaporTerm = 0;
            double inletLiquidTerm = 0;
            // Terms are dropped near void fraction 0 or 1 by the same 0.01 and 0.99 limits as in
            // ComputeFilmCondensationHtc.
            if (secondVoidFraction > 0.01)
            {
                outletVaporTerm = Math.Pow(quality, 2) / ((vaporDensity) * secondVoidFraction);
            }
            else
            {
                outletVaporTerm = 0;
            }
            if (secondVoidFraction < 0.99)
            {
                outletLiquidTerm = Math.Pow(1 - (quality), 2) / (liquidDensity * (1 - secondVoidFraction));
            }
            else
            {
                outletLiquidTerm = 0;
            }
            if (firstVoidFraction > 0.01)
            {
                inletVaporTerm = (-(Math.Pow(quality, 2) / (vaporDensity * firstVoidFraction)));
            }
            else
            {
                inletVaporTerm = 0;
            }
            if (firstVoidFraction < 0.99)
            {
                inletLiquidTerm = (-(Math.Pow((1 - quality), 2) / (liquidDensity * (1 - firstVoidFraction))));
            }
            else
            {
                inletLiquidTerm = 0;
            }
            double accelerationDrop = Math.Abs(Math.Pow(massFlux, 2) * (outletVaporTerm + outletLiquidTerm + inletVaporTerm + inletLiquidTerm));
            pressureDrop = frictionalDrop + accelerationDrop;
            double meanVoidFraction = (firstVoidFraction + secondVoidFraction) / 2;
            // Charge uses the TDI flow area and tubeLength, multiplied by NV, whatever the
            // diameter argument is.
            refrigerantCharge = ((meanVoidFraction * (vaporDensity)) + ((1 - meanVoidFraction) * (liquidDensity))) * (Math.PI * Math.Pow(welveVia.ResultsLANBENOR.TDI, 2) / 4) * tubeLength * welveVia.ResultsLANBENOR.NV;
            // velocity is massFlux over the homogeneous density. Both branches compute that
            // density the same way from quality.
            velocity = massFlux / homogeneousDensity;
        }


        /// <summary>
        /// Single-phase gas pressure drop and charge over a length derived from area, as in
        /// ComputeFilmCondensationHtc; no heat-transfer coefficient is produced. TH_EM_SM divides
        /// in the Reynolds number, and TH_ED_SM enters the velocity, the pressure drop and the
        /// charge.
        /// </summary>
        internal void ComputeSuperheatedGasHtc(double massFlow, double heatTransferArea, double inletTemperature,
            double lengthFactor, out double pressureDrop, out double refrigerantCharge)
        {
            double tubeLength = ((heatTransferArea / (Math.PI * (welveVia.ResultsLANBENOR.TDI))) * lengthFactor);
            double flowArea = (Math.PI * Math.Pow(welveVia.ResultsLANBENOR.TDI, 2) / 4);
            // Reynolds number is massFlow·TDI/(flowArea·TH_EM_SM).
            double reynolds = (massFlow * welveVia.ResultsLANBENOR.TDI) / (flowArea * welveVia.ResultsLANBENOR.TH_EM_SM);
            // The default friction factor is 0.3164·Re^-0.25, replaced by 64/Re below 2000 and by
            // 0.184·Re^-0.2 above 100000. Example: Re 50000 gives 0.3164/14.95 ≈ 0.0212, and Re
            // 1000 gives 0.064.
            double frictionFactor = (0.3164 / Math.Pow(reynolds, 0.25));
            if (reynolds < 2000)
            {
                frictionFactor = (64 / reynolds);
            }
            if (reynolds > 100000)
            {
                frictionFactor = (0.184 * Math.Pow(reynolds, -0.2));
            }
            // IMICRO 1 scales the friction factor by COEFTR, the same multiplier
            // ComputeSinglePhaseGasHtc applies to its coefficient.
            if (welveVia.ResultsLANBENOR.IMICRO == 1)
            {
                frictionFactor = (welveVia.ResultsLANBENOR.COEFTR * frictionFactor);
            }
            double velocity = massFlow / (flowArea * welveVia.ResultsLANBENOR.TH_ED_SM);
            // Pressure drop is RDP·f·v²·TH_ED_SM/2 times tubeLength/TDI, then KPR_EV_SH and
            // KPT_EV_SH. Example: f 0.02, v 5, TH_ED_SM 20, tubeLength 19.9 and TDI 0.008 with the
            // other factors at 1 give 5·2487.5 ≈ 12,440.
            pressureDrop = welveVia.ResultsLANBENOR.RDP * frictionFactor * Math.Pow(velocity, 2) * welveVia.ResultsLANBENOR.TH_ED_SM / 2 * tubeLength / welveVia.ResultsLANBENOR.TDI * welveVia.ResultsLANBENOR.KPR_EV_SH * welveVia.ResultsLANBENOR.KPT_EV_SH;
            // Charge is TH_ED_SM times the internal volume flowArea·tubeLength.
            refrigerantCharge = welveVia.ResultsLANBENOR.TH_ED_SM * (Math.PI * Math.Pow(welveVia.ResultsLANBENOR.TDI, 2) / 4) * tubeLength;
        }
    }
}
