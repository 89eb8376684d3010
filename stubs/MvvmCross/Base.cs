// Stand-in for MvvmCross (not served here): main-thread dispatching and small object helpers.
using Microsoft.Extensions.Logging;
using MvvmCross.Logging;

namespace MvvmCross.Base;

public interface IMvxMainThreadDispatcher
{
    bool IsOnMainThread { get; }
    bool RequestMainThreadAction(Action action, bool maskExceptions = true);
}

public interface IMvxMainThreadAsyncDispatcher
{
    bool IsOnMainThread { get; }
    Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true);
    Task ExecuteOnMainThreadAsync(Func<Task> action, bool maskExceptions = true);
}

/// <summary>
/// Main-thread dispatcher. This base treats every thread as the main thread and runs actions inline
/// (for hosts without a UI thread, e.g. tests); a platform overrides IsOnMainThread, Post and Send.
/// </summary>
public class MvxMainThreadAsyncDispatcher : IMvxMainThreadAsyncDispatcher, IMvxMainThreadDispatcher
{
    public virtual bool IsOnMainThread => true;

    /// <summary>Queues the action on the main thread without waiting.</summary>
    protected virtual void Post(Action action) => action();

    /// <summary>Runs the action on the main thread and waits for it.</summary>
    protected virtual void Send(Action action) => action();

    public bool RequestMainThreadAction(Action action, bool maskExceptions = true)
    {
        if (IsOnMainThread) Run(action, maskExceptions);
        else Send(() => Run(action, maskExceptions));
        return true;
    }

    public Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true) =>
        ExecuteOnMainThreadAsync(() =>
        {
            Run(action, maskExceptions);
            return Task.CompletedTask;
        });

    /// <summary>Completes when the task from the action completes; its exception always surfaces through the returned task.</summary>
    public Task ExecuteOnMainThreadAsync(Func<Task> action, bool maskExceptions = true)
    {
        if (IsOnMainThread) return Invoke(action);
        var completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        Post(async () =>
        {
            try
            {
                await action();
                completion.TrySetResult();
            }
            catch (Exception e)
            {
                completion.TrySetException(e);
            }
        });
        return completion.Task;
    }

    private static async Task Invoke(Func<Task> action) => await action();

    private static void Run(Action action, bool maskExceptions)
    {
        if (!maskExceptions)
        {
            action();
            return;
        }
        try
        {
            action();
        }
        catch (Exception e)
        {
            MvxLogHost.Default.LogError(e, "Exception masked in a main-thread action");
        }
    }
}

public static class MvxObjectExtensions
{
    public static void DisposeIfDisposable(this object thing) => (thing as IDisposable)?.Dispose();
}
