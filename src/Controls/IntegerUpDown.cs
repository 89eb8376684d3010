/*
 * Provides an integer spinner whose template must contain the up and down buttons and a value
 * TextBlock. Clicks change Value by one inside MinimumValue and MaximumValue, and each button is
 * disabled once its end of the range is reached. The bounds both default to 0, so with default
 * settings no click changes the value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LannoDor.Extensions;

namespace LannoDor.Controls
{
    [TemplatePart(Name = IntDownPart, Type = typeof(Button))]
    [TemplatePart(Name = IntUpPart, Type = typeof(Button))]
    [TemplatePart(Name = IntValuePart, Type = typeof(TextBlock))]
    public class IntegerUpDown : ContentControl
    {
        private Button _increaseButton;
        private Button _decreaseButton;
        private TextBlock _imageRootLayer;

        public event EventHandler ValueChanged;

        private const string IntDownPart = "PART_IntDown";
        private const string IntUpPart = "PART_IntUp";
        private const string IntValuePart = "PART_Value";

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int), typeof(IntegerUpDown), new PropertyMetadata(0));
        /// <summary>
        /// Only assignments through this CLR setter raise ValueChanged, even if the value is
        /// unchanged; bindings or direct SetValue calls bypass it.
        /// </summary>
        public int Value
        {
            get { return (int) GetValue(ValueProperty); }
            set
            {
                SetValue(ValueProperty, value);
                OnValueChanged();
            }
        }
                                                                    
        public static readonly DependencyProperty MinimumValueProperty = DependencyProperty.Register("MinimumValue", typeof(int), typeof(IntegerUpDown), new PropertyMetadata(0));
        public int MinimumValue
        {
            get { return (int)GetValue(MinimumValueProperty); }
            set { SetValue(MinimumValueProperty, value); }
        }

        public static readonly DependencyProperty MaximumValueProperty = DependencyProperty.Register(
            "MaximumValue", typeof (int), typeof (IntegerUpDown), new PropertyMetadata(0));

        public int MaximumValue
        {
            get { return (int) GetValue(MaximumValueProperty); }
            set { SetValue(MaximumValueProperty, value); }
        }
                                                      
        static IntegerUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IntegerUpDown),
                new FrameworkPropertyMetadata(typeof(IntegerUpDown)));
        }


        /// <summary>
        /// Takes the three named parts from the applied template and wires the button clicks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _increaseButton = this.FindChildControl<Button>(IntUpPart).ValidateNotNull(IntUpPart);
            _decreaseButton = this.FindChildControl<Button>(IntDownPart).ValidateNotNull(IntDownPart);
            _imageRootLayer = this.FindChildControl<TextBlock>(IntValuePart).ValidateNotNull(IntValuePart);

            _increaseButton.Click += OnIncreaseClick;
            _decreaseButton.Click += OnDecreaseClick;
        }

        /// <summary>
        /// Example: Minimum 0 and Value 1 give Value 0, re-enable the up button and then disable
        /// the down button because Value now equals Minimum.
        /// </summary>
        private void OnDecreaseClick(object sender, RoutedEventArgs e)
        {
            if (Value - 1 >= MinimumValue)
            {
                Value -= 1;
                _increaseButton.IsEnabled = true;
            }
            // Checked even when no step was taken, so a value already at Minimum still disables
            // the button.
            if (Value == MinimumValue) _decreaseButton.IsEnabled = false;
        }
        private void OnIncreaseClick(object sender, RoutedEventArgs e)
        {
            // Example: Maximum 5 and Value 4 give Value 5, re-enable the down button and then
            // disable the up button.
            if (Value + 1 <= MaximumValue)
            {
                Value += 1;
                _decreaseButton.IsEnabled = true;
            }
            if (Value == MaximumValue) _increaseButton.IsEnabled = false;
        }
     
        private void OnValueChanged()
        {
            ValueChanged?.Invoke(this, new EventArgs());
        }
    }
}
