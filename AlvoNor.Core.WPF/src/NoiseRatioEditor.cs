/*
 * Editor control that keeps a current value, chosen as either a user-defined value or a maximum,
 * and exposes its ratio to the maximum. Changing UserDefinedValue or MaxValue copies the new value
 * into CurrentValue, and each change of CurrentValue recomputes Ratio, so Ratio is an output
 * derived from the other properties. The select command lets the template switch between the two
 * sources.
 */
using LorsaRa.UI.WPF;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlvoNor.Core.WPF
{
    /// <summary>
    /// Represents a noise ratio editor
    /// </summary>
    public class NoiseRatioEditor : Control
    {
        /// <summary>
        /// Gets/sets the user defined value
        /// </summary>
        public double UserDefinedValue
        {
            get { return (double)GetValue(UserDefinedValueProperty); }
            set { SetValue(UserDefinedValueProperty, value); }
        }

        /// <summary>
        /// Example: with MaxValue 2, setting this to 0.5 makes CurrentValue 0.5 and Ratio 0.25.
        /// </summary>
        public static readonly DependencyProperty UserDefinedValueProperty =
            DependencyProperty.Register("UserDefinedValue", typeof(double), typeof(NoiseRatioEditor), new PropertyMetadata(OnUserDefinedValueChanged));

        private static void OnUserDefinedValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as NoiseRatioEditor).ChangeCurrentValue(e);
        }

        /// <summary>
        /// Gets/sets the maximum value
        /// </summary>
        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// Defaults to 1.0, so Ratio equals CurrentValue until a maximum is set. Changing it makes
        /// the new maximum the current value, giving a Ratio of 1. WPF calls the change callback
        /// only when the value differs, so if CurrentValue already equals the new maximum, Ratio is
        /// not recomputed.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(double), typeof(NoiseRatioEditor), new PropertyMetadata(1.0, OnMaxValueChanged));

        private static void OnMaxValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as NoiseRatioEditor).ChangeCurrentValue(e);
        }

        /// <summary>
        /// Gets/sets the ratio
        /// </summary>
        public double Ratio
        {
            get { return (double)GetValue(RatioProperty); }
            set { SetValue(RatioProperty, value); }
        }

        public static readonly DependencyProperty RatioProperty =
            DependencyProperty.Register("Ratio", typeof(double), typeof(NoiseRatioEditor));

        /// <summary>
        /// Gets/sets current value
        /// </summary>
        public double CurrentValue
        {
            get { return (double)GetValue(CurrentValueProperty); }
            set { SetValue(CurrentValueProperty, value); }
        }

        public static readonly DependencyProperty CurrentValueProperty =
            DependencyProperty.Register("CurrentValue", typeof(double), typeof(NoiseRatioEditor), new PropertyMetadata(OnCurrentValueChanged));

        private static void OnCurrentValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as NoiseRatioEditor).OnCurrentValueChanged(e);
        }

        /// <summary>
        /// Makes the control take its template from the theme style keyed on this type.
        /// </summary>
        static NoiseRatioEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NoiseRatioEditor), new FrameworkPropertyMetadata(typeof(NoiseRatioEditor)));
        }

        public NoiseRatioEditor()
        {
            CommandBindings.Add(new CommandBinding(CommandHelper.SelectCommand, OnSelect, OnCanSelect));
        }

        private void OnSelect(object sender, ExecutedRoutedEventArgs e)
        {
            // A parameter of "MaxValue" selects the maximum; any other string, or null, selects
            // the user-defined value.
            CurrentValue = (string)e.Parameter == "MaxValue" ? MaxValue : UserDefinedValue;
        }

        private void OnCanSelect(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void OnCurrentValueChanged(DependencyPropertyChangedEventArgs e)
        {
            // A zero maximum yields NaN instead of the infinity or NaN that the division would
            // give.
            Ratio = MaxValue != 0.0 ? CurrentValue / MaxValue : double.NaN;
        }

        private void ChangeCurrentValue(DependencyPropertyChangedEventArgs e)
        {
            CurrentValue = (double)e.NewValue;
        }
    }
}
