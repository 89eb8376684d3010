/*
 * Declares the device-facing contract the core code calls without knowing the platform: device and
 * store facts, tile settings for page rendering, per-account database backup and restore, and
 * mail, save, print, file-picking and clipboard actions. Several actions come in overloads that
 * differ only in how the content is passed.
 */
using System;
using System.Threading.Tasks;
using LannoDor.Core.Services.Entities;

namespace LannoDor.Core.Services
{
    /// <summary>
    /// The device and the platform features the app uses on it.
    /// </summary>
    public interface IDeviceInfo
    {
        double TileSize { get; }

        float AnnotationHandleScale { get; }

        string Platform { get; }

        string ApplicationName { get; }

        string AppVersion { get; }

        string OSVersion { get; }

        FTSVersion FTSVersion { get; }

        FormFactor FormFactor { get; }

        Store Store { get; }

        string GetTileScale();

        /// <summary>
        /// Backup and restore are keyed by the same account id, so a restore finds only what was
        /// backed up for that id.
        /// </summary>
        void BackupDB(Guid userId);

        void RestoreDB(Guid userId);

        void OpenUrl(string url);

        /// <summary>
        /// Keeps the device awake until the result is disposed.
        /// </summary>
        IDisposable PreventIdling();

        /// <summary>
        /// Opens a new e-mail for the user to send; false when none could be opened.
        /// </summary>
        Task<bool> ComposeMail(string[] recipients, string subject, string body = "", bool isHtml = false,
                               byte[] attachmentData = null, string attachmentPath = "", string attachmentMimeType = "",
                               string fileName = "", FileType fileType = FileType.Png);

        /// <summary>
        /// Same save as the two overloads below, taking the content as a path on this machine; only
        /// this one returns nothing to await.
        /// </summary>
        void SaveFileAs(string file, string fileName, FileType fileType, object originatingView = null);

        Task SaveFileAs(byte[] data, string fileName, FileType fileType, object originatingView = null);

        Task SaveFileAs(Uri uri, string fileName, FileType fileType, object originatingView = null);

        bool IsPrintPDFSupported();

        void LaunchPrintFile(string file);

        /// <summary>
        /// OpenLastFullsheetPrint takes the same document id and MIME type as this.
        /// </summary>
        void LaunchPrintFullSheet(Guid documentId, string url, string mimeType);

        void OpenLastFullsheetPrint(Guid documentId, string mimeType);

        Task<bool> IsMailClientConfigured(bool withAttachmentSupport);

        byte[] ImagePathToByteArray(string imagePath);

        byte[] FilePathToByteArray(string filePath);

        object GetDataContextFromFrameworkElement(object sender);

        /// <summary>
        /// Each result carries the whole file's bytes, so picking several large files holds them
        /// all in memory at once.
        /// </summary>
        Task<OpenFileResult[]> OpenFile(string filter = null, bool showMultipleFiles = false);

        void LaunchPrintImage(string file);

        void CopyToClipboard(string text);

        void CloseApplication();
    }
}
