using MvvmCross.Plugin.Messenger;
using LannoDor.Client.Entities;

namespace LannoDor.Core.Messages.Documents
{
    /// <summary>
    /// The state of a document's offline copy changed: queued, loading, downloaded, in error or
    /// removed (Unknown).
    /// </summary>
    public class DocumentDownloadStatusChangedMessage : MvxMessage
    {
        public DocumentDownloadStatusChangedMessage(object sender, Guid documentId, DownloadStatus status) : base(sender)
        {
            DocumentId = documentId;
            Status = status;
        }

        public Guid DocumentId { get; }

        public DownloadStatus Status { get; }
    }
}
