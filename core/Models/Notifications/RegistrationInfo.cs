namespace LannoDor.Core.Models.Notifications
{
    /// <summary>
    /// Registration of the device for push notifications.
    /// </summary>
    public class RegistrationInfo
    {
    }
}
