/*
 * Reads the string that StringValueAttribute attaches to an enum member, using reflection, and
 * returns null when the member carries none.
 */
using System;
using System.Reflection;

namespace CoilDesign
{
    static class EnumExtensions
    {
        internal static string GetStringValue(this Enum value)
        {
            string output = null;
            Type type = value.GetType();

            // Finds the member's field by its name, and the first matching attribute wins.
            StringValueAttribute[] attrs = type.GetField(value.ToString()).GetCustomAttributes(typeof(StringValueAttribute), false) as StringValueAttribute[];
            if (attrs.Length > 0)
            {
                output = attrs[0].Value;
            }
            return output;
        }
    }
}
