namespace LannoDor.Core.Interfaces
{
    /// <summary>
    /// A photo tile; read-only while the panel that shows it is.
    /// </summary>
    public interface IPhotoViewModel
    {
        bool IsReadOnly { get; set; }
    }
}
