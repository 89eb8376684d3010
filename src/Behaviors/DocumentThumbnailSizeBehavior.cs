/*
 * Turns a size index into one of three square item sizes for a DocumentWrapPanel.
 */
using LannoDor.Controls;

namespace LannoDor.Behaviors
{
  /// <summary>
  /// Specifies the thumbnail size behavior for <see cref="DocumentWrapPanel"/>.
  /// </summary>
  public class DocumentThumbnailSizeBehavior : ThumbnailSizeBehavior<DocumentWrapPanel>
  {
    /// <inheritdoc />
    protected override double[] _thumbnailSizes => DocumentThumbnailSizes;

    private static double[] DocumentThumbnailSizes = { 265,331,442 };

    /// <inheritdoc />
    protected override void Resize(DocumentWrapPanel associatedObject, int sizeIndex)
    {
      // Index 1, for example, sets both ItemWidth and ItemHeight to 331. An index outside 0 to 2
      // throws IndexOutOfRangeException.
      double newSize = DocumentThumbnailSizes[sizeIndex];
      associatedObject.ItemWidth = newSize;
      associatedObject.ItemHeight = newSize;
    }
  }
}
