namespace LannoDor.Client.Entities
{
    /// <summary>
    /// Who sees a favourite besides its owner: nobody, everyone on the project, or the chosen users.
    /// </summary>
    public enum FavoritePermission
    {
        Private,
        Public,
        Shared
    }
}
