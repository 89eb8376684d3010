/*
 * Checks the new password locally, then asks the account service to change it. Each failure sets a
 * localized ErrorMessage and leaves the screen open. Success clears the message and closes.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.Preferences
{
    /// <summary>
    /// Changes the account's password on the service: the current one, the new one and its
    /// confirmation. Closes once changed.
    /// </summary>
    public class ChangePasswordViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IAccountService _accountService;
        private string _currentPassword;
        private string _newPassword;
        private string _confirmPassword;
        private string _errorMessage;

        public ChangePasswordViewModel(IMvxNavigationService navigationService, IAccountService accountService)
        {
            _navigationService = navigationService;
            _accountService = accountService;

            ChangePasswordCommand = new MvxAsyncCommand(ChangePassword);
            CloseCommand = new MvxAsyncCommand(() => _navigationService.Close(this));
        }

        public string CurrentPassword
        {
            get => _currentPassword;
            set => SetProperty(ref _currentPassword, value);
        }

        public string NewPassword
        {
            get => _newPassword;
            set => SetProperty(ref _newPassword, value);
        }

        public string ConfirmPassword
        {
            get => _confirmPassword;
            set => SetProperty(ref _confirmPassword, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            private set => SetProperty(ref _errorMessage, value);
        }

        public MvxAsyncCommand ChangePasswordCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        /// <summary>
        /// The checks run in order and stop at the first failure: an empty new password, then a
        /// mismatch with the confirmation, then a refusal by the service. For example, "abc"
        /// confirmed as "abd" shows the mismatch text without calling the service.
        /// </summary>
        private async Task ChangePassword()
        {
            // IsNullOrEmpty does not trim, so a new password made only of spaces passes this
            // check.
            if (string.IsNullOrEmpty(NewPassword))
            {
                ErrorMessage = Localize("change_password_empty");
            }
            else if (NewPassword != ConfirmPassword)
            {
                ErrorMessage = Localize("change_password_mismatch");
            }
            else if (!await _accountService.ChangePassword(CurrentPassword ?? string.Empty, NewPassword))
            {
                ErrorMessage = Localize("change_password_wrong_current");
            }
            else
            {
                // Cleared before closing so no earlier error stays on this instance.
                ErrorMessage = null;
                await _navigationService.Close(this);
            }
        }
    }
}
