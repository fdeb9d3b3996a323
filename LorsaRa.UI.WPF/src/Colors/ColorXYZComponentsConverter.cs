/*
 * Converts between a color and five CIE values for a multi-binding: Y, X, Z and chromaticity x, y.
 * Convert builds the color from Y with either the X, Z pair or the x, y pair, and ConvertBack
 * fills all five. A ColorXYZ field and a five-item array are reused across calls.
 */
using LorsaRa.Common.Colors;
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;
using System.Windows.Media;

namespace LorsaRa.UI.WPF.Colors
{
    public class ColorXYZComponentsConverter : IMultiValueConverter
    {
        private ColorXYZ _colorXYZ;
        private object[] _components = new object[5];

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            IColorComponent myComponent = (parameter as ColorComponent).Component;

            _colorXYZ.Y = System.Convert.ToDouble(values[0]);

            // The edited component comes from the ColorComponent parameter. For X or Z the
            // tristimulus pair is used. For Y, x or y the chromaticity pair is used, so an edit of
            // Y is combined with the current x and y inputs.
            if (myComponent == ColorXYZ.XComponent ||
                myComponent == ColorXYZ.ZComponent)
            {
                _colorXYZ.X = System.Convert.ToDouble(values[1]);
                _colorXYZ.Z = System.Convert.ToDouble(values[2]);
            }
            else
            {
                _colorXYZ.ChromaticityX = System.Convert.ToDouble(values[3]);
                _colorXYZ.ChromaticityY = System.Convert.ToDouble(values[4]);
            }
            return ColorConverter.Convert(_colorXYZ.ColorScRGB);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            _colorXYZ.ColorScRGB = ColorConverter.ConvertToScRGB((Color)value);
            _components[0] = _colorXYZ.Y;
            _components[1] = _colorXYZ.X;
            _components[2] = _colorXYZ.Z;
            _components[3] = _colorXYZ.ChromaticityX;
            _components[4] = _colorXYZ.ChromaticityY;
            return _components;
        }
    }
}
