/*
 * Classifies a WPF stylus device by its tablet device type; both checks return false when the
 * device has no tablet device.
 */
using System.Windows.Input;

namespace LannoDor.Extensions;

public static class StylusDeviceExtensions
{
    public static bool IsTouch(this StylusDevice device)
    {
        return device.TabletDevice != null && device.TabletDevice.Type == TabletDeviceType.Touch;
    }

    public static bool IsStylus(this StylusDevice device)
    {
        return device.TabletDevice != null && device.TabletDevice.Type == TabletDeviceType.Stylus;
    }
}
