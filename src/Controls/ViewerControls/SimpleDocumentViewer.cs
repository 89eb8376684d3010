/*
 * A WPF control that shows a tiled document image and lets the user zoom, pan, rotate and open
 * hyperlink markers, while forwarding touches, right-clicks and long presses to an annotation
 * layer. Zoom is a ScaleTransform on the root grid's LayoutTransform, panning is a
 * TranslateTransform on its RenderTransform driven by PosX and PosY, and rotation is one
 * RotateTransform shared by the tile and annotation layers. Dependency property callbacks pass
 * changes on to the template parts, so OnApplyTemplate must run first and copies the values set
 * earlier. The Loaded handler starts the Rx subscriptions and keyboard bindings, and the Unloaded
 * handler tears them down, so a control can be loaded again.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using MvvmCross;
using MvvmCross.Localization;
using Point = System.Windows.Point;
using Vector = System.Windows.Vector;
using Microsoft.Xaml.Behaviors;
using LannoDor.Behaviors;
using LannoDor.Client.Entities.Annotations;
using LannoDor.Converters;
using LannoDor.Core.Extensions;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.ViewModels.Annotations;
using LannoDor.Core.ViewModels.Browse;
using LannoDor.Core.ViewModels.Viewer;
using LannoDor.Extensions;
using LannoDor.MouseHelpers;
using LannoDor.Settings;
using DateTime = System.DateTime;
using FrameworkElement = System.Windows.FrameworkElement;

namespace LannoDor.Controls.ViewerControls
{
    /// <summary>
    /// Documentviewer responsible for dealing with zooming, scrolling, annotations,
    /// offline/online aspects and hyperlinks.
    /// </summary>
    [TemplatePart(Name = TileLayerPart, Type = typeof (TileLayer))]
    [TemplatePart(Name = ScrollViewerPart, Type = typeof (ScrollViewer))]
    [TemplatePart(Name = RootPart, Type = typeof (Grid))]
    [TemplatePart(Name = HyperlinksCanvasPart, Type = typeof (SmartLinkLayer))]
    [TemplatePart(
        Name = SimpleAnnotationLayerPart,
        Type = typeof (SimpleAnnotationLayer))]
    public class
        SimpleDocumentViewer
        : Control
    {
        #region Annotations

        /// <summary>
        /// Last point where the context menu was requested, in SimpleAnnotationLayer coordinates,
        /// so a later paste lands where the menu was opened rather than where the menu item was
        /// clicked.
        /// </summary>
        private Point _pressedPoint;
        /// <summary>
        /// Template part names looked up in OnApplyTemplate. Every part except the hyperlinks layer
        /// must be present in the template.
        /// </summary>
        public const string RootPart = "PART_RootLayer";
        protected const string TileLayerPart = "PART_TilesLayer";
        protected const string ScrollViewerPart = "PART_ScrollViewer";
        protected const string HyperlinksCanvasPart = "PART_HyperlinksLayer";
        protected const string SimpleAnnotationLayerPart = "PART_SimpleAnnotationLayer";

        public static readonly DependencyProperty AnnotationViewModelsProperty =
            DependencyProperty.Register(
                nameof(AnnotationViewModels),
                typeof(ObservableList<AnnotationViewModel>),
                typeof(SimpleDocumentViewer),
                new PropertyMetadata(null));

        public static readonly DependencyProperty EnableAnnotationSupportProperty =
            DependencyProperty.Register(
                nameof(EnableAnnotationSupport),
                typeof(bool),
                typeof(SimpleDocumentViewer),
                new PropertyMetadata(true));

        public static readonly DependencyProperty IsAnnotationReadOnlyProperty =
            DependencyProperty.Register(
                nameof(IsAnnotationReadOnly),
                typeof(bool),
                typeof(SimpleDocumentViewer),
                new PropertyMetadata(false));

        /// <summary>
        /// Changing Rotation updates the shared RotateTransform and refits the image to the
        /// viewport, because at 90 and 270 degrees its width and height swap.
        /// </summary>
        public static readonly DependencyProperty RotationProperty =
            DependencyProperty.Register(
                nameof(Rotation),
                typeof(double),
                typeof(SimpleDocumentViewer),
                new PropertyMetadata(0.0, RotationChanged));

        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register(
                nameof(ViewModel),
                typeof(SimpleLayersViewModel),
                typeof(SimpleDocumentViewer),
                new PropertyMetadata(null));

        public static readonly DependencyProperty TilesProperty =
            DependencyProperty.Register(
                nameof(Tiles),
                typeof(TileCollection),
                typeof(SimpleDocumentViewer),
                new PropertyMetadata(default(TileCollection)));

        /// <summary>
        /// A change to either image dimension triggers ResetToMinimumScale, which fits the whole
        /// image into the viewport again.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
            DependencyProperty.Register(
                nameof(ImageWidth),
                typeof(double),
                typeof(SimpleDocumentViewer),
                new PropertyMetadata(0d, ImageWidthChanged));

        public static readonly DependencyProperty ImageHeightProperty =
            DependencyProperty.Register(
                nameof(ImageHeight),
                typeof(double),
                typeof(SimpleDocumentViewer),
                new PropertyMetadata(0d, ImageHeightChanged));

        public static readonly DependencyProperty IsDocumentOfflineProperty =
            DependencyProperty.Register(
                nameof(IsDocumentOffline),
                typeof(bool),
                typeof(SimpleDocumentViewer),
                new PropertyMetadata(false, IsDocumentOfflineChanged));

        /// <summary>
        /// The scale shown on screen. A change applies it to the root's ScaleTransform through
        /// SetScale, so setting this property is how both the control and its client zoom.
        /// </summary>
        public static readonly DependencyProperty CurrentScaleProperty =
            DependencyProperty.Register(
                nameof(CurrentScale),
                typeof(double),
                typeof(SimpleDocumentViewer),
                new PropertyMetadata(0d, CurrentScaleChanged));

        public static readonly DependencyProperty IsViewerVisibleProperty =
            DependencyProperty.Register(
                nameof(IsViewerVisible),
                typeof(bool),
                typeof(SimpleDocumentViewer),
                new PropertyMetadata(false, IsViewerVisibleChanged));

        public static readonly DependencyProperty ToggleBetweenThumbnailAndTilesProperty =
            DependencyProperty.Register(
                nameof(ToggleBetweenThumbnailAndTiles),
                typeof(bool),
                typeof(SimpleDocumentViewer),
                new PropertyMetadata(false));

        public static readonly DependencyProperty BackgroundImageProperty =
            DependencyProperty.Register(
                nameof(BackgroundImage),
                typeof(string),
                typeof(SimpleDocumentViewer),
                new PropertyMetadata(null, BackgroundImageChanged));

        public static readonly DependencyProperty DocumentIdProperty =
            DependencyProperty.Register(
                nameof(DocumentId),
                typeof(Guid),
                typeof(SimpleDocumentViewer),
                new PropertyMetadata(default(Guid)));

        public static readonly DependencyProperty ProjectIdProperty =
            DependencyProperty.Register(
                nameof(ProjectId),
                typeof(Guid),
                typeof(SimpleDocumentViewer),
                new PropertyMetadata(default(Guid)));

        public static readonly DependencyProperty CustomColorProperty =
            DependencyProperty.Register(
                nameof(CustomColor),
                typeof(System.Windows.Media.Color),
                typeof(SimpleDocumentViewer),
                new PropertyMetadata(default(System.Windows.Media.Color), CustomColorChanged));

        public static readonly DependencyProperty UseCustomColorProperty =
            DependencyProperty.Register(
                nameof(UseCustomColor),
                typeof(bool),
                typeof(SimpleDocumentViewer),
                new PropertyMetadata(false, UseCustomColorChanged));

        public static readonly DependencyProperty UseTransparencyProperty =
            DependencyProperty.Register(
                nameof(UseTransparency),
                typeof(bool),
                typeof(SimpleDocumentViewer),
                new PropertyMetadata(false, UseTransparencyChanged));

        /// <summary>
        /// Fit-to-viewport scale that SetMinimumScale computes. Scale never goes below this value.
        /// </summary>
        public static readonly DependencyProperty MinimumScaleProperty =
            DependencyProperty.Register(
                nameof(MinimumScale),
                typeof(double),
                typeof(SimpleDocumentViewer),
                new PropertyMetadata(0d));

        /// <summary>
        /// True while a pinch, drag, wheel burst or resize is in progress. Its change callback
        /// switches the tile layer between thumbnail and tiles.
        /// </summary>
        public static readonly DependencyProperty IsManipulatingProperty =
            DependencyProperty.Register(
                nameof(IsManipulating),
                typeof(bool),
                typeof(SimpleDocumentViewer),
                new PropertyMetadata(false, IsManipulatingChanged));

        /// <summary>
        /// Horizontal offset of the root grid. Each change is written straight into the
        /// TranslateTransform by PosXChanged, so this property (and PosY below) is the single
        /// source of the pan position.
        /// </summary>
        public static readonly DependencyProperty PosXProperty =
            DependencyProperty.Register(
                nameof(PosX),
                typeof(double),
                typeof(SimpleDocumentViewer),
                new PropertyMetadata(0d, PosXChanged));

        public static readonly DependencyProperty PosYProperty =
            DependencyProperty.Register(
                nameof(PosY),
                typeof(double),
                typeof(SimpleDocumentViewer),
                new PropertyMetadata(0d, PosYChanged));

        /// <summary>
        /// Whether real tiles exist for the document. The value is pushed to the tile layer and
        /// also decides whether the thumbnail or the tiles are shown.
        /// </summary>
        public static readonly DependencyProperty HasTilesProperty =
            DependencyProperty.Register(
                nameof(HasTiles),
                typeof(bool),
                typeof(SimpleDocumentViewer),
                new PropertyMetadata(false, HasTilesChanged));

        public bool IsAnnotationReadOnly
        {
            get => (GetValue(IsAnnotationReadOnlyProperty) as bool?).GetValueOrDefault();
            set => SetValue(IsAnnotationReadOnlyProperty, value);
        }

        public double Rotation
        {
            get => (double) GetValue(RotationProperty);
            set => SetValue(RotationProperty, value);
        }

        public SimpleLayersViewModel ViewModel
        {
            get => (SimpleLayersViewModel) GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        public TileCollection Tiles
        {
            get => (TileCollection) GetValue(TilesProperty);
            set => SetValue(TilesProperty, value);
        }

        public double ImageWidth
        {
            get => (double) GetValue(ImageWidthProperty);
            set => SetValue(ImageWidthProperty, value);
        }

        public double ImageHeight
        {
            get => (double) GetValue(ImageHeightProperty);
            set => SetValue(ImageHeightProperty, value);
        }

        public bool IsDocumentOffline
        {
            get => (bool) GetValue(IsDocumentOfflineProperty);
            set => SetValue(IsDocumentOfflineProperty, value);
        }

        public double CurrentScale
        {
            get => (double) GetValue(CurrentScaleProperty);
            set => SetValue(CurrentScaleProperty, value);
        }

        public bool IsViewerVisible
        {
            get => (bool) GetValue(IsViewerVisibleProperty);
            set => SetValue(IsViewerVisibleProperty, value);
        }

        public bool ToggleBetweenThumbnailAndTiles
        {
            get => (bool) GetValue(ToggleBetweenThumbnailAndTilesProperty);
            set => SetValue(ToggleBetweenThumbnailAndTilesProperty, value);
        }

        public string BackgroundImage
        {
            get => (string) GetValue(BackgroundImageProperty);
            set => SetValue(BackgroundImageProperty, value);
        }

        public Guid DocumentId
        {
            get => (Guid) GetValue(DocumentIdProperty);
            set => SetValue(DocumentIdProperty, value);
        }

        public Guid ProjectId
        {
            get => (Guid) GetValue(ProjectIdProperty);
            set => SetValue(ProjectIdProperty, value);
        }

        public System.Windows.Media.Color CustomColor
        {
            get => (System.Windows.Media.Color) GetValue(CustomColorProperty);
            set => SetValue(CustomColorProperty, value);
        }

        public bool UseCustomColor
        {
            get => (bool) GetValue(UseCustomColorProperty);
            set => SetValue(UseCustomColorProperty, value);
        }

        public bool UseTransparency
        {
            get => (bool) GetValue(UseTransparencyProperty);
            set => SetValue(UseTransparencyProperty, value);
        }

        public double MinimumScale
        {
            get => (double) GetValue(MinimumScaleProperty);
            set => SetValue(MinimumScaleProperty, value);
        }

        public bool IsManipulating
        {
            get => (bool) GetValue(IsManipulatingProperty);
            set => SetValue(IsManipulatingProperty, value);
        }

        public double PosX
        {
            get => (GetValue(PosXProperty) as double?).GetValueOrDefault();
            set => SetValue(PosXProperty, value);
        }

        public double PosY
        {
            get => (GetValue(PosYProperty) as double?).GetValueOrDefault();
            set => SetValue(PosYProperty, value);
        }

        public bool HasTiles
        {
            get => (bool) GetValue(HasTilesProperty);
            set => SetValue(HasTilesProperty, value);
        }

        public ObservableList<AnnotationViewModel> AnnotationViewModels
        {
            get => (ObservableList<AnnotationViewModel>) GetValue(AnnotationViewModelsProperty);
            set => SetValue(AnnotationViewModelsProperty, value);
        }

        public bool EnableAnnotationSupport
        {
            get => (GetValue(EnableAnnotationSupportProperty) as bool?).GetValueOrDefault();
            set => SetValue(EnableAnnotationSupportProperty, value);
        }

        /// <summary>
        /// Template parts, null until OnApplyTemplate has run. Most change handlers check TileLayer
        /// for null for that reason.
        /// </summary>
        protected ScrollViewer ScrollViewer;
        protected TileLayer TileLayer;
        protected Grid Root;
        protected SimpleAnnotationLayer SimpleAnnotationLayer;

        /// <summary>
        /// Both services are resolved from the MvvmCross IoC container in the constructor, so they
        /// must be registered before the control is created.
        /// </summary>
        private readonly IAnnotationManager _annotationManager;
        private readonly IMvxLanguageBinder _localization;

        public static readonly DependencyProperty PasteCommandProperty =
            DependencyProperty.Register(nameof(PasteCommand), typeof(ICommand), typeof(SimpleDocumentViewer),
                new PropertyMetadata(null));

        public ICommand PasteCommand
        {
            get => (ICommand) GetValue(PasteCommandProperty);
            set => SetValue(PasteCommandProperty, value);
        }

        public static readonly DependencyProperty CopyCommandProperty =
            DependencyProperty.Register(nameof(CopyCommand), typeof(ICommand), typeof(SimpleDocumentViewer),
                new PropertyMetadata(null));

        public ICommand CopyCommand
        {
            get => (ICommand) GetValue(CopyCommandProperty);
            set => SetValue(CopyCommandProperty, value);
        }

        public static readonly DependencyProperty DeleteCommandProperty =
            DependencyProperty.Register(nameof(DeleteCommand), typeof(ICommand), typeof(SimpleDocumentViewer),
                new PropertyMetadata(null));

        public ICommand DeleteCommand
        {
            get => (ICommand) GetValue(DeleteCommandProperty);
            set => SetValue(DeleteCommandProperty, value);
        }

        /// <summary>
        /// Rebuilds the menu from scratch on each opening. The only entry is Paste, and it is added
        /// only when the view model holds a copied annotation. ContextMenu stays null until Loaded
        /// creates it with annotation support on, so before that this method does nothing.
        /// </summary>
        private void ResetContextMenu()
        {
            if (ContextMenu == null)
            {
                return;
            }

            ContextMenu.Items.Clear();

            if (ViewModel.CopiedAnnotation != null)
            {
                var pasteItem = new MenuItem
                {
                    Header = _localization.GetText("contextmenu_annotation_paste"),
                    StaysOpenOnClick = true,
                };

                // The paste runs on PreviewMouseLeftButtonDown rather than on Click. With
                // StaysOpenOnClick set, the handler closes the menu itself.
                pasteItem.PreviewMouseLeftButtonDown += PasteMenuItem_Click;

                ContextMenu.Items.Add(pasteItem);
            }
        }

        private void ShowContextMenu(Point point)
        {
            _pressedPoint = point;
            ResetContextMenu();
            // An empty menu is never opened. A right-click with nothing copied therefore shows
            // nothing.
            if (ContextMenu == null || ContextMenu.Items.Count == 0)
            {
                return;
            }

            ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
            ContextMenu.IsOpen = true;
        }

        private void CloseContextMenu()
        {
            if (ContextMenu?.IsOpen == true)
            {
                ContextMenu.IsOpen = false;
            }
        }

        /// <summary>
        /// Annotation containers are set up on the layer before pasting. The paste then uses the
        /// point recorded when the menu was opened and the layer's context id.
        /// </summary>
        private void PasteMenuItem_Click(object sender, MouseButtonEventArgs e)
        {
            SimpleAnnotationLayer.SetAnnotationContainers();
            ViewModel.PasteAnnotation(_pressedPoint.ToAnnotationPoint(), SimpleAnnotationLayer.AnnotationManagerContextId);
            ContextMenu.IsOpen = false;
        }

        #endregion Annotations

        #region Hyperlinks

        public static readonly DependencyProperty HyperlinkButtonStyleProperty =
            DependencyProperty.Register(
                nameof(HyperlinkButtonStyle),
                typeof(Style),
                typeof(SimpleDocumentViewer),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Replacing the hyperlink list moves the collection-change subscription to the new list,
        /// see HyperlinksChanged.
        /// </summary>
        public static readonly DependencyProperty HyperlinksProperty =
            DependencyProperty.Register(
                nameof(Hyperlinks),
                typeof(ObservableList<HyperlinkViewModel>),
                typeof(SimpleDocumentViewer),
                new FrameworkPropertyMetadata(null, HyperlinksChanged));

        public Style HyperlinkButtonStyle
        {
            get => (Style) GetValue(HyperlinkButtonStyleProperty);
            set => SetValue(HyperlinkButtonStyleProperty, value);
        }

        public ObservableList<HyperlinkViewModel> Hyperlinks
        {
            get => (ObservableList<HyperlinkViewModel>) GetValue(HyperlinksProperty);
            set => SetValue(HyperlinksProperty, value);
        }

        /// <summary>
        /// Optional canvas for the hyperlink buttons. It may be null because OnApplyTemplate does
        /// not validate this part.
        /// </summary>
        protected SmartLinkLayer HyperlinksContainer;

        #endregion Hyperlinks

        /// <summary>
        /// Subscriptions held while loaded. Unload calls Clear, which disposes the current items
        /// but leaves the container usable, so the next Loaded can add to it again; Dispose would
        /// make later additions be disposed at once.
        /// </summary>
        protected readonly CompositeDisposable Subscriptions = new CompositeDisposable();
        /// <summary>
        /// Bindings this control added to the main window, kept so unload removes exactly these and
        /// leaves the window's other bindings alone.
        /// </summary>
        private readonly List<InputBinding> _windowInputBindings = new List<InputBinding>();
        /// <summary>
        /// Holds the one live subscription to Hyperlinks.CollectionChanged. Assigning a new value
        /// disposes the old one, so at most one list is observed at a time.
        /// </summary>
        private readonly SerialDisposable _hyperlinksSubscription = new SerialDisposable();

        static SimpleDocumentViewer()
        {
            // The style keyed by this type must supply a template that contains the parts named
            // above.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(SimpleDocumentViewer),
                new FrameworkPropertyMetadata(typeof(SimpleDocumentViewer)));
        }

        public SimpleDocumentViewer()
        {
            _annotationManager = Mvx.IoCProvider.Resolve<IAnnotationManager>();
            _localization = Mvx.IoCProvider.Resolve<IMvxLanguageBinder>();
        }

        /// <summary>
        /// Marks if the widget should do manipulations like (Pinch-Zoom, Panning)
        /// Sets the Root element to be capturing mouse and touch interactions
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Each required part throws through ValidateNotNull when missing. The hyperlinks layer
            // is only looked up, so every later use of HyperlinksContainer has to allow null.
            base.OnApplyTemplate();

            // Find parts withing the template
            ScrollViewer = this.FindChildControl<ScrollViewer>(ScrollViewerPart).ValidateNotNull(ScrollViewerPart);
            TileLayer = this.FindChildControl<TileLayer>(TileLayerPart).ValidateNotNull(TileLayerPart);
            Root = this.FindChildControl<Grid>(RootPart).ValidateNotNull(RootPart);
            HyperlinksContainer = this.FindChildControl<SmartLinkLayer>(HyperlinksCanvasPart);
            SimpleAnnotationLayer =
                this.FindChildControl<SimpleAnnotationLayer>(SimpleAnnotationLayerPart).ValidateNotNull(
                    SimpleAnnotationLayerPart);

            // Property changes made before the template existed were dropped by the change
            // callbacks because TileLayer was null, so the current values are copied in here.
            TileLayer.IsDocumentOffline = IsDocumentOffline;
            TileLayer.HasTiles = HasTiles;
            ShowThumbnailOrTilesOnly();

            TileLayer.UseCustomColor = UseCustomColor;
            TileLayer.UseTransparency = UseTransparency;
            TileLayer.CustomColor = CustomColor;
            TileLayer.BackgroundImage = BackgroundImage;
            // SetRotation can only create the shared RotateTransform now that TileLayer exists.
            // This applies a Rotation that was set earlier.
            SetRotation(Rotation);

            // Called after the document is loaded, when the document size is known.
            RoutedEventHandler loadedHandler = (sender, args) =>
            {
                // Fitting to the viewport needs real ActualWidth and ActualHeight on the
                // ScrollViewer, so it waits for Loaded. Manipulation, wheel, pressed-scroll and
                // resize subscriptions all go into Subscriptions, which the unload handler clears.
                TileLayer.LayoutTilesIfNeeded();
                TileLayer.BackgroundImage = BackgroundImage;

                MouseTouchDevice.RegisterEvents(Root);
                ResetToMinimumScale();
                InitializeManipulations();
                MouseHelpers.PressedScrollHandler.RegisterPressedScroll(this).DisposeWith(Subscriptions);
                ObserveSizeChanged(this).Subscribe().DisposeWith(Subscriptions);

                // The hyperlink markers and their subscription are rebuilt from the current list,
                // since unload cleared them.
                if (Hyperlinks != null)
                {
                    ObserveHyperlinks();
                    if (HyperlinksContainer != null)
                    {
                        HyperlinksCollection_CollectionChanged(
                            new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                    }
                }

                // With annotation support off, no context menu or keyboard shortcuts are created.
                // ContextMenu then stays as it was, and ResetContextMenu and ShowContextMenu do
                // nothing when it is null.
                if (!EnableAnnotationSupport)
                {
                    return;
                }

                ContextMenu = new ContextMenu
                {
                    StaysOpen = false,
                    Placement = System.Windows.Controls.Primitives.PlacementMode.Center,
                    PlacementTarget = this
                };

                if (PasteCommand != null)
                {
                    // Ctrl+V and Delete are added both to the context menu, so they work while it
                    // has focus, and to the main window. Ctrl+C is added only to the window.
                    var pasteGesture = new KeyGesture(Key.V, ModifierKeys.Control);
                    var pateBinding = new InputBinding(PasteCommand, pasteGesture);
                    ContextMenu.InputBindings.Add(pateBinding);
                    AddWindowInputBinding(pateBinding);
                }

                if (CopyCommand != null)
                {
                    var copyGesture = new KeyGesture(Key.C, ModifierKeys.Control);
                    var copyBinding = new InputBinding(CopyCommand, copyGesture);
                    AddWindowInputBinding(copyBinding);
                }

                if (DeleteCommand != null)
                {
                    var deleteGesture = new KeyGesture(Key.Delete);
                    var deleteBinding = new InputBinding(DeleteCommand, deleteGesture);
                    ContextMenu.InputBindings.Add(deleteBinding);
                    AddWindowInputBinding(deleteBinding);
                }
            };

            // These handlers are attached each time the template is applied.
            Loaded += loadedHandler;
            Unloaded += UnloadEventHandler;
        }

        /// <summary>
        /// Undoes what the Loaded handler set up: mouse registration, Rx subscriptions, the
        /// hyperlink observer and the keyboard bindings. It then clears the tile layer and the
        /// hyperlink buttons.
        /// </summary>
        protected virtual void UnloadEventHandler(object sender, RoutedEventArgs args)
        {
            MouseTouchDevice.UnregisterEvents(Root);

            Subscriptions.Clear();
            // The hyperlink collection is no longer observed after unload. Loaded observes the
            // current Hyperlinks value again.
            _hyperlinksSubscription.Disposable = null;

            ContextMenu?.InputBindings.Clear();
            RemoveWindowInputBindings();

            TileLayer.Clear(true);
            HyperlinksContainer?.Clear();

            // A full collection runs, pending finalizers are waited for, and a second collection
            // reclaims what those finalizers released.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        private void AddWindowInputBinding(InputBinding inputBinding)
        {
            _windowInputBindings.Add(inputBinding);
            // Application.Current.MainWindow must exist while loading, because this call does not
            // check it for null. RemoveWindowInputBindings does allow for a missing window.
            Application.Current.MainWindow.InputBindings.Add(inputBinding);
        }

        private void RemoveWindowInputBindings()
        {
            foreach (var inputBinding in _windowInputBindings)
            {
                Application.Current.MainWindow?.InputBindings.Remove(inputBinding);
            }

            _windowInputBindings.Clear();
        }

        /// <summary>
        /// Only active when ToggleBetweenThumbnailAndTiles is set. In a 64-bit process the
        /// thumbnail is shown exactly when there are no tiles. In a 32-bit process the thumbnail is
        /// always shown and the tile view is turned off.
        /// </summary>
        private void ShowThumbnailOrTilesOnly()
        {
            if (TileLayer == null || !ToggleBetweenThumbnailAndTiles)
            {
                return;
            }
            
            if (Environment.Is64BitProcess)
            {
                TileLayer.ShowThumbnailView = !HasTiles;
            }
            else
            {
                TileLayer.ShowThumbnailView = true;
                TileLayer.ShowTilesView = false;
            }
        }

        /// <summary>
        /// Fits the image to the viewport and centers it. The order matters: compute MinimumScale,
        /// apply it to the transform, publish it as CurrentScale, then force layout so
        /// ResetPosition sees the new sizes.
        /// </summary>
        private void ResetToMinimumScale()
        {
            if (ScrollViewer == null)
            {
                return;
            }

            SetMinimumScale();
            var scale = GetScaleTransform();
            scale.ScaleX = MinimumScale;
            scale.ScaleY = MinimumScale;

            // A change in the CurrentScale property is an indication for the client
            // for refreshing its view, ensure it is set correctly
            CurrentScale = MinimumScale;

            // Ensure the scaling applied to the layout
            Root.UpdateLayout();
            // The return value is not used. The call makes sure a TranslateTransform is attached
            // to Root before PosX and PosY are written.
            GetTranslateTransform();
            ResetPosition();
        }

        /// <summary>
        /// Example: a viewport of 800x600 and an image of 1600x1000 give scaleX 0.5 and scaleY 0.6,
        /// so MinimumScale is 0.5 and the whole image fits. Rotated by 90 degrees the image counts
        /// as 1000x1600, which gives 0.8 and 0.375, so 0.375. A zero image dimension leaves
        /// MinimumScale unchanged.
        /// </summary>
        private void SetMinimumScale()
        {
            if (ImageWidth == 0 || ImageHeight == 0)
            {
                return;
            }

            var actualImageWidth = GetActualImageWidth();
            var actualImageHeight = GetActualImageHeight();

            var scaleX = ScrollViewer.ActualWidth / actualImageWidth;
            var scaleY = ScrollViewer.ActualHeight / actualImageHeight;

            MinimumScale = Math.Min(scaleX, scaleY);
        }

        /// <summary>
        /// The comparison with double.Epsilon only matches exactly 90 or 270. Other angles, such as
        /// -90 or 450, keep the unrotated width. GetActualImageHeight below follows the same rule.
        /// </summary>
        private double GetActualImageWidth()
        {
            return Math.Abs(Rotation - 90) < double.Epsilon || Math.Abs(Rotation - 270) < double.Epsilon
                ? ImageHeight
                : ImageWidth;
        }

        private double GetActualImageHeight()
        {
            return Math.Abs(Rotation - 90) < double.Epsilon || Math.Abs(Rotation - 270) < double.Epsilon
                ? ImageWidth
                : ImageHeight;
        }

        /// <summary>
        /// Centers the image at MinimumScale on each axis where it fits and pins it to 0 where it
        /// overflows. Example: an 800x500 scaled image in an 800x600 viewport gives PosX
        /// (800-800)/2 = 0 and PosY (600-500)/2 = 50.
        /// </summary>
        protected void ResetPosition()
        {
            var imgActualWidth = GetActualImageWidth();
            var imgActualHeight = GetActualImageHeight();

            var imgScaledWidth = imgActualWidth * MinimumScale;
            var imgScaledHeight = imgActualHeight * MinimumScale;

            if (imgScaledWidth > ScrollViewer.ActualWidth)
            {
                PosX = 0;
            }
            else
            {
                PosX = (ScrollViewer.ActualWidth - imgScaledWidth) / 2;
            }

            if (imgScaledHeight > ScrollViewer.ActualHeight)
            {
                PosY = 0;
            }
            else
            {
                PosY = (ScrollViewer.ActualHeight - imgScaledHeight) / 2;
            }
        }

        /// <summary>
        /// Empty hooks that SetRotation calls before it refits the image, so derived viewers can
        /// react to the width and height swapping.
        /// </summary>
        protected virtual void ImageWidthChanged()
        {
        }

        protected virtual void ImageHeightChanged()
        {
        }

        /// <summary>
        /// Observes size change events on the given element,
        /// throttle and delegate to the <see cref="OnSizeChanged"/> method.
        /// </summary>
        protected IObservable<Unit> ObserveSizeChanged(FrameworkElement element)
        {
            // The Do step runs for every resize, so the view is refitted right away and
            // IsManipulating turns true. Throttle only lets an event through after a full second
            // with no further resize, and that event clears IsManipulating again.
            return Observable.FromEventPattern<SizeChangedEventHandler, SizeChangedEventArgs>(
                    h => element.SizeChanged += h,
                    h => element.SizeChanged -= h,
                    DispatcherScheduler.Current)
                .Do(eventPattern =>
                {
                    eventPattern.EventArgs.Handled = true;
                    IsManipulating = true;
                    OnSizeChanged();
                })
                .Throttle(TimeSpan.FromSeconds(1))
                .ObserveOn(DispatcherScheduler.Current)
                .Do(_ => IsManipulating = false)
                .Select(_ => Unit.Default);
        }

        /// <summary>
        /// Handles size/scale updates on the viewer
        /// </summary>
        private void OnSizeChanged()
        {
            // A view that was fitted stays fitted and centered after a resize. A zoomed-in view
            // keeps its scale and position, and only the lower limit for zooming out is
            // recomputed.
            if (IsAtMinimumScale)
            {
                ResetToMinimumScale();
            }
            else
            {
                SetMinimumScale();
            }
        }

        /// <summary>
        /// Showing the viewer invalidates and lays out the tiles again. Hiding it calls
        /// Clear(false), whereas unload uses Clear(true).
        /// </summary>
        protected virtual void ViewerVisibleChanged(bool isViewerVisible)
        {
            if (isViewerVisible)
            {
                TileLayer?.InvalidateTiles();
                TileLayer?.LayoutTilesIfNeeded();
            }
            else
            {
                TileLayer?.Clear(false);
            }
        }

        /// <summary>
        /// This and the two handlers below pass the value to the tile layer only when the template
        /// has been applied. Before that, OnApplyTemplate copies the value.
        /// </summary>
        protected virtual void CustomColorChanged(System.Windows.Media.Color color)
        {
            if (TileLayer == null)
            {
                return;
            }
            TileLayer.CustomColor = color;
        }

        protected virtual void UseCustomColorChanged(bool useCustomColor)
        {
            if (TileLayer == null)
            {
                return;
            }
            TileLayer.UseCustomColor = useCustomColor;
        }

        protected virtual void UseTransparenceForBackgroundChanged(bool useTransparency)
        {
            if (TileLayer == null)
            {
                return;
            }
            TileLayer.UseTransparency = useTransparency;
        }

        private static void RotationChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var rotation = (double) args.NewValue;
            (sender as SimpleDocumentViewer)?.SetRotation(rotation);
        }

        private static void ImageWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((SimpleDocumentViewer) sender).ResetToMinimumScale();
        }

        private static void ImageHeightChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((SimpleDocumentViewer) sender).ResetToMinimumScale();
        }

        private static void IsDocumentOfflineChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var tileLayer = ((SimpleDocumentViewer) sender).TileLayer;
            if (tileLayer != null)
            {
                tileLayer.IsDocumentOffline = (bool) args.NewValue;
            }
        }

        private static void CurrentScaleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var oldValue = (double) args.OldValue;
            // If the value did not really change, the scale transform is not touched again.
            if (Math.Abs((double) args.NewValue - oldValue) < double.Epsilon)
            {
                return;
            }

            (sender as SimpleDocumentViewer)?.SetScale((double) args.NewValue);
        }

        private static void IsViewerVisibleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as SimpleDocumentViewer)?.ViewerVisibleChanged((bool) args.NewValue);
        }

        private static void BackgroundImageChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var tileLayer = ((SimpleDocumentViewer) sender).TileLayer;
            if (tileLayer != null)
            {
                tileLayer.BackgroundImage = args.NewValue as string;
            }
        }

        private static void CustomColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as SimpleDocumentViewer)?.CustomColorChanged((System.Windows.Media.Color) args.NewValue);
        }

        private static void UseCustomColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as SimpleDocumentViewer)?.UseCustomColorChanged((bool) args.NewValue);
        }

        private static void UseTransparencyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as SimpleDocumentViewer)?.UseTransparenceForBackgroundChanged((bool) args.NewValue);
        }

        private static void IsManipulatingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as SimpleDocumentViewer)?.IsManipulatingChanged((bool) args.NewValue);
        }

        private static void PosXChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as SimpleDocumentViewer)?.PosXChanged((double) args.NewValue);
        }

        private static void PosYChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as SimpleDocumentViewer)?.PosYChanged((double) args.NewValue);
        }

        /// <summary>
        /// Both the tile flag and the thumbnail choice depend on HasTiles, so both are updated
        /// here.
        /// </summary>
        private static void HasTilesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var viewer = (SimpleDocumentViewer) sender;
            if (viewer.TileLayer != null)
            {
                viewer.TileLayer.HasTiles = (bool) args.NewValue;
            }
            
            viewer.ShowThumbnailOrTilesOnly();
        }

        /// <summary>
        /// The list is captured in a local, so the handler is removed from that same list later
        /// even if the Hyperlinks property has changed by then. Events are delivered on the
        /// dispatcher, and exceptions in the handler are passed to LogException.
        /// </summary>
        private void ObserveHyperlinks()
        {
            var hyperlinks = Hyperlinks;
            _hyperlinksSubscription.Disposable =
                Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                        h => hyperlinks.CollectionChanged += h,
                        h => hyperlinks.CollectionChanged -= h,
                        DispatcherScheduler.Current)
                    .Do(args => HyperlinksCollection_CollectionChanged(args.EventArgs)).LogException()
                    .Subscribe();
        }

        /// <summary>
        /// Add creates buttons for the new items. Remove finds each button by its DataContext and
        /// takes it out of both the canvas and HyperlinkPopups. Reset rebuilds all buttons from the
        /// current Hyperlinks. Replace and Move are not handled.
        /// </summary>
        private void HyperlinksCollection_CollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                var addedHyperlinkViewModels = e.NewItems.Cast<HyperlinkViewModel>().ToList();
                AddHyperlinks(addedHyperlinkViewModels);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                var removedhyperlinks = e.OldItems.Cast<HyperlinkViewModel>().ToList();
                foreach (var hyperlinkViewModel in removedhyperlinks)
                {
                    var frameworkElement =
                        HyperlinksContainer
                            .HyperlinkPopups
                            .FirstOrDefault(h =>
                                h.DataContext == hyperlinkViewModel);
                    HyperlinksContainer.Remove(frameworkElement);
                    HyperlinksContainer.HyperlinkPopups.Remove(frameworkElement);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                HyperlinksContainer.Clear();
                HyperlinksContainer.HyperlinkPopups.Clear();
                AddHyperlinks(Hyperlinks);
            }
        }
        
        /// <summary>
        /// Dispatcher.Invoke runs synchronously on the UI thread, because the buttons must be
        /// created there. When already on the UI thread it runs at once.
        /// </summary>
        private void AddHyperlinks(IList<HyperlinkViewModel> hyperlinkViewModels)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                HyperlinksContainer.HyperlinkPopups.AddRange(
                    CreateAndAddHyperlinks(hyperlinkViewModels));
            });
        }
        
        /// <summary>
        /// Returns an empty list when there is no hyperlinks layer or no view models, so a template
        /// without that part simply shows no markers.
        /// </summary>
        private List<FrameworkElement> CreateAndAddHyperlinks(IList<HyperlinkViewModel> hyperlinks)
        {
            var list = new List<FrameworkElement>();
            if (HyperlinksContainer != null && hyperlinks != null)
            {
                foreach (var model in hyperlinks)
                {
                    list.Add(CreateAndAddHyperlinkPopup(model));
                }
            }

            return list;
        }
        
        /// <summary>
        /// Builds one clickable marker. Each button is placed on the canvas at half the model's X,
        /// Y, Width and Height. Example: X 400 and Width 100 give a button 50 wide at left 200.
        /// </summary>
        private FrameworkElement CreateAndAddHyperlinkPopup(HyperlinkViewModel hyperlinkViewModel)
        {
            // A temporary hyperlink is first moved so that it is centered on the middle of the
            // visible viewport. Example: an 800x600 viewport has its center at (400, 300) in
            // viewer coordinates; that point is translated into the hyperlinks layer, and half the
            // link's width and height are taken off it, rounded to whole units.
            if (hyperlinkViewModel.IsTemporary)
            {
                var scrollViewer = ScrollViewer;
                var xCenter = scrollViewer.ActualWidth/2;
                var yCenter = scrollViewer.ActualHeight/2;
                var centerPoint = new Point(xCenter, yCenter);
                var annotationPoint = scrollViewer.TranslatePoint(centerPoint, HyperlinksContainer).ToAnnotationPoint();

                hyperlinkViewModel.Hyperlink.Y = (int)Math.Round(annotationPoint.Y - hyperlinkViewModel.Hyperlink.Height/2);
                hyperlinkViewModel.Hyperlink.X = (int)Math.Round(annotationPoint.X - hyperlinkViewModel.Hyperlink.Width/2);
            }
            
            Button button = new Button
            {
                Name = $"{hyperlinkViewModel.Hyperlink.HyperlinkType:G}_{hyperlinkViewModel.Hyperlink.Id:N}",
                Width = hyperlinkViewModel.Hyperlink.Width / 2d,
                Height = hyperlinkViewModel.Hyperlink.Height / 2d,
                Style = HyperlinkButtonStyle,
                DataContext = hyperlinkViewModel,
                Command = hyperlinkViewModel.ShowPopup,
                Content = hyperlinkViewModel
            };

            // Visibility follows the view model's Hidden property through
            // BoolToVisibilityConverter, with the parameter that converter defines.
            var visibilityBinding = new Binding
            {
                Path = new PropertyPath(nameof(hyperlinkViewModel.Hidden)),
                ConverterParameter = "I",
                Converter = new BoolToVisibilityConverter
                {
                    UseHidden = false,
                }
            };

            button.SetBinding(VisibilityProperty, visibilityBinding);

            // The behavior is attached to each button so that pressing a marker is handled by the
            // button and not treated as a pan or zoom of the document.
            Interaction.GetBehaviors(button).Add(new ManipulationBypassBehavior());
            var top = hyperlinkViewModel.Hyperlink.Y / 2d;
            var left = hyperlinkViewModel.Hyperlink.X / 2d;
            Canvas.SetTop(button, top);
            Canvas.SetLeft(button, left);

            var warningBinding = new Binding
            {
                Path = new PropertyPath(nameof(HyperlinkViewModel.ShowWarningIcon)),
                Source = hyperlinkViewModel
            };

            button.SetBinding(ButtonEx.DisplayWarningBadgeProperty, warningBinding);

            // The warning badge is turned by the negative of the current Rotation, so it cancels
            // out the document's rotation. The value is set only when the button is created.
            ButtonEx.SetRotationOfBadge(button, -Rotation);

            HyperlinksContainer.Add(button);
            
            // The view model is subscribed here and unsubscribed in the button's Unloaded handler
            // below, so removing a button from the canvas also stops its updates.
            hyperlinkViewModel.SubscribeForUpdate();

            // Show popup initially if our ViewModel has this set
            if (hyperlinkViewModel.IsTemporary)
            {
                // The button is selected only once it has loaded, which makes a new temporary link
                // open its popup straight away.
                RoutedEventHandler loadedHandler = (o, e) =>
                {
                    if (o is FrameworkElement frameworkElement)
                    {
                        HyperlinksContainer.SelectHyperlink(frameworkElement);
                    }
                };
                button.Loaded += loadedHandler;
            }
            
            RoutedEventHandler unloadedHandler = (o, e) => { ((o as FrameworkElement)?.DataContext as HyperlinkViewModel)?.UnsubscribeFromUpdate(); };
            button.Unloaded += unloadedHandler;

            hyperlinkViewModel.View = button;
            return button;
        }

        /// <summary>
        /// Only the collection subscription is replaced here. Buttons already on the canvas stay as
        /// they are until a Reset event or the next Loaded rebuilds them.
        /// </summary>
        private static void HyperlinksChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var instance = (SimpleDocumentViewer)sender;

            if (args.OldValue != null)
            {
                instance._hyperlinksSubscription.Disposable = null;
            }

            if (args.NewValue == null)
            {
                return;
            }

            instance.ObserveHyperlinks();
        }

        /// <summary>
        /// Returns true if the scale is equal to minimum scale, otherwise false.
        /// </summary>
        private bool IsAtMinimumScale =>
            Math.Abs(CurrentScale - MinimumScale) < double.Epsilon;

        /// <summary>
        /// Initializes manipulation (zoom + pan)
        /// and mouse-wheel handling.
        /// </summary>
        private void InitializeManipulations()
        {
            // For each ManipulationStarting, the deltas of that gesture are followed. Deltas that
            // have no expansion and no translation are dropped. TakeUntil ends the delta stream at
            // the next ManipulationCompleted, and HandleManipulationCompleted runs inside that
            // TakeUntil, so it only fires while a gesture that began with ManipulationStarting is
            // being followed.
            var observeManipulationStarting =
                Observable.FromEventPattern<EventHandler<ManipulationStartingEventArgs>, ManipulationStartingEventArgs>(
                    h => ManipulationStarting += h,
                    h => ManipulationStarting -= h,
                    DispatcherScheduler.Current);

            var observeManipulationDelta =
                Observable.FromEventPattern<EventHandler<ManipulationDeltaEventArgs>, ManipulationDeltaEventArgs>(
                    h => ManipulationDelta += h,
                    h => ManipulationDelta -= h,
                    DispatcherScheduler.Current);

            var observeManipulationCompleted =
                Observable.FromEventPattern<EventHandler<ManipulationCompletedEventArgs>, ManipulationCompletedEventArgs>(
                    h => ManipulationCompleted += h,
                    h => ManipulationCompleted -= h,
                    DispatcherScheduler.Current);

            observeManipulationStarting
                .Do(args => HandleManipulationStarting(args.EventArgs))
                .SelectManyDisposePrevious(_ =>
                    observeManipulationDelta
                        .Select(args => args.EventArgs)
                        .Where(args => HasManipulations(args.DeltaManipulation))
                        .Do(HandleManipulationDelta)
                        .TakeUntil(observeManipulationCompleted
                            .Do(args => HandleManipulationCompleted(args.EventArgs))))
                .LogException()
                .Subscribe()
                .DisposeWith(Subscriptions);

            ObserveMouseWheel()
                .LogException()
                .Subscribe()
                .DisposeWith(Subscriptions);
        }

        protected IObservable<Unit> ObserveMouseWheel()
        {
            // Wheel events are read in the preview phase on Root and marked handled, so the
            // ScrollViewer never scrolls by itself; the wheel always zooms. The first event of a
            // burst, when IsManipulating is still false, turns on the annotation containers'
            // animation state. After the throttle interval with no more wheel events,
            // IsManipulating is cleared and that state is turned off.
            return Observable.FromEventPattern<MouseWheelEventHandler, MouseWheelEventArgs>(
                h => Root.PreviewMouseWheel += h,
                h => Root.PreviewMouseWheel -= h,
                DispatcherScheduler.Current)
                .Select(args => args.EventArgs)
                .Do(args =>
                {
                    args.Handled = true;

                    if (!IsManipulating && EnableAnnotationSupport)
                    {
                        _annotationManager.SetContainersAnimationState(true, SimpleAnnotationLayer.AnnotationManagerContextId);
                    }

                    IsManipulating = true;
                    HandleMouseWheel(args);
                })
                .Throttle(Constants.DocumentViewer.UiEventsTrottleTimeSpan)
                .Select(_ => Unit.Default)
                .ObserveOnDispatcher()
                .Do(_ =>
                {
                    IsManipulating = false;
                    if (EnableAnnotationSupport)
                    {
                        _annotationManager.SetContainersAnimationState(false, SimpleAnnotationLayer.AnnotationManagerContextId);
                    }
                });
        }

        /// <summary>
        /// Last left or middle button pressed. HandleManipulationCompleted reads it and skips
        /// annotation selection after a middle-button gesture.
        /// </summary>
        private MouseButton _changedButton;

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // Right, X1 and X2 presses are marked handled in the preview phase, so the matching
            // MouseDown events are not raised for them. A right-click is handled on release in
            // OnPreviewMouseUp instead.
            if (e.ChangedButton == MouseButton.Left || e.ChangedButton == MouseButton.Middle)
            {
                _changedButton = e.ChangedButton;
            }
            else
            {
                // Stop propagation for all other mouse buttons
                e.Handled = true;
            }
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            // A middle-button release is swallowed unless a gesture is in progress or
            // pressed-scroll mode is active.
            var isInScrollMode = GetValue(PressedScrollHandler.IsInScrollModeProperty) as bool?;
            if (e.ChangedButton == MouseButton.Middle && !IsManipulating && !isInScrollMode.GetValueOrDefault())
            {
                e.Handled = true;
            }

            if (!IsAnnotationReadOnly && e.ChangedButton == MouseButton.Right)
            {
                // The position is taken relative to SimpleAnnotationLayer so that a later paste
                // uses annotation-layer coordinates.
                var point = e.GetPosition(SimpleAnnotationLayer);
                ShowContextMenu(point);
            }
        }

        protected override void OnTouchDown(TouchEventArgs e)
        {
            if (EnableAnnotationSupport)
            {
                _annotationManager.SetContainersAnimationState(true, SimpleAnnotationLayer.AnnotationManagerContextId);
            }

            // The annotation layer decides first whether it takes the touch. The viewer then
            // captures the device, so move and up events keep coming here even if the finger
            // leaves the control.
            e.Handled = SimpleAnnotationLayer.HandleTouchDown(e);
            CloseContextMenu();
            CaptureTouch(e.TouchDevice);
        }

        protected override void OnPreviewTouchMove(TouchEventArgs e)
        {
            // Workaround for capturing the annotationLayer
            if (SimpleAnnotationLayer.IsDeviceCaptured && e.TouchDevice.Id == SimpleAnnotationLayer.CapturedDeviceId)
            {
                // While the annotation layer owns this touch device, the move goes straight to the
                // view model and is marked handled, so it is not used for panning.
                var touchPoint = e.GetTouchPoint(SimpleAnnotationLayer);
                ViewModel.HandleTouchMoved(touchPoint.Position.ToAnnotationPoint());
                e.Handled = true;
            }
        }

        protected override void OnTouchUp(TouchEventArgs e)
        {
            ReleaseTouchCapture(e.TouchDevice);
        }

        #region EventHandling

        /// <summary>
        /// Returns true if deltaManipulation has a Expansion or a Translation.
        /// </summary>
        private bool HasManipulations(ManipulationDelta delta)
        {
            // A pure rotation delta, which has neither, is ignored. HandleManipulationStarting
            // only allows translate and scale in any case.
            return delta.Expansion.Length > 0 || delta.Translation.Length > 0;
        }

        private DateTime _timeForLongPress;

        private void HandleManipulationStarting(ManipulationStartingEventArgs args)
        {
            // The start time is recorded so that HandleManipulationCompleted can tell a long
            // press, which acts as a right-click, from a tap.
            args.Handled = true;
            args.Mode = ManipulationModes.Translate | ManipulationModes.Scale;
            _timeForLongPress = DateTime.Now;
        }

        protected virtual void HandleManipulationDelta(ManipulationDeltaEventArgs args)
        {
            args.Handled = true;
            // The gesture origin is converted twice, into ScrollViewer coordinates for the screen
            // anchor and into Root coordinates for the content anchor, so that Scale can keep the
            // content under the fingers.
            var scrollViewerOrigin = TranslatePoint(args.ManipulationOrigin, ScrollViewer);
            var contentOrigin = TranslatePoint(args.ManipulationOrigin, Root);
            
            double scaleX = args.DeltaManipulation.Scale.X;
            double scaleY = args.DeltaManipulation.Scale.Y;

            // Use the smaller scale factor for real proportional scaling
            double scaleFactor = Math.Min(scaleX, scaleY);

            // A pinch zooms and does not pan in the same delta. Only a delta with a scale of
            // exactly 1 is treated as a pan, and only when the annotation layer has not captured a
            // device, since that touch is drawing or moving an annotation.
            if (Math.Abs(scaleFactor - 1) > double.Epsilon)
            {
                Scale(scaleFactor, contentOrigin, scrollViewerOrigin);
                IsManipulating = true;
            }
            else
            {
                if (SimpleAnnotationLayer.IsDeviceCaptured)
                {
                    return;
                }

                if (args.DeltaManipulation.Translation.Length > 0)
                {
                    Translate(args.DeltaManipulation.Translation);
                    IsManipulating = true;
                }
            }
        }


        private void HandleManipulationCompleted(ManipulationCompletedEventArgs args)
        {
            // The press counts as a long press once at least LongPressDuration has passed since
            // ManipulationStarting.
            var rightClicked = DateTime.Now - _timeForLongPress >= Constants.DocumentViewer.LongPressDuration;
            var relativePoint = ((FrameworkElement)args.ManipulationContainer).TranslatePoint(args.ManipulationOrigin, SimpleAnnotationLayer);

            var translationPosition = args.TotalManipulation.Translation;
            // A LengthSquared above 30 means a movement or expansion of more than about 5.5 units.
            // Smaller movements still count as a press, so a slightly shaky long press opens the
            // menu.
            var manipulationThresholdReached = translationPosition.LengthSquared > 30;

            var expansionPosition = args.TotalManipulation.Expansion;
            var expansionThresholdReached = expansionPosition.LengthSquared > 30;

            // A gesture counts as a real manipulation only if IsManipulating was set during the
            // deltas and the total movement passed a threshold. IsManipulating is cleared here in
            // every case, which also brings the tiles back.
            var hadManipulations = IsManipulating && (expansionThresholdReached || manipulationThresholdReached);
            IsManipulating = false;

            // A long press without movement on an editable document opens the context menu where
            // the finger was, unless an annotation holds the touch.
            if (!IsAnnotationReadOnly && !hadManipulations && rightClicked && !SimpleAnnotationLayer.IsDeviceCaptured)
            {
                if (EnableAnnotationSupport)
                {
                    _annotationManager.SetContainersAnimationState(false, SimpleAnnotationLayer.AnnotationManagerContextId);
                }

                ShowContextMenu(relativePoint);
                return;
            }
            
            if (!EnableAnnotationSupport)
            {
                return;
            }
            
            _annotationManager.SetContainersAnimationState(false, SimpleAnnotationLayer.AnnotationManagerContextId);
            
            // Middle-button drags are used only for panning and never select or release
            // annotations.
            if (_changedButton == MouseButton.Middle)
            {
                return;
            }
            
            // A captured device finishes its annotation interaction. Otherwise the release is
            // treated as a tap that may select an annotation at that point.
            if (SimpleAnnotationLayer.IsDeviceCaptured)
            {
                SimpleAnnotationLayer.HandleTouchUp(args, relativePoint);
            }
            else
            {
                SimpleAnnotationLayer.HandleAnnotationSelectionIfNeeded(relativePoint);
            }
        }

        protected override void OnManipulationInertiaStarting(ManipulationInertiaStartingEventArgs e)
        {
            // Do not enable inertia
        }

        #endregion EventHandling

        #region Zooming and Scaling

        protected virtual void HandleMouseWheel(MouseWheelEventArgs e)
        {
            // One standard wheel notch, a delta of 120, changes the scale by 10 percent: +120
            // gives a factor of 1.1 and -120 gives 0.9. Math.Abs keeps the factor non-negative for
            // very large negative deltas, for example -1440 gives |1 - 1.2| = 0.2.
            var scaleFactor = e.Delta / 120.0;
            var factor = Math.Abs(1 + scaleFactor * 0.1);
            // The mouse position is taken relative to the main window and converted into
            // ScrollViewer and Root coordinates. These are the screen anchor and content anchor
            // that Scale keeps aligned.
            var mousePosition = e.MouseDevice.GetPosition(Application.Current.MainWindow);
            var pointToContent = Application.Current.MainWindow.TranslatePoint(mousePosition, ScrollViewer);
            var pointToContentRoot = Application.Current.MainWindow.TranslatePoint(mousePosition, Root);

            Scale(factor, pointToContentRoot, pointToContent);
        }

        /// <summary>
        /// At minimum scale the fitted image stays centered, so panning is blocked there, and a
        /// zero-length vector changes nothing.
        /// </summary>
        private void Translate(Vector translationVector)
        {
            // Do not allow a translation if the scale is minimal    
            if (IsAtMinimumScale || Math.Abs(translationVector.Length) < double.Epsilon)
            {
                return;
            }

            PosX += translationVector.X;
            PosY += translationVector.Y;
        }

        #endregion Zooming and Scaling

        #region Change HandlingMethods

        /// <summary>
        /// Nothing changes when there are no tiles. With toggling on in a 64-bit process, only the
        /// thumbnail flag changes. In every other case, tiles are cleared and marked as dragging
        /// while manipulating, then invalidated and laid out again once it stops.
        /// </summary>
        protected virtual void IsManipulatingChanged(bool isManipulating)
        {
            if (TileLayer == null)
            {
                return;
            }

            if (!HasTiles)
            {
                return;
            }
            
            // With toggling on in a 64-bit process, the thumbnail stands in for the tiles while
            // manipulating and the tiles come back when it stops. A 32-bit process keeps the thumbnail.
            if (ToggleBetweenThumbnailAndTiles)
            {
                TileLayer.ShowThumbnailView = isManipulating || !Environment.Is64BitProcess;
            }

            // This is performance fix: On 32 bit only show image and only update the tiles after manipulation.
            // On 64 bit this is not necessary, as we have 64 bit resource which require less memory.
            if (ToggleBetweenThumbnailAndTiles && Environment.Is64BitProcess)
            {
                return;
            }

            if (isManipulating)
            {
                TileLayer.IsDragging = true;
                TileLayer.Clear(false);
            }
            else
            {
                // The wpf "tiledimage" does not do any scaling by default, as we scale in the seadragon ultraimage that we extract from the prep agent to a 4000px image.
                // To make sure that the details are visible at the higher zoomlevels we use this workaround with tiles.
                TileLayer.IsDragging = false;
                TileLayer.InvalidateTiles();
                TileLayer.LayoutTilesIfNeeded();
            }
        }

        /// <summary>
        /// PosX and PosY map one-to-one onto the translation. GetTranslateTransform attaches one if
        /// Root has none yet.
        /// </summary>
        protected virtual void PosXChanged(double value)
        {
            var translation = GetTranslateTransform();
            translation.X = value;
        }

        protected virtual void PosYChanged(double value)
        {
            var translation = GetTranslateTransform();
            translation.Y = value;
        }

        #endregion

        #region Transformations

        /// <summary>
        /// Scale is a LayoutTransform, so it changes Root's measured size and the ScrollViewer sees
        /// the scaled extent. Panning uses a RenderTransform, which moves the content without
        /// another layout pass. Both transforms are created when first needed, and any other
        /// transform of another type in that slot is replaced.
        /// </summary>
        protected ScaleTransform GetScaleTransform()
        {
            var scale = Root.LayoutTransform as ScaleTransform;
            if (scale == null)
            {
                scale = new ScaleTransform();
                Root.LayoutTransform = scale;
            }

            return scale;
        }

        protected TranslateTransform GetTranslateTransform()
        {
            var translation = Root.RenderTransform as TranslateTransform;
            if (translation == null)
            {
                translation = new TranslateTransform();
                Root.RenderTransform = translation;
            }

            return translation;
        }

        /// <summary>
        /// One RotateTransform instance is used as the LayoutTransform of both the tile layer and
        /// the annotation layer, so setting Angle once rotates both together. It returns null
        /// before the template is applied.
        /// </summary>
        private RotateTransform GetRotateTransform()
        {
            if (TileLayer == null)
            {
                return null;
            }

            var rotate = TileLayer.LayoutTransform as RotateTransform;
            if (rotate == null)
            {
                rotate = new RotateTransform();
                TileLayer.LayoutTransform = rotate;
                if (SimpleAnnotationLayer != null)
                {
                    SimpleAnnotationLayer.LayoutTransform = rotate;
                }
            }

            return rotate;
        }

        private void SetRotation(double rotation)
        {
            var rotate = GetRotateTransform();
            if (rotate == null)
            {
                return;
            }

            rotate.Angle = rotation;
            // The width and height hooks run before the refit, because GetActualImageWidth and
            // GetActualImageHeight swap at 90 and 270 degrees.
            ImageWidthChanged();
            ImageHeightChanged();
            ResetToMinimumScale();
        }

        private void SetScale(double scale)
        {
            if (ScrollViewer == null)
            {
                return;
            }

            // Arriving at the minimum scale re-centers the image first, because panning is blocked
            // from then on.
            if (Math.Abs(scale - MinimumScale) < double.Epsilon)
            {
                ResetPosition();
            }

            var scaleTransform = GetScaleTransform();
            scaleTransform.ScaleX = scale;
            scaleTransform.ScaleY = scale;

            // Layout is forced at once, so callers such as Scale can read the new transformed
            // positions straight after CurrentScale changes. The scale is passed to the annotation
            // manager as a float, but only when annotations are enabled and the layer has a
            // context id.
            Root.UpdateLayout();
            if (scale > 0 && EnableAnnotationSupport && !string.IsNullOrWhiteSpace(SimpleAnnotationLayer.AnnotationManagerContextId))
            {
                _annotationManager.SetScale((float)scale, SimpleAnnotationLayer.AnnotationManagerContextId);
            }
        }

        /// <summary>
        /// Multiplies the current scale by the factor, keeps it between MinimumScale and 4, and
        /// then pans so that the content point centerAtImage ends up under the screen point
        /// centerAtHost again. Example: at CurrentScale 0.5, a factor of 1.1 gives 0.55.
        /// </summary>
        protected void Scale(double scale, Point centerAtImage, Point centerAtHost)
        {
            // When CurrentScale is not yet usable (zero, NaN or infinite), MinimumScale is taken
            // as the base instead.
            var newScale = double.IsInfinity(CurrentScale) || double.IsNaN(CurrentScale) || Math.Abs(CurrentScale) < double.Epsilon
                ? MinimumScale * scale
                : CurrentScale * scale;
            // Zooming out past the limit lands exactly on MinimumScale and re-centers. Example: a
            // minimum of 0.5 and a factor of 0.9 give 0.45, which is clamped to 0.5. Once at the
            // minimum, further zoom-out does nothing.
            if (newScale <= MinimumScale)
            {
                if (IsAtMinimumScale)
                {
                    return;
                }

                var scaleTransform = GetScaleTransform();
                scaleTransform.ScaleX = MinimumScale;
                scaleTransform.ScaleY = MinimumScale;

                // A change in the CurrentScale property is an indication for the client
                // for refreshing its view, ensure it is set correctly
                CurrentScale = MinimumScale;

                // Ensure the scaling applied to the layout
                ResetPosition();

                return;
            }

            // The maximum zoom level
            if (newScale > 4 && Math.Abs(CurrentScale - 4) < double.Epsilon)
            {
                return;
            }

            // Setting CurrentScale runs SetScale, which applies the transform and forces layout,
            // so the positions computed below already reflect the new scale.
            CurrentScale = newScale > 4 ? 4 : newScale;

            // Compute translation so that the point (x,y) still will be in the same logical position after scaling.
            // The expression can be derived or found in any text-book,
            // Scale(x, s) = tx-(x.Cos(r)-y.Sin(r)).s + (x.Cos(r)-y.Sin(r)).s
            // Scale(x, s) = tx- (x.Cos(r) - y.Sin(r)) . (s - 1)
            // Scale(y, s) = ty-(y.Cos(r)+x.Sin(r)).s + (y.Cos(r)+x.Sin(r)).s
            // or
            // Scale(y, s) = ty- (y.Cos(r) + x.Sin(r)).(s - 1)
            // where r equals 0 and cos r = 1, and sin r = 0 and (x,y) = centerAtImage
            var translationPoint = Root.TranslatePoint(centerAtImage, this);
            // The vector goes from where the anchored content point lies now to where the pointer
            // is, both in viewer coordinates. Translate then moves the content back under the
            // pointer. It does nothing at minimum scale.
            var translationVector = (ScrollViewer.TranslatePoint(centerAtHost, this) - translationPoint);
            Translate(translationVector);
        }

        #endregion Transformations
    }
}
