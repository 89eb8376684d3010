using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using MvvmCross.Localization;
using LannoDor.Client;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;

namespace LannoDor.Services
{
    /// <summary>
    /// Checks for an update at once and then every UpdateCheckPeriod, and offers it to the user.
    /// An offer the user declines is not made again for UpdateDismissPeriod.
    /// </summary>
    public class UpdateManager
    {
        private readonly IUpdateService _updateService;
        private readonly IAsyncAlert _asyncAlert;
        private readonly IMvxLanguageBinder _languageBinder;
        private DateTimeOffset _dismissedUntil = DateTimeOffset.MinValue;

        public UpdateManager(IUpdateService updateService, IAsyncAlert asyncAlert, IMvxLanguageBinder languageBinder)
        {
            _updateService = updateService;
            _asyncAlert = asyncAlert;
            _languageBinder = languageBinder;
        }

        /// <summary>
        /// Checks run one after another, never overlapping; disposing stops them.
        /// </summary>
        public IDisposable StartUpdateCheckTimer() =>
            Observable.Timer(TimeSpan.Zero, WpfConstants.UpdateCheckPeriod)
                .Select(_ => Observable.FromAsync(CheckForUpdate))
                .Concat()
                .Subscribe();

        private async Task CheckForUpdate()
        {
            try
            {
                if (DateTimeOffset.Now < _dismissedUntil || !await _updateService.IsUpdateAvailable())
                    return;

                if (await _asyncAlert.ShowSystem(_languageBinder.GetText("update_available_title"), _languageBinder.GetText("update_available_message"),
                        _languageBinder.GetText("update_install"), _languageBinder.GetText("update_later")))
                    await _updateService.InstallUpdate();
                else
                    _dismissedUntil = DateTimeOffset.Now + WpfConstants.UpdateDismissPeriod;
            }
            catch (Exception ex)
            {
                // A failed check is only logged; the next period checks again.
                ex.LogException();
            }
        }
    }
}
