using LannoDor.Client.Api.Http;
using LannoDor.Client.Entities;
using LannoDor.Core.Messages;
using LannoDor.Database.Repositories;
using MvvmCross.Plugin.Messenger;

namespace LannoDor.Core.Services
{
    /// <summary>
    /// Hyperlinks and smart links of documents' pages, kept on the service (collection
    /// "hyperlinks") and in the local store, which answers while the service is out of reach.
    /// Every change is announced with HyperlinkChangedMessage.
    /// </summary>
    public class HyperlinkService
    {
        public const string Collection = "hyperlinks";

        private readonly ApiClient _client;
        private readonly EntityRepository _repository;
        private readonly IMvxMessenger _messenger;

        public HyperlinkService(ApiClient client, EntityRepository repository, IMvxMessenger messenger)
        {
            _client = client;
            _repository = repository;
            _messenger = messenger;
        }

        public Task<List<Hyperlink>> GetHyperlinks(Guid documentId, int pageIndex) =>
            _repository.FetchAndStore(() => _client.GetList<Hyperlink>(Collection, default, ("documentId", documentId), ("pageIndex", pageIndex)),
                h => h.DocumentId == documentId && h.PageIndex == pageIndex, h => h.Id);

        /// <summary>
        /// Saves a new or changed link; a link without a target is refused.
        /// </summary>
        public async Task Save(Hyperlink hyperlink)
        {
            if (hyperlink.TargetDocumentId == null)
                throw new InvalidOperationException("A hyperlink needs a target document.");
            if (hyperlink.Id == Guid.Empty)
                hyperlink.Id = Guid.NewGuid();
            await _client.Put(Collection, hyperlink.Id.ToString(), hyperlink);
            _repository.Save(hyperlink.Id, hyperlink);
            _messenger.Publish(new HyperlinkChangedMessage(this, hyperlink, false));
        }

        public async Task Delete(Hyperlink hyperlink)
        {
            await _client.Delete($"api/{Collection}/{hyperlink.Id}");
            _repository.Delete<Hyperlink>(hyperlink.Id);
            _messenger.Publish(new HyperlinkChangedMessage(this, hyperlink, true));
        }

        /// <summary>
        /// The document from the local store, else from the service; null when it is gone.
        /// </summary>
        public async Task<Document> GetDocument(Guid id)
        {
            var document = _repository.Get<Document>(id);
            if (document != null)
                return document;
            try
            {
                return await _client.Get<Document>($"api/documents/{id}");
            }
            catch (HttpRequestException)
            {
                return null;
            }
        }
    }
}
