// Stand-in for MvvmCross (not served here): the cross-platform setup lifecycle.
using Microsoft.Extensions.Logging;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Core;

/// <summary>
/// Start-up in the order the app relies on. Primary: container (also Mvx.IoCProvider), logging,
/// default services, CreateApp (registered as IMvxApplication), InitializeFirstChance, then the view
/// dispatcher (also the main-thread dispatchers). Secondary: LoadPlugins, app.Initialize(),
/// InitializeLastChance. RunAppStart then starts the registered IMvxAppStart.
/// </summary>
public abstract class MvxSetup
{
    private static readonly object Gate = new();
    private static Func<MvxSetup> _registeredSetup;
    private static MvxSetup _instance;
    private bool _secondaryDone;

    public static void RegisterSetupType<TSetup>() where TSetup : MvxSetup, new()
    {
        lock (Gate)
        {
            _registeredSetup = () => new TSetup();
            _instance = null;
        }
    }

    /// <summary>The registered setup, created on first use; null when none is registered.</summary>
    public static MvxSetup Instance
    {
        get
        {
            lock (Gate) return _instance ??= _registeredSetup?.Invoke();
        }
    }

    protected IMvxIoCProvider IocProvider { get; private set; }

    public bool IsInitialized => _secondaryDone;

    /// <summary>Runs both stages once, synchronously.</summary>
    public void Initialize()
    {
        InitializePrimary();
        InitializeSecondary();
    }

    public virtual void InitializePrimary()
    {
        if (IocProvider != null) return;
        var ioc = IocProvider = CreateIocProvider();
        Mvx.IoCProvider = ioc;
        InitializeLoggingServices(ioc);
        ioc.LazyConstructAndRegisterSingleton<IMvxViewModelLoader, MvxViewModelLoader>();
        ioc.LazyConstructAndRegisterSingleton<IMvxNavigationService, MvxNavigationService>();
        ioc.RegisterSingleton(CreateApp(ioc));
        InitializeFirstChance(ioc);
        var dispatcher = CreateViewDispatcher(ioc);
        ioc.RegisterSingleton<IMvxViewDispatcher>(dispatcher);
        ioc.RegisterSingleton<IMvxMainThreadAsyncDispatcher>(dispatcher);
        ioc.RegisterSingleton<IMvxMainThreadDispatcher>(dispatcher);
    }

    public virtual void InitializeSecondary()
    {
        if (_secondaryDone) return;
        _secondaryDone = true;
        var pluginManager = CreatePluginManager();
        IocProvider.RegisterSingleton(pluginManager);
        LoadPlugins(pluginManager);
        IocProvider.Resolve<IMvxApplication>().Initialize();
        InitializeLastChance(IocProvider);
    }

    /// <summary>Starts the registered IMvxAppStart unless it has started.</summary>
    public virtual void RunAppStart(object hint = null)
    {
        if (IocProvider.TryResolve<IMvxAppStart>(out var appStart) && !appStart.IsStarted) appStart.Start(hint);
    }

    /// <summary>As RunAppStart, for callers (tests) that await the first navigation.</summary>
    public virtual Task RunAppStartAsync(object hint = null) =>
        IocProvider.TryResolve<IMvxAppStart>(out var appStart) ? appStart.StartAsync(hint) : Task.CompletedTask;

    protected virtual IMvxIoCProvider CreateIocProvider() => new MvxIoCContainer();

    /// <summary>Registers the MEL provider and factory (when given) and adds the provider to the factory.</summary>
    protected virtual void InitializeLoggingServices(IMvxIoCProvider iocProvider)
    {
        var provider = CreateLogProvider();
        var factory = CreateLogFactory();
        if (provider != null) iocProvider.RegisterSingleton(provider);
        if (factory == null) return;
        if (provider != null) factory.AddProvider(provider);
        iocProvider.RegisterSingleton(factory);
    }

    protected virtual ILoggerProvider CreateLogProvider() => null;

    protected virtual ILoggerFactory CreateLogFactory() => null;

    protected abstract IMvxApplication CreateApp(IMvxIoCProvider iocProvider);

    protected virtual void InitializeFirstChance(IMvxIoCProvider iocProvider) { }

    /// <summary>The view dispatcher; this base runs the registered IMvxViewPresenter inline.</summary>
    protected virtual MvxViewDispatcher CreateViewDispatcher(IMvxIoCProvider iocProvider) => new MvxViewDispatcher();

    protected virtual IMvxPluginManager CreatePluginManager() => new MvxPluginManager();

    public virtual void LoadPlugins(IMvxPluginManager pluginManager) => pluginManager.EnsurePluginLoaded<Plugin.Messenger.Plugin>();

    protected virtual void InitializeLastChance(IMvxIoCProvider iocProvider) { }
}

public static class MvxSetupExtensions
{
    /// <summary>Stores the setup type; the platform creates it when the main window is ready.</summary>
    public static void RegisterSetupType<TSetup>(this object platformApplication) where TSetup : MvxSetup, new() =>
        MvxSetup.RegisterSetupType<TSetup>();
}
