using System;
using System.Threading.Tasks;
using MvvmCross.Localization;
using LannoDor.Core.PlatformIntegrations;

namespace LannoDor.Core.Services
{
    public class ApplicationService
    {
        private readonly IDeviceInfo _deviceInfo;
        private readonly ILoadingOverlay _loadingOverlay;
        private readonly IMvxLanguageBinder _languageBinder;

        public ApplicationService(IDeviceInfo deviceInfo, ILoadingOverlay loadingOverlay, IMvxLanguageBinder languageBinder)
        {
            _deviceInfo = deviceInfo;
            _loadingOverlay = loadingOverlay;
            _languageBinder = languageBinder;
        }

        /// <summary>
        /// Opens a new e-mail, with no addressee, for the user to send; the overlay shows the text
        /// of loadingTextKey meanwhile. The attachment, when given, is named attachmentName.
        /// </summary>
        public async Task SendEmail(string subject, string body, byte[] attachment, string attachmentName, string loadingTextKey)
        {
            using (_loadingOverlay.Show(showOverlay: true, text: _languageBinder.GetText(loadingTextKey)))
            {
                await _deviceInfo.ComposeMail(Array.Empty<string>(), subject, body, attachmentData: attachment, fileName: attachmentName);
            }
        }
    }
}
