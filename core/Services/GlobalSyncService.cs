using LannoDor.Client;
using LannoDor.Client.Api.Http;
using LannoDor.Client.Entities;
using LannoDor.Core.Messages;
using LannoDor.Database.Repositories;
using MvvmCross.Plugin.Messenger;

namespace LannoDor.Core.Services
{
    /// <summary>
    /// Pulls the signed-in account's projects and their folders and documents from the service
    /// into the local store. One sync runs at a time; disposing stops it.
    /// </summary>
    public class GlobalSyncService : IDisposable
    {
        private readonly IAccountService _accountService;
        private readonly ApiClient _client;
        private readonly EntityRepository _repository;
        private readonly IConnectivityService _connectivityService;
        private readonly IMvxMessenger _messenger;
        private readonly CancellationTokenSource _cancellation = new();
        private readonly object _lock = new();
        private Task _running = Task.CompletedTask;

        public GlobalSyncService(IAccountService accountService, ApiClient client, EntityRepository repository, IConnectivityService connectivityService,
            IMvxMessenger messenger)
        {
            _accountService = accountService;
            _client = client;
            _repository = repository;
            _connectivityService = connectivityService;
            _messenger = messenger;
        }

        public bool IsSyncing
        {
            get
            {
                lock (_lock)
                {
                    return !_running.IsCompleted;
                }
            }
        }

        /// <summary>
        /// When the last sync of this run finished writing the local store.
        /// </summary>
        public DateTimeOffset? LastSyncedAt { get; private set; }

        /// <summary>
        /// Starts a sync in the background and logs its failure.
        /// </summary>
        public void RequestManualSync(bool syncProjects, bool syncItems, bool force = false)
        {
            Sync(syncProjects, syncItems, force)
                .ContinueWith(t => t.Exception.LogException("Sync failed"), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// syncProjects pulls the project list; syncItems pulls the folders and documents of the
        /// projects (those stored locally when the list is not pulled). A request while a sync runs
        /// joins it, unless forced: then one more sync runs after it. Nothing runs while signed
        /// out, offline or disposed.
        /// </summary>
        public Task Sync(bool syncProjects, bool syncItems, bool force = false)
        {
            lock (_lock)
            {
                if (_cancellation.IsCancellationRequested || _accountService.Account == null || !_connectivityService.IsConnected)
                {
                    return Task.CompletedTask;
                }

                if (!_running.IsCompleted && !force)
                {
                    return _running;
                }

                var previous = WhenIdle();
                return _running = Task.Run(async () =>
                {
                    await previous;
                    await Pull(syncProjects, syncItems, _cancellation.Token);
                });
            }
        }

        /// <summary>
        /// Completes when no sync runs; never faults.
        /// </summary>
        public Task WhenIdle()
        {
            lock (_lock)
            {
                return _running.ContinueWith(_ => { }, TaskScheduler.Default);
            }
        }

        public void Dispose()
        {
            _cancellation.Cancel();
        }

        private async Task Pull(bool syncProjects, bool syncItems, CancellationToken ct)
        {
            var account = _accountService.Account;
            if (account == null)
            {
                return;
            }

            var projects = syncProjects
                ? await _client.GetList<Project>("projects", ct, ("accountId", account.Id))
                : _repository.GetAll<Project>();
            var folders = new List<Folder>();
            var documents = new List<Document>();
            if (syncItems)
            {
                foreach (var project in projects)
                {
                    folders.AddRange(await _client.GetList<Folder>("folders", ct, ("projectId", project.Id)));
                    documents.AddRange(await _client.GetList<Document>("documents", ct, ("projectId", project.Id)));
                }
            }

            // Nothing is written for an account that signed out meanwhile.
            ct.ThrowIfCancellationRequested();
            if (_accountService.Account?.Id != account.Id)
            {
                return;
            }

            _repository.RunInTransaction(() =>
            {
                if (syncProjects)
                {
                    _repository.ReplaceAll(projects, p => p.Id);
                }

                if (syncItems)
                {
                    _repository.ReplaceAll(folders, f => f.Id);
                    _repository.ReplaceAll(documents, d => d.Id);
                }
            });
            LastSyncedAt = DateTimeOffset.Now;
            _messenger.Publish(new SyncFinishedMessage(this));
        }
    }
}
