using LannoDor.Client.Entities;

namespace LannoDor.Core.ViewModels.Browse
{
    /// <summary>
    /// An item of a project's browser: a folder, a document, a file or a favourite, with the
    /// state of its offline copy.
    /// </summary>
    public abstract class SelectableDownloadableItemViewModel : SelectableItemViewModel
    {
        private DownloadStatus _downloadStatus;

        public abstract Guid Id { get; }

        public abstract Guid ProjectId { get; }

        public abstract string Name { get; }

        public abstract ItemType ItemType { get; }

        public DownloadStatus DownloadStatus
        {
            get => _downloadStatus;
            set
            {
                if (SetProperty(ref _downloadStatus, value))
                    RaisePropertyChanged(nameof(DownloadProgress));
            }
        }

        /// <summary>
        /// The download's progress, 0 to 1. The platform session reports no progress within a
        /// file, so it is 0 until the file is downloaded.
        /// </summary>
        public double DownloadProgress => DownloadStatus == DownloadStatus.IsDownloaded ? 1 : 0;
    }
}
