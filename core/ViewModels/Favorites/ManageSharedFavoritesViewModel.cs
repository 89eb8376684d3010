/*
 * Lists the project's favourites that the signed-in account owns and has shared. From there the
 * user can change who each one is shared with or make it private again. Prepare must supply the
 * project before Initialize loads the list from the favourites service. Editing users navigates to
 * the user picker, and when this view appears again the list is reloaded without waiting. Stopping
 * sharing saves the favourite and reloads on success, or shows an unreachable-service message.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client;
using LannoDor.Client.Entities;
using LannoDor.Core.Extensions;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.Favorites
{
    /// <summary>
    /// The account's favourites of the project shared with chosen users: change the users or
    /// stop sharing.
    /// </summary>
    public class ManageSharedFavoritesViewModel : BaseViewModel, IMvxViewModel<Project>
    {
        private readonly FavoritesService _favoritesService;
        private readonly IAccountService _accountService;
        private Project _project;
        private IReadOnlyList<Favorite> _favorites = [];
        private string _errorMessage;

        public ManageSharedFavoritesViewModel(FavoritesService favoritesService, IAccountService accountService, IMvxNavigationService navigationService)
        {
            _favoritesService = favoritesService;
            _accountService = accountService;
            EditUsersCommand = new MvxAsyncCommand<Favorite>(favorite => navigationService.Navigate<SelectUsersForSharedFavoriteViewModel, Favorite>(favorite));
            StopSharingCommand = new MvxAsyncCommand<Favorite>(StopSharing);
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public IReadOnlyList<Favorite> Favorites
        {
            get => _favorites;
            private set => SetProperty(ref _favorites, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            private set => SetProperty(ref _errorMessage, value);
        }

        public MvxAsyncCommand<Favorite> EditUsersCommand { get; }

        public MvxAsyncCommand<Favorite> StopSharingCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        public void Prepare(Project project) => _project = project;

        public override Task Initialize() => Load();

        /// <summary>
        /// Back from choosing the users: what changed is listed.
        /// </summary>
        public override void ViewWillAppear(bool isNew = false)
        {
            // Runs only when returning to an existing view; the first appearance is covered by
            // Initialize.
            if (!isNew)
            {
                Load().FireAndForget();
            }
        }

        private async Task Load()
        {
            var me = _accountService.Account?.Id;
            // The filtering happens here after the service call. Only favourites owned by this
            // account with Shared permission are kept, so ones shared with it by others are not
            // listed.
            Favorites = (await _favoritesService.GetFavorites(_project.Id))
                .Where(f => f.OwnerId == me && f.Permission == FavoritePermission.Shared).ToList();
        }

        private async Task StopSharing(Favorite favorite)
        {
            // The favourite is sent as private with an empty SharedWith. The reload after a
            // successful save then drops it from the list, which keeps only shared ones.
            favorite.Permission = FavoritePermission.Private;
            favorite.SharedWith = [];
            try
            {
                await _favoritesService.Save(favorite);
            }
            catch (HttpRequestException e)
            {
                // Only HTTP failures are caught, and this path returns before reloading the list.
                e.LogException("The favourite could not be changed");
                ErrorMessage = Strings.error_service_unreachable;
                return;
            }

            await Load();
        }
    }
}
