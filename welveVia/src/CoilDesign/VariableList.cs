/*
 * Wraps a list of Variables entries behind add, clear and count members, and also exposes the list
 * itself.
 */
using welveVia;
using System.Collections.Generic;

namespace CoilDesign
{
    class VariableList
    {
        List<Variables> variables;

        internal VariableList()
        {
            variables = new List<Variables>();
        }

        /// <summary>
        /// Returns the internal list itself rather than a copy, so edits made through it change
        /// Count and this object's contents.
        /// </summary>
        internal List<Variables> Items
        {
            get { return variables; }
        }

        internal int Count
        {
            get { return variables.Count; }
        }

        internal void Add(Variables variable)
        {
            variables.Add(variable);
        }

        internal void Clear()
        {
            variables.Clear();
        }
    }
}
