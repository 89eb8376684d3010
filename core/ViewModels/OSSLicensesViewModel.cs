/*
 * Lists the open-source libraries as fixed pairs of library name and licence identifier for the
 * view to bind to. It also offers a command that closes the screen.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using LannoDor.Core.Models;

namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// The open-source libraries the app ships with, and their licences.
    /// </summary>
    public class OSSLicensesViewModel : BaseViewModel
    {
        public OSSLicensesViewModel(IMvxNavigationService navigationService)
        {
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public IReadOnlyList<OpenSourceLicense> Licenses { get; } =
        [
            new("IdentityModel.OidcClient", "Apache-2.0"),
            new("Microsoft.DotNet.PlatformAbstractions", "MIT"),
            new("Microsoft.Extensions.Logging", "MIT"),
            new("Microsoft.Maui.Essentials", "MIT"),
            new("Microsoft.Web.WebView2", "BSD-3-Clause"),
            new("Newtonsoft.Json", "MIT"),
            new("Sentry", "MIT"),
            new("sqlite-net-pcl", "MIT"),
            new("SQLitePCLRaw.core", "Apache-2.0"),
            new("System.Reactive", "MIT")
        ];

        public MvxAsyncCommand CloseCommand { get; }
    }
}
