/*
 * No-op notification service for this platform. It reports no push support and an empty token, and
 * its registration, read-marking and display methods do nothing. None of its events is raised
 * here, so callers waiting on registration events get no callback.
 */
using LannoDor.Client.Extensions;
using LannoDor.Core.Extensions;
using LannoDor.Core.Interfaces;
using LannoDor.Core.Models.Notifications;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using LannoDor.Logging;
using System;

namespace LannoDor.PlatformIntegrations
{
    internal class PlatformNotificationService : IPlatformNotificationService
    {
        public event EventHandler<RegistrationInfo> RegistrationSucceeded;
        public event EventHandler<string> RegistrationFailed;
        public event EventHandler<NotificationData> LaunchedFromNotification;
        public event EventHandler<ForegroundNotificationData> ForegroundNotificationReceived;
        public bool HasPushNotificationSupport => false;
        public string RegisteredNotificationToken => string.Empty;
        public void RegisterForNotificationsOnDevice()
        {
        }
        public void MarkNotificationsAsRead()
        {
        }
        public void DisplayForegroundNotification(ForegroundNotificationData foregroundNotification)
        {
        }
    }
}
