/*
 * Builds one status line in a fixed priority. Offline wins over syncing, and syncing wins over a
 * last-sync time. When there has been no sync yet, it shows a "not synced" text. Status is worked
 * out again on each read.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// Popover telling whether the projects are synced: offline, syncing or when last synced.
    /// </summary>
    public class SyncStatusPopupViewModel : BaseViewModel
    {
        private readonly GlobalSyncService _globalSyncService;
        private readonly IConnectivityService _connectivityService;
        private readonly PreferencesService _preferences;

        public SyncStatusPopupViewModel(GlobalSyncService globalSyncService, IConnectivityService connectivityService,
            PreferencesService preferences, IMvxNavigationService navigationService)
        {
            _globalSyncService = globalSyncService;
            _connectivityService = connectivityService;
            _preferences = preferences;
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public string Status =>
            !_connectivityService.IsConnected ? Localize("connectivity_offline")
            : _globalSyncService.IsSyncing ? Localize("sync_status_syncing")
            : _globalSyncService.LastSyncedAt is { } syncedAt ? TextSource.GetText("sync_status_synced", _preferences.ShownTime(syncedAt).ToString("g", CurrentLanguage))
            : Localize("sync_status_not_synced");

        public MvxAsyncCommand CloseCommand { get; }
    }
}
