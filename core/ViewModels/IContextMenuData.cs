namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// A context-menu view model that gets the data of the element it was opened on.
    /// </summary>
    public interface IContextMenuData<T>
    {
        T Value { get; set; }
    }
}
