/*
 * Shows a confirm-or-cancel prompt over other content and hands the user's choice back as a task.
 * The template must supply two buttons and three text parts. OnApplyTemplate looks them up, wires
 * the buttons, and keeps the two message blocks so their height can follow their text. A positive
 * click pushes true into a shared subject and hides the control, while a negative click or a
 * dismissal reported by the base overlay pushes false. GetResult awaits the first answer in that
 * subject and then resets it, so one instance can be shown and awaited again.
 */
namespace LannoDor.Controls;

using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using LannoDor.Extensions;

[TemplatePart(Name = "PART_NegativeButton", Type = typeof(Button))]
[TemplatePart(Name = "PART_PositiveButton", Type = typeof(Button))]
[TemplatePart(Name = "PART_Title", Type = typeof(TextBlock))]
[TemplatePart(Name = "PART_Message", Type = typeof(TextBlock))]
[TemplatePart(Name = "PART_WarningMessage", Type = typeof(TextBlock))]
public class DestructiveOverlay : Overlay
{
    /// <summary>
    /// These part names are used both by the TemplatePart attributes and by the lookups in
    /// OnApplyTemplate, so a template must name its elements with exactly these strings.
    /// </summary>
    public const string NegativeButtonPart = "PART_NegativeButton";
    public const string PositiveButtonPart = "PART_PositiveButton";
    public const string TitlePart = "PART_Title";
    public const string MessagePart = "PART_Message";
    public const string WarningMessagePart = "PART_WarningMessage";

    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register("Title", typeof(string), typeof(DestructiveOverlay), new PropertyMetadata(null));

    /// <summary>
    /// Message and WarningMessage share OnMessageChanged, which tells them apart by the property
    /// carried in the change args.
    /// </summary>
    public static readonly DependencyProperty MessageProperty =
        DependencyProperty.Register("Message", typeof(string), typeof(DestructiveOverlay), new PropertyMetadata(null, OnMessageChanged));

    public static readonly DependencyProperty WarningMessageProperty =
        DependencyProperty.Register("WarningMessage", typeof(string), typeof(DestructiveOverlay), new PropertyMetadata(null, OnMessageChanged));

    public static readonly DependencyProperty PositiveButtonTextProperty =
        DependencyProperty.Register("PositiveButtonText", typeof(string), typeof(DestructiveOverlay), new PropertyMetadata(null));

    public static readonly DependencyProperty NegativeButtonTextProperty =
        DependencyProperty.Register("NegativeButtonText", typeof(string), typeof(DestructiveOverlay), new PropertyMetadata(null));

    public static readonly DependencyProperty PositiveButtonStyleProperty =
        DependencyProperty.Register("PositiveButtonStyle", typeof(Style), typeof(DestructiveOverlay), new PropertyMetadata(null));

    public static readonly DependencyProperty NegativeButtonStyleProperty =
        DependencyProperty.Register("NegativeButtonStyle", typeof(Style), typeof(DestructiveOverlay), new PropertyMetadata(null));

    public static readonly DependencyProperty TitleStyleProperty =
        DependencyProperty.Register("TitleStyle", typeof(Style), typeof(DestructiveOverlay), new PropertyMetadata(null));

    public static readonly DependencyProperty MessageStyleProperty =
        DependencyProperty.Register("MessageStyle", typeof(Style), typeof(DestructiveOverlay), new PropertyMetadata(null));

    public static readonly DependencyProperty WarningMessageStyleProperty =
        DependencyProperty.Register("WarningMessageStyle", typeof(Style), typeof(DestructiveOverlay), new PropertyMetadata(null));

    public static readonly DependencyProperty MinWidthSizeProperty =
        DependencyProperty.Register("MinWidthSize", typeof(double), typeof(DestructiveOverlay), new PropertyMetadata(0.0));

    public static readonly DependencyProperty MaxWidthSizeProperty =
        DependencyProperty.Register("MaxWidthSize", typeof(double), typeof(DestructiveOverlay), new PropertyMetadata(0.0));

    public static readonly DependencyProperty PromptSeparatorBrushProperty =
        DependencyProperty.Register("PromptSeparatorBrush", typeof(Brush), typeof(DestructiveOverlay), new PropertyMetadata(null));

    /// <summary>
    /// Starts at null so GetResult waits for a real answer; being a BehaviorSubject, a caller that
    /// subscribes after the answer still receives it until a GetResult has read it.
    /// </summary>
    private readonly ISubject<bool?> _promptResultSubject = new BehaviorSubject<bool?>(null);

    /// <summary>
    /// These are kept after OnApplyTemplate so that later text changes can resize them; both stay
    /// null until the template is applied.
    /// </summary>
    private TextBlock _message;
    private TextBlock _warningMessage;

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

    public string WarningMessage
    {
        get => (string)GetValue(WarningMessageProperty);
        set => SetValue(WarningMessageProperty, value);
    }

    public string PositiveButtonText
    {
        get => (string)GetValue(PositiveButtonTextProperty);
        set => SetValue(PositiveButtonTextProperty, value);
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

    public Style WarningMessageStyle
    {
        get => (Style)GetValue(WarningMessageStyleProperty);
        set => SetValue(WarningMessageStyleProperty, value);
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

    /// <summary>
    /// Makes the control pick up the default style keyed to its own type rather than its base
    /// class's style.
    /// </summary>
    static DestructiveOverlay()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(DestructiveOverlay), new FrameworkPropertyMetadata(typeof(DestructiveOverlay)));
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // Each required part is looked up by name and passed through ValidateNotNull; the title is
        // only checked and not kept, since nothing here touches it after templating.
        var negativeButton = this.FindChildControl<ButtonBase>(NegativeButtonPart).ValidateNotNull(NegativeButtonPart);
        var positiveButton = this.FindChildControl<ButtonBase>(PositiveButtonPart).ValidateNotNull(PositiveButtonPart);
        this.FindChildControl<FrameworkElement>(TitlePart).ValidateNotNull(TitlePart);
        _message = this.FindChildControl<TextBlock>(MessagePart).ValidateNotNull(MessagePart);
        // Collapses the height of an empty message so it takes no space; the height follows the
        // text as it changes later.
        CollapseWhenEmpty(_message, _message.Text);

        _warningMessage = this.FindChildControl<TextBlock>(WarningMessagePart).ValidateNotNull(WarningMessagePart);
        CollapseWhenEmpty(_warningMessage, _warningMessage.Text);

        // Handlers are attached here, to the template's buttons, so clicks reach the overlay only
        // once a template has been applied.
        negativeButton.Click += NegativeClick;
        positiveButton.Click += PositiveClick;
    }

    /// <summary>
    /// Negative dismisses the overlay, which reports false through OnDismissOverlay.
    /// </summary>
    protected virtual void NegativeClick(object sender, RoutedEventArgs args)
    {
        DismissOverlay(false);
    }

    /// <summary>
    /// Records true before hiding, so a GetResult that is already awaiting completes with true; the
    /// control is hidden by setting Visibility directly instead of going through DismissOverlay.
    /// </summary>
    protected virtual void PositiveClick(object sender, RoutedEventArgs args)
    {
        SetResult(true);
        Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// A dismissal that the base overlay reports here counts as a refusal, so an awaiting GetResult
    /// resolves to false.
    /// </summary>
    protected override void OnDismissOverlay()
    {
        SetResult(false);
    }

    /// <summary>
    /// Completes with the first non-null answer; the answer is then cleared so a second prompt on
    /// the same instance waits for a new choice.
    /// </summary>
    public async Task<bool> GetResult()
    {
        // Where drops the null placeholder, Take(1) ends the sequence after one answer so that
        // ToTask can complete, and Value unwraps the non-null bool. Example: after a positive
        // click the subject holds true, the task completes with true, and the next line puts null
        // back.
        var result = (await _promptResultSubject
            .Where(it => it != null)
            .Take(1)
            .ToTask())
            .Value;
        _promptResultSubject.OnNext(null);
        return result;
    }

    private static void OnMessageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Before OnApplyTemplate both block fields are null, so CollapseWhenEmpty returns at once
        // and the template step applies the current text itself. Example: setting WarningMessage
        // to "  " is whitespace, so the warning block gets height 0; setting it later to a real
        // sentence releases the height again.
        var overlay = (DestructiveOverlay)d;
        CollapseWhenEmpty(e.Property == MessageProperty ? overlay._message : overlay._warningMessage, (string)e.NewValue);
    }

    /// <summary>
    /// IsNullOrWhiteSpace makes null, empty and blank text all collapse the block. ClearValue
    /// removes only the local height of 0, so the style or layout sizes the block again instead of
    /// a fixed height being pinned.
    /// </summary>
    internal static void CollapseWhenEmpty(TextBlock block, string text)
    {
        if (block == null)
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(text))
        {
            block.Height = 0;
        }
        else
        {
            block.ClearValue(FrameworkElement.HeightProperty);
        }
    }

    /// <summary>
    /// Pushes the answer into the BehaviorSubject, where it stays as the current value until
    /// GetResult reads and clears it; a second call before that replaces the first answer.
    /// </summary>
    private void SetResult(bool result)
    {
        _promptResultSubject.OnNext(result);
    }
}
