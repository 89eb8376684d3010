using System.Globalization;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.Plugin.ResxLocalization;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// Base of the app's view models: the texts of the current language, and the calls the view
    /// presenter makes as the view is stacked, covered and closed.
    /// </summary>
    public abstract class BaseViewModel : MvxViewModel
    {
        private IMvxLanguageBinder _textSource;

        public IMvxLanguageBinder TextSource => _textSource ??= Mvx.IoCProvider.Resolve<IMvxLanguageBinder>();

        public CultureInfo CurrentLanguage =>
            (Mvx.IoCProvider.Resolve<IMvxTextProvider>() as MvxResxTextProvider)?.CurrentLanguage ?? CultureInfo.CurrentUICulture;

        /// <summary>
        /// The view model whose view opened this one as a popover, if any.
        /// </summary>
        public IMvxViewModel CallingViewModel { get; set; }

        public string Localize(string key) => TextSource.GetText(key);

        /// <summary>
        /// Shows this screen again: a new view model of its type takes this one's place, so that
        /// its view reads the texts anew (after the language changed).
        /// </summary>
        public async Task ShowAgain()
        {
            var navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
            await navigationService.Navigate(GetType());
            await navigationService.Close(this);
        }

        /// <summary>
        /// The view comes on top of the stack (isNew) or is on top again after the views above it
        /// closed.
        /// </summary>
        public virtual void ViewWillAppear(bool isNew = false)
        {
        }

        /// <summary>
        /// The view is about to be covered by another view or removed.
        /// </summary>
        public virtual void ViewWillDisappear()
        {
        }

        /// <summary>
        /// The view was removed; the view model is disposed next if it is disposable.
        /// </summary>
        public virtual void ViewClosed()
        {
        }

        /// <summary>
        /// The view has been loaded and shown.
        /// </summary>
        public virtual Task ReadyAsync() => Task.CompletedTask;
    }
}
