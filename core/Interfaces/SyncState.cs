namespace LannoDor.Core.Interfaces
{
    /// <summary>
    /// Where the sync of a project's items stands.
    /// </summary>
    public enum SyncState
    {
        Unknown,
        NotYetStarted,
        InProgress,
        Completed,
        InError,
        Offline
    }
}
