/*
 * Lets the user choose which other accounts a layer is shared with. Prepare stores the layer
 * before Initialize runs. Initialize loads every account from the "accounts" endpoint, drops the
 * signed-in one, sorts the rest by last name and pre-ticks those already in the layer's SharedWith
 * list. Save passes the ticked ids to the annotation service and then closes. Cancel only closes.
 */
using LannoDor.Client.Api.Http;
using LannoDor.Client.Entities;
using LannoDor.Core.Extensions;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Annotations;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.Viewer
{
    /// <summary>
    /// Chooses the users a layer is shared with; they then see its markups.
    /// </summary>
    public class SelectUsersForSharedLayerViewModel : BaseViewModel, IMvxViewModel<LayerViewModel>
    {
        private readonly AnnotationService _service;
        private readonly ApiClient _client;
        private readonly IAccountService _accountService;
        private readonly IMvxNavigationService _navigationService;

        public SelectUsersForSharedLayerViewModel(AnnotationService service, ApiClient client, IAccountService accountService, IMvxNavigationService navigationService)
        {
            _service = service;
            _client = client;
            _accountService = accountService;
            _navigationService = navigationService;
            SaveCommand = new MvxAsyncCommand(Save);
            CancelCommand = new MvxAsyncCommand(() => _navigationService.Close(this));
        }

        public LayerViewModel Layer { get; private set; }

        public ObservableList<SelectableUserViewModel> Users { get; } = new();

        public MvxAsyncCommand SaveCommand { get; }

        public MvxAsyncCommand CancelCommand { get; }

        public void Prepare(LayerViewModel parameter) => Layer = parameter;

        public override async Task Initialize()
        {
            var accounts = await _client.GetList<Account>("accounts", default);
            // When no account is signed in, each account's id is compared against null, so no
            // account is dropped.
            foreach (var account in accounts.Where(a => a.Id != _accountService.Account?.Id).OrderBy(a => a.LastName))
                Users.Add(new SelectableUserViewModel(account, Layer.Model.SharedWith.Contains(account.Id)));
        }

        private async Task Save()
        {
            await _service.ShareLayer(Layer, Users.Where(u => u.IsSelected).Select(u => u.Account.Id));
            // Close runs only after ShareLayer completes, so an exception from ShareLayer leaves
            // the screen open.
            await _navigationService.Close(this);
        }
    }
}
