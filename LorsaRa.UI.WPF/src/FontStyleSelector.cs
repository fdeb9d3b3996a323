/*
 * Provides a font-style picker control that exposes one choice two ways: SelectedFontStyle holds
 * any FontStyle, and IsItalic is a yes/no view of it. The two property-changed callbacks keep them
 * in step, and the shared _skipStyleChange flag stops each one from re-entering the other.
 * FontStyles supplies the list, ToText gives display names from resources, and the nested
 * converter puts ToText behind a one-way binding. IsSimple is taken from FontWeightSelector, so
 * both selectors share one property.
 */
namespace LorsaRa.UI.WPF
{
    using LorsaRa.UI.WPF.Properties;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    public class FontStyleSelector : Control
    {
        public static DependencyProperty SelectedFontStyleProperty;
        public static DependencyProperty IsItalicProperty;
        public static DependencyProperty FontStylesProperty;
        public static DependencyProperty IsSimpleProperty;

        public static readonly FontStyle[] DefaultFontStyles = new[] { System.Windows.FontStyles.Normal, System.Windows.FontStyles.Italic, System.Windows.FontStyles.Oblique };

        static FontStyleSelector()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FontStyleSelector), new FrameworkPropertyMetadata(typeof(FontStyleSelector)));
            // IsItalic's default comes from the system message font style so that it agrees with
            // SelectedFontStyle's default. Default values raise no change callback, so the two
            // must start consistent on their own.
            IsItalicProperty = DependencyProperty.Register(
                nameof(IsItalic),
                typeof(bool),
                typeof(FontStyleSelector),
                new FrameworkPropertyMetadata(SystemFonts.MessageFontStyle == System.Windows.FontStyles.Italic,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnIsItalicChanged));
            SelectedFontStyleProperty = DependencyProperty.Register(
                nameof(SelectedFontStyle),
                typeof(FontStyle),
                typeof(FontStyleSelector),
                new FrameworkPropertyMetadata(SystemFonts.MessageFontStyle,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnSelectedFontStyleChanged));
            FontStylesProperty = DependencyProperty.Register(
                nameof(FontStyles),
                typeof(IEnumerable<FontStyle>),
                typeof(FontStyleSelector),
                new PropertyMetadata(DefaultFontStyles));
            // AddOwner shares FontWeightSelector's property, including its default of true.
            // Reading that static field first runs FontWeightSelector's static constructor, so the
            // property is registered by then.
            IsSimpleProperty = FontWeightSelector.IsSimpleProperty.AddOwner(typeof(FontStyleSelector));
        }

        public FontStyle SelectedFontStyle
        {
            get => (FontStyle)GetValue(SelectedFontStyleProperty);
            set => SetValue(SelectedFontStyleProperty, value);
        }

        public bool IsItalic
        {
            get => (bool)GetValue(IsItalicProperty);
            set => SetValue(IsItalicProperty, value);
        }

        public IEnumerable<FontStyle> FontStyles
        {
            get => (IEnumerable<FontStyle>)GetValue(FontStylesProperty);
            set => SetValue(FontStylesProperty, value);
        }

        public bool IsSimple
        {
            get => (bool)GetValue(IsSimpleProperty);
            set => SetValue(IsSimpleProperty, value);
        }

        /// <summary>
        /// Returns null for any value other than Normal, Italic or Oblique.
        /// </summary>
        public static string ToText(FontStyle value)
        {
            string text = null;
            if (value == System.Windows.FontStyles.Normal) text = Properties.Resources.FontStyleSelector_Normal;
            else if (value == System.Windows.FontStyles.Italic) text = Properties.Resources.FontStyleSelector_Italic;
            else if (value == System.Windows.FontStyles.Oblique) text = Properties.Resources.FontStyleSelector_Oblique;
            return text;
        }

        private static void OnSelectedFontStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var @this = d as FontStyleSelector;
            // Returns when the change came from OnIsItalicChanged, so IsItalic is not written back
            // a second time.
            if (@this._skipStyleChange) return;
            try
            {
                @this._skipStyleChange = true;
                // Only Italic maps to true; Normal and Oblique both give false.
                @this.IsItalic = (FontStyle)e.NewValue == System.Windows.FontStyles.Italic;
            }
            finally
            {
                @this._skipStyleChange = false;
            }
        }

        private static void OnIsItalicChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var @this = d as FontStyleSelector;
            // Returns while OnSelectedFontStyleChanged is writing IsItalic. For example, choosing
            // Oblique after Italic turns IsItalic false, and without this return the write below
            // would replace Oblique with Normal.
            if (@this._skipStyleChange) return;
            try
            {
                @this._skipStyleChange = true;
                // Clearing IsItalic always yields Normal, so an earlier Oblique is not restored.
                @this.SelectedFontStyle = (bool)e.NewValue ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;
            }
            finally
            {
                @this._skipStyleChange = false;
            }
        }

        /// <summary>
        /// Per-instance re-entry flag shared by both style callbacks. The finally blocks reset it
        /// even if a nested write throws.
        /// </summary>
        private bool _skipStyleChange;

        public class FontStyleToTextConverter : IValueConverter
        {
            /// <summary>
            /// The converter holds no state, so one shared instance serves every binding.
            /// </summary>
            public static readonly FontStyleToTextConverter Instance = new FontStyleToTextConverter();

            public object Convert(object value, Type targetType, object parameter,
                System.Globalization.CultureInfo culture)
            {
                // The value must be a FontStyle; null or another type makes the cast throw.
                return ToText((FontStyle)value);
            }

            public object ConvertBack(object value, Type targetType, object parameter,
                System.Globalization.CultureInfo culture)
            {
                // Display text is not parsed back, so bindings that use this converter must be
                // one-way.
                throw new NotSupportedException();
            }
        }
    }
}
