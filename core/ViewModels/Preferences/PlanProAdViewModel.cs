using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.Preferences
{
    /// <summary>
    /// The plan upsell, shown on the free plan.
    /// </summary>
    public class PlanProAdViewModel : BaseViewModel
    {
        public PlanProAdViewModel(IMvxNavigationService navigationService)
        {
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public MvxAsyncCommand CloseCommand { get; }
    }
}
