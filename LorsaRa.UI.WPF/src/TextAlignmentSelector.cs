/*
 * A WPF control that exposes one TextAlignment value, Left by default and two-way-bindable, with
 * its look supplied by a default style keyed on the control's type. Two static helpers turn an
 * alignment into display text from the resources and into a PNG image. The nested one-way
 * converters wrap those helpers so XAML bindings can show each option as a label or an icon. Each
 * alignment's image is loaded once and kept in a static cache shared by all instances.
 */
using System;
using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Common.WPF;
using LorsaRa.UI.WPF.Properties;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LorsaRa.UI.WPF
{
    public class TextAlignmentSelector : System.Windows.Controls.Control
    {
        public class TextAlignmentToTextConverter : IValueConverter
        {
            public static readonly TextAlignmentToTextConverter Instance = new TextAlignmentToTextConverter();

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The value must be a boxed TextAlignment, or the unboxing cast throws
                // InvalidCastException.
                return ToText((TextAlignment)value);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }

        public class TextAlignmentToImageSourceConverter : IValueConverter
        {
            public static readonly TextAlignmentToImageSourceConverter Instance = new TextAlignmentToImageSourceConverter();

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return ToImageSource((TextAlignment)value);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }

        static TextAlignmentSelector()
        {
            // Overriding the default style key makes WPF look up this control's template by its
            // own type instead of by Control.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextAlignmentSelector), new FrameworkPropertyMetadata(typeof(TextAlignmentSelector)));

            // With BindsTwoWayByDefault, a plain {Binding} on TextAlignment writes the user's
            // choice back to its source without Mode=TwoWay.
            TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(TextAlignmentSelector), new FrameworkPropertyMetadata(TextAlignment.Left, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        }

        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        public static DependencyProperty TextAlignmentProperty;

        public static string ToText(TextAlignment value)
        {
            // A value outside the four handled members, such as an int cast to TextAlignment,
            // leaves the result null.
            string result = null;

            switch (value)
            {
                case TextAlignment.Center:
                    result = Properties.Resources.TextAlignmentSelector_Center;
                    break;

                case TextAlignment.Justify:
                    result = Properties.Resources.TextAlignmentSelector_Justify;
                    break;

                case TextAlignment.Left:
                    result = Properties.Resources.TextAlignmentSelector_Left;
                    break;

                case TextAlignment.Right:
                    result = Properties.Resources.TextAlignmentSelector_Right;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Keyed by alignment, so at most one BitmapImage is created per enum value for the whole
        /// process.
        /// </summary>
        private static Dictionary<TextAlignment, ImageSource> _imageCache = new Dictionary<TextAlignment, ImageSource>();

        public static ImageSource ToImageSource(TextAlignment value)
        {
            if (!_imageCache.TryGetValue(value, out var result))
            {
                // The file name is the enum member's name; for example, TextAlignment.Center
                // becomes Images/TextAlignmentSelector/Center.png, with this control's type passed
                // in to build the URI.
                result = new BitmapImage(PackStreamHelper.CreateApplicationUri($"Images/TextAlignmentSelector/{value}.png", typeof(TextAlignmentSelector)));
                _imageCache[value] = result;
            }

            return result;
        }
    }
}
