using System.Globalization;
using System.Numerics;
using System.Windows.Controls;
using System.Windows.Data;
using LorsaRa.Common.Qualities;

namespace LorsaRa.Common.WPF
{
    /// <summary>
    /// Accepts a number between a minimum and a maximum in an editor binding; the check itself is
    /// <see cref="MVVM.Validation.RangeValidationRule{T}"/>.
    /// </summary>
    public class RangeValidationRule<T> : ValidationRule
        where T : struct, INumber<T>
    {
        private readonly MVVM.Validation.RangeValidationRule<T> _rule;

        public RangeValidationRule(T min, T max, bool isMinInclusive = true, bool isMaxInclusive = true, IQuality quality = null, IQuality displayQuality = null)
        {
            _rule = new MVVM.Validation.RangeValidationRule<T>(min, max, isMinInclusive, isMaxInclusive, quality, displayQuality);
        }

        /// <summary>
        /// Converts the typed value before it is checked; a result of <see cref="Binding.DoNothing"/>
        /// is not a number.
        /// </summary>
        public IValueConverter ValueConverter { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (ValueConverter != null)
            {
                value = ValueConverter.Convert(value, typeof(T), null, cultureInfo);
                if (value == Binding.DoNothing)
                {
                    value = null;
                }
            }
            string error = _rule.Validate(value, cultureInfo);
            return error == null ? ValidationResult.ValidResult : new ValidationResult(false, error);
        }
    }
}
