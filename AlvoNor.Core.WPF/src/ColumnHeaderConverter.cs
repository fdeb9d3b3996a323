/*
 * Splits a column header at its first "[" so the name and the bracketed part can be bound
 * separately, with one shared instance returning each part; ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace AlvoNor.Core.WPF {
    public class ColumnHeaderConverter : IValueConverter {
        private Boolean _firstPart;

        public ColumnHeaderConverter(Boolean firstPart) {
            _firstPart = firstPart;
        }

        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture) {
            String text = value as String;
            if (String.IsNullOrEmpty(text)) {
                return value;
            }
            Int32 index = text.IndexOf("[");
            // Headers without a bracket stay whole as the first part and give null as the second.
            if (index < 0) {
                if (_firstPart) {
                    return value;
                }
                return null;
            }
            // The first part stops one character before the bracket to drop the separator: "Flow
            // [m3/h]" has the bracket at 5, giving "Flow", while the second part gives "[m3/h]".
            if (_firstPart) {
                return text.Substring(0, index - 1);
            }
            return text.Substring(index);
        }
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
        public static readonly ColumnHeaderConverter FirstPartInstance = new ColumnHeaderConverter(true);
        public static readonly ColumnHeaderConverter SecondPartInstance = new ColumnHeaderConverter(false);
    }
}
