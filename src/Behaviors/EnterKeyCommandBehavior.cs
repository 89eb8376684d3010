using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using LannoDor.Core.Extensions;

namespace LannoDor.Behaviors
{
  /// <summary>
  /// Specifies a behavior that associates a text box with a command that executes when the enter key is pressed.
  /// </summary>
  public class EnterKeyCommandBehavior : Behavior<TextBox>
  {
    /// <summary>
    /// Identifies the <see cref="Command"/> property.
    /// </summary>
    public static readonly DependencyProperty CommandProperty =
      DependencyProperty.Register(
        "Command",
        typeof(ICommand),
        typeof(EnterKeyCommandBehavior));

    /// <summary>
    /// Gets or sets the command that will be executed when the enter key is pressed.
    /// </summary>
    public ICommand Command
    {
      get => (ICommand)GetValue(CommandProperty);
      set => SetValue(CommandProperty, value);
    }

    /// <inheritdoc />
    protected override void OnAttached()
    {
      base.OnAttached();
      AssociatedObject.PreviewKeyDown += OnKeyDown;
    }

    /// <inheritdoc />
    protected override void OnDetaching()
    {
      AssociatedObject.PreviewKeyDown -= OnKeyDown;
      base.OnDetaching();
    }

    private void OnKeyDown(object sender, KeyEventArgs e)
    {
      // Shift+Enter is let through, so it is not turned into a command.
      if (e.Key == Key.Enter && !Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
      {
        Command?.ExecuteIfPossible();
        // Marked handled in the preview phase so the text box never receives this Enter.
        e.Handled = true;
      }
    }
  }
}
