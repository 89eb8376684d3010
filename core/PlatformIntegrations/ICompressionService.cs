namespace LannoDor.Core.PlatformIntegrations
{
    /// <summary>
    /// Compression of data.
    /// </summary>
    public interface ICompressionService
    {
    }
}
