// Stand-in for MvvmCross (not served here): view models, their lifecycle and property change notification.
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace MvvmCross.ViewModels;

public interface IMvxViewModel
{
    void ViewCreated();
    void ViewAppearing();
    void ViewAppeared();
    void ViewDisappearing();
    void ViewDisappeared();
    void ViewDestroy(bool viewFinishing = true);
    void Prepare();
    Task Initialize();

    /// <summary>The running Initialize(), set by the view-model loader.</summary>
    Task InitializeTask { get; set; }
}

public interface IMvxViewModel<in TParameter> : IMvxViewModel
{
    void Prepare(TParameter parameter);
}

public interface IMvxViewModelResult<TResult> : IMvxViewModel
{
    /// <summary>Set by navigation; completed with the result when the view model is closed.</summary>
    TaskCompletionSource<object> CloseCompletionSource { get; set; }
}

public interface IMvxViewModel<in TParameter, TResult> : IMvxViewModel<TParameter>, IMvxViewModelResult<TResult>
{
}

/// <summary>A view: implemented by the platform views, which carry their view model.</summary>
public interface IMvxView
{
    IMvxViewModel ViewModel { get; }
}

public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
        storage = value;
        RaisePropertyChanged(propertyName);
        return true;
    }

    public Task RaisePropertyChanged([CallerMemberName] string whichProperty = null) =>
        RaisePropertyChanged(new PropertyChangedEventArgs(whichProperty));

    public Task RaisePropertyChanged<T>(Expression<Func<T>> property) =>
        RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);

    public virtual Task RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
    {
        // Raises the event at once on the calling thread. MvvmCross by default hands it to the
        // main thread through its dispatcher.
        PropertyChanged?.Invoke(this, changedArgs);
        return Task.CompletedTask;
    }

    public Task RaiseAllPropertiesChanged() => RaisePropertyChanged(new PropertyChangedEventArgs(string.Empty));
}

public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
{
    public Task InitializeTask { get; set; }

    public virtual void ViewCreated() { }
    public virtual void ViewAppearing() { }
    public virtual void ViewAppeared() { }
    public virtual void ViewDisappearing() { }
    public virtual void ViewDisappeared() { }
    public virtual void ViewDestroy(bool viewFinishing = true) { }
    public virtual void Prepare() { }
    public virtual Task Initialize() => Task.CompletedTask;
}

public abstract class MvxViewModel<TParameter> : MvxViewModel, IMvxViewModel<TParameter>
{
    /// <summary>
    /// This stub has an empty, optional override. In MvvmCross this Prepare is abstract, so each
    /// subclass must implement it.
    /// </summary>
    public virtual void Prepare(TParameter parameter) { }
}

public abstract class MvxViewModelResult<TResult> : MvxViewModel, IMvxViewModelResult<TResult>
{
    public TaskCompletionSource<object> CloseCompletionSource { get; set; }

    /// <summary>A view destroyed before a result was given ends the navigation with the default result.</summary>
    public override void ViewDestroy(bool viewFinishing = true)
    {
        if (viewFinishing) CloseCompletionSource?.TrySetCanceled();
        base.ViewDestroy(viewFinishing);
    }
}

public abstract class MvxViewModel<TParameter, TResult> : MvxViewModelResult<TResult>, IMvxViewModel<TParameter, TResult>
{
    /// <summary>
    /// This stub has an empty, optional override. In MvvmCross this Prepare is abstract in the
    /// two-argument view model too.
    /// </summary>
    public virtual void Prepare(TParameter parameter) { }
}
