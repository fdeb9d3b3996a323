/*
 * Attaches one string to a field, such as an enum member, and exposes it through Value.
 */
using System;

namespace CoilDesign
{
    class StringValueAttribute : Attribute
    {
        private string _value;

        internal StringValueAttribute(string value)
        {
            _value = value;
        }

        internal string Value { get { return _value; } }
    }
}
