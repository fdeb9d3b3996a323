/*
 * Implements a control that holds a selected font family, bindable two-way by default and starting
 * as the system message font, together with a list of candidate families that defaults to the
 * installed system fonts. TextToFontFamilyConverter converts between a font name string and a
 * FontFamily.
 */
using System;

using System.Collections.Generic;

using System.Linq;

using System.Windows;

using System.Windows.Controls;

using System.Windows.Data;

using System.Windows.Media;



namespace LorsaRa.UI.WPF {

    public class FontFamilySelector : Control {

        public static DependencyProperty SelectedFontFamilyProperty = DependencyProperty.Register("SelectedFontFamily", typeof(FontFamily), typeof(FontFamilySelector), new FrameworkPropertyMetadata(SystemFonts.MessageFontFamily, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));



        /// <summary>
        /// The default is a single system font collection, which every instance shares until
        /// FontFamilies is set.
        /// </summary>
        public static DependencyProperty FontFamiliesProperty = DependencyProperty.Register("FontFamilies", typeof(IEnumerable<FontFamily>), typeof(FontFamilySelector), new PropertyMetadata(Fonts.SystemFontFamilies));



        static FontFamilySelector() {

            DefaultStyleKeyProperty.OverrideMetadata(typeof(FontFamilySelector), new FrameworkPropertyMetadata(typeof(FontFamilySelector)));

        }



        public FontFamily SelectedFontFamily {

            get {

                return (FontFamily)GetValue(SelectedFontFamilyProperty);

            }

            set {

                SetValue(SelectedFontFamilyProperty, value);

            }

        }



        public IEnumerable<FontFamily> FontFamilies {

            get {

                return (IEnumerable<FontFamily>)GetValue(FontFamiliesProperty);

            }

            set {

                SetValue(FontFamiliesProperty, value);

            }

        }



        public class TextToFontFamilyConverter : IValueConverter {

            public static readonly TextToFontFamilyConverter Instance = new TextToFontFamilyConverter();



            /// <summary>
            /// Matches the string exactly and case-sensitively against each system family's Source.
            /// An unknown name yields null, and non-string input is passed through unchanged. The
            /// search covers Fonts.SystemFontFamilies, not this control's FontFamilies list.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {

                if (value is string) {

                    return Fonts.SystemFontFamilies.FirstOrDefault(f => f.Source == (value as string));

                }

                return value;

            }



            /// <summary>
            /// Returns the family's Source name, so "Arial" converted and then converted back gives
            /// "Arial"; values that are not a FontFamily pass through unchanged.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {

                if (value is FontFamily) {

                    return (value as FontFamily).Source;

                }

                return value;

            }

        }

    }

}
