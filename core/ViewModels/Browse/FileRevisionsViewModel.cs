/*
 * Lists a document's revisions. Prepare keeps the document, and Initialize, which MvvmCross runs
 * after Prepare, fetches its revisions from the document service by id.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client.Entities;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.Browse
{
    /// <summary>
    /// The versions of a document or file, newest first.
    /// </summary>
    public class FileRevisionsViewModel : BaseViewModel, IMvxViewModel<Document>
    {
        private readonly DocumentService _documentService;
        /// <summary>
        /// Starts as an empty list, so bindings see no revisions until the fetch completes.
        /// </summary>
        private IReadOnlyList<DocumentRevision> _revisions = [];

        public FileRevisionsViewModel(DocumentService documentService, IMvxNavigationService navigationService)
        {
            _documentService = documentService;
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public Document Document { get; private set; }

        public IReadOnlyList<DocumentRevision> Revisions
        {
            get => _revisions;
            private set => SetProperty(ref _revisions, value);
        }

        public MvxAsyncCommand CloseCommand { get; }

        public void Prepare(Document document) => Document = document;

        /// <summary>
        /// If the fetch throws, the assignment is skipped and Revisions keeps its empty list.
        /// </summary>
        public override async Task Initialize() => Revisions = await _documentService.GetRevisions(Document.Id);
    }
}
