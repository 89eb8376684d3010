/*
 * Supplies the Windows desktop implementation of device services: app identity and version,
 * per-user database backup copies, mail composition, save and open dialogs, printing, clipboard
 * and shutdown. Mail goes through Outlook automation when Outlook can be created, and otherwise
 * through a mailto shell launch. The packaged-app check and the Outlook check are each cached in a
 * nullable field after their first evaluation. Printing downloads the document into a print_cache
 * folder under the persistent data path. PDFs are then handed to the Acrobat executable found in
 * the registry at construction, while TIFF pages are rendered through a PrintDocument whose page
 * handler reads fields set just before printing. The save methods ask the user for a target path
 * first and write nothing when the dialog is cancelled.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DesktopBridge;
using Microsoft.DotNet.PlatformAbstractions;
using Microsoft.Win32;
using NetOffice.OutlookApi;
using LannoDor.Client;
using LannoDor.Client.Entities;
using LannoDor.Core.Extensions;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using LannoDor.Core.Services.Entities;
using LannoDor.Database.Entities;
using LannoDor.Extensions;
using LannoDor.Logging;
using LannoDor.Settings;
using Application = NetOffice.OutlookApi.Application;
using StringExtensions = LannoDor.Core.Extensions.StringExtensions;

namespace LannoDor.Services
{
    /// <summary>
    /// Implements IDeviceInfo for the WPF build. The TIFF print fields are shared between
    /// LaunchPrintTiff and PrintPageHandler for the duration of one print job.
    /// </summary>
    public class DeviceInfo : IDeviceInfo
    {
        //Used to compare against the application name that may have an environment suffix
        public const string WPFApplicationName = "LannoDor Windows";

        private readonly IStorageLocationService _storageLocation;
        /// <summary>
        /// Acrobat executable path read from the registry in the constructor; null or empty means
        /// PDF printing is unsupported.
        /// </summary>
        private string _adobePath;
        /// <summary>
        /// Process-wide cache for IsRunningAsUwp; null until the first check.
        /// </summary>
        private static bool? _isRunningAsUwp;
        /// <summary>
        /// Multi-page bitmap being printed; LaunchPrintTiff sets it and PrintPageHandler reads it
        /// frame by frame while pd.Print runs.
        /// </summary>
        private Bitmap _tiffToPrint;
        /// <summary>
        /// Zero-based index of the next TIFF frame to draw; PrintPageHandler advances it.
        /// </summary>
        private int _currentpage;
        /// <summary>
        /// Frame count of the TIFF; pages stop being requested once _currentpage reaches it.
        /// </summary>
        private int _pagesToPrint;
        /// <summary>
        /// Cached result of IsOutlookInstalled for this instance; null until the first check.
        /// </summary>
        private bool? _isOutlookInstalled;
        /// <summary>
        /// Resolved from the MvvmCross container when the type is first initialized, so the logger
        /// factory must be registered before DeviceInfo is first touched.
        /// </summary>
        static readonly ILogger _logger = MvvmCross.Mvx.IoCProvider.Resolve<ILoggerFactory>().GetLogger(nameof(DeviceInfo));

        public double TileSize => 1024;
        public float AnnotationHandleScale => 1;
        public string Platform => "WPF";

        /// <summary>
        /// Reads the environment from AppSettings on every access, so the name follows the current
        /// settings rather than a value fixed at construction.
        /// </summary>
        public string ApplicationName
        {
            get
            {
                // Only the DotNet environment uses the bare name. For example, a Test environment
                // gives "LannoDor Windows Test".
                var appEnv = MvvmCross.Mvx.IoCProvider.Resolve<AppSettings>().Environment;
                //LannoDor Windows is our default, and the name we use to identify all copies of the app. Hence it does not need the environment suffix
                if (appEnv == AppEnvironment.DotNet)
                    return WPFApplicationName;

                // Any environment other than DotNet appends its enum name after a single space.
                return $"{WPFApplicationName} {appEnv.ToString()}";
            }
        }

        /// <summary>
        /// Version of the assembly that contains this class, formatted by Version.ToString().
        /// </summary>
        public string AppVersion => Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public string GetTileScale()
        {
            return "400";
        }

        /// <summary>
        /// Copies user_{userId}.dat to user_{userId}.bak in the persistent data folder, overwriting
        /// any earlier backup; File.Copy throws if the .dat file is missing.
        /// </summary>
        public void BackupDB(Guid userId)
        {
            var persistentDataPath = _storageLocation.GetPersistentDataPath();
            var path = Path.Combine(persistentDataPath, $"user_{userId}.dat");
            var newPath = Path.Combine(persistentDataPath, $"user_{userId}.bak");
            File.Copy(path, newPath, true);
        }

        /// <summary>
        /// Reverses BackupDB by copying the .bak file over the .dat file; it throws if no backup
        /// exists.
        /// </summary>
        public void RestoreDB(Guid userId)
        {
            var persistentDataPath = _storageLocation.GetPersistentDataPath();
            var path = Path.Combine(persistentDataPath, $"user_{userId}.dat");
            var oldPath = Path.Combine(persistentDataPath, $"user_{userId}.bak");
            File.Copy(oldPath, path, true);
        }

        public string OSVersion => Microsoft.DotNet.PlatformAbstractions.RuntimeEnvironment.OperatingSystemVersion;

        public FTSVersion FTSVersion { get; } = FTSVersion.Topics;

        public FormFactor FormFactor { get; } = FormFactor.Desktop;

        /// <summary>
        /// Evaluated when the instance is constructed, so creating a DeviceInfo also runs and
        /// caches the UWP check.
        /// </summary>
        public Store Store { get; } = IsRunningAsUwp() ? Store.Microsoft : Store.None;

        /// <summary>
        /// Launches the URL through the shell so the system's default handler opens it; failures
        /// are logged and not rethrown.
        /// </summary>
        public void OpenUrl(string url)
        {
            try
            {
                var processStartInfo = new ProcessStartInfo(url) { UseShellExecute = true };
                new Process { StartInfo = processStartInfo }.Start();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Returns a no-op disposable; disposing it has no effect.
        /// </summary>
        public IDisposable PreventIdling()
        {
            return Disposable.Empty;
        }

        public DeviceInfo(IStorageLocationService storageLocation)
        {
            _storageLocation = storageLocation;

            // Reads the default value of the Acrobat Exe key, first in the current user's classes
            // and then in HKEY_CLASSES_ROOT. Registry.GetValue gives null for a missing key, which
            // the null-conditional keeps as a null path.
            _adobePath = Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Classes\Software\Adobe\Acrobat\Exe", string.Empty, string.Empty)?.ToString();
            if (string.IsNullOrEmpty(_adobePath))
                _adobePath = Registry.GetValue(@"HKEY_CLASSES_ROOT\Software\Adobe\Acrobat\Exe", string.Empty, string.Empty)?.ToString();
        }

        public static bool IsRunningAsUwp()
        {
            //Done to ensure only one requests is ever made as the error is frequent
            if (_isRunningAsUwp != null)
            {
                return _isRunningAsUwp.Value;
            }

            // Stored as false before the check runs, so any call made while InnerIsRunningAsUwp is
            // still running gets false instead of starting a second check.
            _isRunningAsUwp = false;
            _isRunningAsUwp = InnerIsRunningAsUwp();
            return _isRunningAsUwp.Value;
        }

        /// <summary>
        /// Asks the DesktopBridge helper whether the app runs as a packaged app; any exception is
        /// logged and treated as not packaged.
        /// </summary>
        static bool InnerIsRunningAsUwp()
        {
            try
            {
                var helpers = new DesktopBridge.Helpers();
                bool result = helpers.IsRunningAsUwp();
                _logger.Debug($"Running as Uwp: {result}");
                return result;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error while trying to check if app is Running as Uwp.  Assuming it's not.");
                return false;
            }
        }

        /// <summary>
        /// Runs the whole mail flow on a thread-pool task. It returns true when a draft was
        /// displayed or the mailto link was launched, and false on any failure; exceptions are
        /// logged, not thrown.
        /// </summary>
        public Task<bool> ComposeMail(string[] recipients, string subject, string body = "", bool isHtml = false,
                            byte[] attachmentData = null, string attachmentPath = "", string attachmentMimeType = "",
                            string fileName = "", FileType fileType = FileType.Png)
        {
            return Task.Run(async () =>
            {
                try
                {
                    // outlook needed for attachments
                    if (await IsOutlookInstalled())
                    {
                        // Reuses a running Outlook instance if there is one; otherwise a new
                        // automation instance is created and the Outlook executable is started.
                        var outlook = Application.GetActiveInstance(false);
                        //Outlook is not properly launched if useShellExecute option is true
                        if (outlook == null)
                        {
                            outlook = new Application();
                            Process.Start("OUTLOOK.EXE");
                        }

                        // The item is cast with as, so anything other than a MailItem makes the
                        // method return false.
                        var eMail = outlook.CreateItem(NetOffice.OutlookApi.Enums.OlItemType.olMailItem) as MailItem;
                        if (eMail == null)
                            return false;

                        eMail.Subject = subject;
                        if (recipients != null)
                            eMail.To = string.Join(";", recipients);
                        // In the Outlook path the body format is always HTML, so the body text is
                        // wrapped in a body element further down.
                        eMail.BodyFormat = NetOffice.OutlookApi.Enums.OlBodyFormat.olFormatHTML;
                        // Raw bytes are written to a temp file only when no attachment path was
                        // given; an explicit path takes precedence over the bytes.
                        if (attachmentData != null && string.IsNullOrWhiteSpace(attachmentPath))
                        {
                            if (string.IsNullOrEmpty(fileName))
                            {
                                // With no file name, FileType.Png gives file.png and every other
                                // type gives file.csv.
                                string extension = fileType == FileType.Png ? "png" : "csv";
                                fileName = "file." + extension;
                            }
                            attachmentPath = Path.Combine(Path.GetTempPath(), fileName);
                            File.WriteAllBytes(attachmentPath, attachmentData);
                        }
                        bool bodyWithAttachment = false;
                        // Checked by existence, so a path that does not exist produces a mail with
                        // no attachment and with the plain body.
                        if (File.Exists(attachmentPath))
                        {
                            // Attached by value at position 1.
                            Attachment oAttach = eMail.Attachments.Add(attachmentPath, NetOffice.OutlookApi.Enums.OlAttachmentType.olByValue, 1);
                            // PNG attachments are also shown inline: the attachment gets a content
                            // id and the HTML body becomes an img tag pointing at cid plus that
                            // id, replacing the caller's body text.
                            if (oAttach != null && fileType == FileType.Png)
                            {
                                // The id is the current millisecond, a number from 0 to 999.
                                string contentId = DateTime.Now.Millisecond.ToString();
                                oAttach.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x3712001E", contentId);
                                eMail.HTMLBody = @"<body><br/><br/><br/><img src=""cid:" + contentId + @"""></body>";
                            }
                            bodyWithAttachment = true;
                        }
                        // The caller's body is used only when nothing was attached. For a non-PNG
                        // attachment, no HTML body is set at all.
                        if (!bodyWithAttachment)
                            eMail.HTMLBody = "<body>" + body + "</body>";

                        // Shows the draft for the user to edit and send; false makes the window
                        // non-modal.
                        eMail.Display(false);
                    }
                    else
                    {
                        // Attachments need Outlook, so without Outlook the request fails rather
                        // than sending mail without the attachment.
                        if (!string.IsNullOrEmpty(attachmentPath) || attachmentData != null)
                        {
                            _logger.Info("This should never happen, we have called ComposeMail with an attachment " +
                                        "without having Outlook installed, we should have detected " +
                                        "this with IsMailClientConfigured(withAttachmentSupport: true)");

                            return false;
                        }
                        // Recipients are comma-joined into the mailto address, and subject and
                        // body are percent-encoded. For example, subject "Q&A" becomes Q%26A so it
                        // cannot split the query; a null subject becomes empty.
                        var psi = new ProcessStartInfo
                        {
                            FileName = $"mailto:{string.Join(",", recipients)}?subject={Uri.EscapeDataString(subject ?? string.Empty)}&body={Uri.EscapeDataString(body)}",
                            UseShellExecute = true
                        };
                        new Process { StartInfo = psi }.Start();
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, ex.Message);
                    return false;
                }
            });
        }

        /// <summary>
        /// Copies an existing file to the chosen path, overwriting it; a cancelled dialog leaves
        /// nothing written.
        /// </summary>
        public void SaveFileAs(string file, string fileName, FileType fileType, object originatingView = null)
        {
            var filePath = GetSaveFileDialogPath(fileName, fileType);
            if (string.IsNullOrWhiteSpace(filePath))
                return;

            File.Copy(file, filePath, true);
        }

        /// <summary>
        /// Writes synchronously on the calling thread and returns an already completed task.
        /// </summary>
        public Task SaveFileAs(byte[] data, string fileName, FileType fileType, object originatingView = null)
        {
            var filePath = GetSaveFileDialogPath(fileName, fileType);
            if (string.IsNullOrWhiteSpace(filePath))
                return Task.FromResult(0);

            File.WriteAllBytes(filePath, data);
            return Task.FromResult(0);
        }

        /// <summary>
        /// Deletes any existing target first because File.OpenWrite does not truncate; a shorter
        /// download written over a longer file would otherwise keep the old trailing bytes.
        /// </summary>
        public async Task SaveFileAs(Uri uri, string fileName, FileType fileType, object originatingView = null)
        {
            var filePath = GetSaveFileDialogPath(fileName, fileType);
            if (string.IsNullOrWhiteSpace(filePath))
                return;

            if (File.Exists(filePath))
                File.Delete(filePath);

            using (var fileStream = File.OpenWrite(filePath))
            {
                // The web request is made synchronously here, before the asynchronous copy starts.
                using (var responseStream = GetResponseStream(uri))
                {
                    await responseStream.CopyToAsync(fileStream);
                }
            }
        }

        /// <summary>
        /// Builds the extension from the FileType enum name, so FileType.Png gives default
        /// extension .png and filter "PNG|*.png". Returns null when the dialog is closed without
        /// OK.
        /// </summary>
        private string GetSaveFileDialogPath(string fileName, FileType fileType)
        {
            var extension = fileType.ToString().ToLowerInvariant();
            var saveFileDialog = new SaveFileDialog
            {
                DefaultExt = "." + extension,
                AddExtension = true,
                Filter = extension.ToUpperInvariant() + "|*." + extension,
                FileName = fileName
            };

            // ShowDialog returns a nullable bool, so comparing with true treats both false and
            // null as a cancel.
            if (saveFileDialog.ShowDialog() != true)
                return null;

            return saveFileDialog.FileName;
        }

        private Stream GetResponseStream(string url) => GetResponseStream(new Uri(url));
        /// <summary>
        /// Performs the request synchronously through WebRequest; the caller owns the returned
        /// stream and disposes it.
        /// </summary>
        private Stream GetResponseStream(Uri uri)
        {
            var httpWebRequest = System.Net.WebRequest.Create(uri);
            var httpResponse = httpWebRequest.GetResponse();
            return httpResponse.GetResponseStream();
        }

        /// <summary>
        /// True only when the constructor found an Acrobat path.
        /// </summary>
        public bool IsPrintPDFSupported()
        {
            return !string.IsNullOrEmpty(_adobePath);
        }

        /// <summary>
        /// Uses the shell Print verb, so the application registered for the file type does the
        /// printing.
        /// </summary>
        public void LaunchPrintFile(string file)
        {
            _logger.Debug("ShellExecute: Print " + file);
            var psi = new ProcessStartInfo
            {
                FileName = file,
                Verb = "Print",
                UseShellExecute = true
            };
            new Process { StartInfo = psi }.Start();
        }

        /// <summary>
        /// Mime types other than PDF and TIFF are ignored without a message.
        /// </summary>
        public void LaunchPrintFullSheet(Guid documentId, string url, string mimeType)
        {
            switch (mimeType)
            {
                case "application/pdf":
                    LaunchPrintPDF(documentId, url);
                    break;
                case "image/tiff":
                    LaunchPrintTiff(documentId, url);
                    break;
            }
        }

        /// <summary>
        /// Returns quietly if Acrobat was not found. Otherwise the document is downloaded into the
        /// print cache and Acrobat is started with the local path in quotes, so spaces in the path
        /// survive.
        /// </summary>
        private void LaunchPrintPDF(Guid documentId, string url)
        {
            if (!IsPrintPDFSupported())
                return;

            var localPath = GetPrintLocalPath(documentId, ".pdf");
            SaveFileStreamLocally(url, localPath);
            _logger.Debug("Adobe is installed, trying to print using it");
            Process.Start(_adobePath, $"/s /o /p \"{localPath}\"");
        }

        /// <summary>
        /// Downloads the TIFF, loads it into a Bitmap and prints every frame through
        /// PrintPageHandler. pd.Print calls that handler once per page until it leaves HasMorePages
        /// false.
        /// </summary>
        private void LaunchPrintTiff(Guid documentId, string url)
        {
            var localPath = GetPrintLocalPath(documentId, ".tiff");
            SaveFileStreamLocally(url, localPath);
            Stream stream = null;
            try
            {
                // The file is read fully into memory, so the Bitmap, which needs its stream open
                // for its whole life, is not tied to the cached file.
                var bytes = File.ReadAllBytes(localPath);
                stream = new MemoryStream(bytes);
                stream.Seek(0, SeekOrigin.Begin);

                _tiffToPrint = new Bitmap(stream);
                // Number of pages in a multi-page TIFF; a single-page image gives 1.
                _pagesToPrint = _tiffToPrint.GetFrameCount(FrameDimension.Page);
                // Reset before each job because PrintPageHandler advances it.
                _currentpage = 0;

                var pd = new PrintDocument();
                pd.PrintPage += PrintPageHandler;
                pd.PrinterSettings.ToPage = _pagesToPrint;
                pd.PrinterSettings.FromPage = 0;

                // With no usable default printer, the dialog is skipped and nothing prints.
                if (pd.PrinterSettings.IsValid)
                {
                    var printDialog = new System.Windows.Forms.PrintDialog
                    {
                        Document = pd,
                        PrinterSettings = { ToPage = _pagesToPrint, FromPage = 0 },
                        AllowSelection = true,
                        AllowSomePages = true
                    };

                    var result = printDialog.ShowDialog();
                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        // Print runs the page handler for every page before it returns, which is
                        // why the bitmap can be disposed in the finally block right after.
                        pd.Print(); // entry point
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Debug("Error during print preparation:" +  ex.Message);
            }
            finally
            {
                // Runs whether printing succeeded, failed or was cancelled.
                if (stream != null)
                    stream.Dispose();

                _tiffToPrint?.Dispose();
            }
        }

        /// <summary>
        /// Selects the next frame, stretches it over the page and asks for another page while
        /// frames remain. With 3 frames, the calls draw frames 0, 1 and 2, and the third call
        /// leaves HasMorePages false.
        /// </summary>
        private void PrintPageHandler(object o, PrintPageEventArgs e)
        {
            try
            {
                _tiffToPrint.SelectActiveFrame(FrameDimension.Page, _currentpage);
                _currentpage++;

                // Draws over PageBounds, the whole sheet, without keeping the image's aspect
                // ratio.
                e.Graphics.DrawImage(_tiffToPrint, 0, 0, e.PageBounds.Width, e.PageBounds.Height);

                if (_currentpage < _pagesToPrint)
                {
                    e.HasMorePages = true;
                }
            }
            catch (Exception ex)
            {
                _logger.Debug("Error during print page process:" +  ex.Message);
            }
        }

        /// <summary>
        /// Opens the cached copy from this document's last print with its default application.
        /// GetMimeTypeExtension returns null for other mime types, and the path then has no
        /// extension.
        /// </summary>
        public void OpenLastFullsheetPrint(Guid documentId, string mimeType)
        {
            var localPath = GetPrintLocalPath(documentId, GetMimeTypeExtension(mimeType));
            _logger.Debug("ShellExecute: Open " + localPath);
            var psi = new ProcessStartInfo
            {
                FileName = localPath,
                Verb = "Open",
                UseShellExecute = true
            };
            new Process { StartInfo = psi }.Start();
        }

        /// <summary>
        /// Packaged builds always report no mail client. With withAttachmentSupport only Outlook
        /// counts; otherwise Outlook or any chosen mailto handler is enough.
        /// </summary>
        public async Task<bool> IsMailClientConfigured(bool withAttachmentSupport)
        {
            if (IsRunningAsUwp())
                return false;

            bool plugInInstalled = await IsOutlookInstalled();

            if (withAttachmentSupport)
                return plugInInstalled;
            if (plugInInstalled)
                return true;

            // A ProgId under the mailto UserChoice key means the user has picked a default mail
            // handler.
            var _mailClient = Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\Shell\Associations\UrlAssociations\mailto\UserChoice", "ProgId", null)?.ToString();
            return !string.IsNullOrWhiteSpace(_mailClient);
        }

        /// <summary>
        /// Runs on the thread pool and caches the answer per instance, including a false caused by
        /// an exception, so a failed check is not retried.
        /// </summary>
        private async Task<bool> IsOutlookInstalled()
        {
            return await Task.Run(() =>
            {
                try
                {
                    if (IsRunningAsUwp())
                        return false;

                    if (_isOutlookInstalled.HasValue)
                        return _isOutlookInstalled.Value;

                    // A missing Outlook.Application ProgID means Outlook is not registered for
                    // COM.
                    if (Type.GetTypeFromProgID("Outlook.Application") == null)
                    {
                        _isOutlookInstalled = false;
                        return _isOutlookInstalled.Value;
                    }

                    _isOutlookInstalled = OutlookIsCorrectlyInstalled();
                    return _isOutlookInstalled.Value;
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, ex.Message);
                    _isOutlookInstalled = false;
                    return _isOutlookInstalled.Value;
                }
            });
        }

        /// <summary>
        /// Outlook counts as usable when an instance is running or a new one can be created; any
        /// exception gives false. A newly created instance is not kept.
        /// </summary>
        private bool OutlookIsCorrectlyInstalled()
        {
            try
            {
                if (Application.GetActiveInstance() == null)
                    new Application();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public byte[] ImagePathToByteArray(string imagePath)
        {
            return File.ReadAllBytes(imagePath);
        }

        /// <summary>
        /// FileShare.ReadWrite lets the file be read even while another process has it open for
        /// writing.
        /// </summary>
        public byte[] FilePathToByteArray(string filePath)
        {
            using (var sourceStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                byte[] result = null;
                result = new byte[sourceStream.Length];
                sourceStream.Read(result, 0, (int)sourceStream.Length);

                return result;
            }
        }

        /// <summary>
        /// Returns null for anything that is not a FrameworkElement, including null.
        /// </summary>
        public object GetDataContextFromFrameworkElement(object sender)
        {
            var element = sender as FrameworkElement;
            if (element == null)
                return null;

            return element.DataContext;
        }

        /// <summary>
        /// Creates the print cache folder when it is missing, or else deletes an earlier copy so
        /// OpenWrite starts from an empty file. It then downloads the URL synchronously into that
        /// file.
        /// </summary>
        private void SaveFileStreamLocally(string url, string localPath)
        {
            var directory = Path.GetDirectoryName(localPath);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);

            }
            else if (File.Exists(localPath))
                File.Delete(localPath);

            using (var fileStream = File.OpenWrite(localPath))
            {
                using (var responseStream = GetResponseStream(url))
                {
                    responseStream.CopyTo(fileStream);
                }
            }
        }

        /// <summary>
        /// For document id X and ".pdf" this gives &lt;persistent path&gt;\print_cache\X.pdf. Each
        /// document keeps one cached copy per extension, and that copy is replaced on every print.
        /// </summary>
        private string GetPrintLocalPath(Guid documentId, string extension) =>
            Path.Combine(_storageLocation.GetPersistentDataPath(), "print_cache", $"{documentId}{extension}");

        private string GetMimeTypeExtension(string mimeType)
        {
            switch (mimeType)
            {
                case "application/pdf": return ".pdf";
                case "image/tiff": return ".tiff";
            }

            return null;
        }

        /// <summary>
        /// Shows the dialog on the calling thread, then reads every chosen file on the thread pool;
        /// a cancel returns an empty array, not null.
        /// </summary>
        public async Task<OpenFileResult[]> OpenFile(string filter = null, bool multiselect = false)
        {
            var openFileDialog = new OpenFileDialog
            {
                Filter = filter,
                Multiselect = multiselect
            };

            var result = openFileDialog.ShowDialog();
            if (result != true)
                return new OpenFileResult[0];


            // JPEG files take their date from EXIF through GetJpegExifTakenOn; other files use the
            // current time.
            return await Task.Run(() => openFileDialog.FileNames.Select(f =>
                new OpenFileResult
                {
                    FileName = f,
                    Data = File.ReadAllBytes(f),
                    TakenOn = f.IsJpeg() ? f.GetJpegExifTakenOn() : DateTimeOffset.Now
                })
                //Load all on memory to avoid other threads closing the file 
                .ToArray());
        }

        /// <summary>
        /// Prints one image with the WPF PrintDialog, shrunk to the printable area when it is
        /// larger.
        /// </summary>
        public void LaunchPrintImage(string file)
        {
            var printDialog = new PrintDialog();
            if (printDialog.ShowDialog() == true)
            {
                var printableWidth = printDialog.PrintableAreaWidth;
                var printableHeight = printDialog.PrintableAreaHeight;

                var visual = new DrawingVisual();
                using (var drawingContext = visual.RenderOpen())
                {
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    // OnLoad reads the whole image at EndInit, so the file is not held open
                    // afterwards.
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.UriSource = new Uri(file);
                    bitmap.EndInit();

                    var renderRect = ResizeForPrint(bitmap.PixelWidth, bitmap.PixelHeight, printableWidth, printableHeight);

                    drawingContext.DrawImage(bitmap, renderRect);
                    drawingContext.Close();
                }
                printDialog.PrintVisual(visual, string.Empty);
            }
        }

        /// <summary>
        /// Only shrinks, and keeps the aspect ratio. For a 2000x1000 image in an 800x1000 area, the
        /// zooms are 0.4 and 1, the smaller 0.4 wins, and the result is 800x400. Images that
        /// already fit keep their own size.
        /// </summary>
        private Rect ResizeForPrint(double width, double height, double printableAreaWidth, double printableAreaHeight)
        {
            if (width > printableAreaWidth || height > printableAreaHeight)
            {
                var zoomWidth = printableAreaWidth / width;
                var zoomHeight = printableAreaHeight / height;
                var zoom = Math.Min(zoomWidth, zoomHeight);
                return new Rect(0, 0, width * zoom, height * zoom);
            }

            return new Rect(0, 0, width, height);
        }

        /// <summary>
        /// Null or empty text is ignored; only COMException is caught, so other exceptions still
        /// propagate.
        /// </summary>
        public void CopyToClipboard(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;

            try
            {
                Clipboard.SetText(text);
            }
            catch (COMException ex)
            {
                // We want to ignore the exception here so that this does not lead to app crashes
                // Happens e.g. when a password manager collides with the app Ctrl+C overrides
                // As with the exception we just do not set the clipboard text
                // we are fine and can just continue.
                ex.LogException("Unable to copy to the clipboard");
            }
        }

        /// <summary>
        /// Shutdown runs directly when IsUIThread reports the UI thread; from any other thread it
        /// is marshalled through the dispatcher with a blocking Invoke.
        /// </summary>
        public void CloseApplication()
        {
            if (Thread.CurrentThread.IsUIThread())
            {
                System.Windows.Application.Current.Shutdown();
                return;
            }

            System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                System.Windows.Application.Current.Shutdown();
            }));
        }
    }
}
