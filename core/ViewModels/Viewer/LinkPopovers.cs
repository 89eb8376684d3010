using LannoDor.Core.Extensions;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.Viewer
{
    internal static class LinkPopovers
    {
        /// <summary>
        /// The popover context of a new link's editor and of the target-document steps inside it.
        /// </summary>
        public const string HyperlinkContext = "Hyperlink";

        /// <summary>
        /// The popover context of the compare selection and of its folder steps.
        /// </summary>
        public const string CompareContext = "Compare";

        /// <summary>
        /// Prepares the view model with the parameter and shows it as a popover next to
        /// originatingView.
        /// </summary>
        public static Task<bool> ShowLinkPopover<TViewModel, TParameter>(TParameter parameter, object originatingView, IMvxViewModel caller = null)
            where TViewModel : IMvxViewModel<TParameter> =>
            Mvx.IoCProvider.Resolve<IMvxNavigationService>().ShowPopover<TViewModel, TParameter>(parameter, originatingView, caller);
    }
}
