/*
 * Gives subclasses three share actions: e-mail, save and print. Each one gets the file from the
 * subclass's GetFilePath, closes this popover, then hands the path to the platform. FileName
 * supplies the name used for the mail and the saved copy. E-mail is offered only after Initialize
 * finds a mail client that takes attachments.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using LannoDor.Core.Extensions;
using LannoDor.Core.PresentationHints;
using LannoDor.Core.Services;
using LannoDor.Core.Services.Entities;

namespace LannoDor.Core.ViewModels.Viewer.Popovers
{
    /// <summary>
    /// Shares an image through the platform: attached to a new e-mail, saved as a copy, or printed.
    /// </summary>
    public abstract class ShareFileViewModel : BaseViewModel
    {
        private readonly IDeviceInfo _deviceInfo;
        private readonly IMvxNavigationService _navigationService;
        private bool _canEmail;

        protected ShareFileViewModel(IDeviceInfo deviceInfo, IMvxNavigationService navigationService)
        {
            _deviceInfo = deviceInfo;
            _navigationService = navigationService;
            EmailCommand = new MvxAsyncCommand(async () =>
            {
                // The path is resolved while the popover is still open. If GetFilePath throws,
                // Close is never reached and the popover stays.
                var path = await GetFilePath();
                await Close();
                // No recipients are set. The attachment name adds ".png" to the extension-free
                // FileName, so "Plan - 3" becomes "Plan - 3.png".
                await deviceInfo.ComposeMail([], FileName, attachmentPath: path, attachmentMimeType: "image/png", fileName: FileName + ".png");
            });
            SaveCommand = new MvxAsyncCommand(async () =>
            {
                var path = await GetFilePath();
                await Close();
                // Saving is handed to the view layer through a presentation hint that carries the
                // path, the name and the PNG type.
                await navigationService.ChangePresentation(new ShowShareFilePopoverViewModelHint
                {
                    FilePath = path,
                    FileName = FileName,
                    FileType = FileType.Png
                });
            });
            PrintCommand = new MvxAsyncCommand(async () =>
            {
                var path = await GetFilePath();
                await Close();
                deviceInfo.LaunchPrintImage(path);
            });
        }

        /// <summary>
        /// Without extension.
        /// </summary>
        public abstract string FileName { get; }

        /// <summary>
        /// A mail program that takes attachments is set up: only then is e-mail offered.
        /// </summary>
        public bool CanEmail
        {
            get => _canEmail;
            private set => SetProperty(ref _canEmail, value);
        }

        public MvxAsyncCommand EmailCommand { get; }

        public MvxAsyncCommand SaveCommand { get; }

        public MvxAsyncCommand PrintCommand { get; }

        public override async Task Initialize() => CanEmail = await _deviceInfo.IsMailClientConfigured(withAttachmentSupport: true);

        /// <summary>
        /// The local file to share.
        /// </summary>
        protected abstract Task<string> GetFilePath();

        private Task<bool> Close() => _navigationService.Close(this);
    }
}
