using LannoDor.Core.PlatformIntegrations;

namespace LannoDor.PlatformIntegrations;

/// <summary>
/// Nothing is compressed on this platform.
/// </summary>
public class CompressionService : ICompressionService
{
}
