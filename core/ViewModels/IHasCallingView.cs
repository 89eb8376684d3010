namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// A popover view model that gets the view it was opened from.
    /// </summary>
    public interface IHasCallingView
    {
        object CallingView { set; }
    }
}
