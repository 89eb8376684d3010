namespace LannoDor.Views
{
    /// <summary>
    /// The popover is placed left of the element that opened it.
    /// </summary>
    public interface IRelativeLeftOf
    {
    }
}
