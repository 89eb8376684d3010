using LannoDor.Client.Entities;

namespace LannoDor.Core.ViewModels.Browse
{
    /// <summary>
    /// A folder listed while only what is available offline is shown: it holds such documents.
    /// </summary>
    public class OfflineFolderItemViewModel : FolderItemViewModel
    {
        public OfflineFolderItemViewModel(Folder folder, int offlineDocumentCount) : base(folder) => OfflineDocumentCount = offlineDocumentCount;

        /// <summary>
        /// The documents available offline in the folder and its subfolders.
        /// </summary>
        public int OfflineDocumentCount { get; }
    }
}
