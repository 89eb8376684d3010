namespace LannoDor.Core.Interfaces
{
    /// <summary>
    /// An option of a dropdown; inactive options are not offered.
    /// </summary>
    public interface IDropdownItem
    {
        string Name { get; }

        bool IsActive { get; }

        bool IsSelected { get; set; }
    }
}
