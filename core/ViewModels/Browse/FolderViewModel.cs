/*
 * Drives a project's document browser. Prepare hands in the project, and Initialize lists what the
 * local store holds and then syncs. After that, each change of folder, filter, offline-only switch
 * or favourites runs Load again. Load reads all the project's folders and documents with each
 * document's download state, builds the listed folders, documents, favourites and path from them,
 * and requests thumbnails under a token that the next Load cancels. Download messages update the
 * listed items' states in place, and favourite messages re-read the favourites.
 */
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using LannoDor.Client;
using LannoDor.Client.Entities;
using LannoDor.Core.DownloadCacheEx;
using LannoDor.Core.Extensions;
using LannoDor.Core.Interfaces;
using LannoDor.Core.Messages;
using LannoDor.Core.Messages.Documents;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.DailyReports;
using LannoDor.Core.ViewModels.Documents.Modals;
using LannoDor.Core.ViewModels.Documents.Popovers;
using LannoDor.Core.ViewModels.Favorites;
using LannoDor.Core.ViewModels.Files.Popovers;
using LannoDor.Core.ViewModels.IssueTracking;
using LannoDor.Core.ViewModels.PhotosExplorer;
using LannoDor.Core.ViewModels.Viewer;

namespace LannoDor.Core.ViewModels.Browse
{
    /// <summary>
    /// A project's documents screen, opened from the home screen with the project: the folders
    /// and documents of the open folder as synced into the local store, the path up to the
    /// project, and the project's favourites.
    /// </summary>
    public class FolderViewModel : BaseViewModel, IMvxViewModel<Project>
    {
        private readonly DocumentService _documentService;
        private readonly FavoritesService _favoritesService;
        private readonly GlobalSyncService _globalSyncService;
        private readonly IConnectivityService _connectivityService;
        private readonly IAccountService _accountService;
        private readonly ILannoDorFileDownloadCache _downloadCache;
        private readonly IMvxNavigationService _navigationService;
        private readonly WorkflowService _workflowService;
        /// <summary>
        /// Replaced at each Load after the previous one is cancelled, so thumbnail requests of an
        /// earlier listing are cancelled once a new listing is made.
        /// </summary>
        private CancellationTokenSource _thumbnails = new();
        /// <summary>
        /// The project's favourites as last read, before filtering; a failed read keeps the
        /// previous list, and Load filters it each time.
        /// </summary>
        private List<Favorite> _allFavorites = [];
        private Folder _currentFolder;
        private IReadOnlyList<object> _path = [];
        private IReadOnlyList<FolderItemViewModel> _folders = [];
        private IReadOnlyList<DocumentItemViewModel> _documents = [];
        private IReadOnlyList<FavoriteItemViewModel> _favorites = [];
        private string _filterText;
        private bool _offlineOnly;
        private bool _isListMode = true;
        private string _errorMessage;
        /// <summary>
        /// The tokens are kept in fields because an MvvmCross messenger subscription ends once its
        /// token is collected; the subscriptions are weak by default.
        /// </summary>
        private readonly MvxSubscriptionToken _downloadToken;
        private readonly MvxSubscriptionToken _favoriteToken;

        public FolderViewModel(DocumentService documentService, FavoritesService favoritesService, GlobalSyncService globalSyncService,
            IConnectivityService connectivityService, IAccountService accountService, ILannoDorFileDownloadCache downloadCache,
            IMvxNavigationService navigationService, WorkflowService workflowService, IMvxMessenger messenger)
        {
            _documentService = documentService;
            _favoritesService = favoritesService;
            _globalSyncService = globalSyncService;
            _connectivityService = connectivityService;
            _accountService = accountService;
            _downloadCache = downloadCache;
            _navigationService = navigationService;
            _workflowService = workflowService;

            // Opening a folder, going to a path item and going up all end in GoTo, which sets the
            // folder and lists again.
            OpenFolderCommand = new MvxCommand<FolderItemViewModel>(item => GoTo(item.Folder));
            // The project item at the head of Path is not a FolderItemViewModel, so it casts to
            // null, which GoTo treats as the project's top level.
            GoToCommand = new MvxCommand<object>(item => GoTo((item as FolderItemViewModel)?.Folder));
            // Parent(null) is null, so going up at the top level stays there.
            UpCommand = new MvxCommand(() => GoTo(Parent(CurrentFolder)));
            BackCommand = new MvxAsyncCommand(() => _navigationService.Close(this));
            OpenDocumentCommand = new MvxAsyncCommand<DocumentItemViewModel>(item => OpenDocument(item.Document));
            SyncCommand = new MvxAsyncCommand(() => Sync(force: true));
            IssuesCommand = new MvxAsyncCommand(() => _navigationService.Navigate<IssuesViewModel, Guid>(Project.Id));
            PhotosCommand = new MvxAsyncCommand(() => _navigationService.Navigate<PhotosExplorerViewModel, Project>(Project));
            DailyReportsCommand = new MvxAsyncCommand(() => _navigationService.ShowDailyReports(_accountService, Project));
            WorkflowsCommand = new MvxAsyncCommand(() => _workflowService.ShowWorkflows(Project));
            MenuCommand = new MvxAsyncCommand<object>(view => _navigationService.ShowPopover<FolderViewMenuViewModel, FolderViewModel>(this, view, this));
            FilterCommand = new MvxAsyncCommand<object>(view => _navigationService.ShowPopover<FilterViewModel, FolderViewModel>(this, view, this));
            OpenFavoriteCommand = new MvxAsyncCommand<FavoriteItemViewModel>(OpenFavorite);
            RemoveFavoriteCommand = new MvxAsyncCommand<FavoriteItemViewModel>(RemoveFavorite);
            ShareFavoriteCommand = new MvxAsyncCommand<FavoriteItemViewModel>(item =>
                _navigationService.Navigate<SelectUsersForSharedFavoriteViewModel, Favorite>(item.Favorite));
            // Handlers run on the main thread, where the listed items' bound properties are
            // changed.
            _downloadToken = messenger.SubscribeOnMainThread<DocumentDownloadStatusChangedMessage>(OnDownloadStatusChanged);
            // A favourite added elsewhere is read again without awaiting, and LoadFavorites lists
            // it.
            _favoriteToken = messenger.SubscribeOnMainThread<FavoriteAddedMessage>(_ => LoadFavorites().FireAndForget());
        }

        public Project Project { get; private set; }

        public ProjectViewModel ProjectItem { get; private set; }

        /// <summary>
        /// Null at the project's top level.
        /// </summary>
        public Folder CurrentFolder
        {
            get => _currentFolder;
            private set
            {
                // Title is derived from the folder, so it is raised together with it.
                SetProperty(ref _currentFolder, value);
                RaisePropertyChanged(nameof(Title));
            }
        }

        public string Title => CurrentFolder?.Name ?? Project?.Name;

        /// <summary>
        /// The project, then each folder down to the open one.
        /// </summary>
        public IReadOnlyList<object> Path
        {
            get => _path;
            private set => SetProperty(ref _path, value);
        }

        public IReadOnlyList<FolderItemViewModel> Folders
        {
            get => _folders;
            private set => SetProperty(ref _folders, value);
        }

        public IReadOnlyList<DocumentItemViewModel> Documents
        {
            get => _documents;
            private set => SetProperty(ref _documents, value);
        }

        public IReadOnlyList<FavoriteItemViewModel> Favorites
        {
            get => _favorites;
            private set => SetProperty(ref _favorites, value);
        }

        /// <summary>
        /// Only the items whose name holds this text are listed.
        /// </summary>
        public string FilterText
        {
            get => _filterText;
            set
            {
                // SetProperty returns false for an unchanged value, so listing runs only on a real
                // change; OfflineOnly follows the same rule.
                if (SetProperty(ref _filterText, value))
                    Load();
            }
        }

        /// <summary>
        /// Only what is available offline is listed: such documents, the folders holding them and
        /// the favourites of either.
        /// </summary>
        public bool OfflineOnly
        {
            get => _offlineOnly;
            set
            {
                if (SetProperty(ref _offlineOnly, value))
                    Load();
            }
        }

        /// <summary>
        /// A list, else thumbnails.
        /// </summary>
        public bool IsListMode
        {
            get => _isListMode;
            set => SetProperty(ref _isListMode, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            private set => SetProperty(ref _errorMessage, value);
        }

        public MvxCommand<FolderItemViewModel> OpenFolderCommand { get; }

        /// <summary>
        /// Parameter: an item of Path.
        /// </summary>
        public MvxCommand<object> GoToCommand { get; }

        public MvxCommand UpCommand { get; }

        public MvxAsyncCommand BackCommand { get; }

        public MvxAsyncCommand<DocumentItemViewModel> OpenDocumentCommand { get; }

        public MvxAsyncCommand SyncCommand { get; }

        public MvxAsyncCommand IssuesCommand { get; }

        public MvxAsyncCommand PhotosCommand { get; }

        /// <summary>
        /// A paid-plan feature: the free plan shows the upsell instead.
        /// </summary>
        public MvxAsyncCommand DailyReportsCommand { get; }

        /// <summary>
        /// A paid-plan feature: the free plan shows the upsell instead.
        /// </summary>
        public MvxAsyncCommand WorkflowsCommand { get; }

        /// <summary>
        /// Parameter: the view the menu opens next to.
        /// </summary>
        public MvxAsyncCommand<object> MenuCommand { get; }

        /// <summary>
        /// Parameter: the view the filter opens next to.
        /// </summary>
        public MvxAsyncCommand<object> FilterCommand { get; }

        public MvxAsyncCommand<FavoriteItemViewModel> OpenFavoriteCommand { get; }

        public MvxAsyncCommand<FavoriteItemViewModel> RemoveFavoriteCommand { get; }

        public MvxAsyncCommand<FavoriteItemViewModel> ShareFavoriteCommand { get; }

        public void Prepare(Project project)
        {
            Project = project;
            // Prepare must run before Initialize: Load, Sync and the favourites read Project, and
            // ProjectItem carries the sync state and heads the path.
            ProjectItem = new ProjectViewModel(project);
        }

        public override async Task Initialize()
        {
            // The store's current content is listed first, so the screen fills while offline or
            // while the sync runs; Sync lists again when it ends.
            Load();
            await Sync(force: false);
        }

        /// <summary>
        /// Back from a menu, a favourite or a document: what they changed is listed.
        /// </summary>
        public override void ViewWillAppear(bool isNew = false)
        {
            // On the first appearance nothing is read here, since Initialize's sync already reads
            // the favourites.
            if (!isNew)
            {
                LoadFavorites().FireAndForget();
            }
        }

        /// <summary>
        /// Opens the document in the viewer, a file with the system's program; a restricted
        /// document shows why it can't be opened.
        /// </summary>
        public async Task OpenDocument(Document document)
        {
            // Clears the message of an earlier attempt before this one.
            ErrorMessage = null;
            // The restriction is checked first, so a restricted file document is not downloaded
            // either.
            if (document.IsRestricted)
            {
                await _navigationService.Navigate<RestrictedAccessViewModel, Document>(document);
            }
            else if (DocumentItemViewModel.IsFileDocument(document))
            {
                try
                {
                    await _documentService.OpenFile(document);
                }
                catch (HttpRequestException e)
                {
                    e.LogException("The file could not be opened");
                    ErrorMessage = Strings.browse_error_file_unavailable;
                }
            }
            else
            {
                await _navigationService.Navigate<DocumentViewerViewModel, Document>(document);
            }
        }

        private void GoTo(Folder folder)
        {
            CurrentFolder = folder;
            Load();
        }

        /// <summary>
        /// Looks the parent up in the local store by ParentId; a folder with no parent, or a null
        /// folder, gives null, the top level.
        /// </summary>
        private Folder Parent(Folder folder) => folder?.ParentId is Guid id ? _documentService.GetFolder(id) : null;

        private async Task Sync(bool force)
        {
            // Offline, no sync is attempted, but the favourites are still read and listed below.
            if (!_connectivityService.IsConnected)
            {
                ProjectItem.SyncState = SyncState.Offline;
            }
            else
            {
                ProjectItem.SyncState = SyncState.InProgress;
                try
                {
                    await _globalSyncService.Sync(true, true, force);
                    // If the service still has no last sync time after the call, the project shows
                    // as not yet started rather than completed.
                    ProjectItem.SyncState = _globalSyncService.LastSyncedAt == null ? SyncState.NotYetStarted : SyncState.Completed;
                }
                catch (Exception e)
                {
                    // What an earlier sync stored stays listed.
                    e.LogException("Sync of the project's items failed");
                    ProjectItem.SyncState = SyncState.InError;
                }
            }

            // Runs whether the sync was skipped, completed or failed; its Load lists what the
            // store now holds.
            await LoadFavorites();
        }

        private async Task LoadFavorites()
        {
            try
            {
                // The favourites come from the favourites service by project id, not from the
                // local store.
                _allFavorites = await _favoritesService.GetFavorites(Project.Id);
            }
            catch (HttpRequestException e)
            {
                // On a failed read the previous favourites stay, and the listing below still runs.
                e.LogException("Favourites could not be read");
            }

            Load();
        }

        private async Task OpenFavorite(FavoriteItemViewModel item)
        {
            var favorite = item.Favorite;
            // A folder favourite opens the folder; any other type is looked up as a document. An
            // item absent from the local store does nothing.
            if (favorite.ItemType == Client.Entities.FavoriteItem.ItemType.Folder)
            {
                if (_documentService.GetFolder(favorite.ItemId) is { } folder)
                    GoTo(folder);
            }
            else if (_documentService.GetDocument(favorite.ItemId) is { } document)
            {
                await OpenDocument(document);
            }
        }

        private async Task RemoveFavorite(FavoriteItemViewModel item)
        {
            ErrorMessage = null;
            try
            {
                await _favoritesService.Remove(item.Favorite);
            }
            catch (HttpRequestException e)
            {
                e.LogException("The favourite could not be removed");
                ErrorMessage = Strings.error_service_unreachable;
                // On failure the favourites are not read again, so the removed one stays listed.
                return;
            }

            await LoadFavorites();
        }

        /// <summary>
        /// Given to each document item as its menu action: file items get the files menu, other
        /// documents the document menu.
        /// </summary>
        private Task ShowDocumentMenu(DocumentItemViewModel item, object view) => item.IsFile
            ? _navigationService.ShowPopover<FilesMenuViewModel, DocumentItemViewModel>(item, view, this)
            : _navigationService.ShowPopover<DocumentMenuViewModel, DocumentItemViewModel>(item, view, this);

        /// <summary>
        /// Lists the open folder's items from the local store as filtered, and asks the download
        /// cache for the documents' thumbnails.
        /// </summary>
        private void Load()
        {
            // Reads the whole project on every call, so a listing always reflects the store as it
            // is now.
            var (folders, documents, status) = ReadProject();
            // At the top level `here` is null, which matches the folders and documents whose
            // ParentId or FolderId is null.
            var here = CurrentFolder?.Id;
            var me = _accountService.Account?.Id;

            // Counts documents whose state is not Unknown in the folder and, recursively, in its
            // subfolders; a folder with 2 such documents and a subfolder holding 1 gives 3.
            int OfflineCount(Guid folderId) =>
                documents.Count(d => d.FolderId == folderId && status[d.Id] != DownloadStatus.Unknown)
                + folders.Where(f => f.ParentId == folderId).Sum(f => OfflineCount(f.Id));
            // A blank filter shows everything; otherwise the trimmed text is matched
            // case-insensitively in the current culture, so " plan " shows "Site Plan B". A null
            // name is hidden while filtering.
            bool Shown(string name) =>
                string.IsNullOrWhiteSpace(FilterText) || name?.Contains(FilterText.Trim(), StringComparison.CurrentCultureIgnoreCase) == true;
            // A folder favourite counts as offline when its folder tree holds any offline
            // document; a document favourite when its own state is not Unknown.
            bool IsOffline(Favorite f) => f.ItemType == Client.Entities.FavoriteItem.ItemType.Folder
                ? OfflineCount(f.ItemId) > 0
                : status.GetValueOrDefault(f.ItemId) != DownloadStatus.Unknown;

            // Sorted by name before mapping. In offline mode a folder whose count is 0 maps to
            // null and is dropped; the others carry their count.
            Folders = folders.Where(f => f.ParentId == here && Shown(f.Name)).OrderBy(f => f.Name, StringComparer.CurrentCultureIgnoreCase)
                .Select(f => !OfflineOnly ? new FolderItemViewModel(f) : OfflineCount(f.Id) is > 0 and var n ? new OfflineFolderItemViewModel(f, n) : null)
                .Where(f => f != null).ToList();
            // Each listed folder's state is set after the list is built, from the same snapshot.
            foreach (var folder in Folders)
                folder.DownloadStatus = FolderStatus(folder.Id, folders, documents, status);
            // In offline mode only documents whose state is not Unknown are kept; both modes pass
            // the state and the menu action to the item.
            Documents = documents.Where(d => d.FolderId == here && Shown(d.Name) && (!OfflineOnly || status[d.Id] != DownloadStatus.Unknown))
                .OrderBy(d => d.Name, StringComparer.CurrentCultureIgnoreCase)
                .Select(d => OfflineOnly ? new OfflineDocumentItemViewModel(d, status[d.Id], ShowDocumentMenu) : new DocumentItemViewModel(d, status[d.Id], ShowDocumentMenu))
                .ToList();
            // Favourites are not tied to the open folder, so the same list shows at every level,
            // in the order the service returned them.
            Favorites = _allFavorites.Where(f => Shown(f.Name) && (!OfflineOnly || IsOffline(f)))
                .Select(f => OfflineOnly ? new OfflineFavoriteItemViewModel(f, me) : new FavoriteItemViewModel(f, me)).ToList();

            // Walks up from the open folder, inserting each at the front, then puts the project
            // first; folder C inside B inside A gives [project, A, B, C].
            var path = new List<object>();
            for (var folder = CurrentFolder; folder != null; folder = Parent(folder))
                path.Insert(0, new FolderItemViewModel(folder));
            path.Insert(0, ProjectItem);
            Path = path;

            // The previous listing's requests are cancelled before the new ones are made.
            _thumbnails.Cancel();
            _thumbnails = new CancellationTokenSource();
            // Only non-file documents ask for a thumbnail; the callback sets the item's
            // ThumbnailPath when the cache delivers a local path.
            foreach (var item in Documents.Where(d => !d.IsFile))
                _downloadCache.RequestLocalFilePath(_thumbnails.Token, _documentService.GetThumbnailUrl(item.Document), p => item.ThumbnailPath = p, null);
        }

        /// <summary>
        /// The project's folders and documents from the local store, with each document's offline state.
        /// </summary>
        private (List<Folder>, List<Document>, Dictionary<Guid, DownloadStatus>) ReadProject()
        {
            // Every call makes one GetDownloadStatus call for each document of the project.
            var documents = _documentService.GetDocuments(Project.Id);
            return (_documentService.GetFolders(Project.Id), documents, documents.ToDictionary(d => d.Id, d => _documentService.GetDownloadStatus(d.Id)));
        }

        /// <summary>
        /// A folder's offline state from its documents and subfolders made available offline: in
        /// progress while one of them is queued, loading or in error, downloaded once all are.
        /// </summary>
        private static DownloadStatus FolderStatus(Guid folderId, List<Folder> folders, List<Document> documents, Dictionary<Guid, DownloadStatus> status)
        {
            // Keeps only the states that are not Unknown. Documents [IsDownloaded, Unknown] and a
            // subfolder of Unknown gives [IsDownloaded], so IsDownloaded. Any kept state other
            // than IsDownloaded makes the folder IsDownloadInProgress, and nothing kept gives
            // Unknown.
            var states = documents.Where(d => d.FolderId == folderId).Select(d => status[d.Id])
                .Concat(folders.Where(f => f.ParentId == folderId).Select(f => FolderStatus(f.Id, folders, documents, status)))
                .Where(s => s != DownloadStatus.Unknown).ToList();
            return states.Count == 0 ? DownloadStatus.Unknown
                : states.All(s => s == DownloadStatus.IsDownloaded) ? DownloadStatus.IsDownloaded : DownloadStatus.IsDownloadInProgress;
        }

        /// <summary>
        /// The listed document and the listed folders follow the download as the platform
        /// session reports it.
        /// </summary>
        private void OnDownloadStatusChanged(DocumentDownloadStatusChangedMessage message)
        {
            // The document's state comes from the message, but folders are recomputed from a fresh
            // read of the store, so each message rereads the whole project.
            foreach (var item in Documents.Where(d => d.Id == message.DocumentId))
                item.DownloadStatus = message.Status;
            var (folders, documents, status) = ReadProject();
            foreach (var folder in Folders)
                folder.DownloadStatus = FolderStatus(folder.Id, folders, documents, status);
        }

        /// <summary>
        /// The filter as the terms the listed names highlight; each change of the filter lists the
        /// items again, so the rows read it anew.
        /// </summary>
        public IEnumerable<string> FilterTerms => string.IsNullOrWhiteSpace(FilterText) ? [] : [FilterText.Trim()];

        /// <summary>
        /// Created on first use and then reused.
        /// </summary>
        private MvxAsyncCommand<DocumentItemViewModel> _addToFavoritesCommand;

        /// <summary>
        /// Parameter: the document to add to the favourites, as its menu does.
        /// </summary>
        public MvxAsyncCommand<DocumentItemViewModel> AddToFavoritesCommand => _addToFavoritesCommand ??=
            new MvxAsyncCommand<DocumentItemViewModel>(item => _navigationService.Navigate<AddToFavoriteViewModel, SelectableDownloadableItemViewModel>(item));

        /// <summary>
        /// Texts by count: the key's "_one" text for one, else the key's text, with the count.
        /// </summary>
        public IMvxPluralLanguageBinder PluralTextSource => _pluralTextSource ??= new PluralLanguageBinder(TextSource);

        private IMvxPluralLanguageBinder _pluralTextSource;

        private sealed class PluralLanguageBinder(IMvxLanguageBinder textSource) : IMvxPluralLanguageBinder
        {
            /// <summary>
            /// Key "x" with count 1 reads the text of "x_one", and count 3 reads the text of "x";
            /// the count fills {0} in either.
            /// </summary>
            public string GetPluralText(string key, int count) => string.Format(textSource.GetText(count == 1 ? key + "_one" : key), count);
        }
    }
}
