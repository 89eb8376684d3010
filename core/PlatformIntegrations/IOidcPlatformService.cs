using System.Threading.Tasks;
using LannoDor.Client.Entities;

namespace LannoDor.Core.PlatformIntegrations
{
    /// <summary>
    /// Sign-in through OpenID Connect.
    /// </summary>
    public interface IOidcPlatformService
    {
        /// <summary>
        /// Signs in at the authorization server's identity provider: its identity token, or null
        /// when the user cancelled. A failure throws.
        /// </summary>
        Task<string> SignIn(AuthorizationServer authorizationServer);
    }
}
