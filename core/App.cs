/*
 * Builds the app's service container at start-up. Initialize registers the loggers, the language
 * binder, one shared cookie container and the app's services, most of them as lazy singletons made
 * on first resolve. It then applies the stored language and names AppStart as the entry point.
 * Registration must finish before anything resolves a service, because a lazily built service
 * takes its constructor arguments from the container when it is first resolved.
 */
using System.Net;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.ViewModels;
using LannoDor.Client.Api.Http;
using LannoDor.Core.DownloadCacheEx;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using LannoDor.Database.Repositories;
using LannoDor.Logging;
using LannoDor.Settings;

namespace LannoDor.Core
{
    /// <summary>
    /// The core app. Setup has registered the platform's services (storage, device, presenter, the
    /// HttpClientHandler and the text provider) before Initialize runs.
    /// </summary>
    public class App : IMvxApplication
    {
        public void Initialize()
        {
            var ioc = Mvx.IoCProvider;

            // These two instances are built here, at once, rather than on first use.
            ioc.RegisterSingleton<ILoggerFactory>(new LoggerFactory());
            ioc.RegisterSingleton<IMvxLanguageBinder>(new MvxLanguageBinder());
            // One container for the cookies of every HttpClientHandler the platform builds.
            ioc.RegisterSingleton(new CookieContainer());
            // Lazy registration: the instance and its constructor arguments are resolved on the
            // first Resolve, so the order among these registrations does not matter.
            ioc.LazyConstructAndRegisterSingleton<IFeatureService, FeatureService>();
            ioc.LazyConstructAndRegisterSingleton<ApplicationService, ApplicationService>();
            ioc.LazyConstructAndRegisterSingleton<AnnotationService, AnnotationService>();
            ioc.LazyConstructAndRegisterSingleton<DocumentOrientationService, DocumentOrientationService>();

            // data services
            ioc.LazyConstructAndRegisterSingleton<AppSettings, AppSettings>();
            ioc.LazyConstructAndRegisterSingleton<ApiClient, ApiClient>();
            ioc.LazyConstructAndRegisterSingleton<EntityRepository, EntityRepository>();
            ioc.LazyConstructAndRegisterSingleton<AccountService, AccountService>();
            // The factory hands out the AccountService instance already registered, so the
            // interface and the class share one object. A type-to-type registration would build a
            // second instance with its own state.
            ioc.LazyConstructAndRegisterSingleton<IAccountService>(() => ioc.Resolve<AccountService>());
            ioc.LazyConstructAndRegisterSingleton<IConnectivityService, ConnectivityService>();
            ioc.LazyConstructAndRegisterSingleton<GlobalSyncService, GlobalSyncService>();
            ioc.LazyConstructAndRegisterSingleton<SessionService, SessionService>();
            ioc.LazyConstructAndRegisterSingleton<DocumentDownloadService, DocumentDownloadService>();
            // Same sharing as IAccountService: one download service stands behind both keys.
            ioc.LazyConstructAndRegisterSingleton<IDocumentDownloadService>(() => ioc.Resolve<DocumentDownloadService>());
            ioc.LazyConstructAndRegisterSingleton<ILannoDorFileDownloadCache, LannoDorFileDownloadCache>();
            ioc.LazyConstructAndRegisterSingleton<DocumentService, DocumentService>();
            ioc.LazyConstructAndRegisterSingleton<FavoritesService, FavoritesService>();
            ioc.LazyConstructAndRegisterSingleton<PreferencesService, PreferencesService>();
            ioc.LazyConstructAndRegisterSingleton<WorkflowService, WorkflowService>();
            ioc.LazyConstructAndRegisterSingleton<IssueService, IssueService>();
            ioc.LazyConstructAndRegisterSingleton<HyperlinkService, HyperlinkService>();
            ioc.LazyConstructAndRegisterSingleton<DocumentViewerService, DocumentViewerService>();
            // Each photo screen gets its own: it holds the photos the screen shows.
            ioc.RegisterType<PhotoService, PhotoService>();
            ioc.LazyConstructAndRegisterSingleton<IDailyReportService, DailyReportService>();
            ioc.LazyConstructAndRegisterSingleton<CustomFormDataService, CustomFormDataService>();

            // The language chosen on this machine applies from the first screen on, where the
            // platform has registered its storage.
            if (ioc.CanResolve<IStorageLocationService>())
            {
                // This resolve builds PreferencesService and its dependencies now, so it has to
                // follow every registration above.
                ioc.Resolve<PreferencesService>().ApplyLanguage();
            }

            // The container builds AppStart and passes it the shared IAccountService registered
            // above.
            this.RegisterCustomAppStart<AppStart>();
        }
    }
}
