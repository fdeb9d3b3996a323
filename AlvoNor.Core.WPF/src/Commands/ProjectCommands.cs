namespace AlvoNor.Core.WPF.Commands
{
    /// <summary>
    /// Names of the commands a project view model offers.
    /// </summary>
    public static class ProjectCommands
    {
        public const string CustomComputation = "CustomComputation";
    }
}
