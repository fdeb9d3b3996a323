/*
 * Converts between a color and its five CIE L*u*v* values for a multi-binding. Convert rebuilds
 * the color from L plus either the u, v pair or the chroma, hue pair. ConvertBack fills all five
 * values from a color. Both methods reuse one ColorLuv field and one array, so an instance carries
 * state from call to call.
 */
using LorsaRa.Common.Colors;
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;
using System.Windows.Media;

namespace LorsaRa.UI.WPF.Colors
{
    public class ColorLuvComponentsConverter : IMultiValueConverter
    {
        private ColorLuv _colorLuv;
        private object[] _components = new object[5];

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            IColorComponent myComponent = (parameter as ColorComponent).Component;

            _colorLuv.CIE_L = System.Convert.ToDouble(values[0]);

            // The edited component, taken from the ColorComponent parameter, picks the pair. For u
            // or v the color comes from L, u and v. For L, chroma or hue it comes from L, Cuv and
            // HuvDeg.
            if (myComponent == ColorLuv.CIE_uComponent ||
                myComponent == ColorLuv.CIE_vComponent)
            {
                _colorLuv.CIE_u = System.Convert.ToDouble(values[1]);
                _colorLuv.CIE_v = System.Convert.ToDouble(values[2]);    
            }
            else
            {
                _colorLuv.CIE_Cuv = System.Convert.ToDouble(values[3]);
                _colorLuv.CIE_HuvDeg = System.Convert.ToDouble(values[4]);
            }            
            return ColorConverter.Convert(_colorLuv.ColorScRGB);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            _colorLuv.ColorScRGB = ColorConverter.ConvertToScRGB((Color)value);
            _components[0] = _colorLuv.CIE_L;
            _components[1] = _colorLuv.CIE_u;
            _components[2] = _colorLuv.CIE_v;
            _components[3] = _colorLuv.CIE_Cuv;
            _components[4] = _colorLuv.CIE_HuvDeg;
            // The same array instance is returned from every call, so its contents change on the
            // next ConvertBack.
            return _components;
        }
    }
}
