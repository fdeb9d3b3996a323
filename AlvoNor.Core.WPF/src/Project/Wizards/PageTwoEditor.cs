using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace AlvoNor.Core.WPF.Project.Wizards.NewUnitWizard
{
    /// <summary>
    /// The second page of the new unit wizard: the conditions and the units found for them. Its
    /// look is the default style in Themes/Generic.xaml.
    /// </summary>
    public class PageTwoEditor : Control
    {
        public static readonly DependencyProperty PageTwoDataProperty = DependencyProperty.Register(nameof(PageTwoData),
            typeof(Core.Project.Wizards.NewUnitWizard.PageTwoData), typeof(PageTwoEditor));

        static PageTwoEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PageTwoEditor), new FrameworkPropertyMetadata(typeof(PageTwoEditor)));
        }

        public Core.Project.Wizards.NewUnitWizard.PageTwoData PageTwoData
        {
            get => (Core.Project.Wizards.NewUnitWizard.PageTwoData)GetValue(PageTwoDataProperty);
            set => SetValue(PageTwoDataProperty, value);
        }

        /// <summary>
        /// Colours a row by its place in the list (the row's item, then the whole item source):
        /// every second row is shaded.
        /// </summary>
        public class RowBackgroundConverter : IMultiValueConverter
        {
            public static readonly RowBackgroundConverter Instance = new RowBackgroundConverter();

            private static readonly Brush Shaded = new SolidColorBrush(Color.FromRgb(0xF0, 0xF0, 0xF0));

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                var index = values.Length > 1 && values[1] is IList items ? items.IndexOf(values[0]) : -1;
                return index >= 0 && index % 2 == 1 ? Shaded : Brushes.Transparent;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
