/*
 * Bound values of bool are shown as the localized yes/no texts, and typed text is turned back to
 * bool.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using LorsaRa.Common.Properties;

namespace LorsaRa.Common.WPF.Converters
{
    /// <summary>
    /// Shows a yes/no value as the text "Yes" or "No" of the current culture; other values pass.
    /// </summary>
    public class BoolToTextConverter : IValueConverter
    {
        public static readonly BoolToTextConverter Instance = new BoolToTextConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool b)
            {
                // The resource texts are read at each call.
                return b ? Resources.Yes : Resources.No;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string text)
            {
                // Only an exact, case-sensitive match of a resource text converts back.
                if (text == Resources.Yes)
                {
                    return true;
                }
                if (text == Resources.No)
                {
                    return false;
                }
            }
            // Any other input leaves the source value as it was.
            return Binding.DoNothing;
        }
    }
}
