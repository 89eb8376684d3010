/*
 * Adds a check for whether a given thread is the WPF application's dispatcher thread.
 */
using System.Windows.Threading;

namespace System.Threading
{
    public static class ThreadExtensions
    {
        public static bool IsUIThread(this Thread thread)
        {
            // Compares against Application.Current's dispatcher thread, so it needs a running WPF
            // Application.
            return Equals(System.Windows.Application.Current.Dispatcher.Thread, thread);
        }
    }
}
