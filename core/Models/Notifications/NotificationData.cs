namespace LannoDor.Core.Models.Notifications
{
    /// <summary>
    /// A push notification the app was launched from.
    /// </summary>
    public class NotificationData
    {
    }
}
