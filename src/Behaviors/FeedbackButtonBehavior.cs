using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using LannoDor.Core.Extensions;
using LannoDor.Core.Models.Agent;
using LannoDor.Core.ViewModels.Agent;

namespace LannoDor.Behaviors
{
  /// <summary>
  /// Behavior class for attached behaviors related to <see cref="Button"/>.
  /// </summary>
  public class FeedbackButtonBehavior : Behavior<Button>
  {
    /// <summary>
    /// Identifies the <see cref="Command"/> property.
    /// </summary>
    public static readonly DependencyProperty CommandProperty =
      DependencyProperty.Register(
        "Command",
        typeof(ICommand),
        typeof(FeedbackButtonBehavior));

    /// <summary>
    /// Identifies the <see cref="IsPositive"/> property.
    /// </summary>
    public static readonly DependencyProperty IsPositiveProperty =
      DependencyProperty.Register(
        "IsPositive",
        typeof(bool),
        typeof(FeedbackButtonBehavior));

    /// <summary>
    /// Gets or sets the associated command that executes when the button is clicked.
    /// </summary>
    public ICommand Command
    {
      get => (ICommand)GetValue(CommandProperty);
      set => SetValue(CommandProperty, value);
    }

    /// <summary>
    /// Gets or sets whether this is a positive feedback button.
    /// </summary>
    public bool IsPositive
    {
      get => (bool)GetValue(IsPositiveProperty);
      set => SetValue(IsPositiveProperty, value);
    }

    /// <inheritdoc/>
    protected override void OnAttached()
    {
      base.OnAttached();
      AssociatedObject.Click += OnClick;
    }

    /// <inheritdoc/>
    protected override void OnDetaching()
    {
      AssociatedObject.Click -= OnClick;
      base.OnDetaching();
    }

    private void OnClick(object sender, RoutedEventArgs e)
    {
      // The button's Tag must hold the message view model; without it the click is ignored.
      var messageVm = AssociatedObject.Tag as ChatMessageViewModel;
      if (messageVm is null)
      {
        return;
      }

      // Sends the message id together with this button's positive or negative flag in one
      // parameter.
      Command?.ExecuteIfPossible(new FeedbackParams { MessageId = messageVm.Id, IsPositive = IsPositive });
    }
  }
}
