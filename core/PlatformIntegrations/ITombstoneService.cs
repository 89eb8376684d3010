using System;
using System.Threading.Tasks;

namespace LannoDor.Core.PlatformIntegrations
{
    /// <summary>
    /// Restores the app after the platform ended it in the background.
    /// </summary>
    public interface ITombstoneService
    {
        bool ServicesProperlyInitialized { get; set; }

        Task InitializeAndNavigateToProject(Guid projectId);
    }
}
