namespace LannoDor.Views
{
    /// <summary>
    /// The popover's top edge is aligned with the opening element's top edge.
    /// </summary>
    public interface IRelativeAlignWithTopOf
    {
    }
}
