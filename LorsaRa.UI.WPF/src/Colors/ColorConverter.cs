/*
 * Translates between the library's color types and the WPF Color struct, always through the scRGB
 * channels. It also works as a value converter whose parameter, read as a boolean, chooses between
 * a plain Color and a frozen SolidColorBrush. The static methods are the shared translation layer
 * that the component converters call.
 */
using System;
using System.Windows.Data;

using LorsaRa.Common.Colors;
using System.Windows.Media;
using System.Globalization;

namespace LorsaRa.UI.WPF.Colors {
    public class ColorConverter : IValueConverter {

        #region Static Method
        public static System.Windows.Media.Color Convert(ColorScRGB color) {
            // The result is always opaque. Callers that carry alpha set ScA afterwards.
            return System.Windows.Media.Color.FromScRgb(1, (float)(color.R), (float)(color.G), (float)(color.B));
        }
        public static AColor Convert(System.Windows.Media.Color color) {
            return new AColor(color.ScA, ConvertToScRGB(color));
        }
        public static ColorScRGB ConvertToScRGB(System.Windows.Media.Color color) {
            return new ColorScRGB(color.ScR, color.ScG, color.ScB);
        }
        public static System.Windows.Media.Color Convert(IColor color) {
            Color converted;

            // A null input gives Transparent rather than an exception.
            if (color == null) {
                converted = System.Windows.Media.Colors.Transparent;
            } else if (color is AColor) {
                AColor aColor = (AColor)color;
                if (aColor.Color is IColorScRGB) {
                    converted = Convert((aColor.Color as IColorScRGB).ColorScRGB);
                    // The alpha is applied after the conversion, since the scRGB conversion always
                    // yields full opacity.
                    converted.ScA = (float)aColor.A;
                } else
                    throw new ArgumentException("Color must be IColorScRGB", "color.Color");
            } else if (color is IColorScRGB) {
                converted = Convert((color as IColorScRGB).ColorScRGB);
            } else {
                throw new ArgumentException("Color must be IColorScRGB", "color");
            }
            return converted; ;
        }
        #endregion
        #region IValueConverter
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Convert.ToBoolean turns a null parameter into false and accepts true or a string
            // such as "True".
            bool isSolidColorBrush = System.Convert.ToBoolean(parameter);

            Color converted = Convert((IColor)value);
            if (isSolidColorBrush) {
                SolidColorBrush scb = new SolidColorBrush(converted);
                // Freezing makes the brush read-only, so it can be shared across threads.
                scb.Freeze();
                return scb;
            } else
                return converted;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            Color color;
            if (System.Convert.ToBoolean(parameter)) {
                // With the brush flag, the value must be a SolidColorBrush whose Color is
                // unwrapped.
                color = (value as SolidColorBrush).Color;
            } else {
                color = (Color)value;
            }
            return Convert(color);
        }
        #endregion

        #region Instance
        /// <summary>
        /// A shared instance for XAML or code that does not need its own converter.
        /// </summary>
        public static readonly ColorConverter Instance = new ColorConverter();
        #endregion
    }
}
