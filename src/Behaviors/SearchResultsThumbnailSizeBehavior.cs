/*
 * Sets search result items to one of three fixed sizes by index, for example index 1 gives 300 by
 * 201; both arrays hold three entries, so sizeIndex must be 0 to 2.
 */
using System.Windows;

namespace LannoDor.Behaviors
{
    public class SearchResultsThumbnailSizeBehavior : ThumbnailSizeBehavior<FrameworkElement>
    {
        private static double[] ThumbnailWidths = new[] { 150.0, 300.0, 450.0 };
        private static double[] ThumbnailHeights = new[] { 101.0, 201.0, 302.0 };

        protected override double[] _thumbnailSizes => ThumbnailWidths;

        protected override void Resize(FrameworkElement associatedObject, int sizeIndex)
        {
            associatedObject.Width = ThumbnailWidths[sizeIndex];
            associatedObject.Height = ThumbnailHeights[sizeIndex];
        }
    }
}
