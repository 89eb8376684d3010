namespace LannoDor.Views
{
    /// <summary>
    /// The popover is placed below the element that opened it.
    /// </summary>
    public interface IRelativeBelowOf
    {
    }
}
