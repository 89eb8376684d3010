/*
 * Lets the user pick which accounts a favourite is shared with, then saves it as shared. Prepare
 * supplies the favourite. Initialize fetches the users from the favourites service and wraps each
 * in a selectable item, ticked when the favourite is already shared with that account, sorted by
 * name ignoring case. Save collects the ticked ids, refuses an empty choice, writes them to the
 * favourite and closes on success. Each failure sets ErrorMessage and keeps the view open.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client;
using LannoDor.Client.Entities;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.Favorites
{
    /// <summary>
    /// Shares a favourite with the users chosen; at least one must be.
    /// </summary>
    public class SelectUsersForSharedFavoriteViewModel : BaseViewModel, IMvxViewModel<Favorite>
    {
        private readonly FavoritesService _favoritesService;
        private readonly IMvxNavigationService _navigationService;
        private IReadOnlyList<SelectableUserViewModel> _users = [];
        private string _errorMessage;

        public SelectUsersForSharedFavoriteViewModel(FavoritesService favoritesService, IMvxNavigationService navigationService)
        {
            _favoritesService = favoritesService;
            _navigationService = navigationService;
            SaveCommand = new MvxAsyncCommand(Save);
            CloseCommand = new MvxAsyncCommand(() => _navigationService.Close(this));
        }

        public Favorite Favorite { get; private set; }

        public IReadOnlyList<SelectableUserViewModel> Users
        {
            get => _users;
            private set => SetProperty(ref _users, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            private set => SetProperty(ref _errorMessage, value);
        }

        public MvxAsyncCommand SaveCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        public void Prepare(Favorite favorite) => Favorite = favorite;

        public override async Task Initialize()
        {
            try
            {
                // A favourite that is not Shared starts with nobody ticked, even if its SharedWith
                // still holds ids.
                Users = (await _favoritesService.GetUsers())
                    .Select(a => new SelectableUserViewModel(a, Favorite.Permission == FavoritePermission.Shared && Favorite.SharedWith.Contains(a.Id)))
                    .OrderBy(u => u.Name, StringComparer.CurrentCultureIgnoreCase).ToList();
            }
            catch (HttpRequestException e)
            {
                e.LogException("The users could not be read");
                ErrorMessage = Strings.error_service_unreachable;
            }
        }

        private async Task Save()
        {
            // Takes the account id of each ticked item, in the displayed name order.
            var userIds = Users.Where(u => u.Selected).Select(u => u.Account.Id).ToList();
            // With nobody ticked, nothing is saved and the favourite is left unchanged.
            if (userIds.Count == 0)
            {
                ErrorMessage = Strings.favorite_share_error_no_user;
                return;
            }

            // The favourite given to Prepare is changed in place before the service call.
            Favorite.Permission = FavoritePermission.Shared;
            Favorite.SharedWith = userIds;
            try
            {
                await _favoritesService.Save(Favorite);
            }
            catch (HttpRequestException e)
            {
                e.LogException("The favourite could not be shared");
                ErrorMessage = Strings.error_service_unreachable;
                return;
            }

            // Reached only after a successful save; the same close command serves as cancel.
            await CloseCommand.ExecuteAsync();
        }
    }
}
