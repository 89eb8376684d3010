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

        public SyncStatusPopupViewModel(GlobalSyncService globalSyncService, IConnectivityService connectivityService,
            IMvxNavigationService navigationService)
        {
            _globalSyncService = globalSyncService;
            _connectivityService = connectivityService;
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public string Status =>
            !_connectivityService.IsConnected ? Localize("connectivity_offline")
            : _globalSyncService.IsSyncing ? Localize("sync_status_syncing")
            : _globalSyncService.LastSyncedAt is { } syncedAt ? TextSource.GetText("sync_status_synced", syncedAt.LocalDateTime.ToString("g", CurrentLanguage))
            : Localize("sync_status_not_synced");

        public MvxAsyncCommand CloseCommand { get; }
    }
}
