using System.Windows.Controls;

namespace LannoDor.Controls
{
    /// <summary>
    /// The panel of the browser's document thumbnails; DocumentThumbnailSizeBehavior sizes its
    /// items from the thumbnail-size slider.
    /// </summary>
    public class DocumentWrapPanel : WrapPanel
    {
    }
}
