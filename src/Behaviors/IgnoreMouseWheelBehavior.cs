using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace LannoDor.Behaviors
{
  /// <summary>
  /// Specifies whether mouse wheel events are handled by the associated object.
  /// </summary>
  public sealed class IgnoreMouseWheelBehavior : Behavior<UIElement>
  {
    /// <inheritdoc/>    
    protected override void OnAttached()
    {
      base.OnAttached();
      AssociatedObject.PreviewMouseWheel += AssociatedObject_PreviewMouseWheel;
    }

    /// <inheritdoc/>
    protected override void OnDetaching()
    {
      AssociatedObject.PreviewMouseWheel -= AssociatedObject_PreviewMouseWheel;
      base.OnDetaching();
    }

    private void AssociatedObject_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
      // Stops this element from scrolling on the wheel.
      e.Handled = true;

      // hackish solution to redirect mouse wheel events of the UIElement to the containing parent control.
      var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
      {
        RoutedEvent = UIElement.MouseWheelEvent
      };

      // A bubbling MouseWheel raised from here travels up to ancestors, which can scroll instead.
      AssociatedObject.RaiseEvent(eventArg);
    }
  }
}
