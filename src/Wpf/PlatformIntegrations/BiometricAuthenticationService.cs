using LannoDor.Core.PlatformIntegrations;

namespace LannoDor.Wpf.PlatformIntegrations;

/// <summary>
/// No biometric authentication is available on this desktop.
/// </summary>
public class BiometricAuthenticationService : IBiometricAuthenticationService
{
}
