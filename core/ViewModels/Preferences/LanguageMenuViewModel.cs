using System.Globalization;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.Preferences
{
    /// <summary>
    /// Popover choosing the language of the app's texts, kept in the preferences; the calling
    /// screen is then shown again.
    /// </summary>
    public class LanguageMenuViewModel : BaseViewModel
    {
        private readonly PreferencesService _preferences;
        private readonly IMvxNavigationService _navigationService;

        public LanguageMenuViewModel(PreferencesService preferences, IMvxNavigationService navigationService)
        {
            _preferences = preferences;
            _navigationService = navigationService;
            SelectLanguageCommand = new MvxAsyncCommand<CultureInfo>(SelectLanguage);
            CloseCommand = new MvxAsyncCommand(() => _navigationService.Close(this));
        }

        public IReadOnlyList<CultureInfo> Languages => PreferencesService.Languages;

        public CultureInfo SelectedLanguage => _preferences.CurrentLanguage;

        public MvxAsyncCommand<CultureInfo> SelectLanguageCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        private async Task SelectLanguage(CultureInfo language)
        {
            _preferences.SetLanguage(language);
            await RaisePropertyChanged(nameof(SelectedLanguage));
            await _navigationService.Close(this);
            // The screen the user is on is shown again, its texts in the new language.
            if (CallingViewModel is BaseViewModel screen)
                await screen.ShowAgain();
        }
    }
}
