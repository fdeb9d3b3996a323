/*
 * Converts numbers between a stored quality and a display quality for bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using LorsaRa.Common.Qualities;

namespace LorsaRa.Common.WPF.Converters
{
    /// <summary>
    /// Converts a number stored in <see cref="Quality"/> to <see cref="DisplayQuality"/> and back;
    /// with either quality missing, or a value that is no number, the value passes unchanged.
    /// </summary>
    public class QualifiedValueConverter : IValueConverter
    {
        public QualifiedValueConverter(IQuality quality, IQuality displayQuality)
        {
            Quality = quality;
            DisplayQuality = displayQuality;
        }

        public IQuality Quality { get; }

        public IQuality DisplayQuality { get; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Forward: stored quality to display quality.
            return ConvertValue(value, Quality, DisplayQuality);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Back: display quality to stored quality.
            return ConvertValue(value, DisplayQuality, Quality);
        }

        private static object ConvertValue(object value, IQuality from, IQuality to)
        {
            if (from == null || to == null)
            {
                return value;
            }
            switch (value)
            {
                case double d:
                    return d.Convert(from, to);
                case float f:
                    // A float is converted as a double and then cast back.
                    return (float)((double)f).Convert(from, to);
                case int i:
                    // An int is converted as a double and rounded with Math.Round's default
                    // to-even rule. For example, 2.5 gives 2 and 3.5 gives 4.
                    return (int)System.Math.Round(((double)i).Convert(from, to));
                default:
                    // Other types, such as decimal or long, pass unchanged.
                    return value;
            }
        }
    }
}
