namespace LannoDor.Core.Services.Entities
{
    /// <summary>
    /// Kind of a file to save or attach; the lower-cased name is its extension.
    /// </summary>
    public enum FileType
    {
        Png,
        Pdf,
        Csv,
        Jpg
    }
}
