using MvvmCross.Navigation;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.Preferences
{
    /// <summary>
    /// The preferences' language screen: chooses the language of the app's texts, as the menu does.
    /// </summary>
    public class SelectLanguageViewModel : LanguageMenuViewModel
    {
        public SelectLanguageViewModel(PreferencesService preferences, IMvxNavigationService navigationService)
            : base(preferences, navigationService)
        {
        }
    }
}
