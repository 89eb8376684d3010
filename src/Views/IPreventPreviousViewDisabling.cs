namespace LannoDor.Views
{
    /// <summary>
    /// The view below stays enabled and focusable while this view is shown.
    /// </summary>
    public interface IPreventPreviousViewDisabling
    {
    }
}
