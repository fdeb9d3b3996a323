/*
 * Checks that a value, once converted to T, lies within the configured bounds, and builds a
 * localized error text when it does not. Validate first converts the input using the given culture
 * and reports a not-a-number message when that fails. It then tests the bounds through Contains.
 * Only for an out-of-range value are both limits formatted: each is converted from Quality into
 * DisplayQuality and followed by that quality's shortcut, with a bracket or a parenthesis showing
 * whether the limit is included.
 */
using System;
using System.Globalization;
using System.Numerics;
using LorsaRa.Common.Properties;
using LorsaRa.Common.Qualities;

namespace LorsaRa.Common.MVVM.Validation
{
    /// <summary>
    /// Accepts a number between a minimum and a maximum, each included or not. The values are in
    /// <see cref="Quality"/>; the error shows the limits in <see cref="DisplayQuality"/>.
    /// </summary>
    public class RangeValidationRule<T> : IValueValidator
        where T : struct, INumber<T>
    {
        #region Constructors

        public RangeValidationRule(T min, T max, bool isMinInclusive = true, bool isMaxInclusive = true)
            : this(min, max, isMinInclusive, isMaxInclusive, null, null)
        {
        }

        public RangeValidationRule(T min, T max, bool leftInclusive, bool rightInclusive, IQuality quality, IQuality displayQuality)
        {
            Min = min;
            Max = max;
            IsMinInclusive = leftInclusive;
            IsMaxInclusive = rightInclusive;
            Quality = quality;
            // Without a separate display quality, Quality itself is used for display, so the
            // limits are shown without any conversion.
            DisplayQuality = displayQuality ?? quality;
        }

        #endregion

        #region Properties

        public T Min { get; }

        public T Max { get; }

        public bool IsMinInclusive { get; }

        public bool IsMaxInclusive { get; }

        public IQuality Quality { get; }

        public IQuality DisplayQuality { get; }

        #endregion

        #region Methods

        public bool Contains(T value)
        {
            // For example, with Min 0 and Max 10, an exclusive minimum and an inclusive maximum: 0
            // fails, 0.5 and 10 pass, and 10.1 fails.
            bool aboveMin = IsMinInclusive ? value >= Min : value > Min;
            bool belowMax = IsMaxInclusive ? value <= Max : value < Max;
            return aboveMin && belowMax;
        }

        /// <summary>
        /// Null for a number in the range; otherwise the error, also for a value that is no number.
        /// </summary>
        public string Validate(object value, CultureInfo culture)
        {
            culture = culture ?? CultureInfo.CurrentCulture;
            T number;
            try
            {
                // A value already of type T is used as it is. Any other value goes through
                // Convert.ChangeType with the culture, e.g. the string "1,5" under a German
                // culture becomes 1.5 when T is double.
                number = value is T typed ? typed : (T)Convert.ChangeType(value, typeof(T), culture);
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException || ex is ArgumentNullException)
            {
                return Resources.Validation_NotANumber;
            }
            if (Contains(number))
            {
                return null;
            }
            // The format arguments are the minimum, its bracket, the maximum and its bracket; the
            // resource text decides where each appears.
            return string.Format(culture, Resources.Validation_OutOfRangeFormat,
                Format(Min, culture), IsMinInclusive ? "[" : "(",
                Format(Max, culture), IsMaxInclusive ? "]" : ")");
        }

        private string Format(T limit, CultureInfo culture)
        {
            // Limits are turned into double both for unit conversion and for display, so very
            // large integer limits may lose digits.
            double shown = double.CreateChecked(limit);
            // Infinite limits, e.g. double.PositiveInfinity used as an open maximum, skip the unit
            // conversion and are printed with the culture's infinity symbol.
            if (Quality != null && DisplayQuality != null && !double.IsInfinity(shown))
            {
                shown = shown.Convert(Quality, DisplayQuality);
            }
            // G6 keeps six significant digits, e.g. 1234567 is shown as 1.23457E+06.
            string text = shown.ToString("G6", culture);
            return DisplayQuality != null ? text + " " + DisplayQuality.Shortcut : text;
        }

        #endregion
    }
}
