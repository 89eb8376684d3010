using LannoDor.Logging;
using MvvmCross.Base;

namespace LannoDor.Core.Helpers
{
    public static class MainThreadGuard
    {
        /// <summary>
        /// Runs the action at once on the main thread; from another thread it is dispatched there
        /// and the description is logged.
        /// </summary>
        public static Task RunAsync(IMvxMainThreadAsyncDispatcher dispatcher, ILogger logger, Action action, string description)
        {
            if (dispatcher.IsOnMainThread)
            {
                action();
                return Task.CompletedTask;
            }

            logger?.Trace(description);
            return dispatcher.ExecuteOnMainThreadAsync(action);
        }
    }
}
