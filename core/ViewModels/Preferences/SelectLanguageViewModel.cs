using System.Globalization;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.Preferences
{
    /// <summary>
    /// Chooses the language of the app's texts; closes once chosen.
    /// </summary>
    public class SelectLanguageViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly PreferencesService _preferences;

        public SelectLanguageViewModel(IMvxNavigationService navigationService, PreferencesService preferences)
        {
            _navigationService = navigationService;
            _preferences = preferences;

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
        }
    }
}
