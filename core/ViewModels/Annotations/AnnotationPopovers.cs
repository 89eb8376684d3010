using LannoDor.Core.PresentationHints;
using LannoDor.Core.Extensions;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.Annotations
{
    internal static class AnnotationPopovers
    {
        /// <summary>
        /// Prepares the view model with the parameter and shows it as a popover next to the anchor
        /// (a view or a platform rectangle); without anchor, next to the element the view names.
        /// </summary>
        public static Task<bool> Show<TViewModel, TParameter>(TParameter parameter, object anchor = null) where TViewModel : IMvxViewModel<TParameter> =>
            Mvx.IoCProvider.Resolve<IMvxNavigationService>().ShowPopover<TViewModel, TParameter>(parameter, anchor, null);

        public static Task<bool> Show<TViewModel>(object anchor) where TViewModel : IMvxViewModel =>
            Mvx.IoCProvider.Resolve<IMvxNavigationService>().ChangePresentation(new ShowPopoverViewModelHint
            {
                MvxViewModelRequest = new MvxViewModelInstanceRequest(Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)))),
                OriginatingView = anchor
            });
    }
}
