using LannoDor.Client.Entities;

namespace LannoDor.Core.ViewModels.Browse
{
    /// <summary>
    /// A document listed while only what is available offline is shown.
    /// </summary>
    public class OfflineDocumentItemViewModel : DocumentItemViewModel
    {
        public OfflineDocumentItemViewModel(Document document, DownloadStatus downloadStatus, Func<DocumentItemViewModel, object, Task> showMenu)
            : base(document, downloadStatus, showMenu)
        {
        }
    }
}
