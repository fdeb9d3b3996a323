using System;

namespace CoilDesign
{
    /// <summary>
    /// The string table of the library: every text (keys, file names, messages, resource names) is
    /// asked for by its id. The table itself, with its data, is not part of the sources, so this
    /// class holds no data, decodes nothing and answers every call with a
    /// <see cref="StringTableMissingException"/> that says so.
    /// </summary>
    internal static class StringTable
    {
        internal static string GetString(int id)
        {
            throw new StringTableMissingException(id);
        }

        internal static string Get(int id)
        {
            return GetString(id);
        }

        internal static string miString(int id)
        {
            return GetString(id);
        }

        internal static string GetText(int id)
        {
            return GetString(id);
        }

        internal static string GetRGM_ELEMENTS(int id)
        {
            return GetString(id);
        }

        internal static string c6ef523d98b82b457ad9a53aa1d71d33a(int id)
        {
            return GetString(id);
        }
    }

    /// <summary>
    /// Thrown for every string asked of <see cref="StringTable"/>.
    /// </summary>
    internal class StringTableMissingException : Exception
    {
        internal StringTableMissingException(int id)
            : base("welveVia string " + id + " is not available: the string table is not part of the sources.")
        {
        }
    }
}
