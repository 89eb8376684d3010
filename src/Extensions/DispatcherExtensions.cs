using System;
using System.Windows.Threading;

namespace LannoDor.Extensions;

public static class DispatcherExtensions
{
    /// <summary>
    /// Runs the work already queued on the dispatcher above background priority, then returns.
    /// </summary>
    public static void DoEvents(this Dispatcher dispatcher) =>
        dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
}
