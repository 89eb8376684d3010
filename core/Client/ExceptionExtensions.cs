using LannoDor.Logging;
using MvvmCross;
using Sentry;

namespace LannoDor.Client
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Logs the exception and reports it to Sentry (a no-op while Sentry is not initialised).
        /// Never throws, so it is safe in exception handlers.
        /// </summary>
        public static void LogException(this Exception exception, string message = null)
        {
            if (exception == null)
            {
                return;
            }

            try
            {
                var logger = Mvx.IoCProvider != null && Mvx.IoCProvider.TryResolve<ILoggerFactory>(out var loggerFactory)
                    ? loggerFactory.GetLogger("LannoDor")
                    : LoggerFactoryExtensions.GetLogger("LannoDor");
                logger.Error(exception, message);
                SentrySdk.CaptureException(exception);
            }
            catch
            {
                // Logging must not fail the caller.
            }
        }
    }
}
