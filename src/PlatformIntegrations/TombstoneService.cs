/*
 * Stub tombstone handler: services report as initialized by default, and project restoration
 * completes immediately without navigating.
 */
using LannoDor.Core.PlatformIntegrations;
using System;
using System.Threading.Tasks;

namespace LannoDor.PlatformIntegrations
{
    public class TombstoneService : ITombstoneService
    {
        public bool ServicesProperlyInitialized { get; set; } = true;
        public Task InitializeAndNavigateToProject(Guid projectId)
        {
            return Task.CompletedTask;
        }
    }
}
