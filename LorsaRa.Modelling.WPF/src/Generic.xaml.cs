/*
 * Code-behind for the generic resource dictionary and a multi-value converter it can use. A button
 * click there enables the SceneNodeFactory<Vector3> bound as the button's DataContext.
 * IsCheckedConverter sets a toggle button's checked state as a side effect of the binding.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System;
using System.Globalization;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using LorsaRa.Common.Collections;
using LorsaRa.Common.WPF;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Factories;

namespace LorsaRa.Modelling.WPF
{
    public partial class GenericResourceDictionary : ResourceDictionary
    {
        /// <summary>
        /// Expects the sender to be a Button whose DataContext is a
        /// SceneNodeFactory&lt;Vector3&gt;; anything else ends in a null dereference.
        /// </summary>
        private void OnFactoryButtonClicked(object sender, RoutedEventArgs e)
        {
            ((sender as Button).DataContext as SceneNodeFactory<Vector3>)!.IsEnabled = true;
        }
    }
}




namespace LorsaRa.Modelling.WPF
{
    public class IsCheckedConverter : IMultiValueConverter
    {
        public static readonly IsCheckedConverter Instance = new IsCheckedConverter();

        /// <summary>
        /// values[0] and values[1] are compared with == on object, which is reference equality, so
        /// boxed value types never match. values[2] must be the ToggleButton to update. Returning
        /// Binding.DoNothing leaves the bound target untouched, so the work here is the direct
        /// IsChecked assignment.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            (values[2] as ToggleButton)!.IsChecked = (values[0] == values[1]);
            return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) { throw new NotSupportedException(); }
    }
}
