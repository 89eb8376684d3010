/*
 * Selects all of a TextBox's text whenever it gains keyboard focus, so typing replaces the
 * existing content; the handler is removed again when the behavior detaches.
 */
using System.Windows;
using Microsoft.Xaml.Behaviors;
using System.Windows.Controls;

namespace LannoDor.Behaviors
{
    public class SelectAllOnFocusBehavior : Behavior<TextBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.GotKeyboardFocus += OnGotKeyboardFocus;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.GotKeyboardFocus -= OnGotKeyboardFocus;
            base.OnDetaching();
        }

        private void OnGotKeyboardFocus(object sender, RoutedEventArgs e)
        {
            AssociatedObject.SelectAll();
        }
    }
}
