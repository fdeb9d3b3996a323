/*
 * Builds a multi-value converter from lambdas. Both constructors store one form taking the values
 * array and the converter parameter.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace LorsaRa.Common.WPF.Converters
{
    /// <summary>
    /// A multi-value converter made of delegates; converting back without a delegate is not supported.
    /// </summary>
    public class DelegateMultiConverter : IMultiValueConverter
    {
        private readonly Func<object[], object, object> _convert;
        private readonly Func<object, object, object[]> _convertBack;

        /// <summary>
        /// Delegates that get only the values.
        /// </summary>
        public DelegateMultiConverter(Func<object[], object> convert, Func<object, object[]> convertBack = null)
        {
            ValidationHelper.ValidateNonNullArgument(convert, nameof(convert));
            // The wrapper drops the parameter. The target types and culture are never passed to
            // either delegate.
            _convert = (v, p) => convert(v);
            if (convertBack != null)
            {
                // Without a back delegate the field stays null, so ConvertBack throws
                // NotSupportedException.
                _convertBack = (v, p) => convertBack(v);
            }
        }

        /// <summary>Delegates that also get the converter parameter.</summary>
        public DelegateMultiConverter(Func<object[], object, object> convert, Func<object, object, object[]> convertBack = null)
        {
            ValidationHelper.ValidateNonNullArgument(convert, nameof(convert));
            _convert = convert;
            // A null back delegate here likewise makes ConvertBack throw.
            _convertBack = convertBack;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return _convert(values, parameter);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            if (_convertBack == null)
            {
                throw new NotSupportedException();
            }
            return _convertBack(value, parameter);
        }
    }
}
