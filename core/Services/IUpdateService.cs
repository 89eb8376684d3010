using System.Threading.Tasks;

namespace LannoDor.Core.Services
{
    /// <summary>
    /// Updates of the installed app, through the channel it was installed from.
    /// </summary>
    public interface IUpdateService
    {
        Task<bool> IsUpdateAvailable();

        Task InstallUpdate();
    }
}
