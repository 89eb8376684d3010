using System.Threading.Tasks;

namespace LannoDor.Core.PlatformIntegrations
{
    /// <summary>
    /// Photos from the camera or from files.
    /// </summary>
    public interface IPhotoManager
    {
        Task<TakeOrSelectPhotoResult[]> TakePhoto();

        Task<TakeOrSelectPhotoResult[]> SelectPhotosFromGallery();

        Task<byte[]> PhotoToBytes(string path);

        Task<TakeOrSelectPhotoResult[]> OpenFiles();
    }
}
