using LannoDor.Client.Entities;

namespace LannoDor.Core.Services
{
    public interface IAccountService
    {
        /// <summary>
        /// The signed-in account, or null when signed out. A stored session is restored at start.
        /// </summary>
        Account Account { get; }

        /// <summary>
        /// False when the service refuses the e-mail or password; other failures throw.
        /// </summary>
        Task<bool> SignIn(string email, string password);

        /// <summary>
        /// Ends the session and deletes what was stored locally for it.
        /// </summary>
        Task SignOut();

        Task RequestPasswordReset(string email);

        Task<List<AuthorizationServer>> GetAuthorizationServers();

        /// <summary>
        /// Signs in with the identity token an authorization server gave; false when the service
        /// refuses it.
        /// </summary>
        Task<bool> SignInWithIdentityToken(AuthorizationServer authorizationServer, string identityToken);

        /// <summary>
        /// The e-mails that signed in on this computer, the latest first; kept after sign-out.
        /// </summary>
        IReadOnlyList<string> SavedEmails { get; }

        /// <summary>
        /// Asks the service for the account's plan: true unless it is the free plan.
        /// </summary>
        Task<bool> HasPaidPlanAsync();

        /// <summary>
        /// False when the current password is wrong; then nothing changes.
        /// </summary>
        Task<bool> ChangePassword(string currentPassword, string newPassword);

        /// <summary>
        /// Saves the signed-in account's name on the service and here.
        /// </summary>
        Task UpdateProfile(string firstName, string lastName);
    }
}
