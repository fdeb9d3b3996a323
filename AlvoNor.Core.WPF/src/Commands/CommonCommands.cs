namespace AlvoNor.Core.WPF.Commands
{
    /// <summary>
    /// Names of the document commands the projects view model offers (registered by
    /// <see cref="LorsaRa.Common.Documents.DocumentsViewModel"/>).
    /// </summary>
    public static class CommonCommands
    {
        public const string Open = "Open";
        public const string Save = "Save";
        public const string SaveAs = "SaveAs";
    }
}
