/*
 * Configures the WPF host for the MvvmCross application: it picks the view presenter, wires
 * logging, registers platform services in the IoC container and loads plugins.
 * InitializeLoggingServices creates and registers the storage location service and points log
 * output at its persistent data path before the base logging setup runs. The connection factory
 * registered in CreateApp and the CustomFormsService singleton both resolve that same storage
 * location service. Services registered lazily are built once on first resolve and then shared,
 * while RegisterType factories build a new object on every resolve.
 */
#nullable enable
using System;
using System.Net;
using System.Net.Http;
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Networking;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Platforms.Wpf.Core;
using MvvmCross.Platforms.Wpf.Presenters;
using MvvmCross.Plugin;
using MvvmCross.Plugin.Json;
using MvvmCross.Plugin.ResxLocalization;
using MvvmCross.ViewModels;
using Sentry;
using LannoDor.Client;
using LannoDor.Client.Api.Http;
using LannoDor.Client.Helpers;
using LannoDor.Core;
using LannoDor.Core.Interfaces;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using LannoDor.Database;
using LannoDor.Logging;
using LannoDor.Logging.MvxLog;
using LannoDor.PlatformIntegrations;
using LannoDor.PlatformIntegrations.Annotations;
using LannoDor.PlatformIntegrations.Connectivity;
using LannoDor.Services;
using LannoDor.Wpf.PlatformIntegrations;
using LannoDor.Wpf.Services;
using ILoggerFactory = Microsoft.Extensions.Logging.ILoggerFactory;
using ILoggerProvider = Microsoft.Extensions.Logging.ILoggerProvider;

namespace LannoDor
{
    public class Setup : MvxWpfSetup<Core.App>
    {
        /// <summary>
        /// Override so we can use a custom view presenter
        /// </summary>
        protected override IMvxWpfViewPresenter CreateViewPresenter(ContentControl root)
        {
            return new WpfViewPresenter(root);
        }

        protected override IMvxApplication CreateApp(IMvxIoCProvider iocProvider)
        {
            // Each resolve builds a new connection factory, and the data path is read at that time
            // from the IStorageLocationService registered in InitializeLoggingServices.
            iocProvider.RegisterType<ISqliteConnectionFactoryBase>(() =>
            {
                var dataPath = iocProvider.Resolve<IStorageLocationService>().GetPersistentDataPath();
                return new LannoDorSqliteConnectionFactory(dataPath);
            });
            return new Core.App();
        }

        /// <summary>
        /// Override so we can init logging
        /// </summary>
        protected override void InitializeLoggingServices(IMvxIoCProvider iocProvider)
        {
            // The instance is created directly so that the same object supplies the log directory
            // now and is registered as the shared storage service that later factories resolve.
            var storageLocationService = new StorageLocationService();
            var dataPath = storageLocationService.GetPersistentDataPath();
            iocProvider.RegisterSingleton<IStorageLocationService>(storageLocationService);

            // This call comes before base.InitializeLoggingServices, so the directory override is
            // already set when the base logging setup runs.
            LoggerConfig.OverrideBaseDirectoryForLogs(dataPath);
            base.InitializeLoggingServices(iocProvider);
        }


        //Logging is initialized in base.Initialize(), so all injections and classes dependent on logging must occur after.
        protected override void InitializeFirstChance(IMvxIoCProvider iocProvider)
        {
            // The base registrations run first, so the services below are added after them.
            base.InitializeFirstChance(iocProvider);

            iocProvider.RegisterType<IDeviceInfo, DeviceInfo>();
            // One CustomFormsService is built on first resolve, from the shared storage location
            // service and the main thread dispatcher.
            iocProvider.LazyConstructAndRegisterSingleton<ICustomFormsService>(() =>
            {
                return new CustomFormsService(iocProvider.Resolve<IStorageLocationService>(),
                                              iocProvider.Resolve<IMvxMainThreadAsyncDispatcher>());
            });
            iocProvider.RegisterType<INavigationStackService, NavigationStackService>();
            iocProvider.RegisterType<IAsyncAlert, AsyncAlert>();
            iocProvider.RegisterType<IAsyncToast, AsyncToast>();
            iocProvider.RegisterType<ICompressionService, CompressionService>();
            iocProvider.RegisterType<IFileSystemServices, FileSystemServices>();
            iocProvider.RegisterType<IFileManager, FileManager>();
            iocProvider.RegisterType<IPhotoManager, PhotoManager>();
            iocProvider.RegisterType<IStampManager, StampManager>();
            iocProvider.RegisterType<IConnectivity, ConnectivityImplementation>();

            // Every resolve yields a new HttpClientHandler. All of them share the container's
            // CookieContainer, so cookies carry across handlers. Redirects are not followed, so
            // callers see the 3xx response themselves. Requests go through the system proxy using
            // the logged-on user's default credentials.
            iocProvider.RegisterType(() =>
            {
                var windowsCookieContainer = Mvx.IoCProvider.Resolve<CookieContainer>();
                var windowsWebProxy = WebRequest.GetSystemWebProxy();
                windowsWebProxy.Credentials = CredentialCache.DefaultCredentials;
                return new HttpClientHandler()
                {
                    AllowAutoRedirect = false,
                    UseCookies = true,
                    CookieContainer = windowsCookieContainer,
                    Proxy = windowsWebProxy
                };
            });

            iocProvider.LazyConstructAndRegisterSingleton<ILoadingOverlay, LoadingOverlay>();

            // The session manager gets the result of the running-instance check made when it is
            // first resolved, not at application start.
            iocProvider.LazyConstructAndRegisterSingleton<ISessionManager>(() =>
            {
                return new SessionManager(IsProcessAlreadyRunning());
            });
            iocProvider.LazyConstructAndRegisterSingleton<LimitedConcurrencyLevelTaskScheduler>(() =>
            {
                // The concurrency limit equals the logical processor count, for example 8 on an
                // eight-processor machine.
                return new LimitedConcurrencyLevelTaskScheduler(Environment.ProcessorCount);
            });
            iocProvider.LazyConstructAndRegisterSingleton<IPlatformDownloadService, PlatformDownloadService>();
            iocProvider.LazyConstructAndRegisterSingleton<IAnnotationManager, AnnotationManager>();
            iocProvider.LazyConstructAndRegisterSingleton<IContextMenuService, PlatformIntegrations.ContextMenuService>();
            iocProvider.LazyConstructAndRegisterSingleton<ISecureStorageService, SecureStorageService>();
            iocProvider.LazyConstructAndRegisterSingleton<IOidcPlatformService, OidcPlatformService>();
            iocProvider.LazyConstructAndRegisterSingleton<IBiometricAuthenticationService, BiometricAuthenticationService>();
            iocProvider.LazyConstructAndRegisterSingleton<IPlatformNotificationService, PlatformNotificationService>();
            iocProvider.LazyConstructAndRegisterSingleton<IInAppBillingService, InAppBillingService>();
            iocProvider.LazyConstructAndRegisterSingleton<IAnalyticsService, LimitedAnalyticsService>();
            iocProvider.LazyConstructAndRegisterSingleton<ITombstoneService, TombstoneService>();
            iocProvider.LazyConstructAndRegisterSingleton<IDeviceIntegrityService, WpfDeviceIntegrityService>();


            // Initialize the language translation in the ResxLocalization Plugin
            iocProvider.RegisterSingleton<IMvxTextProvider>(new MvxResxTextProvider(Core.Strings.ResourceManager));

            iocProvider.LazyConstructAndRegisterSingleton<IUpdateService>(() =>
            {
                // The UWP check runs once, on first resolve, and the chosen service is cached; the
                // cast gives both branches of the conditional the common type IUpdateService.
                return DeviceInfo.IsRunningAsUwp() ? iocProvider.IoCConstruct<StoreUpdateService>() : (IUpdateService)iocProvider.IoCConstruct<MsiUpdateService>();
            });

            // Registered under its concrete type, so consumers resolve UpdateManager directly
            // rather than through an interface.
            iocProvider.LazyConstructAndRegisterSingleton<UpdateManager, UpdateManager>();

            // SystemDefault leaves the choice of TLS protocol versions to the operating system.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
        }

        /// <summary>
        /// Counts processes with the current process name; the current process is itself included,
        /// so a count above one means another instance is running. Any exception during the lookup
        /// yields false, and the process is then treated as the only instance.
        /// </summary>
        private bool IsProcessAlreadyRunning()
        {
            try
            {
                bool moreThanOne = System.Diagnostics.Process.GetProcessesByName(System.Diagnostics.Process.GetCurrentProcess().ProcessName).Length > 1;
                return moreThanOne;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The Json plugin is ensured after the base plugins have loaded.
        /// </summary>
        public override void LoadPlugins(IMvxPluginManager pluginManager)
        {
            base.LoadPlugins(pluginManager);
            pluginManager.EnsurePluginLoaded<MvvmCross.Plugin.Json.Plugin>();
        }

        /// <summary>
        /// Both overrides replace the base logging types with the Mvx logger provider and factory.
        /// </summary>
        protected override ILoggerProvider CreateLogProvider() => new MvxLoggerProvider();

        protected override ILoggerFactory CreateLogFactory() => new MvxLoggerFactory();

    }
}
