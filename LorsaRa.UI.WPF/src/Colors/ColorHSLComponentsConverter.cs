/*
 * Converts between four HSL slots and a WPF Color. The hue may come from either of two slots,
 * depending on which component triggered the call.
 */
using System;
using System.Text;
using LorsaRa.Common.Colors;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;

namespace LorsaRa.UI.WPF.Colors{
    public class ColorHSLComponentsConverter : IMultiValueConverter {
        /// <summary>
        /// Shared working value that is reused across calls.
        /// </summary>
        private ColorHSL _colorHSL;

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            // The parameter is the ColorComponent that changed. If it is the degrees component,
            // slot 1 sets the hue; otherwise slot 0 is used.
            if ((parameter as ColorComponent).Component == ColorHSL.HDegComponent)
                _colorHSL.HDeg = System.Convert.ToDouble(values[1]);
            else
                _colorHSL.H = System.Convert.ToDouble(values[0]);
            _colorHSL.S = System.Convert.ToDouble(values[2]);
            _colorHSL.L = System.Convert.ToDouble(values[3]);
            return ColorConverter.Convert(_colorHSL.ColorScRGB);
        }

        /// <summary>
        /// The same array is returned on every call, so its contents change with the next
        /// ConvertBack.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            _colorHSL.ColorScRGB = ColorConverter.ConvertToScRGB((Color)value);
            _components[0] = _colorHSL.H;
            _components[1] = _colorHSL.HDeg;
            _components[2] = _colorHSL.S;
            _components[3] = _colorHSL.L;
            return _components;
        }
        private object[] _components = new object[4];
    }
}
