namespace LannoDor.Views
{
    /// <summary>
    /// A popover shown in this view's context is placed over the view's popup container.
    /// </summary>
    public interface IUsePopupContainerForPlacement
    {
    }
}
