using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LannoDor.Client.Api.Http;
using LannoDor.Client.Entities;
using LannoDor.Core.Services;
using LannoDor.Services;

namespace LannoDor.Wpf.PlatformIntegrations;

/// <summary>
/// Updates of an MSI install. The service's collection "installers" holds the published installers,
/// one document each: id, platform ("windows"), version ("2.1.0") and fileId (the .msi among the
/// service's files). The highest version for Windows is an update when it is above the running
/// app's (AppInfo); installing it downloads its file and starts it with msiexec.
/// </summary>
public class MsiUpdateService : IUpdateService
{
    private readonly ApiClient _client;
    private Installer _latest;

    public MsiUpdateService(ApiClient client)
    {
        _client = client;
    }

    public async Task<bool> IsUpdateAvailable()
    {
        var installers = await _client.GetList<Installer>("installers", default, ("platform", "windows"));
        _latest = installers.MaxBy(i => Version.Parse(i.Version));
        return _latest != null && Version.Parse(_latest.Version) > AppInfo.App.Version;
    }

    public async Task InstallUpdate()
    {
        var path = Path.Combine(Path.GetTempPath(), $"{AppInfo.App.AppName}-{_latest.Version}.msi");
        await _client.DownloadFile(_client.FileUrl(_latest.FileId), path);
        Process.Start(new ProcessStartInfo("msiexec", $"/i \"{path}\"") { UseShellExecute = true });
    }
}
