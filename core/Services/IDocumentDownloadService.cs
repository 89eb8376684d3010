using LannoDor.Client.Entities;

namespace LannoDor.Core.Services
{
    /// <summary>
    /// Where documents downloaded for offline use go, and what happens once they are there.
    /// </summary>
    public interface IDocumentDownloadService
    {
        string GetOfflineFilePathFromUrl(Account account, Guid documentId, string url);

        Task HandleFileDownloaded(Account account, Guid documentId, string filePath);

        Task RetryDownload(Account account, string url, Guid documentId);
    }
}
