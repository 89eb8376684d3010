/*
 * Defines an overlay control whose template must contain a dismiss area. A mouse or touch release
 * on that area calls DismissOverlay(true), which collapses the overlay only when
 * IsTapToDismissEnabled is true. Subclasses can call DismissOverlay(false) to close regardless,
 * and can react through OnDismissOverlay.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LannoDor.Extensions;

namespace LannoDor.Controls
{
    public class Overlay : Control
    {
        public const string DismissAreaPart = "PART_DismissArea";

        public static readonly DependencyProperty DismissAreaBackgroundProperty = DependencyProperty.Register(
            "DismissAreaBackground", typeof (Brush), typeof (Overlay), new PropertyMetadata(null));

        public Brush DismissAreaBackground
        {
            get { return (Brush) GetValue(DismissAreaBackgroundProperty); }
            set { SetValue(DismissAreaBackgroundProperty, value); }
        }

        public static readonly DependencyProperty IsTapToDismissEnabledProperty =
            DependencyProperty.Register(nameof(IsTapToDismissEnabled), typeof (bool), typeof (Overlay),
                new PropertyMetadata(false));

        public bool IsTapToDismissEnabled
        {
            get { return (bool) GetValue(IsTapToDismissEnabledProperty); }
            set { SetValue(IsTapToDismissEnabledProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var da = this.FindChildControl<FrameworkElement>(DismissAreaPart).ValidateNotNull(DismissAreaPart);

            // The handlers attach to the part found in this template, so a newly applied template
            // gets its own handlers.
            da.MouseUp += (sender, args) => DismissOverlay(true);
            da.TouchUp += (sender, args) => DismissOverlay(true);
        }

        protected virtual void DismissOverlay(bool isDismissAreaTapped)
        {
            // Only a tap is blocked when the setting is off; a call with false always dismisses.
            // Example: setting false and tapped true returns early.
            if (!IsTapToDismissEnabled & isDismissAreaTapped)
            {
                return;
            }

            Visibility = Visibility.Collapsed;
            OnDismissOverlay();
        }

        /// <summary>
        /// Hook that runs after the overlay is collapsed; it is empty here.
        /// </summary>
        protected virtual void OnDismissOverlay()
        {
        }
    }
}
