namespace LannoDor.Core.DownloadCacheEx
{
    /// <summary>
    /// Files downloaded by url and kept on disk, so they are read offline once fetched.
    /// </summary>
    public interface ILannoDorFileDownloadCache
    {
        /// <summary>
        /// The cached file's path, downloading it first when needed. A file first downloaded with a
        /// fileExtension keeps it (for a url naming none), so the system can choose its program.
        /// </summary>
        Task<string> GetOrDownloadFile(string url, CancellationToken ct = default, string fileExtension = null);

        /// <summary>
        /// Like GetOrDownloadFile, with callbacks on a pool thread. It waits while thumbnail
        /// downloads are suspended.
        /// </summary>
        void RequestLocalFilePath(CancellationToken ct, string url, Action<string> onLocalPath, Action<Exception> onError);

        /// <summary>
        /// Holds RequestLocalFilePath downloads back until every returned object is disposed.
        /// </summary>
        IDisposable SuspendEagerlyThumbnailDownloader();

        /// <summary>
        /// Blocking; the local path, or empty when the download failed.
        /// </summary>
        string GetOrDownloadTile(Uri tileUrl);

        /// <summary>
        /// The local path when the tile is cached, else null.
        /// </summary>
        string GetLocalTileUrl(Uri tileUrl);

        /// <summary>
        /// Writes the cache index to disk when it changed.
        /// </summary>
        void SaveIndexIfNeeded();

        /// <summary>
        /// Bytes taken by the cached files.
        /// </summary>
        long GetCacheSize();

        /// <summary>
        /// Deletes every cached file.
        /// </summary>
        void Clear();
    }
}
