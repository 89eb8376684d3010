/*
 * A WPF control that takes two canvases from its template, a main one and an edition one, and
 * hands them to an annotation manager under the context key "Main". It turns touch and mouse
 * gestures into annotation-service calls. Loaded resolves services from the MvvmCross container
 * and subscribes to service and navigation streams, and Unloaded tears those subscriptions down,
 * so gesture handlers only work between the two. Each view model added to the bound
 * AnnotationViewModels list gets an info ContentControl on the edition canvas, placed above the
 * annotation and counter-scaled by Scale. A tap that hits several annotations opens a chooser
 * menu, and multi-selection shows a separate action menu built from the selected annotations.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.Plugin.Messenger;
using LannoDor.Client;
using LannoDor.Client.Entities;
using LannoDor.Client.Entities.Annotations;
using LannoDor.Client.Extensions;
using LannoDor.Core.Extensions;
using LannoDor.Core.Helpers;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels;
using LannoDor.Core.ViewModels.Annotations;
using LannoDor.Extensions;
using LannoDor.PlatformIntegrations;
using LannoDor.Views.Viewer;
using LannoDor.Views.Viewer.Popovers;
using Point = System.Windows.Point;

namespace LannoDor.Controls.ViewerControls;

[TemplatePart(Name = MainContainerPart, Type = typeof(Canvas))]
[TemplatePart(Name = EditionContainerPart, Type = typeof(Canvas))]
public class AnnotationLayer : Control
{
    #region Constants

    /// <summary>
    /// Template part names looked up in OnApplyTemplate; the control template must name both
    /// canvases exactly like this or ValidateNotNull rejects the lookup.
    /// </summary>
    private const string MainContainerPart = "PART_MainContainer";
    private const string EditionContainerPart = "PART_EditionContainer";

    #endregion

    #region Variables

    /// <summary>
    /// Info controls currently placed on the edition canvas, one per added view model whose Content
    /// is that view model; kept in step with _editionContainer.Children so removal and rescaling
    /// can find a control by its Content reference.
    /// </summary>
    private readonly IList<ContentControl> _annotationInfos = new List<ContentControl>();
    /// <summary>
    /// One menu instance reused for multi-selection actions; DismissMultiSelectContextMenu clears
    /// its items and the build step refills them each time it is shown.
    /// </summary>
    private readonly ContextMenu _multiSelectContextMenu = new();

    /// <summary>
    /// Holds the subscriptions tied to the currently bound list. Assigning a new value disposes the
    /// previous set, which runs ClearAllAnnotationInfos and detaches every SizeChanged handler
    /// registered for that list.
    /// </summary>
    private readonly SerialDisposable _annotationInfoSubscriptions = new();
    /// <summary>
    /// Navigation appear/disappear subscriptions made in each Loaded; assigning null on unload
    /// disposes them.
    /// </summary>
    private readonly SerialDisposable _navigationSubscriptions = new();
    /// <summary>
    /// Service-stream subscriptions made in Loaded; Clear on unload disposes them and leaves the
    /// composite usable for the next Loaded.
    /// </summary>
    private readonly CompositeDisposable _subscriptions = new();

    /// <summary>
    /// True between a touch start that modified at least one annotation and its release;
    /// HandleTouchUp does nothing further when it is false.
    /// </summary>
    private bool _isManipulation;
    /// <summary>
    /// Touch device that started an annotation manipulation; while it is set, HandleTouch swallows
    /// every other touch.
    /// </summary>
    private int? _deviceId;

    /// <summary>
    /// Time of the last touch start; IsTap compares it against a 500 ms window.
    /// </summary>
    private DateTime _timeForTap;

    private Canvas _mainContainer;
    private Canvas _editionContainer;
    private IAnnotationManager _annotationManager;
    private AnnotationService _annotationService;
    private IMvxMessenger _messenger;
    private IMvxLanguageBinder _localization;

    #endregion

    #region Properties

    /// <summary>
    /// View zoom factor. A change rescales each info control by 1 / Scale so the controls shrink as
    /// the document zooms in; the default is 0.
    /// </summary>
    public static readonly DependencyProperty ScaleProperty =
        DependencyProperty.Register(nameof(Scale), typeof(double), typeof(AnnotationLayer), new PropertyMetadata(0d, OnScaleChanged));

    public static readonly DependencyProperty AnnotationInfoDataTemplateProperty =
        DependencyProperty.Register(nameof(AnnotationInfoDataTemplate), typeof(DataTemplate), typeof(AnnotationLayer), new PropertyMetadata(null));

    /// <summary>
    /// Replacing this list rebinds collection tracking through AnnotationViewModelsChanged.
    /// </summary>
    public static readonly DependencyProperty AnnotationViewModelsProperty =
        DependencyProperty.Register(nameof(AnnotationViewModels), typeof(ObservableList<AnnotationViewModel>), typeof(AnnotationLayer),
                                    new PropertyMetadata(null, AnnotationViewModelsChanged));

    public static readonly DependencyProperty DocumentProperty =
        DependencyProperty.Register(nameof(Document), typeof(Document), typeof(AnnotationLayer), new PropertyMetadata(null));

    private static void OnScaleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
        (sender as AnnotationLayer)?.UpdateAnnotationsInfoScale();
    }

    public double Scale
    {
        get => (double)GetValue(ScaleProperty);
        set => SetValue(ScaleProperty, value);
    }

    public DataTemplate AnnotationInfoDataTemplate
    {
        get => (DataTemplate)GetValue(AnnotationInfoDataTemplateProperty);
        set => SetValue(AnnotationInfoDataTemplateProperty, value);
    }

    public Document Document
    {
        get => (Document)GetValue(DocumentProperty);
        set => SetValue(DocumentProperty, value);
    }

    /// <summary>
    /// Set to the focused annotation by HandleAnnotationSelection and cleared when a multi-select
    /// tap deselects an annotation.
    /// </summary>
    public AnnotationViewModel SelectedAnnotation { get; set; }

    public bool IsDeviceCaptured => _deviceId.HasValue;

    /// <summary>
    /// Returns 0 when nothing is captured, so read IsDeviceCaptured first.
    /// </summary>
    public int CapturedDeviceId => _deviceId.GetValueOrDefault();

    /// <summary>
    /// Reads through _annotationService, which OnUnLoad sets to null, so it is only usable while
    /// the control is loaded.
    /// </summary>
    private bool CanEditOtherAnnotations => _annotationService.CanEditOtherAnnotations;

    #endregion

    #region Constructor

    static AnnotationLayer()
    {
        // Makes the theme style keyed on this type supply the template that holds the two canvas
        // parts.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(AnnotationLayer), new FrameworkPropertyMetadata(typeof(AnnotationLayer)));
    }

    #endregion

    #region Property Changed Callback

    /// <summary>
    /// Runs when the list property changes and again from OnLoad. A value that is not an
    /// ObservableList returns at once and leaves the previous list's subscriptions in place.
    /// </summary>
    private static void AnnotationViewModelsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
        if (args.NewValue is not ObservableList<AnnotationViewModel> list)
        {
            return;
        }

        var target = (AnnotationLayer)sender;
        var subscriptions = new CompositeDisposable();
        // Assigning here disposes the previous list's composite, so its info controls are removed
        // before the new list is tracked.
        target._annotationInfoSubscriptions.Disposable = subscriptions;
        // Added first, so disposing the composite both clears the info controls and unhooks the
        // SizeChanged handlers added later to the same composite.
        Disposable.Create(() => target.ClearAllAnnotationInfos()).DisposeWith(subscriptions);

        // Only collection changes are mirrored; items already in the list when it is bound get no
        // info control until they are added again.
        Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
            h => list.CollectionChanged += h,
            h => list.CollectionChanged -= h,
            DispatcherScheduler.Current
        ).Do(eventArgs => target.UpdateAnnotationsInfo(eventArgs.EventArgs, subscriptions))
         .LogException()
         .Subscribe()
         .DisposeWith(subscriptions);
    }

    private void UpdateAnnotationsInfoScale()
    {
        // Rescales every tracked info control after Scale changes.
        foreach (var info in _annotationInfos)
        {
            UpdateAnnotationInfoScale(info);
        }
    }

    /// <summary>
    /// Only controls whose LayoutTransform is a MatrixTransform, as set in UpdateAnnotationsInfo,
    /// are updated. The matrix undoes the document rotation and scales by 1 / Scale (the layer's
    /// Scale, while creation uses the view model's Scale). It then re-centres the control over the
    /// annotation. Example: annotation x from 100 to 300 and info width 80 give left = 100 + (200 -
    /// 80) / 2 = 160; annotation top 50 and info height 20 give top = 50 - 20 - 15 = 15.
    /// </summary>
    private void UpdateAnnotationInfoScale(ContentControl info)
    {
        if (info.LayoutTransform is not MatrixTransform transform)
        {
            return;
        }

        var annotation = (AnnotationViewModel)info.Content;

        var matrix = Matrix.Identity;
        matrix.RotateAt(-annotation.DocumentRotation, info.RenderSize.Height / 2, info.RenderSize.Width / 2);
        matrix.ScaleAt(1 / Scale, 1 / Scale, info.RenderSize.Height / 2, info.RenderSize.Width / 2);
        transform.Matrix = matrix;
        var topLeftPoint = annotation.TopLeftPoint.ToWindowsPoint();
        var bottomRightPoint = annotation.BottomRightPoint.ToWindowsPoint();
        // Measure runs after the new transform is set so DesiredSize reflects it before the
        // position is computed.
        info.Measure(_editionContainer.RenderSize);
        var annotationWidth = bottomRightPoint.X - topLeftPoint.X;
        var left = topLeftPoint.X + (annotationWidth - info.DesiredSize.Width) / 2;
        var top = topLeftPoint.Y - info.DesiredSize.Height - 15;
        Canvas.SetTop(info, top);
        Canvas.SetLeft(info, left);
    }

    /// <summary>
    /// Closes any open context menu on selection decorators in the edition canvas; the query is
    /// materialized with ToArray before the loop sets IsOpen.
    /// </summary>
    public void HideContextMenu()
    {
        foreach (var decorator in _editionContainer.Children.OfType<AnnotationSelectionDecorator>()
                                                   .Where(d => d.ContextMenu?.IsOpen ?? false).ToArray())
        {
            if (decorator.ContextMenu is not null)
            {
                decorator.ContextMenu.IsOpen = false;
            }
        }
    }

    public ObservableList<AnnotationViewModel> AnnotationViewModels
    {
        get => (ObservableList<AnnotationViewModel>)GetValue(AnnotationViewModelsProperty);
        set => SetValue(AnnotationViewModelsProperty, value);
    }

    /// <summary>
    /// A Reset clears all info controls and stops. Otherwise additions are handled before removals,
    /// so a Replace both adds the new item's control and removes the old one. Removal matches view
    /// models to controls by reference through Content; unmatched view models are ignored.
    /// </summary>
    private void UpdateAnnotationsInfo(NotifyCollectionChangedEventArgs args, CompositeDisposable subscription)
    {
        if (args.Action == NotifyCollectionChangedAction.Reset)
        {
            ClearAllAnnotationInfos();
            return;
        }

        if (args.NewItems != null)
        {
            // Each new view model gets a ContentControl that renders it through
            // AnnotationInfoDataTemplate. It is measured once unscaled to find the rotation
            // centre, then measured again after the transform so the final DesiredSize sets its
            // top.
            foreach (var info in args.NewItems.OfType<AnnotationViewModel>().Select(vm =>
            {
                var positionTopLeft = vm.TopLeftPoint.ToWindowsPoint();
                var positionBottomRight = vm.BottomRightPoint.ToWindowsPoint();
                var info = new ContentControl
                {
                    Content = vm,
                    ContentTemplate = AnnotationInfoDataTemplate
                };
                info.Measure(_editionContainer.RenderSize);

                var matrix = Matrix.Identity;
                matrix.RotateAt(-vm.DocumentRotation, info.DesiredSize.Height / 2, info.DesiredSize.Width / 2);
                // Uses the view model's own Scale; later rescaling through
                // UpdateAnnotationInfoScale uses the layer's Scale property instead.
                matrix.ScaleAt(1 / vm.Scale, 1 / vm.Scale, info.DesiredSize.Height / 2, info.DesiredSize.Width / 2);
                info.LayoutTransform = new MatrixTransform(matrix);
                info.Measure(_editionContainer.RenderSize);

                // Top is fixed here, 15 units above the annotation's top edge. The annotation's
                // corners are captured at creation, so moving the annotation does not move the
                // info until UpdateAnnotationInfoScale runs.
                var top = positionTopLeft.Y - info.DesiredSize.Height - 15;
                Canvas.SetTop(info, top);

                var annotationWidth = positionBottomRight.X - positionTopLeft.X;

                // Left is set whenever the control's size changes, because the centred position
                // depends on the control's final width after layout.
                void OnSizeChanged(object sender, SizeChangedEventArgs e)
                {
                    var left = positionTopLeft.X + (annotationWidth - info.DesiredSize.Width) / 2;
                    Canvas.SetLeft(info, left);
                }

                info.SizeChanged += OnSizeChanged;
                // Tied to the list's composite so the handler is detached when the list is
                // replaced or the control unloads.
                Disposable.Create(() => info.SizeChanged -= OnSizeChanged)
                          .DisposeWith(subscription);
                return info;
            }))
            {
                _annotationInfos.Add(info);
                _editionContainer.Children.Add(info);
            }
        }

        if (args.OldItems != null)
        {
            // Join pairs each removed view model with the control whose Content is the same
            // object. ToArray materializes the pairs before the loop removes from
            // _annotationInfos.
            foreach (var info in args.OldItems
                                     .OfType<AnnotationViewModel>()
                                     .Join(_annotationInfos,
                                           vm => (object)vm,
                                           control => control.Content,
                                           (left, right) => right).ToArray())
            {
                _annotationInfos.Remove(info);
                _editionContainer.Children.Remove(info);
            }
        }
    }

    /// <summary>
    /// When the edition canvas does not exist yet, nothing is removed from it, but the tracking
    /// list is still emptied.
    /// </summary>
    private void ClearAllAnnotationInfos()
    {
        foreach (var info in _annotationInfos)
        {
            if (_editionContainer == null)
            {
                break;
            }

            if (info != null)
            {
                _editionContainer.Children.Remove(info);
            }
        }

        _annotationInfos.Clear();
    }

    #endregion

    #region Overridden Methods

    /// <summary>
    /// Finds both canvases and tags the main one with a new GUID as its container id. Service
    /// resolution and subscriptions wait for Loaded, so the touch handlers depend on a prior load.
    /// </summary>
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        _mainContainer = this.FindChildControl<Canvas>(MainContainerPart).ValidateNotNull(MainContainerPart);
        _editionContainer = this.FindChildControl<Canvas>(EditionContainerPart).ValidateNotNull(EditionContainerPart);

        _mainContainer.SetValue(Behaviors.CanvasEx.ContainerIdProperty, Guid.NewGuid());

        void OnLoad(object sender, RoutedEventArgs args)
        {
            // Resolved again on every load, because OnUnLoad sets _annotationService to null.
            _annotationManager = Mvx.IoCProvider.Resolve<IAnnotationManager>();
            _annotationService = Mvx.IoCProvider.Resolve<AnnotationService>();
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            _localization = Mvx.IoCProvider.Resolve<IMvxLanguageBinder>();
            // Registers both canvases under the "Main" key that WillAppear and OnUnLoad reset.
            _annotationManager.SetAnnotationManagerContext("Main", _mainContainer, _editionContainer);

            // Every change in the selected-annotation count rebuilds the multi-select menu, which
            // returns early when multi-select is off.
            _annotationService.GetAndObserveSelectedAnnotationsCount()
                              .Subscribe(_ => ShowMultiSelectContextMenu())
                              .DisposeWith(_subscriptions);

            // Only emissions that report multi-select as enabled pass the filter.
            _annotationService.GetAndObserveMultiSelectModeEnabled()
                              .Where(x => x)
                              .Subscribe(_ => ResetContextMenuToMultiSelect())
                              .DisposeWith(_subscriptions);

            // Appear events for the enclosing DocumentViewerView or for any SelectPhotoView
            // re-register annotations with the manager; disappear events are handled only for the
            // enclosing viewer. The parent lookup is repeated for each event.
            var navigationSubscriptions = new CompositeDisposable();
            WpfViewPresenter.ObserveWillAppear()
                            .Where(element => this.FindParentControl<DocumentViewerView>() == element ||
                                              element is SelectPhotoView)
                            .Do(WillAppear)
                            .LogException()
                            .Subscribe()
                            .DisposeWith(navigationSubscriptions);

            WpfViewPresenter.ObserveWillDisappear()
                            .Where(element => this.FindParentControl<DocumentViewerView>() == element)
                            .Do(WillDisappear)
                            .LogException()
                            .Subscribe()
                            .DisposeWith(navigationSubscriptions);

            _navigationSubscriptions.Disposable = navigationSubscriptions;

            // After OnUnLoad the serial disposable is emptied, so a later load rebinds the
            // still-set list here. A list already bound before the first load keeps its existing
            // tracking.
            if (_annotationInfoSubscriptions.Disposable == null && AnnotationViewModels != null)
            {
                AnnotationViewModelsChanged(this, new DependencyPropertyChangedEventArgs(AnnotationViewModelsProperty, null, AnnotationViewModels));
            }
        }

        Loaded += OnLoad;

        void OnUnLoad(object sender, RoutedEventArgs args)
        {
            // Resets the manager context and drops the service, list tracking, navigation and
            // stream subscriptions, and the multi-select menu.
            _annotationManager.Reset("Main");
            _annotationService = null;
            _annotationInfoSubscriptions.Disposable = null;
            _navigationSubscriptions.Disposable = null;
            _subscriptions.Clear();
            DismissMultiSelectContextMenu();
        }

        Unloaded += OnUnLoad;
    }

    /// <summary>
    /// Returns true when the touch start modified at least one annotation, meaning the layer owns
    /// the gesture; in scroll mode it returns false without touching state. Holding Ctrl enables
    /// multi-select unless measure mode is on. The edition container animation is switched on
    /// before ReceiveTouch and back off when nothing was modified. A null ModifiedAnnotations
    /// counts as empty.
    /// </summary>
    public bool HandleSelectedAnnotationStart(Point point)
    {
        // Prioritize panning/scrolling
        if (_annotationService.InScrollMode)
        {
            return false;
        }

        _annotationManager.SetEditionContainerAnimationState(true);

        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
        {
            if (!_annotationService.IsMeasureMode)
            {
                _annotationService.EnableMultiSelect();
            }
        }

        var touchResult = _annotationService.ReceiveTouch(point.ToAnnotationPoint(), TouchState.Started);
        _isManipulation = (touchResult.ModifiedAnnotations ?? []).Safe().Any();
        if (_isManipulation)
        {
            // Starts the tap window from the moment the manipulation begins.
            _timeForTap = DateTime.Now;
        }
        else
        {
            _annotationManager.SetEditionContainerAnimationState(false);
        }

        return _isManipulation;
    }

    /// <summary>
    /// While a device is captured, every touch returns true, so further fingers are swallowed. The
    /// start time is recorded before the start is tested, and the device is captured only when the
    /// start is handled.
    /// </summary>
    public bool HandleTouch(TouchEventArgs e)
    {
        if (_deviceId.HasValue)
        {
            return true;
        }

        var tp = e.GetTouchPoint(this);
        var point = tp.Position;
        _timeForTap = DateTime.Now;

        if (!HandleSelectedAnnotationStart(point))
        {
            return false;
        }

        _deviceId = e.TouchDevice.Id;
        return true;
    }

    /// <summary>
    /// Clears the capture and manipulation flag without notifying the service.
    /// </summary>
    public void HandleManipulationCancelled()
    {
        _deviceId = null;
        _isManipulation = false;
    }

    /// <summary>
    /// Translates the manipulation origin from the manipulation container's coordinates into this
    /// layer's before the shared release handling. Afterwards it clears the focused annotation's
    /// modified flag.
    /// </summary>
    public void HandleTouchUp(ManipulationCompletedEventArgs e)
    {
        var point = ((FrameworkElement)e.ManipulationContainer)
                   .TranslatePoint(e.ManipulationOrigin, this);

        HandleTouchUp(e, point);

        _annotationService.FocusedAnnotation?.SetModified(false);
    }

    public void HandleTouchUp(TouchEventArgs e)
    {
        // Touch release path; the position comes from the touch device relative to this layer.
        var tp = e.TouchDevice.GetTouchPoint(this);
        HandleTouchUp(e, tp.Position);
    }

    /// <summary>
    /// Count mode takes part in tap and selection decisions only while it is not paused.
    /// </summary>
    private bool IsCountActive()
    {
        return _annotationService.IsCountMode && !_annotationService.IsCountPaused;
    }


    /// <summary>
    /// A release counts as a tap when it comes within 500 ms of the last start, with no tool in the
    /// Selected state and count not active. Example: start at t, release at t + 300 ms with
    /// NotSelected gives a tap; a release at t + 600 ms does not.
    /// </summary>
    private bool IsTap()
    {
        return DateTime.Now - _timeForTap < TimeSpan.FromMilliseconds(500)
            && _annotationService.AnnotationSelectedState == AnnotationToolState.NotSelected
            && !IsCountActive();
    }

    /// <summary>
    /// Always releases the device capture first. Without an active manipulation it stops there.
    /// </summary>
    public void HandleTouchUp(RoutedEventArgs e, Point point)
    {
        _deviceId = null;

        if (!_isManipulation)
        {
            return;
        }

        _isManipulation = false;
        // Sampled once and used both for the tap test and for the final selection decision.
        var wasResizingRotatingOrMoving = _annotationService.FocusedAnnotation?.IsResizing == true
                                            || _annotationService.FocusedAnnotation?.IsMoving == true
                                            || _annotationService.FocusedAnnotation?.IsRotating == true;


        // Finish ManipulationStarted if we are in a Tap (instead of a Hold)
        if (IsTap() && !wasResizingRotatingOrMoving)
        {
            // Tell WPF that we are handling the gesture
            e.Handled = true;
            // The tap path selects without sending Released to the service and returns before the
            // animation state is switched off.
            HandleAnnotationSelectionIfNeeded(point);
            return;
        }

        _annotationManager.SetEditionContainerAnimationState(false);

        // In select or scroll modes the release is not forwarded to the service and no selection
        // follows.
        if (_annotationService.Mode == EditionMode.Select ||
            _annotationService.Mode == EditionMode.Scroll ||
            _annotationService.InScrollMode)
        {
            return;
        }

        // The event is marked handled only when the release modified at least one annotation.
        var touchResult = _annotationService.ReceiveTouch(point.ToAnnotationPoint(), TouchState.Released);

        // Tell WPF that we are handling the gesture
        e.Handled = (touchResult.ModifiedAnnotations ?? []).Safe().Any();

        if (!wasResizingRotatingOrMoving)
        {
            HandleAnnotationSelectionIfNeeded(point);
        }

        _annotationService.FocusedAnnotation?.SetModified(false);
    }

    /// <summary>
    /// Checks run in this order: the selection guards, then the optional override, where a true
    /// result skips default selection, then Ctrl for multi-select. It then clears any previous
    /// chooser items and focus and re-checks scroll mode. A tapped touch hitting more than one
    /// annotation opens the chooser; otherwise the first modified annotation, or null, is selected.
    /// </summary>
    public void HandleAnnotationSelectionIfNeeded(Point hitPoint, Func<bool> selectionActionOverride = null)
    {
        // Only select the annotation when the measurement tool flow is not active
        if (PreventSelectionOnTap())
        {
            return;
        }

        if (selectionActionOverride != null && selectionActionOverride()) { return; }

        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
        {
            if (!_annotationService.IsMeasureMode)
            {
                _annotationService.EnableMultiSelect();
            }
        }

        // If there are existing menu items from the last selection, we reset by removing them
        if (ContextMenu?.Items?.Count > 0)
        {
            // Items left from an earlier chooser mean a previous selection; clearing them also
            // clears the focused annotation.
            ContextMenu?.Items?.Clear();
            _annotationService.FocusedAnnotation = null;
        }

        // Prior to this method being called from the wpf touch/mouse event, the system evaluates
        // the state of InScrollMode as being initially true when the user touches same tap to 
        // click on the document, causing the click event to be intercepted and ignored.  Re-evaluating
        // the state of InScrollMode to determine if it has truly changed states.
        if (_annotationService.InScrollMode)
        {
            return;
        }

        var result = _annotationService.HandleTouch(hitPoint.ToAnnotationPoint(), TouchState.Tapped);
        var touchedAnnotations = result.TouchedAnnotations.ToArray();
        if (touchedAnnotations.Length > 1)
        {
            SelectAnnotationWhenMultiple(touchedAnnotations, hitPoint);
            return;
        }

        HandleAnnotationSelection(result.ModifiedAnnotations?.FirstOrDefault());
    }

    /// <summary>
    /// A null annotation only clears the estimate popup. For an annotation the user may not edit, a
    /// read-only view is shown for hyperlinks, files, issues and workflows, and the annotation is
    /// focused. With multi-select on, tapping an already selected annotation unfocuses and
    /// deselects it. Otherwise it is focused unless a tool is in the Selected state.
    /// </summary>
    private void HandleAnnotationSelection(AnnotationViewModel annotation)
    {
        if (annotation == null)
        {
            AnnotationSelectionDecorator.EstimatePopupAnnotation = null;
            return;
        }

        if (!(CanEditOtherAnnotations || annotation.IsOwner))
        {
            if (annotation.AnnotationType == AnnotationType.Hyperlink)
            {
                _annotationService.ShowViewHyperlink(annotation, false);
            }
            else if (annotation.AnnotationType == AnnotationType.File)
            {
                _annotationService.ShowSelectPhoto(annotation, false, false);
            }
            else if (annotation.AnnotationType == AnnotationType.Issue)
            {
                _annotationService.ShowIssue(annotation, false, false);
            }
            else if (annotation.AnnotationType == AnnotationType.Workflow)
            {
                _annotationService.ShowWorkflow(annotation, false);
            }

            annotation.SetState(AnnotationState.Focused, true);
            return;
        }

        if (_annotationService.Multiselect && annotation.IsSelected)
        {
            annotation.SetState(AnnotationState.Unfocused, true);
            _annotationService.FocusedAnnotation = null;
            SelectedAnnotation = null;
            _annotationService.RefreshSelectedAnnotations();
        }
        else
        {
            if (_annotationService.AnnotationSelectedState != AnnotationToolState.Selected)
            {
                annotation.SetState(AnnotationState.Focused, true);
                _annotationService.FocusedAnnotation = annotation;
                SelectedAnnotation = annotation;
                _annotationService.RefreshSelectedAnnotations();
            }
        }
    }

    /// <summary>
    /// Selection is blocked in calibration (a tool in the Selected state), while a focused polyline
    /// annotation is drawing or focused, while count is active, or while the focused annotation has
    /// unsaved modifications. Any one of these is enough.
    /// </summary>
    private bool PreventSelectionOnTap()
    {
        var inCallibrationMode = _annotationService.AnnotationSelectedState == AnnotationToolState.Selected;
        var inLineMeasurementMode = _annotationService.FocusedAnnotation?.HasPolylineBehavior == true &&
                                    (_annotationService.FocusedAnnotation?.State == AnnotationState.Drawing ||
                                     _annotationService.FocusedAnnotation?.State == AnnotationState.Focused);

        var lineMeasurementHasModifications = _annotationService.FocusedAnnotation?.Modified == true;

        return inCallibrationMode || inLineMeasurementMode || IsCountActive() || lineMeasurementHasModifications;
    }

    /// <summary>
    /// Builds a fresh chooser menu, assigns it as this layer's ContextMenu and opens it at the
    /// pointer. Items are grouped by annotation type and numbered by Id within a group.
    /// </summary>
    private void SelectAnnotationWhenMultiple(AnnotationViewModel[] touchedAnnotations, Point hitPoint)
    {
        ContextMenu = new ContextMenu
        {
            StaysOpen = false,
            Placement = PlacementMode.MousePoint
        };

        ContextMenu.Closed += ContextMenuOnClosed;
        ContextMenu.MouseDown += HandleMiddleButton;
        ContextMenu.MouseUp += HandleMiddleButton;
        ContextMenu.MouseWheel += HandleScrollWheel;

        // GroupBy keeps groups in the order their first member appears in touchedAnnotations.
        var annotationGroups = touchedAnnotations.GroupBy(ann => ann.AnnotationType).ToArray(); // easier to look at with a debugger if ToArray()
        var documentViewModel = (BaseViewModel)DataContext;

        foreach (var annotationGroup in annotationGroups)
        {
            // Falls back to "Markup" when the type name has no localization.
            var type = documentViewModel.Localize(annotationGroup.Key.ToString()) ?? "Markup";
            var multiple = annotationGroup.Count() > 1;
            var differentColor = annotationGroup.Select(ann => ann.Color).Distinct().Count() > 1;

            foreach (var annotation in annotationGroup.OrderBy(ann => ann.Id).Select((ann, ind) => new { ann, ind }))
            {
                // Naming: a group of several with mixed colours gives "Type 1 (colour)"; a single
                // item in a group with mixed colours gives "Type (colour)"; several of the same
                // colour give "Type 1", "Type 2"; otherwise just "Type". Numbers are 1-based in Id
                // order, so two items with Ids 7 and 3 become 1 for Id 3 and 2 for Id 7.
                var name = differentColor && multiple
                               ? $"{type} {annotation.ind + 1} ({annotation.ann.Color.GetName(documentViewModel.CurrentLanguage)})"
                               : differentColor
                                   ? type + " (" + annotation.ann.Color.GetName(documentViewModel.CurrentLanguage) + ")"
                                   : multiple
                                       ? $"{type} {annotation.ind + 1}"
                                       : type;

                var item = new MenuItem { Header = name, DataContext = annotation.ann, StaysOpenOnClick = false };
                item.PreviewMouseLeftButtonUp += MenuItem_Click;
                // A null item follows each menu item as a separator, so the list always ends with
                // one.
                ContextMenu.Items.Add(item);

                // handling last item seperator
                ContextMenu.Items.Add(null);
            }
        }

        // Removes the trailing separator so the menu does not end with one.
        if (ContextMenu.Items.OfType<object>().LastOrDefault() is null)
        {
            ContextMenu.Items.RemoveAt(ContextMenu.Items.Count - 1);
        }

        // Styling based on position in the list - can be done in xaml w/converter as well
        var first = ContextMenu.Items.OfType<MenuItem>().First();
        var cornerRadius = ContextMenu.Items.Count > 1
                               ? new CornerRadius(8, 0, 0, 8)
                               : new CornerRadius(8, 8, 8, 8);

        // With several entries the first item's left corners are rounded and, below, the last
        // item's right corners; a lone item is rounded on all four.
        first.SetValue(Border.CornerRadiusProperty, cornerRadius);

        if (ContextMenu.Items.Count > 1)
        {
            var last = ContextMenu.Items.OfType<MenuItem>().Last();
            last.SetValue(Border.CornerRadiusProperty, new CornerRadius(0, 8, 8, 0));
        }

        // Opened before the offset math so ActualHeight and the menu's screen position are
        // available.
        ContextMenu.UpdateLayout();
        ContextMenu.IsOpen = true;

        // Place menu info box below touch point
        ContextMenu.StaysOpen = true;
        // Offsets are computed from the hit point and the opened menu's origin, both in
        // main-window coordinates. Horizontal moves by half the x gap. Vertical: a hit point 40
        // above the menu gives -40; one below the menu's top moves the menu up by its own height.
        var pt = TranslatePoint(hitPoint, Application.Current.MainWindow);
        var offset = ContextMenu.TranslatePoint(new Point(0, 0), Application.Current.MainWindow);
        var xOffset = pt.X - offset.X;
        var yOffset = pt.Y - offset.Y;
        ContextMenu.HorizontalOffset = xOffset / 2.0f;
        ContextMenu.VerticalOffset = yOffset < 0 ? yOffset : -ContextMenu.ActualHeight;

        var doc = this.FindParentControl<DocumentViewer>();

        // Copy, paste, cut, delete, select-all, escape and undo/redo shortcuts are routed to the
        // enclosing DocumentViewer's commands while the chooser has keyboard focus.
        var pasteBinding = new InputBinding(doc.PasteCommand, new KeyGesture(Key.V, ModifierKeys.Control));
        var copyBinding = new InputBinding(doc.CopyCommand, new KeyGesture(Key.C, ModifierKeys.Control));
        var cutBinding = new InputBinding(doc.CutCommand, new KeyGesture(Key.X, ModifierKeys.Control));
        var deleteBinding = new InputBinding(doc.DeleteCommand, new KeyGesture(Key.Delete));
        var multiSelectBinding = new InputBinding(doc.SelectAllCommand, new KeyGesture(Key.A, ModifierKeys.Control));
        var discardMultiSelectBinding = new InputBinding(doc.DiscardMultiSelectCommand, new KeyGesture(Key.Escape));

        ContextMenu?.InputBindings.Add(pasteBinding);
        ContextMenu?.InputBindings.Add(copyBinding);
        ContextMenu?.InputBindings.Add(cutBinding);
        ContextMenu?.InputBindings.Add(deleteBinding);
        ContextMenu?.InputBindings.Add(multiSelectBinding);
        ContextMenu?.InputBindings.Add(discardMultiSelectBinding);
        ContextMenu?.InputBindings.AddRange(doc.CreateUndoRedoInputBindings());
    }

    /// <summary>
    /// Re-raises wheel input on a Grid inside the enclosing DocumentViewer so the document keeps
    /// scrolling while the chooser is open; nothing happens when either lookup finds nothing.
    /// </summary>
    private void HandleScrollWheel(object sender, MouseWheelEventArgs e)
    {
        var rootGrid = this.FindParentControl<DocumentViewer>()?.FindChildControl<Grid>("");
        var eventArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
        {
            RoutedEvent = Mouse.MouseWheelEvent,
            Source = this
        };

        rootGrid?.RaiseEvent(eventArgs);
    }

    /// <summary>
    /// Forwards only middle-button presses and releases to the same Grid as preview down or up
    /// events, chosen by the current middle-button state.
    /// </summary>
    private void HandleMiddleButton(object sender, MouseButtonEventArgs e)
    {
        if (e is { ChangedButton: MouseButton.Middle })
        {
            var rootGrid = this.FindParentControl<DocumentViewer>()?.FindChildControl<Grid>("");

            var eventArgs = new MouseButtonEventArgs(e.MouseDevice, 0, MouseButton.Middle)
            {
                RoutedEvent = (e.MiddleButton == MouseButtonState.Pressed)
                                  ? Mouse.PreviewMouseDownEvent
                                  : Mouse.PreviewMouseUpEvent,
                Source = this
            };

            rootGrid?.RaiseEvent(eventArgs);
        }
    }

    /// <summary>
    ///     Removes binding colleciton from context menu on closed
    /// </summary>
    private void ContextMenuOnClosed(object o, RoutedEventArgs routedEventArgs)
    {
        if (o is not ContextMenu contextMenu)
        {
            return;
        }

        // Runs once per built chooser: it removes the shortcuts and every handler added in
        // SelectAnnotationWhenMultiple. The menu itself stays assigned until the next selection
        // clears its items.
        contextMenu.InputBindings.Clear();
        contextMenu.Closed -= ContextMenuOnClosed;
        contextMenu.MouseDown -= HandleMiddleButton;
        contextMenu.MouseUp -= HandleMiddleButton;
        contextMenu.MouseWheel -= HandleScrollWheel;
    }

    private void MenuItem_Click(object sender, MouseButtonEventArgs e)
    {
        // Choosing an entry selects that annotation through the same path as a single tap.
        var annotation = (sender as MenuItem)?.DataContext as AnnotationViewModel;
        HandleAnnotationSelection(annotation);
    }

    /// <summary>
    /// Re-registers the canvases under "Main" and adds the annotations of every layer that has any,
    /// with each layer's id and visibility, then redraws.
    /// </summary>
    public void WillAppear(FrameworkElement element)
    {
        _annotationManager.Reset("Main");
        _annotationManager.SetAnnotationManagerContext("Main", _mainContainer, _editionContainer);

        foreach (var layer in _annotationService.AllLayers.Where(l => l.Annotations.Any()))
        {
            var annotations = layer.Annotations.ToArray();
            _annotationManager.Add(annotations, layer.Id, layer.IsVisible);
        }

        _annotationManager.RedrawAll("Main");
    }

    public void WillDisappear(FrameworkElement element)
    {
        // Resets the "Main" context with the flag set, unlike the plain resets in WillAppear and
        // OnUnLoad.
        _annotationManager.Reset("Main", true);
    }

    /// <summary>
    /// Skipped while Ctrl is held, so Ctrl-clicking to extend a selection neither closes other
    /// menus nor rebuilds this one.
    /// </summary>
    private void ResetContextMenuToMultiSelect()
    {
        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
        {
            return;
        }

        // Close context menu
        _messenger.Publish(new CloseContextMenuMessage(this));

        ShowMultiSelectContextMenu();
    }

    /// <summary>
    ///     Populates a context menu of actions that can be performed on the selected annotations
    /// </summary>
    private void ShowMultiSelectContextMenu()
    {
        if (!_annotationService.Multiselect)
        {
            return;
        }

        DismissMultiSelectContextMenu();
        var documentMarkupEditorAnnotationItems = _annotationService.SelectedAnnotations.Safe().ToArray();
        if (documentMarkupEditorAnnotationItems.None()
         || documentMarkupEditorAnnotationItems.Any(a => a.AnnotationType.IsTakeOffAnnotation()))
        {
            return;
        }

        BuildMultiSelectContextMenu(documentMarkupEditorAnnotationItems);
        PlaceMultiSelectContextMenu();
    }

    private void DismissMultiSelectContextMenu()
    {
        // Closes the menu and empties it; the instance is kept for the next build.
        _multiSelectContextMenu.IsOpen = false;
        _multiSelectContextMenu.Items.Clear();
    }

    /// <summary>
    /// Edit actions need permission to edit others' annotations or ownership of every selected one.
    /// The measure-group action appears only when all are measures and change-layer only when none
    /// are, so a mixed set gets neither. Public/private also needs the service permission and
    /// ownership of all.
    /// </summary>
    private void BuildMultiSelectContextMenu(AnnotationViewModel[] annotations)
    {
        var canEditOtherAnnotations = CanEditOtherAnnotations || annotations.All(a => a.IsOwner);

        if (canEditOtherAnnotations)
        {
            // Measure annotations never get a menu item for "change layer", there is already modifications going on to move them around
            if (annotations.All(a => a.IsMeasure))
            {
                AddContextMenuItem("contextmenu_annotation_measuregroup", ChangeGroupItem_Click,
                                   staysOpenOnClick: false);
                AddSeparator();
            }
            else if (annotations.None(a => a.IsMeasure))
            {
                AddContextMenuItem("contextmenu_annotation_changelayer", ChangeLayerItem_Click,
                                   staysOpenOnClick: false);
                AddSeparator();
            }

            if (_annotationService.CanMakePublicOrPrivate)
            {
                if (annotations.All(a => a.IsOwner))
                {
                    if (annotations.All(a => a.IsMeasure))
                    {
                        AddPublicPrivateMeasureContextMenuItem();
                    }
                    else if (annotations.All(a => !a.IsCount && !a.IsMeasure))
                    {
                        if (annotations.All(a => a.Layer.IsPrivateDefault))
                        {
                            AddContextMenuItem("contextmenu_annotation_make_public", MakePublicItem_Click, false);
                            AddSeparator();
                        }
                        else if (annotations.All(a => a.Layer.IsPublicDefault))
                        {
                            AddContextMenuItem("contextmenu_annotation_make_private", MakePrivateItem_Click, false);
                            AddSeparator();
                        }
                    }
                }
            }

            // Override is offered only for a single line-measure annotation.
            if (annotations.Length == 1)
            {
                if (annotations.All(a => a.IsLineMeasure))
                {
                    AddContextMenuItem("contextmenu_annotation_override", OverrideMeasure_Click, false);
                    AddSeparator();
                }
            }

            // Close is offered when any closable annotation is still open; otherwise Reopen is
            // shown, including when none can be closed.
            if (annotations.Where(a => !a.CannotBeClosed).Any(a => !a.IsClosed))
            {
                AddContextMenuItem("contextmenu_annotation_close", CloseMenuItem_Click, false);
            }
            else
            {
                AddContextMenuItem("contextmenu_annotation_reopen", ReopenMenuItem_Click, false);
            }
        }

        // Copy needs at least one copyable annotation; cut also needs edit rights and no issue
        // annotations in the selection.
        if (annotations.Any(a => !a.CannotBeCopied))
        {
            AddSeparator();
            AddContextMenuItem("contextmenu_annotation_copy", CopyMenuItem_Click, false);
            if (canEditOtherAnnotations)
            {
                //cut does not perform like copy at the moment
                if (!annotations.Any(a => a.IsIssue))
                {
                    AddSeparator();
                    AddContextMenuItem("contextmenu_annotation_cut", CutMenuItem_Click, false);
                }
            }
        }

        if (canEditOtherAnnotations)
        {
            if (annotations.Any(a => !a.CannotBeDeleted))
            {
                AddSeparator();
                AddContextMenuItem("contextmenu_annotation_delete", RemoveMenuItem_Click, false);
            }

            // Fill or unfill is offered only when every annotation supports filling; unfill when
            // all are already filled.
            if (annotations.All(a => a.HasFillBehavior))
            {
                AddSeparator();
                if (annotations.All(a => a.IsFilled))
                {
                    AddContextMenuItem("contextmenu_annotation_unfill", UnFillAnnotations_Click, false);
                }
                else
                {
                    AddContextMenuItem("contextmenu_annotation_fill", FillAnnotations_Click, false);
                }
            }
        }
    }

    /// <summary>
    /// Reads the service's current selection rather than the array passed to the builder. It offers
    /// make-public when all are in the default group and the private default layer, and
    /// make-private when all are in the default group and the public default layer.
    /// </summary>
    private void AddPublicPrivateMeasureContextMenuItem()
    {
        if (_annotationService.CanMakePublicOrPrivate)
        {
            if (_annotationService.SelectedAnnotations.All(it => it.Group.IsDefault && it.Layer.IsPrivateDefault))
            {
                AddContextMenuItem("contextmenu_annotation_make_public", MakePublicGroupItem_Click, false);
                AddSeparator();
            }
            else if (_annotationService.SelectedAnnotations.All(it => it.Group.IsDefault && it.Layer.IsPublicDefault))
            {
                AddContextMenuItem("contextmenu_annotation_make_private", MakePrivateGroupItem_Click, false);
                AddSeparator();
            }
        }
    }

    /// <summary>
    /// Positions the menu relative to the DocumentViewerView found in the main window. It is opened
    /// and laid out first so its size is known. Example: viewer 1200 wide, menu 400 wide and 60
    /// high give horizontal offset 400 and vertical offset 90 + 30 = 120.
    /// </summary>
    private void PlaceMultiSelectContextMenu()
    {
        var documentViewerView = Application.Current.MainWindow.FindChildControl<DocumentViewerView>();
        _multiSelectContextMenu.Placement = PlacementMode.Relative;
        _multiSelectContextMenu.PlacementTarget = documentViewerView;
        _multiSelectContextMenu.PlacementRectangle = Rect.Empty;
        _multiSelectContextMenu.IsOpen = true;
        _multiSelectContextMenu.UpdateLayout();
        _multiSelectContextMenu.VerticalOffset = 90 + _multiSelectContextMenu.ActualHeight / 2;
        _multiSelectContextMenu.HorizontalOffset = (documentViewerView.ActualWidth - _multiSelectContextMenu.ActualWidth) / 2;
    }

    /// <summary>
    /// The header is the localized text for menuKey unless localizeMenuItem is false. Actions fire
    /// on the left button's preview release.
    /// </summary>
    private void AddContextMenuItem(string menuKey, MouseButtonEventHandler clickHandler,
                                    bool staysOpenOnClick, bool localizeMenuItem = true)
    {
        var menuItem = new MenuItem
        {
            StaysOpenOnClick = staysOpenOnClick,
            Header = localizeMenuItem
                         ? _localization.GetText(menuKey)
                         : menuKey
        };
        menuItem.PreviewMouseLeftButtonUp += clickHandler;
        _multiSelectContextMenu.Items.Add(menuItem);
    }

    /// <summary>
    /// A null item acts as a separator; none is added to an empty menu, so the menu never starts
    /// with one.
    /// </summary>
    protected void AddSeparator()
    {
        if (_multiSelectContextMenu.Items.Count != 0)
        {
            _multiSelectContextMenu.Items.Add(null);
        }
    }

    /// <summary>
    /// Switches the service into change-layer mode and leaves the menu open.
    /// </summary>
    private void ChangeLayerItem_Click(object sender, RoutedEventArgs routedEventArgs)
    {
        _annotationService.EnableAnnotationChangeLayerMode();
    }

    /// <summary>
    /// Switches the service into measure-group change mode and leaves the menu open.
    /// </summary>
    private void ChangeGroupItem_Click(object sender, RoutedEventArgs routedEventArgs)
    {
        _annotationService.EnableAnnotationChangeMeasureGroupMode();
    }

    private void MakePublicItem_Click(object sender, RoutedEventArgs e)
    {
        _annotationService.MakePublic(_annotationService.SelectedAnnotations, true);
        DismissMultiSelectContextMenu();
    }

    private void MakePrivateItem_Click(object sender, RoutedEventArgs e)
    {
        _annotationService.MakePrivate(_annotationService.SelectedAnnotations, true);
        DismissMultiSelectContextMenu();
    }

    /// <summary>
    /// Opens the override accessory for the first selected annotation and leaves the menu open.
    /// </summary>
    private void OverrideMeasure_Click(object sender, RoutedEventArgs e)
    {
        _annotationService.ShowMeasureOverrideAccessory(_annotationService.SelectedAnnotations.FirstOrDefault());
    }

    private void MakePrivateGroupItem_Click(object sender, RoutedEventArgs e)
    {
        _annotationService.MakePrivateGroup(_annotationService.SelectedAnnotations, true);
        DismissMultiSelectContextMenu();
    }

    private void MakePublicGroupItem_Click(object sender, RoutedEventArgs e)
    {
        _annotationService.MakePublicGroup(_annotationService.SelectedAnnotations, true);
        DismissMultiSelectContextMenu();
    }

    private void ReopenMenuItem_Click(object sender, MouseButtonEventArgs e)
    {
        _annotationService.Reopen(_annotationService.SelectedAnnotations, true);
        DismissMultiSelectContextMenu();
    }

    private void CloseMenuItem_Click(object sender, MouseButtonEventArgs e)
    {
        _annotationService.Close(_annotationService.SelectedAnnotations, true);
        DismissMultiSelectContextMenu();
    }

    /// <summary>
    /// Deleting also turns multi-select off before the menu is dismissed.
    /// </summary>
    private void RemoveMenuItem_Click(object sender, MouseButtonEventArgs e)
    {
        _annotationService.DeleteAnnotations(_annotationService.SelectedAnnotations);
        _annotationService.DisableMultiSelect();
        DismissMultiSelectContextMenu();
    }

    private void FillAnnotations_Click(object sender, MouseButtonEventArgs e)
    {
        _annotationService.FillAnnotations(_annotationService.SelectedAnnotations, true);
        DismissMultiSelectContextMenu();
    }

    private void UnFillAnnotations_Click(object sender, MouseButtonEventArgs e)
    {
        _annotationService.FillAnnotations(_annotationService.SelectedAnnotations, false);
        DismissMultiSelectContextMenu();
    }

    private void CutMenuItem_Click(object sender, MouseButtonEventArgs e)
    {
        // Marks the selection as cut through the service, then dismisses the menu.
        _annotationService.SetCutAnnotation(_annotationService.SelectedAnnotations);
        DismissMultiSelectContextMenu();
    }

    private void CopyMenuItem_Click(object sender, MouseButtonEventArgs e)
    {
        // Hands the selection to the service as copied, then dismisses the menu.
        _annotationService.SetCopiedAnnotation(_annotationService.SelectedAnnotations);
        DismissMultiSelectContextMenu();
    }

    #endregion
}
