using System.Collections.ObjectModel;
using LannoDor.Client.Api.Http;
using LannoDor.Client.Entities;
using LannoDor.Core.DownloadCacheEx;
using LannoDor.Core.Services.Entities;
using LannoDor.Core.ViewModels.PhotosExplorer;
using LannoDor.Database.Repositories;

namespace LannoDor.Core.Services
{
    /// <summary>
    /// The photos one screen shows (each screen gets its own), newest first. Photos are kept on the
    /// service (collection "photos", the image in its files) and in the local store, which answers
    /// while the service is out of reach.
    /// </summary>
    public class PhotoService
    {
        public const string Collection = "photos";

        private static readonly byte[] JpegHeader = { 0xFF, 0xD8, 0xFF };
        private static readonly byte[] PngHeader = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        private readonly ApiClient _client;
        private readonly EntityRepository _repository;
        private readonly IAccountService _accountService;
        private readonly ILannoDorFileDownloadCache _downloadCache;

        public PhotoService(ApiClient client, EntityRepository repository, IAccountService accountService, ILannoDorFileDownloadCache downloadCache)
        {
            _client = client;
            _repository = repository;
            _accountService = accountService;
            _downloadCache = downloadCache;
        }

        public Guid ProjectId { get; private set; }

        public ObservableCollection<PhotoViewModel> PhotoViewModels { get; } = new();

        /// <summary>
        /// Lists the project's photos that keep accepts (all when null).
        /// </summary>
        public async Task Load(Guid projectId, Func<Photo, bool> keep = null)
        {
            ProjectId = projectId;
            var photos = await _repository.FetchAndStore(() => _client.GetList<Photo>(Collection, default, ("projectId", projectId)),
                p => p.ProjectId == projectId, p => p.Id);

            PhotoViewModels.Clear();
            foreach (var photo in photos.Where(keep ?? (_ => true)).OrderByDescending(p => p.CreatedAt))
                PhotoViewModels.Add(new PhotoViewModel(photo, _client.FileUrl(photo.FileId).AbsoluteUri));
        }

        /// <summary>
        /// Uploads the image as a new photo of the project and lists it first.
        /// </summary>
        public async Task<PhotoViewModel> Add(byte[] image, string name, PhotoSource source)
        {
            var photo = new Photo
            {
                Id = Guid.NewGuid(), ProjectId = ProjectId, FileId = Guid.NewGuid().ToString("N"), Name = name, Source = source,
                CreatedById = _accountService.Account?.Id, CreatedAt = DateTimeOffset.Now
            };
            await _client.PutFile(photo.FileId, image);
            await _client.Put(Collection, photo.Id.ToString(), photo);
            _repository.Save(photo.Id, photo);
            var item = new PhotoViewModel(photo, _client.FileUrl(photo.FileId).AbsoluteUri);
            PhotoViewModels.Insert(0, item);
            return item;
        }

        /// <summary>
        /// Deletes the photo and its image from the service and the local store.
        /// </summary>
        public async Task Delete(PhotoViewModel item)
        {
            await _client.Delete($"api/{Collection}/{item.Photo.Id}");
            await _client.Delete("api/files/" + Uri.EscapeDataString(item.Photo.FileId));
            _repository.Delete<Photo>(item.Photo.Id);
            PhotoViewModels.Remove(item);
        }

        /// <summary>
        /// The image's file in the download cache, downloaded first when needed.
        /// </summary>
        public Task<string> GetLocalPath(PhotoViewModel item) => _downloadCache.GetOrDownloadFile(item.ImageUrl);

        /// <summary>
        /// True for JPEG and PNG content, the kinds of image a photo may be.
        /// </summary>
        public static bool IsImage(byte[] content) => StartsWith(content, JpegHeader) || StartsWith(content, PngHeader);

        public static FileType FileTypeOf(string path)
        {
            var header = new byte[PngHeader.Length];
            using (var file = File.OpenRead(path))
                file.ReadExactly(header, 0, Math.Min(header.Length, (int)file.Length));
            return StartsWith(header, PngHeader) ? FileType.Png : FileType.Jpg;
        }

        private static bool StartsWith(byte[] content, byte[] header) => content?.Length >= header.Length && content.AsSpan(0, header.Length).SequenceEqual(header);
    }
}
