using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client;
using LannoDor.Client.Entities;
using LannoDor.Client.Entities.SheetText;
using LannoDor.Core.Extensions;
using LannoDor.Core.Models;
using LannoDor.Core.Models.Workflows;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Browse;
using LannoDor.Core.ViewModels.IssueTracking;
using LannoDor.Core.ViewModels.Takeoffs;
using LannoDor.Core.ViewModels.Viewer.Popovers;
using LannoDor.Core.ViewModels.Workflows;
using LannoDor.Client.Entities.IssueTracking;
using LannoDor.Core.ViewModels.Annotations;
using Point = LannoDor.Client.Entities.Annotations.Point;
using Rectangle = LannoDor.Client.Entities.Annotations.Rectangle;

namespace LannoDor.Core.ViewModels.Viewer
{
    /// <summary>
    /// The document viewer screen, opened with the document. Shows one page at a time: its image
    /// as the tiles and the thumbnail; the other documents of its folder are reached by swiping.
    /// </summary>
    public class DocumentViewerViewModel : BaseViewModel, IMvxViewModel<Document>, IDisposable
    {
        /// <summary>
        /// A tile image of TileSize*2 pixels covers TileSize/2 units of the viewer's layer (see
        /// TileLayer), so a page image is laid out at a quarter of its pixel size.
        /// </summary>
        public const int PixelsPerLayerUnit = 4;

        private readonly DocumentViewerService _viewerService;
        private readonly DocumentService _documentService;
        private readonly IConnectivityService _connectivityService;
        private readonly IMvxNavigationService _navigationService;
        private readonly IssueService _issueService;
        private readonly WorkflowService _workflowService;
        private readonly AnnotationService _annotationService;
        private AnnotationToolsViewModel _annotationTools;
        private readonly HyperlinkService _hyperlinkService;
        private readonly CompositeDisposable _subscriptions = new();
        private Document _document;
        private IReadOnlyList<DocumentPage> _pages = [];
        private int _currentPageIndex;
        private TileCollection _tiles;
        private string _backgroundImage;
        private int _imageWidth;
        private int _imageHeight;
        private int _rotation;
        private bool _isDocumentOffline;
        private bool _isOffline;
        private bool _isLoading;
        private string _searchText;
        private IReadOnlyList<SheetText> _searchResults = [];
        private IReadOnlyList<Document> _folderDocuments = [];
        private IReadOnlyList<Document> _recentlyViewed = [];
        private string _toastMessage;
        private DocumentItemViewModel _documentViewModel;
        private List<Issue> _issues = [];
        private List<WorkflowPinInfo> _workflowPins = [];
        private IReadOnlyList<Issue> _visibleIssues = [];
        private IReadOnlyList<WorkflowPinInfo> _visibleWorkflowPins = [];
        private int _toastVersion;
        private Task _pageLayers = Task.CompletedTask;
        private List<Hyperlink> _pageLinks = [];
        private DocumentLinksViewModel _links;
        private bool _isViewReady;
        private Rectangle _scrollToArea;
        private HyperlinkViewModel _zoomedOnHyperlink;

        public DocumentViewerViewModel(DocumentViewerService viewerService, DocumentService documentService, IConnectivityService connectivityService,
            IMvxNavigationService navigationService, IssueService issueService, WorkflowService workflowService, AnnotationService annotationService,
            HyperlinkService hyperlinkService)
        {
            _viewerService = viewerService;
            _documentService = documentService;
            _connectivityService = connectivityService;
            _navigationService = navigationService;
            _issueService = issueService;
            _workflowService = workflowService;
            _annotationService = annotationService;
            _hyperlinkService = hyperlinkService;

            NextPageCommand = new MvxCommand(() => GoToPage(CurrentPageIndex + 1), () => IsPage(CurrentPageIndex + 1));
            PreviousPageCommand = new MvxCommand(() => GoToPage(CurrentPageIndex - 1), () => IsPage(CurrentPageIndex - 1));
            ChangeOnSwipePage = new MvxCommand<int>(GoToPage, IsPage);
            ChangeOnSwipeDocument = new MvxAsyncCommand<int>(index => Load(FolderDocuments[index]), IsFolderDocument);
            NextDocumentCommand = new MvxAsyncCommand(() => ChangeOnSwipeDocument.ExecuteAsync(CurrentDocumentIndex + 1),
                () => IsFolderDocument(CurrentDocumentIndex + 1));
            PreviousDocumentCommand = new MvxAsyncCommand(() => ChangeOnSwipeDocument.ExecuteAsync(CurrentDocumentIndex - 1),
                () => IsFolderDocument(CurrentDocumentIndex - 1));
            RotateCommand = new MvxCommand(Rotate);
            ResetZoomCommand = new MvxCommand(() => RaisePropertyChanged(nameof(ResetZoomScale)));
            SearchCommand = new MvxCommand(Search);
            ClearSearchCommand = new MvxCommand(() =>
            {
                SearchText = null;
                Search();
            });
            OpenDocumentCommand = new MvxAsyncCommand<Document>(Load);
            DocumentInfoCommand = new MvxAsyncCommand<object>(view => _navigationService.ShowPopover<DocumentInfoViewModel, Document>(Document, view, this));
            RevisionsCommand = new MvxAsyncCommand<object>(view =>
                _navigationService.ShowPopover<DocumentRevisionsViewModel, DocumentViewerViewModel>(this, view, this));
            ShareCommand = new MvxAsyncCommand<object>(view => _navigationService.ShowPopover<ShareViewModel, DocumentViewerViewModel>(this, view, this));
            ShareImageCommand = new MvxAsyncCommand<ShareParameters>(parameters =>
                _navigationService.ShowPopover<ShareImageViewModel, ShareParameters>(parameters, parameters.OriginatingView, this));
            FilterCommand = new MvxAsyncCommand<object>(view =>
                _navigationService.ShowPopover<DocumentViewerFilterViewModel, DocumentViewerViewModel>(this, view, this));
            CloseCommand = new MvxAsyncCommand(() => _navigationService.Close(this));

            bool HasSelection() => _annotationService.SelectedAnnotations.Any();
            // The keyboard paste lands at the visible centre of the viewer, the page's centre without a platform.
            PasteCommand = new MvxCommand(() => _annotationService.PasteAnnotation(Mvx.IoCProvider.TryResolve<IAnnotationManager>(out var manager)
                ? manager.GetCenterOfDocumentViewer() : new Point(ImageWidth, ImageHeight)).FireAndForget());
            CopyCommand = new MvxCommand(() => _annotationService.SetCopiedAnnotation(_annotationService.SelectedAnnotations), HasSelection);
            CutCommand = new MvxCommand(() => _annotationService.SetCutAnnotation(_annotationService.SelectedAnnotations), HasSelection);
            DeleteCommand = new MvxCommand(_annotationService.DeleteSelected, HasSelection);
            SelectAllCommand = new MvxCommand(_annotationService.SelectAll);
            DiscardMultiSelectCommand = new MvxCommand(_annotationService.DisableMultiSelect);
            UndoCommand = new MvxCommand(_annotationService.Undo, () => _annotationService.CanUndo);
            RedoCommand = new MvxCommand(_annotationService.Redo, () => _annotationService.CanRedo);
            _annotationService.GetAndObserveSelectedAnnotationsCount().Subscribe(_ =>
            {
                CopyCommand.RaiseCanExecuteChanged();
                CutCommand.RaiseCanExecuteChanged();
                DeleteCommand.RaiseCanExecuteChanged();
            }).DisposeWith(_subscriptions);
            Observable.FromEventPattern<PropertyChangedEventArgs>(_annotationService, nameof(AnnotationService.PropertyChanged)).Subscribe(e =>
            {
                UndoCommand.RaiseCanExecuteChanged();
                RedoCommand.RaiseCanExecuteChanged();
                if (e.EventArgs.PropertyName == nameof(AnnotationService.AnnotationSelectedState))
                    RaisePropertyChanged(nameof(IsToolActive));
            }).DisposeWith(_subscriptions);

            // The photo and link markups of the page shown (not those of a viewer it opened) ask for their popups.
            IObservable<(AnnotationViewModel Annotation, bool CanEdit)> Requested(string name) =>
                Observable.FromEventPattern<(AnnotationViewModel, bool)>(_annotationService, name)
                    .Where(_ => _annotationService.Document == Document).Select(e => e.EventArgs);
            Requested(nameof(AnnotationService.PhotoPopupRequested)).Subscribe(e => ChoosePhotos(e.Annotation, e.CanEdit).FireAndForget())
                .DisposeWith(_subscriptions);
            Requested(nameof(AnnotationService.HyperlinkPopupRequested)).Subscribe(e => ShowHyperlink(e.Annotation).FireAndForget())
                .DisposeWith(_subscriptions);

            IssueFilter.Changed += (_, _) => ApplyFilters();
            TakeoffsFilter.FilterChanged += (_, _) => RaisePropertyChanged(nameof(TakeoffsFilter));
        }

        public Document Document
        {
            get => _document;
            private set
            {
                if (SetProperty(ref _document, value))
                {
                    RaisePropertyChanged(nameof(DocumentId));
                    RaisePropertyChanged(nameof(ProjectId));
                    RaisePropertyChanged(nameof(Name));
                }
            }
        }

        public Guid DocumentId => Document?.Id ?? Guid.Empty;

        public Guid ProjectId => Document?.ProjectId ?? Guid.Empty;

        public string Name => Document?.Name;

        /// <summary>
        /// The document for the search highlights.
        /// </summary>
        public DocumentItemViewModel DocumentViewModel
        {
            get => _documentViewModel;
            private set => SetProperty(ref _documentViewModel, value);
        }

        public IReadOnlyList<DocumentPage> Pages
        {
            get => _pages;
            private set
            {
                SetProperty(ref _pages, value);
                RaisePropertyChanged(nameof(PageCount));
                RaisePropertyChanged(nameof(CanPasteOnOtherPages));
            }
        }

        public int PageCount => Pages.Count;

        /// <summary>
        /// Counted from 0; PageNumber counts from 1.
        /// </summary>
        public int CurrentPageIndex
        {
            get => _currentPageIndex;
            private set
            {
                SetProperty(ref _currentPageIndex, value);
                RaisePropertyChanged(nameof(PageNumber));
                RaisePropertyChanged(nameof(CurrentPage));
            }
        }

        public int PageNumber => CurrentPageIndex + 1;

        public DocumentPage CurrentPage => IsPage(CurrentPageIndex) ? Pages[CurrentPageIndex] : null;

        public TileCollection Tiles
        {
            get => _tiles;
            private set => SetProperty(ref _tiles, value);
        }

        /// <summary>
        /// The page image's url, or its path in the offline archive.
        /// </summary>
        public string BackgroundImage
        {
            get => _backgroundImage;
            private set => SetProperty(ref _backgroundImage, value);
        }

        public int ImageWidth
        {
            get => _imageWidth;
            private set => SetProperty(ref _imageWidth, value);
        }

        public int ImageHeight
        {
            get => _imageHeight;
            private set => SetProperty(ref _imageHeight, value);
        }

        /// <summary>
        /// 0, 90, 180 or 270.
        /// </summary>
        public int Rotation
        {
            get => _rotation;
            private set => SetProperty(ref _rotation, value);
        }

        /// <summary>
        /// The document was downloaded for offline use: its pages come from its archive.
        /// </summary>
        public bool IsDocumentOffline
        {
            get => _isDocumentOffline;
            private set => SetProperty(ref _isDocumentOffline, value);
        }

        /// <summary>
        /// The computer has no connection.
        /// </summary>
        public bool IsOffline
        {
            get => _isOffline;
            private set => SetProperty(ref _isOffline, value);
        }

        public bool IsLoading
        {
            get => _isLoading;
            private set
            {
                SetProperty(ref _isLoading, value);
                RaisePropertyChanged(nameof(IsViewerDisplayed));
            }
        }

        public bool IsViewerDisplayed => !IsLoading && Tiles != null;

        /// <summary>
        /// Emptying it (the search box's clear button) clears the search.
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            set
            {
                if (SetProperty(ref _searchText, value) && string.IsNullOrEmpty(value))
                    SearchResults = [];
            }
        }

        /// <summary>
        /// The texts of every page that match SearchText; the current page's are highlighted.
        /// </summary>
        public IReadOnlyList<SheetText> SearchResults
        {
            get => _searchResults;
            private set => SetProperty(ref _searchResults, value);
        }

        public IReadOnlyList<Document> FolderDocuments
        {
            get => _folderDocuments;
            private set
            {
                SetProperty(ref _folderDocuments, value);
                RaisePropertyChanged(nameof(CurrentDocumentIndex));
                RaisePropertyChanged(nameof(CanPasteOnFolderDocuments));
            }
        }

        public int CurrentDocumentIndex => FolderDocuments.ToList().FindIndex(d => d.Id == DocumentId);

        public IReadOnlyList<Document> RecentlyViewed
        {
            get => _recentlyViewed;
            private set => SetProperty(ref _recentlyViewed, value);
        }

        /// <summary>
        /// A short notice, cleared after a few seconds; null when none.
        /// </summary>
        public string ToastMessage
        {
            get => _toastMessage;
            private set => SetProperty(ref _toastMessage, value);
        }

        /// <summary>
        /// Raised (never read) to put the page back at the scale that fits it.
        /// </summary>
        public object ResetZoomScale => null;

        /// <summary>
        /// The area of the page shown that the viewer scrolls to, in layer units: the first search hit; null for none.
        /// </summary>
        public Rectangle ScrollToArea
        {
            get => _scrollToArea;
            private set => SetProperty(ref _scrollToArea, value);
        }

        /// <summary>
        /// The link of the page shown that the viewer zooms on (it clears this once done): the link followed, back from its target.
        /// </summary>
        public HyperlinkViewModel ZoomedOnHyperlink
        {
            get => _zoomedOnHyperlink;
            set => SetProperty(ref _zoomedOnHyperlink, value);
        }

        /// <summary>
        /// A markup tool is chosen: touches draw instead of panning the page.
        /// </summary>
        public bool IsToolActive => _annotationService.AnnotationSelectedState == AnnotationToolState.Selected;

        public bool CanPasteOnFolderDocuments => FolderDocuments.Count > 1;

        public bool CanPasteOnOtherPages => PageCount > 1;

        public IssueFilter IssueFilter { get; } = new();

        public IssueLookups IssueLookups { get; private set; } = new();

        public TakeoffsFilterViewModel TakeoffsFilter { get; } = new();

        /// <summary>
        /// Null when the document has no workflow pin.
        /// </summary>
        public WorkflowPinFilterViewModel WorkflowPinFilter { get; private set; }

        /// <summary>
        /// The issues placed on the current page that pass the issue filter.
        /// </summary>
        public IReadOnlyList<Issue> VisibleIssues
        {
            get => _visibleIssues;
            private set => SetProperty(ref _visibleIssues, value);
        }

        /// <summary>
        /// The workflow pins of the current page that pass the workflow pin filter.
        /// </summary>
        public IReadOnlyList<WorkflowPinInfo> VisibleWorkflowPins
        {
            get => _visibleWorkflowPins;
            private set => SetProperty(ref _visibleWorkflowPins, value);
        }

        public MvxCommand NextPageCommand { get; }

        public MvxCommand PreviousPageCommand { get; }

        /// <summary>
        /// Parameter: the index of the page to show.
        /// </summary>
        public MvxCommand<int> ChangeOnSwipePage { get; }

        /// <summary>
        /// Parameter: the index in FolderDocuments of the document to show.
        /// </summary>
        public MvxAsyncCommand<int> ChangeOnSwipeDocument { get; }

        public MvxAsyncCommand NextDocumentCommand { get; }

        public MvxAsyncCommand PreviousDocumentCommand { get; }

        public MvxCommand RotateCommand { get; }

        public MvxCommand ResetZoomCommand { get; }

        public MvxCommand SearchCommand { get; }

        public MvxCommand ClearSearchCommand { get; }

        /// <summary>
        /// Shows another document (a recently viewed one, a revision) in this viewer.
        /// </summary>
        public MvxAsyncCommand<Document> OpenDocumentCommand { get; }

        /// <summary>
        /// The popover commands take the view they open next to.
        /// </summary>
        public MvxAsyncCommand<object> DocumentInfoCommand { get; }

        public MvxAsyncCommand<object> RevisionsCommand { get; }

        public MvxAsyncCommand<object> ShareCommand { get; }

        /// <summary>
        /// Parameter: the captures of the view that PrintScreenBehavior made.
        /// </summary>
        public MvxAsyncCommand<ShareParameters> ShareImageCommand { get; }

        public MvxAsyncCommand<object> FilterCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        /// <summary>
        /// The markups of the current page.
        /// </summary>
        public ObservableList<AnnotationViewModel> AnnotationViewModels => _annotationService.Annotations;

        /// <summary>
        /// The markup and measure sidebars' buttons: pickers and tools.
        /// </summary>
        public AnnotationToolsViewModel AnnotationTools => _annotationTools ??= new AnnotationToolsViewModel(_annotationService);

        /// <summary>
        /// The links of the current page; the viewer follows its changes.
        /// </summary>
        public ObservableList<HyperlinkViewModel> Hyperlinks { get; } = new();

        /// <summary>
        /// Placing links on the page, the smart-link menu and comparing revisions.
        /// </summary>
        public DocumentLinksViewModel Links => _links ??= new DocumentLinksViewModel(this);

        /// <summary>
        /// The keyboard commands on markups: paste (at the page's centre), copy, cut, delete, select
        /// all, leave multiple selection, undo and redo.
        /// </summary>
        public MvxCommand PasteCommand { get; }

        public MvxCommand CopyCommand { get; }

        public MvxCommand CutCommand { get; }

        public MvxCommand DeleteCommand { get; }

        public MvxCommand SelectAllCommand { get; }

        public MvxCommand DiscardMultiSelectCommand { get; }

        public MvxCommand UndoCommand { get; }

        public MvxCommand RedoCommand { get; }

        public void Prepare(Document parameter) => Document = parameter;

        public override async Task Initialize()
        {
            IsOffline = !_connectivityService.IsConnected;
            _connectivityService.ObserveIsConnected()
                .Subscribe(connected =>
                {
                    IsOffline = !connected;
                    ShowToast(connected ? null : Strings.connectivity_offline);
                })
                .DisposeWith(_subscriptions);
            await Load(Document);
        }

        public override Task ReadyAsync()
        {
            _isViewReady = true;
            ShowLinks();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Shows the document from its first page and puts it first in the recently viewed.
        /// </summary>
        public async Task Load(Document document)
        {
            IsLoading = true;
            try
            {
                Document = document;
                Rotation = document.Rotation;
                IsDocumentOffline = _documentService.GetDownloadStatus(document.Id) == DownloadStatus.IsDownloaded;
                DocumentViewModel = new DocumentItemViewModel(document, IsDocumentOffline ? DownloadStatus.IsDownloaded : DownloadStatus.Unknown,
                    (_, _) => Task.CompletedTask);
                FolderDocuments = _viewerService.GetFolderDocuments(document);
                Pages = await _viewerService.GetPages(document.Id);
                SearchText = null;
                SearchResults = [];
                _viewerService.AddRecentlyViewed(document);
                RecentlyViewed = _viewerService.GetRecentlyViewed();
                Tiles = null;
                BackgroundImage = null;
                GoToPage(0);
                await LoadFilters();
            }
            finally
            {
                IsLoading = false;
                RaiseCommandsCanExecuteChanged();
            }
        }

        /// <summary>
        /// The layers popover opens for the selected markups; it places itself by the sidebar.
        /// </summary>
        public void EnableAnnotationChangeLayerMode(object sidebar) => _annotationService.EnableAnnotationChangeLayerMode();

        public void EnableAnnotationChangeMeasureGroupMode() => _annotationService.EnableAnnotationChangeMeasureGroupMode();

        public void ShowToast(string message)
        {
            var version = ++_toastVersion;
            ToastMessage = message;
            if (message != null)
            {
                Task.Delay(TimeSpan.FromSeconds(3)).ContinueWith(_ =>
                {
                    if (version == _toastVersion)
                        ToastMessage = null;
                });
            }
        }

        /// <summary>
        /// Back from a viewer opened over this one, whose closing closed the shared markups: the
        /// page's markups open again.
        /// </summary>
        public override void ViewWillAppear(bool isNew = false)
        {
            if (!isNew && IsPage(CurrentPageIndex))
            {
                ZoomedOnHyperlink = Hyperlinks.FirstOrDefault(l => l.IsFollowed);
                _pageLayers = OpenPageLayers(_pageLayers, Document, CurrentPageIndex);
                _pageLayers.FireAndForget();
            }
        }

        public void Dispose()
        {
            _subscriptions.Dispose();
            _annotationService.Close();
        }

        private bool IsPage(int index) => index >= 0 && index < PageCount;

        private bool IsFolderDocument(int index) => index >= 0 && index < FolderDocuments.Count;

        private void GoToPage(int index)
        {
            if (!IsPage(index))
            {
                return;
            }

            ScrollToArea = null;
            CurrentPageIndex = index;
            var page = Pages[index];
            ImageWidth = page.Width / PixelsPerLayerUnit;
            ImageHeight = page.Height / PixelsPerLayerUnit;
            BackgroundImage = IsDocumentOffline ? _viewerService.GetOfflinePageImagePath(page) : _viewerService.GetPageImageUrl(page).AbsoluteUri;
            Tiles = _viewerService.GetTiles(page);
            ApplyFilters();
            RaiseCommandsCanExecuteChanged();
            RaisePropertyChanged(nameof(IsViewerDisplayed));
            _pageLayers = OpenPageLayers(_pageLayers, Document, index);
            _pageLayers.FireAndForget();
        }

        /// <summary>
        /// The page's markups and links, after those of the page before, unless another page was
        /// chosen meanwhile.
        /// </summary>
        private async Task OpenPageLayers(Task previous, Document document, int pageIndex)
        {
            await previous.Safe(log: false);
            if (document != Document || pageIndex != CurrentPageIndex)
                return;
            await _annotationService.Open(document, pageIndex);
            ShowPins();
            var links = await _hyperlinkService.GetHyperlinks(document.Id, pageIndex);
            if (document != Document || pageIndex != CurrentPageIndex)
                return;
            _pageLinks = links;
            ShowLinks();
        }

        /// <summary>
        /// The viewer shows the links added to the list once its template is applied.
        /// </summary>
        private void ShowLinks()
        {
            if (!_isViewReady)
                return;
            Hyperlinks.Clear();
            foreach (var link in _pageLinks)
                Hyperlinks.Add(new HyperlinkViewModel(link));
        }

        private void Rotate()
        {
            // The viewer fits the page by the document's rotation.
            Document.Rotation = (Document.Rotation + 90) % 360;
            Rotation = Document.Rotation;
            RaisePropertyChanged(nameof(ResetZoomScale));
        }

        private void Search()
        {
            SearchResults = _viewerService.Search(Pages, SearchText);
            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                ShowToast(string.Format(Strings.viewer_search_results, SearchResults.Count));
                if (SearchResults.Count > 0 && SearchResults.All(r => r.PageIndex != PageNumber))
                    GoToPage(SearchResults[0].PageIndex - 1);
                // The hits are in document units, the viewer's layer in ImageWidth × ImageHeight.
                float scaleX = ImageWidth / Document.Width, scaleY = ImageHeight / Document.Height;
                ScrollToArea = SearchResults.Where(r => r.PageIndex == PageNumber && Document.Width > 0 && Document.Height > 0)
                    .Select(r => new Rectangle((int)(r.X * scaleX), (int)(r.Y * scaleY), (int)((r.X + r.Width) * scaleX), (int)((r.Y + r.Height) * scaleY)))
                    .FirstOrDefault();
            }
        }

        private async Task LoadFilters()
        {
            _issues = [];
            _workflowPins = [];
            try
            {
                IssueFilter.DocumentId = Document.Id;
                IssueLookups = await _issueService.GetLookups(Document.ProjectId);
                _issues = (await _issueService.GetIssues(Document.ProjectId)).Where(i => i.Location?.DocumentId == Document.Id).ToList();
                _workflowPins = await _workflowService.GetPins(Document.Id);
            }
            catch (Exception e)
            {
                e.LogException("The viewer's filters could not be loaded");
            }

            WorkflowPinFilter = _workflowPins.Count == 0 ? null : new WorkflowPinFilterViewModel(_workflowPins);
            if (WorkflowPinFilter != null)
                WorkflowPinFilter.FilterChanged += (_, _) => ApplyFilters();
            RaisePropertyChanged(nameof(WorkflowPinFilter));
            ApplyFilters();
        }

        private void ApplyFilters()
        {
            VisibleIssues = _issues.Where(i => i.Location.PageIndex == CurrentPageIndex && IssueFilter.Matches(i)).ToList();
            VisibleWorkflowPins = _workflowPins.Where(p => p.PageIndex == CurrentPageIndex && WorkflowPinFilter?.IsVisible(p) != false).ToList();
            ShowPins();
        }

        /// <summary>
        /// The markup layer draws the visible issues and workflow pins once the page's markups are open.
        /// </summary>
        private void ShowPins()
        {
            if (_annotationService.Document != Document || _annotationService.PageIndex != CurrentPageIndex)
                return;
            _annotationService.ShowIssuePins(VisibleIssues);
            _annotationService.ShowWorkflowPins(VisibleWorkflowPins);
        }

        /// <summary>
        /// The photos of a photo or file pin: those chosen are kept on it.
        /// </summary>
        private async Task ChoosePhotos(AnnotationViewModel annotation, bool canEdit)
        {
            var photoIds = await _navigationService.Navigate<SelectPhotoViewModel, (Guid, IReadOnlyList<string>, bool), IReadOnlyList<string>>(
                (ProjectId, annotation.Model.PhotoIds, !canEdit));
            if (canEdit && photoIds != null && !photoIds.SequenceEqual(annotation.Model.PhotoIds))
                _annotationService.SetPhotos(annotation, photoIds);
        }

        /// <summary>
        /// The popup of a hyperlink markup, which follows the link; the markup is edited on the layer.
        /// </summary>
        private Task ShowHyperlink(AnnotationViewModel annotation)
        {
            var anchor = Mvx.IoCProvider.TryResolve<IAnnotationManager>(out var manager) ? manager.GetAccessoryPositionRect(annotation) : null;
            var link = new HyperlinkViewModel(new Hyperlink
            {
                Id = annotation.Id, ProjectId = ProjectId, DocumentId = DocumentId, PageIndex = CurrentPageIndex,
                TargetDocumentId = annotation.HyperlinkInfo?.TargetDocumentId, TargetPageIndex = annotation.HyperlinkInfo?.TargetPageIndex ?? 0
            }) { IsMarkup = true, View = anchor };
            return _navigationService.ShowPopover<HyperlinkPopupViewModel, HyperlinkViewModel>(link, anchor, this);
        }

        private void RaiseCommandsCanExecuteChanged()
        {
            NextPageCommand.RaiseCanExecuteChanged();
            PreviousPageCommand.RaiseCanExecuteChanged();
            ChangeOnSwipePage.RaiseCanExecuteChanged();
            ChangeOnSwipeDocument.RaiseCanExecuteChanged();
            NextDocumentCommand.RaiseCanExecuteChanged();
            PreviousDocumentCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The captures PrintScreenBehavior makes of the viewer to share them.
        /// </summary>
        public class ShareParameters
        {
            public object OriginatingView { get; set; }
            public string CurrentViewFilePath { get; set; }
            public string FullSheetFilePath { get; set; }
        }
    }
}
