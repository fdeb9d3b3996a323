// Stand-in for OemBatReportDll.clsReport, the outside report engine that welveVia's
// Calculation.PrintReport drives. The engine is not part of the sources: this class takes the
// calls and makes no report, so PrintReport answers with an empty file name.
namespace OemBatReportDll
{
    /// <summary>
    /// Report engine stand-in: holds the template, language and request; renders nothing.
    /// </summary>
    public class clsReport
    {
        public string TemplateName { get; set; }

        public string Language { get; set; }

        /// <summary>
        /// Always empty: no report file is written.
        /// </summary>
        public string ReportFile { get; private set; } = "";

        private string variables;

        /// <summary>
        /// Keeps the request; true when there is one.
        /// </summary>
        public bool LoadVariables(string requestData)
        {
            variables = requestData;
            return !string.IsNullOrEmpty(requestData);
        }

        public object LoadDXFdimensionsValueSource(string source)
        {
            return null;
        }

        public void LoadDXFlayersHideSource(string source)
        {
        }

        /// <summary>
        /// False: the report engine is not part of the sources.
        /// </summary>
        public bool Action()
        {
            return false;
        }
    }
}
