// Stand-in for MvvmCross (not served here): the WPF setup (presenter, view loader, UI-thread view dispatcher).
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MvvmCross.Core;
using MvvmCross.IoC;
using MvvmCross.Platforms.Wpf.Presenters;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Wpf.Core;

public abstract class MvxWpfSetup : MvxSetup
{
    private Dispatcher _uiDispatcher;
    private ContentControl _root;

    /// <summary>Gives the UI dispatcher and the root (the main window); called before Initialize().</summary>
    public virtual void PlatformInitialize(Dispatcher uiDispatcher, ContentControl root)
    {
        _uiDispatcher = uiDispatcher;
        _root = root;
    }

    protected virtual IMvxWpfViewPresenter CreateViewPresenter(ContentControl root) => new MvxWpfViewPresenter(root);

    /// <summary>Registers the presenter (once) as IMvxWpfViewPresenter and IMvxViewPresenter, and the view loader.</summary>
    protected override void InitializeFirstChance(IMvxIoCProvider iocProvider)
    {
        base.InitializeFirstChance(iocProvider);
        var presenter = CreateViewPresenter(_root);
        iocProvider.RegisterSingleton(presenter);
        iocProvider.RegisterSingleton<IMvxViewPresenter>(presenter);
        iocProvider.RegisterSingleton<IMvxWpfViewLoader>(() => new MvxWpfViewLoader(GetViewAssemblies(), GetViewModelAssemblies()));
    }

    protected override MvxViewDispatcher CreateViewDispatcher(IMvxIoCProvider iocProvider) =>
        new MvxWpfViewDispatcher(_uiDispatcher ?? Dispatcher.CurrentDispatcher, iocProvider.Resolve<IMvxWpfViewPresenter>());

    protected virtual IEnumerable<Assembly> GetViewAssemblies() =>
        new[] { GetType().Assembly, Application.Current?.GetType().Assembly, Assembly.GetEntryAssembly() }.Where(a => a != null).Distinct();

    protected virtual IEnumerable<Assembly> GetViewModelAssemblies() => new[] { IocProvider.Resolve<IMvxApplication>().GetType().Assembly };
}

public abstract class MvxWpfSetup<TApplication> : MvxWpfSetup where TApplication : class, IMvxApplication, new()
{
    protected override IMvxApplication CreateApp(IMvxIoCProvider iocProvider) => new TApplication();
}
