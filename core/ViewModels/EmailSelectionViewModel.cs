using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// Chooses one of the e-mails that signed in on this computer; the result is null when none
    /// was chosen.
    /// </summary>
    public class EmailSelectionViewModel : BaseViewModel, IMvxViewModelResult<string>
    {
        public EmailSelectionViewModel(IAccountService accountService, IMvxNavigationService navigationService)
        {
            Emails = accountService.SavedEmails;
            SelectEmailCommand = new MvxAsyncCommand<string>(email => navigationService.Close(this, email));
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this, null));
        }

        public IReadOnlyList<string> Emails { get; }

        public MvxAsyncCommand<string> SelectEmailCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        public TaskCompletionSource<object> CloseCompletionSource { get; set; }
    }
}
