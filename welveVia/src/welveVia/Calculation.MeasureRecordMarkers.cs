namespace welveVia
{
    public partial class Calculation
    {
        /// <summary>
        /// Markers around the measure record that ParseMeasureRecord reads from a text; a text
        /// without the start marker carries no record.
        /// </summary>
        private const string latInputJsonStart = "<latInputJson>";
        private const string latInputJsonEnd = "</latInputJson>";
    }
}
