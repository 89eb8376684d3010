using System.Net;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using LannoDor.Database;
using LannoDor.Server;
using LannoDor.Settings;
using Microsoft.AspNetCore.Builder;
using Microsoft.Maui.Networking;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Plugin.Messenger;

// Mvx.IoCProvider is process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LannoDor.Core.Tests
{
    /// <summary>
    /// The server stand-in started in-process on 127.0.0.1 (any free port), and the app's
    /// container joined as Setup and Core.App join it, over a temporary data folder. Only the WPF
    /// platform services are replaced: storage location, connectivity and, where a test registers
    /// it, the photo manager.
    /// </summary>
    public sealed class ServerFixture : IAsyncDisposable
    {
        public const string Email = "demo@lannodor.test";

        private readonly string _root = Path.Combine(Path.GetTempPath(), "lannodor-tests", Guid.NewGuid().ToString("N"));

        private ServerFixture()
        {
        }

        public WebApplication Server { get; private set; }

        public string DataPath => Path.Combine(_root, "client");

        public static async Task<ServerFixture> StartAsync()
        {
            var fixture = new ServerFixture();
            fixture.Server = await ServerHost.StartAsync("http://127.0.0.1:0", Path.Combine(fixture._root, "server"));
            fixture.StartApp();
            return fixture;
        }

        /// <summary>
        /// Started with the navigation Setup adds (TestNavigation), then the test's platform doubles
        /// registered, and the demo account signed in.
        /// </summary>
        public static async Task<ServerFixture> StartSignedIn(Action<IMvxIoCProvider> register = null)
        {
            var app = await StartAsync();
            TestNavigation.Register();
            register?.Invoke(Mvx.IoCProvider);
            await app.Resolve<IAccountService>().SignIn(Email, "demo");
            return app;
        }

        /// <summary>
        /// A new container over the same data folder, as when the app is started again.
        /// </summary>
        public void StartApp()
        {
            var ioc = new MvxIoCContainer();
            Mvx.IoCProvider = ioc;

            // What Setup registers on the WPF side.
            ioc.RegisterSingleton<IStorageLocationService>(new TestStorageLocationService(DataPath));
            ioc.RegisterType<IConnectivity>(() => new TestConnectivity());
            ioc.RegisterType<ISqliteConnectionFactoryBase>(() => new LannoDorSqliteConnectionFactory(DataPath));
            ioc.RegisterType(() => new HttpClientHandler
            {
                AllowAutoRedirect = false,
                UseCookies = true,
                CookieContainer = Mvx.IoCProvider.Resolve<CookieContainer>()
            });

            // What the MvvmCross setup's plugins register.
            ioc.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            new App().Initialize();
            ioc.Resolve<AppSettings>().ServiceBaseAddress = ServerHost.BaseAddress(Server).ToString();
        }

        public T Resolve<T>() where T : class => Mvx.IoCProvider.Resolve<T>();

        public async ValueTask DisposeAsync()
        {
            await Server.DisposeAsync();
            Mvx.IoCProvider = null;
            try
            {
                Directory.Delete(_root, true);
            }
            catch (IOException)
            {
            }
        }

        private class TestStorageLocationService : IStorageLocationService
        {
            private readonly string _path;

            public TestStorageLocationService(string path) => _path = path;

            public string GetPersistentDataPath() => _path;

            public string GetCacheDataPath() => Path.Combine(_path, "Cache");

            public string GetExternalDataPath() => _path;

            public ulong GetAvailableSpace(string path) => (ulong)new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path))!).AvailableFreeSpace;
        }

        /// <summary>
        /// The file dialog and the camera: they give what the test set.
        /// </summary>
        internal class TestPhotoManager : IPhotoManager
        {
            public TakeOrSelectPhotoResult[] Files { get; set; } = [];

            public TakeOrSelectPhotoResult Taken { get; set; }

            public Task<TakeOrSelectPhotoResult[]> TakePhoto() => Task.FromResult(new[] { Taken });

            public Task<TakeOrSelectPhotoResult[]> SelectPhotosFromGallery() => OpenFiles();

            public Task<byte[]> PhotoToBytes(string path) => File.ReadAllBytesAsync(path);

            public Task<TakeOrSelectPhotoResult[]> OpenFiles() => Task.FromResult(Files);
        }

        internal class TestConnectivity : IConnectivity
        {
            public IEnumerable<ConnectionProfile> ConnectionProfiles => [ConnectionProfile.Ethernet];

            public NetworkAccess NetworkAccess => NetworkAccess.Internet;

            public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
            {
                add { }
                remove { }
            }
        }
    }
}
