/*
 * Puts an element into a scroll mode driven by the middle mouse button and publishes that mode to
 * the AnnotationService and to the IsInScrollMode attached property. The mode is on while the
 * middle button is held (pressed state). It also stays on after a middle click that did not drag
 * (toggled state), until another such click or the release of any other button.
 * RegisterPressedScroll creates a handler per element and returns a disposable that unhooks it.
 * Each state change sets the cursor, the service flag and the property together.
 */
using System;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Input;
using MvvmCross;
using LannoDor.Core.Services;

namespace LannoDor.MouseHelpers;
public class PressedScrollHandler
{
    /// <summary>
    /// Mirrors the combined scroll state onto the registered element; defaults to false.
    /// </summary>
    public static readonly DependencyProperty IsInScrollModeProperty =
        DependencyProperty.RegisterAttached("IsInScrollMode", typeof(bool), typeof(PressedScrollHandler),
            new PropertyMetadata(false));

    private bool _scrollToggled;
    private bool _scrollPressed;

    /// <summary>
    /// Held weakly, so the disposable returned by RegisterPressedScroll does not itself keep the
    /// element alive.
    /// </summary>
    private readonly WeakReference<FrameworkElement> _target;
    /// <summary>
    /// Set once the pointer drifts Threshold or more from _originPoint while the middle button is
    /// down. At release it decides whether the press was a drag or a click.
    /// </summary>
    private bool _hasMovedWhileMiddleMousePressed;
    private readonly AnnotationService _annotationService;

    /// <summary>
    /// Distance in device-independent units in the sender's coordinates; from (10,10) to (13,14) is
    /// exactly 5, which already counts as movement.
    /// </summary>
    private const int Threshold = 5;
    private Point? _originPoint;

    public static void SetIsInScrollMode(DependencyObject element, bool value)
    {
        element.SetValue(IsInScrollModeProperty, value);
    }

    public static bool GetIsInScrollMode(DependencyObject element)
    {
        return (bool)element.GetValue(IsInScrollModeProperty);
    }

    public static IDisposable RegisterPressedScroll(FrameworkElement e)
    {
        var handler = new PressedScrollHandler(e);
        return Disposable.Create((Action)(() => handler.Unregister()));
    }

    private void ToggleScroll(MouseButtonEventArgs e, bool? forcedState = null)
    {
        // With no forcedState the flag flips; a forced value sets it outright. Scroll mode is the
        // OR of toggled and pressed, so clearing one flag keeps the mode while the other is set.
        _scrollToggled = forcedState ?? !_scrollToggled;
        e.MouseDevice.OverrideCursor = _scrollToggled ? Cursors.ScrollAll : null;
        _annotationService.InScrollMode = _scrollToggled || _scrollPressed;
        GetTarget()?.SetValue(IsInScrollModeProperty, _scrollToggled || _scrollPressed);
    }

    private void PressScroll(MouseButtonEventArgs e, bool? forcedState = null)
    {
        _scrollPressed = forcedState ?? !_scrollPressed;
        e.MouseDevice.OverrideCursor = _scrollPressed ? Cursors.ScrollAll : null;
        _annotationService.InScrollMode = _scrollToggled || _scrollPressed;
        GetTarget()?.SetValue(IsInScrollModeProperty, _scrollToggled || _scrollPressed);
    }

    private PressedScrollHandler(FrameworkElement target)
    {
        // AnnotationService must already be registered with the MvvmCross container, since it is
        // resolved here.
        _annotationService = Mvx.IoCProvider.Resolve<AnnotationService>();
        _target = new WeakReference<FrameworkElement>(target);
        target.PreviewMouseDown += OnPreviewMouseDown;
        target.PreviewMouseUp += OnPreviewMouseUp;
        target.PreviewMouseMove += OnPreviewMouseMove;
    }

    private void OnPreviewMouseMove(object sender, MouseEventArgs e)
    {
        // Only moves with the middle button held, after a middle press recorded an origin, count.
        if (e.MiddleButton != MouseButtonState.Pressed || !_originPoint.HasValue) return;

        var position = e.GetPosition((FrameworkElement)sender);
        if ((_originPoint.GetValueOrDefault() - position).Length < Threshold) return;

        _hasMovedWhileMiddleMousePressed = true;
    }

    private void Unregister()
    {
        var tg = GetTarget();
        // If the target has been collected, nothing is unhooked and the service flag is left as
        // is.
        if (tg is null) return;
        _annotationService.InScrollMode = false;
        tg.PreviewMouseDown -= OnPreviewMouseDown;
        tg.PreviewMouseUp -= OnPreviewMouseUp;
        tg.PreviewMouseMove -= OnPreviewMouseMove;
    }

    private FrameworkElement GetTarget()
    {
        return _target.TryGetTarget(out var target) ? target : null;
    }

    private void OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        // Any release ends held scrolling.
        _scrollPressed = false;
        // Middle Button - pan
        if (e.ChangedButton is MouseButton.Middle && !_hasMovedWhileMiddleMousePressed)
        {
            // A middle release without a drag is a click that flips the toggled state; when this
            // turns scroll mode on, the event is marked handled. Example: press at (10,10),
            // release after moving less than 5, and the mode stays on.
            ToggleScroll(e);
            if (_scrollToggled)
            {
                e.Handled = true;
            }
        }
        else
        {
            // A middle drag or any other button's release resets drag tracking and forces the
            // toggled state off, ending scroll mode.
            _hasMovedWhileMiddleMousePressed = false;
            _originPoint = null;
            ToggleScroll(e, false);
        }
        
    }

    private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        switch (e.ChangedButton)
        {
            case MouseButton.Left or MouseButton.Right:
                e.MouseDevice.OverrideCursor = Cursors.Arrow;
                // Left or right presses end held scrolling; a toggled state lasts until the
                // release reaches OnPreviewMouseUp.
                PressScroll(e, false);
                break;
            case MouseButton.Middle:
                // Records the origin for the drag threshold and starts held scrolling immediately.
                _originPoint = e.GetPosition((FrameworkElement)sender);
                PressScroll(e, true);
                break;
            default:
                // Other buttons are marked handled, so their press stops here.
                e.Handled = true;
                break;
        }
    }
}
