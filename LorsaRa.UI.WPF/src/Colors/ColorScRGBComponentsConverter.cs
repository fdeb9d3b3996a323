/*
 * Maps three scRGB channel values straight to a color, and maps a color back to its channels, with
 * no sRGB step in between. The last color and a single three-item array are reused across calls.
 */
using LorsaRa.Common.Colors;
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;
using System.Windows.Media;

namespace LorsaRa.UI.WPF.Colors
{
    public class ColorScRGBComponentsConverter : IMultiValueConverter
    {
        private ColorScRGB _colorScRGB;
        private object[] _components = new object[3];

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert.ToSingle accepts boxed doubles, integers or numeric strings. Strings are
            // parsed with the thread's current culture, not the culture argument.
            _colorScRGB.R = (float)System.Convert.ToSingle(values[0]);
            _colorScRGB.G = (float)System.Convert.ToSingle(values[1]);
            _colorScRGB.B = (float)System.Convert.ToSingle(values[2]);
            return ColorConverter.Convert(_colorScRGB);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            _colorScRGB = ColorConverter.ConvertToScRGB((Color)value);
            _components[0] = _colorScRGB.R;
            _components[1] = _colorScRGB.G;
            _components[2] = _colorScRGB.B;
            return _components;
        }
    }
}
