/*
 * A multi-binding converter that wraps the first value in a fresh view and copies sorting,
 * grouping and, on request, the filter from a CollectionViewSource.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

namespace LorsaRa.Common.WPF.Converters
{
    /// <summary>
    /// Makes a view of the items (the first value) that sorts and groups as the
    /// <see cref="CollectionViewSource"/> given as the second value; with a parameter of true
    /// it also filters as that source.
    /// </summary>
    public class ItemsToCollectionViewSourceConverter : IMultiValueConverter
    {
        public static readonly ItemsToCollectionViewSourceConverter Instance = new ItemsToCollectionViewSourceConverter();

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, an empty array or a first value that is not enumerable gives null.
            if (values == null || values.Length == 0 || values[0] is not IEnumerable items)
            {
                return null;
            }
            // A list gets a ListCollectionView; any other sequence gets a plain CollectionView.
            ICollectionView view = items is IList list ? new ListCollectionView(list) : new CollectionView(items);
            if (values.Length > 1 && values[1] is CollectionViewSource source)
            {
                // All additions are made under one deferral, so the view refreshes once when it
                // ends.
                using (view.DeferRefresh())
                {
                    foreach (SortDescription sort in source.SortDescriptions)
                    {
                        view.SortDescriptions.Add(sort);
                    }
                    foreach (GroupDescription group in source.GroupDescriptions)
                    {
                        view.GroupDescriptions.Add(group);
                    }
                    // The parameter may be a bool or a string that bool.TryParse accepts. "True"
                    // turns filtering on; "yes" or no parameter leaves it off.
                    bool filter = parameter is bool b ? b : parameter is string s && bool.TryParse(s, out b) && b;
                    if (filter && source.View != null && source.View.Filter != null)
                    {
                        // The same predicate object as the source's view is used, not a copy of
                        // its result.
                        view.Filter = source.View.Filter;
                    }
                }
            }
            return view;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
