using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.DailyReports
{
    /// <summary>
    /// Shown instead of the daily reports on a plan without them.
    /// </summary>
    public class DailyReportsProAdViewModel : BaseViewModel
    {
        public DailyReportsProAdViewModel(IMvxNavigationService navigation)
        {
            CloseCommand = new MvxAsyncCommand(() => navigation.Close(this));
        }

        public MvxAsyncCommand CloseCommand { get; }
    }
}
