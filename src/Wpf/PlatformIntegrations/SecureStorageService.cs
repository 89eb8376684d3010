using LannoDor.Core.PlatformIntegrations;

namespace LannoDor.Wpf.PlatformIntegrations;

/// <summary>
/// No secrets are kept by the platform on this desktop.
/// </summary>
public class SecureStorageService : ISecureStorageService
{
}
