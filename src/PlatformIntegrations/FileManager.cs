/*
 * Desktop file operations for Windows. It offers picking files with a Win32 dialog, writing,
 * copying and deleting files, and saving downloaded content into a folder the user picks. It also
 * hands a path to explorer so the shell opens it. Dialog-based methods block the calling thread
 * and return already-completed tasks. Only CopyFile does its work on a pool thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using LannoDor.Core.Helpers;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using LannoDor.Core.Services.Entities;

namespace LannoDor.PlatformIntegrations;

public class FileManager : IFileManager
{
    private readonly IDeviceInfo _deviceInfo;

    public FileManager(IDeviceInfo deviceInfo)
    {
        _deviceInfo = deviceInfo;
    }

    /// <summary>
    /// A cancelled or closed dialog yields an empty array. Otherwise each chosen path is read
    /// through FileInfo for its name, extension and length, so a file removed in between throws.
    /// </summary>
    public Task<SelectFileResult[]> SelectFiles(string filter = null, bool multiselect = true)
    {
        var openFileDialog = new Microsoft.Win32.OpenFileDialog() { Filter = filter, Multiselect = multiselect };

        return openFileDialog.ShowDialog() != true
            ? Task.FromResult(Array.Empty<SelectFileResult>())
            : Task.FromResult(openFileDialog.FileNames.Select(f =>
            {
                var info = new FileInfo(f);
                return new SelectFileResult
                {
                    Filename = info.Name, FullPath = info.FullName, Extension = info.Extension,
                    Size = info.Length
                };
            }).ToArray());
    }

    public bool FileExists(string path) => File.Exists(path);

    public void SaveFile(string path, byte[] data)
    {
        if (File.Exists(path)) File.Delete(path);
        File.WriteAllBytes(path, data);
    }

    /// <summary>
    /// Task.Run moves the copy off the caller's thread, and an existing destination is replaced.
    /// </summary>
    public Task CopyFile(string source, string destination)
        => Task.Run(() => File.Copy(source, destination,
            overwrite: true));

    /// <summary>
    /// A missing file reports false instead of throwing.
    /// </summary>
    public bool DeleteFile(string path)
    {
        if (!File.Exists(path)) return false;

        File.Delete(path);
        return true;
    }

    /// <summary>
    /// Always asks the device info for multiple files. PhotoManager maps these results into photo
    /// results.
    /// </summary>
    protected Task<OpenFileResult[]> OpenFiles(string filter = null)
    {
        return _deviceInfo.OpenFile(filter, showMultipleFiles: true);
    }

    /// <summary>
    /// Nothing is written when the folder dialog is cancelled. GetUniqueFilename picks the target
    /// name, and FileMode.CreateNew throws if that name exists anyway. The stream stays open until
    /// contentProvider's task completes, then it is disposed.
    /// </summary>
    public async Task DownloadFileTo(string filename, Func<Stream, Task> contentProvider)
    {
        var selectedFolder = SelectFolder();
        if (selectedFolder is null) return;

        var fileLocation = FileHelper.GetUniqueFilename(Path.Combine(selectedFolder, filename));
        using var stream =
            new FileStream(fileLocation, FileMode.CreateNew, FileAccess.Write);
        await contentProvider(stream);
    }

    /// <summary>
    /// Starts the dialog at Downloads under the user profile, or at the Desktop when that folder
    /// does not exist. It returns null unless the user confirms with OK.
    /// </summary>
    private string SelectFolder()
    {
        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
            "Downloads");
        if (!Directory.Exists(folder))
            folder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

        var openFolderDialog = new FolderBrowserDialog { SelectedPath = folder };
        return openFolderDialog.ShowDialog() != DialogResult.OK ? null : openFolderDialog.SelectedPath;
    }

    public IDisposable OpenWith(string path, object originatingView = null)
    {
        // Turns forward slashes into backslashes before the path is quoted for explorer, so paths
        // with spaces stay one argument.
        path = path.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

        var process = new System.Diagnostics.Process
        {
            StartInfo =
            { FileName = "explorer", Arguments = $"\"{path}\"" }
        };

        process.Start();

        // The started Process is the returned IDisposable. Disposing it releases the process
        // handle and does not close whatever explorer opened.
        return process;
    }
}
