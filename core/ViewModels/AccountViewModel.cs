/*
 * Shows the account service's current account to a view, with a command that closes this view
 * model through the navigation service.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using LannoDor.Client.Entities;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// The signed-in account (Telrevex AccountView).
    /// </summary>
    public class AccountViewModel : BaseViewModel
    {
        public AccountViewModel(IAccountService accountService, IMvxNavigationService navigationService)
        {
            // Read once at construction, so a later change to the service's account does not reach
            // this get-only property.
            Account = accountService.Account;
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public Account Account { get; }

        public MvxAsyncCommand CloseCommand { get; }
    }
}
