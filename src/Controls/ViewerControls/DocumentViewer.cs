/*
 * Shows one document page as tiles, with annotation, smart-link and search-highlight layers,
 * inside a parent ScrollViewer, and turns mouse, touch and keyboard input into zoom, pan, swipe
 * navigation and annotation actions. OnApplyTemplate finds the template parts and attaches Loaded
 * and Unloaded handlers. Loaded computes a fit scale from the host size, starts the Rx pipelines
 * for manipulations, the mouse wheel and zoom resets, and installs window shortcuts and a context
 * menu; Unloaded undoes this. Zoom and pan live in the root grid's matrix transform; CurrentScale
 * mirrors its scale and is passed to the annotation manager on each change. A manipulation runs
 * Starting, then Delta, then Completed, where completion picks a bounce-back, annotation touch-up,
 * swipe, long-press paste menu or tap selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Exceptions;
using MvvmCross.Localization;
using LannoDor.Animations;
using LannoDor.Behaviors;
using LannoDor.Client;
using LannoDor.Client.Entities;
using LannoDor.Client.Entities.Annotations;
using LannoDor.Client.Entities.SheetText;
using LannoDor.Client.Extensions;
using LannoDor.Controls.ViewerControls;
using LannoDor.Core.Extensions;
using LannoDor.Core.Helpers;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Annotations;
using LannoDor.Core.ViewModels.Browse;
using LannoDor.Core.ViewModels.Viewer;
using LannoDor.Database.Repositories;
using LannoDor.Extensions;
using LannoDor.Logging;
using LannoDor.MouseHelpers;
using LannoDor.Settings;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Rectangle = LannoDor.Client.Entities.Annotations.Rectangle;

namespace LannoDor.Controls.ViewerControls
{
    /// <summary>
    /// OnApplyTemplate checks the tile layer and root grid with ValidateNotNull; the link layer,
    /// annotation layer and highlight decorator are only looked up by these names.
    /// </summary>
    [TemplatePart(Name = TilesLayerPart, Type = typeof(TileLayer))]
    [TemplatePart(Name = RootPart, Type = typeof(Grid))]
    [TemplatePart(Name = HyperlinksCanvasPart, Type = typeof(SmartLinkLayer))]
    [TemplatePart(Name = BackgroundImagePart, Type = typeof(Image))]
    [TemplatePart(Name = AnnotationLayerPart, Type = typeof(AnnotationLayer))]
    [TemplatePart(Name = HighlightDecoratorPart, Type = typeof(DocumentSearchHighlightDecorator))]
    public class DocumentViewer : Control
    {
        #region DependencyProperties

        #region Properties

        /// <summary>
        /// The matrix transform of this grid holds the zoom and pan. ResetScale, ResetLayer, the
        /// gesture handlers and the scroll and zoom helpers all read or replace it.
        /// </summary>
        public const string RootPart = "PART_RootLayer";

        public const string AnnotationLayerPart = "PART_AnnotationLayer";

        private const string TilesLayerPart = "PART_TilesLayer";

        private const string HyperlinksCanvasPart = "PART_HyperlinksLayer";

        private const string BackgroundImagePart = "PART_BackgroundImage";

        private const string HighlightDecoratorPart = "PART_HighlightDecorator";

        /// <summary>
        /// Template binding for the page background; no code in this class reads it.
        /// </summary>
        public static readonly DependencyProperty BackgroundImageProperty = DependencyProperty.Register(
            "BackgroundImage", typeof (string), typeof (DocumentViewer),
            new PropertyMetadata(default(string)));

        /// <summary>
        /// Exposed for template bindings of the annotation layer; this class never reads the list
        /// itself.
        /// </summary>
        public static readonly DependencyProperty AnnotationViewModelsProperty =
            DependencyProperty.Register("AnnotationViewModels", typeof (ObservableList<AnnotationViewModel>),
                typeof (DocumentViewer), new PropertyMetadata(default(ObservableList<AnnotationViewModel>)));

        public static readonly DependencyProperty AnnotationInfoDataTemplateProperty =
            DependencyProperty.Register("AnnotationInfoDataTemplate", typeof (DataTemplate),
                typeof (DocumentViewer), new PropertyMetadata(default(DataTemplate)));

        /// <summary>
        /// A change of either image dimension calls OnDocumentSizeChanged, which replays any
        /// pending ScrollToDocumentRectRequest against the new size.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register(
            "ImageWidth", typeof (int), typeof (DocumentViewer),
            new FrameworkPropertyMetadata(0, OnDocumentSizeChanged));

        public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register(
            "ImageHeight", typeof (int), typeof (DocumentViewer),
            new FrameworkPropertyMetadata(0, OnDocumentSizeChanged));

        /// <summary>
        /// Degrees. 90 and 270 swap width and height for the fit-scale calculation, and
        /// ScrollToRectangle rotates the image extent by this value.
        /// </summary>
        public static readonly DependencyProperty RotationProperty = DependencyProperty.Register(
            "Rotation", typeof (int), typeof (DocumentViewer),
            new FrameworkPropertyMetadata(0, OnDocumentSizeChanged));

        public static readonly DependencyProperty TilesProperty = DependencyProperty.Register(
            "Tiles", typeof (TileCollection), typeof (DocumentViewer), new PropertyMetadata(default(TileCollection)));

        /// <summary>
        /// Upper zoom limit, 4.0 by default. ApplyScale, ResetLayer, ScrollToRectangle and the
        /// bounce-back both clamp to it, and ZoomToHyperlink zooms straight to it.
        /// </summary>
        public static readonly DependencyProperty MaximumScaleProperty = DependencyProperty.Register(
            "MaximumScale", typeof (double), typeof (DocumentViewer), new FrameworkPropertyMetadata(4.0));

        /// <summary>
        /// The 1.0 default applies only until CalculateAndSetMinimumScale replaces it with the fit
        /// scale. That happens when the image size and the scroll host size are both known.
        /// </summary>
        public static readonly DependencyProperty MinimumScaleProperty = DependencyProperty.Register(
            "MinimumScale", typeof (double), typeof (DocumentViewer), new FrameworkPropertyMetadata(1.0));

        public static readonly DependencyProperty IsDocumentOfflineProperty = DependencyProperty.Register(
            "IsDocumentOffline", typeof (bool), typeof (DocumentViewer),
            new PropertyMetadata(default(bool)));

        /// <summary>
        /// Each non-null change after the template is applied runs DocumentChanged. That call
        /// resets the tile layer and recomputes the fit scale.
        /// </summary>
        public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register(
            "Document", typeof (Document), typeof (DocumentViewer),
            new PropertyMetadata(default(Document), DocumentChanged));

        /// <summary>
        /// Current page and document indexes are only read in HandleSwipeGestureIfNeeded, to
        /// compute the neighbour passed to the swipe commands.
        /// </summary>
        public static readonly DependencyProperty CurrentPageIndexProperty = DependencyProperty.Register(
            "CurrentPageIndex", typeof (int), typeof (DocumentViewer),
            new PropertyMetadata(default(int)));

        public static readonly DependencyProperty CurrentDocumentIndexProperty = DependencyProperty.Register(
            "CurrentDocumentIndex", typeof (int), typeof (DocumentViewer),
            new PropertyMetadata(default(int)));

        /// <summary>
        /// Receives the index of the previous or next document when a horizontal swipe ends at fit
        /// scale.
        /// </summary>
        public static readonly DependencyProperty ChangeOnSwipeDocumentProperty = DependencyProperty.Register(
            "ChangeOnSwipeDocument", typeof (ICommand), typeof (DocumentViewer),
            new PropertyMetadata(default(ICommand)));

        /// <summary>
        /// Receives the index of the previous or next page when a vertical swipe ends at fit scale.
        /// </summary>
        public static readonly DependencyProperty ChangeOnSwipePageProperty = DependencyProperty.Register(
            "ChangeOnSwipePage", typeof (ICommand), typeof (DocumentViewer), new PropertyMetadata(default(ICommand)));

        /// <summary>
        /// These clipboard and edit commands are wrapped in key bindings on Loaded. Later changes
        /// to them take effect only on the next Loaded.
        /// </summary>
        public static readonly DependencyProperty PasteCommandProperty = DependencyProperty.Register(
            "PasteCommand", typeof (ICommand), typeof (DocumentViewer), new PropertyMetadata(default(ICommand)));

        public static readonly DependencyProperty CopyCommandProperty = DependencyProperty.Register(
            "CopyCommand", typeof (ICommand), typeof (DocumentViewer), new PropertyMetadata(default(ICommand)));

        public static readonly DependencyProperty CutCommandProperty = DependencyProperty.Register(
            "CutCommand", typeof (ICommand), typeof (DocumentViewer), new PropertyMetadata(default(ICommand)));

        public static readonly DependencyProperty DeleteCommandProperty = DependencyProperty.Register("DeleteCommand",
            typeof (ICommand),
            typeof (DocumentViewer), new PropertyMetadata(default(ICommand)));

        public static readonly DependencyProperty SelectAllCommandProperty = DependencyProperty.Register(
            "SelectAllCommand", typeof (ICommand),
            typeof (DocumentViewer), new PropertyMetadata(default(ICommand)));

        public static readonly DependencyProperty DiscardMultiSelectCommandProperty = DependencyProperty.Register(
            "DiscardMultiSelectCommand", typeof (ICommand),
            typeof (DocumentViewer), new PropertyMetadata(default(ICommand)));

        /// <summary>
        /// Undo and redo are wrapped by UnlessEditingText, so Ctrl+Z and Ctrl+Y are left to a
        /// focused text box.
        /// </summary>
        public static readonly DependencyProperty UndoCommandProperty = DependencyProperty.Register("UndoCommand",
            typeof (ICommand), typeof (DocumentViewer),
            new PropertyMetadata(default(ICommand)));

        public static readonly DependencyProperty RedoCommandProperty = DependencyProperty.Register("RedoCommand",
            typeof (ICommand), typeof (DocumentViewer),
            new PropertyMetadata(default(ICommand)));

        public static readonly DependencyProperty DocumentIdProperty = DependencyProperty.Register("DocumentId",
            typeof (Guid), typeof (DocumentViewer),
            new PropertyMetadata(default(Guid)));

        public static readonly DependencyProperty ProjectIdProperty = DependencyProperty.Register("ProjectId",
            typeof(Guid),
            typeof(DocumentViewer),
            new PropertyMetadata(default(Guid)));

        /// <summary>
        /// Starts at 0.0 and is set to MinimumScale by ResetScale on Loaded. It is then kept equal
        /// to the scale of the root matrix by the zoom paths and OnMatrixAnimationCompleted.
        /// </summary>
        public static readonly DependencyProperty CurrentScaleProperty =
            DependencyProperty.Register("CurrentScale", typeof (double), typeof (DocumentViewer),
                new PropertyMetadata(0.0));

        /// <summary>
        /// Becoming visible makes the tile layer drop stale tiles and lay out again. Becoming
        /// hidden clears it with false, while Unloaded clears it with true.
        /// </summary>
        public static readonly DependencyProperty IsViewerDisplayedProperty = DependencyProperty.Register(
            "IsViewerDisplayed", typeof (bool), typeof (DocumentViewer),
            new PropertyMetadata(default(bool), (o, args) =>
            {
                if ((bool) args.NewValue)
                {
                    // The variable holds the tile layer, not the viewer. Before the template is
                    // applied it is null, and the ?. calls do nothing.
                    var viewer = (o as DocumentViewer)?._tileLayer;
                    viewer?.InvalidateTiles();
                    viewer?.LayoutTilesIfNeeded();
                }
                else
                {
                    (o as DocumentViewer)?._tileLayer?.Clear(false);
                }
            }));

        public static readonly DependencyProperty DocumentViewModelProperty = DependencyProperty.Register(
            "DocumentViewModel", typeof (DocumentItemViewModel), typeof (DocumentViewer),
            new PropertyMetadata(null));

        public static readonly DependencyProperty HighlightBrushProperty = DependencyProperty.Register(
            "HighlightBrush", typeof (Brush), typeof (DocumentViewer), new PropertyMetadata(Brushes.Yellow));

        /// <summary>
        /// Starts at 1, unlike the zero-based CurrentPageIndex; this class only stores the value
        /// for bindings.
        /// </summary>
        public static readonly DependencyProperty PageNumberProperty = DependencyProperty.Register(
            "PageNumber", typeof (int), typeof (DocumentViewer),
            new PropertyMetadata(1));

        public static readonly DependencyProperty SearchResultsProperty = DependencyProperty.Register(
            "SearchResults", typeof (IEnumerable<SheetText>), typeof (DocumentViewer),
            new PropertyMetadata(null));

        public static readonly DependencyProperty HighlightedTermsProperty = DependencyProperty.Register(
            "HighlightedTerms", typeof (IEnumerable<string>), typeof (DocumentViewer),
            new PropertyMetadata(null));

        #endregion

        #region Behavior

        /// <summary>
        /// Template parts, assigned in OnApplyTemplate; each is null until then.
        /// </summary>
        private Grid _root;
        private AnnotationLayer _annotationLayer;
        private TileLayer _tileLayer;
        private DocumentSearchHighlightDecorator _highlightDecorator;

        /// <summary>
        /// Resolved from the MvvmCross IoC container in the constructor. The container must be set
        /// up before any viewer is created.
        /// </summary>
        private readonly AnnotationService _annotationService;
        private readonly IAnnotationManager _annotationManager;
        private readonly IMvxLanguageBinder _localization;

        /// <summary>
        /// Rebuilds the menu on every opening so that it matches the current clipboard. Without
        /// copied annotations it stays empty, and ShowContextMenu then does not open it.
        /// </summary>
        private void ResetContextMenu()
        {
            if (ContextMenu == null)
            {
                return;
            }
            // Clearing first keeps items from an earlier opening from piling up. Each opening
            // creates new items with new handlers.
            ContextMenu.Items.Clear();
            if (_annotationService.CopiedAnnotations?.Any() == true)
            {
                // StaysOpenOnClick stops the menu from closing on its own. Each handler below sets
                // IsOpen to false after it starts its paste.
                var pasteOnPointPlacement = new MenuItem()
                {
                    Header = _localization.GetText("contextmenu_annotation_paste"),
                    StaysOpenOnClick = true
                };
                var pasteOnAllDocumentsPlacement = new MenuItem()
                {
                    Header = _localization.GetText("contextmenu_annotation_paste_on_all_documents"),
                    StaysOpenOnClick = true
                };
                var pasteOnAllPagesPlacement = new MenuItem()
                {
                    Header = _localization.GetText("contextmenu_annotation_paste_on_all_pages"),
                    StaysOpenOnClick = true
                };
                // The handlers are on PreviewMouseLeftButtonDown rather than Click, so a paste
                // starts when the button is pressed.
                pasteOnPointPlacement.PreviewMouseLeftButtonDown += PasteMenuItem_Click;
                pasteOnAllPagesPlacement.PreviewMouseLeftButtonDown += PasteOnAllPagesMenuItem_PreviewMouseLeftButtonDown;
                pasteOnAllDocumentsPlacement.PreviewMouseLeftButtonDown += PasteOnAllDocumentsMenuItem_PreviewMouseLeftButtonDown;
                
                // Point paste is always offered when something is copied. The two bulk options
                // also need a DocumentViewerViewModel DataContext whose flags allow them.
                ContextMenu.Items.Add(pasteOnPointPlacement);
                
                if (DataContext is DocumentViewerViewModel viewModel)
                {
                    if (viewModel.CanPasteOnFolderDocuments)
                    {
                        ContextMenu.Items.Add(pasteOnAllDocumentsPlacement);
                    }
                    if (viewModel.CanPasteOnOtherPages)
                    {
                        ContextMenu.Items.Add(pasteOnAllPagesPlacement);
                    }
                } 
                    
                
                
            }
        }

        /// <summary>
        /// Opens at the current mouse position. It returns without opening when there is no menu or
        /// the rebuild left it empty.
        /// </summary>
        private void ShowContextMenu(Point p)
        {
            ResetContextMenu();

            if (ContextMenu == null || ContextMenu.Items.Count == 0)
            {
                return;
            }

            // Loaded creates the menu with Center placement, so MousePoint is set again on every
            // opening.
            ContextMenu.Placement = PlacementMode.MousePoint;
            ContextMenu.IsOpen = true;
        }

        private void CloseContextMenu()
        {
            if (ContextMenu?.IsOpen == true)
            {
                ContextMenu.IsOpen = false;
            }
        }

        private void PasteOnAllDocumentsMenuItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The paste task is not awaited, so the menu closes at once rather than after the
            // paste finishes.
            _annotationService.PasteAnnotationOnAllFolderDocuments().FireAndForget();
            if (ContextMenu != null)
            {
                ContextMenu.IsOpen = false;
            }
        }

        private void PasteOnAllPagesMenuItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _annotationService.PasteAnnotationOnAllPages().FireAndForget();
            if (ContextMenu != null)
            {
                ContextMenu.IsOpen = false;
            }
        }

        private void PasteMenuItem_Click(object sender, MouseButtonEventArgs e)
        {
            // _pressedPoint is in annotation-layer coordinates. It was stored before the menu
            // opened, by the right click in OnPreviewMouseDown or the long press in
            // CompleteManipulations.
            _annotationService.PasteAnnotation(_pressedPoint.ToAnnotationPoint()).FireAndForget();
            if (ContextMenu != null)
            {
                ContextMenu.IsOpen = false;
            }
        }


        #endregion

        #region MethodsProperties

        public string BackgroundImage
        {
            get => (string) GetValue(BackgroundImageProperty);
            set => SetValue(BackgroundImageProperty, value);
        }

        public ObservableList<AnnotationViewModel> AnnotationViewModels
        {
            get => (ObservableList<AnnotationViewModel>) GetValue(AnnotationViewModelsProperty);
            set => SetValue(AnnotationViewModelsProperty, value);
        }

        public DataTemplate AnnotationInfoDataTemplate
        {
            get => (DataTemplate) GetValue(AnnotationInfoDataTemplateProperty);
            set => SetValue(AnnotationInfoDataTemplateProperty, value);
        }

        public int ImageWidth
        {
            get => (int) GetValue(ImageWidthProperty);
            set => SetValue(ImageWidthProperty, value);
        }

        public int ImageHeight
        {
            get => (int) GetValue(ImageHeightProperty);
            set => SetValue(ImageHeightProperty, value);
        }

        public int Rotation
        {
            get => (int) GetValue(RotationProperty);
            set => SetValue(RotationProperty, value);
        }

        public TileCollection Tiles
        {
            get => (TileCollection) GetValue(TilesProperty);
            set => SetValue(TilesProperty, value);
        }

        public double MaximumScale
        {
            get => (double) GetValue(MaximumScaleProperty);
            set => SetValue(MaximumScaleProperty, value);
        }

        public double MinimumScale
        {
            get => (double) GetValue(MinimumScaleProperty);
            set => SetValue(MinimumScaleProperty, value);
        }

        public bool IsDocumentOffline
        {
            get => (bool) GetValue(IsDocumentOfflineProperty);
            set => SetValue(IsDocumentOfflineProperty, value);
        }

        /// <summary>
        /// Does nothing for a null document or before the template is applied. OnApplyTemplate sets
        /// HasTiles itself for a document that was assigned earlier.
        /// </summary>
        private static void DocumentChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            var viewer = (DocumentViewer) o;
            if (args.NewValue == null || viewer._tileLayer == null)
            {
                return;
            }

            var document = (Document) args.NewValue;
            // A document with a TilesSize of 0 is marked as having no tiles.
            viewer._tileLayer.HasTiles = document.TilesSize > 0;
            // ResetLayer recomputes the fit scale and either snaps back to it or keeps the
            // previous zoom relative to the fit.
            viewer.ResetLayer();
        }

        public int CurrentPageIndex
        {
            get => (int) GetValue(CurrentPageIndexProperty);
            set => SetValue(CurrentPageIndexProperty, value);
        }

        public int CurrentDocumentIndex
        {
            get { return (int) GetValue(CurrentDocumentIndexProperty); }
            set { SetValue(CurrentDocumentIndexProperty, value); }
        }

        public ICommand ChangeOnSwipeDocument
        {
            get => (ICommand) GetValue(ChangeOnSwipeDocumentProperty);
            set => SetValue(ChangeOnSwipeDocumentProperty, value);
        }

        public ICommand ChangeOnSwipePage
        {
            get => (ICommand) GetValue(ChangeOnSwipePageProperty);
            set => SetValue(ChangeOnSwipePageProperty, value);
        }

        public Document Document
        {
            get => (Document) GetValue(DocumentProperty);
            set => SetValue(DocumentProperty, value);
        }

        public ICommand PasteCommand
        {
            get => (ICommand) GetValue(PasteCommandProperty);
            set => SetValue(PasteCommandProperty, value);
        }

        public ICommand CopyCommand
        {
            get => (ICommand) GetValue(CopyCommandProperty);
            set => SetValue(CopyCommandProperty, value);
        }

        public ICommand CutCommand
        {
            get => (ICommand) GetValue(CutCommandProperty);
            set => SetValue(CutCommandProperty, value);
        }

        public ICommand DeleteCommand
        {
            get => (ICommand) GetValue(DeleteCommandProperty);
            set => SetValue(DeleteCommandProperty, value);
        }

        public ICommand SelectAllCommand
        {
            get => (ICommand) GetValue(SelectAllCommandProperty);
            set => SetValue(SelectAllCommandProperty, value);
        }

        public ICommand DiscardMultiSelectCommand
        {
            get => (ICommand) GetValue(DiscardMultiSelectCommandProperty);
            set => SetValue(DiscardMultiSelectCommandProperty, value);
        }

        public ICommand UndoCommand
        {
            get => (ICommand) GetValue(UndoCommandProperty);
            set => SetValue(UndoCommandProperty, value);
        }

        public ICommand RedoCommand
        {
            get => (ICommand) GetValue(RedoCommandProperty);
            set => SetValue(RedoCommandProperty, value);
        }

        public Guid DocumentId
        {
            get => (Guid)GetValue(DocumentIdProperty);
            set => SetValue(DocumentIdProperty, value);
        }

        public Guid ProjectId
        {
            get => (Guid)GetValue(ProjectIdProperty);
            set => SetValue(ProjectIdProperty, value);
        }

        public double CurrentScale
        {
            get => (double) GetValue(CurrentScaleProperty);
            set => SetValue(CurrentScaleProperty, value);
        }

        public bool IsViewerDisplayed
        {
            get => (bool) GetValue(IsViewerDisplayedProperty);
            set => SetValue(IsViewerDisplayedProperty, value);
        }

        public DocumentItemViewModel DocumentViewModel
        {
            get => (DocumentItemViewModel) GetValue(DocumentViewModelProperty);
            set => SetValue(DocumentViewModelProperty, value);
        }

        public Brush HighlightBrush
        {
            get => (Brush) GetValue(HighlightBrushProperty);
            set => SetValue(HighlightBrushProperty, value);
        }

        public int PageNumber
        {
            get => (int) GetValue(PageNumberProperty);
            set => SetValue(PageNumberProperty, value);
        }

        public IEnumerable<SheetText> SearchResults
        {
            get => (IEnumerable<SheetText>) GetValue(SearchResultsProperty);
            set => SetValue(SearchResultsProperty, value);
        }

        public IEnumerable<string> HighlightedTerms
        {
            get => (IEnumerable<string>) GetValue(HighlightedTermsProperty);
            set => SetValue(HighlightedTermsProperty, value);
        }

        /// <summary>
        /// Registered for ImageWidth, ImageHeight and Rotation. When a scroll request is pending it
        /// runs again, so the target is computed with the current dimensions.
        /// </summary>
        private static void OnDocumentSizeChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var documentViewer = sender as DocumentViewer;
            var pendingRequest = documentViewer.ScrollToDocumentRectRequest;
            if (pendingRequest != null)
            {
                documentViewer.ScrollToRectangle(pendingRequest);
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Holds the manipulation, wheel, zoom-reset and pressed-scroll subscriptions made on
        /// Loaded. Clear in Unloaded disposes them but leaves the composite usable for the next
        /// Loaded.
        /// </summary>
        private readonly CompositeDisposable _subscriptions = new CompositeDisposable();
        /// <summary>
        /// Assigning a new Disposable disposes the previous one, so at most one hyperlink list is
        /// observed at a time.
        /// </summary>
        private readonly SerialDisposable _hyperlinksSubscription = new SerialDisposable();
        /// <summary>
        /// The exact binding instances added to the main window, kept so that Unloaded can remove
        /// just these. It starts empty, so an Unloaded before any Loaded removes nothing.
        /// </summary>
        private InputBinding[] _windowInputBindings = Array.Empty<InputBinding>();

        /// <summary>
        /// Points the default style key at this type so that the theme style, which supplies the
        /// template parts, is applied.
        /// </summary>
        static DocumentViewer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DocumentViewer),
                new FrameworkPropertyMetadata(typeof(DocumentViewer)));
        }

        public DocumentViewer()
        {
            _annotationService = Mvx.IoCProvider.Resolve<AnnotationService>();
            _annotationManager = Mvx.IoCProvider.Resolve<IAnnotationManager>();
            _localization = Mvx.IoCProvider.Resolve<IMvxLanguageBinder>();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The tile layer and root grid are required. The other parts are looked up without a
            // check.
            _tileLayer = this.FindChildControl<TileLayer>(TilesLayerPart)
                .ValidateNotNull(TilesLayerPart);
            _root = this.FindChildControl<Grid>(RootPart)
                .ValidateNotNull(RootPart);
            _hyperlinksContainer = this.FindChildControl<SmartLinkLayer>(HyperlinksCanvasPart);
            _annotationLayer = this.FindChildControl<AnnotationLayer>(AnnotationLayerPart);
            _highlightDecorator = this.FindChildControl<DocumentSearchHighlightDecorator>(HighlightDecoratorPart);
            // Found once, by walking up the visual parents, and captured by both the Loaded and
            // Unloaded handlers below.
            var scrollHost = this.FindParentControl<ScrollViewer>();

            if (Document != null)
            {
                // Repeats the DocumentChanged assignment for a document set before the template
                // existed, because DocumentChanged skips when there is no tile layer.
                _tileLayer.HasTiles = Document.TilesSize > 0;
            }
            _highlightDecorator.MinimumHighlightPixelsSize = new Size(0, 0); // Don't show extra text Highlight

            // Runs once the control is in the tree, when the scroll host has ActualWidth and
            // ActualHeight for the fit-scale calculation.
            Loaded += (s, e) =>
            {
                var width = ImageWidth;
                var height = ImageHeight;

                // For example, a 2000×1000 image rotated 90 fits as 1000 wide and 2000 tall.
                if (Rotation == 90 || Rotation == 270)
                {
                    height = ImageWidth;
                    width = ImageHeight;
                }

                // The minimum is computed before ResetScale, so CurrentScale starts at the fit
                // scale and not at the 1.0 default.
                CalculateAndSetMinimumScale(scrollHost, width, height);
                scrollHost.SizeChanged += ScrollHost_SizeChanged;
                _annotationManager?.ResetZoom();
                ResetScale();

                PressedScrollHandler.RegisterPressedScroll(_root).DisposeWith(_subscriptions);
                MouseTouchDevice.RegisterEvents(_root);

                InitializeManipulations();
                // ObserveResetScale casts DataContext, so at this point it must already be a
                // DocumentViewerViewModel.
                ObserveResetScale().LogException()
                    .Subscribe()
                    .DisposeWith(_subscriptions);

                // Unload drops the hyperlink subscription, so the current list is observed again.
                if (Hyperlinks != null)
                {
                    ObserveHyperlinks();
                }

                // Each gesture is bound to the command value current at this Loaded.
                var pasteKeyGesture = new KeyGesture(Key.V, ModifierKeys.Control);
                var pasteInputBinding = new InputBinding(PasteCommand, pasteKeyGesture);

                var copyKeyGesture = new KeyGesture(Key.C, ModifierKeys.Control);
                var copyInputBinding = new InputBinding(CopyCommand, copyKeyGesture);

                var cutKeyGesture = new KeyGesture(Key.X, ModifierKeys.Control);
                var cutInputBinding = new InputBinding(CutCommand, cutKeyGesture);

                var deleteKeyGesture = new KeyGesture(Key.Delete);
                var deleteInputBinding = new InputBinding(DeleteCommand, deleteKeyGesture);

                var selectAllKeyGesture = new KeyGesture(Key.A, ModifierKeys.Control);
                var selectAllInputBinding = new InputBinding(SelectAllCommand, selectAllKeyGesture);

                var discardMultiSelectKeyGesture = new KeyGesture(Key.Escape);
                var discardMultiSelectInputBinding = new InputBinding(DiscardMultiSelectCommand,
                    discardMultiSelectKeyGesture);

                var undoRedoBindings = CreateUndoRedoInputBindings();
                // A fresh menu is made on each Loaded. Its own input bindings keep the shortcuts
                // working while it holds keyboard focus.
                ContextMenu = new ContextMenu
                {
                    StaysOpen = false,
                    Placement = PlacementMode.Center,
                    PlacementTarget = this
                };

                // Copy is left out here and is reachable only through the window bindings.
                ContextMenu.InputBindings.Add(cutInputBinding);
                ContextMenu.InputBindings.Add(pasteInputBinding);
                ContextMenu.InputBindings.Add(deleteInputBinding);
                ContextMenu.InputBindings.Add(selectAllInputBinding);
                ContextMenu.InputBindings.Add(discardMultiSelectInputBinding);
                ContextMenu.InputBindings.AddRange(undoRedoBindings);

                // Remembered so that Unloaded removes these instances and no others.
                _windowInputBindings = new[] { pasteInputBinding, copyInputBinding, cutInputBinding, deleteInputBinding,
                    selectAllInputBinding, discardMultiSelectInputBinding }.Concat(undoRedoBindings).ToArray();
                // Window-level bindings make the shortcuts work wherever focus is in the main
                // window, not only inside the viewer.
                Application.Current.MainWindow.InputBindings.AddRange(_windowInputBindings);
            };

            // Only the bindings this viewer added are taken off the window; other code keeps its
            // own. Loaded adds them back each time the viewer is shown again.
            Unloaded += (s, e) =>
            {
                ContextMenu?.InputBindings.Clear();
                foreach (var binding in _windowInputBindings)
                {
                    Application.Current.MainWindow?.InputBindings.Remove(binding);
                }

                MouseTouchDevice.UnregisterEvents(_root);
                // Clears the tile layer with true, while hiding through IsViewerDisplayed passes
                // false.
                _tileLayer.Clear(true);
                // Disposes every pipeline started on Loaded, so that the next Loaded can subscribe
                // again without doubling the handlers.
                _subscriptions.Clear();
                _hyperlinksSubscription.Disposable = null;

                // Resets the annotation manager's context to "Main" with null arguments.
                _annotationManager.SetAnnotationManagerContext("Main", null, null);
                scrollHost.SizeChanged -= ScrollHost_SizeChanged;
                // The second collection reclaims objects whose finalizers ran during
                // WaitForPendingFinalizers.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            };
        }

        /// <summary>
        /// The undo and redo commands are captured when this is called, so bindings made on one
        /// Loaded keep those command instances until the next Loaded.
        /// </summary>
        internal InputBinding[] CreateUndoRedoInputBindings()
        {
            var undoKeyGesture = new KeyGesture(Key.Z, ModifierKeys.Control);
            var undoBinding = new InputBinding(UnlessEditingText(UndoCommand), undoKeyGesture);

            var redoKeyGesture = new KeyGesture(Key.Y, ModifierKeys.Control);
            var redoBinding = new InputBinding(UnlessEditingText(RedoCommand), redoKeyGesture);

            var bindings = new[] { undoBinding, redoBinding };
            return bindings;
        }

        /// <summary>
        /// The wrapper reports cannot-execute while a TextBoxBase has keyboard focus, which leaves
        /// the shortcut to the text box. It also does so when the inner command is null or refuses
        /// a null parameter.
        /// </summary>
        private static ICommand UnlessEditingText(ICommand command)
        {
            var actionCanBeExecuted = (Func<bool>) (() =>
                !(Keyboard.FocusedElement is TextBoxBase) && command?.CanExecute(null) == true);

            // Always passes null as the parameter, matching the CanExecute(null) check.
            return new MvxCommand(() => command?.Execute(null), actionCanBeExecuted);
        }

        /// <summary>
        /// As on Loaded and in ResetLayer, width and height are swapped for 90 and 270.
        /// </summary>
        private void ScrollHost_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer != null)
            {
                var isTurned = Rotation == 90 || Rotation == 270;
                // For example, rotation 270 with a 2000×1000 image passes width 1000 and height
                // 2000.
                CalculateAndSetMinimumScale(scrollViewer, isTurned ? ImageHeight : ImageWidth, isTurned ? ImageWidth : ImageHeight);
            }
        }

        /// <summary>
        /// Replaces the root matrix with the fit-scale matrix centred on the image and returns a
        /// disposable that restores the earlier matrix. Matrix is a struct, so the captured value
        /// does not change. CurrentScale and the annotation manager are not touched. Typical use is
        /// a using block.
        /// </summary>
        public IDisposable TemporaryScaleReset()
        {
            var oldMatrixTransform = _root.GetMatrixTransform();
            var currentMatrix = oldMatrixTransform.Value;
            var resetMatrix = Matrix.Identity;
            resetMatrix.ScaleAt(MinimumScale, MinimumScale, ImageWidth / 2.0, ImageHeight / 2.0);
            oldMatrixTransform.Matrix = resetMatrix;

            return Disposable.Create(() => { oldMatrixTransform.Matrix = currentMatrix; });
        }

        /// <summary>
        /// Emits when the view model raises PropertyChanged for ResetZoomScale. It moves to the
        /// dispatcher and forces ResetLayer to snap back to the fit scale.
        /// </summary>
        private IObservable<Unit> ObserveResetScale()
        {
            var viewModel = (DocumentViewerViewModel) DataContext;

            return Observable
                .FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                    h => viewModel.PropertyChanged += h, h => viewModel.PropertyChanged -= h)
                .Where(args => args.EventArgs.PropertyName.Equals(nameof(viewModel.ResetZoomScale)))
                .Select(_ => Unit.Default)
                .ObserveOn(DispatcherScheduler.Current)
                .Do(_ => ResetLayer(forceResetScale: true));
        }

        #region ResetScale

        /// <summary>
        /// Assigns CurrentScale even when the template is not applied yet, and only then updates
        /// the annotation manager and the matrix.
        /// </summary>
        private void ResetScale()
        {
            CurrentScale = MinimumScale;
            if (_root == null)
            {
                return;
            }
            _annotationManager?.SetScale((float) CurrentScale);

            _root.ApplyMatrix(GetResetScaleMatrix);
        }

        /// <summary>
        /// Scales about the image centre. With a 2000×1000 image at scale 0.5 this gives M11 and
        /// M22 of 0.5 and an offset of (500, 250).
        /// </summary>
        private Matrix GetResetScaleMatrix()
        {
            var matrix = Matrix.Identity;
            matrix.ScaleAt(CurrentScale, CurrentScale, ImageWidth / 2.0, ImageHeight / 2.0);
            return matrix;
        }

        #endregion

        /// <summary>
        /// Tile layout runs before every arrange pass, so tiles follow size changes without a
        /// separate trigger.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _tileLayer.LayoutTilesIfNeeded();
            return base.ArrangeOverride(arrangeBounds);
        }

        /// <summary>
        /// Clears the links and tiles, then recomputes the fit scale. At fit, or when forced, it
        /// snaps to the new fit. Otherwise it keeps the zoom relative to the fit: minimum 0.5 and
        /// current 1.0 give a factor of 2, so a new minimum of 0.8 gives 1.6, clamped to [0.8,
        /// 4.0].
        /// </summary>
        private void ResetLayer(bool forceResetScale = false)
        {
            // Measured before the minimum is recomputed. An exact match counts as fit, which holds
            // after ResetScale because it copies MinimumScale.
            var shouldResetScale = forceResetScale || Math.Abs(CurrentScale - MinimumScale) < Double.Epsilon;
            // A minimum of 0 would divide by zero, so the factor falls back to 1.
            var previousScaleFactor = Math.Abs(MinimumScale) < double.Epsilon ? 1.0 : CurrentScale / MinimumScale;

            _hyperlinksContainer?.Clear();
            _tileLayer?.ResetTiles();

            var scrollHost = this.FindParentControl<ScrollViewer>();
            // Reads the rotation from Document here, while Loaded and ScrollHost_SizeChanged use
            // the Rotation property.
            var isLandscape = Document?.Rotation == 90 || Document?.Rotation == 270;
            var modifiedHeight = isLandscape ? ImageWidth : ImageHeight;
            var modifiedWidth = isLandscape ? ImageHeight : ImageWidth;

            CalculateAndSetMinimumScale(scrollHost, modifiedWidth, modifiedHeight);

            if (shouldResetScale == false)
            {
                // Rebuilds the matrix as a scale about the origin plus the previous offsets, so
                // the pan offset in screen units stays the same.
                _root.ApplyMatrix(() =>
                {
                    CurrentScale = Math.Max(MinimumScale, Math.Min(MaximumScale, previousScaleFactor * MinimumScale));
                    var resetMatrix = Matrix.Identity;
                    resetMatrix.ScaleAt(CurrentScale, CurrentScale, 0, 0);
                    var currentMatrix = _root.GetMatrix();
                    resetMatrix.Translate(currentMatrix.OffsetX, currentMatrix.OffsetY);
                    return resetMatrix;
                });
            }
            else
            {
                _annotationManager?.ResetZoom();
                ResetScale();
            }

            InvalidateVisual();
        }

        /// <summary>
        /// The fit scale is the smaller of host height over image height and host width over image
        /// width. A host of 800×600 with an image of 2000×1000 gives min(0.6, 0.4) = 0.4. A zero
        /// dimension leaves MinimumScale unchanged.
        /// </summary>
        private void CalculateAndSetMinimumScale(ScrollViewer scrollHost, int width, int height)
        {
            if (width == 0 || height == 0)
            {
                return;
            }

            var widthCalcScale = scrollHost.ActualHeight / height; //the scale by which width will be scaled
            var heightCalcScale = scrollHost.ActualWidth / width; //the scale by which height will be scaled
            MinimumScale = Math.Min(widthCalcScale, heightCalcScale);
            // Only a current scale below the new minimum is snapped up and redrawn. A larger
            // current scale is left for ResetLayer to adjust.
            if (CurrentScale < MinimumScale)
            {
                ResetScale();
                _annotationManager.RedrawAll();
            }
        }

        #region Hyperlinks

        /// <summary>
        /// Template part holding one button per hyperlink view model; null when the template has no
        /// such part.
        /// </summary>
        private SmartLinkLayer _hyperlinksContainer;

        public static readonly DependencyProperty HyperlinkButtonStyleProperty = DependencyProperty.Register(
            "HyperlinkButtonStyle", typeof (Style), typeof (DocumentViewer),
            new FrameworkPropertyMetadata(default(Style)));

        public static readonly DependencyProperty HyperlinksProperty = DependencyProperty.Register(
            "Hyperlinks", typeof (ObservableList<HyperlinkViewModel>), typeof (DocumentViewer),
            new FrameworkPropertyMetadata(default(ObservableList<HyperlinkViewModel>), HyperlinksChanged));

        public static readonly DependencyProperty ZoomedOnHyperlinkProperty = DependencyProperty.Register(
            "ZoomedOnHyperlink", typeof (HyperlinkViewModel), typeof (DocumentViewer),
            new PropertyMetadata(default(HyperlinkViewModel), ZoomOnHyperlinkChanged));

        public static readonly DependencyProperty InSmartlinkCreationModeProperty = DependencyProperty.Register(
            "InSmartlinkCreationMode", typeof (bool), typeof (DocumentViewer),
            new PropertyMetadata(default(bool), InSmartlinkCreationModeChanged));

        public Style HyperlinkButtonStyle
        {
            get => (Style) GetValue(HyperlinkButtonStyleProperty);
            set => SetValue(HyperlinkButtonStyleProperty, value);
        }

        /// <summary>
        /// Drops the old subscription, then observes the new list. Only later Add, Remove and Reset
        /// events create or remove buttons; items already in the list when it is assigned get none
        /// here.
        /// </summary>
        private static void HyperlinksChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var documentViewer = (DocumentViewer) sender;

            if (args.OldValue != null)
            {
                documentViewer._hyperlinksSubscription.Disposable = null;
            }

            if (args.NewValue == null)
            {
                return;
            }

            documentViewer.ObserveHyperlinks();
        }

        /// <summary>
        /// ZoomToHyperlink sets the property back to null, which calls this again with null and
        /// returns early. The property therefore acts as a one-shot request, and the same link can
        /// be requested again.
        /// </summary>
        private static void ZoomOnHyperlinkChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as DocumentViewer)?.ZoomToHyperlink(args.NewValue as HyperlinkViewModel);
        }

        public HyperlinkViewModel ZoomedOnHyperlink
        {
            get => (HyperlinkViewModel) GetValue(ZoomedOnHyperlinkProperty);
            set => SetValue(ZoomedOnHyperlinkProperty, value);
        }

        /// <summary>
        /// Leaving creation mode unselects the link being edited.
        /// </summary>
        private static void InSmartlinkCreationModeChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs args)
        {
            var documentViewer = (DocumentViewer) sender;

            if (!(args.NewValue as bool? ?? false))
            {
                documentViewer._hyperlinksContainer.UnselectSmartLinkIfNeeded();
            }
        }

        public bool InSmartlinkCreationMode
        {
            get => (bool) GetValue(InSmartlinkCreationModeProperty);
            set => SetValue(InSmartlinkCreationModeProperty, value);
        }

        /// <summary>
        /// Zooms at once when the button is loaded. Otherwise it waits for the button's Loaded
        /// event, because GetBoundsActual needs a laid-out element. Either way the request property
        /// is cleared.
        /// </summary>
        private void ZoomToHyperlink(HyperlinkViewModel viewModel)
        {
            if (viewModel == null)
            {
                return;
            }

            var hyperlink = _hyperlinksContainer.GetHyperlinkFromViewModel(viewModel);

            if (hyperlink.IsLoaded)
            {
                ZoomToHyperlink(hyperlink);
                ZoomedOnHyperlink = null;
                return;
            }

            RoutedEventHandler onLoaded = (o, e) =>
            {
                if (o is FrameworkElement element)
                {
                    ZoomToHyperlink(element);
                }
            };

            hyperlink.Loaded += onLoaded;
            ZoomedOnHyperlink = null;
        }

        /// <summary>
        /// Starts from the centred fit matrix, maps the link's centre through it, then scales about
        /// that point by Max/Min so the total scale equals MaximumScale. With min 0.5 and max 4 the
        /// factor is 8. It then shifts by 30×MaximumScale, which is 120 for a maximum of 4.
        /// </summary>
        private void ZoomToHyperlink(FrameworkElement element)
        {
            var matrix = Matrix.Identity;
            matrix.ScaleAt(MinimumScale, MinimumScale, ImageWidth / 2.0, ImageHeight / 2.0);
            var bounds = element.GetBoundsActual();
            var translatedPoint = matrix.Transform(bounds.Center());
            var zoomScale = MaximumScale / MinimumScale;
            matrix.ScaleAt(zoomScale, zoomScale, translatedPoint.X, translatedPoint.Y);

            var margin = 30.0;
            margin *= MaximumScale;

            matrix.Translate(-margin, -margin);
            MatrixTransform newTransform = new MatrixTransform(matrix);
            // A new transform is assigned with no animation, unlike the bounce-backs and
            // ScrollToRectangle.
            _root.RenderTransform = newTransform;
            CurrentScale = MaximumScale;

            try
            {
                // A failure in the annotation manager is logged and does not undo the zoom.
                _annotationManager.SetScale((float) CurrentScale);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Reads Hyperlinks when called, so it must be non-null. Both callers check this. Events
        /// arrive on the dispatcher, and subscribing through the SerialDisposable ends any earlier
        /// subscription.
        /// </summary>
        private void ObserveHyperlinks()
        {
            var viewModel = Hyperlinks;
            _hyperlinksSubscription.Disposable = Observable
                .FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                    h => viewModel.CollectionChanged += h, h => viewModel.CollectionChanged -= h,
                    DispatcherScheduler.Current)
                .Do((args) => HyperlinksCollection_CollectionChanged(args.EventArgs))
                .LogException()
                .Subscribe();
        }

        /// <summary>
        /// Handles Add, Remove and Reset. Replace and Move events change no buttons.
        /// </summary>
        private void HyperlinksCollection_CollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                var newHyperlinks = e.NewItems.Cast<HyperlinkViewModel>().ToList();

                // Invoke is synchronous, so the popups are in the container's list before the
                // handler returns.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _hyperlinksContainer.HyperlinkPopups.AddRange(CreateAndAddHyperlinks(newHyperlinks));
                });
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                var removedHyperlinks = e.OldItems.Cast<HyperlinkViewModel>().ToList();

                foreach (var hyperlinkViewModel in removedHyperlinks)
                {
                    // Buttons are matched to removed view models by reference, through the
                    // DataContext set in CreateAndAddHyperlinkPopup.
                    var existingHyperlink = _hyperlinksContainer.HyperlinkPopups.FirstOrDefault(h =>
                        ReferenceEquals(h.DataContext, hyperlinkViewModel));
                    _hyperlinksContainer.Remove(existingHyperlink);
                    _hyperlinksContainer.HyperlinkPopups.Remove(existingHyperlink);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                _hyperlinksContainer.Clear();
                _hyperlinksContainer.HyperlinkPopups.Clear();
            }
        }

        /// <summary>
        /// Returns an empty list when there is no link layer or no input, so AddRange in the Add
        /// handler still gets a list.
        /// </summary>
        private List<FrameworkElement> CreateAndAddHyperlinks(IList<HyperlinkViewModel> hyperlinks)
        {
            var newHyperlinks = new List<FrameworkElement>();

            if (_hyperlinksContainer != null && hyperlinks != null)
            {
                foreach (var hyperlink in hyperlinks)
                {
                    newHyperlinks.Add(CreateAndAddHyperlinkPopup(hyperlink));
                }
            }

            return newHyperlinks;
        }

        /// <summary>
        /// Builds one button for a link view model and adds it to the link layer. A temporary link
        /// is first moved so that it is centred in the visible part of the scroll host. The
        /// button's size and position are half the link's stored values: a link at X 400 with width
        /// 100 gets Left 200 and Width 50.
        /// </summary>
        private FrameworkElement CreateAndAddHyperlinkPopup(HyperlinkViewModel hyperlinkViewModel)
        {
            if (hyperlinkViewModel.IsTemporary)
            {
                var scrollHost = this.FindParentControl<ScrollViewer>();
                var centerPoint = new Point(scrollHost.ActualWidth / 2.0, scrollHost.ActualHeight / 2.0);
                // The host's centre is mapped into link-layer coordinates, and the link's X and Y
                // are set so that its middle lands there.
                var moveToPoint = scrollHost.TranslatePoint(centerPoint, _hyperlinksContainer).ToAnnotationPoint();
                hyperlinkViewModel.Hyperlink.Y =
                    (int) Math.Round(moveToPoint.Y - hyperlinkViewModel.Hyperlink.Height / 2.0);
                hyperlinkViewModel.Hyperlink.X =
                    (int) Math.Round(moveToPoint.X - hyperlinkViewModel.Hyperlink.Width / 2.0);
            }

            // The name joins the enum's general format with the Id in N format, which is 32 hex
            // digits without hyphens.
            var button = new Button()
            {
                Name = $"{hyperlinkViewModel.Hyperlink.HyperlinkType:G}_{hyperlinkViewModel.Hyperlink.Id:N}",
                Width = hyperlinkViewModel.Hyperlink.Width / 2.0,
                Height = hyperlinkViewModel.Hyperlink.Height / 2.0,
                Style = HyperlinkButtonStyle,
                DataContext = hyperlinkViewModel,
                Command = hyperlinkViewModel.ShowPopup,
            };

            button.Content = hyperlinkViewModel;

            // There is no Source, so the binding resolves Hidden against the button's DataContext,
            // the view model.
            var visibilityBinding = new Binding()
            {
                Path = new PropertyPath(nameof(hyperlinkViewModel.Hidden)),
                ConverterParameter = "I",
                Converter = new Converters.BoolToVisibilityConverter()
                {
                    UseHidden = false
                },
            };

            button.SetBinding(VisibilityProperty, visibilityBinding);

            var top = hyperlinkViewModel.Hyperlink.Y / 2.0;
            var left = hyperlinkViewModel.Hyperlink.X / 2.0;
            Canvas.SetTop(button, top);
            Canvas.SetLeft(button, left);

            // Source is given explicitly, so this binding does not depend on the DataContext.
            var becomesWarningBinding = new Binding()
            {
                Path = new PropertyPath(nameof(hyperlinkViewModel.ShowWarningIcon)),
                Source = hyperlinkViewModel,
            };

            button.SetBinding(ButtonEx.DisplayWarningBadgeProperty, becomesWarningBinding);
            // Rotates the badge by minus the document rotation, which counteracts the page
            // rotation; a null document gives 0.
            ButtonEx.SetRotationOfBadge(button, -(Document?.Rotation ?? 0));
            _hyperlinksContainer.Add(button);
            // Paired with UnsubscribeFromUpdate in the Unloaded handler below, which finds the
            // view model through the button's DataContext.
            hyperlinkViewModel.SubscribeForUpdate();

            // A temporary link is selected once its button is laid out, because selection needs a
            // loaded element.
            if (hyperlinkViewModel.IsTemporary)
            {
                RoutedEventHandler onLoaded = (o, e) =>
                {
                    if (o is FrameworkElement element)
                    {
                        _hyperlinksContainer.SelectHyperlink(element);
                    }
                };

                button.Loaded += onLoaded;
            }

            RoutedEventHandler onUnloaded = (o, e) =>
            {
                (((o as FrameworkElement)?.DataContext) as HyperlinkViewModel)?.UnsubscribeFromUpdate();
            };

            button.Unloaded += onUnloaded;

            // Gives the view model a reference to its own button.
            hyperlinkViewModel.View = button;

            return button;
        }

        public ObservableList<HyperlinkViewModel> Hyperlinks
        {
            get => (ObservableList<HyperlinkViewModel>) GetValue(HyperlinksProperty);
            set => SetValue(HyperlinksProperty, value);
        }

        #endregion

        #region Manipulations

        /// <summary>
        /// HandleManipulationStarting cancels a gesture when this is true, unless
        /// IsSuspensionModePaused is true or the annotation service is in scroll mode.
        /// </summary>
        public static readonly DependencyProperty IsManipulationsSuspendedProperty = DependencyProperty.Register(
            "IsManipulationsSuspended", typeof (bool), typeof (DocumentViewer),
            new PropertyMetadata(default(bool)));

        public static readonly DependencyProperty IsSuspensionModePausedProperty = DependencyProperty.Register(
            "IsSuspensionModePaused", typeof (bool), typeof (DocumentViewer),
            new PropertyMetadata(default(bool)));

        /// <summary>
        /// Every assignment calls ScrollToRectangle, and null returns at once.
        /// OnDocumentSizeChanged reads the last value back through the private getter and replays
        /// it.
        /// </summary>
        public static readonly DependencyProperty ScrollToDocumentRectRequestProperty = DependencyProperty.Register(
            "ScrollToDocumentRectRequest", typeof (Rectangle), typeof (DocumentViewer),
            new PropertyMetadata(default(Rectangle),
                (s, a) => (s as DocumentViewer).ScrollToRectangle((Rectangle) a.NewValue)));

        public bool IsManipulationsSuspended
        {
            get => (bool) GetValue(IsManipulationsSuspendedProperty);
            set => SetValue(IsManipulationsSuspendedProperty, value);
        }

        public bool IsSuspensionModePaused
        {
            get => (bool) GetValue(IsSuspensionModePausedProperty);
            set => SetValue(IsSuspensionModePausedProperty, value);
        }

        /// <summary>
        /// Kept on the tile layer, so that layer can see while a wheel zoom burst is in progress.
        /// </summary>
        private bool IsScalingWithMouse
        {
            get => _tileLayer.IsScalingWithMouse;
            set => _tileLayer.IsScalingWithMouse = value;
        }

        public Rectangle ScrollToDocumentRectRequest
        {
            private get => GetValue(ScrollToDocumentRectRequestProperty) as Rectangle;
            set => SetValue(ScrollToDocumentRectRequestProperty, value);
        }

        /// <summary>
        /// Exact equality, which holds after ResetScale or a clamp to the minimum. While it holds,
        /// HandleManipulationDelta does not pan.
        /// </summary>
        private bool IsAtMinimumScale => Math.Abs(CurrentScale - MinimumScale) < double.Epsilon;

        /// <summary>
        /// Annotation-layer coordinates of the last right click or tap, used as the paste position.
        /// </summary>
        private Point _pressedPoint;

        /// <summary>
        /// Set when a manipulation starts and compared with LongPressDuration when it completes.
        /// </summary>
        private DateTime _timeForLongPress;
        /// <summary>
        /// Set once a pinch occurs, or once a pan's cumulative translation reaches CurrentScale.
        /// From then on, single-finger moves pan the page instead of going to the annotation
        /// service. It is cleared on completion or when a bounce or scroll animation ends.
        /// </summary>
        private bool _isManipulatingDocument;
        /// <summary>
        /// True from a started, uncancelled manipulation until it completes. While true,
        /// OnTouchMove and OnTouchUp leave raw touch to the manipulation pipeline.
        /// </summary>
        private bool _manipulationSubSystemActive;

        /// <summary>
        /// On each ManipulationStarting, the start handler runs and a delta stream begins. Deltas
        /// with no expansion and no translation are dropped, and the stream ends at the next
        /// ManipulationCompleted, which runs the completion handler. The mouse-wheel pipeline is
        /// started alongside.
        /// </summary>
        private void InitializeManipulations()
        {
            var observeManipulationStarting = Observable
                .FromEventPattern<EventHandler<ManipulationStartingEventArgs>, ManipulationStartingEventArgs>(
                    h => ManipulationStarting += h, h => ManipulationStarting -= h,
                    DispatcherScheduler.Current);

            var observeManipulationDelta = Observable
                .FromEventPattern<EventHandler<ManipulationDeltaEventArgs>, ManipulationDeltaEventArgs>(
                    h => ManipulationDelta += h,
                    h => ManipulationDelta -= h, DispatcherScheduler.Current);

            var observeManipulationCompleted = Observable
                .FromEventPattern<EventHandler<ManipulationCompletedEventArgs>, ManipulationCompletedEventArgs>(
                    h => ManipulationCompleted += h,
                    h => ManipulationCompleted -= h, DispatcherScheduler.Current);


            observeManipulationStarting.Do(args => HandleManipulationStarting(args.EventArgs))
                .SelectManyDisposePrevious(_ => observeManipulationDelta.Select(args => args.EventArgs)
                    .Where(args => HasManipulations(args.DeltaManipulation))
                    .Do(HandleManipulationDelta)
                    .TakeUntil(observeManipulationCompleted.Do(args => HandleManipulationCompleted(args.EventArgs)))
                ).LogException()
                .Subscribe()
                .DisposeWith(_subscriptions);

            ObserveMouseWheel().LogException()
                .Subscribe()
                .DisposeWith(_subscriptions);
        }

        /// <summary>
        /// The first wheel event of a burst turns on the containers' animation state and sets the
        /// scaling flag. Every event zooms through HandleMouseWheel. After the throttle's quiet
        /// period the flag is cleared, tiles are laid out once and the animation state is switched
        /// off.
        /// </summary>
        private IObservable<Unit> ObserveMouseWheel()
        {
            return Observable
                .FromEventPattern<MouseWheelEventHandler, MouseWheelEventArgs>(h => MouseWheel += h,
                    h => MouseWheel -= h, DispatcherScheduler.Current)
                .Do(args =>
                {
                    if (IsScalingWithMouse)
                    {
                        return;
                    }
                    _annotationManager.SetContainersAnimationState(true);
                    IsScalingWithMouse = true;
                })
                .Select(args => args.EventArgs)
                .Do(HandleMouseWheel)
                .Throttle(Constants.DocumentViewer.UiEventsTrottleTimeSpan)
                .ObserveOnDispatcher()
                .Select(_ => Unit.Default)
                .Do(_ =>
                {
                    // Runs once per burst, not per notch, so tiles are laid out only after the
                    // wheel stops.
                    IsScalingWithMouse = false;
                    _tileLayer.LayoutTilesIfNeeded();
                    _annotationManager.SetContainersAnimationState(false);
                });
        }

        protected override void OnManipulationInertiaStarting(ManipulationInertiaStartingEventArgs e)
        {
        }

        /// <summary>
        /// Middle-button and stylus presses are ignored and not marked handled. A right click with
        /// copied annotations records the point and opens the paste menu. Every press that is not
        /// left is marked handled; left presses continue to the manipulation and annotation code.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Middle || e.StylusDevice != null)
            {
                return;
            }
            if (e.ChangedButton == MouseButton.Right)
            {
                if(_annotationService.CopiedAnnotations?.Any() == true)
                {
                    _pressedPoint = e.GetPosition(_annotationLayer);
                    ShowContextMenu(_pressedPoint);
                }
            }

            if (e.ChangedButton != MouseButton.Left)
            {
                e.Handled = true;
                return;
            }
        }

        protected override void OnTouchDown(TouchEventArgs e)
        {
            // Every touch-down reaches the annotation layer and closes any open menu, whether or
            // not a manipulation is active.
            _annotationLayer.HandleTouch(e);
            CloseContextMenu();
        }

        protected override void OnTouchMove(TouchEventArgs e)
        {
            if (_manipulationSubSystemActive)
            {
                return;
            }

            // Raw touch moves are forwarded as Move in annotation-layer coordinates only while no
            // manipulation is active.
            var point = e.TouchDevice.GetTouchPoint(_annotationLayer);
            _annotationService.HandleTouch(point.Position.ToAnnotationPoint(), TouchState.Move);
        }

        protected override void OnTouchUp(TouchEventArgs e)
        {
            if (_manipulationSubSystemActive)
            {
                return;
            }

            _annotationLayer.HandleTouchUp(e);
        }

        /// <summary>
        /// Rotation is not considered; HandleManipulationStarting already limits the modes to
        /// translate and scale.
        /// </summary>
        private bool HasManipulations(ManipulationDelta delta) =>
            delta.Expansion.Length > 0 || delta.Translation.Length > 0;

        #region Manipulation Handlers

        #region Manipulation Started

        /// <summary>
        /// A suspended viewer cancels the gesture after telling the annotation layer, unless
        /// suspension is paused or scroll mode is on. Otherwise the manipulation is marked active,
        /// tiles switch to dragging, the long-press clock starts, and annotation containers enter
        /// their animation state.
        /// </summary>
        private void HandleManipulationStarting(ManipulationStartingEventArgs args)
        {
            if (IsManipulationsSuspended && !IsSuspensionModePaused && !_annotationService.InScrollMode)
            {
                _annotationLayer.HandleManipulationCancelled();
                args.Cancel();
                return;
            }

            _manipulationSubSystemActive = true;

            _tileLayer.IsDragging = true;
            _timeForLongPress = DateTime.Now;

            // Rotation is not requested, so no rotation deltas arrive.
            args.Mode = ManipulationModes.Translate | ManipulationModes.Scale;
            _annotationManager.SetContainersAnimationState(true);
        }

        #endregion

        #region Manipulation Delta

        /// <summary>
        /// Each delta updates the root matrix through AppendMatrix: pinch scales it, a single
        /// captured finger draws through the annotation service, and otherwise a pan moves it
        /// unless the page is at fit scale.
        /// </summary>
        private void HandleManipulationDelta(ManipulationDeltaEventArgs args)
        {
            _root.AppendMatrix(matrix =>
            {
                if (args.DeltaManipulation.Expansion.Length > 0)
                {
                    _isManipulatingDocument = true;
                    // The smaller axis factor gives a uniform zoom. Both limit checks are skipped,
                    // so a pinch can go past the limits until the bounce-back at completion.
                    var scaleFactor = Math.Min(args.DeltaManipulation.Scale.X, args.DeltaManipulation.Scale.Y);
                    matrix = ApplyScale(matrix, scaleFactor, args.ManipulationOrigin, true, true);
                }

                // The drawing path applies no translation. It runs only before any document
                // manipulation, with exactly one manipulator, while the annotation layer holds the
                // device capture, and outside scroll mode.
                if (!_isManipulatingDocument && args.Manipulators.Count() == 1 &&
                    _annotationLayer.IsDeviceCaptured && !_annotationService.InScrollMode)
                {
                    var relativeOrigin =
                        ((FrameworkElement) args.ManipulationContainer).TranslatePoint(args.ManipulationOrigin,
                            _annotationLayer);
                    _annotationManager.SetContainersAnimationState(true);
                    _annotationService.HandleTouch(relativeOrigin.ToAnnotationPoint(), TouchState.Move);
                }
                else if (args.DeltaManipulation.Translation.Length > 0 && !IsAtMinimumScale)
                {
                    var translationDelta = args.DeltaManipulation.Translation;

                    // The threshold is compared with the scale: at CurrentScale 2, a cumulative
                    // translation of length 2 or more marks a document manipulation. Smaller moves
                    // still pan.
                    var exceedsBound = args.CumulativeManipulation.Translation.Length >= CurrentScale;

                    if (exceedsBound)
                    {
                        _isManipulatingDocument = true;
                    }

                    matrix.Translate(translationDelta.X, translationDelta.Y);
                }

                return matrix;
            });

            // Once the document is being moved, the annotation context menu is hidden and tiles
            // are invalidated, but only when tiles exist.
            if (_isManipulatingDocument && _tileLayer.TilesCount() > 0)
            {
                _annotationLayer.HideContextMenu();
                _tileLayer.InvalidateTiles();
            }

            args.Handled = true;
        }

        #endregion

        #region Manipulation Completed

        /// <summary>
        /// With no document, only the flag is reset and a warning is logged. When
        /// CompleteManipulations returns true, the manipulation flag is cleared and tiles are laid
        /// out. A false result leaves that to the bounce animation or swipe path. Active state and
        /// touch captures are reset in every case.
        /// </summary>
        private void HandleManipulationCompleted(ManipulationCompletedEventArgs args)
        {
            if (Document == null)
            {
                _isManipulatingDocument = false;
                LoggerFactoryExtensions.GetLogger(nameof(DocumentViewer))
                    .Warn("HandleManipulationCompleted is running a select operation while document is null");
            }
            else if (CompleteManipulations(args))
            {
                _isManipulatingDocument = false;
                _tileLayer.LayoutTilesIfNeeded();
            }

            _manipulationSubSystemActive = false;
            ReleaseAllTouchCaptures();
        }

        /// <summary>
        /// Checks in order: middle button, bounce-back, captured annotation touch, swipe, large
        /// document move, long press with copies, then tap selection. A false return means the
        /// bounce animation or swipe handling has taken over.
        /// </summary>
        private bool CompleteManipulations(ManipulationCompletedEventArgs args)
        {
            // Only the first manipulator is checked; a MouseTouchDevice reports the mouse button
            // that drove the gesture.
            var singleLastManipulator = args.Manipulators.FirstOrDefault() as MouseTouchDevice;

            if (singleLastManipulator != null && singleLastManipulator.ChangedButton == MouseButton.Middle)
            {
                return true;
            }

            // When a bounce animation starts, OnMatrixAnimationCompleted later restores the
            // dragging, scale and animation state, so this returns before doing so here.
            if (BounceBackToMimimumScaleIfNeeded() || BounceBackToMaximumScaleIfNeeded())
            {
                return false;
            }

            _tileLayer.IsDragging = false;
            var isLongPress = DateTime.Now - _timeForLongPress >= Constants.DocumentViewer.LongPressDuration;
            _annotationManager.SetContainersAnimationState(false);

            // A gesture captured by the annotation layer ends there as a touch-up and is not
            // treated as a swipe or tap.
            if (_annotationLayer.IsDeviceCaptured)
            {
                _annotationLayer.HandleTouchUp(args);
                return true;
            }

            // HandleSwipeGestureIfNeeded returns false when it has run a swipe command. Completion
            // then stops and clears the manipulation flag.
            if (args.FinalVelocities != null && !HandleSwipeGestureIfNeeded(args.FinalVelocities))
            {
                _isManipulatingDocument = false;
                return false;
            }

            if (_isManipulatingDocument)
            {
                // A squared length over 30 means a movement longer than about 5.48 units; anything
                // at or below that still counts as a tap.
                if (args.TotalManipulation.Expansion.LengthSquared > 30 ||
                    args.TotalManipulation.Translation.LengthSquared > 30)
                {
                    return true;
                }
            }

            var origin = args.ManipulationOrigin;
            var sourceElement = (FrameworkElement) args.ManipulationContainer;
            var targetPoint = sourceElement.TranslatePoint(origin, _annotationLayer);
            // Stored in annotation-layer coordinates, so a paste chosen from the long-press menu
            // lands at the tap.
            _pressedPoint = targetPoint;

            if (isLongPress && _annotationService.CopiedAnnotations?.Any() == true)
            {
                ShowContextMenu(origin);
                return true;
            }

            // Taps go to the annotation layer, with a callback that tries to open a smart link at
            // the same point.
            _annotationLayer.HandleAnnotationSelectionIfNeeded(targetPoint, () => OpenSmartLinkIfNeeded(targetPoint));

            return true;
        }

        #endregion

        #region MouseWheelScaling

        /// <summary>
        /// WPF reports 120 per wheel notch, so one notch gives a factor of 1.1 and one notch back
        /// gives 0.9. Abs keeps large negative bursts positive: -1440 gives 0.2. The annotation
        /// service gets the zoom first, and when it does not give the touch back the event is
        /// consumed without scaling the page.
        /// </summary>
        private void HandleMouseWheel(MouseWheelEventArgs e)
        {
            var rotation = e.Delta / 120.0;
            var scaleFactor = Math.Abs(1 + rotation * 0.1);
            var mouseAnchor = e.GetPosition(_annotationLayer).ToAnnotationPoint();

            if (_annotationService.HandleZoom(mouseAnchor, scaleFactor).GiveBackTouchToView == false)
            {
                e.Handled = true;
                return;
            }

            _tileLayer.InvalidateTiles();

            // Scales about the pointer's position relative to this control, with both limit checks
            // on.
            var center = e.GetPosition(this);
            _root.AppendMatrix(matrix =>
            {
                matrix = ApplyScale(matrix, scaleFactor, center);
                return matrix;
            });

            e.Handled = true;
        }

        /// <summary>
        /// Returns true when no swipe happened. Zoomed-in views, pinches and a document without a
        /// rotation never swipe. Otherwise the velocity is mapped to page orientation and the
        /// dominant direction runs a navigation command.
        /// </summary>
        private bool HandleSwipeGestureIfNeeded(ManipulationVelocities velocities)
        {
            if (CurrentScale > MinimumScale)
            {
                return true;
            }

            // Check for scaling
            if (velocities.ExpansionVelocity.Length > 0)
            {
                return true;
            }

            var rotation = Document?.Rotation;

            if (rotation is null)
            {
                return true;
            }

            // The velocity is mapped back into page coordinates so that a swipe means the same
            // direction on rotated sheets. 0 falls through unchanged; 270 is mapped as -90.
            var velocityX = velocities.LinearVelocity.X;
            var velocityY = velocities.LinearVelocity.Y;

#pragma warning disable CA1508 // Avoid dead conditional code
#pragma warning disable IDE0066 // Convert switch statement to expression
            // With rotation 90 and a linear velocity of (0, 3), velocityX becomes -3 and velocityY
            // 0. That reads as moving left, so the next document is requested.
            switch (rotation)
            {
                case -90 or 270:
                    velocityX = velocities.LinearVelocity.Y;
                    velocityY = velocities.LinearVelocity.X * (-1);
                    break;
                case (90):
                    velocityX = velocities.LinearVelocity.Y * (-1);
                    velocityY = velocities.LinearVelocity.X;
                    break;

                // Deal with upside down pages by inverting movement
                case (180 or -180):
                    velocityX = velocities.LinearVelocity.X * (-1);
                    velocityY = velocities.LinearVelocity.Y * (-1);
                    break;
            }
#pragma warning restore CA1508 // Avoid dead conditional code
#pragma warning restore IDE0066 // Convert switch statement to expression

            // WPF velocities are in device-independent units per millisecond. Speeds within ±1 are
            // ignored, and horizontal is checked first, so a diagonal swipe changes document
            // rather than page.
            var isMovingRight = velocityX > 1;
            var isMovingLeft = velocityX < -1;
            var isMovingUp = velocityY > 1;
            var isMovingDown = velocityY < -1;

            if (isMovingRight)
            {
                // Rightward asks for the previous document, leftward for the next, upward for the
                // previous page and downward for the next page. The index passed can be -1 or past
                // the end; the bound command decides what to do with it.
                ICommandExtensions.ExecuteIfPossible(ChangeOnSwipeDocument, CurrentDocumentIndex - 1);
                return false;
            }

            if (isMovingLeft)
            {
                ICommandExtensions.ExecuteIfPossible(ChangeOnSwipeDocument, CurrentDocumentIndex + 1);
                return false;
            }

            if (isMovingUp)
            {
                ICommandExtensions.ExecuteIfPossible(ChangeOnSwipePage, CurrentPageIndex - 1);
                return false;
            }

            if (isMovingDown)
            {
                ICommandExtensions.ExecuteIfPossible(ChangeOnSwipePage, CurrentPageIndex + 1);
                return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Compares the X scale of the live matrix with the fit scale. When it is below, the page
        /// animates to the centred fit matrix and any pan is dropped.
        /// </summary>
        private bool BounceBackToMimimumScaleIfNeeded()
        {
            var transform = _root.GetMatrixTransform();
            var scale = transform.Value.GetScaleX();

            if (scale >= MinimumScale)
            {
                return false;
            }

            var targetMatrix = Matrix.Identity;
            targetMatrix.ScaleAt(MinimumScale, MinimumScale, ImageWidth / 2.0, ImageHeight / 2.0);

            AnimateToMatrix(targetMatrix);
            return true;
        }

        // Bounce back to maximum scale is needed when the device has been zoomed in too much after it reached the maximum scale. e.g. with pinch or wheel
        private bool BounceBackToMaximumScaleIfNeeded()
        {
            // Keeps the current pan and scales back about the image centre. A scale of 5 with a
            // maximum of 4 gives a factor of 0.8.
            var transform = _root.GetMatrixTransform();
            var matrix = transform.Value;
            var scale = matrix.GetScaleX();
            if (MaximumScale >= scale)
            {
                return false;
            }

            var scaleFactor = MaximumScale / scale;
            matrix.ScaleAt(scaleFactor, scaleFactor, ImageWidth / 2.0, ImageHeight / 2.0);

            AnimateToMatrix(matrix);
            return true;
        }

        /// <summary>
        /// Animates the transform's Matrix from its current value to the target with a quadratic
        /// ease-in-out. The local handler removes itself before running the completion step, so
        /// each animation completes once. Nothing happens before the template is applied.
        /// </summary>
        private void AnimateToMatrix(Matrix matrix, bool invalidateTiles = false)
        {
            if (_root != null)
            {
                var matrixTransform = _root.GetMatrixTransform();
                var animation = new MatrixAnimation(matrixTransform.Value, matrix,
                    Constants.DocumentViewer.MatrixAnimationDuration)
                {
                    EasingFunction = new QuadraticEase
                    {
                        EasingMode = EasingMode.EaseInOut
                    }
                };

                void AnimationCompleted(object s, EventArgs a)
                {
                    animation.Completed -= AnimationCompleted;
                    OnMatrixAnimationCompleted(invalidateTiles);
                }

                animation.Completed += AnimationCompleted;

                matrixTransform.BeginAnimation(MatrixTransform.MatrixProperty, animation);
            }
        }

        /// <summary>
        /// Reads the final scale back from the matrix, so CurrentScale matches what the animation
        /// left. It then clears the dragging and manipulation flags and lays out tiles, after
        /// invalidating them when requested.
        /// </summary>
        private void OnMatrixAnimationCompleted(bool invalidateTiles)
        {
            CurrentScale = _root.GetMatrix().GetScaleX();
            _tileLayer.IsDragging = false;
            _isManipulatingDocument = false;

            _annotationManager.SetScale((float) CurrentScale);
            _annotationManager.SetContainersAnimationState(false);

            if (invalidateTiles)
            {
                _tileLayer.InvalidateTiles();
            }

            _tileLayer.LayoutTilesIfNeeded();
        }

        /// <summary>
        /// The new scale is the geometric mean of the scaled M11 and M22: both at 1.2 with a factor
        /// of 1.1 give 1.32. At or below the minimum it snaps to the centred fit matrix and drops
        /// the pan. Above the maximum it returns the matrix unchanged and only records
        /// MaximumScale.
        /// </summary>
        private Matrix ApplyScale(Matrix matrix, double scale, Point center, bool skipMinimumCheck = false,
            bool skipMaximumCheck = false)
        {
            var newScale = Math.Sqrt((matrix.M11 * (scale)) * (matrix.M22 * (scale)));

            // Don't scale if too small.
            if (newScale <= MinimumScale && !skipMinimumCheck)
            {
                CurrentScale = MinimumScale;
                _annotationManager.SetScale((float) CurrentScale);
                return GetResetScaleMatrix();
            }

            // Don't scale if too large
            if (newScale > MaximumScale && !skipMaximumCheck)
            {
                CurrentScale = MaximumScale;
                _annotationManager.SetScale((float) CurrentScale);
                return matrix;
            }

            matrix.ScaleAt(scale, scale, center.X, center.Y);
            CurrentScale = newScale;

            // Scaling keeps the annotation containers in their animation state until a wheel
            // burst, animation or manipulation ends.
            _annotationManager.SetContainersAnimationState(true);
            _annotationManager.SetScale((float) CurrentScale);

            return matrix;
        }

        #endregion

        /// <summary>
        /// Rotates the image extent by Rotation and takes absolute values, so 3000×2000 at 90
        /// becomes 2000×3000. The zoom is the smaller of extent over three times the rectangle's
        /// size, clamped to the limits: 3000×2000 unrotated with a 100×50 rectangle gives min(10,
        /// 13.3), clamped to 4. The translation moves the rectangle's centre to the image centre
        /// before scaling about that centre.
        /// </summary>
        private void ScrollToRectangle(Rectangle visibleRectangle)
        {
            if (_root != null && visibleRectangle != null && ImageWidth > 0 && ImageHeight > 0)
            {
                _root.ApplyMatrix(() =>
                {
                    // Correction according to document rotation.
                    var rotateMatrix = Matrix.Identity;
                    rotateMatrix.Rotate(Rotation);
                    var bounds = rotateMatrix.Transform(new Point(ImageWidth, ImageHeight));

                    var widthScale = Math.Abs(bounds.X) / (visibleRectangle.Width * 3.0);
                    var heightScale = Math.Abs(bounds.Y) / (visibleRectangle.Height * 3.0);
                    var scale = Math.Min(widthScale, heightScale);
                    var zoomScale = Math.Max(MinimumScale, Math.Min(MaximumScale, scale));

                    var resultMatrix = Matrix.Identity;
                    resultMatrix.Translate(-visibleRectangle.Left + (visibleRectangle.Width - ImageWidth) * -.5,
                        -visibleRectangle.Top + (visibleRectangle.Height - ImageHeight) * -.5);
                    resultMatrix.ScaleAt(zoomScale, zoomScale, ImageWidth * 0.5, ImageHeight * 0.5);

                    // The animation starts from the current matrix and invalidates tiles when it
                    // ends.
                    AnimateToMatrix(resultMatrix, true);
                    return resultMatrix;
                });
            }
        }

        /// <summary>
        /// Hit-tests the link layer at the given point and runs the command of the enclosing Button
        /// with its CommandParameter. Returns whether a button was found.
        /// </summary>
        private bool OpenSmartLinkIfNeeded(Point point)
        {
            var hit = VisualTreeHelper.HitTest(_hyperlinksContainer, point)?.VisualHit as FrameworkElement;
            var button = hit?.FindParentControl<Button>();

            if (button != null)
            {
                button.Command.ExecuteIfPossible(button.CommandParameter);
                return true;
            }

            return false;
        }

        #endregion
    }
}
