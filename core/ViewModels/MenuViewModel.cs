/*
 * Builds the home menu's commands, all created once in the constructor and sharing the injected
 * navigation service. Each screen command closes this popover and then navigates to its screen.
 * Support closes the popover and opens a prefilled support e-mail. Sign-out ends the session on
 * the account service and then shows the login screen alone. Account is not copied: it is read
 * from the account service each time it is accessed.
 */
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client.Entities;
using LannoDor.Core.Extensions;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Plan;

namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// The home screen's menu popover: the account's screens, support and sign-out.
    /// </summary>
    public class MenuViewModel : BaseViewModel
    {
        private readonly IAccountService _accountService;
        private readonly IMvxNavigationService _navigationService;

        public MenuViewModel(IAccountService accountService, IMvxNavigationService navigationService)
        {
            _accountService = accountService;
            _navigationService = navigationService;
            // The four screen commands reuse CloseAndNavigate with a different type argument, so
            // each one closes the menu before its screen is pushed.
            AccountCommand = new MvxAsyncCommand(CloseAndNavigate<AccountViewModel>);
            PlanCommand = new MvxAsyncCommand(CloseAndNavigate<PlanViewModel>);
            PreferencesCommand = new MvxAsyncCommand(CloseAndNavigate<PreferencesViewModel>);
            FeaturesCommand = new MvxAsyncCommand(CloseAndNavigate<FeaturesViewModel>);
            SupportCommand = new MvxAsyncCommand(ContactSupport);
            SignOutCommand = new MvxAsyncCommand(SignOut);
            CloseCommand = new MvxAsyncCommand(() => _navigationService.Close(this));
        }

        public Account Account => _accountService.Account;

        public MvxAsyncCommand AccountCommand { get; }

        public MvxAsyncCommand PlanCommand { get; }

        public MvxAsyncCommand PreferencesCommand { get; }

        public MvxAsyncCommand FeaturesCommand { get; }

        public MvxAsyncCommand SupportCommand { get; }

        public MvxAsyncCommand SignOutCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        /// <summary>
        /// The close is awaited before navigating, so the popover is gone before the target screen
        /// appears.
        /// </summary>
        private async Task CloseAndNavigate<TViewModel>() where TViewModel : IMvxViewModel
        {
            await _navigationService.Close(this);
            await _navigationService.Navigate<TViewModel>();
        }

        /// <summary>
        /// Opens an e-mail to support telling the account and the app's version.
        /// </summary>
        private async Task ContactSupport()
        {
            await _navigationService.Close(this);
            // Platform services, resolved only when used.
            var deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfo>();
            // The body text takes four values in this order: the account's e-mail, then the
            // application name, the app version and the OS version. The e-mail is null when no
            // account is loaded, because of the null-conditional on Account.
            await Mvx.IoCProvider.Resolve<ApplicationService>().SendEmail(
                Localize("menu_support_email_subject"),
                TextSource.GetText("menu_support_email_body", Account?.Email, deviceInfo.ApplicationName, deviceInfo.AppVersion, deviceInfo.OSVersion),
                null, null, "loading_please_wait");
        }

        /// <summary>
        /// Signs out first and only then shows the login screen. Unlike the other commands, this
        /// one does not close the menu itself.
        /// </summary>
        private async Task SignOut()
        {
            await _accountService.SignOut();
            await _navigationService.ShowAlone<LoginViewModel>();
        }
    }
}
