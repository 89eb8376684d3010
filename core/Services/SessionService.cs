using LannoDor.Core.PlatformIntegrations;
using MvvmCross;

namespace LannoDor.Core.Services
{
    public class SessionService
    {
        private static readonly TimeSpan SyncGracePeriod = TimeSpan.FromSeconds(5);

        private readonly GlobalSyncService _globalSyncService;

        public SessionService(GlobalSyncService globalSyncService)
        {
            _globalSyncService = globalSyncService;
        }

        /// <summary>
        /// Ends the download session (partial files are removed) and gives a running sync a few
        /// seconds to finish writing the local store. The account stays signed in.
        /// </summary>
        public async Task CloseActiveSessionsBeforeQuit()
        {
            if (Mvx.IoCProvider.TryResolve<IPlatformDownloadService>(out var downloadService))
            {
                downloadService.EndSession();
            }

            await Task.WhenAny(_globalSyncService.WhenIdle(), Task.Delay(SyncGracePeriod));
        }
    }
}
