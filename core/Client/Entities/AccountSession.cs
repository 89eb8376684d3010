namespace LannoDor.Client.Entities
{
    /// <summary>
    /// The service's answer to a sign-in, kept in the local store while signed in.
    /// </summary>
    public class AccountSession
    {
        public string Token { get; set; }
        public Account Account { get; set; }
    }
}
