namespace LannoDor.Views
{
    /// <summary>
    /// The popover's bottom edge is aligned with the opening element's bottom edge.
    /// </summary>
    public interface IRelativeAlignWithBottomOf
    {
    }
}
