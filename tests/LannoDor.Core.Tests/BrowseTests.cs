/*
 * Drives folder browsing, offline availability and favorites against the test server. Start signs
 * in with TestDownloadService registered as the platform download service and puts the test
 * project on the server. Entities are created through ApiClient with Put, and Open loads a
 * FolderViewModel for the project and awaits its initialization. TestDownloadService records every
 * queued download and, unless Held is set, fetches the files over HTTP and reports them to
 * IDocumentDownloadService, so tests decide when a download completes.
 */
using LannoDor.Client.Api.Http;
using LannoDor.Client.Entities;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Browse;
using LannoDor.Core.ViewModels.Documents.Popovers;
using LannoDor.Core.ViewModels.Favorites;
using MvvmCross;
using static LannoDor.Core.Tests.TestNavigation;

namespace LannoDor.Core.Tests
{
    public class BrowseTests
    {
        /// <summary>
        /// AccountId "1" matches the id of the signed-in test account, as AccountTests checks.
        /// </summary>
        private readonly Project _project = new() { Id = Guid.NewGuid(), AccountId = "1", Name = "Tower A" };
        /// <summary>
        /// This is the same instance Start registers, so tests can read Queued and toggle Held on
        /// it.
        /// </summary>
        private readonly TestDownloadService _downloads = new();

        [Fact]
        public async Task ASyncedProjectListsItsRootFolderItemsAndASubfoldersItems()
        {
            await using var app = await Start();
            // Only Plans and Site have no parent folder, so only they should appear at the project
            // root; Level 1 and A-101 live inside Plans.
            var plans = await Put("folders", new Folder { Id = Guid.NewGuid(), ProjectId = _project.Id, Name = "Plans" }, f => f.Id);
            await Put("folders", new Folder { Id = Guid.NewGuid(), ProjectId = _project.Id, ParentId = plans.Id, Name = "Level 1" }, f => f.Id);
            await Put("documents", new Document { Id = Guid.NewGuid(), ProjectId = _project.Id, Name = "Site" }, d => d.Id);
            await Put("documents", new Document { Id = Guid.NewGuid(), ProjectId = _project.Id, FolderId = plans.Id, Name = "A-101" }, d => d.Id);

            var browser = await Open();
            Assert.Equal("Plans", Assert.Single(browser.Folders).Name);
            Assert.Equal("Site", Assert.Single(browser.Documents).Name);

            // Opening a folder replaces the lists on the same view model with that folder's own
            // children.
            browser.OpenFolderCommand.Execute(browser.Folders[0]);

            Assert.Equal("Level 1", Assert.Single(browser.Folders).Name);
            Assert.Equal("A-101", Assert.Single(browser.Documents).Name);
        }

        [Fact]
        public async Task ADocumentMarkedForOfflineOpensWithTheServerStopped()
        {
            await using var app = await Start();
            var plan = await Put("documents", new Document { Id = Guid.NewGuid(), ProjectId = _project.Id, Name = "A-101", FileExtension = ".pdf" }, d => d.Id);
            // The file is stored under the document's id, which is the key the download later
            // fetches.
            await app.Resolve<ApiClient>().PutFile(plan.Id.ToString(), [1, 2, 3]);
            var item = Assert.Single((await Open()).Documents);

            // Held is false here, so the queued file has been fetched and handed over by the time
            // the command returns, as the status check below shows.
            await Load<DocumentMenuViewModel, DocumentItemViewModel>(item).MakeAvailableOfflineCommand.ExecuteAsync();

            Assert.Equal(plan.Id, Assert.Single(_downloads.Queued).DocumentId);
            Assert.Equal(DownloadStatus.IsDownloaded, item.DownloadStatus);
            // With the server stopped and the app restarted, GetFile can only succeed from the
            // offline copy written during the download.
            await app.Server.StopAsync();
            app.StartApp();
            Assert.Equal([1, 2, 3], await File.ReadAllBytesAsync(await app.Resolve<DocumentService>().GetFile(plan)));
        }

        [Fact]
        public async Task TheListedDocumentAndFolderFollowTheDownload()
        {
            await using var app = await Start();
            var plans = await Put("folders", new Folder { Id = Guid.NewGuid(), ProjectId = _project.Id, Name = "Plans" }, f => f.Id);
            var site = await Put("documents", new Document { Id = Guid.NewGuid(), ProjectId = _project.Id, Name = "Site", FileExtension = ".pdf" }, d => d.Id);
            var plan = await Put("documents", new Document { Id = Guid.NewGuid(), ProjectId = _project.Id, FolderId = plans.Id, Name = "A-101", FileExtension = ".pdf" }, d => d.Id);
            await app.Resolve<ApiClient>().PutFile(site.Id.ToString(), [1]);
            await app.Resolve<ApiClient>().PutFile(plan.Id.ToString(), [2]);
            var browser = await Open();
            // While Held is set, queued downloads stay unfetched, so the in-between statuses can
            // be observed.
            _downloads.Held = true;

            // Site is queued from its menu and the plan inside the Plans folder directly through
            // the service, so both paths reach the download queue.
            await Load<DocumentMenuViewModel, DocumentItemViewModel>(browser.Documents[0]).MakeAvailableOfflineCommand.ExecuteAsync();
            await app.Resolve<DocumentService>().MakeAvailableOffline(plan);
            // While nothing has been fetched, the document reports pending and the folder holding
            // the other queued document reports in progress.
            Assert.Equal(DownloadStatus.IsDownloadPending, browser.Documents[0].DownloadStatus);
            Assert.Equal(DownloadStatus.IsDownloadInProgress, browser.Folders[0].DownloadStatus);

            _downloads.Held = false;
            // Both queued files are now fetched and reported, which must move the listed document
            // to full progress and the folder to downloaded.
            await _downloads.StartOrResumeSession();
            Assert.Equal(1, browser.Documents[0].DownloadProgress);
            Assert.Equal(DownloadStatus.IsDownloaded, browser.Folders[0].DownloadStatus);
        }

        [Fact]
        public async Task AFavoriteIsAddedThenRemoved()
        {
            await using var app = await Start();
            await Put("folders", new Folder { Id = Guid.NewGuid(), ProjectId = _project.Id, Name = "Plans" }, f => f.Id);
            await Load<AddToFavoriteViewModel, SelectableDownloadableItemViewModel>((await Open()).Folders[0]).AddCommand.ExecuteAsync();

            // A fresh browser reloads favorites, showing the one added above was kept.
            var browser = await Open();
            var favorite = Assert.Single(browser.Favorites);
            Assert.Equal("Plans", favorite.Name);
            await browser.RemoveFavoriteCommand.ExecuteAsync(favorite);

            Assert.Empty(browser.Favorites);
            // Removing the favorite must also delete it on the server, not just from the list.
            Assert.Empty(await app.Resolve<ApiClient>().GetList<Favorite>("favorites", default));
        }

        [Fact]
        public async Task SharingAFavoriteWithNoUserChosenIsRefused()
        {
            await using var app = await Start();
            // The favorite points at a folder id that is not on the server; only its sharing state
            // matters here.
            var favorite = await app.Resolve<FavoritesService>().Add(_project.Id, Client.Entities.FavoriteItem.ItemType.Folder, Guid.NewGuid(), "Plans", FavoritePermission.Private);
            var share = Load<SelectUsersForSharedFavoriteViewModel, Favorite>(favorite);
            await share.InitializeTask;

            // Saving with no user selected must be refused.
            await share.SaveCommand.ExecuteAsync();

            Assert.Equal(Strings.favorite_share_error_no_user, share.ErrorMessage);
            // Because the save was refused, the favorite's permission on the server stays Private.
            Assert.Equal(FavoritePermission.Private, (await app.Resolve<ApiClient>().Get<Favorite>($"api/favorites/{favorite.Id}")).Permission);
        }

        private async Task<ServerFixture> Start()
        {
            // The download service is registered through the start callback so the app is built
            // with the test double.
            var app = await ServerFixture.StartSignedIn(ioc => ioc.RegisterSingleton<IPlatformDownloadService>(_downloads));
            await Put("projects", _project, p => p.Id);
            return app;
        }

        private async Task<FolderViewModel> Open()
        {
            var browser = Load<FolderViewModel, Project>(_project);
            await browser.InitializeTask;
            return browser;
        }

        /// <summary>
        /// Resolves ApiClient from the container on each call; the selector supplies the id that
        /// keys the entity on the server.
        /// </summary>
        private static Task<T> Put<T>(string collection, T entity, Func<T, Guid> id) =>
            Mvx.IoCProvider.Resolve<ApiClient>().Put(collection, id(entity).ToString(), entity);

        /// <summary>
        /// Stands in for the WPF download session: fetches each queued url with no Authorization
        /// header, as its WebClient does, and hands the file to the core.
        /// </summary>
        private class TestDownloadService : IPlatformDownloadService
        {
            /// <summary>
            /// Entries are never removed, so each call to StartOrResumeSession fetches every file
            /// queued so far.
            /// </summary>
            public List<(string Url, Guid DocumentId)> Queued { get; } = [];

            /// <summary>
            /// Queued files wait until the session is started again.
            /// </summary>
            public bool Held { get; set; }

            public Task QueueFileToDownload(string url, Guid documentId, Account account = null)
            {
                Queued.Add((url, documentId));
                return Task.CompletedTask;
            }

            /// <summary>
            /// For each queued file: ask the document service for its offline path, download the
            /// bytes with a new HttpClient, write them there, then report the finished file for the
            /// current account.
            /// </summary>
            public async Task StartOrResumeSession()
            {
                if (Held)
                    return;
                var account = Mvx.IoCProvider.Resolve<IAccountService>().Account;
                var documents = Mvx.IoCProvider.Resolve<IDocumentDownloadService>();
                foreach (var (url, documentId) in Queued)
                {
                    var path = documents.GetOfflineFilePathFromUrl(account, documentId, url);
                    await File.WriteAllBytesAsync(path, await new HttpClient().GetByteArrayAsync(url));
                    await documents.HandleFileDownloaded(account, documentId, path);
                }
            }

            /// <summary>
            /// Session lifecycle and cancellation have nothing to manage in this double, so they do
            /// nothing.
            /// </summary>
            public void CreateSession() { }

            public void EndSession() { }

            public Task SuspendSession() => Task.CompletedTask;

            public Task CancelDownload(Guid documentId) => Task.CompletedTask;

            public Task CancelDownload(IEnumerable<Guid> documentIds) => Task.CompletedTask;

            /// <summary>
            /// Always answers that a download should be restarted.
            /// </summary>
            public Task<bool> ShouldRestartDownload() => Task.FromResult(true);
        }
    }
}
