namespace AlvoNor.Core
{
    /// <summary>
    /// State of the local copy of server data relative to the server.
    /// </summary>
    public enum ServerDataState
    {
        Invalid,
        Updating,
        Valid,
        UpdatesAvailable
    }
}
