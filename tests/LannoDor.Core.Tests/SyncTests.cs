/*
 * Tests that synced data can be read offline and that the server refuses requests without a token.
 * The first test seeds the server through ApiClient, syncs and waits for the sync to finish, then
 * stops the server. It starts a fresh container over the same data folder and reads the local
 * repository. The second test never signs in.
 */
using System.Net;
using LannoDor.Client.Api.Http;
using LannoDor.Client.Entities;
using LannoDor.Core.Services;
using LannoDor.Database.Repositories;

namespace LannoDor.Core.Tests
{
    public class SyncTests
    {
        [Fact]
        public async Task SyncedItemsStayReadableWithTheServerStopped()
        {
            await using var app = await ServerFixture.StartSignedIn();
            var client = app.Resolve<ApiClient>();
            var project = new Project { Id = Guid.NewGuid(), AccountId = app.Resolve<IAccountService>().Account.Id, Name = "Tower A" };
            // This project belongs to account 2, not the signed-in account, so the single project
            // expected below shows it was not synced.
            var otherProject = new Project { Id = Guid.NewGuid(), AccountId = "2", Name = "Not mine" };
            var folder = new Folder { Id = Guid.NewGuid(), ProjectId = project.Id, Name = "Plans" };
            var document = new Document { Id = Guid.NewGuid(), ProjectId = project.Id, FolderId = folder.Id, Name = "A-101" };
            await client.Put("projects", project.Id.ToString(), project);
            await client.Put("projects", otherProject.Id.ToString(), otherProject);
            await client.Put("folders", folder.Id.ToString(), folder);
            await client.Put("documents", document.Id.ToString(), document);

            var sync = app.Resolve<GlobalSyncService>();
            // RequestManualSync only starts a sync; WhenIdle waits until it has finished.
            sync.RequestManualSync(true, true, true);
            await sync.WhenIdle();
            // With the server stopped and a new container started, the reads below can only come
            // from the local database.
            await app.Server.StopAsync();
            app.StartApp();

            var repository = app.Resolve<EntityRepository>();
            Assert.Equal("Tower A", Assert.Single(repository.GetAll<Project>()).Name);
            Assert.Equal("Plans", Assert.Single(repository.GetAll<Folder>()).Name);
            Assert.Equal(folder.Id, Assert.Single(repository.GetAll<Document>()).FolderId);
        }

        [Fact]
        public async Task ARequestWithoutATokenIsRefused()
        {
            // StartAsync does not sign in, so the client sends no token.
            await using var app = await ServerFixture.StartAsync();

            var error = await Assert.ThrowsAsync<HttpRequestException>(() => app.Resolve<ApiClient>().GetList<Project>("projects", default));

            // The refusal must be a 401 Unauthorized, not some other failure.
            Assert.Equal(HttpStatusCode.Unauthorized, error.StatusCode);
        }
    }
}
