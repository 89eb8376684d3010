namespace LannoDor.Core.PlatformIntegrations
{
    /// <summary>
    /// Folders the app keeps its data in.
    /// </summary>
    public interface IStorageLocationService
    {
        string GetPersistentDataPath();

        string GetCacheDataPath();

        string GetExternalDataPath();

        ulong GetAvailableSpace(string path);
    }
}
