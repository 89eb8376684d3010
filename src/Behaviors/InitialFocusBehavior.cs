/*
 * Attached property that, when set to true, gives the element logical focus each time it raises
 * Loaded.
 */
using System.Windows;

namespace LannoDor.Behaviors
{
  public static class InitialFocusBehavior
  {
    public static bool GetInitialFocus(FrameworkElement control)
    {
      return (bool)control.GetValue(InitialFocusProperty);
    }

    public static void SetInitialFocus(FrameworkElement control, bool value)
    {
      control.SetValue(InitialFocusProperty, value);
    }

    public static readonly DependencyProperty InitialFocusProperty =
        DependencyProperty.RegisterAttached("InitialFocus",
                                            typeof(bool),
                                            typeof(InitialFocusBehavior),
                                            new PropertyMetadata(false, OnInitialFocusPropertyChanged));

    private static void OnInitialFocusPropertyChanged(DependencyObject obj,
                                                      DependencyPropertyChangedEventArgs args)
    {
      var control = obj as FrameworkElement;
      // The change is ignored unless the target is a FrameworkElement and the new value is a bool.
      if (control is null || !(args.NewValue is bool))
      {
        return;
      }

      if ((bool)args.NewValue)
      {
        // This handler is never removed. Setting the property back to false does not stop it, and
        // each new switch to true adds another handler.
        control.Loaded += (sender, e) =>
        {
          control.Focus();
        };
      }
    }
  }
}
