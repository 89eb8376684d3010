/*
 * A file fetched through ILannoDorFileDownloadCache is written to a local path. After the cache
 * index is saved, the server stops and the app restarts, and the url must still map to that path
 * with the same bytes.
 */
using LannoDor.Client.Api.Http;
using LannoDor.Core.DownloadCacheEx;

namespace LannoDor.Core.Tests
{
    public class DownloadCacheTests
    {
        [Fact]
        public async Task ADownloadedFileStaysCachedWithTheServerStopped()
        {
            await using var app = await ServerFixture.StartSignedIn();
            var client = app.Resolve<ApiClient>();
            await client.PutFile("page-1", [1, 2, 3]);
            var url = client.FileUrl("page-1");

            var path = await app.Resolve<ILannoDorFileDownloadCache>().GetOrDownloadFile(url.AbsoluteUri);
            // The index is saved before the restart so the restarted app can map the url to the
            // local path without the server.
            app.Resolve<ILannoDorFileDownloadCache>().SaveIndexIfNeeded();
            await app.Server.StopAsync();
            app.StartApp();

            Assert.Equal(path, app.Resolve<ILannoDorFileDownloadCache>().GetLocalTileUrl(url));
            Assert.Equal([1, 2, 3], await File.ReadAllBytesAsync(path));
        }
    }
}
