/*
 * Tests the document viewer and related services against a signed-in ServerFixture that Start
 * seeds with the two pages of the plan document, each carrying sheet text and a two-byte image
 * file. Open builds a DocumentViewerViewModel through MvvmCross IoC, prepares it with a document
 * and awaits Initialize, which must finish before page counts, tiles or search results can be
 * read. Each test disposes its fixture through await using.
 */
using LannoDor.Client.Api.Http;
using LannoDor.Client.Entities;
using LannoDor.Client.Entities.Annotations;
using LannoDor.Client.Entities.SheetText;
using LannoDor.Core.DownloadCacheEx;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Viewer;
using LannoDor.Core.ViewModels.Viewer.Popovers;
using MvvmCross;
using static LannoDor.Core.Tests.TestNavigation;
using Point = LannoDor.Client.Entities.Annotations.Point;

namespace LannoDor.Core.Tests
{
    public class ViewerTests
    {
        /// <summary>
        /// The pages and revisions seeded by the tests point at this Id. xUnit builds a new test
        /// class for each test, so every test gets its own Guid.
        /// </summary>
        private readonly Document _plan = new() { Id = Guid.NewGuid(), ProjectId = Guid.NewGuid(), Name = "A-101 Plan", Width = 1000, Height = 800 };

        [Fact]
        public async Task OpeningATwoPageDocumentShowsPage1AndNextPageMovesToPage2AndStopsThere()
        {
            await using var app = await Start();
            var viewer = await Open(_plan);
            Assert.Equal((1, 2), (viewer.PageNumber, viewer.PageCount));

            // Executing twice from page 1 checks that the second call does not go past the last
            // page.
            viewer.NextPageCommand.Execute();
            viewer.NextPageCommand.Execute();

            Assert.Equal(2, viewer.PageNumber);
            Assert.False(viewer.NextPageCommand.CanExecute());
        }

        [Fact]
        public async Task PreviousPageOnPage1DoesNothing()
        {
            await using var app = await Start();
            var viewer = await Open(_plan);

            viewer.PreviousPageCommand.Execute();

            // A last URL segment of "page-1" shows that the tile still uses page 1's image.
            Assert.Equal((1, "page-1"), (viewer.PageNumber, viewer.Tiles.Tiles.Single().ImageUrl.Segments.Last()));
        }

        [Fact]
        public async Task TheTilesOfAPageComeFromThatPagesImage()
        {
            await using var app = await Start();
            var viewer = await Open(_plan);

            // The argument is a zero-based page index, so 1 selects the second page.
            viewer.ChangeOnSwipePage.Execute(1);

            var tile = Assert.Single(viewer.Tiles.Tiles);
            Assert.Equal(app.Resolve<ApiClient>().FileUrl("page-2"), tile.ImageUrl);
            // Start stored the bytes [2, 2] for page 2, so this confirms that the cache downloaded
            // that page's file.
            Assert.Equal([2, 2], await File.ReadAllBytesAsync(app.Resolve<ILannoDorFileDownloadCache>().GetOrDownloadTile(tile.ImageUrl)));
        }

        [Fact]
        public async Task ASearchFindsTheSheetTextMatchesAndAnEmptyQueryClearsThem()
        {
            await using var app = await Start();
            var viewer = await Open(_plan);

            // "door" matches "Door D1" and "DOOR schedule" but not "Wall", so matching ignores
            // case. The results are copied to a list before the query is cleared, because clearing
            // empties SearchResults.
            viewer.SearchText = "door";
            viewer.SearchCommand.Execute();
            var found = viewer.SearchResults.Select(r => (r.PageIndex, r.Text)).ToList();
            viewer.SearchText = "";
            viewer.SearchCommand.Execute();

            Assert.Equal([(1, "Door D1"), (2, "DOOR schedule")], found);
            Assert.Empty(viewer.SearchResults);
        }

        [Fact]
        public async Task ADocumentViewedIsFirstInRecentlyViewed()
        {
            await using var app = await Start();
            var viewer = await Open(_plan);
            var details = new Document { Id = Guid.NewGuid(), ProjectId = _plan.ProjectId, Name = "A-501 Details" };

            // Opening a second document from the viewer should place it ahead of the plan.
            await viewer.OpenDocumentCommand.ExecuteAsync(details);

            Assert.Equal(["A-501 Details", "A-101 Plan"], app.Resolve<DocumentViewerService>().GetRecentlyViewed().Select(d => d.Name));
        }

        [Fact]
        public async Task OnAnOlderRevisionTheRevisionsAreThoseOfItsDocument()
        {
            await using var app = await Start();
            var older = new Document { Id = Guid.NewGuid(), ProjectId = _plan.ProjectId, Name = "A-101 rev 1" };
            // Both revisions belong to the plan: number 1 points at the older document and number
            // 2 at the plan itself.
            foreach (var (number, document) in new[] { (1, older), (2, _plan) })
            {
                var revision = new DocumentRevision { Id = Guid.NewGuid(), DocumentId = _plan.Id, RevisionDocumentId = document.Id, Number = number };
                await app.Resolve<ApiClient>().Put("revisions", revision.Id.ToString(), revision);
            }

            var revisions = Mvx.IoCProvider.IoCConstruct<DocumentRevisionsViewModel>();
            // The revisions view model is prepared from a viewer open on the older document. The
            // expected order puts the higher revision number first.
            revisions.Prepare(await Open(older));
            await revisions.Initialize();

            Assert.Equal([_plan.Id, older.Id], revisions.Revisions.Select(r => r.RevisionDocumentId));
            Assert.True(revisions.OpenRevisionCommand.CanExecute(revisions.Revisions[0]));
        }

        [Fact]
        public async Task ThePhotosChosenForAPhotoPinAreSavedOnIt()
        {
            await using var app = await Start();
            // Registered after Start, so this replaces any photo manager the fixture set up.
            Mvx.IoCProvider.RegisterSingleton<IPhotoManager>(new ServerFixture.TestPhotoManager());
            var details = new Document { Id = Guid.NewGuid(), ProjectId = _plan.ProjectId, Name = "A-501 Details" };
            await Open(details);
            var service = app.Resolve<AnnotationService>();
            await service.Open(details, 0);

            service.SelectTool(AnnotationType.Photo);
            // A touch that starts and is released at the same point with the Photo tool places one
            // pin. The release result carries it.
            service.ReceiveTouch(new Point(50, 50), TouchState.Started);
            var pin = service.ReceiveTouch(new Point(50, 50), TouchState.Released).ModifiedAnnotations.Single();
            // Closing the photo picker with two ids hands them back as its result.
            await Navigation.Close<IReadOnlyList<string>>(Presenter.Shown.OfType<SelectPhotoViewModel>().Single(), ["p1", "p2"]);
            // The ids reach the pin asynchronously after the picker closes, so the test polls for
            // at most 100 × 20 ms = 2 s.
            for (var i = 0; i < 100 && pin.Model.PhotoIds.Count == 0; i++)
                await Task.Delay(20);
            await service.WhenSaved();

            // Reopening after WhenSaved reloads the annotations, so the check reads saved data
            // rather than the in-memory pin.
            await service.Open(details, 0);
            Assert.Equal(["p1", "p2"], service.Annotations.Single(a => a.Id == pin.Id).Model.PhotoIds);
        }

        /// <summary>
        /// Signed in, with the plan's two pages and their images on the service.
        /// </summary>
        private async Task<ServerFixture> Start()
        {
            var app = await ServerFixture.StartSignedIn();
            var client = app.Resolve<ApiClient>();
            for (var number = 1; number <= 2; number++)
            {
                // Page 1 gets "Door D1" and page 2 gets "DOOR schedule". Each page also gets a
                // "Wall" text that a "door" search must skip.
                var text = new SheetText { Text = number == 1 ? "Door D1" : "DOOR schedule", X = 10, Y = 10, Width = 50, Height = 10 };
                var page = new DocumentPage { Id = Guid.NewGuid(), DocumentId = _plan.Id, Number = number, ImageFileId = $"page-{number}", Width = 4000, Height = 3200, Texts = [text, new SheetText { Text = "Wall" }] };
                await client.Put("pages", page.Id.ToString(), page);
                // Page n's image is the two bytes [n, n], so a downloaded tile shows which page it
                // came from.
                await client.PutFile(page.ImageFileId, [(byte)number, (byte)number]);
            }

            return app;
        }

        private static async Task<DocumentViewerViewModel> Open(Document document)
        {
            // IoCConstruct supplies the view model's registered dependencies.
            var viewer = Mvx.IoCProvider.IoCConstruct<DocumentViewerViewModel>();
            viewer.Prepare(document);
            await viewer.Initialize();
            return viewer;
        }
    }
}
