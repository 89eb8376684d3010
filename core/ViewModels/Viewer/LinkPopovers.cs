using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Core.PresentationHints;

namespace LannoDor.Core.ViewModels.Viewer
{
    internal static class LinkPopovers
    {
        /// <summary>
        /// Prepares the view model with the parameter and shows it as a popover next to
        /// originatingView.
        /// </summary>
        public static Task<bool> ShowLinkPopover<TViewModel, TParameter>(TParameter parameter, object originatingView, IMvxViewModel caller = null)
            where TViewModel : IMvxViewModel<TParameter>
        {
            var viewModel = Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)), parameter);
            return Mvx.IoCProvider.Resolve<IMvxNavigationService>().ChangePresentation(new ShowPopoverViewModelHint
            {
                MvxViewModelRequest = new MvxViewModelInstanceRequest(viewModel),
                CallingViewModel = caller,
                OriginatingView = originatingView
            });
        }
    }
}
