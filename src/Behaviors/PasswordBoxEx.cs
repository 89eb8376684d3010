/*
 * Makes a PasswordBox's password bindable through the attached Password property and keeps the two
 * in step both ways. Setting Attach to true subscribes PasswordChanged, which copies the typed
 * password into Password. Setting Password writes it into the box, unless the change came from the
 * box itself, which the private IsUpdating flag marks.
 */
using System.Windows;
using System.Windows.Controls;

namespace LannoDor.Behaviors
{
    public class  PasswordBoxEx : InputBoxEx
    {
        // An attached property that keeps the password of the attached PasswordBox bindable
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.RegisterAttached(
                "Password",
                typeof(string),
                typeof(PasswordBoxEx),
                new FrameworkPropertyMetadata(string.Empty, OnPasswordPropertyChanged));

        /// <summary>
        /// Switching from false to true adds the PasswordChanged handler, and switching from true
        /// to false removes it.
        /// </summary>
        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached(
                "Attach", typeof(bool), typeof(PasswordBoxEx), new PropertyMetadata(false, Attach));

        /// <summary>
        /// Set only while PasswordChanged runs, so that OnPasswordPropertyChanged does not write
        /// the value back into the same box.
        /// </summary>
        private static readonly DependencyProperty IsUpdatingProperty =
            DependencyProperty.RegisterAttached(
                "IsUpdating", typeof(bool), typeof(PasswordBoxEx));


        public static void SetAttach(PasswordBox dp, bool value)
        {
            dp.SetValue(AttachProperty, value);
        }

        public static bool GetAttach(PasswordBox dp)
        {
            return (bool)dp.GetValue(AttachProperty);
        }

        public static string GetPassword(PasswordBox dp)
        {
            return (string)dp.GetValue(PasswordProperty);
        }

        public static void SetPassword(PasswordBox dp, string value)
        {
            dp.SetValue(PasswordProperty, value);
        }

        private static bool GetIsUpdating(PasswordBox dp)
        {
            return (bool)dp.GetValue(IsUpdatingProperty);
        }

        private static void SetIsUpdating(PasswordBox dp, bool value)
        {
            dp.SetValue(IsUpdatingProperty, value);
        }

        private static void OnPasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The cast throws if Password is set on anything other than a PasswordBox.
            var passwordBox = (PasswordBox) sender;
            // The handler is removed while the box is written, so the assignment cannot re-enter
            // PasswordChanged; it is added back afterwards, so the box is subscribed after any
            // change.
            passwordBox.PasswordChanged -= PasswordChanged;

            if (!GetIsUpdating(passwordBox))
            {
                passwordBox.Password = (string) e.NewValue;
            }

            passwordBox.PasswordChanged += PasswordChanged;
        }

        private static void Attach(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is PasswordBox passwordBox))
            {
                return;
            }

            if ((bool)e.OldValue)
            {
                passwordBox.PasswordChanged -= PasswordChanged;
            }

            if ((bool)e.NewValue)
            {
                passwordBox.PasswordChanged += PasswordChanged;
            }
        }

        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = (PasswordBox)sender;
            SetIsUpdating(passwordBox, true);
            SetPassword(passwordBox, passwordBox.Password);
            SetIsUpdating(passwordBox, false);
        }
    }
}
