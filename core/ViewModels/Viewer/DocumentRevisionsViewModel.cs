/*
 * Lists the revisions of the document the viewer shows, and opens the chosen one in that same
 * viewer. Prepare must run first, because both Initialize and the command's can-execute check read
 * the viewer. Initialize finds the revised document's id, then fetches that document's revisions.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client.Api.Http;
using LannoDor.Client.Entities;
using LannoDor.Core.Services;
using LannoDor.Database.Repositories;

namespace LannoDor.Core.ViewModels.Viewer
{
    /// <summary>
    /// The revisions of the viewed document, the latest first; choosing one shows it in the viewer.
    /// </summary>
    public class DocumentRevisionsViewModel : BaseViewModel, IMvxViewModel<DocumentViewerViewModel>
    {
        private readonly DocumentViewerService _viewerService;
        private DocumentViewerViewModel _viewer;
        /// <summary>
        /// Empty rather than null until Initialize finishes, so the list binds with no rows.
        /// </summary>
        private IReadOnlyList<DocumentRevision> _revisions = [];

        public DocumentRevisionsViewModel(DocumentViewerService viewerService, EntityRepository repository, ApiClient client,
            IMvxNavigationService navigationService)
        {
            _viewerService = viewerService;
            // The can-execute check disables the revision the viewer already shows.
            OpenRevisionCommand = new MvxAsyncCommand<DocumentRevision>(async revision =>
            {
                // The local copy is used when there is one. Only when the repository has none is
                // the service asked.
                var document = repository.Get<Document>(revision.RevisionDocumentId) ??
                               await client.Get<Document>($"api/documents/{revision.RevisionDocumentId}");
                // This screen closes before the viewer opens the chosen revision.
                await navigationService.Close(this);
                await _viewer.OpenDocumentCommand.ExecuteAsync(document);
            }, revision => revision?.RevisionDocumentId != _viewer.DocumentId);
        }

        public IReadOnlyList<DocumentRevision> Revisions
        {
            get => _revisions;
            private set => SetProperty(ref _revisions, value);
        }

        public MvxAsyncCommand<DocumentRevision> OpenRevisionCommand { get; }

        public void Prepare(DocumentViewerViewModel parameter) => _viewer = parameter;

        /// <summary>
        /// Shown on an older revision: the revisions of the document it is a revision of.
        /// </summary>
        public override async Task Initialize() =>
            Revisions = await _viewerService.GetRevisions(await _viewerService.GetRevisedDocumentId(_viewer.DocumentId));
    }
}
