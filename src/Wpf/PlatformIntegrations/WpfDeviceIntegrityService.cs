using LannoDor.Core.PlatformIntegrations;

namespace LannoDor.Wpf.PlatformIntegrations;

/// <summary>
/// A desktop offers no device attestation; no integrity check is made.
/// </summary>
public class WpfDeviceIntegrityService : IDeviceIntegrityService
{
}
