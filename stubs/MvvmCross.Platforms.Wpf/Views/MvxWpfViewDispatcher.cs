// Stand-in for MvvmCross (not served here): the view dispatcher on the WPF UI thread.
using System.Windows.Threading;
using MvvmCross.Presenters;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Wpf.Views;

/// <summary>Runs inline on the UI thread; from other threads it queues (async calls) or invokes (RequestMainThreadAction).</summary>
public class MvxWpfViewDispatcher : MvxViewDispatcher
{
    private readonly Dispatcher _uiDispatcher;

    public MvxWpfViewDispatcher(Dispatcher uiDispatcher, IMvxViewPresenter presenter) : base(presenter) => _uiDispatcher = uiDispatcher;

    public override bool IsOnMainThread => _uiDispatcher.CheckAccess();

    protected override void Post(Action action) => _uiDispatcher.BeginInvoke(action);

    protected override void Send(Action action) => _uiDispatcher.Invoke(action);
}
