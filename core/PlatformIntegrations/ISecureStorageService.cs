namespace LannoDor.Core.PlatformIntegrations
{
    /// <summary>
    /// Storage of secrets.
    /// </summary>
    public interface ISecureStorageService
    {
    }
}
