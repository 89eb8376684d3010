/*
 * Turns mouse presses, moves and releases on a root element into WPF touch input, so touch
 * handlers also respond to the mouse. RegisterEvents hooks the root's mouse events. Each press
 * replaces the single static device, captures the mouse and reports a touch down. Moves report
 * only while that device is active, and a release or lost capture reports up and deactivates it.
 * Positions are stored relative to the root and mapped into the requested element in
 * GetTouchPoint.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using LannoDor.Extensions;

namespace LannoDor.MouseHelpers;

public class MouseTouchDevice : TouchDevice, ITouchDevice
{
    /// <summary>
    /// The one device that mouse events currently drive; replaced on every press and cleared when
    /// capture is lost.
    /// </summary>
    private static MouseTouchDevice _device;

    public MouseTouchDevice(int deviceId) : base(deviceId)
    {
    }

    public MouseButton ChangedButton { get; private set; }

    public MouseButtonState ChangedButtonState { get; private set; }

    public TouchAction CurrentAction { get; private set; }

    public Point Position { get; set; }

    public static void RegisterEvents(FrameworkElement root)
    {
        root.PreviewMouseDown += MouseDown;
        root.PreviewMouseMove += MouseMove;
        root.MouseUp += MouseUp;
        root.LostMouseCapture += LostMouseCapture;
    }

    public static void UnregisterEvents(FrameworkElement root)
    {
        root.PreviewMouseDown -= MouseDown;
        root.PreviewMouseMove -= MouseMove;
        root.MouseUp -= MouseUp;
        root.LostMouseCapture -= LostMouseCapture;
    }

    private static void MouseDown(object sender, MouseButtonEventArgs e)
    {
        var stylusDevice = e.StylusDevice;
        // Mouse events whose stylus device IsTouch reports true are left alone, so touch input is
        // not reported a second time through the mouse.
        if (stylusDevice?.IsTouch() == true)
            return;

        e.Handled = true;
        var previous = _device;
        // A device still active from an earlier press is reported up and deactivated first, so
        // only one device from this class is active at a time.
        if (previous is { IsActive: true })
        {
            _device = null;
            previous.ReportUp();
            previous.Deactivate();
        }

        _device = new MouseTouchDevice(e.MouseDevice.GetHashCode());
        // Capturing the mouse to the sender keeps moves and the release flowing to it even when
        // the pointer leaves the element.
        e.MouseDevice.Capture(sender as IInputElement);
        _device.SetActiveSource(e.MouseDevice.ActiveSource);
        _device.ChangedButton = e.ChangedButton;
        _device.ChangedButtonState = e.ButtonState;
        _device.CurrentAction = TouchAction.Down;
        // GetPosition(null) gives coordinates relative to the root, which GetTouchPoint later maps
        // into the requested element.
        _device.Position = e.GetPosition(null);
        _device.Activate();
        _device.ReportDown();
    }

    private static void MouseMove(object sender, MouseEventArgs e)
    {
        // Moves with no active device, or after a release, are ignored.
        if (_device is not { IsActive: true } ||
            _device.CurrentAction is TouchAction.Up)
            return;

        e.Handled = true;
        _device.CurrentAction = TouchAction.Move;
        _device.Position = e.GetPosition(null);
        _device.ReportMove();
    }

    private static void MouseUp(object sender, MouseButtonEventArgs e)
    {
        if (_device is not { IsActive: true })
            return;

        e.Handled = true;
        _device.ChangedButton = e.ChangedButton;
        _device.ChangedButtonState = e.ButtonState;
        _device.CurrentAction = TouchAction.Up;
        _device.Position = e.GetPosition(null);
        _device.ReportUp();
        // _device is kept here; releasing capture below raises LostMouseCapture, which returns
        // early because the device is already inactive.
        _device?.Deactivate();
        (sender as IInputElement)?.ReleaseMouseCapture();
    }

    private static void LostMouseCapture(object sender, MouseEventArgs e)
    {
        e.Handled = true;
        // Losing capture mid-gesture ends the touch with an up report and drops the device.
        if (_device is not { IsActive: true }) return;
        _device.CurrentAction = TouchAction.Up;
        _device.Position = e.GetPosition(null);
        _device?.ReportUp();
        _device?.Deactivate();
        _device = null;
    }

    public override TouchPointCollection GetIntermediateTouchPoints(IInputElement relativeTo)
    {
        // No intermediate points are kept, so an empty collection is returned.
        return new TouchPointCollection();
    }

    public override TouchPoint GetTouchPoint(IInputElement relativeTo)
    {
        var pt = Position;
        if (relativeTo is not null && ActiveSource is not null)
        {
            // The root-relative position is mapped into relativeTo's coordinates; relativeTo must
            // be a Visual or the cast throws.
            pt = ActiveSource.RootVisual.TransformToDescendant((Visual)relativeTo)
                .Transform(pt);
        }

        // The contact is reported as a 1x1 rectangle at the point.
        var r = new Rect(pt, new Size(1, 1));
        return new TouchPoint(this, pt, r, CurrentAction);
    }
}
