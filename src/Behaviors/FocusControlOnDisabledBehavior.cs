/*
 * Moves focus to FocusControlOnDisabled whenever the attached button becomes disabled. If that
 * control is not loaded yet, it waits for the control's Loaded event first. Disposing the value
 * returned by StartAttach removes the handler.
 */
using System;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LannoDor.Behaviors
{
  internal class FocusControlOnDisabledBehavior : AutoDisposeBehavior<Button>
  {
    public static readonly DependencyProperty FocusControlOnDisabledProperty =
      DependencyProperty.Register(
        "FocusControlOnDisabled",
        typeof(FrameworkElement),
        typeof(FocusControlOnDisabledBehavior));

    public FrameworkElement? FocusControlOnDisabled
    {
      get => (FrameworkElement)GetValue(FocusControlOnDisabledProperty);
      set => SetValue(FocusControlOnDisabledProperty, value);
    }

    public override IDisposable StartAttach()
    {
      AssociatedObject.IsEnabledChanged += OnButtonIsEnabledChanged;
      return Disposable.Create(() =>
      {
        AssociatedObject.IsEnabledChanged -= OnButtonIsEnabledChanged;
      });
    }

    private void OnButtonIsEnabledChanged(object s, DependencyPropertyChangedEventArgs a)
    {
      if (FocusControlOnDisabled is null)
      {
        return;
      }

      if (FocusControlOnDisabled.IsLoaded)
      {
        FocusControlAfterLoaded(FocusControlOnDisabled);
      }
      else
      {
        // The control is copied into a local so the deferred handler focuses the control set at
        // this moment, even if the property changes before loading.
        FrameworkElement toFocus = FocusControlOnDisabled;

        void OnLoaded(object sender, RoutedEventArgs eventArgs)
        {
          // The handler unsubscribes first so that it runs only once per deferral.
          toFocus.Loaded -= OnLoaded;
          FocusControlAfterLoaded(toFocus);
        }

        toFocus.Loaded += OnLoaded;
      }
    }

    private void FocusControlAfterLoaded(FrameworkElement control)
    {
      // The button's state is checked again at focus time because it may have been re-enabled
      // while waiting for Loaded. This check also makes the event raised on re-enabling a no-op.
      if (!AssociatedObject.IsEnabled)
      {
        control.Focus();
        Keyboard.Focus(control);
      }
    }
  }
}
