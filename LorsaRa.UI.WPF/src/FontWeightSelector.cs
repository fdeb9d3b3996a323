/*
 * Provides a font-weight picker control that offers two views of one choice: SelectedFontWeight
 * holds any FontWeight, and IsBold reduces it to bold or normal. The two change callbacks keep
 * them in step, and the shared _skipWeightChange flag guards against re-entry. When FontWeights is
 * set, the collection's default view gets a custom sort by weight. ToText and the nested converter
 * turn weights into resource text, and IsSimple is registered here with a default of true and
 * reused by FontStyleSelector through AddOwner.
 */
namespace LorsaRa.UI.WPF
{
    using LorsaRa.Common;
    using LorsaRa.UI.WPF.Properties;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    public class FontWeightSelector : Control
    {
        public static DependencyProperty SelectedFontWeightProperty;
        public static DependencyProperty IsBoldProperty;
        public static DependencyProperty FontWeightsProperty;
        public static DependencyProperty IsSimpleProperty;

        /// <summary>
        /// Entries run from lightest to heaviest, the same order the custom sort produces, so the
        /// default list already reads in weight order.
        /// </summary>
        public static readonly FontWeight[] DefaultFontWeights = new[]
        {
            System.Windows.FontWeights.Thin, System.Windows.FontWeights.UltraLight, System.Windows.FontWeights.Light, System.Windows.FontWeights.Normal, System.Windows.FontWeights.Medium,
            System.Windows.FontWeights.SemiBold, System.Windows.FontWeights.Bold, System.Windows.FontWeights.UltraBold, System.Windows.FontWeights.Black, System.Windows.FontWeights.UltraBlack
        };

        static FontWeightSelector()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FontWeightSelector), new FrameworkPropertyMetadata(typeof(FontWeightSelector)));
            // As with IsItalic, the default comes from the system message font weight to match
            // SelectedFontWeight's default, because defaults raise no callback that would sync
            // them.
            IsBoldProperty = DependencyProperty.Register(
                nameof(IsBold),
                typeof(bool),
                typeof(FontWeightSelector),
                new FrameworkPropertyMetadata(SystemFonts.MessageFontWeight == System.Windows.FontWeights.Bold,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnIsBoldChanged));
            SelectedFontWeightProperty = DependencyProperty.Register(
                nameof(SelectedFontWeight),
                typeof(FontWeight),
                typeof(FontWeightSelector),
                new FrameworkPropertyMetadata(SystemFonts.MessageFontWeight,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnSelectedFontWeightChanged));
            // OnFontWeightsChanged runs only when a value is set, not for the default array.
            FontWeightsProperty = DependencyProperty.Register(
                nameof(FontWeights),
                typeof(IEnumerable<FontWeight>),
                typeof(FontWeightSelector),
                new PropertyMetadata(DefaultFontWeights, OnFontWeightsChanged));
            IsSimpleProperty = DependencyProperty.Register(
                nameof(IsSimple),
                typeof(bool),
                typeof(FontWeightSelector),
                new PropertyMetadata(true));
        }

        public FontWeight SelectedFontWeight
        {
            get => (FontWeight)GetValue(SelectedFontWeightProperty);
            set => SetValue(SelectedFontWeightProperty, value);
        }

        public bool IsBold
        {
            get => (bool)GetValue(IsBoldProperty);
            set => SetValue(IsBoldProperty, value);
        }

        public IEnumerable<FontWeight> FontWeights
        {
            get => (IEnumerable<FontWeight>)GetValue(FontWeightsProperty);
            set => SetValue(FontWeightsProperty, value);
        }

        public bool IsSimple
        {
            get => (bool)GetValue(IsSimpleProperty);
            set => SetValue(IsSimpleProperty, value);
        }

        /// <summary>
        /// Returns null for any weight outside the ten named ones, such as a weight built from an
        /// arbitrary OpenType value.
        /// </summary>
        public static string ToText(FontWeight value)
        {
            string text = null;
            if (value == System.Windows.FontWeights.Thin) text = Properties.Resources.FontWeightSelector_Thin;
            else if (value == System.Windows.FontWeights.UltraLight) text = Properties.Resources.FontWeightSelector_UltraLight;
            else if (value == System.Windows.FontWeights.Light) text = Properties.Resources.FontWeightSelector_Light;
            else if (value == System.Windows.FontWeights.Normal) text = Properties.Resources.FontWeightSelector_Normal;
            else if (value == System.Windows.FontWeights.Medium) text = Properties.Resources.FontWeightSelector_Medium;
            else if (value == System.Windows.FontWeights.SemiBold) text = Properties.Resources.FontWeightSelector_SemiBold;
            else if (value == System.Windows.FontWeights.Bold) text = Properties.Resources.FontWeightSelector_Bold;
            else if (value == System.Windows.FontWeights.UltraBold) text = Properties.Resources.FontWeightSelector_UltraBold;
            else if (value == System.Windows.FontWeights.Black) text = Properties.Resources.FontWeightSelector_Black;
            else if (value == System.Windows.FontWeights.UltraBlack) text = Properties.Resources.FontWeightSelector_UltraBlack;
            return text;
        }

        private static void OnSelectedFontWeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var @this = d as FontWeightSelector;
            // Returns when OnIsBoldChanged caused this change, so IsBold is not written a second
            // time.
            if (@this._skipWeightChange) return;
            try
            {
                @this._skipWeightChange = true;
                // Only Bold counts; SemiBold, UltraBold and Black all give false.
                @this.IsBold = (FontWeight)e.NewValue == System.Windows.FontWeights.Bold;
            }
            finally
            {
                @this._skipWeightChange = false;
            }
        }

        private static void OnIsBoldChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var @this = d as FontWeightSelector;
            // Returns while OnSelectedFontWeightChanged is writing IsBold. For example, choosing
            // SemiBold after Bold turns IsBold false, and without this return the write below
            // would replace SemiBold with Normal.
            if (@this._skipWeightChange) return;
            try
            {
                @this._skipWeightChange = true;
                // Clearing IsBold always gives Normal, whatever lighter or heavier weight was
                // chosen before.
                @this.SelectedFontWeight = (bool)e.NewValue ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal;
            }
            finally
            {
                @this._skipWeightChange = false;
            }
        }

        private static void OnFontWeightsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var @this = d as FontWeightSelector;
            // A null value skips sorting, since there is no collection to build a view for.
            if (e.NewValue is not null) @this.SetFontWeightsCustomSort();
        }

        private void SetFontWeightsCustomSort()
        {
            // GetDefaultView returns the single view WPF keeps for this collection, so the sort
            // also applies to every other binding to the same collection. Lists such as arrays get
            // a ListCollectionView, while other sequences return early and stay in their own
            // order.
            if (CollectionViewSource.GetDefaultView(FontWeights) is not ListCollectionView collView) return;
            // FontWeight.Compare orders by OpenType weight, so Normal (400) sorts before Bold
            // (700) whatever the collection's own order is.
            collView.CustomSort = ComparisonHelper.ToComparer<FontWeight>(
                (w1, w2) => FontWeight.Compare(w1, w2)) as IComparer;
        }

        /// <summary>
        /// Per-instance flag shared by the two weight callbacks. The finally blocks clear it even
        /// if a nested write throws.
        /// </summary>
        private bool _skipWeightChange;

        public class FontWeightToTextConverter : IValueConverter
        {
            /// <summary>
            /// One stateless instance serves every binding.
            /// </summary>
            public static readonly FontWeightToTextConverter Instance = new FontWeightToTextConverter();

            public object Convert(object value, Type targetType, object parameter,
                System.Globalization.CultureInfo culture)
            {
                return ToText((FontWeight)value);
            }

            public object ConvertBack(object value, Type targetType, object parameter,
                System.Globalization.CultureInfo culture)
            {
                // Text is not parsed back into a weight, so bindings that use this converter must
                // be one-way.
                throw new NotSupportedException();
            }
        }
    }
}
