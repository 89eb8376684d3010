namespace LannoDor.Views
{
    /// <summary>
    /// The popover is placed right of the element that opened it.
    /// </summary>
    public interface IRelativeRightOf
    {
    }
}
