using System;
using System.Threading.Tasks;
using LannoDor.Client;

namespace LannoDor.Core.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Lets the task run on; a fault is logged.
        /// </summary>
        public static void FireAndForget(this Task task) => _ = task.Safe();

        /// <summary>
        /// Awaits the task and never faults: an exception (cancellation included) is logged when
        /// <paramref name="log"/> is set and handed to <paramref name="onError"/>;
        /// <paramref name="onFinally"/> runs in every case.
        /// </summary>
        public static async Task Safe(this Task task, string message = null, Action<Exception> onError = null, Action onFinally = null, bool log = true)
        {
            try
            {
                await task;
            }
            catch (Exception ex)
            {
                if (log)
                    ex.LogException(message);

                try
                {
                    onError?.Invoke(ex);
                }
                catch (Exception handlerException)
                {
                    handlerException.LogException(message);
                }
            }
            finally
            {
                try
                {
                    onFinally?.Invoke();
                }
                catch (Exception finallyException)
                {
                    finallyException.LogException(message);
                }
            }
        }
    }
}
