using System;
using System.Globalization;
using System.Windows.Data;

namespace LorsaRa.Common.WPF.Converters
{
    /// <summary>
    /// Shows a culture by its name; other values pass unchanged.
    /// </summary>
    public class CultureToNameConverter : IValueConverter
    {
        /// <summary>Shows the culture's display name (in the language of the installed .NET).</summary>
        public static readonly CultureToNameConverter DisplayNameInstance = new CultureToNameConverter(c => c.DisplayName);

        private readonly Func<CultureInfo, string> _name;

        private CultureToNameConverter(Func<CultureInfo, string> name)
        {
            _name = name;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is CultureInfo cultureInfo ? _name(cultureInfo) : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
