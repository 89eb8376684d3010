namespace LannoDor.Views
{
    /// <summary>
    /// A popover placed below its origin shrinks to stay inside the container, and regrows when there is room.
    /// </summary>
    public interface IAutoAjustHeight
    {
    }
}
