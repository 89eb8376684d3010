/*
 * Signs the user in through an OpenID Connect authorization server and returns the identity token.
 * SignIn builds OidcClient options from the server's authority, client id and scope. It lets the
 * subclass complete them through PrepareOidcClientOptions, then runs the browser login.
 */
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using LannoDor.Client.Entities;
using LannoDor.Core.PlatformIntegrations;

namespace LannoDor.Services
{
    /// <summary>
    /// Sign-in through an authorization server with IdentityModel.OidcClient; the platform gives
    /// the browser, the response mode and the redirect address.
    /// </summary>
    public abstract class BaseOidcPlatformService : IOidcPlatformService
    {
        public async Task<string> SignIn(AuthorizationServer authorizationServer)
        {
            var options = new OidcClientOptions
            {
                Authority = authorizationServer.Authority,
                ClientId = authorizationServer.ClientId,
                Scope = authorizationServer.Scope
            };
            // Subclasses fill in what the base options lack here, before the client is created.
            PrepareOidcClientOptions(options, authorizationServer);

            var result = await new OidcClient(options).LoginAsync(new LoginRequest());
            // A user who closes the browser gets null instead of an exception.
            if (result.Error == nameof(BrowserResultType.UserCancel))
            {
                return null;
            }

            // Any other error throws with the library's error text as message.
            return result.IsError ? throw new InvalidOperationException(result.Error) : result.IdentityToken;
        }

        protected abstract void PrepareOidcClientOptions(OidcClientOptions options, AuthorizationServer authorizationServer);
    }
}
