/*
 * Turns a CurveDashStyle into a WPF DoubleCollection, for example for a shape's dash array
 * binding. It converts one way only.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using LorsaRa.Modelling.Materials;
using LorsaRa.Common.Collections;

namespace LorsaRa.Modelling.WPF
{
    public class CurveDashStyleConverter : IValueConverter
    {
        /// <summary>
        /// One shared instance that bindings can reference instead of creating their own.
        /// </summary>
        public static CurveDashStyleConverter Instance = new CurveDashStyleConverter();

        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Any other input, including null, gives null.
            if (!(value is CurveDashStyle dashStyle))
                return null;
            System.Windows.Media.DoubleCollection list = new System.Windows.Media.DoubleCollection();
            list.Add(dashStyle.Dashes);
            return list;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) { throw new NotSupportedException(); }
    }
}
