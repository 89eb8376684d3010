/*
 * Tests sign-in and the forgotten-password flow on an app that starts signed out, using StartAsync
 * rather than StartSignedIn. Open registers navigation when the test has not, navigates to the
 * screen and returns the presenter's live list. That list records view models and presentation
 * hints in order, so later entries show what each command asked for.
 */
using LannoDor.Core.PresentationHints;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels;
using static LannoDor.Core.Tests.TestNavigation;

namespace LannoDor.Core.Tests
{
    public class SignInTests
    {
        [Fact]
        public async Task SignInSucceedsAndHomeReplacesTheSignInScreen()
        {
            await using var app = await ServerFixture.StartAsync();
            var (login, shown) = await Open<LoginViewModel>();
            login.Email = "demo@lannodor.test";
            login.Password = "demo";

            await login.SignInCommand.ExecuteAsync();

            // A successful sign-in ends with a hint that shows Home and clears the screens above
            // it, and the account resolved afterwards has id 1.
            var hint = Assert.IsType<ShowViewModelAndClearTopHint>(shown.Last());
            Assert.Equal(typeof(HomeViewModel), hint.MvxViewModelRequest.ViewModelType);
            Assert.Equal("1", app.Resolve<IAccountService>().Account.Id);
        }

        [Fact]
        public async Task AnEmptyPasswordIsRefusedWithoutARequest()
        {
            await using var app = await ServerFixture.StartAsync();
            var (login, shown) = await Open<LoginViewModel>();
            // With the service stopped, a request would end in another message.
            await app.Server.StopAsync();
            // The password is left unset, which should be enough to refuse before any request is
            // sent.
            login.Email = "demo@lannodor.test";

            await login.SignInCommand.ExecuteAsync();

            Assert.Equal(Strings.login_error_missing_fields, login.ErrorMessage);
            // The sign-in screen stays the only thing shown, so no navigation took place.
            Assert.Same(login, Assert.Single(shown));
        }

        [Fact]
        public async Task AWrongPasswordStaysOnTheSignInScreenWithTheError()
        {
            await using var app = await ServerFixture.StartAsync();
            var (login, shown) = await Open<LoginViewModel>();
            login.Email = "demo@lannodor.test";
            login.Password = "wrong";

            await login.SignInCommand.ExecuteAsync();

            Assert.Equal(Strings.login_error_wrong_credentials, login.ErrorMessage);
            Assert.Same(login, Assert.Single(shown));
            // After the failed sign-in, no account is held by the service.
            Assert.Null(app.Resolve<IAccountService>().Account);
        }

        [Fact]
        public async Task TheForgotPasswordRequestIsRecordedByTheService()
        {
            await using var app = await ServerFixture.StartAsync();
            var (login, shown) = await Open<LoginViewModel>();
            login.Email = "site@lannodor.test";

            await login.ForgotPasswordCommand.ExecuteAsync();
            // The forgot-password command shows its screen, and that screen's own send command
            // makes the request.
            await shown.OfType<ForgotPasswordViewModel>().Single().SendCommand.ExecuteAsync();

            Assert.Single(shown.OfType<PasswordResetEmailSentViewModel>());
            // DataPath is the client folder under the fixture root, so ".." followed by server
            // leads to the folder the server writes reset requests into.
            var request = Assert.Single(Directory.GetFiles(Path.Combine(app.DataPath, "..", "server", "password-resets")));
            Assert.Contains("site@lannodor.test", File.ReadAllText(request));
        }
    }
}
