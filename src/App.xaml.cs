/*
 * Connects the WPF application to MvvmCross startup and shutdown. OnStartup hooks OS session
 * ending and three unhandled-exception sources, and keeps a single "features…" argument for later.
 * RunAppStart calls DoSetup before the base start, so the logger, session manager, Sentry, update
 * timer and sync service exist first. ApplicationInitialized then applies the kept argument as
 * developer mode. While running, main-window activations are throttled into manual sync requests.
 * OnExit undoes this: it clears subscriptions, disposes services, closes sessions synchronously,
 * unhooks the handlers and saves the download cache index.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Core;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.Plugin;
using MvvmCross.ViewModels;
using LannoDor.Client;
using LannoDor.Core;
using LannoDor.Core.Extensions;
using LannoDor.Core.Helpers;
using LannoDor.Core.Interfaces;
using LannoDor.Core.Models;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using LannoDor.Core.Utilities;
using LannoDor.Database;
using LannoDor.Logging;
using LannoDor.Settings;
using LannoDor.Core.DownloadCacheEx;
using LannoDor.Services;
using LoggerFactory = LannoDor.Logging.LoggerFactory;
using Microsoft.Win32;
using System.Xml.Serialization;
using Sentry;

namespace LannoDor
{
	public partial class App : MvxApplication
	{
        /// <summary>
        /// A burst of activations closer together than this produces one sync request, sent 500 ms
        /// after the last activation in the burst.
        /// </summary>
        private static TimeSpan DelayForActiveWindowNotification = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// Only assigned in DoSetup, so it stays null if the app exits before setup has run.
        /// </summary>
        private GlobalSyncService _globalSyncService;
		private ILogger _logger;

		private SessionManager _sessionManager;
		
		protected string DeveloperModeQuery { get; set; }

		/// <summary>
		/// Holds the update-check timer and the activation subscription from DoSetup, and releases
		/// both when OnExit clears it.
		/// </summary>
		private readonly System.Reactive.Disposables.CompositeDisposable _subscriptions = new System.Reactive.Disposables.CompositeDisposable();

		protected override void RegisterSetup()
		{
			this.RegisterSetupType<Setup>();

		}

		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);

			Microsoft.Win32.SystemEvents.SessionEnding += SystemEvents_SessionEnding;
			DispatcherUnhandledException += CurrentOnDispatcherUnhandledException;
			AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
			TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

			// For the argument "features:stack.developer=true", Substring(9) skips "features" plus
			// one separator character and keeps "stack.developer=true". Math.Min turns a bare
			// "features" into an empty string instead of throwing.
			if (e.Args.Length == 1 && e.Args[0].StartsWith("features", StringComparison.OrdinalIgnoreCase))
			{
				DeveloperModeQuery = e.Args[0].Substring(Math.Min(e.Args[0].Length, "features".Length + 1));
			}
		}

		private void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
		{
			Mvx.IoCProvider.Resolve<ILoggerFactory>().GetLogger<Setup>().Info("OS session is ending, killing app.");
			// Shutdown raises the normal exit path, so OnExit still closes sessions and saves the
			// cache index.
			Shutdown(0);
		}

		private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
		{
			e.Exception.LogException();
		}
		
		protected override void OnExit(ExitEventArgs e) 
		{ 
			base.OnExit(e);

            _subscriptions.Clear();

            // The null check covers an exit that happens before DoSetup assigned the service.
            _globalSyncService?.DisposeIfDisposable();

            Mvx.IoCProvider.Resolve<ICustomFormsService>().DisposeIfDisposable();

            // OnExit cannot await, so this blocks until active sessions are closed; the process
            // may end as soon as OnExit returns.
            AsyncHelpers.RunSync(() => Mvx.IoCProvider.Resolve<SessionService>().CloseActiveSessionsBeforeQuit());

            SystemEvents.SessionEnding -= SystemEvents_SessionEnding;
            DispatcherUnhandledException -= CurrentOnDispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomainOnUnhandledException;
            TaskScheduler.UnobservedTaskException -= TaskScheduler_UnobservedTaskException;

            // Runs last, after sessions are closed and the sync service is disposed.
            Mvx.IoCProvider.Resolve<ILannoDorFileDownloadCache>().SaveIndexIfNeeded();
        }
        
        private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            // if this is not an exception, we don't know what it is, and so it is a termination event (unless we listen for other exception types
            // and convert them to our Exception type.
            if (unhandledExceptionEventArgs.ExceptionObject is Exception e)
                e.LogException();

            // IsTerminating means the process ends after this handler returns, so the cache index
            // is written here or not at all.
            if (unhandledExceptionEventArgs.IsTerminating)
            {
                // Last ditch effort to save data to disk
                Mvx.IoCProvider.Resolve<ILannoDorFileDownloadCache>().SaveIndexIfNeeded();
            }
        }

		private void CurrentOnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs dispatcherUnhandledExceptionEventArgs)
        {
            // Marking the exception handled keeps the app running after any UI-thread exception;
            // it is only logged.
            dispatcherUnhandledExceptionEventArgs.Handled = true;

            try
            {
                dispatcherUnhandledExceptionEventArgs.Exception.LogException();
            }
			catch
			{
				// cant do anything when it is literally the handler
			}
        }

        private void DoSetup()
        {
			// Must run first, because the lookups below rely on the imported resources.
			LoadMvxAssemblyResources();

			var platformIntegrationService = Mvx.IoCProvider.Resolve<IPlatformDownloadService>();
            platformIntegrationService.CreateSession();

            var loggerFactory = Mvx.IoCProvider.Resolve<ILoggerFactory>();

            _logger = loggerFactory.GetLogger<App>();

            // The 'as' cast gives null unless the registered implementation is SessionManager, and
            // OnActivated and OnDeactivated use this field without a check.
            _sessionManager = Mvx.IoCProvider.Resolve<ISessionManager>() as SessionManager;

			SetupSentry();

			var updateManager = Mvx.IoCProvider.Resolve<UpdateManager>();
			// DisposeWith puts the timer in _subscriptions, so OnExit stops it.
			updateManager.StartUpdateCheckTimer().DisposeWith(_subscriptions);
            _globalSyncService = Mvx.IoCProvider.Resolve<GlobalSyncService>();
            PlatformIntegrations.ConnectivityWidget.Init();

			// Subscribing runs the add accessor at once, so Application.Current.MainWindow must
			// already exist when DoSetup runs. Activations are observed on the dispatcher,
			// throttled, and each quiet burst requests a manual sync; LogException logs any error
			// in the chain.
			Observable.FromEventPattern(h => Application.Current.MainWindow.Activated += h, h => Application.Current.MainWindow.Activated -= h, DispatcherScheduler.Current)
					  .Throttle(DelayForActiveWindowNotification)
					  .Do((_) => _globalSyncService?.RequestManualSync(true, true))
					  .LogException()
					  .Subscribe()
					  .DisposeWith(_subscriptions);
		}

        private void SetupSentry()
        {
			var appSettings = Mvx.IoCProvider.Resolve<AppSettings>();
			var deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfo>();

			SentrySdk.Init(options =>
			{
				options.Dsn = appSettings.SentryDNSWPF;

				// The current environment (production, staging, etc).
				options.Environment = appSettings.Environment.ToString();

				// A fraction of 20% of transactions collected for performance metrics:
				options.TracesSampleRate = 0.2;

				// To Find the currently running version we're running
				options.Distribution = deviceInfo.AppVersion;

                // Debug logging for sentry
                options.Debug = false;

                // Configure event filtering
                SentryEventFilter.ConfigureOptions(options);
            });
        }

        private void LoadMvxAssemblyResources()
		{
			// Probes MvxAssemblyImport0, MvxAssemblyImport1 and so on, looking each one up, and
			// stops at the first key that is missing. A gap in the numbering ends the scan early.
			int index = 0;
			do
			{
				var key = "MvxAssemblyImport" + index;
				if (TryFindResource(key) is null)
					return;

				index++;
			}
			while (true);
		}

		public override void ApplicationInitialized()
        {
            base.ApplicationInitialized();

            // Uses the value kept by OnStartup. It is null or empty when no "features" argument
            // was given.
            InitDeveloperMode(DeveloperModeQuery);
        }

        /// <summary>
        /// Occurs when the application becomes the foreground application
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
			_sessionManager.IsActivated = true;
        }

        /// <summary>
        /// Occurs when the application stops being the foreground application
        /// </summary>
        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
			_sessionManager.IsActivated = false;
        }

		protected override void RunAppStart(object hint = null)
        {
			// Setup must come before the base start so services and error reporting are ready
			// before the app starts.
			DoSetup();
			base.RunAppStart(hint);
		}

        private void InitDeveloperMode(string query)
        {
			if (string.IsNullOrEmpty(query))
			{
				return;
			}

            if (query.StartsWith("stack.developer", StringComparison.OrdinalIgnoreCase))
            {
				// Continuing the example, "stack.developer=true" is sliced from index 16 to give
				// "true". Text that does not parse as a bool is ignored, and nothing happens when
				// no IFeatureService is registered.
				if (bool.TryParse(query[Math.Min(query.Length, "stack.developer".Length + 1)..], out var developerModeEnabled))
				{
					if (Mvx.IoCProvider.TryResolve<IFeatureService>(out var svc))
					{
						svc.SetDeveloperMode(developerModeEnabled);
					}
				}
            }
		}
	}
}
