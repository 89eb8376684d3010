using System;
using Sentry;

namespace LannoDor.Logging
{
    public static class SentryEventFilter
    {
        /// <summary>
        /// Cancellations (a sync or download stopped by the user, by sign-out or by going offline)
        /// are not crashes, so they are not sent.
        /// </summary>
        public static void ConfigureOptions(SentryOptions options)
        {
            options.AddExceptionFilterForType<OperationCanceledException>();
        }
    }
}
