/*
 * Filters report items to those that show drawings and are not whole HVAC units. It then keeps one
 * item for each distinct text and returns the result as an array.
 */
using LorsaRa.Common;
using AlvoNor.Core.Project;
using AlvoNor.Core.Report;
using AlvoNor.Core.Report.ProductData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace AlvoNor.Core.WPF.Report
{
    public class ReportItemsWithDrawingsConverter : IValueConverter
    {
        public static ReportItemsWithDrawingsConverter ComponentDrawingsInstance = new ReportItemsWithDrawingsConverter(); 
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Items with equal Text count as duplicates, and the hash also uses Text so equal
            // items compare together. Of two items both titled Fan, only one stays.
            return (value as IEnumerable<BaseItem>).Where(i => i.ShowDrawings && !(i.Value.Specification is LorsaRa.Products.HVAC.Units.Specification)).Distinct(ComparisonHelper.ToEqualityComparer<BaseItem> ((a,b) => {
                return string.Equals(a.Text, b.Text);
            }, i => i.Text.GetHashCode() )).ToArray();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
