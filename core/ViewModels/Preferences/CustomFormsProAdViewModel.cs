using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.Preferences
{
    /// <summary>
    /// Shown instead of the custom forms on the free plan: they come with the paid plans.
    /// </summary>
    public class CustomFormsProAdViewModel : BaseViewModel
    {
        public CustomFormsProAdViewModel(IMvxNavigationService navigationService)
        {
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public MvxAsyncCommand CloseCommand { get; }
    }
}
