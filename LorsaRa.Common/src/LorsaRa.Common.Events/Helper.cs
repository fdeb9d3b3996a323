using System.ComponentModel;

namespace LorsaRa.Common.Events
{
    /// <summary>
    /// Reads the names and nested arguments of change events.
    /// </summary>
    public static class Helper
    {
        /// <summary>The changed property's name, or null when the arguments carry none.</summary>
        public static string PropertyName(this EventArgs e)
        {
            return (e as System.ComponentModel.PropertyChangedEventArgs)?.PropertyName;
        }

        /// <summary>
        /// The name of the changed property when exactly one direct property changed; null for a
        /// change of a sub-object's property or of several properties.
        /// </summary>
        public static string SinglePropertyName(this EventArgs e)
        {
            string name = PropertyName(e);
            if (string.IsNullOrEmpty(name) || SubArguments(e) != null || name.Contains('.'))
            {
                return null;
            }
            return name;
        }

        /// <summary>The arguments of the sub-object's change that caused this one, or null.</summary>
        public static EventArgs SubArguments(this EventArgs e)
        {
            return (e as PropertyChangedEventArgs)?.InnerArguments;
        }

        /// <summary>The innermost arguments: those of the change that started the chain.</summary>
        public static EventArgs LastSubArguments(this EventArgs e)
        {
            EventArgs current = e;
            for (EventArgs sub = SubArguments(current); sub != null; sub = SubArguments(current))
            {
                current = sub;
            }
            return current;
        }
    }
}
