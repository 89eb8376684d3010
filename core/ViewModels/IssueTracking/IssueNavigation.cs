using LannoDor.Core.PresentationHints;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.IssueTracking
{
    public static class IssueNavigation
    {
        /// <summary>
        /// Shows TViewModel, prepared with parameter, as a popover next to originatingView.
        /// </summary>
        public static Task<bool> ShowPopover<TViewModel, TParameter>(this IMvxNavigationService navigationService, TParameter parameter,
            object originatingView, IMvxViewModel callingViewModel) where TViewModel : IMvxViewModel<TParameter>
        {
            var viewModel = Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)), parameter);
            return navigationService.ChangePresentation(new ShowPopoverViewModelHint
            {
                MvxViewModelRequest = new MvxViewModelInstanceRequest(viewModel),
                OriginatingView = originatingView,
                CallingViewModel = callingViewModel
            });
        }
    }
}
