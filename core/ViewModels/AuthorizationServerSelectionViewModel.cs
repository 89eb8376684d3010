/*
 * Signs in through a chosen authorization server. Initialize loads the servers for the list.
 * SelectServerCommand runs the identity provider's sign-in on the platform and hands the identity
 * token to the account service, and on success the home screen opens. A failure at any step sets
 * ErrorMessage and leaves this screen open.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using LannoDor.Client;
using LannoDor.Client.Entities;
using LannoDor.Core.Extensions;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// Single sign-on: the user chooses the authorization server, signs in at its identity
    /// provider, and the service opens a session for the identity token.
    /// </summary>
    public class AuthorizationServerSelectionViewModel : BaseViewModel
    {
        private readonly IAccountService _accountService;
        private readonly IOidcPlatformService _oidcPlatformService;
        private readonly IMvxNavigationService _navigationService;
        private IReadOnlyList<AuthorizationServer> _authorizationServers = [];
        private string _errorMessage;

        public AuthorizationServerSelectionViewModel(IAccountService accountService, IOidcPlatformService oidcPlatformService,
            IMvxNavigationService navigationService)
        {
            _accountService = accountService;
            _oidcPlatformService = oidcPlatformService;
            _navigationService = navigationService;
            SelectServerCommand = new MvxAsyncCommand<AuthorizationServer>(SignIn);
            CloseCommand = new MvxAsyncCommand(() => _navigationService.Close(this));
        }

        public IReadOnlyList<AuthorizationServer> AuthorizationServers
        {
            get => _authorizationServers;
            private set => SetProperty(ref _authorizationServers, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            private set => SetProperty(ref _errorMessage, value);
        }

        public MvxAsyncCommand<AuthorizationServer> SelectServerCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        public override async Task Initialize()
        {
            try
            {
                // Only an HttpRequestException is caught here; the list then stays empty and the
                // error text explains why.
                AuthorizationServers = await _accountService.GetAuthorizationServers();
            }
            catch (HttpRequestException e)
            {
                e.LogException("Authorization servers could not be loaded");
                ErrorMessage = Localize("error_service_unreachable");
            }
        }

        private async Task SignIn(AuthorizationServer authorizationServer)
        {
            // Clears the previous attempt's error, so a new attempt shows only its own outcome.
            ErrorMessage = null;
            try
            {
                var identityToken = await _oidcPlatformService.SignIn(authorizationServer);
                // A null token ends the attempt quietly, with no error shown and the screen still
                // open.
                if (identityToken == null)
                {
                    return;
                }

                // The token was obtained but the service returned false, which is shown as a
                // refusal rather than as a failure.
                if (!await _accountService.SignInWithIdentityToken(authorizationServer, identityToken))
                {
                    ErrorMessage = Localize("sso_error_refused");
                    return;
                }
            }
            catch (Exception e)
            {
                // The identity provider is outside the app: any failure there is shown, not thrown.
                e.LogException("Single sign-on failed");
                ErrorMessage = Localize("sso_error_failed");
                return;
            }

            // Kept outside the try block, so an exception while navigating is not reported as a
            // sign-in failure.
            await _navigationService.ShowAlone<HomeViewModel>();
        }
    }
}
