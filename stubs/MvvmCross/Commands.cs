// Stand-in for MvvmCross (not served here): commands.
using System.Globalization;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using MvvmCross.Base;
using MvvmCross.Logging;

namespace MvvmCross.Commands;

/// <summary>
/// Unlike MvvmCross, this stub declares no IMvxCommand&lt;T&gt; or IMvxAsyncCommand interface, so
/// the commands below can be used only through their classes or through this interface.
/// </summary>
public interface IMvxCommand : ICommand
{
    void RaiseCanExecuteChanged();
    void Execute();
    bool CanExecute();
}

public abstract class MvxCommandBase : IMvxCommand
{
    private readonly Func<object, bool> _canExecute;

    protected MvxCommandBase(Func<object, bool> canExecute) => _canExecute = canExecute;

    /// <summary>
    /// Here CanExecuteChanged is a plain event that holds its handlers strongly. In MvvmCross the
    /// event goes through a command helper, and that helper uses weak subscriptions by default.
    /// </summary>
    public event EventHandler CanExecuteChanged;

    public virtual bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;

    public bool CanExecute() => CanExecute(null);

    public abstract void Execute(object parameter);

    public void Execute() => Execute(null);

    /// <summary>Raised on the main thread when a main-thread dispatcher is registered.</summary>
    public void RaiseCanExecuteChanged()
    {
        void Raise() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        if (Mvx.IoCProvider != null && Mvx.IoCProvider.TryResolve<IMvxMainThreadDispatcher>(out var dispatcher))
            dispatcher.RequestMainThreadAction(Raise);
        else
            Raise();
    }

    /// <summary>Converts a command parameter (XAML may pass strings) to T; default(T) when it cannot.</summary>
    protected static T Cast<T>(object parameter)
    {
        if (parameter is T value) return value;
        if (parameter == null) return default;
        try
        {
            return (T)Convert.ChangeType(parameter, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), CultureInfo.InvariantCulture);
        }
        catch (Exception e) when (e is InvalidCastException or FormatException or OverflowException)
        {
            return default;
        }
    }
}

public class MvxCommand : MvxCommandBase
{
    private readonly Action _execute;

    public MvxCommand(Action execute, Func<bool> canExecute = null) : base(canExecute == null ? null : _ => canExecute()) =>
        _execute = execute;

    public override void Execute(object parameter)
    {
        if (CanExecute(parameter)) _execute();
    }
}

public class MvxCommand<T> : MvxCommandBase
{
    private readonly Action<T> _execute;

    public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null) : base(canExecute == null ? null : p => canExecute(Cast<T>(p))) =>
        _execute = execute;

    public override void Execute(object parameter)
    {
        if (CanExecute(parameter)) _execute(Cast<T>(parameter));
    }
}

/// <summary>Async command: while it runs, CanExecute is false unless concurrent runs are allowed.</summary>
public abstract class MvxAsyncCommandBase : MvxCommandBase
{
    private readonly Func<object, CancellationToken, Task> _execute;
    private readonly bool _allowConcurrentExecutions;
    private CancellationTokenSource _cancellation;
    private int _running;

    protected MvxAsyncCommandBase(Func<object, CancellationToken, Task> execute, Func<object, bool> canExecute, bool allowConcurrentExecutions)
        : base(canExecute)
    {
        _execute = execute;
        _allowConcurrentExecutions = allowConcurrentExecutions;
    }

    public bool IsRunning => _running > 0;

    public override bool CanExecute(object parameter) => (_allowConcurrentExecutions || !IsRunning) && base.CanExecute(parameter);

    /// <summary>Fire-and-forget; a failure is logged.</summary>
    public override void Execute(object parameter) =>
        ExecuteAsync(parameter).ContinueWith(t => MvxLogHost.Default.LogError(t.Exception, "Async command failed"), TaskContinuationOptions.OnlyOnFaulted);

    public async Task ExecuteAsync(object parameter = null)
    {
        if (!CanExecute(parameter)) return;
        Interlocked.Increment(ref _running);
        var cancellation = _cancellation = new CancellationTokenSource();
        RaiseCanExecuteChanged();
        try
        {
            await _execute(parameter, cancellation.Token);
        }
        catch (OperationCanceledException) when (cancellation.IsCancellationRequested)
        {
        }
        finally
        {
            Interlocked.Decrement(ref _running);
            RaiseCanExecuteChanged();
        }
    }

    public void Cancel() => _cancellation?.Cancel();
}

public class MvxAsyncCommand : MvxAsyncCommandBase
{
    public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
        : this(_ => execute(), canExecute, allowConcurrentExecutions) { }

    public MvxAsyncCommand(Func<CancellationToken, Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
        : base((_, token) => execute(token), canExecute == null ? null : _ => canExecute(), allowConcurrentExecutions) { }
}

public class MvxAsyncCommand<T> : MvxAsyncCommandBase
{
    public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
        : this((p, _) => execute(p), canExecute, allowConcurrentExecutions) { }

    public MvxAsyncCommand(Func<T, CancellationToken, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
        : base((p, token) => execute(Cast<T>(p), token), canExecute == null ? null : p => canExecute(Cast<T>(p)), allowConcurrentExecutions) { }
}
