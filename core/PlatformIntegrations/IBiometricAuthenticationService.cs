namespace LannoDor.Core.PlatformIntegrations
{
    /// <summary>
    /// Biometric authentication of the user.
    /// </summary>
    public interface IBiometricAuthenticationService
    {
    }
}
