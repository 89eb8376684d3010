/*
 * Hosts a WebView2 browser in a window bound to an EmbeddedWebBrowserViewModel. When the
 * DataContext is set, it copies the view model's cache id and start URL and weakly watches
 * StartUrl for changes. Every CacheId or Url assignment calls TrySetupWebBrowser, which waits
 * until both are set, then on the main thread builds the browser once and navigates it to Url. The
 * browser keeps its user data in the cache data path and allows OS single sign-on. A page message
 * containing "syncFromServer" makes MainWindow sync the next time it is activated.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using MvvmCross.Base;
using MvvmCross.Core;
using MvvmCross.Platforms.Wpf;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.Presenters.Attributes;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using Newtonsoft.Json;
using LannoDor.Client;
using LannoDor.Core;
using LannoDor.Core.Extensions;
using LannoDor.Core.Interfaces;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.ViewModels;
using LannoDor.Services;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Point = System.Windows.Point;

namespace LannoDor
{
    public class EmbeddedWebBrowserView : MvxWindow<EmbeddedWebBrowserViewModel>
    {
        /// <summary>
        /// Assigning a new subscription disposes the previous one, so only the current view model's
        /// StartUrl is watched.
        /// </summary>
        private readonly SerialDisposable _vmPropertyChangedSubscription = new SerialDisposable();
        private Guid? _cacheId = null;
        private string _url = null;
        private IMvxMainThreadAsyncDispatcher _dispatcher = null;
        private IStorageLocationService _storageLocationService = null;

        public Guid? CacheId
        {
            get { return _cacheId; }
            set
            {
                // Once CacheId holds a value, any further assignment throws, even of the same
                // value. So a second DataContext that sets CacheId again on this window throws.
                if (_cacheId != null)
                {
                    throw new Exception($"We cannot change the CacheId once it has been initialized, create a new window");
                }

                _cacheId = value;
                TrySetupWebBrowser().FireAndForget();
            }
        }

        public string Url
        {
            get { return _url; }
            set
            {
                _url = value;
                // Every later Url change navigates the existing browser again.
                TrySetupWebBrowser().FireAndForget();
            }
        }

        private IMvxMainThreadAsyncDispatcher Dispatcher
        {
            get { return _dispatcher ?? (_dispatcher = Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>()); }
        }

        private IStorageLocationService StorageLocationService
        {
            get { return _storageLocationService ?? (_storageLocationService = Mvx.IoCProvider.Resolve<IStorageLocationService>()); }
        }

        public EmbeddedWebBrowserView()
        {
            Content = new Grid();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                _vmPropertyChangedSubscription.Disposable = null;
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property.Name == DataContextProperty.Name && ViewModel != null)
            {
                Title = ViewModel.Localize("tooltip_admin_web_portal");
                CacheId = ViewModel.CacheId;
                Url = ViewModel.StartUrl;

                // A weak subscription lets the window be collected even though the view model
                // stays alive.
                _vmPropertyChangedSubscription.Disposable = ViewModel.WeakSubscribe(nameof(EmbeddedWebBrowserViewModel.StartUrl), OnUrlChanged);
            }
        }

        private void OnUrlChanged(object sender, PropertyChangedEventArgs e)
        {
            Url = ViewModel.StartUrl;
        }

        private async Task TrySetupWebBrowser()
        {
            // Both values are needed, and the order in which they are set does not matter;
            // whichever setter runs second starts the browser.
            if (CacheId.HasValue && !string.IsNullOrEmpty(Url))
            {
                await Dispatcher.ExecuteOnMainThreadAsync(async () =>
                {
                    await InitializeWebBrowser();

                    _browser?.CoreWebView2.Navigate(Url);
                });
            }
        }

        private WebView2 _browser = null;
        private async Task InitializeWebBrowser()
        {
            // Only the first call builds the browser; later calls fall through to navigation only.
            if (_browser != null)
            {
                return;
            }

            var options = new CoreWebView2EnvironmentOptions
            {
                AllowSingleSignOnUsingOSPrimaryAccount = true
            };
            // A null browser folder selects the installed WebView2 runtime, and the cache data
            // path becomes the user data folder, where cookies and cache persist.
            CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync(
                null,
                StorageLocationService.GetCacheDataPath(),
                options
            );

            _browser = new WebView2();
            // The user agent can only be set once the core has finished initializing, so it is
            // applied in this event.
            _browser.CoreWebView2InitializationCompleted += ((sender, args) =>
            {
                (sender as WebView2).CoreWebView2.Settings.UserAgent = "STACK Embedded Browser";
            });
            _browser.WebMessageReceived += ((sender, args) =>
            {
                // This is a case-insensitive substring test on the raw JSON, so any message
                // containing that text triggers it.
                if (args.WebMessageAsJson.Contains("syncFromServer", StringComparison.OrdinalIgnoreCase))
                {
                    // The cast expects the main window to be a MainWindow. The sync itself is
                    // deferred until MainWindow is next activated.
                    Dispatcher.ExecuteOnMainThreadAsync(() =>
                    {
                        (Application.Current.MainWindow as MainWindow).ForceSyncOnNextActivation();
                    });
                }
            });

            // Replaces the placeholder Grid from the constructor before initialization is awaited.
            Content = _browser;

            await _browser.EnsureCoreWebView2Async(environment);
        }
    }
}
