/*
 * Shows a templated WPF overlay that lists the DirectShow video input devices, lets the user pick
 * one and take a snapshot, and reports the outcome as a CameraOverlayResult. The constructor
 * resolves the localized text source, stores the caller's device-path callback and enumerates
 * cameras, preselecting the last used path. OnApplyTemplate wires the template's buttons: one
 * re-enumerates devices, one restarts playback, one dismisses, and two share the TakePhotos
 * command with an edit flag. Both the SelectedVideoInputDevice property and the device combo box
 * report a newly chosen device path to the callback. Results flow through a BehaviorSubject that
 * GetResult awaits, and Dispose releases the combo box and camera event handlers.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Controls.Primitives;
using DirectShowLib;
using LannoDor.Core.Extensions;
using LannoDor.Extensions;
using System.Reactive.Threading.Tasks;
using System.Reactive.Linq;
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.Commands;
using LannoDor.Behaviors;

namespace LannoDor.Controls.ViewerControls;

/// <summary>
/// Owners should call Dispose when finished so the combo box and CameraBehavior handlers are
/// detached.
/// </summary>
public class CameraOverlay : Overlay, IDisposable
{
    #region Public Constants
    /// <summary>
    /// Template part names; the button and combo box parts are looked up by these strings in
    /// OnApplyTemplate, so a part renamed in XAML must be renamed here too.
    /// </summary>
    public const string BodyBorderPart = "PART_BodyBorder";
    public const string BodyGridPart = "PART_BodyGrid";
    public const string CameraGridPart = "PART_CameraGrid";
    public const string CameraBehaviorPart = "PART_CameraBehavior";
    public const string FindCameraButtonPart = "PART_FindCameraButton";
    public const string RetryCameraButtonPart = "PART_RetryCameraButton";
    public const string NegativeButtonPart = "PART_NegativeButton";
    public const string PositiveButtonPart = "PART_PositiveButton";
    public const string AnnotateButtonPart = "PART_AnnotateButton";
    public const string VideoInputDevicesComboBoxPart = "PART_VideoInputDevicesComboBox";
    #endregion

    #region Public Dependency Properties 
    /// <summary>
    /// Assigned once in the constructor from the MvvmCross IoC container; the private setter keeps
    /// it read-only to bindings.
    /// </summary>
    public static readonly DependencyProperty TextSourceProperty =
        DependencyProperty.Register(nameof(TextSource), typeof(IMvxLanguageBinder), typeof(CameraOverlay), new PropertyMetadata(null));

    public static readonly DependencyProperty MaxWidthSizeProperty =
        DependencyProperty.Register(nameof(MaxWidthSize), typeof(double), typeof(CameraOverlay), new PropertyMetadata(default(double)));

    public static readonly DependencyProperty TitleStyleProperty =
        DependencyProperty.Register(nameof(TitleStyle), typeof(Style), typeof(CameraOverlay), new PropertyMetadata(null));

    public static readonly DependencyProperty FindCameraButtonStyleProperty =
        DependencyProperty.Register(nameof(FindCameraButtonStyle), typeof(Style), typeof(CameraOverlay), new PropertyMetadata(null));

    public static readonly DependencyProperty RetryCameraButtonStyleProperty =
        DependencyProperty.Register(nameof(RetryCameraButtonStyle), typeof(Style), typeof(CameraOverlay), new PropertyMetadata(null));
    
    public static readonly DependencyProperty PositiveButtonStyleProperty =
        DependencyProperty.Register(nameof(PositiveButtonStyle), typeof(Style), typeof(CameraOverlay), new PropertyMetadata(null));
    
    public static readonly DependencyProperty AnnotateButtonStyleProperty =
        DependencyProperty.Register(nameof(AnnotateButtonStyle), typeof(Style), typeof(CameraOverlay), new PropertyMetadata(null));
    
    public static readonly DependencyProperty NegativeButtonStyleProperty =
        DependencyProperty.Register(nameof(NegativeButtonStyle), typeof(Style), typeof(CameraOverlay), new PropertyMetadata(null));

    public static readonly DependencyProperty PromptSeparatorBrushProperty =
        DependencyProperty.Register(nameof(PromptSeparatorBrush), typeof(System.Windows.Media.Brush), typeof(CameraOverlay), new PropertyMetadata(null));

    /// <summary>
    /// Filled by InitializeCameras, sorted by device Name; it is null if device enumeration returns
    /// null.
    /// </summary>
    public static readonly DependencyProperty VideoInputDevicesProperty =
        DependencyProperty.Register(nameof(VideoInputDevices), typeof(DsDevice[]), typeof(CameraOverlay), new PropertyMetadata(null));
    
    /// <summary>
    /// The change callback forwards the new device's path to the caller-supplied callback.
    /// </summary>
    public static readonly DependencyProperty SelectedVideoInputDeviceProperty =
        DependencyProperty.Register(nameof(SelectedVideoInputDevice), typeof(DsDevice), typeof(CameraOverlay), 
            new PropertyMetadata(null, SelectedVideoInputDeviceChanged));

    /// <summary>
    /// The change callback moves the MediaStateChanged subscription from the old behavior to the
    /// new one.
    /// </summary>
    public static readonly DependencyProperty CameraBehaviorProperty =
        DependencyProperty.Register(nameof(CameraBehavior), typeof(CameraBehavior), typeof(CameraOverlay), 
            new PropertyMetadata(null, CameraBehaviorChanged));
    #endregion

    static CameraOverlay()
    {
        // Makes the control pick up the default style keyed by CameraOverlay, which supplies the
        // template parts.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(CameraOverlay), new FrameworkPropertyMetadata(typeof(CameraOverlay)));
    }

    #region Public Properties
    public IMvxLanguageBinder TextSource
    {
        get => (IMvxLanguageBinder)GetValue(TextSourceProperty);
        private set => SetValue(TextSourceProperty, value);
    }

    public double MaxWidthSize
    {
        get => (double)GetValue(MaxWidthSizeProperty);
        set => SetValue(MaxWidthSizeProperty, value);
    }
    
    public Style TitleStyle
    {
        get => (Style)GetValue(TitleStyleProperty);
        set => SetValue(TitleStyleProperty, value);
    }
    
    public Style FindCameraButtonStyle
    {
        get => (Style)GetValue(FindCameraButtonStyleProperty);
        set => SetValue(FindCameraButtonStyleProperty, value);
    }

    public Style RetryCameraButtonStyle
    {
        get => (Style)GetValue(RetryCameraButtonStyleProperty);
        set => SetValue(RetryCameraButtonStyleProperty, value);
    }

    public Style PositiveButtonStyle
    {
        get => (Style)GetValue(PositiveButtonStyleProperty);
        set => SetValue(PositiveButtonStyleProperty, value);
    }
    
    public Style AnnotateButtonStyle
    {
        get => (Style)GetValue(AnnotateButtonStyleProperty);
        set => SetValue(AnnotateButtonStyleProperty, value);
    }
    
    public Style NegativeButtonStyle
    {
        get => (Style)GetValue(NegativeButtonStyleProperty);
        set => SetValue(NegativeButtonStyleProperty, value);
    }

    public System.Windows.Media.Brush PromptSeparatorBrush
    {
        get => (System.Windows.Media.Brush)GetValue(PromptSeparatorBrushProperty);
        set => SetValue(PromptSeparatorBrushProperty, value);
    }

    public DsDevice[] VideoInputDevices
    {
        get => (DsDevice[])GetValue(VideoInputDevicesProperty);
        private set => SetValue(VideoInputDevicesProperty, value);
    }
    
    public DsDevice SelectedVideoInputDevice
    {
        get => (DsDevice)GetValue(SelectedVideoInputDeviceProperty);
        set => SetValue(SelectedVideoInputDeviceProperty, value);
    }

    public CameraBehavior CameraBehavior
    {
        get => (CameraBehavior)GetValue(CameraBehaviorProperty);
        set => SetValue(CameraBehaviorProperty, value);
    }
    #endregion

    #region Public Dependency Property Callbacks
    /// <summary>
    /// Unhooking the old behavior keeps a replaced CameraBehavior from refreshing this overlay's
    /// command and keeps exactly one subscription on the current one.
    /// </summary>
    static void CameraBehaviorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
        if (!ReferenceEquals(args.OldValue, args.NewValue))
        {
            var overlay = (CameraOverlay)sender;
            
            if (args.OldValue != null)
            {
                ((CameraBehavior)args.OldValue).MediaStateChanged -= overlay.CameraMediaStateChanged;
            }
            
            if (args.NewValue != null)
            {
                ((CameraBehavior)args.NewValue).MediaStateChanged += overlay.CameraMediaStateChanged;
            }
        }
    }
    
    /// <summary>
    /// BeginInvoke queues the refresh on this control's Dispatcher, whatever thread raises the
    /// event, so bound buttons re-query CanExecute on the UI thread.
    /// </summary>
    void CameraMediaStateChanged(object sender, EventArgs args)
    {
        Dispatcher.BeginInvoke(() => 
        {
            TakePhotos!.RaiseCanExecuteChanged();
        });
    }
    
    /// <summary>
    /// Only a non-null new device is forwarded; clearing the selection to null does not notify the
    /// callback.
    /// </summary>
    static void SelectedVideoInputDeviceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
        if (!ReferenceEquals(args.OldValue, args.NewValue))
        {
            var overlay = (CameraOverlay)sender;

            if (args.NewValue is DsDevice videoInputDevice)
            {
                overlay._setSelectedVideoInputDevicePath?.Invoke(videoInputDevice.DevicePath);
            }
        }
    }
    #endregion

    #region Public Commands
    MvxCommand<bool>? _takePhotos;
    /// <summary>
    /// Created lazily and reused; the parameter is false from the positive button and true from the
    /// annotate button. It can execute only while a device is selected.
    /// </summary>
    public MvxCommand<bool>? TakePhotos
    {
        get
        {
            return _takePhotos ??= new MvxCommand<bool>((shouldEdit) => 
            {
                // If TakeSnapshot yields null, nothing is emitted and the overlay stays visible.
                if (CameraBehavior.TakeSnapshot() is { } snapshotImage)
                {
                    // Pushing a Yes result completes any pending GetResult task with the snapshot
                    // bytes and the edit flag.
                    _promptResultSubject.OnNext(new CameraOverlayResult 
                        { 
                            Result = MessageBoxResult.Yes, 
                            Image = snapshotImage.ToBytes(),
                            ShouldEdit = shouldEdit
                        });
                    // Hidden only after the result is emitted, so awaiters already hold the image.
                    Visibility = Visibility.Collapsed;
                }
            }, (_) => SelectedVideoInputDevice is not null);
        }
    }
    #endregion

    #region Private Instance Variables
    bool _disposed;
    /// <summary>
    /// Invoked from both the SelectedVideoInputDevice callback and the combo box handler, so one
    /// user selection may call it twice.
    /// </summary>
    readonly Action<string?> _setSelectedVideoInputDevicePath;
    #endregion

    #region Private Template Components
    /// <summary>
    /// Looked up by a literal name rather than a PART constant and not validated, so it may stay
    /// null.
    /// </summary>
    Image? _mediaElement;
    #endregion

    #region ViewBox Override
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        ButtonBase findCameraButton = this.FindChildControl<ButtonBase>(FindCameraButtonPart).ValidateNotNull(FindCameraButtonPart);
        ButtonBase retryCameraButton = this.FindChildControl<ButtonBase>(RetryCameraButtonPart).ValidateNotNull(RetryCameraButtonPart);
        ButtonBase negativeButton = this.FindChildControl<ButtonBase>(NegativeButtonPart).ValidateNotNull(NegativeButtonPart);
        ButtonBase positiveButton = this.FindChildControl<ButtonBase>(PositiveButtonPart).ValidateNotNull(PositiveButtonPart);
        ButtonBase annotateButton = this.FindChildControl<ButtonBase>(AnnotateButtonPart).ValidateNotNull(AnnotateButtonPart);

        _mediaElement = this.FindChildControl<Image>("MediaElement");
        // This assignment triggers CameraBehaviorChanged, which subscribes
        // CameraMediaStateChanged.
        CameraBehavior = this.FindTemplate<CameraBehavior>(CameraBehaviorPart)!;
  
        findCameraButton.Click += (sender, args) => 
        {
            // Re-enumerates with no remembered path; in the usual case, where no device has a null
            // path, the first device by name becomes selected.
            InitializeCameras();
            Keyboard.ClearFocus();
        };
        
        retryCameraButton.Click += (sender, args) => 
        {
            CameraBehavior.Play();
            Keyboard.ClearFocus();
        };
  
        negativeButton.Click += (sender, args) => DismissOverlay(false);
  
        // Both buttons share one command instance; only CommandParameter differs, which becomes
        // ShouldEdit in the result.
        positiveButton.Command = TakePhotos;
        positiveButton.CommandParameter = false;
  
        annotateButton.Command = TakePhotos;
        annotateButton.CommandParameter = true;
  
        OnApplyTemplateVideoInputDevices();
    }

    /// <summary>
    /// Hooks the device combo box and registers the unhook in _subscriptions so Dispose removes it.
    /// </summary>
    void OnApplyTemplateVideoInputDevices()
    {
        var videoInputDevicesComboBox =
            this.FindChildControl<ComboBox>(VideoInputDevicesComboBoxPart).ValidateNotNull(VideoInputDevicesComboBoxPart);

        SelectionChangedEventHandler videoInputDeviceSelectedHandler = (sender, args) => 
        {
            if (videoInputDevicesComboBox.SelectedValue is DsDevice videoInputDevice)
            {
                // The pattern match already excludes null here.
                _setSelectedVideoInputDevicePath?.Invoke(videoInputDevice?.DevicePath);
            }
        };

        videoInputDevicesComboBox.SelectionChanged += videoInputDeviceSelectedHandler;

        // Each template application adds a handler and a matching disposable, so repeated
        // OnApplyTemplate calls stack handlers until Dispose.
        System.Reactive.Disposables.Disposable.Create(() => videoInputDevicesComboBox.SelectionChanged -= videoInputDeviceSelectedHandler)
            .DisposeWith(_subscriptions);
    }
    #endregion

    #region Public Instance Methods
    /// <summary>
    /// The subject starts with null, which Where skips; Take(1) completes the task on the first
    /// real result. Because a BehaviorSubject replays its latest value, calling this after a result
    /// was pushed completes at once with that result.
    /// </summary>
    public Task<CameraOverlayResult> GetResult() => _promptResultSubject.Where(result => result is not null).Take(1).ToTask()!;
    #endregion

    #region Private Instance Methods
    readonly CompositeDisposable _subscriptions = new CompositeDisposable();
    /// <summary>
    /// Typed as a BehaviorSubject of nullable results so it can start empty with null.
    /// </summary>
    readonly ISubject<CameraOverlayResult> _promptResultSubject = new BehaviorSubject<CameraOverlayResult?>(null);

    /// <summary>
    /// The callback field must be set before InitializeCameras, because selecting a device there
    /// runs SelectedVideoInputDeviceChanged, which invokes it; in the other order that first call
    /// would be skipped.
    /// </summary>
    public CameraOverlay(Action<string?> setSelectedVideoInputDevicePath, string? lastSelectedVideoInputDevicePath)
    {
        TextSource = Mvx.IoCProvider.Resolve<IMvxLanguageBinder>();
        _setSelectedVideoInputDevicePath = setSelectedVideoInputDevicePath;

        InitializeCameras(lastSelectedVideoInputDevicePath);
    }

    /// <summary>
    /// With devices A (path p1) and B (path p2) sorted by name, a remembered path p2 selects B,
    /// while p9 or null (if no device has a null path) matches none and selects A.
    /// </summary>
    void InitializeCameras(string? lastSelectedVideoInputDevicePath = null)
    {
        VideoInputDevices = DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice)?
            .OrderBy(d => d.Name)
            .ToArray();

        // With no devices the previous selection is left unchanged; only the device list is
        // replaced.
        if (VideoInputDevices.None())
        {
            return;
        }

        SelectedVideoInputDevice = VideoInputDevices.None(vid => vid.DevicePath == lastSelectedVideoInputDevicePath) 
            ? VideoInputDevices.FirstOrDefault() 
            : VideoInputDevices.FirstOrDefault(vid => vid.DevicePath == lastSelectedVideoInputDevicePath);
    }

    /// <summary>
    /// Emits a No result with no image and ShouldEdit false, completing a pending GetResult.
    /// </summary>
    protected override void OnDismissOverlay()
    {
        _promptResultSubject.OnNext(new CameraOverlayResult { Result = MessageBoxResult.No });
    }
    #endregion

    #region IDispose Implementation
    /// <summary>
    /// Standard dispose pattern; the finalizer is suppressed because managed cleanup has run.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Repeated calls return early; with isDisposing false, nothing is released and only the flag
    /// is set.
    /// </summary>
    protected virtual void Dispose(bool isDisposing)
    {
        if (_disposed)
        {
            return;
        }

        if (isDisposing)
        {
            _subscriptions.Dispose();
            if (CameraBehavior is not null)
            {
                CameraBehavior.MediaStateChanged -= CameraMediaStateChanged;
            }
        }

        _disposed = true;
    }
    #endregion
}

/// <summary>
/// Image is filled only for Yes results from a snapshot; ShouldEdit is true when the annotate
/// button took the photo.
/// </summary>
public class CameraOverlayResult
{
    public byte[]? Image { get; set; }
    public MessageBoxResult Result { get; set; }
    public bool ShouldEdit { get; set; }
}
