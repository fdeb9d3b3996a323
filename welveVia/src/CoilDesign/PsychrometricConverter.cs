/*
 * Converts values between unit systems (lengths, temperatures, power, pressure, flow, mass and
 * density) and forwards psychrometric and medium-flow calculations to a native library. Almost
 * every member is stateless arithmetic on one double, and many build on others: feet go through
 * inches, the fraction-string variants scale to millimeters and call InchesToFractionString, and
 * the parse variants divide the result of ParseFractionalInchesToMillimeters.
 * InchesToFractionString writes a millimeter length as whole inches plus a binary fraction no
 * finer than 1/32, using the current culture's decimal separator and pieces from StringTable.
 * ParseFractionalInchesToMillimeters reads inch text back and reports failure through an out
 * exception. The disposed flag is the only instance state, so no call order is needed.
 */
namespace CoilDesign
{
	using System;
	using System.Globalization;
	using System.Runtime.InteropServices;
	internal class PsychrometricConverter : IDisposable
	{
	    /// <summary>
	    /// Every native entry point below uses the stdcall convention and takes or returns only
	    /// doubles and an int, so the Ansi charset has no effect on the marshalling. If the library
	    /// or an entry point can't be found, .NET throws when that function is first called, not
	    /// when the class loads.
	    /// </summary>
	    [DllImport("\\DCOI06\\DBasCalc.dll", EntryPoint = "KgDryAirPerSecondFromM3PerHour", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
	    private static extern double KgDryAirPerSecondFromM3PerHour(double m3PerHour, double airTemperature, double airHumidity);
	    private const string CalculationLibrary = "\\DCOI06\\DBasCalc.dll";
	    /// <summary>
	    /// Limits the doubling steps in InchesToFractionString: the loops stop once the step
	    /// reaches 32, so 1/32 inch is the finest fraction it can produce.
	    /// </summary>
	    private const int MaxDenominator = 32;
	    [DllImport("\\DCOI06\\DBasCalc.dll", EntryPoint = "xtphi", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
	    private static extern double Xtphi(double temperature, double relativeHumidity, double pressure);
	    [DllImport("\\DCOI06\\DBasCalc.dll", EntryPoint = "xtv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
	    private static extern double Xtv(double temperature, double specificVolume, double pressure);
	    [DllImport("\\DCOI06\\DBasCalc.dll", EntryPoint = "phitx", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
	    private static extern double Phitx(double temperature, double humidityRatio, double pressure);
	    [DllImport("\\DCOI06\\DBasCalc.dll", EntryPoint = "wbt", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
	    private static extern double Wbt(double temperature, double humidityRatio, double pressure);
	    [DllImport("\\DCOI06\\DBasCalc.dll", EntryPoint = "LitersIntMedPerHourFromKgPerSecond", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
	    private static extern double LitersIntMedPerHourFromKgPerSecond(double kgPerSecond, double mediumTemperature, int mediumType, double concentration);
	    [DllImport("\\DCOI06\\DBasCalc.dll", EntryPoint = "M3AirPerHourFromKgPerSecond", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
	    private static extern double M3AirPerHourFromKgPerSecond(double kgPerSecond, double airTemperature, double airHumidity);
	    [DllImport("\\DCOI06\\DBasCalc.dll", EntryPoint = "pressure", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
	    private static extern double Pressure(double elevation, double temperature);
	    [DllImport("\\DCOI06\\DBasCalc.dll", EntryPoint = "dsa", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
	    private static extern double Dsa(double temperature, double humidityRatio, double pressure);
	    /// <summary>
	    /// Set by Dispose2; nothing else in the class reads it.
	    /// </summary>
	    private bool disposed;
	    internal PsychrometricConverter()
	    {
	    }

	    /// <summary>
	    /// Standard dispose pattern: explicit disposal runs the shared cleanup with true and then
	    /// stops the finalizer from running it again.
	    /// </summary>
	    public void Dispose()
	    {
	        this.Dispose2(true);
	        GC.SuppressFinalize(this);
	    }

	    /// <summary>
	    /// Runs only if Dispose was never called, and passes false so that the shared cleanup knows
	    /// it is running on the finalizer thread.
	    /// </summary>
	    ~PsychrometricConverter()
	    {
	        this.Dispose2(false);
	    }

	    /// <summary>
	    /// Chooses the separator that InchesToFractionString splits on: the number separator when
	    /// user overrides are on, otherwise the currency separator. It has to match what
	    /// double.ToString produces in the current culture, or the fraction split finds no parts.
	    /// </summary>
	    private string GetDecimalSeparator()
	    {
	        CultureInfo culture = CultureInfo.CurrentCulture;
	        if (culture.UseUserOverride)
	        {
	            return culture.NumberFormat.NumberDecimalSeparator;
	        }
	        return culture.NumberFormat.CurrencyDecimalSeparator;
	    }

	    internal double MillimetersToMeters(double millimeters)
	    {
	        double value = millimeters;
	        return value / 1000;
	    }

	    internal double MillimetersToInches(double millimeters)
	    {
	        double value = millimeters;
	        return value / 25.4;
	    }

	    /// <summary>
	    /// Despite the parameter name, the input is in millimeters and is divided by 25.4 first.
	    /// The fractional inches are approximated from below and from above by adding or removing
	    /// halves, quarters and so on down to 1/32. The closer bound is kept, reduced, and appended
	    /// to the integer text. Example: 7.62 mm is 0.3 in; the lower bound is 9/32, the upper is
	    /// 5/16, and 5/16 wins because it is 0.0125 away against 0.01875.
	    /// </summary>
	    internal string InchesToFractionString(double length)
	    {
	        int upperNumerator;
	        int upperDenominator;
	        int numerator;
	        int denominator;
	        length /= 25.4;
	        // The integer and fractional parts are taken from the culture-formatted text rather
	        // than computed, so parts[0] keeps any minus sign and all its digits exactly as
	        // printed.
	        string lengthText = length.ToString();
	        string separator = this.GetDecimalSeparator();
	        string[] parts = lengthText.Split(separator.ToCharArray());
	        double fraction = 0;
	        if (parts.Length > 1)
	        {
	            fraction = Convert.ToDouble(StringTable.GetString(1482) + separator + parts[1]);
	        }
	        // With no fractional digits (for example 25.4 mm, which is exactly 1 in), only the
	        // whole part and a table suffix are returned, and the loops are skipped. This also
	        // keeps the sign division below from dividing by zero.
	        if (fraction == 0)
	        {
	            return parts[0] + StringTable.GetString(3503);
	        }
	        double remainder = fraction;
	        // Abs(x)/x gives +1 or -1. It is only reached with a nonzero fraction, and it
	        // reapplies the sign after the loops have worked on the magnitude.
	        int sign = Convert.ToInt32(Math.Abs(remainder) / remainder);
	        int lowerNumerator = Convert.ToInt32(Math.Floor(Math.Abs(remainder)));
	        int lowerDenominator = 1;
	        int unitNumerator = 1;
	        int step = 1;
	        // The lower bound starts at floor(|fraction|)/1, which is 0/1 for any fraction below
	        // 1, and remainder holds what it still lacks.
	        remainder = Math.Abs(remainder) - (Convert.ToDouble(lowerNumerator) / Convert.ToDouble(lowerDenominator));
	        // The step takes the values 2, 4, 8, 16 and 32. The loop ends early once the remainder
	        // is exactly zero.
	        while (remainder > 0 && step < MaxDenominator)
	        {
	            step = Convert.ToInt32(Convert.ToDecimal(step) * 2);
	            double lowerStep = Convert.ToDouble(unitNumerator) / Convert.ToDouble(step);
	            if (remainder >= lowerStep)
	            {
	                // This adds 1/step to num/den as (num*step + den)/(den*step). The denominator
	                // is the product of the steps accepted so far, not the current step. For 0.75:
	                // after step 2 the bound is 1/2; after step 4 it is (1*4+2)/(2*4) = 6/8, and
	                // the remainder is 0.
	                lowerNumerator = Convert.ToInt32(Convert.ToDecimal(lowerNumerator) * Convert.ToDecimal(step) + Convert.ToDecimal(unitNumerator) * Convert.ToDecimal(lowerDenominator));
	                lowerDenominator = Convert.ToInt32(Convert.ToDecimal(lowerDenominator) * Convert.ToDecimal(step));
	                remainder -= lowerStep;
	            }
	        }
	        // The same walk is repeated from above: the bound starts at ceil(|fraction|) and
	        // subtracts 1/step while it stays at or above the fraction. For 0.3 it goes 1/1, 1/2,
	        // 6/16 and then 80/256, which is 0.3125.
	        remainder = fraction;
	        sign = Convert.ToInt32(Math.Abs(remainder) / remainder);
	        upperNumerator = Convert.ToInt32(Math.Ceiling(Math.Abs(remainder)));
	        upperDenominator = 1;
	        unitNumerator = 1;
	        step = 1;
	        remainder = Math.Abs(remainder) - (Convert.ToDouble(upperNumerator) / Convert.ToDouble(upperDenominator));
	        while (remainder < 0 && step < MaxDenominator)
	        {
	            step = Convert.ToInt32(Convert.ToDecimal(step) * 2);
	            double upperStep = Convert.ToDouble(unitNumerator) / Convert.ToDouble(step);
	            if (remainder <= -upperStep)
	            {
	                // This subtracts 1/step as (num*step - den)/(den*step). The upper bound never
	                // drops below the fraction, so its numerator stays nonzero.
	                upperNumerator = Convert.ToInt32(Convert.ToDecimal(upperNumerator) * Convert.ToDecimal(step) - Convert.ToDecimal(unitNumerator) * Convert.ToDecimal(upperDenominator));
	                upperDenominator = Convert.ToInt32(Convert.ToDecimal(upperDenominator) * Convert.ToDecimal(step));
	                remainder += upperStep;
	            }
	        }
	        // The lower bound is chosen only when it is strictly closer, so an exact tie goes to
	        // the upper bound.
	        if (Math.Abs(Convert.ToDouble(fraction - Convert.ToDouble(Convert.ToDouble(lowerNumerator) / Convert.ToDouble(lowerDenominator) * Convert.ToDouble(sign)))) < Math.Abs(Convert.ToDouble(fraction - Convert.ToDouble(Convert.ToDouble(upperNumerator) / Convert.ToDouble(upperDenominator) * Convert.ToDouble(sign)))))
	        {
	            numerator = lowerNumerator * sign;
	            denominator = lowerDenominator;
	            // A lower bound of zero (for example a fraction below 1/64) would make the halving
	            // loop run forever, because zero is always even. It is returned as a whole number
	            // instead.
	            if (numerator == 0)
	            {
	                return parts[0] + StringTable.GetString(3503);
	            }
	            // Divides numerator and denominator by 2 while the numerator is even. Every
	            // denominator is a power of two, so the result is fully reduced: 80/256 becomes
	            // 40/128, then 20/64, 10/32 and finally 5/16.
	            while (Convert.ToDouble(numerator) / 2 == Convert.ToDouble(Math.Ceiling(Convert.ToDouble(numerator) / 2)))
	            {
	                numerator /= 2;
	                denominator /= 2;
	            }
	            return parts[0] + StringTable.GetString(3506) + numerator.ToString() + StringTable.GetString(3511) + denominator.ToString();
	        }
	        // The upper numerator is at least 1 in magnitude, so this halving loop needs no zero
	        // check.
	        numerator = upperNumerator * sign;
	        denominator = upperDenominator;
	        while (Convert.ToDouble(numerator) / 2 == Convert.ToDouble(Math.Ceiling(Convert.ToDouble(numerator) / 2)))
	        {
	            numerator /= 2;
	            denominator /= 2;
	        }
	        return parts[0] + StringTable.GetString(3506) + numerator.ToString() + StringTable.GetString(3511) + denominator.ToString();
	    }

	    /// <summary>
	    /// 0.0833333333333333 is 1/12, so 304.8 mm becomes 12 in and then approximately 1 ft. The
	    /// constant is truncated, so the result is slightly under an exact foot.
	    /// </summary>
	    internal double MillimetersToFeet(double millimeters)
	    {
	        double value = millimeters;
	        return this.MillimetersToInches(value) * 0.0833333333333333;
	    }

	    internal double CentimetersToMeters(double centimeters)
	    {
	        double value = centimeters;
	        return value / 100;
	    }

	    internal double CentimetersToInches(double centimeters)
	    {
	        double value = centimeters;
	        return value / 2.54;
	    }

	    /// <summary>
	    /// Multiplies by 10 to reach millimeters, which is the unit InchesToFractionString expects.
	    /// </summary>
	    internal string CentimetersToFractionString(double centimeters)
	    {
	        double value = centimeters;
	        return this.InchesToFractionString(value * 10);
	    }

	    internal double CentimetersToFeet(double centimeters)
	    {
	        double value = centimeters;
	        return this.CentimetersToInches(value) * 0.0833333333333333;
	    }

	    internal double MillimetersToCentimeters(double millimeters)
	    {
	        double value = millimeters;
	        return value / 10;
	    }

	    /// <summary>
	    /// Dividing by 0.254 counts hundredths of an inch: 25.4 mm gives 100.
	    /// </summary>
	    internal double MillimetersToCentiInches(double millimeters)
	    {
	        double value = millimeters;
	        return value / 0.254;
	    }

	    internal string MillimetersToFractionString(double millimeters)
	    {
	        double value = millimeters;
	        return this.InchesToFractionString(value);
	    }

	    /// <summary>
	    /// Applies the 1/12 factor to the hundredths-of-an-inch count, so 25.4 mm gives about 8.33.
	    /// </summary>
	    internal double MillimetersToFeetByCentiInches(double millimeters)
	    {
	        double value = millimeters;
	        return this.MillimetersToCentiInches(value) * 0.0833333333333333;
	    }

	    internal double MetersToMillimeters(double meters)
	    {
	        double value = meters;
	        return value * 1000;
	    }

	    internal double MetersToCentimeters(double meters)
	    {
	        double value = meters;
	        return value * 100;
	    }

	    internal double CentimetersToMillimeters(double centimeters)
	    {
	        double value = centimeters;
	        return value * 10;
	    }

	    internal double MetersToInches(double meters)
	    {
	        double value = meters;
	        return value / 0.0254;
	    }

	    /// <summary>
	    /// Multiplies by 1000 to reach millimeters before formatting, so 0.0254 m is formatted as 1
	    /// in.
	    /// </summary>
	    internal string MetersToFractionString(double meters)
	    {
	        double value = meters;
	        return this.InchesToFractionString(value * 1000);
	    }

	    internal double MetersToFeet(double meters)
	    {
	        double value = meters;
	        return this.MetersToInches(value) * 0.0833333333333333;
	    }

	    /// <summary>
	    /// Reads inch text that may carry a fraction and returns millimeters. Any exception (null
	    /// text, empty parts, bad digits, an index past the end) is caught: error receives it and
	    /// the result is 0. Callers must test error, because 0 is also a valid length. On success
	    /// error is null.
	    /// </summary>
	    internal double ParseFractionalInchesToMillimeters(string text, out Exception error)
	    {
	        double result;
	        try
	        {
	            error = null;
	            string separator = StringTable.GetString(3503);
	            string[] parts = text.Split(separator.ToCharArray());
	            // Text whose first segment has no fraction mark is read as a whole number,
	            // optionally followed by a numerator/denominator segment. A fraction mark in the
	            // first segment switches to the other layout.
	            if (!parts[0].Contains(StringTable.GetString(3511)))
	            {
	                double inches = Convert.ToDouble(parts[0]);
	                if (parts.Length > 1)
	                {
	                    separator = StringTable.GetString(3511);
	                    string[] fractionParts = parts[1].Split(separator.ToCharArray());
	                    if (fractionParts.Length > 1)
	                    {
	                        // A fraction segment without both numerator and denominator is
	                        // ignored, so the value keeps only its whole inches.
	                        inches += Convert.ToDouble(fractionParts[0]) / Convert.ToDouble(fractionParts[1]);
	                    }
	                }
	                inches *= 25.4;
	                result = inches;
	            }
	            else
	            {
	                // In this layout the whole part ends at a different table separator, and the
	                // fraction is read from the rest of the original text.
	                separator = StringTable.GetString(2827);
	                string[] wholeParts = text.Split(separator.ToCharArray());
	                double wholeInches = Convert.ToDouble(wholeParts[0]);
	                if (wholeParts.Length > 1)
	                {
	                    separator = StringTable.GetString(3511);
	                    string[] fractionParts = text.Substring(wholeParts[0].Length).Split(separator.ToCharArray());
	                    if (fractionParts.Length > 1)
	                    {
	                        // The last character of the denominator text is dropped before
	                        // parsing, so exactly one trailing character is expected after the
	                        // digits.
	                        wholeInches += Convert.ToDouble(fractionParts[0]) / Convert.ToDouble(fractionParts[1].Substring(0, fractionParts[1].Length - 1));
	                    }
	                }
	                wholeInches *= 25.4;
	                result = wholeInches;
	            }
	        }
	        catch (Exception ex)
	        {
	            error = ex;
	            result = 0;
	        }
	        return result;
	    }

	    /// <summary>
	    /// The three parse variants share the error output of the millimeter parse. A failed parse
	    /// therefore also returns 0 here.
	    /// </summary>
	    internal double ParseFractionalInchesToCentimeters(string text, out Exception error)
	    {
	        double millimeters = this.ParseFractionalInchesToMillimeters(text, out error);
	        return millimeters / 10;
	    }

	    internal double ParseFractionalInchesToDecimeters(string text, out Exception error)
	    {
	        double millimeters = this.ParseFractionalInchesToMillimeters(text, out error);
	        return millimeters / 100;
	    }

	    internal double ParseFractionalInchesToMeters(string text, out Exception error)
	    {
	        double millimeters = this.ParseFractionalInchesToMillimeters(text, out error);
	        return millimeters / 1000;
	    }

	    internal double InchesToMillimeters(double inches)
	    {
	        double value = inches;
	        return value * 25.4;
	    }

	    internal double InchesToCentimeters(double inches)
	    {
	        double value = inches;
	        return value * 2.54;
	    }

	    internal double InchesToDecimeters(double inches)
	    {
	        double value = inches;
	        return value * 0.254;
	    }

	    internal double InchesToMeters(double inches)
	    {
	        double value = inches;
	        return value * 0.0254;
	    }

	    /// <summary>
	    /// Divides by 1/12 (multiplies by about 12) and then by inch size: 1 ft gives 304.8 mm. The
	    /// Centimeters, Decimeters and Meters variants differ only in the final factor.
	    /// </summary>
	    internal double FeetToMillimeters(double feet)
	    {
	        double value = feet;
	        return value / 0.0833333333333333 * 25.4;
	    }

	    internal double FeetToCentimeters(double feet)
	    {
	        double value = feet;
	        return value / 0.0833333333333333 * 2.54;
	    }

	    internal double FeetToDecimeters(double feet)
	    {
	        double value = feet;
	        return value / 0.0833333333333333 * 0.254;
	    }

	    internal double FeetToMeters(double feet)
	    {
	        double value = feet;
	        return value / 0.0833333333333333 * 0.0254;
	    }

	    internal double KelvinToCelsius(double kelvin)
	    {
	        double value = kelvin;
	        return value - 273.15;
	    }

	    /// <summary>
	    /// 273.15 K gives 491.67 - 459.67 = 32.
	    /// </summary>
	    internal double KelvinToFahrenheit(double kelvin)
	    {
	        double value = kelvin;
	        return value * 9 / 5 - 459.67;
	    }

	    internal double KelvinToRankine(double kelvin)
	    {
	        double value = kelvin;
	        return value * 9 / 5;
	    }

	    /// <summary>
	    /// This family of scales maps freezing to 150 and boiling to 0. For this member, 273.15 K
	    /// gives 100*3/2 = 150, and 373.15 K gives 0. The Celsius, Fahrenheit and Rankine variants
	    /// agree: 0 °C, 32 °F and 491.67 °R each give 150.
	    /// </summary>
	    internal double KelvinBelowBoilingScaled(double kelvin)
	    {
	        return (373.15 - kelvin) * 3 / 2;
	    }

	    /// <summary>
	    /// This family maps freezing to 0 and boiling to 33. For this member, 373.15 K gives
	    /// 100*33/100 = 33. The Fahrenheit and Rankine forms use 11/60 of the 180-degree span, so
	    /// 212 °F also gives 33.
	    /// </summary>
	    internal double KelvinScaledThirtyThreeHundredths(double kelvin)
	    {
	        double value = kelvin;
	        return (value - 273.15) * 33 / 100;
	    }

	    /// <summary>
	    /// This family maps boiling to 80. For this member, 373.15 K gives 80. The Fahrenheit form
	    /// uses 4/9, so 212 °F gives 180*4/9 = 80.
	    /// </summary>
	    internal double KelvinScaledFourFifths(double kelvin)
	    {
	        double value = kelvin;
	        return (value - 273.15) * 4 / 5;
	    }

	    /// <summary>
	    /// This family maps freezing to 7.5 and boiling to 60. For this member, 273.15 K gives 7.5
	    /// and 373.15 K gives 52.5 + 7.5 = 60. The Fahrenheit form uses 7/24 of 180, which is again
	    /// 52.5.
	    /// </summary>
	    internal double KelvinScaledTwentyOneFortieths(double kelvin)
	    {
	        double value = kelvin;
	        return (value - 273.15) * 21 / 40 + 7.5;
	    }

	    internal double CelsiusToFahrenheit(double celsius)
	    {
	        double value = celsius;
	        return value * 9 / 5 + 32;
	    }

	    internal double CelsiusToKelvin(double celsius)
	    {
	        return celsius + 273.15;
	    }

	    internal double CelsiusToRankine(double celsius)
	    {
	        double value = celsius;
	        return (value + 273.15) * 9 / 5;
	    }

	    /// <summary>
	    /// 0 °C gives 150 and 100 °C gives 0, which matches the Kelvin variant above.
	    /// </summary>
	    internal double CelsiusBelowBoilingScaled(double celsius)
	    {
	        double value = celsius;
	        return (100 - value) * 3 / 2;
	    }

	    internal double CelsiusScaledThirtyThreeHundredths(double celsius)
	    {
	        double value = celsius;
	        return value * 33 / 100;
	    }

	    internal double CelsiusFourFifths(double celsius)
	    {
	        double value = celsius;
	        return value * 4 / 5;
	    }

	    internal double CelsiusScaledTwentyOneFortieths(double celsius)
	    {
	        double value = celsius;
	        return value * 21 / 40 + 7.5;
	    }

	    internal double FahrenheitToCelsius(double fahrenheit)
	    {
	        double value = fahrenheit;
	        return (value - 32) * 5 / 9;
	    }

	    internal double FahrenheitToKelvin(double fahrenheit)
	    {
	        double value = fahrenheit;
	        return (value + 459.67) * 5 / 9;
	    }

	    internal double FahrenheitToRankine(double fahrenheit)
	    {
	        return fahrenheit + 459.67;
	    }

	    internal double FahrenheitBelowBoilingScaled(double fahrenheit)
	    {
	        double value = fahrenheit;
	        return (212 - value) * 5 / 6;
	    }

	    internal double FahrenheitScaledElevenSixtieths(double fahrenheit)
	    {
	        double value = fahrenheit;
	        return (value - 32) * 11 / 60;
	    }

	    internal double FahrenheitScaledFourNinths(double fahrenheit)
	    {
	        double value = fahrenheit;
	        return (value - 32) * 4 / 9;
	    }

	    internal double FahrenheitScaledSevenTwentyFourths(double fahrenheit)
	    {
	        double value = fahrenheit;
	        return (value - 32) * 7 / 24 + 7.5;
	    }

	    internal double RankineToCelsius(double rankine)
	    {
	        double value = rankine;
	        return (value - 491.67) * 5 / 9;
	    }

	    internal double RankineToFahrenheit(double rankine)
	    {
	        return rankine - 459.67;
	    }

	    internal double RankineToKelvin(double rankine)
	    {
	        double value = rankine;
	        return value * 5 / 9;
	    }

	    internal double RankineBelowBoilingScaled(double rankine)
	    {
	        double value = rankine;
	        return (671.67 - value) * 5 / 6;
	    }

	    internal double RankineScaledElevenSixtieths(double rankine)
	    {
	        double value = rankine;
	        return (value - 491.67) * 11 / 60;
	    }

	    internal double RankineScaledFourNinths(double rankine)
	    {
	        double value = rankine;
	        return (value - 491.67) * 4 / 9;
	    }

	    internal double RankineScaledSevenTwentyFourths(double rankine)
	    {
	        double value = rankine;
	        return (value - 491.67) * 7 / 24 + 7.5;
	    }

	    /// <summary>
	    /// These members invert the 150-at-freezing scale. For this member, 150 gives 100 - 100 = 0
	    /// and 0 gives 100. The next three give 32, 273.15 and 491.67 for an input of 150.
	    /// </summary>
	    internal double HundredMinusTwoThirds(double degrees)
	    {
	        double value = degrees;
	        return 100 - value * 2 / 3;
	    }

	    internal double BoilingMinusSixFifths(double degrees)
	    {
	        double value = degrees;
	        return 212 - value * 6 / 5;
	    }

	    internal double BoilingKelvinMinusTwoThirds(double degrees)
	    {
	        double value = degrees;
	        return 373.15 - value * 2 / 3;
	    }

	    /// <summary>
	    /// Maps the 150-at-freezing scale straight onto the 33-at-boiling scale: 150 gives 33 - 33
	    /// = 0, and 0 gives 33. ThirtyThreeMinusScaledFiftyElevenths undoes it, turning 0 back into
	    /// 150.
	    /// </summary>
	    internal double ThirtyThreeMinusElevenFiftieths(double degrees)
	    {
	        double value = degrees;
	        return 33 - value * 11 / 50;
	    }

	    internal double RankineBoilingMinusSixFifths(double degrees)
	    {
	        double value = degrees;
	        return 671.67 - value * 6 / 5;
	    }

	    /// <summary>
	    /// Same pattern toward the 80-at-boiling scale: 150 gives 0 and 0 gives 80.
	    /// EightyMinusScaledFifteenEighths is its inverse.
	    /// </summary>
	    internal double EightyMinusEightFifteenths(double degrees)
	    {
	        double value = degrees;
	        return 80 - value * 8 / 15;
	    }

	    /// <summary>
	    /// Toward the 60-at-boiling scale: 150 gives 60 - 52.5 = 7.5, and 0 gives 60.
	    /// ScaledTwentyOneSevensSixtyMinus turns 7.5 back into 150.
	    /// </summary>
	    internal double SixtyMinusSevenTwentieths(double degrees)
	    {
	        double value = degrees;
	        return 60 - value * 7 / 20;
	    }

	    /// <summary>
	    /// These members invert the 33-at-boiling scale. For this member, 33 gives 100; the
	    /// following members give 212, 373.15 and 671.67 for the same input.
	    /// </summary>
	    internal double ScaledHundredOverThirtyThree(double degrees)
	    {
	        double value = degrees;
	        return value * 100 / 33;
	    }

	    internal double ScaledSixtyElevenPlusThirtyTwo(double degrees)
	    {
	        double value = degrees;
	        return value * 60 / 11 + 32;
	    }

	    internal double ScaledHundredOverThirtyThreeKelvin(double degrees)
	    {
	        double value = degrees;
	        return value * 100 / 33 + 273.15;
	    }

	    internal double ScaledSixtyElevenRankine(double degrees)
	    {
	        double value = degrees;
	        return value * 60 / 11 + 491.67;
	    }

	    internal double ThirtyThreeMinusScaledFiftyElevenths(double degrees)
	    {
	        double value = degrees;
	        return (33 - value) * 50 / 11;
	    }

	    /// <summary>
	    /// Cross-scale links: 33 here gives 80, and ScaledThirtyFiveTwentyTwosPlusSevenHalf turns
	    /// 33 into 52.5 + 7.5 = 60.
	    /// </summary>
	    internal double ScaledEightyThirtyThirds(double degrees)
	    {
	        double value = degrees;
	        return value * 80 / 33;
	    }

	    internal double ScaledThirtyFiveTwentyTwosPlusSevenHalf(double degrees)
	    {
	        double value = degrees;
	        return value * 35 / 22 + 7.5;
	    }

	    /// <summary>
	    /// These members invert the 80-at-boiling scale: 80 gives 100, 212, 373.15 and 671.67
	    /// across the four members.
	    /// </summary>
	    internal double ScaledFiveFourths(double degrees)
	    {
	        double value = degrees;
	        return value * 5 / 4;
	    }

	    internal double ScaledNineFourthsPlusThirtyTwo(double degrees)
	    {
	        double value = degrees;
	        return value * 9 / 4 + 32;
	    }

	    internal double ScaledFiveFourthsKelvin(double degrees)
	    {
	        double value = degrees;
	        return value * 5 / 4 + 273.15;
	    }

	    internal double ScaledNineFourthsRankine(double degrees)
	    {
	        double value = degrees;
	        return value * 9 / 4 + 491.67;
	    }

	    internal double EightyMinusScaledFifteenEighths(double degrees)
	    {
	        double value = degrees;
	        return (80 - value) * 15 / 8;
	    }

	    /// <summary>
	    /// 80 gives 33 here. ScaledTwentyOneThirtySeconds turns 80 into 52.5 + 7.5 = 60.
	    /// </summary>
	    internal double ScaledThirtyThreeEightieths(double degrees)
	    {
	        double value = degrees;
	        return value * 33 / 80;
	    }

	    internal double ScaledTwentyOneThirtySeconds(double degrees)
	    {
	        double value = degrees;
	        return value * 21 / 32 + 7.5;
	    }

	    /// <summary>
	    /// These members invert the 60-at-boiling scale. The 7.5 offset is removed first, so 60
	    /// gives 52.5*40/21 = 100, and 7.5 gives 0.
	    /// </summary>
	    internal double ScaledFortyTwentyOnesMinusSevenHalf(double degrees)
	    {
	        double value = degrees;
	        return (value - 7.5) * 40 / 21;
	    }

	    internal double ScaledTwentyFourSevensPlusThirtyTwo(double degrees)
	    {
	        double value = degrees;
	        return (value - 7.5) * 24 / 7 + 32;
	    }

	    internal double ScaledFortyTwentyOnesKelvin(double degrees)
	    {
	        double value = degrees;
	        return (value - 7.5) * 40 / 21 + 273.15;
	    }

	    internal double ScaledTwentyFourSevensRankine(double degrees)
	    {
	        double value = degrees;
	        return (value - 7.5) * 24 / 7 + 491.67;
	    }

	    internal double ScaledTwentyOneSevensSixtyMinus(double degrees)
	    {
	        double value = degrees;
	        return (60 - value) * 20 / 7;
	    }

	    /// <summary>
	    /// 60 gives 52.5*22/35 = 33 here, and ScaledThirtyTwoTwentyOnes turns 60 into 52.5*32/21 =
	    /// 80.
	    /// </summary>
	    internal double ScaledTwentyTwoThirtyFifths(double degrees)
	    {
	        double value = degrees;
	        return (value - 7.5) * 22 / 35;
	    }

	    internal double ScaledThirtyTwoTwentyOnes(double degrees)
	    {
	        double value = degrees;
	        return (value - 7.5) * 32 / 21;
	    }

	    /// <summary>
	    /// Pairs of inverses: ScaledHorsepowerFromKilowatts and ScaledHorsepowerUnscaled undo each
	    /// other, and this member and ScaledHorsepowerToKilowatts do the same with an extra factor
	    /// of 1000.
	    /// </summary>
	    internal double ScaledKilowattHorsepowerInverse(double amount)
	    {
	        double value = amount;
	        return value * 1000 / 0.73549875;
	    }

	    internal double ScaledHorsepowerFromKilowatts(double amount)
	    {
	        double value = amount;
	        return value / 0.73549875;
	    }

	    internal double ScaledHorsepowerToKilowatts(double amount)
	    {
	        double value = amount;
	        return value * 0.73549875 / 1000;
	    }

	    internal double ScaledHorsepowerUnscaled(double amount)
	    {
	        double value = amount;
	        return value * 0.73549875;
	    }

	    internal double ScaledOverEightThirtyThree(double amount)
	    {
	        double value = amount;
	        return value / 833.3333333333334;
	    }

	    internal double ScaledOverThreeThousandFourteen(double amount)
	    {
	        double value = amount;
	        return value / 3415.1792422673;
	    }

	    /// <summary>
	    /// Ideal-gas density p/(R*T) at 101325 Pa with 287.058 J/(kg*K). An input of 0 yields
	    /// positive infinity, and a negative input gives a negative density. The next member
	    /// computes the same thing.
	    /// </summary>
	    internal double AirDensityFromKelvin(double kelvin)
	    {
	        return 101325 / (287.058 * kelvin);
	    }

	    internal double AirDensityFromTemperatureKelvin(double temperatureKelvin)
	    {
	        return 101325 / (287.058 * temperatureKelvin);
	    }

	    /// <summary>
	    /// 20 °C gives 101325/(287.058*293.15), which is about 1.204 kg/m3.
	    /// </summary>
	    internal double AirDensityFromCelsius(double celsius)
	    {
	        return 101325 / (287.058 * (celsius + 273.15));
	    }

	    /// <summary>
	    /// Inverse of AirDensityFromCelsius: a density of about 1.204 gives back about 20 °C.
	    /// </summary>
	    internal double CelsiusFromAirDensity(double density)
	    {
	        return 101325 / (287.058 * density) - 273.15;
	    }

	    /// <summary>
	    /// Multiplies the volume by the density at the given temperature. VolumeFromMassAndKelvin
	    /// divides by it instead, so the two undo each other at the same temperature.
	    /// </summary>
	    internal double MassFromVolumeAndKelvin(double volume, double kelvin)
	    {
	        double value = volume;
	        return value * this.AirDensityFromKelvin(kelvin);
	    }

	    internal double VolumeFromMassAndKelvin(double mass, double kelvin)
	    {
	        double value = mass;
	        return value / this.AirDensityFromKelvin(kelvin);
	    }

	    /// <summary>
	    /// Volume per unit time. A zero duration gives infinity or NaN rather than an exception,
	    /// because this is double division.
	    /// </summary>
	    internal double FlowFromMassAndKelvin(double mass, double kelvin, double duration)
	    {
	        return this.VolumeFromMassAndKelvin(mass, kelvin) / duration;
	    }

	    internal double MassFromVolumeAndCelsius(double volume, double celsius)
	    {
	        double value = volume;
	        return value * this.AirDensityFromCelsius(celsius);
	    }

	    internal double VolumeFromMassAndCelsius(double mass, double celsius)
	    {
	        double value = mass;
	        return value / this.AirDensityFromCelsius(celsius);
	    }

	    internal double FlowFromMassAndCelsius(double mass, double celsius, double duration)
	    {
	        return this.VolumeFromMassAndCelsius(mass, celsius) / duration;
	    }

	    internal double PerSecondToPerHour(double amount)
	    {
	        double value = amount;
	        return value * 3600;
	    }

	    internal double PerSecondToPerMinute(double amount)
	    {
	        double value = amount;
	        return value * 60;
	    }

	    internal double CubicFeetToCubicMeters(double amount)
	    {
	        double value = amount;
	        return value / 35.314662471;
	    }

	    internal double KilopascalsToMmWater(double amount)
	    {
	        double value = amount;
	        return value * 101.9406;
	    }

	    internal double ScaledOnePointSixNineOneOneOne(double amount)
	    {
	        double value = amount;
	        return value * 1.699011;
	    }

	    internal double PerHourToPerSecond(double amount)
	    {
	        double value = amount;
	        return value / 3600;
	    }

	    internal double PerMinuteToPerSecond(double amount)
	    {
	        double value = amount;
	        return value / 60;
	    }

	    internal double KilogramsFromPounds(double amount)
	    {
	        double value = amount;
	        return value / 2.20462262;
	    }

	    internal double ScaledOneThirtyTwoPointTwoSeven(double amount)
	    {
	        double value = amount;
	        return value / 132.27735731;
	    }

	    internal double ScaledSevenNineThreeSix(double amount)
	    {
	        double value = amount;
	        return value / 7936.64143865531;
	    }

	    internal double PoundsPerCubicFootToKgPerCubicMeter(double amount)
	    {
	        double value = amount;
	        return value * 16.018463;
	    }

	    internal double FeetToMetersDirect(double amount)
	    {
	        double value = amount;
	        return value * 0.3048;
	    }

	    internal double KilometersToMeters(double amount)
	    {
	        double value = amount;
	        return value * 1000;
	    }

	    internal double GramsToKilograms(double amount)
	    {
	        double value = amount;
	        return value / 1000;
	    }

	    /// <summary>
	    /// Same arithmetic as PerSecondToPerHour.
	    /// </summary>
	    internal double ScaledByThousandSixHundred(double amount)
	    {
	        double value = amount;
	        return value * 3600;
	    }

	    internal double MetersPerSecondToKilometersPerHour(double amount)
	    {
	        double value = amount;
	        return value * 3.6;
	    }

	    internal double ScaledBy227Point1247(double amount)
	    {
	        double value = amount;
	        return value * 227.1247;
	    }

	    internal double ScaledBy1699Point01(double amount)
	    {
	        double value = amount;
	        return value * 1699.01079552;
	    }

	    internal double ScaledBy101940Point6(double amount)
	    {
	        double value = amount;
	        return value * 101940.6477312;
	    }

	    /// <summary>
	    /// 1 psi gives about 6.895 kPa.
	    /// </summary>
	    internal double PsiToKilopascals(double amount)
	    {
	        double value = amount;
	        return value / 0.1450377380072;
	    }

	    internal double WaterColumnMetersFromKilopascals(double amount)
	    {
	        double value = amount;
	        return value / 0.101936799184;
	    }

	    internal double InchesOfWaterFromKilopascals(double amount)
	    {
	        double value = amount;
	        return value / 0.334562292153;
	    }

	    internal double ScaledSixteenths(double amount)
	    {
	        double value = amount;
	        return value / 16;
	    }

	    internal double LitersToCubicMeters(double amount)
	    {
	        double value = amount;
	        return value / 1000;
	    }

	    internal double CubicMetersToLiters(double amount)
	    {
	        double value = amount;
	        return value * 1000;
	    }

	    /// <summary>
	    /// Each Calculate method forwards its arguments unchanged to the matching native function
	    /// and returns its result. Units and validation are whatever the library applies.
	    /// </summary>
	    internal double CalculateKgDryAirPerSecond(double m3PerHour, double airTemperature, double airHumidity)
	    {
	        return KgDryAirPerSecondFromM3PerHour(m3PerHour, airTemperature, airHumidity);
	    }

	    internal double CalculateXtphi(double temperature, double relativeHumidity, double pressure)
	    {
	        return Xtphi(temperature, relativeHumidity, pressure);
	    }

	    internal double CalculateXtv(double temperature, double specificVolume, double pressure)
	    {
	        return Xtv(temperature, specificVolume, pressure);
	    }

	    internal double CalculatePhitx(double temperature, double humidityRatio, double pressure)
	    {
	        return Phitx(temperature, humidityRatio, pressure);
	    }

	    internal double CalculateWbt(double temperature, double humidityRatio, double pressure)
	    {
	        return Wbt(temperature, humidityRatio, pressure);
	    }

	    /// <summary>
	    /// mediumType is passed as an int selector that the native function interprets. This class
	    /// defines no values for it.
	    /// </summary>
	    internal double CalculateLitersIntMedPerHour(double kgPerSecond, double mediumTemperature, int mediumType, double concentration)
	    {
	        return LitersIntMedPerHourFromKgPerSecond(kgPerSecond, mediumTemperature, mediumType, concentration);
	    }

	    internal double CalculateM3AirPerHour(double kgPerSecond, double airTemperature, double airHumidity)
	    {
	        return M3AirPerHourFromKgPerSecond(kgPerSecond, airTemperature, airHumidity);
	    }

	    internal double CalculatePressure(double elevation, double temperature)
	    {
	        return Pressure(elevation, temperature);
	    }

	    internal double CalculateDsa(double temperature, double humidityRatio, double pressure)
	    {
	        return Dsa(temperature, humidityRatio, pressure);
	    }

	    /// <summary>
	    /// Only records disposal, and only the first call changes the flag. No native handle is
	    /// held, because the imported functions are static.
	    /// </summary>
	    protected virtual void Dispose2(bool disposing)
	    {
	        if (!this.disposed)
	        {
	            this.disposed = true;
	        }
	    }
	}
}
