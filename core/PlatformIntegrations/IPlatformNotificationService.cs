/*
 * Declares the device's push-notification support. Registration reports its outcome as a success
 * or a failure event, and two further events cover launches from a notification and notifications
 * that arrive while the app is in the foreground.
 */
using System;
using LannoDor.Core.Models.Notifications;

namespace LannoDor.Core.PlatformIntegrations
{
    /// <summary>
    /// Push notifications of the device.
    /// </summary>
    public interface IPlatformNotificationService
    {
        event EventHandler<RegistrationInfo> RegistrationSucceeded;

        event EventHandler<string> RegistrationFailed;

        event EventHandler<NotificationData> LaunchedFromNotification;

        event EventHandler<ForegroundNotificationData> ForegroundNotificationReceived;

        bool HasPushNotificationSupport { get; }

        string RegisteredNotificationToken { get; }

        void RegisterForNotificationsOnDevice();

        void MarkNotificationsAsRead();

        /// <summary>
        /// Gives code a way to show a notification that arrived while the app was open.
        /// </summary>
        void DisplayForegroundNotification(ForegroundNotificationData foregroundNotification);
    }
}
