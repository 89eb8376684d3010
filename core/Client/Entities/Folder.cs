namespace LannoDor.Client.Entities
{
    public class Folder
    {
        public Guid Id { get; set; }
        public Guid ProjectId { get; set; }
        /// <summary>
        /// Null for a folder at the project's top level.
        /// </summary>
        public Guid? ParentId { get; set; }
        public string Name { get; set; }
    }
}
