/*
 * Serves local paths for urls and downloads the rest through the API client. A request first asks
 * GetLocalPath, which refreshes the entry's last use or drops an entry whose file is gone.
 * Otherwise it joins or starts the single download for that url, which records the file, trims the
 * cache and then leaves the in-flight table. Index changes only set a dirty flag, which
 * SaveIndexIfNeeded writes out. Thumbnail requests wait on a completion source that suspensions
 * replace and the last disposal completes.
 */
using System.Collections.Concurrent;
using System.Reactive.Disposables;
using System.Security.Cryptography;
using System.Text;
using LannoDor.Client;
using LannoDor.Client.Api.Http;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using LannoDor.Core.Utilities;
using Newtonsoft.Json;

namespace LannoDor.Core.DownloadCacheEx
{
    /// <summary>
    /// Keeps files in DownloadCache in the cache folder, named by a hash of their url. The index
    /// (url → file, size, last use) lives in memory and in index.json; past MaxCacheBytes the
    /// least recently used files are deleted.
    /// </summary>
    public class LannoDorFileDownloadCache : ILannoDorFileDownloadCache
    {
        private readonly ApiClient _client;
        private readonly PreferencesService _preferences;
        private readonly string _folder;
        private readonly string _indexPath;
        /// <summary>
        /// Read and written outside _lock by lookups, downloads and trimming, so it is a concurrent
        /// dictionary.
        /// </summary>
        private readonly ConcurrentDictionary<string, CacheEntry> _index;
        /// <summary>
        /// Downloads in flight, by url. GetOrAdd may run its factory more than once, but only the
        /// stored Lazy's Value is ever taken, so one download starts.
        /// </summary>
        private readonly ConcurrentDictionary<string, Lazy<Task<string>>> _downloads = new();
        private readonly object _lock = new();
        /// <summary>
        /// RequestLocalFilePath waits on this. RunContinuationsAsynchronously keeps waiting
        /// requests from resuming inside SetResult while _lock is held.
        /// </summary>
        private TaskCompletionSource _thumbnailsResumed = new(TaskCreationOptions.RunContinuationsAsynchronously);
        /// <summary>
        /// The count of undisposed suspension objects.
        /// </summary>
        private int _thumbnailSuspensions;
        private bool _indexChanged;

        /// <summary>
        /// Takes IAccountService so that a stored session (the token) is restored before any
        /// download.
        /// </summary>
        public LannoDorFileDownloadCache(ApiClient client, IAccountService accountService, IStorageLocationService storageLocationService, PreferencesService preferences)
        {
            _client = client;
            _preferences = preferences;
            _folder = Path.Combine(storageLocationService.GetCacheDataPath(), "DownloadCache");
            _indexPath = Path.Combine(_folder, "index.json");
            _index = ReadIndex(_indexPath);
            // Starts completed, so thumbnail requests run until the first suspension.
            _thumbnailsResumed.SetResult();
        }

        public async Task<string> GetOrDownloadFile(string url, CancellationToken ct = default, string fileExtension = null)
        {
            var path = GetLocalPath(url);
            if (path != null)
            {
                return path;
            }

            // Concurrent requests for one url share a download.
            var download = _downloads.GetOrAdd(url, key => new Lazy<Task<string>>(() => Download(key, fileExtension)));
            // WaitAsync cancels only this caller's wait; the shared download goes on for the other
            // callers and still enters the index.
            return await download.Value.WaitAsync(ct);
        }

        public void RequestLocalFilePath(CancellationToken ct, string url, Action<string> onLocalPath, Action<Exception> onError)
        {
            Task.Run(async () =>
            {
                try
                {
                    Task resumed;
                    lock (_lock)
                    {
                        // Read under the lock because suspensions swap the source; a task taken
                        // before a suspension is already completed, so that request proceeds.
                        resumed = _thumbnailsResumed.Task;
                    }

                    await resumed.WaitAsync(ct);
                    onLocalPath(await GetOrDownloadFile(url, ct));
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception e)
                {
                    onError?.Invoke(e);
                }
            });
        }

        public IDisposable SuspendEagerlyThumbnailDownloader()
        {
            lock (_lock)
            {
                // Post-increment: only the first suspension (count 0) installs a fresh incomplete
                // source, so two suspensions give count 2 and one source.
                if (_thumbnailSuspensions++ == 0)
                {
                    _thumbnailsResumed = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
                }
            }

            return Disposable.Create(() =>
            {
                lock (_lock)
                {
                    // Only the disposal that brings the count back to 0 completes the source,
                    // releasing every waiting request.
                    if (--_thumbnailSuspensions == 0)
                    {
                        _thumbnailsResumed.SetResult();
                    }
                }
            });
        }

        public string GetOrDownloadTile(Uri tileUrl)
        {
            try
            {
                // Blocks the caller until the shared download ends; with no token, this wait
                // cannot be cancelled.
                return AsyncHelpers.RunSync(() => GetOrDownloadFile(tileUrl.AbsoluteUri));
            }
            catch (Exception e)
            {
                e.LogException($"Tile download failed: {tileUrl}");
                // Empty marks a failed download, while GetLocalTileUrl gives null for a tile that
                // is not cached.
                return string.Empty;
            }
        }

        public string GetLocalTileUrl(Uri tileUrl) => GetLocalPath(tileUrl.AbsoluteUri);

        /// <summary>
        /// Sums the sizes recorded in the index, not the folder on disk.
        /// </summary>
        public long GetCacheSize() => _index.Values.Sum(e => e.Size);

        public void Clear()
        {
            lock (_lock)
            {
                foreach (var (url, entry) in _index)
                {
                    _index.TryRemove(url, out _);
                    File.Delete(Path.Combine(_folder, entry.FileName));
                }

                _indexChanged = true;
            }

            // Writes the emptied index at once instead of waiting for a later save.
            SaveIndexIfNeeded();
        }

        public void SaveIndexIfNeeded()
        {
            lock (_lock)
            {
                if (!_indexChanged)
                {
                    return;
                }

                Directory.CreateDirectory(_folder);
                File.WriteAllText(_indexPath, JsonConvert.SerializeObject(_index));
                _indexChanged = false;
            }
        }

        private string GetLocalPath(string url)
        {
            if (!_index.TryGetValue(url, out var entry))
            {
                return null;
            }

            var path = Path.Combine(_folder, entry.FileName);
            // A file removed from disk is dropped from the index, so the caller downloads it
            // again.
            if (!File.Exists(path))
            {
                _index.TryRemove(url, out _);
                MarkIndexChanged();
                return null;
            }

            // A hit moves the entry to the back of Trim's order and dirties the index.
            entry.LastUsed = DateTimeOffset.UtcNow;
            MarkIndexChanged();
            return path;
        }

        private async Task<string> Download(string url, string fileExtension)
        {
            try
            {
                var uri = new Uri(url);
                // The first 32 hex digits (128 bits) of the url's SHA-256 hash, so one url always
                // maps to one file name.
                var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(url)))[..32];
                var fileName = hash + (fileExtension ?? Path.GetExtension(uri.AbsolutePath));
                var path = Path.Combine(_folder, fileName);
                // The entry is added only after DownloadFile returns, so a failed download leaves
                // no index entry.
                await _client.DownloadFile(uri, path);
                _index[url] = new CacheEntry { FileName = fileName, Size = new FileInfo(path).Length, LastUsed = DateTimeOffset.UtcNow };
                MarkIndexChanged();
                // The new file has the latest LastUsed, so Trim deletes it last.
                Trim();
                return path;
            }
            finally
            {
                // Runs on success and failure alike, so a later request starts a fresh download
                // instead of reusing a faulted task.
                _downloads.TryRemove(url, out _);
            }
        }

        /// <summary>
        /// Deletes the least recently used files while the cache is larger than MaxCacheBytes.
        /// </summary>
        private void Trim()
        {
            // E.g. limit 1 GB with files of 0.6, 0.5 and 0.3 GB, oldest first: 1.4 GB total;
            // deleting the 0.6 GB file leaves 0.8 GB and the loop stops.
            var size = _index.Values.Sum(e => e.Size);
            foreach (var (url, entry) in _index.OrderBy(e => e.Value.LastUsed).ToList())
            {
                if (size <= MaxCacheBytes)
                {
                    break;
                }

                _index.TryRemove(url, out _);
                File.Delete(Path.Combine(_folder, entry.FileName));
                size -= entry.Size;
            }
        }

        /// <summary>
        /// The size limit chosen in the preferences.
        /// </summary>
        private long MaxCacheBytes => _preferences.CacheLimitGb * (1L << 30);

        private void MarkIndexChanged()
        {
            lock (_lock)
            {
                _indexChanged = true;
            }
        }

        private static ConcurrentDictionary<string, CacheEntry> ReadIndex(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    // The null fallback covers a file holding JSON null; a read or parse error is
                    // logged and also gives an empty index.
                    return JsonConvert.DeserializeObject<ConcurrentDictionary<string, CacheEntry>>(File.ReadAllText(path)) ?? new();
                }
            }
            catch (Exception e)
            {
                e.LogException("The download cache index could not be read; starting empty");
            }

            return new();
        }

        /// <summary>
        /// One index record; Json.NET reads and writes it through the public setters.
        /// </summary>
        private class CacheEntry
        {
            public string FileName { get; set; }
            public long Size { get; set; }
            public DateTimeOffset LastUsed { get; set; }
        }
    }
}
