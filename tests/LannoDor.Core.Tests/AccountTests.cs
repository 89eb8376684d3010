/*
 * Checks signing in against the test server that ServerFixture starts. A correct password yields
 * the signed-in account and a stored session, and both survive a restart. A wrong password leaves
 * no account and stores no "current" AccountSession. Each test starts its own fixture and disposes
 * it through await using.
 */
using LannoDor.Client.Entities;
using LannoDor.Core.Services;
using LannoDor.Database.Repositories;

namespace LannoDor.Core.Tests
{
    public class AccountTests
    {
        [Fact]
        public async Task SignInWithTheRightPasswordStoresTheSession()
        {
            await using var app = await ServerFixture.StartAsync();

            Assert.True(await app.Resolve<IAccountService>().SignIn("demo@lannodor.test", "demo"));
            Assert.Equal("demo@lannodor.test", app.Resolve<IAccountService>().Account.Email);

            // After the restart, the account has to come from what the sign-in stored, not from
            // the earlier in-memory result, so these checks prove the session was persisted.
            app.StartApp();
            Assert.Equal("1", app.Resolve<IAccountService>().Account?.Id);
            Assert.NotNull(app.Resolve<EntityRepository>().Get<AccountSession>("current")?.Token);
        }

        [Fact]
        public async Task SignInWithAWrongPasswordIsRefusedAndStoresNothing()
        {
            await using var app = await ServerFixture.StartAsync();

            Assert.False(await app.Resolve<IAccountService>().SignIn("demo@lannodor.test", "wrong"));
            Assert.Null(app.Resolve<IAccountService>().Account);

            // A refused sign-in must leave nothing behind for the restarted app to pick up: no
            // account and no stored session.
            app.StartApp();
            Assert.Null(app.Resolve<IAccountService>().Account);
            Assert.Null(app.Resolve<EntityRepository>().Get<AccountSession>("current"));
        }
    }
}
