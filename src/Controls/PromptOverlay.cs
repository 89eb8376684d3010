/*
 * Shows a prompt overlay with a title, a message, optional text, password or multi-line entry and
 * a checkbox, and reports the user's answer as a task. OnApplyTemplate finds the named template
 * parts, chooses which entry part is visible from IsPassword, DisplayTextBox and DisplayTextArea,
 * and wires the buttons and the numeric filter. The positive button and OnDismissOverlay both push
 * a PromptOverlayResult into one shared subject, and GetResult turns the first non-null value in
 * it into a task. Since the subject replays its latest value, GetResult can be called before or
 * after the user answers.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using LannoDor.Extensions;
using Control = System.Windows.Controls.Control;
using CheckBox = System.Windows.Controls.CheckBox;
using FrameworkElement = System.Windows.FrameworkElement;
using Grid = System.Windows.Controls.Grid;
using TextBlock = System.Windows.Controls.TextBlock;
using TextBox = System.Windows.Controls.TextBox;

namespace LannoDor.Controls;

[TemplatePart(Name = NegativeButtonPart, Type = typeof(Button))]
[TemplatePart(Name = PositiveButtonPart, Type = typeof(Button))]
[TemplatePart(Name = InputBoxPart, Type = typeof(TextBox))]
[TemplatePart(Name = PasswordBoxPart, Type = typeof(PasswordBox))]
[TemplatePart(Name = TextAreaPart, Type = typeof(TextBox))]
[TemplatePart(Name = MessagePart, Type = typeof(TextBlock))]
[TemplatePart(Name = CheckboxPart, Type = typeof(CheckBox))]
public class PromptOverlay : Overlay
{
    public static readonly DependencyProperty InputPromptProperty = DependencyProperty.Register(
        "InputPrompt",
        typeof(string),
        typeof(PromptOverlay),
        new PropertyMetadata(string.Empty));
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
        "Title",
        typeof(string),
        typeof(PromptOverlay),
        new PropertyMetadata(default(string)));
    public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
        "Header",
        typeof(DataTemplate),
        typeof(PromptOverlay),
        new PropertyMetadata(default(DataTemplate)));
    /// <summary>
    /// The callback casts the owner to PromptOverlay and reads _message, which OnApplyTemplate
    /// fills in; it uses the same collapse helper that OnApplyTemplate calls for the initial text.
    /// </summary>
    public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(
        "Message",
        typeof(string),
        typeof(PromptOverlay),
        new PropertyMetadata(default(string), (d, e) => DestructiveOverlay.CollapseWhenEmpty(((PromptOverlay)d)._message, (string)e.NewValue)));
    public static readonly DependencyProperty PositiveButtonTextProperty = DependencyProperty.Register(
        "PositiveButtonText",
        typeof(string),
        typeof(PromptOverlay),
        new PropertyMetadata(default(string)));
    public static readonly DependencyProperty PositiveBackgroundColorProperty = DependencyProperty.Register(
        "PositiveBackgroundColor",
        typeof(System.Drawing.Color?),
        typeof(Overlay),
        new PropertyMetadata(default(System.Drawing.Color?)));

    public static readonly DependencyProperty NegativeButtonTextProperty = DependencyProperty.Register(
        "NegativeButtonText",
        typeof(string),
        typeof(PromptOverlay),
        new PropertyMetadata(default(string)));
    public static readonly DependencyProperty PositiveButtonStyleProperty = DependencyProperty.Register(
        "PositiveButtonStyle",
        typeof(Style),
        typeof(PromptOverlay),
        new PropertyMetadata(default(Style)));
    public static readonly DependencyProperty NegativeButtonStyleProperty = DependencyProperty.Register(
        "NegativeButtonStyle",
        typeof(Style),
        typeof(PromptOverlay),
        new PropertyMetadata(default(Style)));
    public static readonly DependencyProperty TitleStyleProperty = DependencyProperty.Register(
        "TitleStyle",
        typeof(Style),
        typeof(PromptOverlay),
        new PropertyMetadata(default(Style)));
    public static readonly DependencyProperty MessageStyleProperty = DependencyProperty.Register(
        "MessageStyle",
        typeof(Style),
        typeof(PromptOverlay),
        new PropertyMetadata(default(Style)));
    public static readonly DependencyProperty InputStyleProperty = DependencyProperty.Register(
        "InputStyle",
        typeof(Style),
        typeof(PromptOverlay),
        new PropertyMetadata(default(Style)));
    public static readonly DependencyProperty PasswordInputStyleProperty = DependencyProperty.Register(
        "PasswordInputStyle",
        typeof(Style),
        typeof(PromptOverlay),
        new PropertyMetadata(default(Style)));
    public static readonly DependencyProperty PlaceholderProperty = DependencyProperty.Register(
        "Placeholder",
        typeof(string),
        typeof(PromptOverlay),
        new PropertyMetadata(default(string)));
    /// <summary>
    /// Defaults to true, so the single-line box shows unless it is turned off or IsPassword is set.
    /// </summary>
    public static readonly DependencyProperty DisplayTextBoxProperty = DependencyProperty.Register(
        "DisplayTextBox",
        typeof(bool),
        typeof(PromptOverlay),
        new PropertyMetadata(true));
    public static readonly DependencyProperty DisplayTextAreaProperty = DependencyProperty.Register(
        "DisplayTextArea",
        typeof(bool),
        typeof(PromptOverlay),
        new PropertyMetadata(false));
    /// <summary>
    /// Turns on TextValidation's character filter, which is attached only to the single-line input
    /// box; the password box and text area are not filtered.
    /// </summary>
    public static readonly DependencyProperty IsNumericProperty = DependencyProperty.Register(
        "IsNumeric",
        typeof(bool),
        typeof(PromptOverlay),
        new PropertyMetadata(false));
    /// <summary>
    /// When true, OnApplyTemplate shows only the password box and collapses the input box and text
    /// area, whatever DisplayTextBox and DisplayTextArea say.
    /// </summary>
    public static readonly DependencyProperty IsPasswordProperty = DependencyProperty.Register(
        "IsPassword",
        typeof(bool),
        typeof(PromptOverlay),
        new PropertyMetadata(false));
    public static readonly DependencyProperty MinWidthSizeProperty = DependencyProperty.Register(
        "MinWidthSize",
        typeof(double),
        typeof(PromptOverlay),
        new PropertyMetadata(0d));
    public static readonly DependencyProperty MaxWidthSizeProperty = DependencyProperty.Register(
        "MaxWidthSize",
        typeof(double),
        typeof(PromptOverlay),
        new PropertyMetadata(0d));
    public static readonly DependencyProperty PromptSeparatorBrushProperty = DependencyProperty.Register(
        "PromptSeparatorBrush",
        typeof(Brush),
        typeof(PromptOverlay),
        new PropertyMetadata(null));
    public static readonly DependencyProperty CheckboxTextProperty = DependencyProperty.Register(
        "CheckboxText",
        typeof(string),
        typeof(PromptOverlay),
        new PropertyMetadata(null));

    public const string NegativeButtonPart = "PART_NegativeButton";
    public const string PositiveButtonPart = "PART_PositiveButton";
    public const string InputBoxPart = "PART_InputBox";
    public const string PasswordBoxPart = "PART_PasswordBox";
    public const string TextAreaPart = "PART_TextArea";

    public const string TitlePart = "PART_Title";
    public const string MessagePart = "PART_Message";
    public const string CheckboxPart = "PART_Checkbox";
    /// <summary>
    /// Seeded with null so the BehaviorSubject has a value before any answer; GetResult filters
    /// that null out. It holds only the latest value, and each new subscriber receives that value
    /// first.
    /// </summary>
    private readonly ISubject<PromptOverlayResult> _promptResultSubject = new BehaviorSubject<PromptOverlayResult>(null);
    /// <summary>
    /// Set in OnApplyTemplate and null until the template has been applied.
    /// </summary>
    private CheckBox _checkBox;
    private System.Windows.Controls.TextBlock _message;

    static PromptOverlay()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(PromptOverlay), new FrameworkPropertyMetadata(
            typeof(PromptOverlay)));
    }

    public string InputPrompt
    {
        get => (string)GetValue(InputPromptProperty);
        set => SetValue(InputPromptProperty, value);
    }

    public DataTemplate Header
    {
        get => (DataTemplate)GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public string Message
    {
        get => (string)GetValue(MessageProperty);
        set => SetValue(MessageProperty, value);
    }

    public string PositiveButtonText
    {
        get => (string)GetValue(PositiveButtonTextProperty);
        set => SetValue(PositiveButtonTextProperty, value);
    }

    public System.Drawing.Color? PositiveBackgroundColor
    {
        get => (System.Drawing.Color?)GetValue(PositiveBackgroundColorProperty);
        set => SetValue(PositiveBackgroundColorProperty, value);
    }

    public string NegativeButtonText
    {
        get => (string)GetValue(NegativeButtonTextProperty);
        set => SetValue(NegativeButtonTextProperty, value);
    }

    public Style PositiveButtonStyle
    {
        get => (Style)GetValue(PositiveButtonStyleProperty);
        set => SetValue(PositiveButtonStyleProperty, value);
    }

    public Style NegativeButtonStyle
    {
        get => (Style)GetValue(NegativeButtonStyleProperty);
        set => SetValue(NegativeButtonStyleProperty, value);
    }

    public Style TitleStyle
    {
        get => (Style)GetValue(TitleStyleProperty);
        set => SetValue(TitleStyleProperty, value);
    }

    public Style MessageStyle
    {
        get => (Style)GetValue(MessageStyleProperty);
        set => SetValue(MessageStyleProperty, value);
    }

    public Style InputStyle
    {
        get => (Style)GetValue(InputStyleProperty);
        set => SetValue(InputStyleProperty, value);
    }
    public Style PasswordInputStyle
    {
        get => (Style)GetValue(PasswordInputStyleProperty);
        set => SetValue(PasswordInputStyleProperty, value);
    }
    public string Placeholder
    {
        get => (string)GetValue(PlaceholderProperty);
        set => SetValue(PlaceholderProperty, value);
    }

    public bool DisplayTextBox
    {
        get => (bool)GetValue(DisplayTextBoxProperty);
        set => SetValue(DisplayTextBoxProperty, value);
    }
    public bool DisplayTextArea
    {
        get => (bool)GetValue(DisplayTextAreaProperty);
        set => SetValue(DisplayTextAreaProperty, value);
    }

    public bool IsNumeric
    {
        get => (bool)GetValue(IsNumericProperty);
        set => SetValue(IsNumericProperty, value);
    }

    public bool IsPassword
    {
        get => (bool)GetValue(IsPasswordProperty);
        set => SetValue(IsPasswordProperty, value);
    }

    public double MinWidthSize
    {
        get => (double)GetValue(MinWidthSizeProperty);
        set => SetValue(MinWidthSizeProperty, value);
    }

    public double MaxWidthSize
    {
        get => (double)GetValue(MaxWidthSizeProperty);
        set => SetValue(MaxWidthSizeProperty, value);
    }

    public Brush PromptSeparatorBrush
    {
        get => (Brush)GetValue(PromptSeparatorBrushProperty);
        set => SetValue(PromptSeparatorBrushProperty, value);
    }
    public string CheckboxText
    {
        get => (string)GetValue(CheckboxTextProperty);
        set => SetValue(CheckboxTextProperty, value);
    }

    /// <summary>
    /// Each part is found by name and passed through ValidateNotNull. The visibility of the entry
    /// parts is set once here from the current property values; no property callback updates it
    /// later.
    /// </summary>
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        var negativeButton = this.FindChildControl<ButtonBase>(NegativeButtonPart).ValidateNotNull(NegativeButtonPart);
        var positiveButton = this.FindChildControl<ButtonBase>(PositiveButtonPart).ValidateNotNull(PositiveButtonPart);
        var inputBox = this.FindChildControl<TextBox>(InputBoxPart).ValidateNotNull(InputBoxPart);
        // Example: with IsPassword false and both DisplayTextBox and DisplayTextArea true, the
        // input box and the text area are both visible. With IsPassword true, both are collapsed
        // and only the password box shows.
        inputBox.Visibility = !IsPassword && DisplayTextBox ? Visibility.Visible : Visibility.Collapsed;
        var passwordBox = this.FindChildControl<PasswordBox>(PasswordBoxPart).ValidateNotNull(PasswordBoxPart);
        passwordBox.Visibility = IsPassword ? Visibility.Visible : Visibility.Collapsed;
        var textArea = this.FindChildControl<TextBox>(TextAreaPart).ValidateNotNull(TextAreaPart);
        textArea.Visibility = !IsPassword && DisplayTextArea ? Visibility.Visible : Visibility.Collapsed;
        var title = this.FindChildControl<FrameworkElement>(TitlePart).ValidateNotNull(TitlePart);
        _checkBox = this.FindChildControl<CheckBox>(CheckboxPart).ValidateNotNull(CheckboxPart);
        _message = this.FindChildControl<System.Windows.Controls.TextBlock>(MessagePart).ValidateNotNull(MessagePart);
        // A blank message gets zero height so it takes no room; the height follows later text.
        DestructiveOverlay.CollapseWhenEmpty(_message, _message.Text);

        // Only the single-line input box is given the numeric filter.
        inputBox.PreviewTextInput += TextValidation;
        negativeButton.Click += NegativeClick;
        positiveButton.Click += PositiveClick;
        // Without a color the button keeps the background its style gives it; a set color is
        // turned into a brush by ToBrush.
        if (PositiveBackgroundColor != null)
        {
            positiveButton.Background = PositiveBackgroundColor.Value.ToBrush();
        }
    }

    /// <summary>
    /// Setting Handled to true cancels the typed input, so rejected characters never reach the box.
    /// </summary>
    protected virtual void TextValidation(object sender, TextCompositionEventArgs args)
    {
        args.Handled = !IsTextAllowed(args.Text);
    }

    protected virtual void NegativeClick(object sender, RoutedEventArgs args)
    {
        DismissOverlay(false);
    }

    /// <summary>
    /// Builds a Yes result whose Text is taken from the InputPrompt property rather than read from
    /// the entry parts here. IsChecked is copied only when the checkbox is visible, so a hidden
    /// checkbox leaves it null. The result goes straight into the subject, and the overlay is then
    /// hidden by setting Visibility directly instead of calling DismissOverlay.
    /// </summary>
    protected virtual void PositiveClick(object sender, RoutedEventArgs args)
    {
        var result = new PromptOverlayResult
        {
            Result = MessageBoxResult.Yes,
            Text = InputPrompt
        };
        if (_checkBox.Visibility == Visibility.Visible)
        {
            result.IsChecked = _checkBox.IsChecked;
        }
        _promptResultSubject.OnNext(result);
        Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Non-numeric prompts accept any text. Otherwise the pattern matches any run of characters
    /// other than digits, '.' and '-', and the input is allowed only when there is no match. For
    /// example '12.5' and '-' pass, while '3a' fails. Each piece of typed input is checked on its
    /// own, not the whole entry.
    /// </summary>
    private bool IsTextAllowed(string text)
    {
        if (!IsNumeric)
        {
            return true;
        }
        var regex = new Regex("[^0-9.-]+"); //regex that matches disallowed text
        return !regex.IsMatch(text);
    }

    /// <summary>
    /// Pushes a No result with Text and IsChecked left null, so a pending GetResult task completes
    /// with No when the overlay is dismissed this way.
    /// </summary>
    protected override void OnDismissOverlay()
    {
        SetResult(new PromptOverlayResult
        {
            Result = MessageBoxResult.No
        });
    }

    /// <summary>
    /// Completes with the first non-null result. Because the subject replays its latest value, a
    /// call made after an answer completes at once with that answer, and later calls get the same
    /// answer until another one is pushed.
    /// </summary>
    public Task<PromptOverlayResult> GetResult()
    {
        return _promptResultSubject.Where(result => result != null).Take(1).ToTask();
    }

    /// <summary>
    /// Lets subclasses push their own result; any pending GetResult task takes it under the same
    /// first-non-null rule.
    /// </summary>
    protected void SetResult(PromptOverlayResult result)
    {
        _promptResultSubject.OnNext(result);
    }
}

/// <summary>
/// Only PositiveClick fills in Text and, when the checkbox is visible, IsChecked; the No result
/// from OnDismissOverlay leaves both null.
/// </summary>
public class PromptOverlayResult
{
    public string Text { get; set; }
    public MessageBoxResult Result { get; set; }
    public bool? IsChecked { get; set; }
}
