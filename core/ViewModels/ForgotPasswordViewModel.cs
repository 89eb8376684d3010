/*
 * Requests a password reset e-mail for an address the user types, prefilled from the prepared
 * parameter. Send checks the address and asks the account service. On success it opens the
 * confirmation screen with the address and then closes itself. A blank address or an unreachable
 * service leaves the view open with a localized error.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// Asks the service to send a password reset e-mail; the parameter is the e-mail typed at
    /// sign-in.
    /// </summary>
    public class ForgotPasswordViewModel : BaseViewModel, IMvxViewModel<string>
    {
        private readonly IAccountService _accountService;
        private readonly IMvxNavigationService _navigationService;
        private string _email;
        private string _errorMessage;

        public ForgotPasswordViewModel(IAccountService accountService, IMvxNavigationService navigationService)
        {
            _accountService = accountService;
            _navigationService = navigationService;
            SendCommand = new MvxAsyncCommand(Send);
            CloseCommand = new MvxAsyncCommand(() => _navigationService.Close(this));
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            private set => SetProperty(ref _errorMessage, value);
        }

        public MvxAsyncCommand SendCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        /// <summary>
        /// Sets the backing field directly, so no property change is raised for the prefilled
        /// address.
        /// </summary>
        public void Prepare(string email) => _email = email;

        private async Task Send()
        {
            // Whitespace counts as missing: "  " gives the required-address message.
            if (string.IsNullOrWhiteSpace(Email))
            {
                ErrorMessage = Localize("forgot_password_error_email_required");
                return;
            }

            // Clears an earlier error before the request, so a retry does not keep showing it.
            ErrorMessage = null;
            try
            {
                // The trimmed address is sent and passed on, while Email itself keeps any spaces
                // typed.
                await _accountService.RequestPasswordReset(Email.Trim());
            }
            catch (HttpRequestException e)
            {
                e.LogException("Password reset request failed");
                ErrorMessage = Localize("error_service_unreachable");
                return;
            }

            await _navigationService.Navigate<PasswordResetEmailSentViewModel, string>(Email.Trim());
            // This view closes only after the navigation to the confirmation screen has completed.
            await _navigationService.Close(this);
        }
    }
}
