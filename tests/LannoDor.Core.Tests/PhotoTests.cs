/*
 * Tests the photo explorer against the server, using TestPhotoManager in place of the file dialog
 * and the camera; it returns whatever the test set in Files or Taken. Start registers that
 * instance in the container after navigation is registered and before sign-in. View models are
 * built directly with Load and a parameter, not through navigation. Explorers are reopened to read
 * back what was stored.
 */
using LannoDor.Client.Api.Http;
using LannoDor.Client.Entities;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels;
using LannoDor.Core.ViewModels.PhotosExplorer;
using LannoDor.Core.ViewModels.PhotosExplorer.Modals;
using LannoDor.Core.ViewModels.PhotosExplorer.Popovers;
using LannoDor.Core.ViewModels.Viewer.Popovers;
using static LannoDor.Core.Tests.TestNavigation;

namespace LannoDor.Core.Tests
{
    public class PhotoTests
    {
        private static readonly byte[] Jpeg = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2 };
        private static readonly byte[] Png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 3 };
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so each test gets a fresh
        /// project id. Account "1" is the id of the signed-in demo account.
        /// </summary>
        private readonly Project _project = new() { Id = Guid.NewGuid(), AccountId = "1", Name = "Tower A" };
        /// <summary>
        /// Shared with the container through Start, so values set here before a command reach the
        /// explorer.
        /// </summary>
        private readonly ServerFixture.TestPhotoManager _photoManager = new();

        [Fact]
        public async Task AddingTwoPhotosUploadsThemAndTheExplorerListsBothNewestFirst()
        {
            await using var app = await Start();
            await AddFiles(await Open(), ("north", Jpeg), ("south", Png));

            // A second explorer is opened so that the list is read back from storage rather than
            // from the one that added the photos.
            var explorer = await Open();
            // Added north and then south, the photos are expected newest first: south, then north.
            Assert.Equal(new[] { "south", "north" }, explorer.Photos.Select(p => p.Name));
            // Photos[0] is south, so its local file must hold the second array's bytes.
            Assert.Equal(Png, await File.ReadAllBytesAsync(await explorer.PhotoService.GetLocalPath(explorer.Photos[0])));
        }

        [Fact]
        public async Task TheSourceFilterKeepsOnlyTheChosenSource()
        {
            await using var app = await Start();
            var explorer = await Open();
            await AddFiles(explorer, ("plan", Png));
            // This result is marked as coming from the camera, while the file added above is not.
            _photoManager.Taken = new TakeOrSelectPhotoResult { PhotoBytes = Jpeg, IsFromCamera = true, OriginalFileName = "site" };
            await Load<AddPhotoMenuViewModel, BasePhotoViewModel>(explorer).TakePhotoCommand.ExecuteAsync();

            // Setting IsSelected on the camera source applies the filter right away, with no
            // command, leaving only the photo taken.
            Load<PhotosSourceFilterViewModel, PhotosExplorerViewModel>(explorer).Sources.Single(s => s.Name == Strings.photo_source_camera).IsSelected = true;

            Assert.Equal(PhotoSource.Camera, Assert.Single(explorer.Photos).Photo.Source);
        }

        [Fact]
        public async Task DeletingAPhotoRemovesItFromTheServer()
        {
            await using var app = await Start();
            var explorer = await Open();
            await AddFiles(explorer, ("north", Jpeg), ("south", Jpeg));
            // With the newest first, index 0 is south, the photo that gets deleted.
            var south = explorer.Photos[0];

            // The preview takes the explorer together with the photo, and the menu's delete acts
            // on that preview's photo.
            var preview = Load<PhotoPreviewViewModel, (BasePhotoViewModel, PhotoViewModel)>((explorer, south));
            await Load<PhotosMenuViewModel, PhotoPreviewViewModel>(preview).DeleteCommand.ExecuteAsync();

            var client = app.Resolve<ApiClient>();
            // The server's photo list for the project must hold only north.
            Assert.Equal("north", Assert.Single(await client.GetList<Photo>(PhotoService.Collection, default, ("projectId", _project.Id))).Name);
            // Downloading the deleted photo's file id must fail, which shows that the stored file
            // was removed as well as the record.
            await Assert.ThrowsAsync<HttpRequestException>(() => client.DownloadFile(client.FileUrl(south.Photo.FileId), Path.Combine(app.DataPath, "deleted")));
        }

        [Fact]
        public async Task AddingAFileThatIsNotAnImageIsRefusedWithItsMessage()
        {
            await using var app = await Start();
            var explorer = await Open();
            // The u8 literal gives the UTF-8 bytes of plain text, which is not an image.
            await AddFiles(explorer, ("notes", "minutes"u8.ToArray()));

            // The error text has the refused file's name filled into the format.
            Assert.Equal(string.Format(Strings.photo_error_not_an_image, "notes"), explorer.Error);
            // A fresh explorer lists nothing, so the refused file was never uploaded.
            Assert.Empty((await Open()).Photos);
        }

        private async Task<PhotosExplorerViewModel> Open()
        {
            var explorer = Load<PhotosExplorerViewModel, Project>(_project);
            // Awaiting InitializeTask makes sure the photos are loaded before the test reads or
            // adds any.
            await explorer.InitializeTask;
            return explorer;
        }

        private async Task AddFiles(BasePhotoViewModel photos, params (string Name, byte[] Bytes)[] files)
        {
            // Each file becomes a result with only its bytes and name, so IsFromCamera keeps its
            // default.
            _photoManager.Files = files.Select(f => new TakeOrSelectPhotoResult { PhotoBytes = f.Bytes, OriginalFileName = f.Name }).ToArray();
            await Load<AddPhotoMenuViewModel, BasePhotoViewModel>(photos).AddFilesCommand.ExecuteAsync();
        }

        private Task<ServerFixture> Start() => ServerFixture.StartSignedIn(ioc => ioc.RegisterSingleton<IPhotoManager>(_photoManager));
    }
}
