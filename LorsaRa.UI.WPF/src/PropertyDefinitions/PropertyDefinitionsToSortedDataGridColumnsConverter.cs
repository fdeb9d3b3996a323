/*
 * Turns a bound set of property definitions into DataGrid columns by handing them to a
 * column-building delegate taken from the last binding value. It also reads an optional comparer,
 * two flags and a PropertyTable for the path and item type. When a comparer is given, it sorts a
 * copy of the properties before the call. Converting back is not supported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;

namespace LorsaRa.UI.WPF.PropertyDefinitions
{
    public class PropertyDefinitionsToSortedDataGridColumnsConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding must supply exactly seven values in fixed positions; any other count
            // yields null.
            if (values.Length != 7)
                return null;

            IEnumerable<IProperty> properties = values[0] as IEnumerable<IProperty>;
            if (properties == null)
                return null;

            if (!(values[6] is PropertyTable.ConvertPropertiesToColumnsMethod method))
                return null;

            IComparer<IProperty> columnComparer = values[1] as IComparer<IProperty>;
            // A missing or non-bool value defaults to true, while the flags at positions 4 and 5
            // default to false.
            bool sortByDisplayOrder = values[2] is bool ? (bool)values[2] : true;

            string path = string.Empty;
            Type itemsType = null;
            if (values[3] is PropertyTable propertiesTable)
            {
                path = propertiesTable.Path;
                itemsType = propertiesTable.ItemsType;
            }

            bool isMultipleSelectionEnabled = values[5] is bool ? (bool)values[5] : false;
            bool isHeaderSelectionRequired = values[4] is bool ? (bool)values[4] : false;

            if ((columnComparer != null) && !LorsaRa.Common.Collections.Helper.IsNullOrEmpty(properties))
            {
                // Sorting a copy leaves the order of the bound source collection untouched.
                List<IProperty> sortedProperties = new List<IProperty>(properties);
                sortedProperties.Sort(columnComparer);
                return method(sortedProperties, sortByDisplayOrder,  isHeaderSelectionRequired, path, itemsType, isMultipleSelectionEnabled);
            }
            
            return method(properties, sortByDisplayOrder, isHeaderSelectionRequired, path, itemsType, isMultipleSelectionEnabled);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The converter holds no fields, so one shared instance can serve every binding.
        /// </summary>
        public static readonly PropertyDefinitionsToSortedDataGridColumnsConverter Instance = new PropertyDefinitionsToSortedDataGridColumnsConverter();
    }
}
