/*
 * Acts on the folder browser it is prepared with. Its entries set the browser's list or thumbnail
 * mode, or close this menu and open the favourite screen for the open folder or the shared
 * favourites of its project. Prepare must run first, since every entry reads the stored browser.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client.Entities;
using LannoDor.Core.ViewModels.Favorites;

namespace LannoDor.Core.ViewModels.Browse
{
    /// <summary>
    /// The browser's menu: list or thumbnails, the open folder to the favourites, the shared
    /// favourites. Each entry closes the menu.
    /// </summary>
    public class FolderViewMenuViewModel : BaseViewModel, IMvxViewModel<FolderViewModel>
    {
        private readonly IMvxNavigationService _navigationService;
        private FolderViewModel _folder;

        public FolderViewMenuViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
            ShowListCommand = new MvxAsyncCommand(() => SetListMode(true));
            ShowThumbnailsCommand = new MvxAsyncCommand(() => SetListMode(false));
            AddFolderToFavoritesCommand = new MvxAsyncCommand(async () =>
            {
                await CloseCommand.ExecuteAsync();
                // The open folder is wrapped as a folder item, so the favourite screen saves it
                // with the folder type.
                await _navigationService.Navigate<AddToFavoriteViewModel, SelectableDownloadableItemViewModel>(new FolderItemViewModel(_folder.CurrentFolder));
            });
            ManageSharedFavoritesCommand = new MvxAsyncCommand(async () =>
            {
                await CloseCommand.ExecuteAsync();
                // The project comes from the browser, not from the open folder, so this entry also
                // works at the project's top level.
                await _navigationService.Navigate<ManageSharedFavoritesViewModel, Project>(_folder.Project);
            });
            CloseCommand = new MvxAsyncCommand(() => _navigationService.Close(this));
        }

        /// <summary>
        /// A folder is open (the project's top level can't be a favourite).
        /// </summary>
        public bool CanAddFolderToFavorites => _folder.CurrentFolder != null;

        public MvxAsyncCommand ShowListCommand { get; }

        public MvxAsyncCommand ShowThumbnailsCommand { get; }

        public MvxAsyncCommand AddFolderToFavoritesCommand { get; }

        public MvxAsyncCommand ManageSharedFavoritesCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        public void Prepare(FolderViewModel folder) => _folder = folder;

        private Task SetListMode(bool isListMode)
        {
            // Both the list and thumbnail entries run through here: the browser's mode is set, and
            // then the menu closes.
            _folder.IsListMode = isListMode;
            return CloseCommand.ExecuteAsync();
        }
    }
}
