/*
 * Checks the home and menu screens. Projects put on the server appear once HomeViewModel opens,
 * and a later sync run directly on GlobalSyncService updates the list already on screen. Signing
 * out from the menu returns to the login screen, and after a restart no account is signed in. Open
 * from TestNavigation returns the view model together with the hints shown.
 */
using LannoDor.Client.Api.Http;
using LannoDor.Client.Entities;
using LannoDor.Core.PresentationHints;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels;
using static LannoDor.Core.Tests.TestNavigation;

namespace LannoDor.Core.Tests
{
    public class HomeTests
    {
        [Fact]
        public async Task HomeListsTheProjectsTheAccountHasOnTheServerAfterASync()
        {
            await using var app = await ServerFixture.StartSignedIn();
            var project = new Project { Id = Guid.NewGuid(), AccountId = "1", Name = "Tower A" };
            await app.Resolve<ApiClient>().Put("projects", project.Id.ToString(), project);

            var (home, _) = await Open<HomeViewModel>();

            Assert.Equal(project.Id, Assert.Single(home.Projects).Id);

            // A sync started elsewhere, as on the window's activation, refreshes the list.
            var second = new Project { Id = Guid.NewGuid(), AccountId = "1", Name = "Tower B" };
            await app.Resolve<ApiClient>().Put("projects", second.Id.ToString(), second);
            // Home is not reopened, so a count of 2 shows the list already on screen follows a
            // sync it did not start.
            await app.Resolve<GlobalSyncService>().Sync(true, true, force: true);
            Assert.Equal(2, home.Projects.Count);
        }

        [Fact]
        public async Task SignOutReturnsToTheSignInScreenAndForgetsTheStoredSession()
        {
            await using var app = await ServerFixture.StartSignedIn();
            var (menu, shown) = await Open<MenuViewModel>();

            await menu.SignOutCommand.ExecuteAsync();

            // Signing out must clear the navigation stack and show LoginViewModel.
            var hint = Assert.IsType<ShowViewModelAndClearTopHint>(shown.Last());
            Assert.Equal(typeof(LoginViewModel), hint.MvxViewModelRequest.ViewModelType);
            // The restart proves the stored session was removed, not just the in-memory account.
            app.StartApp();
            Assert.Null(app.Resolve<IAccountService>().Account);
        }
    }
}
