namespace LannoDor.Core.PlatformIntegrations
{
    /// <summary>
    /// Integrity check of the device.
    /// </summary>
    public interface IDeviceIntegrityService
    {
    }
}
