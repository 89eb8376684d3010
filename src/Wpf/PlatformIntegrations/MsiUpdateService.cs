using System.Threading.Tasks;
using LannoDor.Core.Services;

namespace LannoDor.Wpf.PlatformIntegrations;

/// <summary>
/// Updates of an MSI install. No installer is published for this build, so a check finds no
/// update and there is nothing to install.
/// </summary>
public class MsiUpdateService : IUpdateService
{
    public Task<bool> IsUpdateAvailable() => Task.FromResult(false);

    public Task InstallUpdate() => Task.CompletedTask;
}
