/*
 * When a new AutoClickCommand is bound, executes it at once, but only if the button is attached
 * and visible and its BasePhotoViewModel's photo service holds no photo view models yet. The check
 * runs only when the property changes, so a value set before the behavior attaches has no effect.
 */
using LannoDor.Core.ViewModels.Viewer.Popovers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using LannoDor.Extensions;

namespace LannoDor.Behaviors;

public class AutoClickBehavior : Behavior<Button>
{
	public static readonly DependencyProperty AutoClickCommandProperty = DependencyProperty.Register(nameof(AutoClickCommand), typeof(ICommand), typeof(AutoClickBehavior), new PropertyMetadata(null, AutoClickCommandChanged));
	public ICommand AutoClickCommand
	{
		get { return (ICommand)GetValue(AutoClickCommandProperty); }
		set { SetValue(AutoClickCommandProperty, value); }
	}

	private static void AutoClickCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (d is not AutoClickBehavior behavior)
			return;
		if (behavior.AssociatedObject is not { } button || button.Visibility != Visibility.Visible || button.DataContext is null)
			return;

		if (button.DataContext is not BasePhotoViewModel vm || vm.PhotoService.PhotoViewModels.Any())
			return;
		if (e.NewValue is not ICommand cmd || button is null || !cmd.CanExecute(button.CommandParameter))
			return;

		// The button's CommandParameter is used for both the CanExecute check and the call.
		cmd.Execute(button.CommandParameter);
	}

	protected override void OnAttached()
	{
		base.OnAttached();
	}
}
