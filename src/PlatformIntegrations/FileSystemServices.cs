/*
 * Reads file and directory sizes and text assets from the local file system. Blank or missing
 * paths give a size of 0 instead of throwing.
 */
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Threading.Tasks;
using LannoDor.Core.PlatformIntegrations;

namespace LannoDor.PlatformIntegrations;

public class FileSystemServices : IFileSystemServices
{
    /// <summary>
    /// Sums every file in the tree, subfolders included. For example, files of 100 and 250 bytes in
    /// a subfolder give 350.
    /// </summary>
    public long GetDirectorySize(string cachePath)
    {
        if (string.IsNullOrWhiteSpace(cachePath)) return 0;

        var statistics = new DirectoryInfo(cachePath);
        return statistics.Exists
            ? statistics
                .GetFiles("*", SearchOption.AllDirectories)
                .Sum(file => file.Length)
            : 0;
    }

    public long GetFileSize(string filePath)
    {
        if (string.IsNullOrWhiteSpace(filePath)) return 0;

        var statistics = new FileInfo(filePath);
        return statistics.Exists ? statistics.Length : 0;
    }

    /// <summary>
    /// The name is resolved against the application base directory. The read is synchronous and its
    /// result is wrapped in a completed task, so a missing asset throws.
    /// </summary>
    public Task<string> ReadAllTextFromAsset(string fileName) =>
        Task.FromResult(File.ReadAllText(Path.Combine(
            System.AppDomain.CurrentDomain.BaseDirectory,
            fileName)));
}
