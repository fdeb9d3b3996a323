namespace AlvoNor.Core
{
    /// <summary>
    /// State of the local copy of server data relative to the server. AlvoNor.Core.WPF names the same states
    /// differently (the aliases below).
    /// </summary>
    public enum ServerDataState
    {
        Invalid,
        Updating,
        Valid,
        UpdatesAvailable,
        InvalidData = Invalid,
        Verifying = Updating,
        UpToDate = Valid,
        UpdateAvailable = UpdatesAvailable,
        DownloadComplete = Valid
    }
}
