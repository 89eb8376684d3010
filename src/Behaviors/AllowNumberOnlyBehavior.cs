/*
 * Restricts a TextBox to digits, or to digits and dots when AllowDecimal is set, by checking typed
 * text, pasted text and the space key before the box applies them. Typed and pasted text both go
 * through IsTextAllowed; rejected typing is marked handled and a rejected paste has its command
 * cancelled.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace LannoDor.Behaviors;

public class AllowNumberOnlyBehavior : Behavior<TextBox>
{
	/// <summary>
	/// Matches any run of non-digit characters, so a match means rejection: "12a" matches and is
	/// refused, while "123" has no match and passes.
	/// </summary>
	private readonly Regex _intRegex = new("[^0-9]+");

	private readonly Regex _decimalRegex = new("[^0-9.]+");

	public bool AllowDecimal { get; set; }

	protected override void OnAttached()
	{
		base.OnAttached();
		base.AssociatedObject.PreviewKeyDown += PreviewKeyDownHandler;
		base.AssociatedObject.PreviewTextInput += PreviewTextInputHandler;
		DataObject.AddPastingHandler(base.AssociatedObject, PastingHandler);
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		base.AssociatedObject.PreviewKeyDown -= PreviewKeyDownHandler;
		base.AssociatedObject.PreviewTextInput -= PreviewTextInputHandler;
		DataObject.RemovePastingHandler(base.AssociatedObject, PastingHandler);
	}

	private void PreviewKeyDownHandler(object sender, KeyEventArgs e)
	{
		// Space is stopped at the key stage, before any text input event.
		e.Handled = e.Key == Key.Space;
	}

	private void PreviewTextInputHandler(object sender, TextCompositionEventArgs e)
	{
		bool isTextAllowed = IsTextAllowed(e.Text);
		e.Handled = !isTextAllowed;
	}

	private void PastingHandler(object sender, DataObjectPastingEventArgs e)
	{
		if (e.DataObject.GetDataPresent(typeof(string)))
		{
			string text = (string)e.DataObject.GetData(typeof(string));
			if (!IsTextAllowed(text))
			{
				e.CancelCommand();
			}
		}
		else
		{
			// Clipboard data with no string form, such as an image, is refused outright.
			e.CancelCommand();
		}
	}

	private bool IsTextAllowed(string text)
	{
		if (!AllowDecimal)
		{
			// Empty text has no match and so passes; with AllowDecimal set, "3.5" passes as well.
			return !_intRegex.IsMatch(text);
		}
		return !_decimalRegex.IsMatch(text);
	}
}
