/*
 * A key binding whose gesture moves both logical and keyboard focus to the control held in
 * FocusControl. Each time that property changes, Command is replaced with a new command tied to
 * the new control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MvvmCross.Commands;

namespace LannoDor.Behaviors
{
  internal class FocusControlKeyBinding : KeyBinding
  {
    public static readonly DependencyProperty FocusControlProperty =
      DependencyProperty.Register(
        "FocusControl",
        typeof(Control),
        typeof(FocusControlKeyBinding),
        new PropertyMetadata(FocusControlPropertyChanged));

    public Control FocusControl
    {
      get => (Control)GetValue(FocusControlProperty);
      set => SetValue(FocusControlProperty, value);
    }

    private static void FocusControlPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
    {
      (d as FocusControlKeyBinding)?.SetupFocusCommand(args.NewValue as Control);
    }

    private void SetupFocusCommand(Control? toFocus)
    {
      // The control is captured when the property changes, so the gesture keeps focusing that
      // control until FocusControl is set again.
      Command = new MvxCommand(
        () =>
        {
          toFocus.Focus();
          Keyboard.Focus(toFocus);
        });
    }
  }
}
