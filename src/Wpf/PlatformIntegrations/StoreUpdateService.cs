using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using LannoDor.Core.Services;
using Windows.Services.Store;
using WinRT.Interop;

namespace LannoDor.Wpf.PlatformIntegrations;

/// <summary>
/// Updates of a Microsoft Store install, through the Store's own package updates.
/// </summary>
public class StoreUpdateService : IUpdateService
{
    private readonly StoreContext _storeContext = StoreContext.GetDefault();
    private IReadOnlyList<StorePackageUpdate> _updates = Array.Empty<StorePackageUpdate>();

    public async Task<bool> IsUpdateAvailable()
    {
        _updates = await _storeContext.GetAppAndOptionalStorePackageUpdatesAsync();
        return _updates.Count > 0;
    }

    /// <summary>
    /// Installs the updates the last check found; the Store shows its own progress over the main
    /// window.
    /// </summary>
    public async Task InstallUpdate()
    {
        var mainWindowHandle = Application.Current.Dispatcher.Invoke(() => new WindowInteropHelper(Application.Current.MainWindow).Handle);
        InitializeWithWindow.Initialize(_storeContext, mainWindowHandle);
        await _storeContext.RequestDownloadAndInstallStorePackageUpdatesAsync(_updates);
    }
}
