/*
 * Routes mouse and touch input on a SimpleAnnotationLayer to the layer and its view model, and
 * offers a paste context menu. In the preview phase, every mouse press other than the left button
 * is swallowed, and a right-button release opens the menu at the cursor. A touch runs through
 * down, move and up. Down records the start time and position, sets the manager's container
 * animation state to true, and captures the touch if the layer took it. Move forwards positions
 * for the captured device only. Up releases capture, resets the animation state, and chooses the
 * paste menu, the layer's touch-up handling or selection. _pressedPoint carries the menu position
 * into the paste handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Localization;
using Microsoft.Xaml.Behaviors;
using LannoDor.Controls.ViewerControls;
using LannoDor.Extensions;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.MouseHelpers;
using LannoDor.Core;

namespace LannoDor.Behaviors
{
    public class SimpleAnnotationLayerBehavior : Behavior<SimpleAnnotationLayer>
    {
        #region Fields

        /// <summary>
        /// Both services are resolved from the MvvmCross IoC container when the behavior is
        /// constructed, so they must be registered before any instance is created.
        /// </summary>
        private readonly IAnnotationManager _annotationManager = Mvx.IoCProvider.Resolve<IAnnotationManager>();
        private readonly IMvxLanguageBinder _localization = Mvx.IoCProvider.Resolve<IMvxLanguageBinder>();
        /// <summary>
        /// Layer-relative point where the context menu was last requested; PasteMenuItem_Click
        /// pastes there, not where the menu item was clicked.
        /// </summary>
        private Point _pressedPoint;
        /// <summary>
        /// Set on every TouchDown and compared on TouchUp against a 0.4-second long-press
        /// threshold.
        /// </summary>
        private DateTime _timeForLongPress;

        /// <summary>
        /// Origin position of the touch point.
        /// </summary>
        private Point _origin;

        #endregion

        #region Methods and events

        protected override void OnAttached()
        {
            base.OnAttached();

            // Any menu the layer already had is replaced; its items are cleared and rebuilt each
            // time it is shown.
            AssociatedObject.ContextMenu = new ContextMenu
            {
                StaysOpen = false,
                Placement = PlacementMode.Center,
                PlacementTarget = AssociatedObject
            };

            AssociatedObject.PreviewMouseRightButtonUp += AssociatedObject_PreviewMouseRightButtonUp;
            AssociatedObject.PreviewMouseDown += AssociatedObject_PreviewMouseDown;
            AssociatedObject.TouchDown += AssociatedObject_TouchDown;
            AssociatedObject.TouchMove += AssociatedObject_TouchMove;
            AssociatedObject.TouchUp += AssociatedObject_TouchUp;
            // Paired with UnregisterEvents in OnDetaching, so attach and detach stay symmetric.
            MouseTouchDevice.RegisterEvents(AssociatedObject);
        }

        protected override void OnDetaching()
        {
            AssociatedObject.TouchDown -= AssociatedObject_TouchDown;
            AssociatedObject.TouchMove -= AssociatedObject_TouchMove;
            AssociatedObject.TouchUp -= AssociatedObject_TouchUp;
            AssociatedObject.PreviewMouseDown -= AssociatedObject_PreviewMouseDown;
            AssociatedObject.PreviewMouseRightButtonUp -= AssociatedObject_PreviewMouseRightButtonUp;
            MouseTouchDevice.UnregisterEvents(AssociatedObject);
            base.OnDetaching();
        }

        /// <summary>
        /// Swallows every mouse button press except the left one.
        /// </summary>
        private void AssociatedObject_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
            {
                e.Handled = true;
                return;
            }
        }

        private void AssociatedObject_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            var point = e.GetPosition(AssociatedObject);
            ShowContextMenu(point);
        }

        private void AssociatedObject_TouchDown(object sender, TouchEventArgs e)
        {
            _timeForLongPress = DateTime.Now;
            _annotationManager.SetContainersAnimationState(true, AssociatedObject.AnnotationManagerContextId);
            // The layer decides whether it takes the touch, and the device is captured only then,
            // so later moves are forwarded only for a touch the layer accepted.
            e.Handled = AssociatedObject.HandleTouchDown(e);
            _origin = e.GetTouchPoint(AssociatedObject).Position;

            if (e.Handled)
            {
                AssociatedObject.CaptureTouch(e.TouchDevice);
            }
        }

        private void AssociatedObject_TouchMove(object sender, TouchEventArgs e)
        {
            // Moves from other fingers, or from a touch that was never captured, pass through
            // unhandled.
            if (AssociatedObject.IsDeviceCaptured && e.TouchDevice.Id == AssociatedObject.CapturedDeviceId)
            {
                var touchPoint = e.GetTouchPoint(AssociatedObject);
                AssociatedObject.ViewModel.HandleTouchMoved(touchPoint.Position.ToAnnotationPoint());
                e.Handled = true;
            }
        }

        private void AssociatedObject_TouchUp(object sender, TouchEventArgs e)
        {
            // Capture release and the animation reset run before the source check, so they also
            // happen when the touch ended on a child element.
            AssociatedObject.ReleaseTouchCapture(e.TouchDevice);
            e.Handled = true;
            _annotationManager.SetContainersAnimationState(false, AssociatedObject.AnnotationManagerContextId);

            // A touch whose original source is a child element stops here after that cleanup.
            if (e.OriginalSource is not SimpleAnnotationLayer)
            {
                return;
            }

            var touchPoint = e.GetTouchPoint(AssociatedObject);

            var longPress = DateTime.Now - _timeForLongPress >= TimeSpan.FromSeconds(0.4);

            // Example: held 0.5 s and moved by (3,4) gives LengthSquared 25, under 30, so it
            // counts as stationary; a move of (4,4) gives 32 and does not.
            var distance = touchPoint.Position - _origin;

            // Show pasting context menu on a long press without movement
            if (longPress && distance.LengthSquared < 30 && AssociatedObject.ViewModel.CopiedAnnotation != null)
            {
                ShowContextMenu(touchPoint.Position);
            }
            else if (AssociatedObject.IsDeviceCaptured)
            {
                AssociatedObject.HandleTouchUp(e, touchPoint.Position);
            }
            else
            {
                AssociatedObject.HandleAnnotationSelectionIfNeeded(touchPoint.Position);
            }
        }

        #endregion

        #region Context menu

        private void ShowContextMenu(Point point)
        {
            _pressedPoint = point;
            ResetContextMenu();

            // ResetContextMenu adds an item only when an annotation has been copied, so an empty
            // menu is never opened.
            if (AssociatedObject.ContextMenu == null || AssociatedObject.ContextMenu.Items.Count == 0)
                return;

            // Overrides the Center placement set in OnAttached, so the menu appears at the
            // pointer.
            AssociatedObject.ContextMenu.Placement = PlacementMode.MousePoint;
            AssociatedObject.ContextMenu.IsOpen = true;
        }

        private void ResetContextMenu()
        {
            if (AssociatedObject.ContextMenu == null)
                return;

            AssociatedObject.ContextMenu.Items.Clear();

            if (AssociatedObject.ViewModel.CopiedAnnotation != null)
            {
                var pasteMenuItem = new MenuItem
                {
                    Header = _localization.GetText(nameof(Strings.contextmenu_annotation_paste)),
                    StaysOpenOnClick = true
                };

                pasteMenuItem.PreviewMouseLeftButtonDown += PasteMenuItem_Click;
                AssociatedObject.ContextMenu.Items.Add(pasteMenuItem);
            }
        }

        private void PasteMenuItem_Click(object sender, MouseButtonEventArgs e)
        {
            // SetAnnotationContainers is called before the view model pastes at the stored point.
            AssociatedObject.SetAnnotationContainers();
            AssociatedObject.ViewModel.PasteAnnotation(_pressedPoint.ToAnnotationPoint(), null);
        }

        #endregion
    }
}
