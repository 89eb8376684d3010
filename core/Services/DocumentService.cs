using LannoDor.Client.Api.Http;
using LannoDor.Client.Entities;
using LannoDor.Core.DownloadCacheEx;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Database.Entities;
using LannoDor.Database.Repositories;
using MvvmCross;

namespace LannoDor.Core.Services
{
    /// <summary>
    /// A project's folders and documents as synced into the local store, their files and their
    /// offline copies. A document's file is the service file named by its id, its thumbnail the
    /// file "{id}-thumbnail".
    /// </summary>
    public class DocumentService
    {
        private readonly EntityRepository _repository;
        private readonly ApiClient _client;
        private readonly ILannoDorFileDownloadCache _downloadCache;
        private readonly DocumentDownloadService _documentDownloadService;
        private readonly IAccountService _accountService;
        private readonly DocumentViewerService _viewerService;

        public DocumentService(EntityRepository repository, ApiClient client, ILannoDorFileDownloadCache downloadCache,
            DocumentDownloadService documentDownloadService, IAccountService accountService, DocumentViewerService viewerService)
        {
            _viewerService = viewerService;
            _repository = repository;
            _client = client;
            _downloadCache = downloadCache;
            _documentDownloadService = documentDownloadService;
            _accountService = accountService;
        }

        public List<Folder> GetFolders(Guid projectId) => _repository.GetAll<Folder>().Where(f => f.ProjectId == projectId).ToList();

        public List<Document> GetDocuments(Guid projectId) => _repository.GetAll<Document>().Where(d => d.ProjectId == projectId).ToList();

        public Folder GetFolder(Guid id) => _repository.Get<Folder>(id);

        public Document GetDocument(Guid id) => _repository.Get<Document>(id);

        public DownloadStatus GetDownloadStatus(Guid documentId) => _repository.Get<OfflineDocument>(documentId)?.Status ?? DownloadStatus.Unknown;

        public string GetThumbnailUrl(Document document) => _client.FileUrl(document.Id + "-thumbnail").AbsoluteUri;

        /// <summary>
        /// Queues the document's file in the platform's download session; it is kept in the
        /// offline folder once downloaded (DocumentDownloadService). The pages are stored for the
        /// viewer to read offline.
        /// </summary>
        public async Task MakeAvailableOffline(Document document)
        {
            await _viewerService.GetPages(document.Id);
            _documentDownloadService.SaveOfflineDocument(document.Id, new OfflineDocument { DocumentId = document.Id, Status = DownloadStatus.IsDownloadPending });
            var downloadService = Mvx.IoCProvider.Resolve<IPlatformDownloadService>();
            await downloadService.QueueFileToDownload(_client.AuthorizedFileUrl(document.Id.ToString()).AbsoluteUri, document.Id);
            await downloadService.StartOrResumeSession();
        }

        public async Task RemoveOffline(Document document)
        {
            await Mvx.IoCProvider.Resolve<IPlatformDownloadService>().CancelDownload(document.Id);
            _documentDownloadService.SaveOfflineDocument(document.Id, null);
            var folder = _accountService.Account == null ? null : _documentDownloadService.GetOfflineFolder(_accountService.Account, document.Id);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// The document's revisions, newest first (read as the viewer reads them).
        /// </summary>
        public Task<List<DocumentRevision>> GetRevisions(Guid documentId) => _viewerService.GetRevisions(documentId);

        /// <summary>
        /// Opens the document's file with the system's program.
        /// </summary>
        public async Task OpenFile(Document document) => Mvx.IoCProvider.Resolve<IFileManager>().OpenWith(await GetFile(document));

        /// <summary>
        /// The document's file on this machine, named with its extension: its offline copy, else the
        /// cached download.
        /// </summary>
        public async Task<string> GetFile(Document document)
        {
            var offline = _repository.Get<OfflineDocument>(document.Id);
            if (offline?.Status == DownloadStatus.IsDownloaded && File.Exists(offline.FilePath))
            {
                return offline.FilePath;
            }

            return await _downloadCache.GetOrDownloadFile(_client.FileUrl(document.Id.ToString()).AbsoluteUri, fileExtension: document.FileExtension);
        }
    }
}
