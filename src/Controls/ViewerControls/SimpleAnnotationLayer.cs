/*
 * A WPF control that supplies two template canvases, one for showing annotations and one for
 * editing them, and connects them to an annotation manager resolved from the MvvmCross container
 * on each load. Touch input comes in through the public handlers. HandleTouchDown starts a
 * manipulation through HandleSelectedAnnotationStart or tries a selection, HandleTouchMoved
 * forwards moves, and HandleTouchUp decides between a tap and the end of a manipulation. The
 * fields _isManipulation, _deviceId and _timeForTap carry that state from one call to the next.
 * When a single tap hits several annotations and no tool type is active, a context menu lets the
 * user pick one. In read-only mode the bound annotation collection is mirrored into the manager
 * through one replaceable subscription.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using MvvmCross;
using LannoDor.Behaviors;
using LannoDor.Client;
using LannoDor.Client.Entities;
using LannoDor.Client.Entities.Annotations;
using LannoDor.Core;
using LannoDor.Core.Extensions;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels;
using LannoDor.Core.ViewModels.Annotations;
using LannoDor.Core.ViewModels.Viewer;
using LannoDor.Extensions;
using Point = System.Windows.Point;

namespace LannoDor.Controls.ViewerControls;

/// <summary>
/// OnApplyTemplate looks up both canvases by these names and passes each through ValidateNotNull
/// before using it.
/// </summary>
[TemplatePart(Name = MainContainerPart, Type = typeof(Canvas))]
[TemplatePart(Name = EditionContainerPart, Type = typeof(Canvas))]
public class SimpleAnnotationLayer : Control
{
    private const string MainContainerPart = "PART_MainContainer";
    private const string EditionContainerPart = "PART_EditionContainer";

    /// <summary>
    /// The default of 0 reaches the manager as 1, because SetAnnotationContainers maps a zero scale
    /// to 1.
    /// </summary>
    public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register(
        "Scale",
        typeof(double),
        typeof(SimpleAnnotationLayer),
        new(0.0)
    );

    public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
        nameof(ViewModel),
        typeof(SimpleLayersViewModel),
        typeof(SimpleAnnotationLayer),
        new(default(SimpleLayersViewModel))
    );

    /// <summary>
    /// When false, Loaded creates no context and every input handler returns before calling the
    /// manager or the view model.
    /// </summary>
    public static readonly DependencyProperty EnableAnnotationManagerProperty = DependencyProperty.Register(
        nameof(EnableAnnotationManager),
        typeof(bool),
        typeof(SimpleAnnotationLayer),
        new(true)
    );

    /// <summary>
    /// A change runs IsAnnotationsReadOnlyChanged, which can start mirroring the collection.
    /// </summary>
    public static readonly DependencyProperty IsAnnotationReadOnlyProperty = DependencyProperty.Register(
        name: nameof(IsAnnotationReadOnly),
        propertyType: typeof(bool),
        ownerType: typeof(SimpleAnnotationLayer),
        new(defaultValue: false, IsAnnotationsReadOnlyChanged));

    /// <summary>
    /// A change runs AnnotationsChanged, which drops the old collection's subscription and may
    /// observe the new one.
    /// </summary>
    public static readonly DependencyProperty AnnotationViewModelsProperty = DependencyProperty.Register(
        name: nameof(AnnotationViewModels),
        propertyType: typeof(ObservableList<AnnotationViewModel>),
        ownerType: typeof(SimpleAnnotationLayer),
        new(defaultValue: null, AnnotationsChanged)
    );

    public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register(
        name: nameof(Document),
        propertyType: typeof(Document),
        ownerType: typeof(SimpleAnnotationLayer),
        new(defaultValue: null)
    );

    /// <summary>
    /// Set when a touch start's hit test reports modified annotations. HandleTouchUp and
    /// HandleManipulationCancelled clear it.
    /// </summary>
    private bool _isManipulation;
    /// <summary>
    /// Holds the id of the touch device that started a manipulation, or null when none is captured.
    /// </summary>
    private int? _deviceId;
    /// <summary>
    /// Holds the time of the last touch down or manipulation start. IsTap measures the 500 ms
    /// window from this value.
    /// </summary>
    private DateTime _timeForTap;

    private Canvas _mainContainer;
    private Canvas _editionContainer;

    /// <summary>
    /// Assigning a new disposable disposes the previous one, so at most one collection subscription
    /// is live. A null Disposable means the collection is not being observed.
    /// </summary>
    private readonly SerialDisposable _annotationsSubscription = new();

    private IAnnotationManager _annotationManager;

    public double Scale
    {
        get => (double)GetValue(ScaleProperty);
        set => SetValue(ScaleProperty, value);
    }

    public SimpleLayersViewModel ViewModel
    {
        get => (SimpleLayersViewModel)GetValue(ViewModelProperty);
        set => SetValue(ViewModelProperty, value);
    }

    public bool EnableAnnotationManager
    {
        // Returns false if the stored value is not a bool.
        get => GetValue(EnableAnnotationManagerProperty) as bool? ?? default;
        set => SetValue(EnableAnnotationManagerProperty, value);
    }

    public bool IsAnnotationReadOnly
    {
        get => GetValue(IsAnnotationReadOnlyProperty) as bool? ?? default;
        set => SetValue(IsAnnotationReadOnlyProperty, value);
    }

    public Document Document
    {
        get => (Document)GetValue(DocumentProperty);
        set => SetValue(DocumentProperty, value);
    }

    public ObservableList<AnnotationViewModel> AnnotationViewModels
    {
        get => (ObservableList<AnnotationViewModel>)GetValue(AnnotationViewModelsProperty);
        set => SetValue(AnnotationViewModelsProperty, value);
    }

    public AnnotationViewModel SelectedAnnotation { get; set; }

    public string AnnotationManagerContextId { get; set; }

    public bool IsDeviceCaptured => _deviceId is not null;

    /// <summary>
    /// Returns 0 when nothing is captured, so check IsDeviceCaptured first; otherwise a real id of
    /// 0 looks the same as no capture.
    /// </summary>
    public int CapturedDeviceId => _deviceId ?? 0;

    public Canvas MainContainer => _mainContainer;

    /// <summary>
    /// Points the default style key at this type, so the theme style for it supplies the template
    /// that holds the two named canvases.
    /// </summary>
    static SimpleAnnotationLayer()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(SimpleAnnotationLayer),
            new FrameworkPropertyMetadata(typeof(SimpleAnnotationLayer)));
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        _mainContainer = this.FindChildControl<Canvas>(MainContainerPart).ValidateNotNull(MainContainerPart);
        _editionContainer = this.FindChildControl<Canvas>(EditionContainerPart).ValidateNotNull(EditionContainerPart);

        // Each canvas gets a new, distinct container id every time the template is applied.
        _mainContainer.SetValue(CanvasEx.ContainerIdProperty, Guid.NewGuid());
        _editionContainer.SetValue(CanvasEx.ContainerIdProperty, Guid.NewGuid());

        // These handlers are attached inside OnApplyTemplate, so each application of the template
        // adds one more Loaded and one more Unloaded handler.
        Loaded += (sender, args) =>
        {
            // The manager is resolved before the EnableAnnotationManager check. This means the
            // Unloaded handler always has a manager to reset after a load, even when the manager
            // is disabled.
            _annotationManager = Mvx.IoCProvider.Resolve<IAnnotationManager>();
            // Unloaded releases the containers, so a load without a new template finds them again.
            _mainContainer ??= this.FindChildControl<Canvas>(MainContainerPart);
            _editionContainer ??= this.FindChildControl<Canvas>(EditionContainerPart);

            if (!EnableAnnotationManager)
            {
                return;
            }

            // A fresh context id is created on every load. Unloaded resets the manager using the
            // id from that load.
            AnnotationManagerContextId = Guid.NewGuid().ToString();

            SetAnnotationContainers();

            // Called without checking for an existing subscription. A subscription made before
            // load dropped its initial replay while the manager was null; this call replaces it
            // and replays the current items into the new context.
            if (IsAnnotationReadOnly && AnnotationViewModels != null)
            {
                ObserveAnnotations();
            }
        };

        Unloaded += (sender, args) =>
        {
            // Clearing the SerialDisposable disposes the current collection subscription; it stays usable for the next load.
            _annotationsSubscription.Disposable = null;

            // _annotationManager was set by the Loaded handler, so it is not null here after a
            // load.
            _annotationManager.Reset(AnnotationManagerContextId, EnableAnnotationManager);

            _mainContainer = null;
            _editionContainer = null;

            // With the manager null, Annotations_CollectionChanged ignores any events that arrive
            // after unload.
            _annotationManager = null;
        };
    }

    /// <summary>
    /// Registers both canvases under the current context id and then pushes the scale. The input
    /// handlers call this first, so each manager operation uses this layer's containers and scale.
    /// For example, a Scale of 0 is sent as 1f and a Scale of 1.5 as 1.5f.
    /// </summary>
    public void SetAnnotationContainers()
    {
        if (!EnableAnnotationManager)
        {
            return;
        }

        _annotationManager.SetAnnotationManagerContext(
            AnnotationManagerContextId,
            mainContainer: _mainContainer,
            editionContainer: _editionContainer
        );

        _annotationManager.SetScale(
            scale: (float)(Scale == 0 ? 1 : Scale),
            AnnotationManagerContextId);
    }

    /// <summary>
    /// Returns true only when the view model's hit test at the point reports modified annotations.
    /// It returns false when the manager is disabled, the layer is read-only, or the view model is
    /// in scroll mode.
    /// </summary>
    public bool HandleSelectedAnnotationStart(Point point)
    {
        if (!EnableAnnotationManager ||
            IsAnnotationReadOnly ||
            ViewModel.IsInScrollMode)
        {
            return false;
        }

        SetAnnotationContainers();

        TouchLayerResult result = ViewModel.HandleHitTest(
            point: point.ToAnnotationPoint(),
            contextId: AnnotationManagerContextId
        );

        _isManipulation = result.ModifiedAnnotations.Safe().Any();

        if (_isManipulation)
        {
            // Restarts the tap timer, so a quick release after grabbing an annotation still counts
            // as a tap.
            _timeForTap = DateTime.Now;

            _annotationManager.SetEditionContainerAnimationState(
                animate: true,
                contextId: AnnotationManagerContextId);
        }

        return _isManipulation;
    }

    public void HandleTouchMoved(TouchEventArgs e)
    {
        if (!EnableAnnotationManager || IsAnnotationReadOnly)
        {
            return;
        }

        TouchPoint point = e.GetTouchPoint(this);
        ViewModel.HandleTouchMoved(point.Position.ToAnnotationPoint());
    }

    /// <summary>
    /// Returns true without doing any work when a device is already captured, the manager is
    /// disabled, or the layer is read-only. Otherwise it returns true only when a manipulation
    /// starts. In that case the device id is recorded, and later touch downs are ignored until
    /// HandleTouchUp or HandleManipulationCancelled clears it.
    /// </summary>
    public bool HandleTouchDown(TouchEventArgs e)
    {
        if (IsDeviceCaptured || !EnableAnnotationManager || IsAnnotationReadOnly)
        {
            return true;
        }

        Point point = e.GetTouchPoint(this).Position;

        _timeForTap = DateTime.Now;

        if (!HandleSelectedAnnotationStart(point))
        {
            // When no manipulation started, the touch down attempts a selection right away.
            HandleAnnotationSelectionIfNeeded(point);

            return false;
        }

        _deviceId = e.TouchDevice.Id;

        return true;
    }

    /// <summary>
    /// Clears the capture and the manipulation flag without calling HandleTouchEnded on the view
    /// model.
    /// </summary>
    public void HandleManipulationCancelled()
    {
        _deviceId = default;
        _isManipulation = false;
    }

    public void HandleTouchUp(ManipulationCompletedEventArgs e)
    {
        if (!EnableAnnotationManager || IsAnnotationReadOnly)
        {
            return;
        }

        SetAnnotationContainers();

        //Fix for VisualTreeHelper.GetParent exception if e.ManipulationOrigin.Container is visible element
        var hitPoint = ((FrameworkElement)e.ManipulationContainer).TranslatePoint(e.ManipulationOrigin, this);

        HandleTouchUp(e, hitPoint);
    }

    /// <summary>
    /// A touch counts as a tap when no tool state is active and the release comes within 500 ms of
    /// the last touch start. A release at 300 ms is a tap; one at 600 ms is not.
    /// </summary>
    private bool IsTap()
    {
        return DateTime.Now - _timeForTap < TimeSpan.FromMilliseconds(500)
               && ViewModel.SelectedAnnotationState is AnnotationToolState.None;
    }

    public void HandleTouchUp(RoutedEventArgs e, Point point)
    {
        if (!EnableAnnotationManager || IsAnnotationReadOnly)
        {
            return;
        }

        SetAnnotationContainers();

        // The capture is released on every touch up that gets past the read-only check.
        _deviceId = default;

        // Captured before HandleTouchEnded runs and used after it to decide whether to select.
        bool isResizingOrMoving = ViewModel.SelectedAnnotation?.IsResizing == true
                                  || ViewModel.SelectedAnnotation?.IsMoving == true;

        // A tap marks the event handled, selects, and ends the manipulation without sending
        // HandleTouchEnded.
        if (IsTap() && !isResizingOrMoving)
        {
            e.Handled = true;

            HandleAnnotationSelectionIfNeeded(point);

            _isManipulation = false;

            return;
        }

        if (!_isManipulation)
        {
            return;
        }

        _isManipulation = false;

        // In scroll mode the manipulation ends without notifying the view model.
        if (ViewModel.IsInScrollMode)
        {
            return;
        }

        ViewModel.HandleTouchEnded(point.ToAnnotationPoint(), AnnotationManagerContextId);

        if (!isResizingOrMoving)
        {
            HandleAnnotationSelectionIfNeeded(point);
        }
    }

    /// <summary>
    /// The checks run in order: a tap that must not select, clearing of a leftover menu and its
    /// selection, scroll mode, and then a single-tap hit test. Several touched annotations with no
    /// tool type open the choice menu; otherwise the first modified annotation, if any, is
    /// selected.
    /// </summary>
    public void HandleAnnotationSelectionIfNeeded(Point hitPoint)
    {
        if (!EnableAnnotationManager || IsAnnotationReadOnly)
        {
            return;
        }

        SetAnnotationContainers();

        if (PreventSelectionOnTap())
        {
            return;
        }

        // Items left in a menu from an earlier choice are cleared, and the view model's selection
        // is reset before the new hit test.
        if (ContextMenu?.Items?.Count > 0)
        {
            ContextMenu?.Items?.Clear();
            ViewModel.SelectedAnnotation = null;
        }

        if (ViewModel.IsInScrollMode)
        {
            return;
        }

        TouchLayerResult result = ViewModel.HandleSingleTap(hitPoint.ToAnnotationPoint(), AnnotationManagerContextId);
        var touchedAnnotations = result.TouchedAnnotations.ToArray();

        if (ViewModel.SelectedAnnotationType is AnnotationType.None && touchedAnnotations.Length > 1)
        {
            SelectAnnotationWhenMultiple(touchedAnnotations, hitPoint);
        }
        else
        {
            HandleAnnotationSelection(result.ModifiedAnnotations?.FirstOrDefault());
        }
    }

    /// <summary>
    /// A null annotation is ignored. In text tool state nothing is selected; otherwise the
    /// annotation is marked Selected and stored both in the view model and in SelectedAnnotation.
    /// </summary>
    private void HandleAnnotationSelection(AnnotationViewModel annotation)
    {
        if (annotation == null)
        {
            return;
        }

        if (ViewModel.SelectedAnnotationState != AnnotationToolState.Text)
        {
            annotation.SetState(AnnotationState.Selected, true);
            ViewModel.SelectedAnnotation = annotation;
            SelectedAnnotation = annotation;
        }
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so selection is blocked in text tool state, or when the
    /// selected annotation has polyline behavior and is being created or edited.
    /// </summary>
    private bool PreventSelectionOnTap()
        => ViewModel.SelectedAnnotationState is AnnotationToolState.Text
           || ViewModel.SelectedAnnotation?.HasPolylineBehavior == true
           && (ViewModel.SelectedAnnotation?.State == AnnotationState.Creating
               || ViewModel.SelectedAnnotation?.State == AnnotationState.Editing);

    /// <summary>
    /// The menu is assigned to ContextMenu, which is why HandleAnnotationSelectionIfNeeded can
    /// clear it on a later tap.
    /// </summary>
    private void SelectAnnotationWhenMultiple(
        AnnotationViewModel[] touchedAnnotations,
        Point hitPoint)
    {
        ContextMenu = new ContextMenu() { StaysOpen = false, Placement = PlacementMode.MousePoint };
        ContextMenu.Closed += ContextMenuOnClosed;
        ContextMenu.MouseDown += HandleMiddleButton;
        ContextMenu.MouseUp += HandleMiddleButton;
        ContextMenu.MouseWheel += HandleScrollWheel;

        var groupedAnnotations = touchedAnnotations.GroupBy(ann => ann.AnnotationType).ToArray();

        var model = (BaseViewModel)DataContext;

        foreach (var group in groupedAnnotations)
        {
            // A type whose name does not localize falls back to "Markup".
            string name = model.Localize(group.Key.ToString()) ?? "Markup";

            bool hasMultipleAnnotation = group.Count() > 1;

            bool differentColor = group.Select(ann => ann.Color).Distinct().Count() > 1;

            // Numbers follow Id order within each type group. For example, two annotations of one
            // type with different colors get "name 1 (color)" and "name 2 (color)", while a lone
            // annotation of its type gets just the name.
            foreach (var annAndInd in group.OrderBy(ann => ann.Id).Select((ann, ind) => new { ann, ind }))
            {
                string header;

                if (differentColor && hasMultipleAnnotation)
                {
                    header = $"{name} {annAndInd.ind + 1} ({annAndInd.ann.Color.GetName(model.CurrentLanguage)})";
                }
                else if (differentColor)
                {
                    header = $"{name} ({annAndInd.ann.Color.GetName(model.CurrentLanguage)})";
                }
                else if (hasMultipleAnnotation)
                {
                    header = $"{name} {annAndInd.ind + 1}";
                }
                else
                {
                    header = name;
                }

                var menuItem = new MenuItem { Header = header, DataContext = annAndInd.ann };
                menuItem.StaysOpenOnClick = false;

                menuItem.PreviewMouseLeftButtonUp += MenuItem_Click;
                ContextMenu.Items.Add(menuItem);

                ContextMenu.Items.Add(null);
            }
        }

        if (ContextMenu.Items.OfType<object>().LastOrDefault() == null)
        {
            ContextMenu.Items.RemoveAt(ContextMenu.Items.Count - 1);
        }

        //Updating the style
        MenuItem firstItem = ContextMenu.Items.OfType<MenuItem>().First();

        // Count includes the null entries. The first item is rounded on the left and, below, the
        // last on the right; a single entry is rounded on all corners.
        CornerRadius cornerRadius = ContextMenu.Items.Count > 1 ? new CornerRadius(8, 0, 0, 8) : new CornerRadius(8, 8, 8, 8);

        firstItem.SetValue(Border.CornerRadiusProperty, cornerRadius);

        if (ContextMenu.Items.Count > 1)
        {
            ContextMenu.Items.OfType<MenuItem>().Last().SetValue(Border.CornerRadiusProperty, new CornerRadius(0, 8, 8, 0));
        }

        // Showing a centered context menu.
        var menu = ContextMenu;

        // The menu is laid out and opened before the offsets are computed, so its window position
        // and ActualHeight are available.
        menu.UpdateLayout();
        menu.IsOpen = true;
        menu.StaysOpen = true;

        var positionOfContextMenu = TranslatePoint(hitPoint, Application.Current.MainWindow);
        var originOfContextMenu = menu.TranslatePoint(new Point(0, 0), Application.Current.MainWindow);

        // Both points are in main-window coordinates. With a hit x of 400 and a menu origin x of
        // 300, HorizontalOffset becomes 50. A negative y difference is used as is; otherwise the
        // menu moves up by its own height.
        double xOffset = positionOfContextMenu.X - originOfContextMenu.X;
        double yOffset = positionOfContextMenu.Y - originOfContextMenu.Y;

        menu.HorizontalOffset = xOffset / 2; /*For the sake of hover animation*/
        menu.VerticalOffset = yOffset < 0 ? yOffset : -menu.ActualHeight; /* To prevent context menu of scrolling*/

        // Keyboard shortcuts on the open menu forward to the enclosing viewer's commands. When
        // both viewers are found, DocumentViewer is used, and only that viewer adds Ctrl+A and
        // Escape.
        var parent = this.FindParentControl<DocumentViewer>();
        var simpleViewerParent = this.FindParentControl<SimpleDocumentViewer>();

        if (parent != null || simpleViewerParent != null)
        {
            var pasteCommandBinding = new KeyGesture(Key.V, ModifierKeys.Control);

            var inputBindingPaste = parent == null
                ? new InputBinding(simpleViewerParent.PasteCommand, pasteCommandBinding)
                : new InputBinding(parent.PasteCommand, pasteCommandBinding);

            var cutCommandBinding = new KeyGesture(Key.C, ModifierKeys.Control);

            // Ctrl+C is bound to the viewer's CopyCommand.
            var inputBindingCut = parent == null
                ? new InputBinding(simpleViewerParent.CopyCommand, cutCommandBinding)
                : new InputBinding(parent.CopyCommand, cutCommandBinding);

            var deleteCommandBinding = new KeyGesture(Key.Delete);

            var inputBindingDelete = parent == null
                ? new InputBinding(simpleViewerParent.DeleteCommand, deleteCommandBinding)
                : new InputBinding(parent.DeleteCommand, deleteCommandBinding);

            if (parent != null)
            {
                var selectAllCommandBinding = new KeyGesture(Key.A, ModifierKeys.Control);
                var inputBindingSelectAll = new InputBinding(parent.SelectAllCommand, selectAllCommandBinding);
                ContextMenu?.InputBindings.Add(inputBindingSelectAll);

                var discardMultiSelectCommandBinding = new KeyGesture(Key.Escape);
                var inputBindingDiscardMultSelectCommandBinding = new InputBinding(parent.DiscardMultiSelectCommand, discardMultiSelectCommandBinding);
                ContextMenu?.InputBindings.Add(inputBindingDiscardMultSelectCommandBinding);
            }

            ContextMenu?.InputBindings.Add(inputBindingPaste);
            ContextMenu?.InputBindings.Add(inputBindingCut);
            ContextMenu?.InputBindings.Add(inputBindingDelete);
        }
    }

    /// <summary>
    /// Re-raises the wheel delta, with this control as the source, on a Grid found under the
    /// enclosing SimpleDocumentViewer. Scrolling over the open menu then reaches the viewer.
    /// Nothing happens when that parent or grid is not found.
    /// </summary>
    private void HandleScrollWheel(object sender, MouseWheelEventArgs e)
    {
        var scrollViewer = this.FindParentControl<SimpleDocumentViewer>()
            ?.FindChildControl<Grid>("");

        if (scrollViewer == null)
        {
            return;
        }

        var eventArg =
            new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta) { RoutedEvent = Mouse.MouseWheelEvent, Source = this };

        scrollViewer.RaiseEvent(eventArg);
    }

    /// <summary>
    /// Only middle-button presses and releases are forwarded, as a preview down or up event
    /// depending on the button's current state.
    /// </summary>
    private void HandleMiddleButton(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton == MouseButton.Middle)
        {
            var scrollViewer = this.FindParentControl<SimpleDocumentViewer>()
                ?.FindChildControl<Grid>("");

            if (scrollViewer == null)
            {
                return;
            }

            var previewEvent = e.MiddleButton == MouseButtonState.Pressed ? Mouse.PreviewMouseDownEvent : Mouse.PreviewMouseUpEvent;

            var eventArg =
                new MouseButtonEventArgs(e.MouseDevice, 0, MouseButton.Middle) { RoutedEvent = previewEvent, Source = this };

            scrollViewer.RaiseEvent(eventArg);
        }
    }

    /// <summary>
    /// Clears the shortcut bindings and detaches each handler SelectAnnotationWhenMultiple
    /// attached, using delegates equal to the originals.
    /// </summary>
    private void ContextMenuOnClosed(object o, RoutedEventArgs routedEventArgs)
    {
        if (o is not ContextMenu contextMenu)
        {
            return;
        }

        contextMenu.InputBindings.Clear();
        contextMenu.Closed -= ContextMenuOnClosed;
        contextMenu.RemoveHandler(MouseDownEvent, new MouseButtonEventHandler(HandleMiddleButton));
        contextMenu.RemoveHandler(MouseUpEvent, new MouseButtonEventHandler(HandleMiddleButton));
        contextMenu.RemoveHandler(MouseWheelEvent, new MouseWheelEventHandler(HandleScrollWheel));
    }

    private void MenuItem_Click(object sender, MouseButtonEventArgs e)
    {
        // Each menu item carries its annotation as DataContext. Any other sender yields null,
        // which HandleAnnotationSelection ignores.
        var selectedAnnotation = (sender as MenuItem)?.DataContext as AnnotationViewModel;

        HandleAnnotationSelection(selectedAnnotation);
    }

    private void ObserveAnnotations()
    {
        // Keeps the collection in a local, so the remove handler detaches from this same instance
        // even after the property changes.
        ObservableList<AnnotationViewModel> annotations = AnnotationViewModels;

        _annotationsSubscription.Disposable = Observable
            .FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                addHandler: h => annotations.CollectionChanged += h,
                removeHandler: h => annotations.CollectionChanged -= h
            )
            .Do(args => Annotations_CollectionChanged(args.EventArgs))
            .Subscribe();

        // Replays the items already present as one Add at index 0, so the manager holds the whole
        // collection and not only later changes.
        Annotations_CollectionChanged(
            new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, annotations.ToList(), 0));
    }

    /// <summary>
    /// Does nothing while no manager is set, that is, before load or after unload. Replace and Move
    /// actions are ignored.
    /// </summary>
    private void Annotations_CollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        if (_annotationManager is null)
        {
            return;
        }

        if (e.Action == NotifyCollectionChangedAction.Add)
        {
            // ToArray makes every item receive this layer's context id before the manager sees any
            // of them.
            var sceneItems = e.NewItems.Cast<AnnotationViewModel>()
                .Do(a =>
                {
                    a.AnnotationManagerContextId = AnnotationManagerContextId;
                })
                .ToArray();
            _annotationManager.Add(sceneItems, Guid.Empty, true);
        }
        else
        if (e.Action == NotifyCollectionChangedAction.Remove)
        {
            var sceneItems = e.OldItems.Cast<AnnotationViewModel>()
                .Do(a => { a.AnnotationManagerContextId = AnnotationManagerContextId; })
                .ToArray();
            _annotationManager.Remove(sceneItems, Guid.Empty);
        }
        else
        if (e.Action == NotifyCollectionChangedAction.Reset)
        {
            // A Reset resets the whole context, with false passed instead of the
            // EnableAnnotationManager flag.
            _annotationManager.Reset(AnnotationManagerContextId, false);
        }
    }

    private static void AnnotationsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
        var control = (SimpleAnnotationLayer)sender;

        // The old collection's subscription is disposed, so the next check finds no subscription
        // and the new collection can be observed.
        if (args.OldValue != null)
        {
            control._annotationsSubscription.Disposable = null;
        }

        if (args.NewValue == null)
        {
            return;
        }

        if (control.IsAnnotationReadOnly && control._annotationsSubscription.Disposable is null)
        {
            control.ObserveAnnotations();
        }
    }

    private static void IsAnnotationsReadOnlyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
        var control = (SimpleAnnotationLayer)sender;

        // Only starts observing. Switching read-only off leaves any existing subscription in
        // place; only AnnotationsChanged and Unloaded clear it.
        if (control.IsAnnotationReadOnly &&
            control.AnnotationViewModels != null &&
            control._annotationsSubscription.Disposable is null)
        {
            control.ObserveAnnotations();
        }
    }
}
