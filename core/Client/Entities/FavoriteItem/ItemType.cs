namespace LannoDor.Client.Entities.FavoriteItem
{
    /// <summary>
    /// The kind of a favourite.
    /// </summary>
    public enum ItemType
    {
        Document,
        Folder
    }
}
