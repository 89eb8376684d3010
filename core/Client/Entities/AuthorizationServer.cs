namespace LannoDor.Client.Entities
{
    /// <summary>
    /// An identity provider a user can sign in through (SSO over OIDC).
    /// </summary>
    public class AuthorizationServer
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Authority { get; set; }
        public string ClientId { get; set; }
        public string Scope { get; set; }
    }
}
