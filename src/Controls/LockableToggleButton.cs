/*
 * Makes a ToggleButton that ignores user toggling while LockToggle is true. IsChecked can still be
 * set directly, and since only OnToggle is skipped, Click still fires.
 */
using System.Windows.Controls.Primitives;

namespace LannoDor.Controls
{
    public class LockableToggleButton : ToggleButton
    {
        public static readonly System.Windows.DependencyProperty LockToggleProperty =
            System.Windows.DependencyProperty.Register(nameof(LockToggle),
                typeof(bool), typeof(LockableToggleButton), new System.Windows.UIPropertyMetadata(false));

        protected override void OnToggle()
        {
            if (!LockToggle)
            {
                base.OnToggle();
            }
        }

        public bool LockToggle
        {
            get { return (bool)GetValue(LockToggleProperty); }
            set { SetValue(LockToggleProperty, value); }
        }
    }
}
