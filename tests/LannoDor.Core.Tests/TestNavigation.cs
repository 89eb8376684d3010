using LannoDor.Core.PresentationHints;
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.Plugin.ResxLocalization;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace LannoDor.Core.Tests
{
    /// <summary>
    /// The navigation Setup adds, in the current container, over a presenter that records what it
    /// was asked to show. Tests import it with <c>using static</c>.
    /// </summary>
    public static class TestNavigation
    {
        public static IMvxNavigationService Navigation => Mvx.IoCProvider.Resolve<IMvxNavigationService>();

        public static RecordingPresenter Presenter => (RecordingPresenter)Mvx.IoCProvider.Resolve<IMvxViewPresenter>();

        /// <summary>
        /// The last view model of the type shown, as a screen or in a popover.
        /// </summary>
        public static T Shown<T>() => Presenter.ViewModels.OfType<T>().Last();

        /// <summary>
        /// Registers the presenter, the text provider, the view-model loader and the navigation.
        /// </summary>
        public static void Register()
        {
            var ioc = Mvx.IoCProvider;
            var presenter = new RecordingPresenter();
            ioc.RegisterSingleton<IMvxViewPresenter>(presenter);
            ioc.RegisterSingleton<IMvxTextProvider>(new MvxResxTextProvider(Strings.ResourceManager));
            ioc.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader(ioc));
            ioc.RegisterSingleton<IMvxViewDispatcher>(new MvxViewDispatcher(presenter));
            ioc.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService(ioc));
        }

        /// <summary>
        /// Navigates to the view model (registering the navigation first if the test has not); the
        /// list records what the presenter was asked: view models shown and hints.
        /// </summary>
        public static async Task<(TViewModel ViewModel, List<object> Shown)> Open<TViewModel>() where TViewModel : IMvxViewModel
        {
            if (!Mvx.IoCProvider.CanResolve<IMvxViewPresenter>())
                Register();
            await Navigation.Navigate<TViewModel>();
            return ((TViewModel)Presenter.Shown[0], Presenter.Shown);
        }

        public static TViewModel Load<TViewModel, TParameter>(TParameter parameter) where TViewModel : IMvxViewModel<TParameter> =>
            (TViewModel)Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)), parameter);

        public class RecordingPresenter : IMvxViewPresenter
        {
            /// <summary>
            /// In order: the view models shown and the hints.
            /// </summary>
            public List<object> Shown { get; } = [];

            /// <summary>
            /// The view models shown, as screens or in popover hints.
            /// </summary>
            public IEnumerable<IMvxViewModel> ViewModels => Shown
                .Select(s => s switch
                {
                    ShowPopoverViewModelHint { MvxViewModelRequest: MvxViewModelInstanceRequest popover } => popover.ViewModelInstance,
                    ShowInPopoverContextHint { MvxViewModelRequest: MvxViewModelInstanceRequest inContext } => inContext.ViewModelInstance,
                    _ => s
                })
                .OfType<IMvxViewModel>();

            public Task<bool> Show(MvxViewModelRequest request) => Record(((MvxViewModelInstanceRequest)request).ViewModelInstance);

            public Task<bool> ChangePresentation(MvxPresentationHint hint) => Record(hint);

            public Task<bool> Close(IMvxViewModel toClose) => Task.FromResult(true);

            private Task<bool> Record(object shown)
            {
                Shown.Add(shown);
                return Task.FromResult(true);
            }
        }
    }
}
