using System.Threading.Tasks;

namespace LannoDor.Core.PlatformIntegrations
{
    /// <summary>
    /// Sizes of files and folders, and the text of assets shipped with the app.
    /// </summary>
    public interface IFileSystemServices
    {
        long GetDirectorySize(string cachePath);

        long GetFileSize(string filePath);

        Task<string> ReadAllTextFromAsset(string fileName);
    }
}
