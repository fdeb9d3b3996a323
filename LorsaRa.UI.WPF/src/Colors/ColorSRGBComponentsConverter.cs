/*
 * Maps three sRGB byte values to a color by way of scRGB, and maps a color back to three bytes.
 * The last color is kept in a field, and every ConvertBack returns the same reused array.
 */
using LorsaRa.Common.Colors;
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;
using System.Windows.Media;

namespace LorsaRa.UI.WPF.Colors
{
    public class ColorSRGBComponentsConverter : IMultiValueConverter
    {
        private ColorSRGB _colorSRGB;
        private object[] _components = new object[3];

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert.ToByte rounds a double to the nearest integer with ties to even, so 254.5
            // gives 254. Values outside 0 to 255 throw OverflowException.
            _colorSRGB.R = System.Convert.ToByte(values[0]);
            _colorSRGB.G = System.Convert.ToByte(values[1]);
            _colorSRGB.B = System.Convert.ToByte(values[2]);
            return ColorConverter.Convert(_colorSRGB.ColorScRGB);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            _colorSRGB = ColorConverter.ConvertToScRGB((Color)value).ColorSRGB;
            _components[0] = _colorSRGB.R;
            _components[1] = _colorSRGB.G;
            _components[2] = _colorSRGB.B;
            return _components;
        }
    }
}
