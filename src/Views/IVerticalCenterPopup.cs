namespace LannoDor.Views
{
    /// <summary>
    /// The popover is centred vertically on the element that opened it.
    /// </summary>
    public interface IVerticalCenterPopup
    {
    }
}
