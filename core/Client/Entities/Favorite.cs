namespace LannoDor.Client.Entities
{
    /// <summary>
    /// A folder or document of a project kept at hand by its owner (service collection "favorites").
    /// </summary>
    public class Favorite
    {
        public Guid Id { get; set; }
        public Guid ProjectId { get; set; }
        public string OwnerId { get; set; }
        public string OwnerName { get; set; }
        public string Name { get; set; }
        public FavoriteItem.ItemType ItemType { get; set; }
        /// <summary>
        /// The folder's or the document's id.
        /// </summary>
        public Guid ItemId { get; set; }
        public FavoritePermission Permission { get; set; }
        /// <summary>
        /// Account ids of the users a Shared favourite is shared with.
        /// </summary>
        public List<string> SharedWith { get; set; } = [];
    }
}
