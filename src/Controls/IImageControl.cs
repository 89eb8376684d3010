using System.Windows.Media;

namespace LannoDor.Controls
{
    /// <summary>
    /// A control that shows an image it is given, like Image; MvxImageCacheBehavior fills it.
    /// </summary>
    public interface IImageControl
    {
        ImageSource Source { get; set; }
    }
}
