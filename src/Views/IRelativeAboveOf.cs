namespace LannoDor.Views
{
    /// <summary>
    /// The popover is placed above the element that opened it.
    /// </summary>
    public interface IRelativeAboveOf
    {
    }
}
