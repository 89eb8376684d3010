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

        public static Task<bool> Show<TViewModel>(object anchor) where TViewModel : IMvxViewModel => Show(Load<TViewModel>(), anchor);

        /// <summary>
        /// Shows a menu next to the anchor with the data of what it was opened on.
        /// </summary>
        public static Task<bool> ShowMenu<TViewModel, TValue>(TValue value, object anchor) where TViewModel : IMvxViewModel, IContextMenuData<TValue>
        {
            var viewModel = Load<TViewModel>();
            viewModel.Value = value;
            return Show(viewModel, anchor);
        }

        private static TViewModel Load<TViewModel>() where TViewModel : IMvxViewModel =>
            (TViewModel)Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)));

        private static Task<bool> Show(IMvxViewModel viewModel, object anchor) =>
            Mvx.IoCProvider.Resolve<IMvxNavigationService>().ChangePresentation(new ShowPopoverViewModelHint
            {
                MvxViewModelRequest = new MvxViewModelInstanceRequest(viewModel),
                OriginatingView = anchor
            });
    }
}
