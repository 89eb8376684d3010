using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// Tells that the reset e-mail went to the address given as parameter; closing it returns to
    /// sign-in.
    /// </summary>
    public class PasswordResetEmailSentViewModel : BaseViewModel, IMvxViewModel<string>
    {
        private string _email;

        public PasswordResetEmailSentViewModel(IMvxNavigationService navigationService)
        {
            BackCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public string Message => TextSource.GetText("password_reset_sent_message", _email);

        public MvxAsyncCommand BackCommand { get; }

        public void Prepare(string email) => _email = email;
    }
}
