namespace LannoDor.Core.PlatformIntegrations
{
    /// <summary>
    /// Stack of the screens shown.
    /// </summary>
    public interface INavigationStackService
    {
    }
}
