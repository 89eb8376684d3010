/*
 * Attached properties for WPF controls, most of them meant for TextBox. Some only store a value:
 * hint text, colour, font size, image, icon template, corner radius and a read-only flag, and
 * nothing in this class reads them. The others hook the control's events when their value changes,
 * and most handlers read the attached value back from the sender when the event fires rather than
 * keeping the value they were given. Enter can run a command, move focus or push a binding to its
 * source. A regex mask vets each typed character before it lands. Copy and Cut can be blocked, or
 * routed through PiiSanitizer.SanitizeText before anything reaches the clipboard.
 */
using LannoDor.Core.Extensions;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using LannoDor.Client.Helpers;

namespace LannoDor.Behaviors
{
    /// <summary>
    /// Never instantiated: every member is static and works through attached values stored on the
    /// target control.
    /// </summary>
    public abstract class InputBoxEx
    {
        /// <summary>
        /// Stored only, with the empty string as default; its effect depends on whatever styles or
        /// templates read it.
        /// </summary>
        public static readonly DependencyProperty HintTextProperty =
            DependencyProperty.RegisterAttached(
                "HintText",
                typeof(string),
                typeof(InputBoxEx),
                new FrameworkPropertyMetadata(string.Empty)
            );

        public static void SetHintText(Control inputBox, string watermark)
        {
            inputBox.SetValue(HintTextProperty, watermark);
        }

        public static string GetHintText(Control inputBox)
        {
            return (string)inputBox.GetValue(HintTextProperty);
        }

        public static readonly DependencyProperty HintTextColorProperty =
            DependencyProperty.RegisterAttached(
                "HintTextColor",
                typeof(Brush),
                typeof(InputBoxEx),
                new FrameworkPropertyMetadata(null)
            );

        public static void SetHintTextColor(Control inputBox, Brush value)
        {
            inputBox.SetValue(HintTextColorProperty, value);
        }

        public static Brush GetHintTextColor(Control inputBox)
        {
            return (Brush)inputBox.GetValue(HintTextColorProperty);
        }

        /// <summary>
        /// Defaults to 0.0; this class does nothing with the value itself.
        /// </summary>
        public static readonly DependencyProperty HintTextFontSizeProperty =
            DependencyProperty.RegisterAttached(
                "HintTextFontSize",
                typeof(double),
                typeof(InputBoxEx),
                new FrameworkPropertyMetadata(0.0)
            );

        public static void SetHintTextFontSize(Control inputBox, double value)
        {
            inputBox.SetValue(HintTextFontSizeProperty, value);
        }

        public static double GetHintTextFontSize(Control inputBox)
        {
            return (double)inputBox.GetValue(HintTextFontSizeProperty);
        }

        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.RegisterAttached(
                "ImageSource",
                typeof(ImageSource),
                typeof(InputBoxEx),
                new FrameworkPropertyMetadata(null));

        public static void SetImageSource(Control inputBox, ImageSource value)
        {
            inputBox.SetValue(ImageSourceProperty, value);
        }

        public static ImageSource GetImageSource(Control inputBox)
        {
            return (ImageSource)inputBox.GetValue(ImageSourceProperty);
        }

        public static readonly DependencyProperty IconTemplateProperty =
            DependencyProperty.RegisterAttached(
                "IconTemplate",
                typeof(DataTemplate),
                typeof(InputBoxEx),
                new PropertyMetadata(null));

        public static void SetIconTemplate(Control inputBox, DataTemplate value)
        {
            inputBox.SetValue(IconTemplateProperty, value);
        }

        public static DataTemplate GetIconTemplate(Control inputBox)
        {
            return (DataTemplate)inputBox.GetValue(IconTemplateProperty);
        }

        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.RegisterAttached(
                "CornerRadius",
                typeof(CornerRadius),
                typeof(InputBoxEx),
                new PropertyMetadata(default(CornerRadius)));

        public static void SetCornerRadius(Control inputBox, CornerRadius value)
        {
            inputBox.SetValue(CornerRadiusProperty, value);
        }

        public static CornerRadius GetCornerRadius(Control inputBox)
        {
            return (CornerRadius)inputBox.GetValue(CornerRadiusProperty);
        }

        /// <summary>
        /// Runs a command when Enter is released, not pressed. The handler rereads this property
        /// from the control when the key comes up, so replacing the command later takes effect
        /// without resubscribing.
        /// </summary>
        public static readonly DependencyProperty EnterCommandProperty =
            DependencyProperty.RegisterAttached(
                "EnterCommand",
                typeof(ICommand),
                typeof(InputBoxEx),
                new UIPropertyMetadata(null, EnterCommandChanged));

        private static void EnterCommandChanged(
            DependencyObject sender,
            DependencyPropertyChangedEventArgs args)
        {
            // Looks the command up through the event sender instead of using args.NewValue, so it
            // always sees the current value.
            KeyEventHandler handler = (o, eventArgs) =>
            {
                // Every other key is ignored, and the command receives null as its parameter.
                if (eventArgs.Key != Key.Enter)
                    return;

                (((FrameworkElement)o).GetValue(EnterCommandProperty) as ICommand).ExecuteIfPossible(null);
            };

            if (sender is Control previous)
                previous.KeyUp -= handler;
            if (sender is Control control && args.NewValue != null)
                control.KeyUp += handler;
            else if (sender is Control control2)
                control2.KeyUp -= handler;
        }

        public static void SetEnterCommand(Control inputBox, ICommand value)
        {
            inputBox.SetValue(EnterCommandProperty, value);
        }

        public static ICommand GetEnterCommand(Control inputBox)
        {
            return (ICommand)inputBox.GetValue(EnterCommandProperty);
        }

        /// <summary>
        /// Moves focus to the stored control when Enter is released. The target is read from the
        /// sender when the event fires, so rebinding to another control is picked up.
        /// </summary>
        public static readonly DependencyProperty NextControlOnEnterProperty =
            DependencyProperty.RegisterAttached(
                "NextControlOnEnter",
                typeof(Control),
                typeof(InputBoxEx),
                new UIPropertyMetadata(null, NextControlOnEnterChanged));

        private static void NextControlOnEnterChanged(
            DependencyObject sender,
            DependencyPropertyChangedEventArgs args)
        {
            KeyEventHandler handler = (o, eventArgs) =>
            {
                if (eventArgs.Key != Key.Enter)
                    return;

                (((FrameworkElement)o).GetValue(NextControlOnEnterProperty) as Control)?.Focus();
            };

            var nextControl = args.NewValue as Control;

            // This is a hard cast, so attaching this property to something that isn't a Control
            // throws InvalidCastException.
            var control = (Control)sender;
            control.KeyUp -= handler;

            if (nextControl == null)
            {
                control.KeyUp -= handler;
            }
            else
            {
                control.KeyUp += handler;
            }
        }

        public static void SetNextControlOnEnter(Control inputBox, Control value)
        {
            inputBox.SetValue(NextControlOnEnterProperty, value);
        }

        public static Control GetNextControlOnEnter(Control inputBox)
        {
            return (Control)inputBox.GetValue(NextControlOnEnterProperty);
        }

        /// <summary>
        /// Focuses the control as soon as the value becomes true, and again on each Loaded event
        /// that follows.
        /// </summary>
        public static readonly DependencyProperty AutoFocusOnLoadProperty =
            DependencyProperty.RegisterAttached(
                "AutoFocusOnLoad",
                typeof(bool),
                typeof(InputBoxEx),
                new PropertyMetadata(false, AutoFocusChanged));

        private static void AutoFocusChanged(DependencyObject target, DependencyPropertyChangedEventArgs args)
        {
            // Only a change to true does anything here.
            if (args.NewValue as bool? == true)
            {
                var inputBox = (Control)target;
                // Focus does not take effect on an element that isn't yet loaded and visible,
                // which is why the Loaded handler below repeats both calls.
                inputBox.Focus();
                Keyboard.Focus(inputBox);

                RoutedEventHandler handler = (sender, eventArgs) =>
                {
                    inputBox.Focus();
                    Keyboard.Focus(inputBox);

                    // CaretIndex is clamped to the text length, so int.MaxValue puts the caret
                    // after the last character, for example after the '5' in '12345'. An empty box
                    // is skipped because its caret is already at 0.
                    if (inputBox is TextBox textBox && !string.IsNullOrEmpty(textBox?.Text))
                        textBox.CaretIndex = int.MaxValue;
                };

                inputBox.Loaded += handler;
            }
        }

        public static void SetAutoFocusOnLoad(Control inputBox, bool value)
        {
            inputBox.SetValue(AutoFocusOnLoadProperty, value);
        }

        public static bool GetAutoFocusOnLoad(Control inputBox)
        {
            return (bool)inputBox.GetValue(AutoFocusOnLoadProperty);
        }

        /// <summary>
        /// This is separate from TextBox.IsReadOnly; nothing in this class reads it, and
        /// AllowCommand checks the TextBox's own property instead.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.RegisterAttached(
                "IsReadOnly",
                typeof(bool),
                typeof(InputBoxEx),
                new PropertyMetadata(false));

        public static void SetIsReadOnly(Control inputBox, bool value)
        {
            inputBox.SetValue(IsReadOnlyProperty, value);
        }

        public static bool GetIsReadOnly(Control inputBox)
        {
            return (bool)inputBox.GetValue(IsReadOnlyProperty);
        }

        /// <summary>
        /// Holds a DependencyProperty of the control, for example TextBox.TextProperty. When Enter
        /// is pressed, that property's binding is pushed to its source, which matters when the
        /// binding doesn't update on every change.
        /// </summary>
        public static readonly DependencyProperty UpdatePropertySourceOnEnterProperty =
            DependencyProperty.RegisterAttached(
                "UpdatePropertySourceOnEnter",
                typeof(DependencyProperty),
                typeof(InputBoxEx),
                new PropertyMetadata(null, OnUpdatePropertySourceOnEnterPropertyChanged));

        public static void SetUpdatePropertySourceOnEnter(Control inputBox, DependencyProperty value)
        {
            inputBox.SetValue(UpdatePropertySourceOnEnterProperty, value);
        }

        public static DependencyProperty GetUpdatePropertySourceOnEnter(Control inputBox)
        {
            return (DependencyProperty)inputBox.GetValue(UpdatePropertySourceOnEnterProperty);
        }

        private static void OnUpdatePropertySourceOnEnterPropertyChanged(
            DependencyObject dp,
            DependencyPropertyChangedEventArgs e)
        {
            var control = dp as UIElement;
            // Any UIElement can carry the value, but UpdatePropertySource acts only when the key's
            // source is a Control.
            if (control == null)
            {
                return;
            }

            // The handler is a static method, so removing and re-adding it on each change leaves
            // exactly one subscription per control.
            if (e.OldValue != null)
            {
                // The cast selects the KeyEventHandler delegate for the method group; it is built
                // from the same static method as the one added, so removal matches.
                control.PreviewKeyDown -= (KeyEventHandler)HandlePreviewKeyDownForUpdatePropertySource;
            }

            if (e.NewValue != null)
            {
                control.PreviewKeyDown += HandlePreviewKeyDownForUpdatePropertySource;
            }
        }

        /// <summary>
        /// Runs in the tunnelling PreviewKeyDown phase, before the control's own Enter handling and
        /// before KeyUp-based handlers such as EnterCommand. Those handlers therefore see the
        /// already-updated source. The event is not marked handled, so Enter carries on normally.
        /// </summary>
        private static void HandlePreviewKeyDownForUpdatePropertySource(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                UpdatePropertySource(e.Source);
            }
        }

        private static void UpdatePropertySource(object source)
        {
            var control = source as Control;
            if (control == null)
            {
                return;
            }

            // The lookup uses e.Source rather than sender, so nothing happens when the key came
            // from an element that doesn't carry the property itself. A property with no binding
            // gives a null expression, which the null-conditional call below skips.
            DependencyProperty property = GetUpdatePropertySourceOnEnter(control);
            if (property == null)
            {
                return;
            }

            // Get the binding expression
            BindingExpression bindingExpression = BindingOperations
                .GetBindingExpression(control, property);

            // Update source
            bindingExpression?.UpdateSource();
        }

        /// <summary>
        /// A regular expression that the whole prospective text must match for typed input to be
        /// accepted; only TextBoxes are affected. Regex.Match searches anywhere in the text, so
        /// anchors such as ^ and $ are needed to constrain the entire value.
        /// </summary>
        public static readonly DependencyProperty RegexMaskProperty =
            DependencyProperty.RegisterAttached(
                "RegexMask",
                typeof(string),
                typeof(InputBoxEx),
                new FrameworkPropertyMetadata(string.Empty, RegexMaskPropertyChanged));

        public static void SetRegexMask(Control inputBox, string value)
        {
            inputBox.SetValue(RegexMaskProperty, value);
        }

        public static string GetRegexMask(Control inputBox)
        {
            return (string)inputBox.GetValue(RegexMaskProperty);
        }

        private static void RegexMaskPropertyChanged(
            DependencyObject dp,
            DependencyPropertyChangedEventArgs e)
        {
            var control = dp as TextBox;
            if (control == null)
            {
                return;
            }

            // The default is an empty string, not null, so the first assignment removes handlers
            // that were never added, which is harmless, and then adds them; later changes
            // therefore never double-subscribe.
            if (e.OldValue != null)
            {
                control.PreviewKeyDown -= Element_PreviewKeyDown;
                control.PreviewTextInput -= Element_PreviewTextInput;
            }

            if (e.NewValue != null)
            {
                control.PreviewKeyDown += Element_PreviewKeyDown;
                control.PreviewTextInput += Element_PreviewTextInput;
            }
        }

        /// <summary>
        /// Space is vetted here as a one-character insertion, because TextBox does not deliver a
        /// typed space through PreviewTextInput.
        /// </summary>
        private static void Element_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = UpdateText((TextBox)sender, " ");
            }
        }

        private static void Element_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = UpdateText((TextBox)sender, e.Text);
        }

        /// <summary>
        /// Builds the text as it would look after the input: selected characters are removed,
        /// newText is inserted at the caret, and the result is tested against the mask. It returns
        /// true when the match fails, so the caller marks the event handled and the input is
        /// dropped. Example: text '12', caret at end, mask '^\d{0,3}$'. Typing '3' gives '123',
        /// which matches, so it returns false. Typing '4' next gives '1234', which doesn't match,
        /// so it returns true.
        /// </summary>
        private static bool UpdateText(TextBox textBox, string newText)
        {
            // Empty input is never blocked.
            if (!string.IsNullOrEmpty(newText))
            {
                string text = textBox.Text;

                if (textBox.SelectionLength > 0)
                {
                    text = text.Remove(textBox.SelectionStart, textBox.SelectionLength);
                }

                text = text.Insert(textBox.CaretIndex, newText);

                var regexMask = GetRegexMask(textBox);
                // An empty mask matches any text, so the default lets everything through. A
                // pattern that isn't valid regex throws ArgumentException here, while the user is
                // typing.
                var match = Regex.Match(text, regexMask);

                if (!match.Success)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Text written into the TextBox every time it gains focus, replacing whatever it held. For
        /// example, with 'Search' set, typing 'abc', tabbing away and tabbing back leaves 'Search'.
        /// </summary>
        public static readonly DependencyProperty TextOnFocusProperty =
            DependencyProperty.RegisterAttached(
                "TextOnFocus",
                typeof(string),
                typeof(InputBoxEx),
                new FrameworkPropertyMetadata(string.Empty, TextOnFocusPropertyChanged));

        public static void SetTextOnFocus(Control inputBox, string value)
        {
            inputBox.SetValue(TextOnFocusProperty, value);
        }

        public static string GetTextOnFocus(Control inputBox)
        {
            return (string)inputBox.GetValue(TextOnFocusProperty);
        }

        private static void TextOnFocusPropertyChanged(
            DependencyObject dp,
            DependencyPropertyChangedEventArgs e)
        {
            var control = dp as TextBox;
            if (control == null)
            {
                return;
            }

            if (e.OldValue != null)
            {
                control.GotFocus -= TextOnFocus_GotFocus;
            }

            if (e.NewValue != null)
            {
                control.GotFocus += TextOnFocus_GotFocus;
            }
        }

        private static void TextOnFocus_GotFocus(object sender, RoutedEventArgs e)
        {
            var control = sender as TextBox;
            if (control == null)
            {
                return;
            }

            string text = GetTextOnFocus(control);
            control.Text = text;
        }

        /// <summary>
        /// Focuses the TextBox whenever it becomes visible while this value is true.
        /// </summary>
        public static readonly DependencyProperty FocusOnVisibleProperty =
            DependencyProperty.RegisterAttached(
                "FocusOnVisible",
                typeof(bool),
                typeof(InputBoxEx),
                new FrameworkPropertyMetadata(
                    false,
                    FocusOnVisiblePropertyChanged));

        public static void SetFocusOnVisible(Control inputBox, bool value)
        {
            inputBox.SetValue(FocusOnVisibleProperty, value);
        }

        public static bool GetFocusOnVisible(Control inputBox)
        {
            return (bool)inputBox.GetValue(FocusOnVisibleProperty);
        }

        private static void FocusOnVisiblePropertyChanged(
            DependencyObject dp,
            DependencyPropertyChangedEventArgs e)
        {
            var control = dp as TextBox;
            if (control == null)
            {
                return;
            }

            // Bool values are never null, so every change removes and re-adds the handler. Turning
            // the property off leaves the handler subscribed, and the GetFocusOnVisible check
            // inside the handler is what stops the focusing.
            if (e.OldValue != null)
            {
                control.IsVisibleChanged -= FocusOnVisible_IsVisibleChanged;
            }

            if (e.NewValue != null)
            {
                control.IsVisibleChanged += FocusOnVisible_IsVisibleChanged;
            }
        }

        private static void FocusOnVisible_IsVisibleChanged(
            object sender,
            DependencyPropertyChangedEventArgs e)
        {
            var control = sender as TextBox;
            // IsVisibleChanged fires on hiding too; checking IsVisible limits focusing to the
            // change from hidden to visible.
            if (GetFocusOnVisible(control) && control.IsVisible)
            {
                control.Focus();
            }
        }

        // --- Disable Copy ---
        // When set to true, suppresses Ctrl+C (Copy) and Ctrl+X (Cut) on the control entirely.
        public static readonly DependencyProperty DisableCopyProperty =
            DependencyProperty.RegisterAttached(
                "DisableCopy",
                typeof(bool),
                typeof(InputBoxEx),
                new FrameworkPropertyMetadata(false, DisableCopyPropertyChanged));

        public static void SetDisableCopy(Control inputBox, bool value)
        {
            inputBox.SetValue(DisableCopyProperty, value);
        }

        public static bool GetDisableCopy(Control inputBox)
        {
            return (bool)inputBox.GetValue(DisableCopyProperty);
        }

        private static void DisableCopyPropertyChanged(
            DependencyObject dp,
            DependencyPropertyChangedEventArgs e)
        {
            // Works on any UIElement, unlike SanitizeCopy, which needs a TextBox.
            var control = dp as UIElement;
            if (control == null)
                return;

            // Instance command bindings are consulted before the TextBox's built-in class
            // bindings. With no Executed handler and CanExecute forced false, Copy and Cut stop
            // working from both keys and menus.
            if ((bool)e.NewValue)
            {
                control.CommandBindings.Add(
                    new CommandBinding(ApplicationCommands.Copy, null, SuppressCommand));
                control.CommandBindings.Add(
                    new CommandBinding(ApplicationCommands.Cut, null, SuppressCommand));
            }
        }

        // --- Sanitize Copy ---
        // When set to true, intercepts Ctrl+C/Cut, runs the selected text through
        // PiiSanitizer.SanitizeText, and copies the sanitized version to the clipboard.
        public static readonly DependencyProperty SanitizeCopyProperty =
            DependencyProperty.RegisterAttached(
                "SanitizeCopy",
                typeof(bool),
                typeof(InputBoxEx),
                new FrameworkPropertyMetadata(false, SanitizeCopyPropertyChanged));

        public static void SetSanitizeCopy(Control inputBox, bool value)
        {
            inputBox.SetValue(SanitizeCopyProperty, value);
        }

        public static bool GetSanitizeCopy(Control inputBox)
        {
            return (bool)inputBox.GetValue(SanitizeCopyProperty);
        }

        private static void SanitizeCopyPropertyChanged(
            DependencyObject dp,
            DependencyPropertyChangedEventArgs e)
        {
            var control = dp as TextBox;
            if (control == null)
                return;

            // Both commands are bound on this TextBox instance so they run ahead of the built-in
            // copy and cut. Handled = true in the handlers keeps the unsanitized text off the
            // clipboard.
            if ((bool)e.NewValue)
            {
                control.CommandBindings.Add(
                    new CommandBinding(ApplicationCommands.Copy, SanitizeAndCopy, AllowCommand));
                control.CommandBindings.Add(
                    new CommandBinding(ApplicationCommands.Cut, SanitizeAndCut, AllowCommand));
            }
        }

        /// <summary>
        /// Handled stops the CanExecute query from reaching the TextBox's own binding, which would
        /// otherwise report copy as possible.
        /// </summary>
        private static void SuppressCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            e.Handled = true;
        }

        private static void AllowCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // As in a plain TextBox, a read-only box can be copied from but not cut.
            e.CanExecute = e.Command != ApplicationCommands.Cut || !((TextBox)sender).IsReadOnly;
            // Handled keeps the built-in CanExecute check from replacing this answer.
            e.Handled = true;
        }

        /// <summary>
        /// With nothing selected, the clipboard is left untouched, but the event is still marked
        /// handled, so the default copy doesn't run either.
        /// </summary>
        private static void SanitizeAndCopy(object sender, ExecutedRoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;

            string selectedText = textBox.SelectedText;
            if (!string.IsNullOrEmpty(selectedText))
            {
                Clipboard.SetText(PiiSanitizer.SanitizeText(selectedText));
            }

            e.Handled = true;
        }

        /// <summary>
        /// Copies the sanitized selection, then deletes the original selected text and leaves the
        /// caret where the selection began. Example: with text 'abcdef' and 'cd' selected (start 2,
        /// length 2), the clipboard gets the sanitized 'cd', the box shows 'abef' and the caret
        /// sits at 2.
        /// </summary>
        private static void SanitizeAndCut(object sender, ExecutedRoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;

            string selectedText = textBox.SelectedText;
            if (!string.IsNullOrEmpty(selectedText))
            {
                Clipboard.SetText(PiiSanitizer.SanitizeText(selectedText));

                // Delete the selected text
                int length = textBox.SelectionStart;
                // The start was saved above because replacing Text resets the caret; restoring it
                // puts the caret where the removed text was.
                textBox.Text = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength);
                textBox.SelectionStart = length;
            }

            e.Handled = true;
        }

    }
}
