using LannoDor.Core.PlatformIntegrations;

namespace LannoDor.Wpf.PlatformIntegrations;

/// <summary>
/// Usage analytics are not collected on this desktop.
/// </summary>
public class LimitedAnalyticsService : IAnalyticsService
{
}
