using LannoDor.Client.Entities;

namespace LannoDor.Database.Entities
{
    /// <summary>
    /// The documents an account opened in the viewer, the latest first.
    /// </summary>
    public class RecentlyViewedDocuments
    {
        public List<Document> Documents { get; set; } = new();
    }
}
