using LannoDor.Client.Entities;

namespace LannoDor.Database.Entities
{
    /// <summary>
    /// Download state of a document kept for offline use.
    /// </summary>
    public class OfflineDocument
    {
        public Guid DocumentId { get; set; }
        public string FilePath { get; set; }
        public DownloadStatus Status { get; set; }
        public int Retries { get; set; }
    }
}
