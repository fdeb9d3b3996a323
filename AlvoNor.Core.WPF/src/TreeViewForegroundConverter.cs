/*
 * Dims tree-view text colours by turning a black brush gray and a white brush light gray.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace AlvoNor.Core.WPF
{
    public class TreeViewForegroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only solid brushes of exactly black or white are replaced; any other brush, null or
            // non-brush value comes back unchanged.
            if (value is SolidColorBrush { Color: { } color })
            {
                if (color == Colors.Black)
                    return Brushes.Gray;

                if (color == Colors.White)
                    return Brushes.LightGray;
            }

            return value;
        }

        /// <summary>
        /// One-way only: converting back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public static TreeViewForegroundConverter Instance = new TreeViewForegroundConverter();
    }
}
