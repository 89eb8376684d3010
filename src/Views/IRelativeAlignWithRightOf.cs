namespace LannoDor.Views
{
    /// <summary>
    /// The popover's right edge is aligned with the opening element's right edge.
    /// </summary>
    public interface IRelativeAlignWithRightOf
    {
    }
}
