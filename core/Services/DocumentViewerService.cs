using LannoDor.Client.Api.Http;
using LannoDor.Client.Entities;
using LannoDor.Client.Entities.SheetText;
using LannoDor.Core.ViewModels.Browse;
using LannoDor.Database.Entities;
using LannoDor.Database.Repositories;

namespace LannoDor.Core.Services
{
    /// <summary>
    /// What the viewer reads of a document: its pages (collection "pages") and revisions
    /// (collection "revisions"), kept in the local store, which answers while the service is out
    /// of reach; the page images, which the download cache keeps; the text search; and the
    /// account's recently viewed documents.
    /// </summary>
    public class DocumentViewerService
    {
        public const int MaxRecentlyViewed = 10;

        private readonly ApiClient _client;
        private readonly EntityRepository _repository;
        private readonly IAccountService _accountService;
        private readonly DocumentDownloadService _documentDownloadService;

        public DocumentViewerService(ApiClient client, EntityRepository repository, IAccountService accountService,
            DocumentDownloadService documentDownloadService)
        {
            _client = client;
            _repository = repository;
            _accountService = accountService;
            _documentDownloadService = documentDownloadService;
        }

        public async Task<List<DocumentPage>> GetPages(Guid documentId) =>
            (await Fetch<DocumentPage>("pages", documentId, p => p.DocumentId, p => p.Id)).OrderBy(p => p.Number).ToList();

        /// <summary>
        /// The latest first.
        /// </summary>
        public async Task<List<DocumentRevision>> GetRevisions(Guid documentId) =>
            (await Fetch<DocumentRevision>("revisions", documentId, r => r.DocumentId, r => r.Id)).OrderByDescending(r => r.Number).ToList();

        /// <summary>
        /// The document that the given one is a revision of; the given one when it is none.
        /// </summary>
        public async Task<Guid> GetRevisedDocumentId(Guid documentId) =>
            (await _repository.FetchAndStore(() => _client.GetList<DocumentRevision>("revisions", default, ("revisionDocumentId", documentId)),
                r => r.RevisionDocumentId == documentId, r => r.Id)).FirstOrDefault()?.DocumentId ?? documentId;

        public Uri GetPageImageUrl(DocumentPage page) => _client.FileUrl(page.ImageFileId);

        /// <summary>
        /// The page's image in the document's offline archive, when the document was downloaded
        /// for offline use.
        /// </summary>
        public string GetOfflinePageImagePath(DocumentPage page) =>
            _documentDownloadService.GetFilePathFromArchive(page.DocumentId, Path.GetFileName(GetPageImageUrl(page).AbsolutePath));

        public TileCollection GetTiles(DocumentPage page) => TileCollection.FromPageImage(GetPageImageUrl(page));

        /// <summary>
        /// The document and the other drawings of its folder in the local store that the account
        /// may open, by name.
        /// </summary>
        public List<Document> GetFolderDocuments(Document document) =>
            _repository.GetAll<Document>().Where(d => d.ProjectId == document.ProjectId && d.FolderId == document.FolderId
                    && (d.Id == document.Id || !d.IsRestricted && !DocumentItemViewModel.IsFileDocument(d)))
                .OrderBy(d => d.Name, StringComparer.CurrentCultureIgnoreCase).ToList();

        /// <summary>
        /// The texts of the pages that contain the query, ignoring case; none for a blank query.
        /// </summary>
        public List<SheetText> Search(IEnumerable<DocumentPage> pages, string query)
        {
            if (string.IsNullOrWhiteSpace(query))
            {
                return new List<SheetText>();
            }

            return pages.SelectMany(page => page.Texts.Where(t => t.Text?.Contains(query.Trim(), StringComparison.CurrentCultureIgnoreCase) == true)
                .Select(t =>
                {
                    t.PageIndex = page.Number;
                    return t;
                })).ToList();
        }

        public List<Document> GetRecentlyViewed()
        {
            var account = _accountService.Account;
            return account == null ? new List<Document>() : _repository.Get<RecentlyViewedDocuments>(account.Id)?.Documents ?? new List<Document>();
        }

        /// <summary>
        /// Puts the document first in the recently viewed documents.
        /// </summary>
        public void AddRecentlyViewed(Document document)
        {
            var account = _accountService.Account;
            if (account == null)
            {
                return;
            }

            var documents = GetRecentlyViewed().Where(d => d.Id != document.Id).Prepend(document).Take(MaxRecentlyViewed).ToList();
            _repository.Save(account.Id, new RecentlyViewedDocuments { Documents = documents });
        }


        /// <summary>
        /// The document's items from the service, stored locally; the stored ones when the
        /// service can't be reached.
        /// </summary>
        private Task<List<T>> Fetch<T>(string collection, Guid documentId, Func<T, Guid> documentIdOf, Func<T, Guid> id) =>
            _repository.FetchAndStore(() => _client.GetList<T>(collection, default, ("documentId", documentId)), i => documentIdOf(i) == documentId, i => id(i));
    }
}
