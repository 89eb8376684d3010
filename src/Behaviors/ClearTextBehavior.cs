/*
 * Drives a clear button placed inside a TextBox or PasswordBox. On attach the button finds its
 * ancestor box, hides while the box is empty and shows once it has content. A click empties the
 * box, then either focuses it or drops keyboard focus, as FocusOnClear decides.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using LannoDor.Extensions;

namespace LannoDor.Behaviors;

public class ClearTextBehavior : Behavior<Button>
{
	/// <summary>
	/// Registered as attached but used as an ordinary property of the behavior; it defaults to
	/// true, so focus returns to the box after clearing.
	/// </summary>
	public static readonly DependencyProperty FocusOnClearProperty =
		DependencyProperty.RegisterAttached("FocusOnClear", typeof(Boolean), typeof(ClearTextBehavior),
			new PropertyMetadata(true));

	public Boolean FocusOnClear
	{
		get => (Boolean)GetValue(FocusOnClearProperty);

		set => SetValue(FocusOnClearProperty, value);
	}

	private TextBox? _textBox;
	private PasswordBox? _passwordBox;

	protected override void OnAttached()
	{
		base.OnAttached();
		// Both lookups run, and each box that is found is wired the same way.
		_passwordBox = AssociatedObject.FindParentControl<PasswordBox>();
		_textBox     = AssociatedObject.FindParentControl<TextBox>();

		if (_textBox != null)
		{
			_textBox.TextChanged += TextOrPasswordChanged;
			if (string.IsNullOrEmpty(_textBox.Text))
			{
				AssociatedObject.Visibility = Visibility.Collapsed;
			}
		}

		if (_passwordBox != null)
		{
			_passwordBox.PasswordChanged += TextOrPasswordChanged;
			if (string.IsNullOrEmpty(_passwordBox.Password))
			{
				AssociatedObject.Visibility = Visibility.Collapsed;
			}
        }
		AssociatedObject.Click += AssociatedObject_Click;
	}

	private void TextOrPasswordChanged(object sender, RoutedEventArgs e)
	{
		if (_passwordBox == null && _textBox == null)
		{
			return;
		}

		// If either found box is empty the button collapses; the Visible check skips setting a
		// value that is already in place.
		if ((_passwordBox != null && string.IsNullOrEmpty(_passwordBox.Password)) || (_textBox != null && string.IsNullOrEmpty(_textBox.Text)))
		{
			AssociatedObject.Visibility = Visibility.Collapsed;
		}
		else
		{
			if (AssociatedObject.Visibility != Visibility.Visible)
				AssociatedObject.Visibility = Visibility.Visible;
		}
	}

	private void AssociatedObject_Click(object sender, RoutedEventArgs e)
	{
		if (_textBox != null)
		{
			_textBox.Text = string.Empty;
			if (FocusOnClear)
			{
				_textBox.Focus();
			}
			else
			{
				Keyboard.ClearFocus();
				// With focus cleared, UpdateSource writes the empty Text to the binding source
				// now, instead of waiting for the binding's own trigger.
				_textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            }
		}

		if (_passwordBox != null)
		{
			_passwordBox.Password = string.Empty;
			if(FocusOnClear)
			{
				_passwordBox.Focus();
			} else
			{
				Keyboard.ClearFocus();
				_textBox?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
			}
        }
	}

	protected override void OnDetaching()
	{
		// Handlers are removed before base.OnDetaching, while AssociatedObject is still set.
		AssociatedObject.Click -= AssociatedObject_Click;
		if (_textBox != null)
		{
			_textBox.TextChanged -= TextOrPasswordChanged;
		}

		if (_passwordBox != null)
		{
			_passwordBox.PasswordChanged -= TextOrPasswordChanged;
		}

		base.OnDetaching();
	}
}
