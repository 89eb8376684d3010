/*
 * Keeps the signed-in account and its session token, and remembers the e-mail addresses used to
 * sign in. The constructor restores the stored session, so the client carries the token from the
 * start. Both kinds of sign-in go through StartSession, which stores the session and the e-mail
 * list before setting the token. Sign-out wipes the local store but keeps the e-mail list. Profile
 * and password changes fetch the whole account document and PUT it back.
 */
using System.Net;
using LannoDor.Client;
using LannoDor.Client.Api.Http;
using LannoDor.Client.Entities;
using LannoDor.Database.Repositories;
using Newtonsoft.Json.Linq;

namespace LannoDor.Core.Services
{
    public class AccountService : IAccountService
    {
        /// <summary>
        /// This is the key of the stored session in the local repository.
        /// </summary>
        private const string CurrentSessionId = "current";
        /// <summary>
        /// This is the key of the stored list of e-mail addresses.
        /// </summary>
        private const string SavedEmailsId = "saved-emails";

        private readonly ApiClient _client;
        private readonly EntityRepository _repository;

        public AccountService(ApiClient client, EntityRepository repository)
        {
            _client = client;
            _repository = repository;

            // With no stored session, the token and Account stay null, so the service starts
            // signed out.
            var session = repository.Get<AccountSession>(CurrentSessionId);
            _client.Token = session?.Token;
            Account = session?.Account;
        }

        public Account Account { get; private set; }

        /// <summary>
        /// Read from the store on each access. Nothing stored gives an empty list, not null.
        /// </summary>
        public IReadOnlyList<string> SavedEmails => _repository.Get<List<string>>(SavedEmailsId) ?? new List<string>();

        public Task<bool> SignIn(string email, string password) => StartSession(new { email, password });

        public Task<bool> SignInWithIdentityToken(AuthorizationServer authorizationServer, string identityToken) =>
            StartSession(new { authorizationServerId = authorizationServer.Id, identityToken });

        /// <summary>
        /// Shared by password and identity-token sign-in, so both store the session the same way.
        /// </summary>
        private async Task<bool> StartSession(object credentials)
        {
            AccountSession session;
            try
            {
                session = await _client.Post<AccountSession>("api/session", credentials);
            }
            catch (HttpRequestException e) when (e.StatusCode == HttpStatusCode.Unauthorized)
            {
                // Only a 401 counts as wrong credentials and returns false. Any other failure
                // propagates, and nothing is stored.
                return false;
            }

            _repository.Save(CurrentSessionId, session);
            // Puts the new e-mail first and drops duplicates, ignoring case. Distinct keeps the
            // first occurrence, so stored ["b@x", "A@x"] and a sign-in as "a@x" give ["a@x",
            // "b@x"].
            _repository.Save(SavedEmailsId, SavedEmails.Prepend(session.Account.Email).Distinct(StringComparer.OrdinalIgnoreCase).ToList());
            _client.Token = session.Token;
            Account = session.Account;
            return true;
        }

        public async Task SignOut()
        {
            // With no token there is no server session to end, so no request is made.
            if (_client.Token != null)
            {
                try
                {
                    await _client.Delete("api/session");
                }
                catch (Exception e)
                {
                    // Signed out locally all the same; the server's token is left to expire.
                    e.LogException("Sign-out could not end the session on the server");
                }
            }

            _client.Token = null;
            Account = null;
            // Copied before Clear empties the store, then saved again, so the e-mail list is the
            // only thing that survives sign-out.
            var savedEmails = SavedEmails.ToList();
            _repository.Clear();
            _repository.Save(SavedEmailsId, savedEmails);
        }

        public Task RequestPasswordReset(string email) => _client.Post<object>("api/password-reset", new { email });

        public Task<List<AuthorizationServer>> GetAuthorizationServers() => _client.Get<List<AuthorizationServer>>("api/authorization-servers");

        public async Task<bool> HasPaidPlanAsync()
        {
            var plan = await _client.Get<Dictionary<string, string>>("api/plan");
            // A missing "plan" entry counts as unpaid. Any name other than "free" counts as paid.
            return plan.TryGetValue("plan", out var name) && name != "free";
        }

        public async Task<bool> ChangePassword(string currentPassword, string newPassword)
        {
            // The service checks the current password as a sign-in does; the session it opens is ended.
            AccountSession check;
            try
            {
                // Needs a signed-in Account. A 401 here means the current password is wrong, and
                // nothing is changed.
                check = await _client.Post<AccountSession>("api/session", new { email = Account.Email, password = currentPassword });
            }
            catch (HttpRequestException e) when (e.StatusCode == HttpStatusCode.Unauthorized)
            {
                return false;
            }

            await _client.EndSession(check.Token);

            // The new password is only set after the check succeeded and its extra session was
            // ended.
            var account = await GetAccountDocument();
            account["password"] = newPassword;
            await _client.Put("accounts", Account.Id, account);
            return true;
        }

        public async Task UpdateProfile(string firstName, string lastName)
        {
            var account = await GetAccountDocument();
            account["firstName"] = firstName;
            account["lastName"] = lastName;
            // Account is taken from the PUT response, and the stored session is rewritten so that
            // a restart restores the new names.
            Account = (await _client.Put("accounts", Account.Id, account)).ToObject<Account>();
            _repository.Save(CurrentSessionId, new AccountSession { Token = _client.Token, Account = Account });
        }

        /// <summary>
        /// The account as the service keeps it, so that a PUT keeps the fields this app doesn't know.
        /// </summary>
        private Task<JObject> GetAccountDocument() => _client.Get<JObject>("api/accounts/" + Uri.EscapeDataString(Account.Id));
    }
}
