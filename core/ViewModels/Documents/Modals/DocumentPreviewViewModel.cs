/*
 * Shows a document's thumbnail large in a modal and can hand over to the full viewer. Prepare
 * stores the document, then Initialize asks the download cache for the thumbnail URL's local file
 * and sets ImagePath when it is ready. A failed HTTP request is only logged and leaves ImagePath
 * null. Opening first closes this modal and then navigates to the viewer with the same document.
 * It can run only when the document is null or not marked restricted.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client;
using LannoDor.Client.Entities;
using LannoDor.Core.DownloadCacheEx;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Viewer;

namespace LannoDor.Core.ViewModels.Documents.Modals
{
    /// <summary>
    /// A drawing's thumbnail shown large, with the way into the viewer (not for a restricted one).
    /// </summary>
    public class DocumentPreviewViewModel : BaseViewModel, IMvxViewModel<Document>
    {
        private readonly DocumentService _documentService;
        private readonly ILannoDorFileDownloadCache _downloadCache;
        private string _imagePath;

        public DocumentPreviewViewModel(DocumentService documentService, ILannoDorFileDownloadCache downloadCache, IMvxNavigationService navigationService)
        {
            _documentService = documentService;
            _downloadCache = downloadCache;
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
            OpenCommand = new MvxAsyncCommand(async () =>
            {
                await CloseCommand.ExecuteAsync();
                await navigationService.Navigate<DocumentViewerViewModel, Document>(Document);
            }, () => Document?.IsRestricted != true);
        }

        public Document Document { get; private set; }

        /// <summary>
        /// The image's local file once downloaded.
        /// </summary>
        public string ImagePath
        {
            get => _imagePath;
            private set => SetProperty(ref _imagePath, value);
        }

        public MvxAsyncCommand OpenCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        public void Prepare(Document document) => Document = document;

        public override async Task Initialize()
        {
            try
            {
                // Only HttpRequestException is caught here. Any other failure from the cache or
                // the URL lookup propagates out of Initialize.
                ImagePath = await _downloadCache.GetOrDownloadFile(_documentService.GetThumbnailUrl(Document));
            }
            catch (HttpRequestException e)
            {
                e.LogException("The preview could not be downloaded");
            }
        }
    }
}
