/*
 * Shares the current page of the DocumentViewerViewModel passed in Prepare, named after the
 * document and the page number. The image comes from local storage when the document is offline.
 * Otherwise it comes from the download cache, which fetches the page image URL when the image is
 * not already held.
 */
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Core.DownloadCacheEx;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.Viewer.Popovers
{
    /// <summary>
    /// Shares the image of the viewer's current page.
    /// </summary>
    public class ShareViewModel : ShareFileViewModel, IMvxViewModel<DocumentViewerViewModel>
    {
        private readonly ILannoDorFileDownloadCache _downloadCache;
        private readonly DocumentViewerService _viewerService;
        private DocumentViewerViewModel _viewer;

        public ShareViewModel(IDeviceInfo deviceInfo, IMvxNavigationService navigationService, ILannoDorFileDownloadCache downloadCache,
            DocumentViewerService viewerService) : base(deviceInfo, navigationService)
        {
            _downloadCache = downloadCache;
            _viewerService = viewerService;
        }

        /// <summary>
        /// For a document named Plan on page 3 this gives "Plan - 3"; ShareFileViewModel adds
        /// ".png" for the mail attachment.
        /// </summary>
        public override string FileName => $"{_viewer.Name} - {_viewer.PageNumber}";

        public void Prepare(DocumentViewerViewModel parameter) => _viewer = parameter;

        protected override Task<string> GetFilePath() =>
            _viewer.IsDocumentOffline
                ? Task.FromResult(_viewerService.GetOfflinePageImagePath(_viewer.CurrentPage))
                : _downloadCache.GetOrDownloadFile(_viewerService.GetPageImageUrl(_viewer.CurrentPage).AbsoluteUri);
    }
}
