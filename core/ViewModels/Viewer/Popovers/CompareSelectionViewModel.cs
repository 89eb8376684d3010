using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client.Entities;
using LannoDor.Core.Extensions;
using LannoDor.Core.PresentationHints;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Browse;

namespace LannoDor.Core.ViewModels.Viewer.Popovers
{
    /// <summary>
    /// What the document can be compared with: its other revisions, newest first, then the
    /// project's folders and drawings. Choosing a revision or a drawing compares it with the
    /// document; a folder opens its own level over this one, in the compare popover context.
    /// </summary>
    public class CompareSelectionViewModel : BaseViewModel, IMvxViewModel<(Document Document, Folder Folder)>
    {
        private readonly DocumentViewerService _viewerService;
        private readonly DocumentService _documentService;
        private Document _document;
        private Folder _folder;
        private IReadOnlyList<object> _items = [];

        public CompareSelectionViewModel(DocumentViewerService viewerService, DocumentService documentService, IMvxNavigationService navigationService)
        {
            _viewerService = viewerService;
            _documentService = documentService;
            CompareCommand = new MvxAsyncCommand<object>(async item =>
            {
                if (item is FolderItemViewModel folder)
                {
                    await navigationService.ShowInPopoverContext<CompareSelectionViewModel, (Document, Folder)>((_document, folder.Folder), LinkPopovers.CompareContext);
                    return;
                }

                await navigationService.ChangePresentation(new MvxCloseContextPresentationHint { ContextToClose = LinkPopovers.CompareContext });
                await navigationService.Navigate<ComparerViewViewModel, CompareItemViewModel>(
                    item as CompareItemViewModel ?? new CompareItemViewModel(_document, ((DocumentItemViewModel)item).Document));
            }, item => item != null);
        }

        /// <summary>
        /// CompareItemViewModel (a revision), FolderItemViewModel and DocumentItemViewModel.
        /// </summary>
        public IReadOnlyList<object> Items
        {
            get => _items;
            private set => SetProperty(ref _items, value);
        }

        /// <summary>
        /// Parameter: the chosen item.
        /// </summary>
        public MvxAsyncCommand<object> CompareCommand { get; }

        /// <summary>
        /// The document, and the folder listed (null: the project's top level, with the revisions).
        /// </summary>
        public void Prepare((Document Document, Folder Folder) parameter) => (_document, _folder) = parameter;

        public override async Task Initialize()
        {
            var revisions = _folder != null ? [] : (await _viewerService.GetRevisions(_document.Id)).Where(r => r.RevisionDocumentId != _document.Id)
                .Select(r => new CompareItemViewModel(_document, r));
            var folders = _documentService.GetFolders(_document.ProjectId).Where(f => f.ParentId == _folder?.Id)
                .OrderBy(f => f.Name, StringComparer.CurrentCultureIgnoreCase).Select(f => new FolderItemViewModel(f));
            var documents = _documentService.GetDocuments(_document.ProjectId)
                .Where(d => d.FolderId == _folder?.Id && d.Id != _document.Id && !d.IsRestricted && !DocumentItemViewModel.IsFileDocument(d))
                .OrderBy(d => d.Name, StringComparer.CurrentCultureIgnoreCase).Select(d => new DocumentItemViewModel(d, DownloadStatus.Unknown, null));
            Items = [..revisions, ..folders, ..documents];
        }
    }
}
