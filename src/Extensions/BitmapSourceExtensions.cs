using System.IO;
using System.Windows.Media.Imaging;

namespace LannoDor.Extensions
{
    public static class BitmapSourceExtensions
    {
        /// <summary>
        /// The image encoded as JPEG.
        /// </summary>
        public static byte[] ToBytes(this BitmapSource source)
        {
            var encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(source));
            using var stream = new MemoryStream();
            encoder.Save(stream);
            return stream.ToArray();
        }

        /// <summary>
        /// A 360° photo: equirectangular, twice as wide as it is high.
        /// </summary>
        public static bool IsPanoramaImage(this BitmapImage image) => image.PixelHeight > 0 && image.PixelWidth == 2 * image.PixelHeight;
    }
}
