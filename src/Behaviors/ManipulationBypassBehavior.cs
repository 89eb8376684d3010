/*
 * Turns left-button mouse and touch presses on an element into a press and release pair tracked by
 * the IsPressed attached property, and on release runs the command of a Button element.
 * StartAttach subscribes four handlers and returns a disposable that removes them. A down event
 * sets IsPressed and captures the pointer, so the matching up event reaches this element even
 * after the pointer has left it. The up event runs the command, clears IsPressed and releases
 * captures. Both phases mark events handled, so the element's own handling never sees left-button
 * or touch presses.
 */
using System;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using LannoDor.Core.Extensions;

namespace LannoDor.Behaviors
{
    public class ManipulationBypassBehavior : AutoDisposeBehavior<FrameworkElement>
    {
        /// <summary>
        /// True on the associated element between a press and its release. A second press while it
        /// is true is ignored, and a release while it is false runs nothing.
        /// </summary>
        public static readonly DependencyProperty IsPressedProperty =
            DependencyProperty.RegisterAttached(
                "IsPressed",
                typeof(bool),
                typeof(ManipulationBypassBehavior),
                new PropertyMetadata(false)
            );

        public static void SetIsPressed(DependencyObject element, bool value)
        {
            element.SetValue(IsPressedProperty, value);
        }

        public static bool GetIsPressed(DependencyObject element)
        {
            return (bool)element.GetValue(IsPressedProperty);
        }

        public override IDisposable StartAttach()
        {
            AssociatedObject.PreviewMouseDown += AssociatedObject_PreviewMouseDown;
            AssociatedObject.PreviewMouseUp += AssociatedObject_PreviewMouseUp;
            AssociatedObject.TouchDown += AssociatedObject_TouchDown;
            AssociatedObject.TouchUp += AssociatedObject_TouchUp;

            return Disposable.Create(() =>
            {
                AssociatedObject.TouchDown -= AssociatedObject_TouchDown;
                AssociatedObject.TouchUp -= AssociatedObject_TouchUp;
                AssociatedObject.PreviewMouseDown -= AssociatedObject_PreviewMouseDown;
                AssociatedObject.PreviewMouseUp -= AssociatedObject_PreviewMouseUp;
            });
        }

        /// <summary>
        /// No hit test is made: the mouse was captured on press, so releasing anywhere, even off
        /// the element, runs the command.
        /// </summary>
        private void AssociatedObject_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
                return;

            // Marked handled before the press check, so even an ignored release never reaches the
            // element's default handling.
            e.Handled = true;

            if (!GetIsPressed(sender as FrameworkElement))
                return;

            if (AssociatedObject is Button button)
            {
                button.Command.ExecuteIfPossible(button.CommandParameter);
            }

            AssociatedObject.SetValue(IsPressedProperty, false);

            AssociatedObject.ReleaseMouseCapture();
            AssociatedObject.ReleaseAllTouchCaptures();
        }

        private void AssociatedObject_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
                return;

            // Marked handled even when already pressed, so a repeated press neither captures again
            // nor reaches the element.
            e.Handled = true;

            if (GetIsPressed(sender as FrameworkElement))
                return;

            AssociatedObject.SetValue(IsPressedProperty, true);
            AssociatedObject.CaptureMouse();
        }

        private void AssociatedObject_TouchUp(object sender, TouchEventArgs e)
        {
            e.Handled = true;

            if (!GetIsPressed(sender as FrameworkElement))
                return;

            if (AssociatedObject is Button button)
            {
                button.Command.ExecuteIfPossible(button.CommandParameter);
            }

            AssociatedObject.SetValue(IsPressedProperty, false);

            AssociatedObject.ReleaseAllTouchCaptures();
            AssociatedObject.ReleaseMouseCapture();
        }

        private void AssociatedObject_TouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = true;

            if (GetIsPressed(sender as FrameworkElement))
                return;

            AssociatedObject.SetValue(IsPressedProperty, true);
            // Only this touch device is captured, so the same finger's TouchUp reaches the element
            // even outside its bounds.
            AssociatedObject.CaptureTouch(e.TouchDevice);
        }
    }
}
