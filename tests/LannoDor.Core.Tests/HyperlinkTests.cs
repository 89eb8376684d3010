/*
 * Tests links between documents and the revision comparer. Start signs in, puts a project, a plan
 * and a two-page details document on the server, syncs, and keeps both documents in fields. Create
 * drives CreateHyperlinkViewModel, picks the target through LinkDocumentsRootViewModel when there
 * is one, and saves. Popups and viewers are found with Shown on the recorded presenter, and
 * TestFileManager replaces IFileManager when a link opens a file that is not shown in the viewer.
 */
using LannoDor.Client.Api.Http;
using LannoDor.Client.Entities;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using LannoDor.Core.Services.Entities;
using LannoDor.Core.ViewModels.Documents.Modals;
using LannoDor.Core.ViewModels.Viewer;
using LannoDor.Core.ViewModels.Viewer.Popovers;
using MvvmCross;
using static LannoDor.Core.Tests.TestNavigation;

namespace LannoDor.Core.Tests
{
    public class HyperlinkTests
    {
        private readonly Guid _projectId = Guid.NewGuid();
        /// <summary>
        /// Set by Start; each test calls Start before using either field.
        /// </summary>
        private Document _plan;
        private Document _details;

        [Fact]
        public async Task AHyperlinkToPage2OfAnotherDocumentIsSavedAndFollowingItOpensThatDocumentOnPage2()
        {
            await using var app = await Start();
            await Create(_details, 2);
            // The link drawn by Create is read back as the plan's only link under page 0.
            var saved = Assert.Single(await app.Resolve<HyperlinkService>().GetHyperlinks(_plan.Id, 0));

            // The popup loads its data in InitializeTask, which must finish before OpenCommand
            // runs.
            await new HyperlinkViewModel(saved).ShowPopup.ExecuteAsync();
            var popup = Shown<HyperlinkPopupViewModel>();
            await popup.InitializeTask;
            await popup.OpenCommand.ExecuteAsync();

            var viewer = Shown<DocumentViewerViewModel>();
            // Following the link must open the viewer on the target document at page 2, the page
            // chosen when the link was created.
            Assert.Equal((_details.Id, 2), (viewer.DocumentId, viewer.PageNumber));
        }

        [Fact]
        public async Task AHyperlinkToAFileOpensTheFileUnderItsExtensionNotTheViewer()
        {
            await using var app = await Start();
            var files = new TestFileManager();
            // Registered after Start, so this double replaces the file manager the app was built
            // with.
            Mvx.IoCProvider.RegisterSingleton<IFileManager>(files);
            var sheet = new Document { Id = Guid.NewGuid(), ProjectId = _projectId, Name = "Quantities", FileExtension = ".xlsx" };
            await app.Resolve<ApiClient>().Put("documents", sheet.Id.ToString(), sheet);
            await app.Resolve<ApiClient>().PutFile(sheet.Id.ToString(), [7]);

            // This link is never saved; the popup is shown straight from a link that points at the
            // spreadsheet.
            await new HyperlinkViewModel(new Hyperlink { ProjectId = _projectId, DocumentId = _plan.Id, TargetDocumentId = sheet.Id }).ShowPopup.ExecuteAsync();
            var popup = Shown<HyperlinkPopupViewModel>();
            await popup.InitializeTask;
            await popup.OpenCommand.ExecuteAsync();

            // The file handed to the system must keep its .xlsx extension and hold the uploaded
            // bytes, and no viewer must open.
            Assert.Equal(".xlsx", Path.GetExtension(files.Opened));
            Assert.Equal([7], await File.ReadAllBytesAsync(files.Opened));
            Assert.Empty(Presenter.ViewModels.OfType<DocumentViewerViewModel>());
        }

        [Fact]
        public async Task DeletingAHyperlinkRemovesItFromTheServer()
        {
            await using var app = await Start();
            var link = await Create(_details, 1);

            // The navigation task finishes only when the edit modal closes, so it is awaited after
            // the delete.
            var editing = Navigation.Navigate<EditHyperlinkViewModel, HyperlinkViewModel, bool>(link);
            await Shown<EditHyperlinkViewModel>().DeleteCommand.ExecuteAsync();

            // Deleting closes the modal with true, and the link is gone from the plan's list on
            // the server.
            Assert.True(await editing);
            Assert.Empty(await app.Resolve<ApiClient>().GetList<Hyperlink>("hyperlinks", default, ("documentId", _plan.Id)));
        }

        [Fact]
        public async Task LinkingWithNoTargetChosenIsRefused()
        {
            await using var app = await Start();
            // With no target, saving is refused and the editor stays open showing its error, so
            // nothing reaches the server.
            await Create(null, 1);

            Assert.Equal("Choose the document the link opens.", Shown<CreateHyperlinkViewModel>().ErrorMessage);
            Assert.Empty(await app.Resolve<ApiClient>().GetList<Hyperlink>("hyperlinks", default));
        }

        [Fact]
        public async Task TheCompareSelectionListsTheOtherRevisionsAndComparingOpensBoth()
        {
            await using var app = await Start();
            var client = app.Resolve<ApiClient>();
            // Revisions 1 and 2 are new documents and revision 3 is the plan itself; each document
            // gets one page and is recorded as a revision of the plan.
            for (var number = 1; number <= 3; number++)
            {
                var document = number == 3 ? _plan : new Document { Id = Guid.NewGuid(), ProjectId = _projectId, Name = $"A-101 rev {number}" };
                await client.Put("documents", document.Id.ToString(), document);
                await AddPage(client, document.Id, 1);
                var revision = new DocumentRevision { Id = Guid.NewGuid(), DocumentId = _plan.Id, RevisionDocumentId = document.Id, Number = number };
                await client.Put("revisions", revision.Id.ToString(), revision);
            }

            await Navigation.Navigate<CompareSelectionViewModel, (Document, Folder)>((_plan, null));
            var selection = Shown<CompareSelectionViewModel>();
            var revisions = selection.Items.OfType<CompareItemViewModel>().ToList();
            // The plan's own revision is left out and the others are listed newest first.
            Assert.Equal(["Revision 2", "Revision 1"], revisions.Select(i => i.Name));
            await selection.CompareCommand.ExecuteAsync(revisions[0]);

            var comparer = Shown<ComparerViewViewModel>();
            // Comparing keeps the plan as the current side and opens the chosen revision's
            // document as the previous side.
            Assert.Equal((_plan.Id, revisions[0].Revision.RevisionDocumentId), (comparer.Current.DocumentId, comparer.Previous.DocumentId));
            // Each revision document was given a page, so both sides have tiles to show.
            Assert.True(comparer.Current.HasTiles && comparer.Previous.HasTiles);
        }

        /// <summary>
        /// Draws a new link on the plan's first page and links it through the link-documents modal
        /// to the target's page (no target: none chosen).
        /// </summary>
        private async Task<HyperlinkViewModel> Create(Document target, int pageNumber)
        {
            // The link's box on the plan is 60 by 40 at (100, 80).
            var link = new HyperlinkViewModel(new Hyperlink { ProjectId = _projectId, DocumentId = _plan.Id, X = 100, Y = 80, Width = 60, Height = 40 }, true);
            // The create screen's task completes only when it closes, so it is awaited at the end
            // and only when a target was chosen.
            var creating = Navigation.Navigate<CreateHyperlinkViewModel, HyperlinkViewModel, bool>(link);
            var editor = Shown<CreateHyperlinkViewModel>();
            if (target != null)
            {
                // Choosing shows the link-documents modal and completes once a document is
                // selected there.
                var choosing = editor.ChooseTargetCommand.ExecuteAsync();
                var modal = Shown<LinkDocumentsRootViewModel>();
                await modal.SelectDocumentCommand.ExecuteAsync(modal.Documents.Single(d => d.Id == target.Id));
                await choosing;
            }

            // The target page is set before saving.
            editor.TargetPageNumber = pageNumber;
            await editor.SaveCommand.ExecuteAsync();
            // Without a target, the save is refused and the screen stays open, so its task is left
            // unawaited.
            if (target != null)
                Assert.True(await creating);
            return link;
        }

        /// <summary>
        /// Signed in, with the plan and a two-page document of details synced.
        /// </summary>
        private async Task<ServerFixture> Start()
        {
            var app = await ServerFixture.StartSignedIn();
            var client = app.Resolve<ApiClient>();
            // The project belongs to the signed-in account so it is included in that account's
            // sync.
            await client.Put("projects", _projectId.ToString(), new Project { Id = _projectId, AccountId = app.Resolve<IAccountService>().Account.Id, Name = "Tower A" });
            _plan = new Document { Id = Guid.NewGuid(), ProjectId = _projectId, Name = "A-101 Plan", FileExtension = ".pdf" };
            _details = new Document { Id = Guid.NewGuid(), ProjectId = _projectId, Name = "A-501 Details", FileExtension = ".pdf" };
            foreach (var document in new[] { _plan, _details })
                await client.Put("documents", document.Id.ToString(), document);
            // The details document gets pages 1 and 2, so a link to page 2 has a real page to
            // open.
            await AddPage(client, _details.Id, 1);
            await AddPage(client, _details.Id, 2);
            // Syncs so the documents and pages are available locally before the tests navigate to
            // them.
            await app.Resolve<GlobalSyncService>().Sync(true, true, true);
            return app;
        }

        /// <summary>
        /// The system's "open with": records the file it was given.
        /// </summary>
        private class TestFileManager : IFileManager
        {
            /// <summary>
            /// Holds the last path given to OpenWith.
            /// </summary>
            public string Opened { get; private set; }

            /// <summary>
            /// Records the path and returns null, as nothing needs to be disposed.
            /// </summary>
            public IDisposable OpenWith(string path, object originatingView = null)
            {
                Opened = path;
                return null;
            }

            /// <summary>
            /// Only opening files and checking whether a file exists are used by these tests; the
            /// other members throw.
            /// </summary>
            public Task<SelectFileResult[]> SelectFiles(string filter = null, bool multiselect = true) => throw new NotSupportedException();

            public bool FileExists(string path) => File.Exists(path);

            public void SaveFile(string path, byte[] data) => throw new NotSupportedException();

            public Task CopyFile(string source, string destination) => throw new NotSupportedException();

            public bool DeleteFile(string path) => throw new NotSupportedException();

            public Task DownloadFileTo(string filename, Func<Stream, Task> contentProvider) => throw new NotSupportedException();
        }

        /// <summary>
        /// Puts a 400 by 300 page on the server, with an image file id built from the document id
        /// and page number.
        /// </summary>
        private static Task AddPage(ApiClient client, Guid documentId, int number)
        {
            var page = new DocumentPage { Id = Guid.NewGuid(), DocumentId = documentId, Number = number, ImageFileId = $"{documentId}-{number}", Width = 400, Height = 300 };
            return client.Put("pages", page.Id.ToString(), page);
        }
    }
}
