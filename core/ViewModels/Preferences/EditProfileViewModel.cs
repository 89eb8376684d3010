/*
 * Copies the account's first and last name into editable fields at construction. Save sends the
 * trimmed values to the service and then closes. Email is read from the account on each access and
 * cannot be edited.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.Preferences
{
    /// <summary>
    /// Edits the account's name, saved on the service. Closes once saved.
    /// </summary>
    public class EditProfileViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IAccountService _accountService;
        private string _firstName;
        private string _lastName;

        public EditProfileViewModel(IMvxNavigationService navigationService, IAccountService accountService)
        {
            _navigationService = navigationService;
            _accountService = accountService;
            // Read only once here, so later changes to the account are not reflected. A missing
            // account leaves both fields null.
            _firstName = accountService.Account?.FirstName;
            _lastName = accountService.Account?.LastName;

            SaveCommand = new MvxAsyncCommand(Save);
            CloseCommand = new MvxAsyncCommand(() => _navigationService.Close(this));
        }

        public string Email => _accountService.Account?.Email;

        public string FirstName
        {
            get => _firstName;
            set => SetProperty(ref _firstName, value);
        }

        public string LastName
        {
            get => _lastName;
            set => SetProperty(ref _lastName, value);
        }

        public MvxAsyncCommand SaveCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        private async Task Save()
        {
            // Trim is null-conditional, so a null name is sent as null. If UpdateProfile throws,
            // the close is skipped and the screen stays open.
            await _accountService.UpdateProfile(FirstName?.Trim(), LastName?.Trim());
            await _navigationService.Close(this);
        }
    }
}
