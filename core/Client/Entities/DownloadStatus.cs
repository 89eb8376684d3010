/*
 * States of a download: pending, in progress, done or failed, plus Unknown.
 */
namespace LannoDor.Client.Entities
{
    public enum DownloadStatus
    {
        Unknown,
        IsDownloadPending,
        IsDownloadInProgress,
        IsDownloaded,
        IsDownloadInError
    }
}
