/*
 * Shows an image in an attached Image or IImageControl. The image comes from a file download cache
 * or a local path, and falls back to a default, direct or error image. Changes to ImageUrl,
 * DefaultImageUrl or the cancellation token lead to FetchImageInCacheOrDownload, which either
 * passes a local path straight to FileDownloaded or asks the cache for one. FileDownloaded waits
 * for the file, decodes it under a process-wide throttle and sets it on the control through the
 * Dispatcher. Every request bumps _loadVersion, and a result is shown only if no newer request has
 * begun since. The _isFromImageUrl flag lets an ImageUrl load win over the default image and
 * blocks repeat loads until the URL changes or is cleared.
 */
using MvvmCross;
using LannoDor.Client;
using LannoDor.Controls;
using LannoDor.Core.DownloadCacheEx;
using LannoDor.Core.Extensions;
using LannoDor.Core.Services;
using LannoDor.Extensions;
using LannoDor.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace LannoDor.Behaviors
{
    public class MvxImageCacheBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty ImageUrlProperty = DependencyProperty.Register(
            "ImageUrl",
            typeof(string),
            typeof(MvxImageCacheBehavior),
            new PropertyMetadata(null, ImageUrlChanged));

        public string ImageUrl
        {
            get => (string)GetValue(ImageUrlProperty);
            set => SetValue(ImageUrlProperty, value);
        }

        public static readonly DependencyProperty DefaultImageUrlProperty = DependencyProperty.Register(
            "DefaultImageUrl",
            typeof(string),
            typeof(MvxImageCacheBehavior),
            new PropertyMetadata(null, DefaultImageUrlChanged));

        public string DefaultImageUrl
        {
            get => (string)GetValue(DefaultImageUrlProperty);
            set => SetValue(DefaultImageUrlProperty, value);
        }

        public static readonly DependencyProperty ErrorImageUrlProperty = DependencyProperty.Register(
           "ErrorImageUrl",
           typeof(ImageSource),
           typeof(MvxImageCacheBehavior),
           new PropertyMetadata(null));

        public ImageSource ErrorImageUrl
        {
            get => (ImageSource)GetValue(ErrorImageUrlProperty);
            set => SetValue(ErrorImageUrlProperty, value);
        }

        /// <summary>
        /// Passed to the bitmap conversion as its refresh flag for cache and local-path loads; the
        /// direct-URL fallback in LoadImageFromDirectUrl does not use it.
        /// </summary>
        public static readonly DependencyProperty AlwaysRefreshImageCacheProperty = DependencyProperty.Register(
            "AlwaysRefreshImageCache",
            typeof(bool),
            typeof(MvxImageCacheBehavior),
            new PropertyMetadata(false));

        public bool AlwaysRefreshImageCache
        {
            // Casting through bool? and comparing with true gives false, not an exception, when
            // the stored value is null.
            get => (bool?)GetValue(AlwaysRefreshImageCacheProperty) == true;
            set => SetValue(AlwaysRefreshImageCacheProperty, value);
        }

        /// <summary>
        /// Null leaves the decode size to the conversion; only cache and local-path loads pass it
        /// on, not the direct-URL fallback.
        /// </summary>
        public static readonly DependencyProperty DecodePixelWidthProperty = DependencyProperty.Register(
            "DecodePixelWidth",
            typeof(int?),
            typeof(MvxImageCacheBehavior),
            new PropertyMetadata(null));

        public int? DecodePixelWidth
        {
            get => (int?)GetValue(DecodePixelWidthProperty);
            set => SetValue(DecodePixelWidthProperty, value);
        }

        public static readonly DependencyProperty DecodePixelHeightProperty = DependencyProperty.Register(
            "DecodePixelHeight",
            typeof(int?),
            typeof(MvxImageCacheBehavior),
            new PropertyMetadata(null));

        public int? DecodePixelHeight
        {
            get => (int?)GetValue(DecodePixelHeightProperty);
            set => SetValue(DecodePixelHeightProperty, value);
        }

        /// <summary>
        /// When true, nothing loads from ImageUrl until DownloadCancellationToken has a value;
        /// setting the token then starts the load.
        /// </summary>
        public static readonly DependencyProperty UseDownloadCancellationProperty = DependencyProperty.Register(
            "UseDownloadCancellation",
            typeof(bool),
            typeof(MvxImageCacheBehavior),
            new PropertyMetadata(false));

        public bool UseDownloadCancellation
        {
            get => (bool?)GetValue(UseDownloadCancellationProperty) == true;
            set => SetValue(UseDownloadCancellationProperty, value);
        }

        public static readonly DependencyProperty DownloadCancellationTokenProperty = DependencyProperty.Register(
            "DownloadCancellationToken",
            typeof(CancellationToken?),
            typeof(MvxImageCacheBehavior),
            new PropertyMetadata(null, DownloadCancellationTokenChanged));

        public CancellationToken? DownloadCancellationToken
        {
            get => (CancellationToken?)GetValue(DownloadCancellationTokenProperty);
            set => SetValue(DownloadCancellationTokenProperty, value);
        }

        /// <summary>
        /// Optional step applied to each decoded bitmap before it is shown; on the direct-URL path
        /// it receives a bitmap that has finished downloading and been frozen.
        /// </summary>
        public Func<System.Windows.Media.Imaging.BitmapSource, System.Windows.Media.Imaging.BitmapSource> OverrideImageSource { get; set; }

        /// <summary>
        /// Resolved from the MvvmCross container when the behavior is constructed, so these
        /// services must be registered before any XAML creates it.
        /// </summary>
        private readonly ILannoDorFileDownloadCache _cache = Mvx.IoCProvider.Resolve<ILannoDorFileDownloadCache>();
        private readonly ILogger _logger = Mvx.IoCProvider.Resolve<ILoggerFactory>().GetLogger<MvxImageCacheBehavior>();
        private readonly IConnectivityService _connectivityService = Mvx.IoCProvider.Resolve<IConnectivityService>();

        /// <summary>
        /// Shared by every instance, so at most ProcessorCount decodes in LoadImageSource run at
        /// once (eight on an eight-core machine) and the rest wait asynchronously.
        /// </summary>
        private static SemaphoreSlim _loadingLock = new SemaphoreSlim(Environment.ProcessorCount, Environment.ProcessorCount);

        /// <summary>
        /// True once a load from ImageUrl has started; while set, default-image loads are skipped
        /// and LoadImage does nothing; cleared when the URL changes, is removed or turns out blank.
        /// </summary>
        private bool _isFromImageUrl;

        /// <summary>
        /// Counts requests; only a load of the latest request may set the image.
        /// </summary>
        private int _loadVersion;

        #region PropertyChanges

        private static void ImageUrlChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (!(sender is MvxImageCacheBehavior behavior))
            {
                return;
            }

            // Only a change away from an existing URL is inspected; the first assignment, whose
            // old value is null, goes straight to LoadImage.
            if (args.OldValue is string oldUrl)
            {
                // Removing the URL blanks the control and resets the flag instead of falling back
                // to the default image.
                if (!(args.NewValue is string newUrl))
                {
                    behavior.ClearImage().FireAndForget();
                    return;
                }

                // Comparison ignores case, so a change from a.png to A.PNG keeps the flag set and
                // LoadImage then returns without reloading.
                if (!oldUrl.Equals(newUrl, StringComparison.OrdinalIgnoreCase))
                {
                    behavior._isFromImageUrl = false;
                }
            }

            behavior.LoadImage();
        }

        private static void DefaultImageUrlChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // A default image never replaces one coming from ImageUrl, and nothing loads before a
            // control is attached.
            if (!(sender is MvxImageCacheBehavior behavior) || behavior.AssociatedObject == null || behavior._isFromImageUrl)
            {
                return;
            }

            // Passing true makes a blank new default show ErrorImageUrl instead of looping back to
            // DefaultImageUrl.
            behavior.FetchImageInCacheOrDownload(CancellationToken.None, args.NewValue as string, true);
        }

        private static void DownloadCancellationTokenChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // A change to null is ignored; a real token can release a load that IsReadyToLoadImage
            // held back.
            if (!(sender is MvxImageCacheBehavior behavior) || !(args.NewValue is CancellationToken ct))
            {
                return;
            }

            behavior.LoadImage();
        }

        #endregion

        protected override void OnAttached()
        {
            base.OnAttached();

            // If ImageUrl already started a load before attachment, the default is not fetched
            // over it.
            if (_isFromImageUrl || string.IsNullOrEmpty(DefaultImageUrl))
            {
                return;
            }

            FetchImageInCacheOrDownload(CancellationToken.None, DefaultImageUrl, true);
        }

        protected override void OnDetaching()
        {
            // Removes the image from the control so it does not keep showing it after the behavior
            // is gone.
            SetImageSource(null);

            base.OnDetaching();
        }

        /// <summary>
        /// Only these two control kinds are supported; any other AssociatedObject is left
        /// unchanged.
        /// </summary>
        private void SetImageSource(ImageSource source)
        {
            if (AssociatedObject is Image image)
            {
                image.Source = source;
            }
            else if (AssociatedObject is IImageControl imageControl)
            {
                imageControl.Source = source;
            }
        }

        private void FetchImageInCacheOrDownload(CancellationToken ct, string url, bool errorNullImage = false)
        {
            // Every call, including blank and local ones, starts a new version, which makes any
            // earlier load still in flight stale.
            var version = Interlocked.Increment(ref _loadVersion);

            if (string.IsNullOrWhiteSpace(url))
            {
                _isFromImageUrl = false;
                // This flag ends the recursion: the default fetch below passes true, so a blank
                // default shows the error image rather than recursing again.
                if (errorNullImage)
                {
                    SetImageSource(ErrorImageUrl);
                }
                else
                {
                    FetchImageInCacheOrDownload(CancellationToken.None, DefaultImageUrl, true);
                }

                return;
            }

            // Any URL without an http or https prefix is treated as a local file path and skips
            // the cache.
            if (!url.StartsWith("http://") && !url.StartsWith("https://"))
            {
                FileDownloaded(url, version).FireAndForget();
                return;
            }

            // The cache reports the local path through a callback; failures are only logged, and
            // the current image stays.
            _cache.RequestLocalFilePath(ct, url, localUrl =>
            {
                // A newer request has started since this one, so its path is dropped.
                if (version != Volatile.Read(ref _loadVersion))
                {
                    return;
                }

                FileDownloaded(localUrl, version).FireAndForget();

            }, ex => ex.LogException());
        }

        private async Task FileDownloaded(string url, int version)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(url))
                {
                    return;
                }

				// the cache may hand back a path before the file exists (e.g. when offline),
				// so check a few times, waiting a little longer each time
				const int delayTimeSeconds = 2;
				var counter = 0;
				// With delayTimeSeconds at 2, up to four waits of 2, 4, 6 and 8 seconds run, so a
				// missing file gets about 20 seconds before the fallback below.
				while (!url.FileExists() && counter < (delayTimeSeconds*2))
                {
					counter++;
					await Task.Delay(TimeSpan.FromSeconds(counter * delayTimeSeconds));
                }

                if (!url.FileExists())
                {
                    // Dependency properties are read through the Dispatcher because after the
                    // awaits this code may not be on the UI thread.
                    var imageUrl = await Dispatcher.InvokeAsync(() => ImageUrl);
                    var errorUrl = await Dispatcher.InvokeAsync(() => ErrorImageUrl);
                    // Online with an ImageUrl, that URL is loaded directly, bypassing the cache;
                    // offline with an error image, the error image is shown; otherwise the control
                    // keeps what it showed.
                    if (_connectivityService.IsConnected && imageUrl != null)
                    {
                        _logger.Warn($"{url} not found, attempting to use {imageUrl} instead.");
                        await LoadImageFromDirectUrl(imageUrl).Safe($"Exception occurred during attempt to read from ImageURL: {imageUrl}");
                    }
                    else if (!_connectivityService.IsConnected && errorUrl != null)
                    {
                        _logger.Warn($"{url} not found and we are not connected, attempting to use {errorUrl} instead.");
                        await Dispatcher.InvokeAsync(() =>
						{
							SetImageSource(errorUrl);
						}).Task.Safe();
                    }
					return;
                }

                var alwaysRefreshCache = false;
                int? decodePixelWidth = null;
                int? decodePixelHeight = null;
                // Decode settings are copied into locals on the UI thread so LoadImageSource can
                // use them without touching dependency properties.
                await Dispatcher.InvokeAsync(() =>
				{
					alwaysRefreshCache = AlwaysRefreshImageCache;
					decodePixelWidth = DecodePixelWidth;
					decodePixelHeight = DecodePixelHeight;
				});
                var image = await LoadImageSource(url, alwaysRefreshCache, decodePixelWidth, decodePixelHeight);
                await Dispatcher.InvokeAsync(() =>
				{
					// Checked again after decoding, since a newer request may have begun while
					// this one waited for the throttle or the decode.
					if (version == _loadVersion)
					{
						SetImageSource(image);
					}
				});
            }
            catch (Exception e)
            {
                // Any failure here, including from the fallback paths, is logged with both URLs
                // and ends in the error image when one is set.
                var imageUrl = await Dispatcher.InvokeAsync(() => ImageUrl);
                e.LogException($"There was an error with the following url: {imageUrl}. Unable to read from {url}");

                Dispatcher.Invoke(() =>
                {
                    // Guarded on its own so an error while setting the error image is logged
                    // instead of escaping the fire-and-forget task.
                    try
                    {
                        if (ErrorImageUrl != null)
                        {
                            SetImageSource(ErrorImageUrl);
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.LogException("Error while setting ImageUrl");
                    }
                });
            }
        }

        private async Task<System.Windows.Media.Imaging.BitmapSource> LoadImageSource(string url, bool alwaysRefreshCache, int? decodePixelWidth, int? decodePixelHeight)
        {
            try
            {
                // The finally block releases the slot on every exit, including when the conversion
                // or OverrideImageSource throws.
                await _loadingLock.WaitAsync();

                var source = new Uri(url).ToBitmapSource(alwaysRefreshCache, decodePixelWidth, decodePixelHeight);
                if (OverrideImageSource != null)
                {
                    source = OverrideImageSource.Invoke(source);
                }

                return source;
            }
            finally
            {
                _loadingLock.Release();
            }
        }

        private async Task LoadImageFromDirectUrl(string imageUrl)
        {
            // Without an override, the bitmap is created on the UI thread and shown at once; with
            // one, GetOverrideImageFromDirectUrl first waits for the download.
            var bitmap = OverrideImageSource != null
                ? await GetOverrideImageFromDirectUrl(imageUrl)
                : await Dispatcher.InvokeAsync(() => new Uri(imageUrl).ToBitmapSource());

            await Dispatcher.InvokeAsync(() =>
			{
					SetImageSource(bitmap);
			});
        }

        private async Task<System.Windows.Media.Imaging.BitmapSource> GetOverrideImageFromDirectUrl(string imageUrl)
        {
            var bitmap = await Dispatcher.InvokeAsync(() => new Uri(imageUrl).ToBitmapSource());

            // Polls every 100 ms until the download completes; freezing then makes the bitmap
            // immutable so the override can read it from any thread.
            while (await Dispatcher.InvokeAsync(() => bitmap.IsDownloading))
            {
                await Task.Delay(100);
            }

            await Dispatcher.InvokeAsync(() => bitmap.Freeze());

            return OverrideImageSource.Invoke(bitmap);
        }        

        private void LoadImage()
        {
            if (!IsReadyToLoadImage())
            {
                return;
            }

            // Without a bound token the load cannot be cancelled.
            var ct = DownloadCancellationToken ?? CancellationToken.None;

            // Set before fetching, so a DefaultImageUrl change or an attach during the download
            // will not overwrite the result.
            _isFromImageUrl = true;
            FetchImageInCacheOrDownload(ct, ImageUrl);
        }

        private bool IsReadyToLoadImage()
        {
            if (_isFromImageUrl)
            {
                return false;
            }

            if (UseDownloadCancellation)
            {
                // With cancellation required, the load waits for a token;
                // DownloadCancellationTokenChanged calls LoadImage again when one arrives.
                return DownloadCancellationToken != null;
            }

            return true;
        }

		private async Task ClearImage()
		{
			// Resetting the flag lets a later URL or default image load again.
			_isFromImageUrl = false;
            await Dispatcher.InvokeAsync(() =>
			{
					SetImageSource(null);
			});
		}
	}
}
