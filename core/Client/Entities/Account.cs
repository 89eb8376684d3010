/*
 * A user account as the service sends it, carried inside an AccountSession beside its bearer
 * token.
 */
namespace LannoDor.Client.Entities
{
    public class Account
    {
        public string Id { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Plan { get; set; }
    }
}
