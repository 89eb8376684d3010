/*
 * Stamp picker that narrows the inherited file-open dialog to PNG, JPEG and PDF files. The
 * select-from action goes straight to that dialog and ignores the originating view.
 */
using LannoDor.Core.Extensions;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using LannoDor.Logging;
using System.Threading.Tasks;

namespace LannoDor.PlatformIntegrations
{
    public class StampManager : PhotoManager, IStampManager
    {
        public StampManager(IDeviceInfo deviceInfo, ILoggerFactory loggerFactory)
            : base(deviceInfo, loggerFactory)
        {
        }

        public override Task<TakeOrSelectPhotoResult[]> OpenFiles()
        {
            // Uses the description|patterns filter format.
            return OpenFiles("Image or PDF files (*.png;*.jpeg;*.jpg;*.pdf)|*.png;*.jpeg;*.jpg;*.pdf");
        }

        public override Task<TakeOrSelectPhotoResult[]> ShowSelectFrom(object originatingView)
        {
            // On WPF balsamiq split hystorically is using OpenFiles for stamp image.
            return OpenFiles();
        }
    }
}
