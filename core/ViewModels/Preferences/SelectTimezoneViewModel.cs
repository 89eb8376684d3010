/*
 * Offers the system's time zones and an automatic switch, both stored in PreferencesService.
 * Choosing a zone stores its id, unchecks automatic through the item and closes the screen.
 * Toggling automatic only updates the preference and refreshes SelectedTimeZone. SelectedTimeZone
 * is read from the preferences on each access.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using LannoDor.Client.Entities;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.Preferences
{
    /// <summary>
    /// Chooses the time zone, or leaves it to the computer; closes once one is chosen.
    /// </summary>
    public class SelectTimezoneViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly PreferencesService _preferences;

        public SelectTimezoneViewModel(IMvxNavigationService navigationService, PreferencesService preferences)
        {
            _navigationService = navigationService;
            _preferences = preferences;

            AutomaticTimeZone = new PreferencesItem(SetAutomatic, isChecked: preferences.AutomaticTimeZone);
            SelectTimeZoneCommand = new MvxAsyncCommand<TimeZoneInfo>(SelectTimeZone);
            CloseCommand = new MvxAsyncCommand(() => _navigationService.Close(this));
        }

        /// <summary>
        /// Listed once per instance from the zones the operating system provides.
        /// </summary>
        public IReadOnlyList<TimeZoneInfo> TimeZones { get; } = TimeZoneInfo.GetSystemTimeZones();

        public TimeZoneInfo SelectedTimeZone => _preferences.TimeZone;

        /// <summary>
        /// Checked: the computer's time zone applies.
        /// </summary>
        public PreferencesItem AutomaticTimeZone { get; }

        public MvxAsyncCommand<TimeZoneInfo> SelectTimeZoneCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        private void SetAutomatic(object isChecked)
        {
            // Any value that is not a boxed bool, including null, counts as unchecked.
            _preferences.AutomaticTimeZone = isChecked as bool? ?? false;
            // Raised so the view re-reads the zone from the preferences after the switch changes.
            RaisePropertyChanged(nameof(SelectedTimeZone));
        }

        private async Task SelectTimeZone(TimeZoneInfo timeZone)
        {
            _preferences.TimeZoneId = timeZone.Id;
            // Unchecks automatic, since a chosen zone applies only while the computer's zone does
            // not.
            await AutomaticTimeZone.SetValue(false);
            await _navigationService.Close(this);
        }
    }
}
