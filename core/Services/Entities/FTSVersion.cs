namespace LannoDor.Core.Services.Entities
{
    /// <summary>
    /// Full-text search the device's local store supports.
    /// </summary>
    public enum FTSVersion
    {
        Topics
    }
}
