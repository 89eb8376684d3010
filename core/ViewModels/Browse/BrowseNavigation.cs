using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Core.PresentationHints;

namespace LannoDor.Core.ViewModels.Browse
{
    internal static class BrowseNavigation
    {
        /// <summary>
        /// Prepares the view model with the parameter and shows it as a popover next to
        /// originatingView.
        /// </summary>
        public static Task<bool> ShowPopover<TViewModel, TParameter>(this IMvxNavigationService navigationService, IMvxViewModel caller,
            TParameter parameter, object originatingView) where TViewModel : IMvxViewModel<TParameter>
        {
            var viewModel = Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)), parameter);
            return navigationService.ChangePresentation(new ShowPopoverViewModelHint
            {
                MvxViewModelRequest = new MvxViewModelInstanceRequest(viewModel),
                CallingViewModel = caller,
                OriginatingView = originatingView
            });
        }
    }
}
