namespace LannoDor.Core.Models.Notifications
{
    /// <summary>
    /// A push notification received while the app is in the foreground.
    /// </summary>
    public class ForegroundNotificationData
    {
    }
}
