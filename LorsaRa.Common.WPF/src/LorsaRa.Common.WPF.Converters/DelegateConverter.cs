/*
 * Lets a binding converter be built from lambdas. Both constructors store the same two-argument
 * form: value and converter parameter.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace LorsaRa.Common.WPF.Converters
{
    /// <summary>
    /// A value converter made of delegates; converting back without a delegate is not supported.
    /// </summary>
    public class DelegateConverter : IValueConverter
    {
        private readonly Func<object, object, object> _convert;
        private readonly Func<object, object, object> _convertBack;

        /// <summary>
        /// Delegates that get only the value.
        /// </summary>
        public DelegateConverter(Func<object, object> convert, Func<object, object> convertBack = null)
        {
            ValidationHelper.ValidateNonNullArgument(convert, nameof(convert));
            // The one-argument delegate is wrapped to drop the parameter. The target type and
            // culture never reach either delegate.
            _convert = (v, p) => convert(v);
            // With no convertBack the field stays null, and ConvertBack throws.
            if (convertBack != null)
            {
                _convertBack = (v, p) => convertBack(v);
            }
        }

        /// <summary>Delegates that also get the converter parameter.</summary>
        public DelegateConverter(Func<object, object, object> convert, Func<object, object, object> convertBack = null)
        {
            ValidationHelper.ValidateNonNullArgument(convert, nameof(convert));
            _convert = convert;
            // A null here leaves ConvertBack unsupported as well.
            _convertBack = convertBack;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return _convert(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (_convertBack == null)
            {
                throw new NotSupportedException();
            }
            return _convertBack(value, parameter);
        }
    }
}
