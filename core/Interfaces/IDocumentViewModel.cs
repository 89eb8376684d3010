namespace LannoDor.Core.Interfaces
{
    /// <summary>
    /// A document tile; read-only while the panel that shows it is.
    /// </summary>
    public interface IDocumentViewModel
    {
        bool IsReadOnly { get; set; }
    }
}
