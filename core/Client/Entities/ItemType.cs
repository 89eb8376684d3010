namespace LannoDor.Client.Entities
{
    /// <summary>
    /// The kind of a downloadable item.
    /// </summary>
    public enum ItemType
    {
        Document,
        Folder,
        Favorite,
        File
    }
}
