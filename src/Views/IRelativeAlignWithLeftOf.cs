namespace LannoDor.Views
{
    /// <summary>
    /// The popover's left edge is aligned with the opening element's left edge.
    /// </summary>
    public interface IRelativeAlignWithLeftOf
    {
    }
}
