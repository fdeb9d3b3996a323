/*
 * Converts five slots of CIE L*a*b* and LCh into a WPF Color and back. When converting to a color,
 * it picks the Cartesian or the polar pair according to the component that changed.
 */
using System;
using System.Text;
using LorsaRa.Common.Colors;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;

namespace LorsaRa.UI.WPF.Colors {
    public class ColorLabComponentsConverter : IMultiValueConverter {
        private ColorLab _colorLab;

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            IColorComponent component = (parameter as ColorComponent).Component;

            _colorLab.CIE_L = System.Convert.ToDouble(values[0]);
            // A change to a or b uses the Cartesian pair. Any other component, L included, takes
            // chroma and hue angle from slots 3 and 4.
            if (component == ColorLab.CIE_aComponent || component == ColorLab.CIE_bComponent) {
                _colorLab.CIE_a = System.Convert.ToDouble(values[1]);
                _colorLab.CIE_b = System.Convert.ToDouble(values[2]);
            } else {
                _colorLab.CIE_Cab = System.Convert.ToDouble(values[3]);
                _colorLab.CIE_HabDeg = System.Convert.ToDouble(values[4]);
            }
            return ColorConverter.Convert(_colorLab.ColorScRGB);
        }

        /// <summary>
        /// Fills all five slots from the color, so both forms are consistent again. The shared
        /// array is reused on every call.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            _colorLab.ColorScRGB = ColorConverter.ConvertToScRGB((Color)value);

            _components[0] = _colorLab.CIE_L;
            _components[1] = _colorLab.CIE_a;
            _components[2] = _colorLab.CIE_b;
            _components[3] = _colorLab.CIE_Cab;
            _components[4] = _colorLab.CIE_HabDeg;

            return _components;
        }
        private object[] _components = new object[5];
    }
}
