using System.IO.Compression;
using LannoDor.Client.Entities;
using LannoDor.Core.Messages.Documents;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Database.Entities;
using LannoDor.Database.Repositories;
using MvvmCross;
using MvvmCross.Plugin.Messenger;

namespace LannoDor.Core.Services
{
    /// <summary>
    /// A document's offline files live in Offline/{accountId}/{documentId} in the data folder; a
    /// downloaded zip archive is unpacked there. The state of each download is kept as an
    /// OfflineDocument in the local store.
    /// </summary>
    public class DocumentDownloadService : IDocumentDownloadService
    {
        private const int MaxRetries = 3;

        private readonly IStorageLocationService _storageLocationService;
        private readonly IAccountService _accountService;
        private readonly EntityRepository _repository;
        private readonly IMvxMessenger _messenger;

        public DocumentDownloadService(IStorageLocationService storageLocationService, IAccountService accountService, EntityRepository repository, IMvxMessenger messenger)
        {
            _storageLocationService = storageLocationService;
            _accountService = accountService;
            _repository = repository;
            _messenger = messenger;
        }

        public string GetOfflineFolder(Account account, Guid documentId) =>
            Path.Combine(_storageLocationService.GetPersistentDataPath(), "Offline", account.Id, documentId.ToString());

        /// <summary>
        /// The platform session asks for the path as the file's transfer starts: the document is
        /// in progress from then. The file keeps the document's extension, so the system can choose
        /// its program.
        /// </summary>
        public string GetOfflineFilePathFromUrl(Account account, Guid documentId, string url)
        {
            var offlineDocument = _repository.Get<OfflineDocument>(documentId) ?? new OfflineDocument { DocumentId = documentId };
            offlineDocument.Status = DownloadStatus.IsDownloadInProgress;
            SaveOfflineDocument(documentId, offlineDocument);
            var folder = GetOfflineFolder(account, documentId);
            Directory.CreateDirectory(folder);
            var fileName = Path.GetFileName(new Uri(url).AbsolutePath);
            fileName = string.IsNullOrEmpty(fileName) ? documentId.ToString() : fileName;
            // A url naming no extension (the service's files) gets the document's.
            return Path.Combine(folder, Path.HasExtension(fileName) ? fileName : fileName + _repository.Get<Document>(documentId)?.FileExtension);
        }

        public Task HandleFileDownloaded(Account account, Guid documentId, string filePath)
        {
            if (IsZipArchive(filePath))
            {
                ZipFile.ExtractToDirectory(filePath, Path.GetDirectoryName(filePath)!, true);
            }

            SaveOfflineDocument(documentId, new OfflineDocument { DocumentId = documentId, FilePath = filePath, Status = DownloadStatus.IsDownloaded });
            return Task.CompletedTask;
        }

        /// <summary>
        /// Queues the download again after a delay growing with each retry; after MaxRetries the
        /// document is marked as in error.
        /// </summary>
        public async Task RetryDownload(Account account, string url, Guid documentId)
        {
            var offlineDocument = _repository.Get<OfflineDocument>(documentId) ?? new OfflineDocument { DocumentId = documentId };
            offlineDocument.Retries++;
            offlineDocument.Status = offlineDocument.Retries > MaxRetries ? DownloadStatus.IsDownloadInError : DownloadStatus.IsDownloadPending;
            SaveOfflineDocument(documentId, offlineDocument);
            if (offlineDocument.Status == DownloadStatus.IsDownloadInError)
            {
                return;
            }

            await Task.Delay(TimeSpan.FromSeconds(2 * offlineDocument.Retries));
            var downloadService = Mvx.IoCProvider.Resolve<IPlatformDownloadService>();
            await downloadService.QueueFileToDownload(url, documentId, account);
            await downloadService.StartOrResumeSession();
        }

        /// <summary>
        /// Stores the state of the document's offline copy (null forgets it) and tells the screens
        /// listing the document.
        /// </summary>
        public void SaveOfflineDocument(Guid documentId, OfflineDocument offlineDocument)
        {
            if (offlineDocument == null)
            {
                _repository.Delete<OfflineDocument>(documentId);
            }
            else
            {
                _repository.Save(documentId, offlineDocument);
            }

            _messenger.Publish(new DocumentDownloadStatusChangedMessage(this, documentId, offlineDocument?.Status ?? DownloadStatus.Unknown));
        }

        /// <summary>
        /// Path of a file unpacked from the document's offline archive (not checked for existence).
        /// </summary>
        public string GetFilePathFromArchive(Guid documentId, string fileName) =>
            _accountService.Account == null ? null : Path.Combine(GetOfflineFolder(_accountService.Account, documentId), fileName);

        private static bool IsZipArchive(string filePath)
        {
            using var file = File.OpenRead(filePath);
            Span<byte> header = stackalloc byte[4];
            return file.Read(header) == 4 && header[0] == 'P' && header[1] == 'K' && header[2] == 3 && header[3] == 4;
        }
    }
}
