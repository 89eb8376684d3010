/*
 * Lets callers pause background downloads for as long as they hold the returned disposable.
 * Overlapping holders share a single suspension of the session.
 */
using System.Reactive.Disposables;
using LannoDor.Client;
using LannoDor.Core.Extensions;

namespace LannoDor.Core.PlatformIntegrations
{
    public static class PlatformDownloadServiceExtensions
    {
        /// <summary>
        /// Static, so the count is shared by every caller and every service instance.
        /// </summary>
        private static int _suspensions;

        /// <summary>
        /// Suspends the download session until every returned object is disposed.
        /// </summary>
        public static IDisposable SuspendAllDownloads(this IPlatformDownloadService service)
        {
            // Only the first of overlapping suspensions suspends the session. For example, two
            // calls raise the count to 1 and then 2, and only the first call suspends.
            if (Interlocked.Increment(ref _suspensions) == 1)
                Run(service.SuspendSession);

            return Disposable.Create(() =>
            {
                // Only the disposal that brings the count back to 0 resumes the session.
                if (Interlocked.Decrement(ref _suspensions) == 0)
                    Run(service.StartOrResumeSession);
            });
        }

        private static void Run(Func<Task> action)
        {
            try
            {
                // The catch sees only exceptions thrown before action hands back its task.
                action().FireAndForget();
            }
            catch (Exception e)
            {
                e.LogException("The download session could not be suspended or resumed");
            }
        }
    }
}
