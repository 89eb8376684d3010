/*
 * Moves an element with a TranslateTransform onto the point at 45 degrees on the upper-right of an
 * ellipse of the given width and height. A change to either size disposes and restarts the
 * attachment, which recomputes the offsets. StartAttach returns an empty disposable, so disposal
 * undoes nothing and the last offset stays.
 */
using System;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Media;

namespace LannoDor.Behaviors
{
    /// <summary>
    /// Moves the associated element onto the upper-right edge of an ellipse
    /// of <see cref="ElementWidth"/> by <see cref="ElementHeight"/>.
    /// </summary>
    public class WarningBadgePlacementBehavior : AutoDisposeBehavior<FrameworkElement>
    {
        public static readonly DependencyProperty ElementWidthProperty =
            DependencyProperty.Register(
                nameof(ElementWidth),
                typeof(double),
                typeof(WarningBadgePlacementBehavior),
                new PropertyMetadata(0.0, (o, args) => (o as WarningBadgePlacementBehavior)?.DisposeCurrentRestartAttach()));

        public static readonly DependencyProperty ElementHeightProperty =
            DependencyProperty.Register(
                nameof(ElementHeight),
                typeof(double),
                typeof(WarningBadgePlacementBehavior),
                new PropertyMetadata(0.0, (o, args) => (o as WarningBadgePlacementBehavior)?.DisposeCurrentRestartAttach()));

        public double ElementWidth
        {
            get => (double)GetValue(ElementWidthProperty);
            set => SetValue(ElementWidthProperty, value);
        }

        public double ElementHeight
        {
            get => (double)GetValue(ElementHeightProperty);
            set => SetValue(ElementHeightProperty, value);
        }

        public override IDisposable StartAttach()
        {
            // Sizes set before attaching are applied when OnAttached starts this.
            if (AssociatedObject == null)
                return Disposable.Empty;

            // An existing TranslateTransform is reused; any other kind of render transform is
            // replaced.
            var renderTransform = (AssociatedObject.RenderTransform as TranslateTransform) ?? new TranslateTransform();

            var w = ElementWidth;
            var h = ElementHeight;

            var halfWidth = w / 2;
            var halfHeight = h / 2;

            // On a circle of radius r, the 45-degree point lies r/√2 from the centre on each axis,
            // and the cast truncates to whole units.
            var offsetX = (int)(halfWidth / Math.Sqrt(2));
            var offsetY = (int)(halfHeight / Math.Sqrt(2));

            // Example: width and height 40 give halves of 20 and offsets of (int)14.14 = 14, so Y
            // = 20 − 14 − 8 = −2 and X = 20 + 14 − 8 = 26; the 8 shifts the element up and left.
            renderTransform.Y = halfHeight - offsetY - 8;
            renderTransform.X = halfWidth + offsetX - 8;
            AssociatedObject.RenderTransform = renderTransform;

            return Disposable.Empty;
        }
    }
}
