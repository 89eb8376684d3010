using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using LannoDor.Client;
using LannoDor.Client.Entities;
using LannoDor.Core.Extensions;
using LannoDor.Core.Messages;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Browse;
using LannoDor.Core.ViewModels.Modals;
using LannoDor.Database.Repositories;

namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// The home screen, shown at start when an account is signed in: the account's projects from
    /// the local store, listed again after each sync.
    /// </summary>
    public class HomeViewModel : BaseViewModel
    {
        private readonly IAccountService _accountService;
        private readonly GlobalSyncService _globalSyncService;
        private readonly EntityRepository _repository;
        private readonly IMvxNavigationService _navigationService;
        private readonly MvxSubscriptionToken _syncFinished;
        private IReadOnlyList<Project> _projects = [];
        private bool _isSyncing;

        public HomeViewModel(IAccountService accountService, GlobalSyncService globalSyncService, EntityRepository repository,
            IMvxNavigationService navigationService, IMvxMessenger messenger)
        {
            _accountService = accountService;
            _globalSyncService = globalSyncService;
            _repository = repository;
            _navigationService = navigationService;
            // A sync started elsewhere (the window's activation) lists what it pulled.
            _syncFinished = messenger.SubscribeOnMainThread<SyncFinishedMessage>(_ => LoadProjects());

            SyncCommand = new MvxAsyncCommand(() => Sync(force: true));
            OpenProjectCommand = new MvxAsyncCommand<Project>(OpenProject);
            ProjectSettingsCommand = new MvxAsyncCommand<Project>(project => _navigationService.Navigate<ProjectSettingsViewModel, Project>(project));
            MenuCommand = new MvxAsyncCommand<object>(view => _navigationService.ShowPopover<MenuViewModel>(this, view));
            SyncStatusCommand = new MvxAsyncCommand<object>(view => _navigationService.ShowPopover<SyncStatusPopupViewModel>(this, view));
        }

        public Account Account => _accountService.Account;

        public IReadOnlyList<Project> Projects
        {
            get => _projects;
            private set => SetProperty(ref _projects, value);
        }

        public bool IsSyncing
        {
            get => _isSyncing;
            private set => SetProperty(ref _isSyncing, value);
        }

        public MvxAsyncCommand SyncCommand { get; }

        public MvxAsyncCommand<Project> OpenProjectCommand { get; }

        public MvxAsyncCommand<Project> ProjectSettingsCommand { get; }

        /// <summary>
        /// Parameter: the view the menu opens next to.
        /// </summary>
        public MvxAsyncCommand<object> MenuCommand { get; }

        /// <summary>
        /// Parameter: the view the sync status opens next to.
        /// </summary>
        public MvxAsyncCommand<object> SyncStatusCommand { get; }

        public override async Task Initialize()
        {
            LoadProjects();
            await Sync(force: false);
        }

        /// <summary>
        /// Back from a project or its settings: what they changed is listed.
        /// </summary>
        public override void ViewWillAppear(bool isNew = false)
        {
            if (!isNew)
            {
                LoadProjects();
            }
        }

        private async Task Sync(bool force)
        {
            IsSyncing = true;
            try
            {
                await _globalSyncService.Sync(true, true, force);
            }
            catch (Exception e)
            {
                // What an earlier sync stored stays listed.
                e.LogException("Sync from the home screen failed");
            }
            finally
            {
                IsSyncing = false;
            }

            LoadProjects();
        }

        private void LoadProjects() =>
            Projects = _repository.GetAll<Project>().OrderBy(p => p.Name, StringComparer.CurrentCultureIgnoreCase).ToList();

        private async Task OpenProject(Project project)
        {
            // While a sync runs the user may wait for it or skip it and open what is stored.
            if (_globalSyncService.IsSyncing && !await _navigationService.Navigate<SkipSyncModalViewModel, bool>())
            {
                return;
            }

            await _navigationService.Navigate<FolderViewModel, Project>(project);
        }
    }
}
