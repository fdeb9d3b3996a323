using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using LorsaRa.Common.Colors;

namespace LorsaRa.Common.WPF.Converters
{
    /// <summary>
    /// Paints a framework colour (<see cref="IColor"/>, with its opacity when it is an
    /// <see cref="AColor"/>) as a frozen solid brush; other values give null.
    /// </summary>
    public class IColorToSolidColorBrushConverter : IValueConverter
    {
        public static readonly IColorToSolidColorBrushConverter Instance = new IColorToSolidColorBrushConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not IColor color)
            {
                return null;
            }
            ColorScRGB scRgb = color.ToScRGB();
            float alpha = color is AColor aColor ? (float)aColor.A : 1f;
            var brush = new SolidColorBrush(Color.FromScRgb(alpha, (float)scRgb.R, (float)scRgb.G, (float)scRgb.B));
            brush.Freeze();
            return brush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
