namespace welveVia
{
    /// <summary>
    /// Codes of the coil types offered by GetOP_44 and understood by GetPS. The shipped code
    /// values are not part of the sources; each code is its own name.
    /// </summary>
    internal static class Defines
    {
        internal const string MAN_PRES = "MAN_PRES";
        internal const string COLL = "COLL";
        internal const string CALC_VEVAP = "CALC_VEVAP";
        internal const string CALC_VAX = "CALC_VAX";
        internal const string CALC_VCND = "CALC_VCND";
    }
}
