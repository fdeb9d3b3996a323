/*
 * Converts a key of type T1 into the first tuple in the supplied list whose Item1 equals it, and
 * converts a selected tuple back into its key, so a list of pairs can drive a selector bound to
 * the key; with no match, Convert returns null.
 */
using LorsaRa.Common;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System;

namespace AlvoNor {
    public class ItemTupleConverter<T1, T2> : IValueConverter {
        private IList<Tuple<T1, T2>> _values;
        public ItemTupleConverter(IList<Tuple<T1, T2>> values) {
            ValidationHelper.ValidateNonNullArgument(values, "values");
            _values = values;
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            T1 code = (T1)value;
            return _values.FirstOrDefault(i => i.Item1.Equals(code));
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return ((Tuple<T1, T2>)value).Item1;
        }
    }
}
