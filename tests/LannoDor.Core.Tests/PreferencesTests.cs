/*
 * Tests the preference screens by building their view models straight from the container with
 * IoCConstruct, without navigation. Each test then checks the effect at its source: by signing in
 * again, reading from the server with ApiClient, reading the language binder's text, checking the
 * download cache folder or comparing the stored project JSON.
 */
using System.Globalization;
using LannoDor.Client.Api.Http;
using LannoDor.Client.Entities;
using LannoDor.Core.DownloadCacheEx;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels;
using LannoDor.Core.ViewModels.Preferences;
using MvvmCross;
using MvvmCross.Localization;
using Newtonsoft.Json.Linq;
using static LannoDor.Core.Tests.TestNavigation;

namespace LannoDor.Core.Tests
{
    public class PreferencesTests
    {
        [Fact]
        public async Task ChangingThePasswordLetsTheAccountSignInWithTheNewOne()
        {
            await using var app = await ServerFixture.StartSignedIn();
            var vm = Create<ChangePasswordViewModel>();
            vm.CurrentPassword = "demo";
            // The chained assignment gives the new password and its confirmation the same value.
            vm.NewPassword = vm.ConfirmPassword = "n3w";
            await vm.ChangePasswordCommand.ExecuteAsync();

            Assert.Null(vm.ErrorMessage);
            // Once the password has changed, the old one must fail and the new one must succeed.
            Assert.False(await app.Resolve<IAccountService>().SignIn("demo@lannodor.test", "demo"));
            Assert.True(await app.Resolve<IAccountService>().SignIn("demo@lannodor.test", "n3w"));
        }

        [Fact]
        public async Task AWrongCurrentPasswordOrADifferentConfirmationIsRefused()
        {
            await using var app = await ServerFixture.StartSignedIn();
            var vm = Create<ChangePasswordViewModel>();
            vm.CurrentPassword = "wrong";
            vm.NewPassword = vm.ConfirmPassword = "n3w";
            await vm.ChangePasswordCommand.ExecuteAsync();
            // A wrong current password is refused with its own localized message.
            Assert.Equal(vm.Localize("change_password_wrong_current"), vm.ErrorMessage);

            vm.CurrentPassword = "demo";
            // With the correct current password, a confirmation that differs from the new password
            // gets the mismatch message.
            vm.ConfirmPassword = "other";
            await vm.ChangePasswordCommand.ExecuteAsync();
            Assert.Equal(vm.Localize("change_password_mismatch"), vm.ErrorMessage);
            // After both refusals, the original password must still sign in.
            Assert.True(await app.Resolve<IAccountService>().SignIn("demo@lannodor.test", "demo"));
        }

        [Fact]
        public async Task AnEditedProfileNameReadsBackFromTheServer()
        {
            await using var app = await ServerFixture.StartSignedIn();
            var vm = Create<EditProfileViewModel>();
            vm.FirstName = "Dora";
            await vm.SaveCommand.ExecuteAsync();

            // The account is read back from the server under id 1, the signed-in demo account.
            Assert.Equal("Dora", (await app.Resolve<ApiClient>().Get<Account>("api/accounts/1")).FirstName);
        }

        [Fact]
        public async Task ChoosingALanguageChangesTheTextOfTheLanguageBinder()
        {
            await using var app = await ServerFixture.StartSignedIn();
            // The binder is resolved once, before the language changes, so the test shows that it
            // follows the chosen culture rather than keeping text it already read.
            var binder = app.Resolve<IMvxLanguageBinder>();

            await Create<SelectLanguageViewModel>().SelectLanguageCommand.ExecuteAsync(new CultureInfo("en"));
            Assert.Equal("Language", binder.GetText("preferences_language"));
            await Create<SelectLanguageViewModel>().SelectLanguageCommand.ExecuteAsync(new CultureInfo("fr"));
            Assert.Equal("Langue", binder.GetText("preferences_language"));
        }

        [Fact]
        public async Task ClearingTheCacheRemovesTheDownloadedFilesAndReportsZero()
        {
            await using var app = await ServerFixture.StartSignedIn();
            var client = app.Resolve<ApiClient>();
            // Three bytes are stored and then downloaded through the cache, so the cache is
            // expected to hold exactly 3 bytes.
            await client.PutFile("sheet-1", [1, 2, 3]);
            var path = await app.Resolve<ILannoDorFileDownloadCache>().GetOrDownloadFile(client.FileUrl("sheet-1").AbsoluteUri);

            var vm = Create<CacheSettingsViewModel>();
            Assert.Equal(3, vm.CacheSize);
            await vm.ClearCacheCommand.ExecuteAsync();
            // The cleared cache must have deleted the downloaded file, and the reported size must
            // drop from 3 to 0.
            Assert.False(File.Exists(path));
            Assert.Equal(0, vm.CacheSize);
        }

        [Fact]
        public async Task OnTheFreePlanCustomFormsShowTheProAdScreen()
        {
            await using var app = await ServerFixture.StartSignedIn();
            await Create<PreferencesViewModel>().CustomFormsCommand.ExecuteAsync();

            // The exact list means the ad screen is the only thing presented, so custom forms are
            // not opened on this plan.
            Assert.Equal([typeof(CustomFormsProAdViewModel)], Presenter.ViewModels.Select(v => v.GetType()));
        }

        [Fact]
        public async Task ProjectSettingsKeepFieldsTheAppDoesntKnow()
        {
            await using var app = await ServerFixture.StartSignedIn();
            var client = app.Resolve<ApiClient>();
            var id = Guid.NewGuid();
            // The project is written as raw JSON with a region field that the Project entity does
            // not carry.
            await client.Put("projects", id.ToString(), new JObject { ["id"] = id, ["name"] = "Tower A", ["region"] = "eu" });

            var vm = Load<ProjectSettingsViewModel, Project>(new Project { Id = id, Name = "Tower A" });
            vm.Name = "Tower B";
            await vm.SaveCommand.ExecuteAsync();

            // Reading back as JObject keeps every field, so the check shows that saving the new
            // name left region as it was.
            var stored = await client.Get<JObject>("api/projects/" + id);
            Assert.Equal(("Tower B", "eu"), ((string)stored["name"], (string)stored["region"]));
        }

        [Fact]
        public async Task TimesShowInTheChosenZone()
        {
            await using var app = await ServerFixture.StartSignedIn();
            var tokyo = TimeZoneInfo.FindSystemTimeZoneById("Asia/Tokyo");
            await Create<SelectTimezoneViewModel>().SelectTimeZoneCommand.ExecuteAsync(tokyo);
            var sync = app.Resolve<GlobalSyncService>();
            // The sync sets LastSyncedAt, which the status popup formats.
            await sync.Sync(true, true);

            var vm = Create<SyncStatusPopupViewModel>();
            // The expected text converts the sync time into the chosen zone and formats it with
            // the "g" pattern in the view model's current culture.
            var shown = TimeZoneInfo.ConvertTime(sync.LastSyncedAt!.Value, tokyo).ToString("g", vm.CurrentLanguage);
            Assert.Equal(vm.TextSource.GetText("sync_status_synced", shown), vm.Status);
        }

        private static T Create<T>() where T : class => Mvx.IoCProvider.IoCConstruct<T>();
    }
}
