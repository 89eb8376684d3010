/*
 * Configures the OIDC client for WPF: an embedded browser built through the IoC container,
 * form-post responses, and one loopback URI for both login and logout redirects.
 */
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using MvvmCross;
using LannoDor.Client.Entities;
using LannoDor.Controls;
using LannoDor.Services;

namespace LannoDor.PlatformIntegrations;

internal class OidcPlatformService : BaseOidcPlatformService
{
    protected override void PrepareOidcClientOptions(OidcClientOptions options, AuthorizationServer authorizationServer)
    {
        options.Browser = Mvx.IoCProvider.IoCConstruct<WpfEmbeddedBrowser>();
        options.ResponseMode = OidcClientOptions.AuthorizeResponseMode.FormPost;
        options.RedirectUri = options.PostLogoutRedirectUri = "http://127.0.0.1/" +
                                                              AppInfo.App.AppName.ToLower().Replace(' ', '-');
    }
}
