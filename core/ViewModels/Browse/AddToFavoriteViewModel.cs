/*
 * Names and saves a favourite for an item of the browser. Prepare takes the item and proposes its
 * name. AddCommand sends the project, type, id, name and visibility to the favourites service,
 * then announces the new favourite and closes. A failed request keeps the screen open with an
 * error.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using LannoDor.Client;
using LannoDor.Client.Entities;
using LannoDor.Core.Messages;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.Browse
{
    /// <summary>
    /// Adds a folder or a document to the project's favourites, private or public.
    /// </summary>
    public class AddToFavoriteViewModel : BaseViewModel, IMvxViewModel<SelectableDownloadableItemViewModel>
    {
        private readonly FavoritesService _favoritesService;
        private readonly IMvxNavigationService _navigationService;
        private readonly IMvxMessenger _messenger;
        private SelectableDownloadableItemViewModel _item;
        private string _name;
        private bool _isPublic;
        private string _errorMessage;

        public AddToFavoriteViewModel(FavoritesService favoritesService, IMvxNavigationService navigationService, IMvxMessenger messenger)
        {
            _favoritesService = favoritesService;
            _navigationService = navigationService;
            _messenger = messenger;
            AddCommand = new MvxAsyncCommand(Add);
            CloseCommand = new MvxAsyncCommand(() => _navigationService.Close(this));
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        /// <summary>
        /// Seen by everyone on the project, else by its owner only.
        /// </summary>
        public bool IsPublic
        {
            get => _isPublic;
            set => SetProperty(ref _isPublic, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            private set => SetProperty(ref _errorMessage, value);
        }

        public MvxAsyncCommand AddCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        public void Prepare(SelectableDownloadableItemViewModel item)
        {
            _item = item;
            // The proposed name can be edited; Add falls back to the item's name when the field is
            // left blank.
            Name = item.Name;
        }

        /// <summary>
        /// The screen below stays enabled (its ViewWillAppear doesn't run), so the new favourite is
        /// announced for its favourites pane.
        /// </summary>
        private async Task Add()
        {
            // Only a folder becomes a folder favourite; every other item type, files included, is
            // saved as a document favourite.
            var type = _item.ItemType == ItemType.Folder ? Client.Entities.FavoriteItem.ItemType.Folder : Client.Entities.FavoriteItem.ItemType.Document;
            try
            {
                // A typed name is trimmed, so "  Level 2 " is saved as "Level 2"; a blank or
                // whitespace name uses the item's own name.
                await _favoritesService.Add(_item.ProjectId, type, _item.Id, string.IsNullOrWhiteSpace(Name) ? _item.Name : Name.Trim(),
                    IsPublic ? FavoritePermission.Public : FavoritePermission.Private);
            }
            catch (HttpRequestException e)
            {
                // Only network failures are caught; the error is shown, and the return keeps the
                // screen open.
                e.LogException("The favourite could not be added");
                ErrorMessage = Strings.error_service_unreachable;
                return;
            }

            // Reached only after the add succeeded, so no message is sent for a failed request.
            _messenger.Publish(new FavoriteAddedMessage(this));
            await CloseCommand.ExecuteAsync();
        }
    }
}
