/*
 * Base of the menus for a document or file in the browser. Prepare stores the item, and every
 * command reads its document through it, so Prepare must run first. Entries that navigate close
 * the menu first and then open the next screen. The offline entries do their work first, update
 * the item's download status for the list, and close afterwards.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client.Entities;
using LannoDor.Core.PresentationHints;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.Browse
{
    /// <summary>
    /// What the document and file menus share: the item's details, its revisions, its offline
    /// copy, sharing and favourites. Each entry closes the menu.
    /// </summary>
    public abstract class DocumentItemMenuViewModel : BaseViewModel, IMvxViewModel<DocumentItemViewModel>
    {
        protected DocumentItemMenuViewModel(DocumentService documentService, IMvxNavigationService navigationService)
        {
            DocumentService = documentService;
            NavigationService = navigationService;
            RevisionsCommand = new MvxAsyncCommand(() => CloseAndNavigate<FileRevisionsViewModel, Document>(Document));
            AddToFavoritesCommand = new MvxAsyncCommand(() => CloseAndNavigate<AddToFavoriteViewModel, SelectableDownloadableItemViewModel>(Item));
            MakeAvailableOfflineCommand = new MvxAsyncCommand(async () =>
            {
                await DocumentService.MakeAvailableOffline(Document);
                // The status is read back from the service after the call rather than set to a
                // fixed value, so the item shows whatever state the service reports.
                Item.DownloadStatus = DocumentService.GetDownloadStatus(Document.Id);
                await CloseCommand.ExecuteAsync();
            });
            RemoveOfflineCommand = new MvxAsyncCommand(async () =>
            {
                await DocumentService.RemoveOffline(Document);
                // Unknown is the one status IsAvailableOffline treats as not offline, so the item
                // shows as online-only again.
                Item.DownloadStatus = DownloadStatus.Unknown;
                await CloseCommand.ExecuteAsync();
            });
            ShareCommand = new MvxAsyncCommand(async () =>
            {
                await CloseCommand.ExecuteAsync();
                // The share popover is requested after the menu has closed. Its subject is the
                // bare name, while the message gets the name plus extension, so "Plan" with ".pdf"
                // appears as "Plan.pdf".
                await NavigationService.ChangePresentation(new ShowShareMessagePopoverViewModelHint
                {
                    Subject = Document.Name,
                    Message = string.Format(Strings.document_share_message, Document.Name + Document.FileExtension)
                });
            });
            CloseCommand = new MvxAsyncCommand(() => NavigationService.Close(this));
        }

        public DocumentItemViewModel Item { get; private set; }

        public Document Document => Item.Document;

        public bool IsAvailableOffline => Item.DownloadStatus != DownloadStatus.Unknown;

        public bool CanMakeAvailableOffline => !IsAvailableOffline;

        public MvxAsyncCommand RevisionsCommand { get; }

        public MvxAsyncCommand AddToFavoritesCommand { get; }

        public MvxAsyncCommand MakeAvailableOfflineCommand { get; }

        public MvxAsyncCommand RemoveOfflineCommand { get; }

        public MvxAsyncCommand ShareCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        protected DocumentService DocumentService { get; }

        protected IMvxNavigationService NavigationService { get; }

        public void Prepare(DocumentItemViewModel item) => Item = item;

        /// <summary>
        /// Closing is awaited before navigating, so the menu is gone before the revisions or
        /// favourite screen is shown.
        /// </summary>
        protected async Task CloseAndNavigate<TViewModel, TParameter>(TParameter parameter) where TViewModel : IMvxViewModel<TParameter>
        {
            await CloseCommand.ExecuteAsync();
            await NavigationService.Navigate<TViewModel, TParameter>(parameter);
        }
    }
}
