namespace LannoDor.Client.Entities.Annotations
{
    /// <summary>
    /// A project's layer of markups (service collection "annotation-layers").
    /// </summary>
    public class Layer
    {
        public Guid Id { get; set; }
        public Guid ProjectId { get; set; }
        public string Name { get; set; }
        public string OwnerId { get; set; }
        public string OwnerName { get; set; }
        public LayerPermission Permission { get; set; }
        /// <summary>
        /// The owner's default private layer, or the project's default public one.
        /// </summary>
        public bool IsDefault { get; set; }
        /// <summary>
        /// Account ids of the users a shared layer is shared with.
        /// </summary>
        public List<string> SharedWith { get; set; } = new();
    }
}
