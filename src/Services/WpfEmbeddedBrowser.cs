using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using IdentityModel.OidcClient.Browser;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace LannoDor.Services
{
    /// <summary>
    /// Runs the OIDC sign-in in an EmbeddedWebBrowserView window and finishes when the browser
    /// requests EndUrl; that request is answered locally and never reaches the network.
    /// </summary>
    public class WpfEmbeddedBrowser : IBrowser
    {
        // OidcClient may call from a pool thread; the window must live on the UI thread.
        public Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default) =>
            Application.Current.Dispatcher.InvokeAsync(() => ShowAsync(options, cancellationToken)).Task.Unwrap();

        private static async Task<BrowserResult> ShowAsync(BrowserOptions options, CancellationToken cancellationToken)
        {
            var result = new TaskCompletionSource<BrowserResult>();
            var cancelled = new BrowserResult { ResultType = BrowserResultType.UserCancel };
            var window = new EmbeddedWebBrowserView { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            var isClosed = false;
            window.Closed += (_, _) =>
            {
                isClosed = true;
                result.TrySetResult(cancelled);
            };

            // The view puts its WebView2 into Content when it creates the browser, before navigating.
            var contentDescriptor = DependencyPropertyDescriptor.FromProperty(ContentControl.ContentProperty, typeof(Window));
            EventHandler onContentChanged = (_, _) =>
            {
                if (window.Content is WebView2 webView)
                    webView.CoreWebView2InitializationCompleted += (_, args) => CatchEndUrl(webView.CoreWebView2, args, options.EndUrl, result);
            };
            contentDescriptor.AddValueChanged(window, onContentChanged);

            using (cancellationToken.Register(() => result.TrySetResult(cancelled)))
            {
                window.CacheId = Guid.NewGuid();
                window.Url = options.StartUrl;
                window.Show();
                var browserResult = await result.Task;

                contentDescriptor.RemoveValueChanged(window, onContentChanged);
                if (!isClosed)
                    window.Close();
                return browserResult;
            }
        }

        private static void CatchEndUrl(CoreWebView2 browser, CoreWebView2InitializationCompletedEventArgs args, string endUrl,
            TaskCompletionSource<BrowserResult> result)
        {
            if (!args.IsSuccess)
            {
                result.TrySetResult(new BrowserResult { ResultType = BrowserResultType.UnknownError, Error = args.InitializationException.Message });
                return;
            }

            browser.AddWebResourceRequestedFilter(endUrl + "*", CoreWebView2WebResourceContext.Document);
            browser.WebResourceRequested += (_, e) =>
            {
                // Form-post mode carries the response in the posted body, redirect mode in the URL.
                var response = e.Request.Content is { } body ? new StreamReader(body).ReadToEnd() : e.Request.Uri;
                e.Response = browser.Environment.CreateWebResourceResponse(null, 200, "OK", "");
                result.TrySetResult(new BrowserResult { ResultType = BrowserResultType.Success, Response = response });
            };
        }
    }
}
