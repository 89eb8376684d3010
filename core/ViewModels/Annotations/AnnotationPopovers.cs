using LannoDor.Core.PresentationHints;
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
        public static async Task<bool> Show<TViewModel, TParameter>(TParameter parameter, object anchor = null) where TViewModel : IMvxViewModel<TParameter> =>
            await Show(Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)), parameter), anchor);

        public static async Task<bool> Show<TViewModel>(object anchor) where TViewModel : IMvxViewModel =>
            await Show(Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(new MvxViewModelRequest(typeof(TViewModel))), anchor);

        private static Task<bool> Show(IMvxViewModel viewModel, object anchor) =>
            Mvx.IoCProvider.Resolve<IMvxNavigationService>().ChangePresentation(new ShowPopoverViewModelHint
            {
                MvxViewModelRequest = new MvxViewModelInstanceRequest(viewModel),
                OriginatingView = anchor
            });
    }
}
