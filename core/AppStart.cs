/*
 * Chooses the first screen at start-up: the base class calls NavigateToFirstViewModel, which
 * checks whether the account service holds an account.
 */
using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels;

namespace LannoDor.Core
{
    /// <summary>
    /// Opens the sign-in screen when no signed-in account is stored, else the home screen.
    /// </summary>
    public class AppStart : MvxAppStart
    {
        private readonly IAccountService _accountService;

        public AppStart(IMvxApplication application, IMvxNavigationService navigationService, IAccountService accountService)
            : base(application, navigationService)
        {
            _accountService = accountService;
        }

        /// <summary>
        /// The hint is ignored; a null Account leads to the sign-in screen, and any stored account
        /// goes straight to home.
        /// </summary>
        protected override Task NavigateToFirstViewModel(object hint = null) =>
            _accountService.Account is null
                ? NavigationService.Navigate<LoginViewModel>()
                : NavigationService.Navigate<HomeViewModel>();
    }
}
