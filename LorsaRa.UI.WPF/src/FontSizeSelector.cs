/*
 * Provides a font-size picker control whose template is expected to hold a ComboBox whose Text
 * property is bound. SelectedFontSize holds the chosen size and binds two-way by default, and
 * FontSizes supplies the list, falling back to DefaultFontSizes. When the template is applied or
 * FontSizes changes, UpdateValidationRule replaces the rules on that Text binding with a single
 * range check built from the list.
 */
namespace LorsaRa.UI.WPF
{
    using LorsaRa.Common.Collections;
    using LorsaRa.Common.Qualities;
    using LorsaRa.Common.WPF;
    using LorsaRa.Common.WPF.Collections;
    using LorsaRa.Common.WPF.Converters;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    public class FontSizeSelector : Control
    {
        public static DependencyProperty SelectedFontSizeProperty;
        public static DependencyProperty FontSizesProperty;
        /// <summary>
        /// Listed in ascending order, which the range check relies on, since its first and last
        /// entries (3 and 144) become the bounds.
        /// </summary>
        public static readonly double[] DefaultFontSizes = new[]
        {
            3, 4, 5, 6, 6.5, 7, 7.5, 8, 8.5, 9, 9.5, 10, 10.5, 11, 11.5, 12, 12.5, 13, 13.5, 14, 15, 16, 17,
            18, 19, 20, 22, 24, 26, 28, 30, 32, 34, 36, 38, 40, 44, 48, 52, 56, 60, 64, 68, 72, 76, 80, 88,
            96, 104, 112, 120, 128, 136, 144
        };

        static FontSizeSelector()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FontSizeSelector), new FrameworkPropertyMetadata(typeof(FontSizeSelector)));
            SelectedFontSizeProperty = DependencyProperty.Register(
                nameof(SelectedFontSize),
                typeof(double),
                typeof(FontSizeSelector),
                new FrameworkPropertyMetadata(SystemFonts.MessageFontSize,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
            FontSizesProperty = DependencyProperty.Register(
                nameof(FontSizes),
                typeof(IEnumerable<double>),
                typeof(FontSizeSelector),
                new PropertyMetadata(DefaultFontSizes, OnFontSizesChanged));
        }

        public double SelectedFontSize
        {
            get => (double)GetValue(SelectedFontSizeProperty);
            set => SetValue(SelectedFontSizeProperty, value);
        }

        public IEnumerable<double> FontSizes
        {
            get => (IEnumerable<double>)GetValue(FontSizesProperty);
            set => SetValue(FontSizesProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            UpdateValidationRule();
        }

        private void UpdateValidationRule()
        {
            // Both early returns cover a template without a ComboBox, or a ComboBox whose Text has
            // no binding, and nothing is validated then.
            if (Helper.FindChild<ComboBox>(this, false, false) is not { } cb) return;
            if (BindingOperations.GetBinding(cb, ComboBox.TextProperty) is not { } b) return;

            // Clearing happens before the empty check, so a null or empty FontSizes leaves the
            // binding with no rule at all rather than one built from an earlier list.
            b.ValidationRules.Clear();

            var values = FontSizes;
            if (values.IsNullOrEmpty()) return;

            // The bounds are the first and last elements, not a computed minimum and maximum, so
            // the list is expected in ascending order. For [8, 10, 12], typing 12 passes and 13
            // fails.
            var rule = new RangeValidationRule<double>(min: values.FirstOrDefault(), max: values.LastOrDefault(),
                isMinInclusive: true, isMaxInclusive: true);

            rule.ValueConverter = new DelegateConverter(
                v => /* если вводят НЕ double-е, то PropertyConverter делает return v; и rule ругается на исключительный тип значения */
                {
                    try
                    {
                        return Convert.ToDouble(v);
                    }
                    catch /* ничего не менять в свойстве, только отобразить ошибку проверки */
                    {
                        return Binding.DoNothing;
                    }
                },
                v => Convert.ToString(v));

            b.ValidationRules.Add(rule);
        }

        private static void OnFontSizesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FontSizeSelector).UpdateValidationRule();
        }
    }
}
