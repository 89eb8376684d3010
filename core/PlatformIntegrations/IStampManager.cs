using System.Threading.Tasks;

namespace LannoDor.Core.PlatformIntegrations
{
    /// <summary>
    /// Images and PDF files picked for stamps.
    /// </summary>
    public interface IStampManager
    {
        Task<TakeOrSelectPhotoResult[]> OpenFiles();

        Task<TakeOrSelectPhotoResult[]> ShowSelectFrom(object originatingView);
    }
}
