/*
 * Maps bool to Visibility for bindings and back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace LorsaRa.Common.WPF.Converters
{
    /// <summary>
    /// True shows the element, anything else collapses it.
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        public static readonly BoolToVisibilityConverter Instance = new BoolToVisibilityConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or a non-bool counts as false.
            return (value is bool b && b).ToVisibility();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Visible gives true; Hidden and Collapsed give false.
            return value is Visibility v && v == Visibility.Visible;
        }
    }
}
