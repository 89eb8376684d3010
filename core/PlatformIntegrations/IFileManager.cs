using System;
using System.IO;
using System.Threading.Tasks;
using LannoDor.Core.Services.Entities;

namespace LannoDor.Core.PlatformIntegrations
{
    /// <summary>
    /// Files on the device: picking, saving, copying, deleting and opening them.
    /// </summary>
    public interface IFileManager
    {
        Task<SelectFileResult[]> SelectFiles(string filter = null, bool multiselect = true);

        bool FileExists(string path);

        void SaveFile(string path, byte[] data);

        Task CopyFile(string source, string destination);

        bool DeleteFile(string path);

        /// <summary>
        /// Lets the user choose a folder, then lets contentProvider write the file there.
        /// </summary>
        Task DownloadFileTo(string filename, Func<Stream, Task> contentProvider);

        IDisposable OpenWith(string path, object originatingView = null);
    }
}
