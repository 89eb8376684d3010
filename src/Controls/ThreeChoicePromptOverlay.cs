/*
 * Adds a third, cancel, choice to PromptOverlay. OnApplyTemplate finds the template's cancel
 * button and wires its Click to CancelClick. CancelClick reports MessageBoxResult.Cancel through
 * SetResult and then collapses the overlay. The button's text and style are exposed as dependency
 * properties.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using LannoDor.Extensions;
using LannoDor.Logging;

namespace LannoDor.Controls
{
    [TemplatePart(Name = CancelButtonPart, Type = typeof(Button))]
    public class ThreeChoicePromptOverlay : PromptOverlay
    {
        public const string CancelButtonPart = "PART_CancelButton";

        public static readonly DependencyProperty CancelButtonTextProperty =
            DependencyProperty.Register("CancelButtonText", typeof(string),
            typeof(PromptOverlay), new PropertyMetadata(null));

        public static readonly DependencyProperty CancelButtonStyleProperty =
            DependencyProperty.Register("CancelButtonStyle", typeof(Style),
            typeof(PromptOverlay), new PropertyMetadata(null));        

        static ThreeChoicePromptOverlay()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ThreeChoicePromptOverlay),
                new FrameworkPropertyMetadata(typeof(ThreeChoicePromptOverlay)));
        }

        public string CancelButtonText
        {
            get { return (string)GetValue(CancelButtonTextProperty); }
            set { SetValue(CancelButtonTextProperty, value); }
        }

        public Style CancelButtonStyle
        {
            get { return (Style)GetValue(CancelButtonStyleProperty); }
            set { SetValue(CancelButtonStyleProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The button is looked up as ButtonBase by the part name. Each template application
            // attaches the handler to the button found at that time.
            var cancelButton = this.FindChildControl<ButtonBase>(CancelButtonPart)
                .ValidateNotNull(CancelButtonPart);
            
            cancelButton.Click += CancelClick;
        }

        private void CancelClick(object sender, RoutedEventArgs args)
        {
            var result = new PromptOverlayResult
                             {
                                 Result = MessageBoxResult.Cancel
                             };
            // The result is set before the overlay is hidden.
            SetResult(result);
            Visibility = Visibility.Collapsed;
        }
    }
}
