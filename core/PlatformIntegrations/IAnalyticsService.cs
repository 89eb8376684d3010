namespace LannoDor.Core.PlatformIntegrations
{
    /// <summary>
    /// Usage analytics.
    /// </summary>
    public interface IAnalyticsService
    {
    }
}
