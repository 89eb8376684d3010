/*
 * Runs a throttled queue of document downloads. Start launches a background loop that dequeues up
 * to eight items at a time, writes each file to the path given by the document download service
 * and then reports back to it. Connectivity changes call Resume or Suspend. Suspending cancels the
 * shared token so interrupted items return to the queue, while Cancel also clears the queue and
 * flags running items as removed.
 */
using LannoDor.Client.Entities;
using LannoDor.Core.Extensions;
using LannoDor.Core.Interfaces;
using LannoDor.Core.Services;
using LannoDor.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;

namespace LannoDor.PlatformIntegrations
{
    public class Session
    {
        private const int MaxConcurrentDownloads = 8;

        private bool _isRunning;
        private readonly object _runningLock = new();
        private readonly IDocumentDownloadService _documentDownloadService;
        private readonly IConnectivityService _connectivityService;
        /// <summary>
        /// Holds the CancellationTokenSource of the active run so Suspend can reach it; assigning a
        /// new value, including null at the end of a run, disposes the previous source.
        /// </summary>
        private readonly SerialDisposable _cancellationDisposable = new();
        private readonly ILogger _logger;

        /// <summary>
        /// Limits concurrent downloads: with 20 items queued, the first eight pass WaitAsync and
        /// the ninth waits until one releases its slot.
        /// </summary>
        private readonly SemaphoreSlim _throttler = new(MaxConcurrentDownloads);
        private readonly ConcurrentQueue<QueueItem> _downloadTasks = new();
        /// <summary>
        /// Used as an async mutex so moving an item from the queue into the running set is atomic
        /// with respect to Cancel and RemoveDownloadTasks.
        /// </summary>
        private readonly SemaphoreSlim _runningDownloadTasksLock = new(1);
        /// <summary>
        /// Concurrent set of items currently downloading; the byte value is ignored, and QueueItem
        /// keys compare by reference.
        /// </summary>
        private readonly ConcurrentDictionary<QueueItem, byte> _runningDownloadTasks = new();

        public Session(IDocumentDownloadService documentDownloadService, IConnectivityService connectivityService, ILoggerFactory loggerFactory)
        {
            _documentDownloadService = documentDownloadService;
            _connectivityService = connectivityService;
            _logger = loggerFactory.GetLogger<Session>();
            _connectivityService.ObserveIsConnected().Subscribe(OnIsConnected);
        }

        public void Start()
        {
            // Unlocked fast exit; items queued while offline start when connectivity returns or
            // when Start is called again.
            if (_isRunning || _downloadTasks.IsEmpty || !_connectivityService.IsConnected)
            {
                return;
            }

            lock (_runningLock)
            {
                if (_isRunning)
                {
                    return;
                }

                _isRunning = true;
            }

            InnerStart().FireAndForget();
        }

        private async Task InnerStart()
        {
            var cancellationSource = new CancellationTokenSource();
            _cancellationDisposable.Disposable = cancellationSource;

            // Repeats batches so items queued while the previous batch was finishing are still
            // picked up; the loop ends once the queue is empty or the run is cancelled.
            while (!_downloadTasks.IsEmpty && !cancellationSource.IsCancellationRequested)
            {
                await RunDownloadTasks(cancellationSource.Token);
            }

            _cancellationDisposable.Disposable = null;

            lock (_runningLock)
            {
                _isRunning = false;
            }
        }

        private async Task RunDownloadTasks(CancellationToken ct)
        {
            var allTasks = new List<Task>();

            while (!_downloadTasks.IsEmpty && !ct.IsCancellationRequested)
            {
                // Takes a slot before dequeuing; each branch below either hands the slot to the
                // download's completion callback or releases it immediately.
                await _throttler.WaitAsync();
                try
                {
                    await _runningDownloadTasksLock.WaitAsync();
                    // Cancellation is checked under the lock, so nothing is dequeued once Cancel
                    // has cancelled the token and is waiting to clear the queue.
                    if (!ct.IsCancellationRequested && _downloadTasks.TryDequeue(out var item))
                    {
                        if (item.IsRemoved)
                        {
                            // Items removed while waiting are dropped; continue still passes
                            // through finally, which releases the lock.
                            _throttler.Release();
                            continue;
                        }
                        _runningDownloadTasks.TryAdd(item, 0);
                        // Cancelled downloads are requeued for the next run, and other failures go
                        // to RetryDownload. The parameterless callback drops the item from the
                        // running set and frees its slot.
                        var task = Download(ct, item.Account, item!.Url, item.DocumentId)
                            .Safe(null, ex =>
                            {
                                if (ex is OperationCanceledException)
                                {
                                    _downloadTasks.Enqueue(item);
                                }
                                else
                                {
                                    _documentDownloadService.RetryDownload(item.Account, item.Url, item.DocumentId).FireAndForget();
                                }
                            }, () =>
                            {
                                _runningDownloadTasks.TryRemove(item, out _);
                                _throttler.Release();
                            }, true);
                        allTasks.Add(task);
                    }
                    else
                    {
                        _throttler.Release();
                    }
                }
                finally
                {
                    _runningDownloadTasksLock.Release();
                }
            }

            await Task.WhenAll(allTasks);
        }

        public void Suspend()
        {
            if (_cancellationDisposable.Disposable is not CancellationTokenSource cancellationSource)
            {
                return;
            }

            // Cancels the shared token; running downloads stop and, through the error handler,
            // return to the queue.
            cancellationSource.Cancel();
        }

        public void Resume()
        {
            Start();
        }

        public void Cancel()
        {
            Suspend();
            // Synchronous wait, since Cancel is not async; it blocks until any dequeue step in
            // progress finishes.
            _runningDownloadTasksLock.Wait();
            try
            {
                foreach (var item in _runningDownloadTasks.Keys)
                {
                    item.MarkAsRemoved();
                }
                _downloadTasks.Clear();
            }
            finally
            {
                _runningDownloadTasksLock.Release();
            }
        }

        public void AddNewDownloadTask(Account account, string url, Guid documentId)
        {
            // Only pending, non-removed items are checked; a document that is already downloading
            // is no longer in the queue.
            if (IsDocumentAlreadyInDownloadQueue(documentId))
            {
                return;
            }

            _downloadTasks.Enqueue(new QueueItem(account, url, documentId));
        }

        private bool IsDocumentAlreadyInDownloadQueue(Guid documentId)
        {
            return _downloadTasks.Any(item => item.DocumentId == documentId && !item.IsRemoved);
        }

        public async Task RemoveDownloadTasks(Guid[] documentIds)
        {
            try
            {
                await _runningDownloadTasksLock.WaitAsync();
                // Selects matching items from both the pending queue and the running set for Do to
                // mark as removed; Union drops reference duplicates.
                _downloadTasks
                    .Where(item => documentIds.Contains(item.DocumentId))
                    .Union(_runningDownloadTasks.Keys.Where(item => documentIds.Contains(item.DocumentId)))
                    .Do(item => item.MarkAsRemoved());
            }
            finally
            {
                _runningDownloadTasksLock.Release();
            }
        }

        private void OnIsConnected(bool isConnected)
        {
            if (isConnected)
            {
                Resume();
            }
            else
            {
                Suspend();
            }
        }

        private async Task Download(CancellationToken ct, Account account, string url, Guid documentId)
        {
            ct.ThrowIfCancellationRequested();

            var filePath = _documentDownloadService.GetOfflineFilePathFromUrl(account, documentId, url);
            await DownloadFile(ct, url, filePath);

            // DownloadFile returns normally on cancellation. This check deletes the possibly
            // partial file and throws OperationCanceledException, which the caller's handler
            // requeues.
            if (ct.IsCancellationRequested)
            {
                _logger.Trace("Download for document {0} was cancelled and file may have been partially downloaded. Deleting.", documentId);

                File.Delete(filePath);
                ct.ThrowIfCancellationRequested();
            }

            await _documentDownloadService.HandleFileDownloaded(account, documentId, filePath);
        }

        private async Task DownloadFile(CancellationToken ct, string url, string filePath)
        {
            // Completed by the token registration so the WhenAny below wakes as soon as
            // cancellation is requested instead of at the next poll.
            var ctCompletionSource = new TaskCompletionSource<bool>();

            ct.Register(completionSource => ((TaskCompletionSource<bool>)completionSource).SetResult(true), ctCompletionSource);

            using var webClient = new WebClient();
            var timestamp = DateTimeOffset.Now;
            // Each progress event resets the timestamp, so the timeout measures time without
            // progress rather than total download time.
            webClient.DownloadProgressChanged += (s, e) => timestamp = DateTimeOffset.Now;
            var downloadTask = webClient.DownloadFileTaskAsync(new Uri(url), filePath);
            while (!downloadTask.IsCompleted && downloadTask.Exception is null)
            {
                await Task.WhenAny(Task.Delay(WpfConstants.TimeoutCheckDelay), downloadTask, ctCompletionSource.Task);
                if (ct.IsCancellationRequested)
                {
                    webClient.CancelAsync();
                    // Lets the cancelled WebClient task finish, suppressing its error, before
                    // control returns to Download.
                    await downloadTask.Safe(null, null, null, false);
                    return;
                }

                if (!downloadTask.IsCompleted && downloadTask.Exception is null &&
                    DateTimeOffset.Now - timestamp >= WpfConstants.DownloadFileTimeout)
                {
                    _logger.Debug("DownloadFileTaskAsync possibly hanged, canceling download for {0}", filePath);
                    // The abandoned task keeps running after this method throws; the continuation
                    // logs its eventual exception.
                    downloadTask.ContinueWith(previous =>
                    {
                        if (previous.Exception is not null)
                        {
                            _logger.Error(previous.Exception);
                        }
                    }).FireAndForget();
                    webClient.CancelAsync();
                    // A plain exception rather than a cancellation, so the caller sends the
                    // document to RetryDownload instead of requeuing it.
                    throw new Exception("Timeout downloading " + filePath);
                }
            }

            if (downloadTask.Exception is not null)
            {
                throw downloadTask.Exception;
            }
        }

        /// <summary>
        /// One queued download. IsRemoved only goes from false to true, and it is checked at
        /// dequeue and in the duplicate check.
        /// </summary>
        private class QueueItem
        {
            public Account Account { get; private set; }
            public string Url { get; private set; }
            public Guid DocumentId { get; private set; }
            public bool IsRemoved { get; private set; }

            public QueueItem(Account account, string url, Guid documentId)
            {
                Account = account;
                Url = url;
                DocumentId = documentId;
            }

            public void MarkAsRemoved()
            {
                IsRemoved = true;
            }
        }
    }
}
