/*
 * Passes vertical touch drags on an element to a ScrollViewer found through FindParentControl and
 * leaves mostly horizontal drags to the element. Touch-down stores its point in _origin, and each
 * move is measured from that point.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using LannoDor.Extensions;

namespace LannoDor.Behaviors
{
    public class SendVerticalTouchScrollToParent : Behavior<FrameworkElement>
    {
        private Point _origin;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewTouchDown += AssociatedObject_PreviewTouchDown;
            AssociatedObject.PreviewTouchMove += AssociatedObject_PreviewTouchMove;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewTouchDown -= AssociatedObject_PreviewTouchDown;
            AssociatedObject.PreviewTouchMove -= AssociatedObject_PreviewTouchMove;
            base.OnDetaching();
        }

        private void AssociatedObject_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            _origin = e.GetTouchPoint(AssociatedObject).Position;
        }

        private void AssociatedObject_PreviewTouchMove(object sender, TouchEventArgs e)
        {
            var delta = e.GetTouchPoint(AssociatedObject).Position - _origin;
            // Moves whose horizontal part is larger are ignored; equal parts count as vertical.
            if (System.Math.Abs(delta.X) > System.Math.Abs(delta.Y))
            {
                return;
            }

            var parent = AssociatedObject.FindParentControl<ScrollViewer>();
            if (parent == null)
            {
                return;
            }

            // Dragging from y 100 to y 130 gives a delta of 30 and lowers the offset by 30, moving
            // the content with the finger; marking the event handled keeps the element from
            // processing it.
            parent.ScrollToVerticalOffset(parent.VerticalOffset - delta.Y);
            e.Handled = true;
        }
    }
}
