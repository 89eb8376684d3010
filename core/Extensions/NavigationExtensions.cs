using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Core.PresentationHints;

namespace LannoDor.Core.Extensions
{
    public static class NavigationExtensions
    {
        /// <summary>
        /// Closes every view, then shows the view model alone (the home screen after signing in,
        /// the sign-in screen after signing out).
        /// </summary>
        public static Task<bool> ShowAlone<TViewModel>(this IMvxNavigationService navigationService) where TViewModel : IMvxViewModel =>
            navigationService.ChangePresentation(new ShowViewModelAndClearTopHint
            {
                ViewModelToClearUpTo = typeof(TViewModel),
                MvxViewModelRequest = new MvxViewModelRequest<TViewModel>()
            });

        /// <summary>
        /// Shows the view model as a popover placed next to originatingView (the view that asked).
        /// </summary>
        public static Task<bool> ShowPopover<TViewModel>(this IMvxNavigationService navigationService, IMvxViewModel callingViewModel,
            object originatingView) where TViewModel : IMvxViewModel =>
            navigationService.ChangePresentation(new ShowPopoverViewModelHint
            {
                MvxViewModelRequest = new MvxViewModelRequest<TViewModel>(),
                CallingViewModel = callingViewModel,
                OriginatingView = originatingView
            });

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

        /// <summary>
        /// Shows TViewModel, prepared with parameter, as a popover in the context, placed over the
        /// view below it in that context; returns once it shows.
        /// </summary>
        public static Task<bool> ShowInPopoverContext<TViewModel, TParameter>(this IMvxNavigationService navigationService, TParameter parameter,
            string context) where TViewModel : IMvxViewModel<TParameter> =>
            navigationService.ChangePresentation(new ShowInPopoverContextHint
            {
                MvxViewModelRequest = new MvxViewModelInstanceRequest(
                    Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)), parameter)),
                Context = context
            });

        /// <summary>
        /// Like ShowInPopoverContext, returning the result TViewModel closes with.
        /// </summary>
        public static async Task<TResult> ShowInPopoverContext<TViewModel, TParameter, TResult>(this IMvxNavigationService navigationService,
            TParameter parameter, string context) where TViewModel : IMvxViewModel<TParameter, TResult>
        {
            var viewModel = Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)), parameter);
            var completion = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            ((TViewModel)viewModel).CloseCompletionSource = completion;
            await navigationService.ChangePresentation(new ShowInPopoverContextHint
            {
                MvxViewModelRequest = new MvxViewModelInstanceRequest(viewModel),
                Context = context
            });
            return await completion.Task is TResult result ? result : default;
        }
    }
}
