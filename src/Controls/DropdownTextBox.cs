/*
 * Extends a TextBox with bindable values for a dropdown command, its parameter and a badge count,
 * and exposes the template's "btnDropdown" button as a read-only property. All values are stored
 * in the WPF property system, so styles, templates and bindings can set or read them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace LannoDor.Controls {
    class DropdownTextBox : TextBox {
        public ICommand DropdownCommand {
            get { return GetValue(DropdownCommandProperty) as ICommand; }
            set { SetValue(DropdownCommandProperty, value); }
        }
        public object DropdownCommandParameter {
            get { return GetValue(DropdownCommandParameterProperty); }
            set { SetValue(DropdownCommandParameterProperty, value); }
        }
        public int BadgeCount {
            // The unboxing cast cannot hit null, because the registered default is 0.
            get { return (int)GetValue(BadgeCountProperty); }
            set { SetValue(BadgeCountProperty, value); }
        }
        public Button DropdownButton {
            get { return GetValue(DropdownButtonProperty) as Button; }
            // Read-only properties are written through the key, since SetValue with the public
            // DependencyProperty would throw.
            private set { SetValue(DropdownButtonKey, value); }
        }
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            // This is null when the template has no element named btnDropdown, or when that
            // element is not a Button. It is refreshed each time a template is applied.
            DropdownButton = GetTemplateChild("btnDropdown") as Button;
        }
        public static readonly DependencyProperty DropdownCommandProperty
            = DependencyProperty.Register(
                "DropdownCommand",
                typeof(ICommand),typeof(DropdownTextBox),
                new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty DropdownCommandParameterProperty
            = DependencyProperty.Register(
                "DropdownCommandParameter",
                typeof(object), typeof(DropdownTextBox),
                new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty BadgeCountProperty
            = DependencyProperty.Register(
                "BadgeCount",
                typeof(int), typeof(DropdownTextBox),
                new FrameworkPropertyMetadata(0));
        /// <summary>
        /// Keeping the key private means only this class can write DropdownButton.
        /// </summary>
        private static readonly DependencyPropertyKey DropdownButtonKey
            = DependencyProperty.RegisterReadOnly(
                "DropdownButton",
                typeof(Button),typeof(DropdownTextBox),
                new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Bindings and triggers can read the value through this public property.
        /// </summary>
        public static readonly DependencyProperty DropdownButtonProperty
            = DropdownButtonKey.DependencyProperty;
    }
}
