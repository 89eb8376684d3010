using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.Viewer
{
    /// <summary>
    /// The smart-link menu: place a new smart link or manage the page's; the result is the option
    /// chosen, or null.
    /// </summary>
    public class SelectSmartLinkOptionViewModel : BaseViewModel, IMvxViewModelResult<SmartLinkOption?>
    {
        public SelectSmartLinkOptionViewModel(IMvxNavigationService navigationService)
        {
            SelectCommand = new MvxAsyncCommand<SmartLinkOption>(option => navigationService.Close(this, (SmartLinkOption?)option));
        }

        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        public MvxAsyncCommand<SmartLinkOption> SelectCommand { get; }
    }
}
