namespace LannoDor.Client.Entities.Annotations
{
    /// <summary>
    /// Who sees a layer: its owner only, everyone (read or write), or the users it is shared with.
    /// </summary>
    public enum LayerPermission
    {
        Private,
        PublicRead,
        PublicWrite,
        Shared
    }
}
