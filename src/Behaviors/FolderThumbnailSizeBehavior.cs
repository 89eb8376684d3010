using System.Windows.Controls;

namespace LannoDor.Behaviors
{
  /// <summary>
  /// Specifies the thumbnail size behavior for <see cref="WrapPanel"/> that presents a collection of folders.
  /// </summary>
  public class FolderThumbnailSizeBehavior : ThumbnailSizeBehavior<WrapPanel>
  {
    /// <inheritdoc />
    protected override double[] _thumbnailSizes => FolderThumbnailSizes;

    /// <summary>
    /// Valid size indexes are 0 to 2; items are 150, 190 or 250 square.
    /// </summary>
    private static double[] FolderThumbnailSizes = { 150, 190, 250 };

    /// <inheritdoc />
    protected override void Resize(WrapPanel associatedObject, int sizeIndex)
    {
      double newSize = FolderThumbnailSizes[sizeIndex];
      associatedObject.ItemWidth = newSize;
      associatedObject.ItemHeight = newSize;
      // Forces re-layout right away with the new item size.
      associatedObject.InvalidateArrange();
    }
  }
}
