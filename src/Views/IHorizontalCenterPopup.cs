namespace LannoDor.Views
{
    /// <summary>
    /// The popover is centred horizontally on the element that opened it.
    /// </summary>
    public interface IHorizontalCenterPopup
    {
    }
}
