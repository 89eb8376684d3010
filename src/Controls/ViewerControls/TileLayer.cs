/*
 * Shows a document page as a background image with a grid of tile images laid over it, and
 * downloads, recolours and places those tiles. Dependency-property callbacks start the work: a new
 * BackgroundImage URL is resolved through the download cache and decoded, while Tiles or HasTiles
 * changes run UpdateTileCollection, which downloads every tile and then asks LayoutTilesIfNeeded
 * to draw them. Layout snapshots the properties on the UI thread and decodes tiles on worker
 * tasks, then adds them to the CanvasWrapper. Shared state includes _invalidateTiles (set whenever
 * a redraw is wanted and cleared only when a layout really starts), _displayedTiles (the tiles
 * already drawn) and _loadedSubject (whether the layer has finished loading). The template must be
 * applied and the control loaded before tiles can be drawn.
 */
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.IO;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LannoDor.Client;
using LannoDor.Core.Extensions;
using LannoDor.Core.Services;
using LannoDor.Entities;
using LannoDor.Extensions;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using Image = System.Windows.Controls.Image;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.DownloadCacheEx;
using LannoDor.PlatformIntegrations;
using LannoDor.Core.ViewModels.Browse;
using LannoDor.Core.ViewModels.Browse.Tiles;
using Rectangle = System.Windows.Shapes.Rectangle;
using LannoDor.Logging;

namespace LannoDor.Controls.ViewerControls;

/// <summary>
/// Templated control: the template must supply a Grid root and may supply a CanvasWrapper for tiles
/// and an Image for the page background.
/// </summary>
[TemplatePart(Name = RootPart, Type = typeof(Grid))]
[TemplatePart(Name = CanvasPart, Type = typeof(CanvasWrapper))]
[TemplatePart(Name = BackgroundImagePart, Type = typeof(Image))]
public class TileLayer : Control
{
    private readonly ILogger _logger;
    
    #region Resources
    /// <summary>
    /// These names must match the x:Name values used in the control template, because
    /// OnApplyTemplate looks the parts up by these strings.
    /// </summary>
    private const string RootPart           = "PART_RootLayer";
    private const string CanvasPart         = "PART_TilesLayer";
    private const string BackgroundImagePart = "PART_BackgroundImage";
    #endregion

    #region DependencyProperties

    /// <summary>
    /// Overriding the default style key makes WPF look up the theme style, and with it the
    /// template, that is keyed to TileLayer rather than to Control.
    /// </summary>
    static TileLayer()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(TileLayer), new FrameworkPropertyMetadata(typeof(TileLayer)));
    }

    /// <summary>
    /// Setting a new URL reloads the background image right away; null or whitespace removes the
    /// current image.
    /// </summary>
    public static readonly DependencyProperty BackgroundImageProperty =
        DependencyProperty.Register(nameof(BackgroundImage), typeof(string), typeof(TileLayer),
            new PropertyMetadata(null, (o, args) => (o as TileLayer)?.OnBackgroundImageChanged(args.NewValue as string)));
    public string BackgroundImage
    {
        get => (string)GetValue(BackgroundImageProperty);
        set => SetValue(BackgroundImageProperty, value);
    }

    public TransformGroup? Transformations { get; set; }

    public static readonly DependencyProperty ScaleProperty =
        DependencyProperty.Register(nameof(Scale), typeof(double), typeof(TileLayer),
            new PropertyMetadata(0.0));
    public double Scale
    {
        get => (double)GetValue(ScaleProperty);
        set => SetValue(ScaleProperty, value);
    }

    /// <summary>
    /// Replacing the collection reloads the tiles only while HasTiles is true; otherwise the
    /// HasTiles callback reloads them when it turns true.
    /// </summary>
    public static readonly DependencyProperty TilesProperty =
        DependencyProperty.Register(nameof(Tiles), typeof(TileCollection),typeof(TileLayer),
            new PropertyMetadata(null, TilesChanged));
    public TileCollection Tiles
    {
        get => (TileCollection)GetValue(TilesProperty);
        set => SetValue(TilesProperty, value);
    }

    private static void TilesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
        var tileCollection = args.NewValue as TileCollection;

        if (sender is not TileLayer tileLayer)
        {
            return;
        }

        if (tileLayer.HasTiles)
        {
            tileLayer.UpdateTileCollection(tileCollection);
        }
    }

    public static readonly DependencyProperty ShowTilesViewProperty =
        DependencyProperty.Register(nameof(ShowTilesView), typeof(bool), typeof(TileLayer),
            new PropertyMetadata(true));
    public bool ShowTilesView
    {
        get => (bool)GetValue(ShowTilesViewProperty);
        set => SetValue(ShowTilesViewProperty, value);
    }

    /// <summary>
    /// Switches between the background image and the tile canvas only in transparency mode; in
    /// other modes both stay visible, with the tiles drawn over the image.
    /// </summary>
    private void ShowOrHideThumbnail(bool showThumbnail)
    {
        if (_backgroundImage is null)
        {
            return;
        }

        if (!UseTransparency)
        {
            return;
        }

        if (showThumbnail)
        {
            _backgroundImage.Visibility = Visibility.Visible;
            _tileContainer.ExecuteOnDispatcher(canvas => canvas.Visibility = Visibility.Collapsed);
        }
        else
        {
            _tileContainer.ExecuteOnDispatcher(canvas => canvas.Visibility = Visibility.Visible);
            _backgroundImage.Visibility = Visibility.Collapsed;
        }
    }

    /// <summary>
    /// The callback runs only when the value changes, so OnApplyTemplate calls ShowOrHideThumbnail
    /// once itself to apply the initial value.
    /// </summary>
    public static readonly DependencyProperty ShowThumbnailViewProperty =
        DependencyProperty.Register(nameof(ShowThumbnailView), typeof(bool), typeof(TileLayer),
            new PropertyMetadata(true, (o,args) => (o as TileLayer)?.ShowOrHideThumbnail((bool)args.NewValue)));
    public bool ShowThumbnailView
    {
        get => (bool)GetValue(ShowThumbnailViewProperty);
        set => SetValue(ShowThumbnailViewProperty, value);
    }

    /// <summary>
    /// When this turns true and Tiles is already set, the tiles are loaded; turning it false leaves
    /// the tiles already drawn in place.
    /// </summary>
    public static readonly DependencyProperty HasTilesProperty =
        DependencyProperty.Register(nameof(HasTiles), typeof(bool), typeof(TileLayer),
            new FrameworkPropertyMetadata(false, (o, args) =>
            {
                var tileLayer = (TileLayer)o;

                var tileCollection = tileLayer.Tiles;

                if ((bool)args.NewValue && tileCollection is not null)
                {
                    tileLayer.UpdateTileCollection(tileCollection);
                }
            }));
    public bool HasTiles
    {
        get => (bool)GetValue(HasTilesProperty);
        set => SetValue(HasTilesProperty, value);
    }

    /// <summary>
    /// Read when pixels are processed: white pixels become fully transparent, and darker pixels get
    /// an alpha based on how dark they are.
    /// </summary>
    public static readonly DependencyProperty UseTransparencyProperty =
        DependencyProperty.Register(nameof(UseTransparency), typeof(bool), typeof(TileLayer),
            new PropertyMetadata(false));
    public bool UseTransparency
    {
        get => (bool)GetValue(UseTransparencyProperty);
        set => SetValue(UseTransparencyProperty, value);
    }

    public static readonly DependencyProperty UseCustomColorProperty =
        DependencyProperty.Register(nameof(UseCustomColor), typeof(bool), typeof(TileLayer),
            new PropertyMetadata(false));
    public bool UseCustomColor
    {
        get => (bool)GetValue(UseCustomColorProperty);
        set => SetValue(UseCustomColorProperty, value);
    }
  
    /// <summary>
    /// A change rebuilds the background image with the new colour and refills every Rectangle
    /// already on the canvas. The brush is frozen so it can be shared without being tied to one
    /// thread.
    /// </summary>
    public static readonly DependencyProperty CustomColorProperty =
        DependencyProperty.Register(nameof(CustomColor), typeof(Color), typeof(TileLayer),
            new PropertyMetadata(default(Color), (o,e) =>
            {
                var tileLayer = (TileLayer)o;
                tileLayer.OnBackgroundImageChanged(tileLayer.BackgroundImage);
                var color = (Color)e.NewValue;
                var brush = new SolidColorBrush(color);
                brush.Freeze();
                tileLayer._tileContainer?.UpdateAllElementsOfType<Rectangle>(tile => tile.Fill = brush);
            }));
    public Color CustomColor
    {
        get => (Color)GetValue(CustomColorProperty);
        set => SetValue(CustomColorProperty, value);
    }
    /// <summary>
    /// When true, tile and background paths are used as local paths, tiles are read from the
    /// document archive, and nothing is downloaded.
    /// </summary>
    public static readonly DependencyProperty IsDocumentOfflineProperty =
        DependencyProperty.Register(nameof(IsDocumentOffline), typeof(bool), typeof(TileLayer),
            new PropertyMetadata(false));
    public bool IsDocumentOffline
    {
        get => (bool)GetValue(IsDocumentOfflineProperty);
        set => SetValue(IsDocumentOfflineProperty, value);
    }

    /// <summary>
    /// BehaviorSubject replays the latest id, so UpdateTileCollection can wait for a non-empty id
    /// even if it subscribes after the id was set.
    /// </summary>
    private readonly ISubject<Guid> _documentIdSubject = new BehaviorSubject<Guid>(Guid.Empty);

    public static readonly DependencyProperty DocumentIdProperty =
        DependencyProperty.Register(nameof(DocumentId), typeof(Guid), typeof(TileLayer),
            new PropertyMetadata(default(Guid), (o, args) =>
            {
                // The id is published before the background retry, so waiting tile downloads and
                // the image load both see the new document.
                var id = (args.NewValue as Guid?) ?? Guid.Empty;
                (o as TileLayer)?._documentIdSubject.OnNext(id);
                (o as TileLayer)?.SetBackgroundImageIfNeeded();
            }));
    public Guid DocumentId
    {
        get => (GetValue(DocumentIdProperty) as Guid?) ?? Guid.Empty;
        set => SetValue(DocumentIdProperty, value);
    }

    public static readonly DependencyProperty ProjectIdProperty =
        DependencyProperty.Register(nameof(ProjectId), typeof(Guid), typeof(TileLayer),
            new PropertyMetadata(default(Guid)));
    public Guid ProjectId
    {
        get => (Guid)GetValue(ProjectIdProperty);
        set => SetValue(ProjectIdProperty, value);
    }

    private bool _isDragging;

    /// <summary>
    /// Any change, starting or ending a drag, marks the tiles as invalid so that the next
    /// LayoutTilesIfNeeded after the gesture redraws them.
    /// </summary>
    public bool IsDragging
    {
        get => _isDragging;
        set
        {
            _isDragging = value;
            _invalidateTiles = true;
        }
    }

    private bool _isScalingWithMouse;
    public bool IsScalingWithMouse
    {
        get => _isScalingWithMouse;
        set
        {
            _isScalingWithMouse = value;
            _invalidateTiles = true;
        }
    }

    /// <summary>
    /// While this is true, LayoutTilesIfNeeded does nothing and the worker UpdateTile skips tiles.
    /// </summary>
    public bool IsManipulating => IsDragging || IsScalingWithMouse;

    #endregion
    private readonly IPlatformDownloadService _platformDownloadService;
    private readonly ILannoDorFileDownloadCache _downloadCacheService;
    /// <summary>
    /// Every tile decode during layout is started on this scheduler rather than the default thread
    /// pool scheduler.
    /// </summary>
    private readonly LimitedConcurrencyLevelTaskScheduler _tilesScheduler;
    private readonly double _tileSize; //In pixels
    /// <summary>
    /// Assigning a new disposable disposes the previous one, so starting a new tile download
    /// cancels the token of the download run in progress.
    /// </summary>
    private readonly SerialDisposable _tileUpdaterSubscription = new();
    /// <summary>
    /// Starts false; set false by InvalidateTiles and true when a layout run ends, or when the
    /// background is shown and there are no tiles.
    /// </summary>
    private readonly ISubject<bool> _loadedSubject = new BehaviorSubject<bool>(false);
    /// <summary>
    /// Holds the canvas while the control is loaded and null after it is unloaded;
    /// EnsureIsCanvasReady waits on it.
    /// </summary>
    private readonly ISubject<CanvasWrapper?> _tileContainerSubject = new BehaviorSubject<CanvasWrapper?>(default);
    /// <summary>
    /// Same swap-to-cancel pattern as _tileUpdaterSubscription, but for layout runs.
    /// </summary>
    private readonly SerialDisposable _tilesCancellation = new();
    private readonly DocumentDownloadService _documentDownloadService =
        MvvmCross.Mvx.IoCProvider.Resolve<DocumentDownloadService>();
    /// <summary>
    /// Tiles already drawn in the current layout. ClearDisplayedTiles swaps in a new bag rather
    /// than emptying this one, so workers still holding the old bag cannot mark tiles in the new
    /// one.
    /// </summary>
    private ConcurrentBag<TileDefinition> _displayedTiles = new();
    private readonly IDeviceInfo _deviceInfo = MvvmCross.Mvx.IoCProvider.Resolve<IDeviceInfo>();

    private CanvasWrapper? _tileContainer;
    private Image? _backgroundImage;
    private Grid? _root;
    /// <summary>
    /// Layout runs only when this is true; it is set by invalidation, manipulation changes and
    /// download completion, and cleared only when a layout actually starts.
    /// </summary>
    private bool _invalidateTiles;

    /// <summary>
    /// Services come from the MvvmCross IoC container, and the device tile size fixes all tile
    /// geometry for the life of the control.
    /// </summary>
    public TileLayer()
    {
        var deviceInfo = MvvmCross.Mvx.IoCProvider.Resolve<IDeviceInfo>();
        _logger = MvvmCross.Mvx.IoCProvider.Resolve<ILoggerFactory>().GetLogger<TileLayer>();
        _platformDownloadService = MvvmCross.Mvx.IoCProvider.Resolve<IPlatformDownloadService>();
        _downloadCacheService = MvvmCross.Mvx.IoCProvider.Resolve<ILannoDorFileDownloadCache>();
        _tilesScheduler = MvvmCross.Mvx.IoCProvider.Resolve<LimitedConcurrencyLevelTaskScheduler>();
        _tileSize = deviceInfo.TileSize;
    }

    //Used by the BackgroundImageState to wait for all tiles to be loaded before reading its value, as this will
    //take much more time than reading or writing from disk.
    public IObservable<bool> TilesLoaded()
    {
        // Because it is a BehaviorSubject, a new subscriber gets the current state right away and
        // then every later change.
        return _loadedSubject;
    }

    //Retrieves controls from the template
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        _backgroundImage = this.FindChildControl<Image>(BackgroundImagePart);
        _tileContainer = this.FindChildControl<CanvasWrapper>(CanvasPart);
        // Only the root is validated; the image and canvas may be missing, and the code below
        // checks them for null before use.
        _root = this.FindChildControl<Grid>(RootPart).ValidateNotNull(RootPart);

        ShowOrHideThumbnail(ShowThumbnailView);

        // On load, the canvas is published to waiting tile updates, and the background is loaded
        // if its URL and document id arrived before the template did.
        Loaded += (_, _) =>
        {
            _tileContainer?.Initialize();
            _tileContainerSubject.OnNext(_tileContainer);
            SetBackgroundImageIfNeeded();
        };

        // The null is published before cleanup, so tile updates that start after unloading wait
        // for the next load instead of using a canvas that has been cleaned up.
        Unloaded += (_, _) =>
        {
            _tileContainerSubject.OnNext(default);
            _tileContainer?.Cleanup();
        };
    }

    /// OnBackgroundImageChanged can be called before the template is applied (before layout initialization).
    /// In this case the background image remains unset. If the document id is changed after the template is applied
    /// Calling this will make sure that the background image is set, even if the background image is changed before the document id.
    private void SetBackgroundImageIfNeeded()
    {
        // Loads the image only if nothing is shown yet, a URL is set and the document id is known;
        // otherwise it leaves things as they are.
        if (_backgroundImage?.Source is null && BackgroundImage is not null && DocumentId != Guid.Empty)
        {
            OnBackgroundImageChanged(BackgroundImage);
        }
    }

    /// <summary>
    /// Needs the template to have supplied the canvas.
    /// </summary>
    public int TilesCount()
    {
        var tilesCount = _tileContainer!.Count;

        return tilesCount; 
    }

    /// <summary>
    /// Always empties the canvas and marks the tiles for a redraw; cleanupAll = false keeps the
    /// background image.
    /// </summary>
    public void Clear(bool cleanupAll = true)
    {
        _tileContainer?.Clear();
        InvalidateTiles();
        
        if (cleanupAll)
        {
            if (_backgroundImage is not null)
            {
                _backgroundImage.Source = null;    
            }
        }
    }

    /// <summary>
    /// Resolves the URL to an image source and shows it. Online, the download cache supplies a
    /// local path and calls back, possibly from another thread; offline, the URL is used directly.
    /// </summary>
    private void OnBackgroundImageChanged(string? url)
    {
        if (string.IsNullOrWhiteSpace(url))
        {
            if (_backgroundImage is not null)
            {
                _backgroundImage.Source = null;
            }
            return;
        }

        if (IsDocumentOffline)
        {
            DisplayImage(url);
            return;
        }

        // The document id is captured here and compared in the callback, so a download that
        // finishes after the user has switched documents does not overwrite the new background.
        var currentDocId = DocumentId;
        
        _downloadCacheService?.RequestLocalFilePath(CancellationToken.None, url, (localUrl) =>
            Dispatcher.Invoke(() =>
            {
                if (currentDocId != DocumentId)
                {
                    return;
                }

                DisplayImage(localUrl);
            }), ex => ex.LogException());
    }

    /// <summary>
    /// Hands off to a worker task and returns right away; the image source is always set on the UI
    /// thread.
    /// </summary>
    private void DisplayImage(string url)
    {
        if (_backgroundImage is null || string.IsNullOrWhiteSpace(url))
        {
            return;
        }
        Task.Run(async () =>
        {
            // These locals are filled on the UI thread, because the dependency properties can only
            // be read there, and are then used by the worker code below.
            var useTransparency = false;
            var useCustomColor = false;
            var customColor = Colors.Transparent;
            var imageUrl = new Uri(url);

            await Dispatcher.InvokeAsync(() =>
            {
                useTransparency = UseTransparency;
                useCustomColor = UseCustomColor;
                customColor = CustomColor;

                // In recolouring modes the UI thread does nothing more here; the pixel work is
                // done below, off the UI thread.
                if (useTransparency || useCustomColor)
                {
                    return;
                }
                //Always load the image on the ui thread.
                var bitmap = imageUrl.ToBitmapSource();
                bitmap.Freeze();
                _backgroundImage.Source = bitmap;
                if (!HasTiles)
                {
                    _loadedSubject.OnNext(true);
                }

            });

            // In plain mode the image was already set in the dispatcher call above, so the worker
            // stops here.
            if (!useTransparency && !useCustomColor)
            {
                return;
            }

            // Heavy per-pixel pass on the worker thread; only the finished bitmap is set on the UI
            // thread.
            var image = LoadBitmapSource(imageUrl, useTransparency, useCustomColor, customColor.ToPixelColor());
            await Dispatcher.InvokeAsync(() =>
            {
                _backgroundImage.Source = image;
                if (!HasTiles)
                {
                    _loadedSubject.OnNext(true);
                }
            });
        }).FireAndForget();
    }

    private Rect GetVisibleBox()
    {
        var containingScrollViewer = this.FindParentControl<ScrollViewer>()!;

        Point topLeft;
        Point bottomRight;

        if (Math.Abs(containingScrollViewer.ScrollableHeight) < double.Epsilon ||
            Math.Abs(containingScrollViewer.ScrollableWidth) < double.Epsilon)
        {
            //ScrollableWidth & ScrollableHeight returns 0 in some edge cases. In this case fallback to a more costly computation
            var rect = new Rect(0, 0, _root!.ActualWidth, _root.ActualHeight);
            return containingScrollViewer.TransformToDescendant(_root).TransformBounds(rect);
        }

        topLeft = containingScrollViewer.TranslatePoint(new Point(0, 0), _root);
        bottomRight = containingScrollViewer.TranslatePoint(new Point(containingScrollViewer.ActualWidth, containingScrollViewer.ActualHeight), _root);

        return new Rect(topLeft, bottomRight);
    }

    /// <summary>
    /// Clears the drawn tiles, then for an online document downloads every tile in the collection
    /// in parallel, drawing each one as it arrives, and finally runs a full layout if the document
    /// has not changed.
    /// </summary>
    private async void UpdateTileCollection(TileCollection? tileCollection)
    {
        // Run synchronously on the UI thread, so the old document's tiles are gone before any new
        // tile is added.
        Dispatcher.Invoke(() =>
        {
                ClearDisplayedTiles();
                _tileContainer?.Clear();
        });

        if (tileCollection is null)
        {
            // Disposing the previous CancellationDisposable cancels any download run still in
            // progress.
            _tileUpdaterSubscription.Disposable = null;
            return;
        }

        // Offline tiles are already on disk, so the layout is started directly; if the control is
        // not loaded yet, nothing happens here.
        if (IsDocumentOffline)
        {
            if (IsLoaded)
            {
                _invalidateTiles = true;
                LayoutTilesIfNeeded();
            }
            return;
        }

        // Registering this disposable cancels the previous run, and its token stops this run's
        // tile updates once a newer run starts.
        var cancelTokenProvider = new CancellationDisposable();
        _tileUpdaterSubscription.Disposable = cancelTokenProvider;
        // Awaiting an observable yields its last value; with Take(1) that is the first non-empty
        // id, so this waits until a document id is set.
        var currentDocId = DocumentId;
        if (currentDocId == Guid.Empty)
        {
            //It can happen, the document ID is reset before coming back.
            //In that case, there is no use of refreshing the tiles.
            //We listen to the documentId subject so that we can still perform the action if the document id is set again later.
            currentDocId = await _documentIdSubject.Where(id => id != Guid.Empty).Take(1);
        }
        try
        {
            _logger.Trace("Downloading tiles");
            // The status-bar loading indicator and both download suspensions last for the whole
            // tile download and are disposed together when the using scope ends, even on an
            // exception.
            using var disposable = new CompositeDisposable(
                MvvmCross.Mvx.IoCProvider.Resolve<ILoadingOverlay>()
                    .Show(showStatusBar: true, showOverlay: false),
                _downloadCacheService!.SuspendEagerlyThumbnailDownloader(),
                _platformDownloadService!.SuspendAllDownloads());

            // Every tile download starts at once; a cancellation or other failure reaches the
            // catch below, and after it the layout check still runs.
            await Task.WhenAll(tileCollection.Tiles.Select(tile => DownloadAndDisplayTile(tile, cancelTokenProvider)));
            _logger.Trace("All tiles downloaded");
        }
        catch (Exception e)
        {
            e.LogException();
        }
        
        // The follow-up layout draws any tiles that were skipped during the downloads, but only if
        // the document has not changed meanwhile.
        if (currentDocId == DocumentId)
        {
            _invalidateTiles = true;
            LayoutTilesIfNeeded();
        }

        // Downloads one tile and draws it as soon as it is on disk, unless this run has been
        // cancelled by then.
        async Task DownloadAndDisplayTile(TileDefinition tile, CancellationDisposable cancelTokenProvider)
        {
            var downloadedPath = await DownloadTilesForlevel(tile.ImageUrl, cancelTokenProvider.Token)
                .ConfigureAwait(false);

            if (string.IsNullOrEmpty(downloadedPath))
            {
                _logger.Warn($"Tile {tile.ImageUrl} failed to download");
                return;
            }

            // Stops a superseded run between download and drawing; the exception ends this tile's
            // task and is caught by the surrounding handler.
            cancelTokenProvider.Token.ThrowIfCancellationRequested();
            await UpdateTile(tile, currentDocId).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Returns the local path of the tile, or an empty string when the download was cancelled or
    /// failed; failures other than cancellation are logged.
    /// </summary>
    private async Task<string> DownloadTilesForlevel(Uri imageUrl, CancellationToken token)
    {
        try
        {
            // The token only stops the work if it is cancelled before the task starts; a download
            // that has already started runs to completion.
            return await Task.Run(() => _downloadCacheService.GetOrDownloadTile(imageUrl), token);
        }
        catch (OperationCanceledException)
        {
            //ignore canceled downloads.
        }
        catch (Exception e)
        {
            e.LogException($"Issue while downloading tile at {imageUrl.AbsolutePath}");
        }

        return string.Empty;
    }

    /// <summary>
    /// Copies the tile list and the property values on the UI thread, draws the tiles on worker
    /// threads, and then reports the layer as loaded.
    /// </summary>
    private async void LayoutTilesIfNeeded(double tileSize, CancellationToken token)
    {
        TileParams @params = default;
        var tiles = ImmutableArray<TileDefinition>.Empty;
        // Worker threads cannot read dependency properties, so everything they need is copied into
        // @params and an immutable array here.
        await Dispatcher.InvokeAsync(() =>
        {
            tiles = Tiles.Tiles.ToImmutableArray();
            @params = new TileParams
            {
                CustomColor = CustomColor,
                UseCustomColor = UseCustomColor,
                UseTransparency = UseTransparency,
                IsDocumentOffline = IsDocumentOffline,
                DocumentId = DocumentId,
                ProjectId = ProjectId,
            };
        }).Task.Safe();
        
        await Task.Run(async () => await UpdateTilesAsync(tiles, @params, tileSize, token), token).Safe();
        // Pushes true after the draw pass, even if some tiles were skipped because they were not
        // on disk or already drawn.
        _loadedSubject.OnNext(true);
    }

    /// <summary>
    /// Starts one task per tile on _tilesScheduler; tiles whose task has not started yet are
    /// skipped if the token is cancelled.
    /// </summary>
    private async Task UpdateTilesAsync(IEnumerable<TileDefinition> tiles, TileParams @params, double tileSize, CancellationToken token)
    {
        await Task.WhenAll(tiles.Select(tile => Task.Factory.StartNew(
            () => UpdateTile(tile, tileSize, @params, token),
            token, TaskCreationOptions.None, _tilesScheduler)));
    }

    //Let all the methods know that they should not call layout tiles eagerly.
    public void InvalidateTiles()
    {
        // Drops the record of drawn tiles so the next layout draws every tile again. Tiles already
        // on the canvas stay there, and AddOrUpdateImage is used to place the new ones.
        _invalidateTiles = true;
        _loadedSubject.OnNext(false);
        ClearDisplayedTiles();
    }

    /// <summary>
    /// Clear existing tiles, remove background image and layout tiles again.
    /// </summary>
    public void ResetTiles()
    {
        Clear();
        InvalidateTiles();
    }

    /// <summary>
    /// Starts a layout run only if every precondition holds; a call that returns early leaves
    /// _invalidateTiles set, so a later call can still do the redraw.
    /// </summary>
    public void LayoutTilesIfNeeded()
    {
        try
        {
            if (!_invalidateTiles)
            {
                _logger.Warn("Attempted to layout tiles when tiles where not invalidated.");
            }

            if (IsManipulating)
            {
                _logger.Warn("Attempted to layout tiles while manipulating.");
            }

            // The warnings above are only logged; this guard is what actually blocks the layout.
            if (!_invalidateTiles || IsManipulating || !IsLoaded || !ShowTilesView || !HasTiles)
            {
                return;
            }

            if (Tiles == null)
            {
                try
                {
                    _tileContainer?.Clear();
                    ClearDisplayedTiles();
                }
                catch (Exception e)
                {
                    e.LogException();
                }

                return;
            }

            // A zero scale means the view has not been sized yet, so layout waits for a later
            // call.
            if (Math.Abs(Scale) < double.Epsilon || IsDragging)
            {
                return;
            }

            // Cleared only here, after all guards pass, so a blocked call does not lose the
            // pending redraw.
            _invalidateTiles = false;

            // Tiles are placed on a grid that is half the device tile size; AddTileInImageControl
            // scales them using the same base value.
            var tileSize = _tileSize / 2.0;

            // Cancels the previous layout run before starting this one.
            var cancelTokenProvider = new CancellationDisposable();
            _tilesCancellation.Disposable = cancelTokenProvider;
            LayoutTilesIfNeeded(tileSize, cancelTokenProvider.Token);
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    /// <summary>
    /// Used by the download path: waits for a canvas, copies the current settings on the UI thread,
    /// and draws the tile unless the document has changed.
    /// </summary>
    private async Task UpdateTile(TileDefinition tile, Guid documentId)
    {
        if (!await EnsureIsCanvasReady())
        {
            return;
        }

        // Returns the Empty marker when the document id has changed since the download began, so
        // tiles from the old document are dropped.
        var tileParams = await Dispatcher.InvokeAsync(() =>
        {
            if (documentId != DocumentId)
            {
                return TileParams.Empty;
            }
            
            return new TileParams()
            {
                UseCustomColor = UseCustomColor,
                UseTransparency = UseTransparency,
                CustomColor = CustomColor,
                IsDocumentOffline = IsDocumentOffline,
                DocumentId = DocumentId,
                ProjectId = ProjectId
            };
        }).Task.ConfigureAwait(false);

        if (tileParams.IsEmpty)
        {
            return;
        }
        
        // Runs on a thread-pool thread because of ConfigureAwait(false), with no cancellation
        // token, so the tile is drawn even if a newer run has started.
        UpdateTile(tile, _tileSize / 2, tileParams, CancellationToken.None);
    }

    /// <summary>
    /// Returns true once a canvas exists. If there is none yet, it waits up to five minutes for the
    /// Loaded handler to publish one.
    /// </summary>
    private async Task<bool> EnsureIsCanvasReady()
    {
        if (_tileContainer == null)
        {
            var cancelCanvasCreation = new CancellationTokenSource(TimeSpan.FromMinutes(5));
            await _tileContainerSubject.Where(content => content is not null)
                .Take(1).ToTask(cancelCanvasCreation.Token).Safe();

            // Checked again because the wait can end without a canvas, for example when the five
            // minutes run out.
            if (_tileContainer == null)
            {
                return false;
            }
        }

        return true;
    }

    private void ClearDisplayedTiles()
    {
        if (_displayedTiles is null)
        {
            return;
        }
        
        // A new bag is swapped in atomically instead of the old one being emptied, so the change
        // is safe even while worker threads are adding to the old bag.
        var displayedTiles = new ConcurrentBag<TileDefinition>();
        Interlocked.Exchange(ref _displayedTiles, displayedTiles);
    }

    //This should run in its own thread, as it will read image from disk.
    private void UpdateTile(TileDefinition tile, double tileSize, TileParams tileparams, CancellationToken token)
    {
        //Protect against manipulations during a thread transition (async methods will release the UI-thread)
        //Continuing with an outdated set of tiles is not a problem, but we should not schedule a worker at this point
        if (IsManipulating)
        {
            return;
        }
        
        // Takes one reference to the bag so that the duplicate check and the final Add use the
        // same bag, even if ClearDisplayedTiles swaps it in between.
        var displayedTiles = _displayedTiles;
        if (displayedTiles.Contains(tile))
        {
            //Tile is already displayed.
            return;
        }

        // Offline tiles are looked up in the document archive by the file name taken from the URL;
        // online tiles come from the download cache.
        var tileName = Path.GetFileName(tile.ImageUrl.AbsolutePath);
        var imageSource = tileparams.IsDocumentOffline ?
            _documentDownloadService.GetFilePathFromArchive(tileparams.DocumentId, tileName ?? "")
            : _downloadCacheService.GetLocalTileUrl(tile.ImageUrl);

        token.ThrowIfCancellationRequested();

        // Only online paths are checked with File.Exists; offline paths are used whenever the
        // archive returns a non-blank value.
        if (string.IsNullOrWhiteSpace(imageSource) || (!tileparams.IsDocumentOffline && !File.Exists(imageSource)))
        {
            //Tile is not on disk.
            return;
        }

        var localUri = new Uri(imageSource);

        // Custom colour is not applied to the pixels here; AddImageWithCustomColor on the canvas
        // applies it instead.
        var bitmapImage =
            LoadBitmapSource(localUri, tileparams.UseTransparency, false);

        token.ThrowIfCancellationRequested();

        AddTileInImageControl(bitmapImage, tile.HorizontalIndex, tile.VerticalIndex, tileSize, tileparams.UseCustomColor, tileparams.CustomColor);
        displayedTiles.Add(tile);
    }

    /// <summary>
    /// Cached once and used to replace white pixels in transparency mode.
    /// </summary>
    private readonly PixelColor _transparentPixelColor = Colors.Transparent.ToPixelColor();

    /// <summary>
    /// Without either flag the image is loaded unchanged. Otherwise each non-white pixel gets an
    /// alpha equal to 255 minus its luminance; for example, RGB 128,128,128 gives 0.3·128 +
    /// 0.59·128 + 0.11·128 = 128, so the alpha is 127, and black gives 255.
    /// </summary>
    private BitmapSource LoadBitmapSource(Uri imageSource, bool useTransparency, bool useCustomColor,
        PixelColor customColor = default)
    {
        if (!useTransparency && !useCustomColor)
        {
            return imageSource.ToBitmapSource();
        }
        // A 32-bit format is loaded so every pixel has its own alpha channel to rewrite.
        var bitmap = imageSource.ToBitmapSource32Bits();
        var pixels = bitmap.GetPixels().ToArray();

        for (var i = 0; i < pixels.Length; i++)
        {
            // White pixels become transparent only in transparency mode; with custom colour alone
            // they stay as they are.
            var isLightPixel = pixels[i].IsPixelWhite();
            if (isLightPixel && useTransparency)
            {
              pixels[i] = _transparentPixelColor;
            }
            else if (!isLightPixel)
            {
                // Luminance is computed from the original pixel before it may be replaced by the
                // custom colour, so the darkness still sets the alpha.
                var grayValue =(byte) (0.3 * pixels[i].Red + 0.59 * pixels[i].Green + 0.11 * pixels[i].Blue);
                if (useCustomColor)
                {
                    pixels[i] = customColor;
                }
                pixels[i].Alpha = (byte)(255-grayValue);
            }
        }
        return pixels.ToBitmapSource(bitmap.PixelWidth, bitmap.PixelHeight, bitmap.DpiX, bitmap.DpiY, bitmap.Format,
            bitmap.Palette);
    }

    #region Interaction

    /// <summary>
    /// Places a tile at its grid cell and scales it to a quarter of its pixel size. For example,
    /// with a device tile size of 256, tileSize is 128 and tagWidth is 512, so a 512-pixel-wide
    /// bitmap at horizontal index 3 gets left = 384 and width = 128.
    /// </summary>
    private void AddTileInImageControl(BitmapSource bitmapImage, int hIndex, int vIndex, double tileSize,
        bool useCustomColor, Color color)
    {
        // A tile 2 × _tileSize pixels wide fills exactly one grid cell; narrower edge tiles get a
        // proportionally smaller rectangle.
        var tagWidth = _tileSize * 2;

        var ratioW = bitmapImage.PixelWidth / tagWidth;
        var ratioH = bitmapImage.PixelHeight / tagWidth;

        var top = vIndex * tileSize;
        var left = hIndex * tileSize;
        var height = ratioH * tileSize;
        var width = ratioW * tileSize;


        // The canvas methods take height before width.
        if (useCustomColor)
        {
            _tileContainer!.AddImageWithCustomColor(bitmapImage, color, left, top, height, width);
        }
        else
        {
            _tileContainer!.AddOrUpdateImage(bitmapImage, left, top, height, width);
        }
    }

    #endregion

    /// <summary>
    /// Copy of the control's settings, made on the UI thread, so worker threads never touch
    /// dependency properties.
    /// </summary>
    private struct TileParams
    {
        public bool IsEmpty { get; private set; }
        
        /// <summary>
        /// Only this instance has IsEmpty set; a default(TileParams) has IsEmpty false.
        /// </summary>
        public static TileParams Empty = new()
        {
            IsEmpty = true,
        };
        public bool IsDocumentOffline { get; set; }
        public bool UseTransparency { get; set; }
        public bool UseCustomColor { get; set; }
        public Color CustomColor { get; set; }
        public Guid DocumentId { get; set; }
        public Guid ProjectId { get; set; }
    }
}
