/*
 * Declares a lookless control that holds a Scale value (1.0 by default), an optional list of
 * offered ScaleValues and an ItemTemplate for showing them. All three are dependency properties,
 * so a control template can bind to them. The control's visuals come only from the default style
 * found through the key set in the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LorsaRa.UI.WPF
{
    public class ScaleEditor : Control
    {
        static ScaleEditor()
        {
            // Overriding the default style key makes WPF look for a theme style keyed by
            // ScaleEditor itself rather than by Control.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ScaleEditor),
                new FrameworkPropertyMetadata(typeof(ScaleEditor)));
        }
        public static readonly DependencyProperty ScaleProperty =
            DependencyProperty.Register("Scale", typeof(Double), typeof(ScaleEditor), new FrameworkPropertyMetadata(1.0));

        public static readonly DependencyProperty ScaleValuesProperty =
            DependencyProperty.Register("ScaleValues", typeof(IEnumerable<Double>), typeof(ScaleEditor), new PropertyMetadata(null));

        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(ScaleEditor), new PropertyMetadata(null));

        public double Scale
        {
            get => (double)GetValue(ScaleProperty);
            set => SetValue(ScaleProperty, value);
        }

        public IEnumerable<double> ScaleValues
        {
            get => (IEnumerable<double>)GetValue(ScaleValuesProperty);
            set => SetValue(ScaleValuesProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }
    }
}
