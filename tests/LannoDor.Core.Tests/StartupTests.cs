/*
 * Runs the real MvvmCross setup sequence through a MvxSetup subclass, twice over the same fixture
 * and data folder, and checks which screen the app start presents. Each run builds a new TestSetup
 * with its own recording presenter, so each list shows only that start. The first start, signed
 * out, must present Login. The second, after a sign-in, must present Home.
 */
using System.Net;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels;
using LannoDor.Database;
using LannoDor.Server;
using Microsoft.Maui.Networking;
using LannoDor.Settings;
using MvvmCross;
using MvvmCross.Core;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Plugin.ResxLocalization;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace LannoDor.Core.Tests
{
    public class StartupTests
    {
        [Fact]
        public async Task AppStartShowsSignInWhenSignedOutAndHomeOnceSignedIn()
        {
            await using var fixture = await ServerFixture.StartAsync();

            Assert.Equal([typeof(LoginViewModel)], await StartApp(fixture));
            // The offline text comes from the resx text provider registered in
            // InitializeFirstChance.
            Assert.Equal("You are offline", fixture.Resolve<IMvxLanguageBinder>().GetText("connectivity_offline"));

            Assert.True(await fixture.Resolve<IAccountService>().SignIn("demo@lannodor.test", "demo"));
            // A new setup over the same data folder must pick up the earlier sign-in and go
            // straight to Home.
            Assert.Equal([typeof(HomeViewModel)], await StartApp(fixture));
        }

        /// <summary>
        /// Runs the setup as the app does, then the app start; returns the view models presented.
        /// </summary>
        private static async Task<List<Type>> StartApp(ServerFixture fixture)
        {
            var setup = new TestSetup(fixture);
            // Initialize runs the setup hooks, then RunAppStartAsync performs the start navigation
            // that the presenter records.
            setup.Initialize();
            await setup.RunAppStartAsync();
            return setup.Presenter.ViewModels.Select(v => v.GetType()).ToList();
        }

        /// <summary>
        /// Registers what Setup.cs registers for these screens, with a recording presenter.
        /// </summary>
        private class TestSetup : MvxSetup
        {
            private readonly ServerFixture _fixture;

            public TestSetup(ServerFixture fixture) => _fixture = fixture;

            public TestNavigation.RecordingPresenter Presenter { get; } = new();

            protected override IMvxApplication CreateApp(IMvxIoCProvider iocProvider)
            {
                // The database factory is registered over the fixture's data path before App is
                // created, so both starts share one store.
                iocProvider.RegisterType<ISqliteConnectionFactoryBase>(() => new LannoDorSqliteConnectionFactory(_fixture.DataPath));
                return new App();
            }

            protected override void InitializeFirstChance(IMvxIoCProvider iocProvider)
            {
                // These are registered in the first-chance hook, ahead of the later setup steps.
                iocProvider.RegisterSingleton<IMvxViewPresenter>(Presenter);
                iocProvider.RegisterSingleton<IMvxTextProvider>(new MvxResxTextProvider(Strings.ResourceManager));
                iocProvider.RegisterType<IConnectivity>(() => new ServerFixture.TestConnectivity());
                iocProvider.RegisterType(() => new HttpClientHandler { CookieContainer = Mvx.IoCProvider.Resolve<CookieContainer>() });
            }

            /// <summary>
            /// The last-chance hook resolves AppSettings after App has initialized and points it at
            /// the fixture server's address.
            /// </summary>
            protected override void InitializeLastChance(IMvxIoCProvider iocProvider) =>
                iocProvider.Resolve<AppSettings>().ServiceBaseAddress = ServerHost.BaseAddress(_fixture.Server).ToString();
        }
    }
}
