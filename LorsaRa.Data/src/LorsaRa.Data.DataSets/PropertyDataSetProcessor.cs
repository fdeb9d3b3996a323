using System.Reflection;
using LorsaRa.Common;

namespace LorsaRa.Data.DataSets
{
    /// <summary>
    /// Fills one item of a data set from one record: the values of the record's columns by name.
    /// </summary>
    public interface IDataSetProcessor
    {
        /// <summary>Type of the items the processor fills.</summary>
        Type ItemType { get; }

        void Process(object item, IReadOnlyDictionary<string, string> record);
    }

    /// <summary>
    /// Sets the property <see cref="PropertyName"/> of an item of type <typeparamref name="T"/> to
    /// the value of the column <see cref="ColumnName"/>, passed through <see cref="ValueConverter"/>
    /// when one is given. A record without that column leaves the property as it is.
    /// </summary>
    public class PropertyDataSetProcessor<T> : IDataSetProcessor
    {
        public string ColumnName { get; set; }

        public string PropertyName { get; set; }

        /// <summary>
        /// Turns the text of the column into the property's value; null converts the text to the
        /// property's type.
        /// </summary>
        public Func<object, object> ValueConverter { get; set; }

        public Type ItemType => typeof(T);

        public void Process(object item, IReadOnlyDictionary<string, string> record)
        {
            if (!record.TryGetValue(ColumnName, out string text))
            {
                return;
            }

            PropertyInfo property = typeof(T).GetProperty(PropertyName, BindingFlags.Public | BindingFlags.Instance)
                ?? throw new InvalidOperationException($"{typeof(T)} has no property {PropertyName}.");
            object value = ValueConverter != null ? ValueConverter(text) : TypeHelper.ConvertTo(text, property.PropertyType);
            property.SetValue(item, value);
        }
    }
}
