namespace LannoDor.Core.Utilities
{
    public static class AsyncHelpers
    {
        /// <summary>
        /// Blocks until the task ends, rethrowing its exception. The task runs on the thread pool,
        /// so its continuations never need the blocked (UI) thread and cannot deadlock on it.
        /// </summary>
        public static void RunSync(Func<Task> task) => Task.Run(task).GetAwaiter().GetResult();

        public static T RunSync<T>(Func<Task<T>> task) => Task.Run(task).GetAwaiter().GetResult();
    }
}
