/*
 * Signs the user in with email and password. The email box starts with the first saved address, or
 * with none. The user may pick another saved address, go to password reset with the current email,
 * choose single sign-on, or open the language menu. SignIn checks the fields and calls the account
 * service. It shows a localized error for missing fields, wrong credentials or an unreachable
 * service. On success it clears the password and moves on to the home screen.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using LannoDor.Client;
using LannoDor.Core.Extensions;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Preferences;

namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// The sign-in screen, shown at start when no account is signed in.
    /// </summary>
    public class LoginViewModel : BaseViewModel
    {
        private readonly IAccountService _accountService;
        private readonly IMvxNavigationService _navigationService;
        private string _email;
        private string _password;
        private string _errorMessage;

        public LoginViewModel(IAccountService accountService, IMvxNavigationService navigationService)
        {
            _accountService = accountService;
            _navigationService = navigationService;
            _email = accountService.SavedEmails.FirstOrDefault();

            SignInCommand = new MvxAsyncCommand(SignIn);
            ForgotPasswordCommand = new MvxAsyncCommand(() => _navigationService.Navigate<ForgotPasswordViewModel, string>(Email));
            // The command is enabled only while at least one saved address exists.
            SelectEmailCommand = new MvxAsyncCommand(SelectEmail, () => _accountService.SavedEmails.Count > 0);
            SingleSignOnCommand = new MvxAsyncCommand(() => _navigationService.Navigate<AuthorizationServerSelectionViewModel>());
            LanguageMenuCommand = new MvxAsyncCommand<object>(view => _navigationService.ShowPopover<LanguageMenuViewModel>(this, view));
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            private set => SetProperty(ref _errorMessage, value);
        }

        public MvxAsyncCommand SignInCommand { get; }

        public MvxAsyncCommand ForgotPasswordCommand { get; }

        public MvxAsyncCommand SelectEmailCommand { get; }

        public MvxAsyncCommand SingleSignOnCommand { get; }

        /// <summary>
        /// Parameter: the view the language menu opens next to.
        /// </summary>
        public MvxAsyncCommand<object> LanguageMenuCommand { get; }

        private async Task SignIn()
        {
            // The email must contain non-space text, but the password only has to be non-empty.
            // The password is passed on untrimmed, while the email is trimmed.
            if (string.IsNullOrWhiteSpace(Email) || string.IsNullOrEmpty(Password))
            {
                ErrorMessage = Localize("login_error_missing_fields");
                return;
            }

            // The previous error is cleared before the attempt, so a stale message does not stay
            // up while the request runs.
            ErrorMessage = null;
            try
            {
                if (!await _accountService.SignIn(Email.Trim(), Password))
                {
                    ErrorMessage = Localize("login_error_wrong_credentials");
                    return;
                }
            }
            catch (HttpRequestException e)
            {
                // Only an HttpRequestException is logged and reported here; any other exception
                // propagates out of SignIn.
                e.LogException("Sign-in failed");
                ErrorMessage = Localize("error_service_unreachable");
                return;
            }

            Password = null;
            await _navigationService.ShowAlone<HomeViewModel>();
        }

        private async Task SelectEmail()
        {
            var email = await _navigationService.Navigate<EmailSelectionViewModel, string>();
            // A null result means nothing was picked and the form stays as it was. A newly picked
            // address also clears the password typed for the previous one.
            if (email != null)
            {
                Email = email;
                Password = null;
            }
        }
    }
}
