// Stand-in for MvvmCross (not served here): the view dispatcher that hands requests and hints to the presenter.
using MvvmCross.Base;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Views;

public interface IMvxViewDispatcher : IMvxMainThreadAsyncDispatcher
{
    Task<bool> ShowViewModel(MvxViewModelRequest request);
    Task<bool> ChangePresentation(MvxPresentationHint hint);
}

/// <summary>Runs the presenter on the main thread (inline in this base; a platform overrides the dispatching).</summary>
public class MvxViewDispatcher : MvxMainThreadAsyncDispatcher, IMvxViewDispatcher
{
    private readonly IMvxViewPresenter _presenter;

    public MvxViewDispatcher(IMvxViewPresenter presenter = null) => _presenter = presenter;

    /// <summary>The presenter given to the constructor, else the one registered when a request arrives.</summary>
    protected IMvxViewPresenter Presenter => _presenter ?? Mvx.IoCProvider.Resolve<IMvxViewPresenter>();

    public Task<bool> ShowViewModel(MvxViewModelRequest request) => OnMainThread(() => Presenter.Show(request));

    public Task<bool> ChangePresentation(MvxPresentationHint hint) => OnMainThread(() => Presenter.ChangePresentation(hint));

    private async Task<bool> OnMainThread(Func<Task<bool>> action)
    {
        var result = false;
        await ExecuteOnMainThreadAsync(async () => result = await action());
        return result;
    }
}
