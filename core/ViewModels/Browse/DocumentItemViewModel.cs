using MvvmCross.Commands;
using LannoDor.Client.Entities;

namespace LannoDor.Core.ViewModels.Browse
{
    /// <summary>
    /// A document of the browser. A PDF is a drawing, opened in the viewer; anything else is a
    /// file, opened with the program the system chooses.
    /// </summary>
    public class DocumentItemViewModel : SelectableDownloadableItemViewModel
    {
        private string _thumbnailPath;

        /// <param name="showMenu">Shows the item's menu next to the view given.</param>
        public DocumentItemViewModel(Document document, DownloadStatus downloadStatus, Func<DocumentItemViewModel, object, Task> showMenu)
        {
            Document = document;
            DownloadStatus = downloadStatus;
            MenuCommand = new MvxAsyncCommand<object>(view => showMenu(this, view));
        }

        public Document Document { get; }

        public override Guid Id => Document.Id;

        public override Guid ProjectId => Document.ProjectId;

        public override string Name => Document.Name;

        public override ItemType ItemType => IsFile ? ItemType.File : ItemType.Document;

        public bool IsFile => IsFileDocument(Document);

        /// <summary>
        /// The thumbnail's local file once downloaded.
        /// </summary>
        public string ThumbnailPath
        {
            get => _thumbnailPath;
            set => SetProperty(ref _thumbnailPath, value);
        }

        /// <summary>
        /// Parameter: the view the menu opens next to.
        /// </summary>
        public MvxAsyncCommand<object> MenuCommand { get; }

        public static bool IsFileDocument(Document document) => !string.Equals(document.FileExtension, ".pdf", StringComparison.OrdinalIgnoreCase);
    }
}
