/*
 * A project, with its name and the id of the account it belongs to.
 */
namespace LannoDor.Client.Entities
{
    public class Project
    {
        public Guid Id { get; set; }
        public string AccountId { get; set; }
        public string Name { get; set; }
    }
}
