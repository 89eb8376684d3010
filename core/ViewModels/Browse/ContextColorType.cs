namespace LannoDor.Core.ViewModels.Browse
{
    /// <summary>
    /// The colour of a context-menu entry: plain, destructive (delete) or favourite.
    /// </summary>
    public enum ContextColorType
    {
        Neutral,
        Destructive,
        Favorite
    }
}
