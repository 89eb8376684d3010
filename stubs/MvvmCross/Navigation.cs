// Stand-in for MvvmCross (not served here): navigation that builds the view model and hands it to the view dispatcher.
using MvvmCross.IoC;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Navigation;

/// <summary>
/// The Navigate overloads here take no IMvxBundle presentation bundle, and the interface raises no
/// navigation events. In MvvmCross these methods have a bundle parameter, and the service exposes
/// events before and after navigation and close.
/// </summary>
public interface IMvxNavigationService
{
    Task<bool> Navigate<TViewModel>(CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel;
    Task<bool> Navigate<TViewModel, TParameter>(TParameter param, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel<TParameter>;
    Task<TResult> Navigate<TViewModel, TResult>(CancellationToken cancellationToken = default) where TViewModel : IMvxViewModelResult<TResult>;
    Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel<TParameter, TResult>;
    Task<bool> Navigate(Type viewModelType, CancellationToken cancellationToken = default);
    Task<bool> Navigate(IMvxViewModel viewModel, CancellationToken cancellationToken = default);
    Task<bool> Navigate<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, CancellationToken cancellationToken = default);
    Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default);
    Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default);
    Task<bool> ChangePresentation(MvxPresentationHint hint, CancellationToken cancellationToken = default);
}

public class MvxNavigationService : IMvxNavigationService
{
    private readonly IMvxIoCProvider _iocProvider;

    public MvxNavigationService(IMvxIoCProvider iocProvider) => _iocProvider = iocProvider;

    protected IMvxViewModelLoader ViewModelLoader => _iocProvider.Resolve<IMvxViewModelLoader>();
    protected IMvxViewDispatcher ViewDispatcher => _iocProvider.Resolve<IMvxViewDispatcher>();

    public Task<bool> Navigate<TViewModel>(CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel =>
        Navigate(typeof(TViewModel), cancellationToken);

    public Task<bool> Navigate<TViewModel, TParameter>(TParameter param, CancellationToken cancellationToken = default)
        where TViewModel : IMvxViewModel<TParameter> =>
        Show(ViewModelLoader.LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)), param), cancellationToken);

    public Task<TResult> Navigate<TViewModel, TResult>(CancellationToken cancellationToken = default)
        where TViewModel : IMvxViewModelResult<TResult> =>
        ShowForResult<TResult>(ViewModelLoader.LoadViewModel(new MvxViewModelRequest(typeof(TViewModel))), cancellationToken);

    public Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, CancellationToken cancellationToken = default)
        where TViewModel : IMvxViewModel<TParameter, TResult> =>
        ShowForResult<TResult>(ViewModelLoader.LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)), param), cancellationToken);

    public Task<bool> Navigate(Type viewModelType, CancellationToken cancellationToken = default) =>
        Show(ViewModelLoader.LoadViewModel(new MvxViewModelRequest(viewModelType)), cancellationToken);

    public Task<bool> Navigate(IMvxViewModel viewModel, CancellationToken cancellationToken = default) =>
        Show(ViewModelLoader.LoadViewModel(new MvxViewModelInstanceRequest(viewModel)), cancellationToken);

    public Task<bool> Navigate<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, CancellationToken cancellationToken = default) =>
        Show(ViewModelLoader.LoadViewModel(new MvxViewModelInstanceRequest(viewModel), param), cancellationToken);

    public virtual Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default) =>
        ViewDispatcher.ChangePresentation(new MvxClosePresentationHint(viewModel));

    public virtual async Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default)
    {
        var completion = viewModel.CloseCompletionSource;
        if (!await Close((IMvxViewModel)viewModel, cancellationToken)) return false;
        completion?.TrySetResult(result);
        return true;
    }

    public virtual Task<bool> ChangePresentation(MvxPresentationHint hint, CancellationToken cancellationToken = default) =>
        ViewDispatcher.ChangePresentation(hint);

    /// <summary>Shows the view model, then waits for its Initialize(); a failure there surfaces here.</summary>
    protected virtual async Task<bool> Show(IMvxViewModel viewModel, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var shown = await ViewDispatcher.ShowViewModel(new MvxViewModelInstanceRequest(viewModel));
        if (viewModel.InitializeTask != null) await viewModel.InitializeTask;
        return shown;
    }

    private async Task<TResult> ShowForResult<TResult>(IMvxViewModel viewModel, CancellationToken cancellationToken)
    {
        var completion = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
        ((IMvxViewModelResult<TResult>)viewModel).CloseCompletionSource = completion;
        using var registration = cancellationToken.Register(() => completion.TrySetCanceled());
        if (!await Show(viewModel, cancellationToken)) return default;
        try
        {
            return await completion.Task is TResult result ? result : default;
        }
        catch (OperationCanceledException)
        {
            return default;
        }
    }
}
