// Stand-in for MvvmCross (not served here): the WPF application that runs setup once the main window exists.
using System.Windows;
using MvvmCross.Core;
using MvvmCross.Exceptions;
using MvvmCross.Platforms.Wpf.Core;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Wpf.Views;

public abstract class MvxApplication : Application
{
    private bool _initialized;

    protected MvxApplication() => RegisterSetup();

    /// <summary>Override to call this.RegisterSetupType&lt;TSetup&gt;().</summary>
    protected virtual void RegisterSetup() { }

    /// <summary>Called by the main MvxWindow once initialized: runs the setup synchronously with MainWindow as root, then the app start.</summary>
    public virtual void ApplicationInitialized()
    {
        if (MainWindow == null || _initialized) return;
        _initialized = true;
        var setup = MvxSetup.Instance ?? throw new MvxException("No setup registered: call RegisterSetupType<TSetup>() in RegisterSetup()");
        (setup as MvxWpfSetup)?.PlatformInitialize(Dispatcher, MainWindow);
        setup.Initialize();
        RunAppStart();
    }

    protected virtual void RunAppStart(object hint = null)
    {
        if (Mvx.IoCProvider.TryResolve<IMvxAppStart>(out var appStart) && !appStart.IsStarted) appStart.Start(hint);
    }
}
