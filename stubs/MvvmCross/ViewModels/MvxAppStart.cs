// Stand-in for MvvmCross (not served here): the application interface and the app start.
using Microsoft.Extensions.Logging;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels;

/// <summary>The core app: Initialize() registers its services and its IMvxAppStart.</summary>
public interface IMvxApplication
{
    void Initialize();
}

public interface IMvxAppStart
{
    bool IsStarted { get; }
    void Start(object hint = null);
    Task StartAsync(object hint = null);
}

public abstract class MvxAppStart : IMvxAppStart
{
    private int _started;

    protected MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
    {
        Application = application;
        NavigationService = navigationService;
    }

    protected IMvxApplication Application { get; }
    protected IMvxNavigationService NavigationService { get; }

    public bool IsStarted => _started != 0;

    /// <summary>Starts without blocking; a failure before the first await is thrown here, a later one is logged.</summary>
    public void Start(object hint = null)
    {
        var task = StartAsync(hint);
        if (task.IsFaulted) task.GetAwaiter().GetResult();
        task.ContinueWith(t => MvxLogHost.Default.LogError(t.Exception, "App start failed"), TaskContinuationOptions.OnlyOnFaulted);
    }

    public virtual async Task StartAsync(object hint = null)
    {
        if (Interlocked.Exchange(ref _started, 1) == 1) return;
        await NavigateToFirstViewModel(hint);
    }

    protected abstract Task NavigateToFirstViewModel(object hint = null);
}

public class MvxAppStart<TViewModel> : MvxAppStart where TViewModel : IMvxViewModel
{
    public MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService) : base(application, navigationService) { }

    protected override Task NavigateToFirstViewModel(object hint = null) => NavigationService.Navigate<TViewModel>();
}

public static class MvxApplicationExtensions
{
    public static void RegisterAppStart<TViewModel>(this IMvxApplication application) where TViewModel : IMvxViewModel =>
        Mvx.IoCProvider.RegisterSingleton<IMvxAppStart>(() =>
            new MvxAppStart<TViewModel>(application, Mvx.IoCProvider.Resolve<IMvxNavigationService>()));

    public static void RegisterAppStart(this IMvxApplication application, IMvxAppStart appStart) =>
        Mvx.IoCProvider.RegisterSingleton(appStart);

    /// <summary>Registers an app start built through the container on first use.</summary>
    public static void RegisterCustomAppStart<TAppStart>(this IMvxApplication application) where TAppStart : class, IMvxAppStart =>
        Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxAppStart, TAppStart>();
}
