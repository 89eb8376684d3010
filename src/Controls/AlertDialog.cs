/*
 * A templated overlay dialog that shows a title and a message with a negative and a positive
 * button, and reports the user's choice as a boolean. OnApplyTemplate wires both buttons, and
 * their click handlers push false or true into a shared BehaviorSubject that GetResult turns into
 * a Task. The subject replays its latest value to each new subscriber, so GetResult must be called
 * before the user clicks; otherwise the replayed answer is skipped and the task waits for another
 * click. The negative button always dismisses the overlay, while the positive one runs Action
 * first and dismisses only when Dismissible is set.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using LannoDor.Extensions;

namespace LannoDor.Controls;

[TemplatePart(Name = MessagePart, Type = typeof(TextBlock))]
[TemplatePart(Name = NegativeButtonPart, Type = typeof(Button))]
[TemplatePart(Name = PositiveButtonPart, Type = typeof(Button))]
public class AlertDialog : Overlay
{
    /// <summary>
    /// OnApplyTemplate looks up all four of these part names. The two buttons must derive from
    /// ButtonBase, and the message part must be a TextBlock.
    /// </summary>
    public const string TitlePart = "PART_Title";
    public const string MessagePart = "PART_Message";
    public const string NegativeButtonPart = "PART_NegativeButton";
    public const string PositiveButtonPart = "PART_PositiveButton";

    public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(DataTemplate), typeof(AlertDialog), new PropertyMetadata(null));
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(AlertDialog), new PropertyMetadata(null));
    public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(nameof(Message), typeof(string), typeof(AlertDialog), new PropertyMetadata(null));

    public static readonly DependencyProperty PositiveButtonTextProperty = DependencyProperty.Register(nameof(PositiveButtonText), typeof(string), typeof(AlertDialog), new PropertyMetadata(null));
    public static readonly DependencyProperty PositiveBackgroundColorProperty = DependencyProperty.Register(nameof(PositiveBackgroundColor), typeof(Color?), typeof(AlertDialog), new PropertyMetadata(null));

    public static readonly DependencyProperty NegativeButtonTextProperty = DependencyProperty.Register(nameof(NegativeButtonText), typeof(string), typeof(AlertDialog), new PropertyMetadata(null));

    public static readonly DependencyProperty PositiveButtonStyleProperty = DependencyProperty.Register(nameof(PositiveButtonStyle), typeof(Style), typeof(AlertDialog), new PropertyMetadata(null));
    public static readonly DependencyProperty NegativeButtonStyleProperty = DependencyProperty.Register(nameof(NegativeButtonStyle), typeof(Style), typeof(AlertDialog), new PropertyMetadata(null));

    public static readonly DependencyProperty TitleStyleProperty = DependencyProperty.Register(nameof(TitleStyle), typeof(Style), typeof(AlertDialog), new PropertyMetadata(null));
    public static readonly DependencyProperty MessageStyleProperty = DependencyProperty.Register(nameof(MessageStyle), typeof(Style), typeof(AlertDialog), new PropertyMetadata(null));

    public static readonly DependencyProperty MinWidthSizeProperty = DependencyProperty.Register(nameof(MinWidthSize), typeof(double), typeof(AlertDialog), new PropertyMetadata(0d));
    /// <summary>
    /// Callback that a positive click runs before the result is published; when it is null, nothing
    /// runs.
    /// </summary>
    public static readonly DependencyProperty ActionProperty = DependencyProperty.Register(nameof(Action), typeof(Action), typeof(AlertDialog), new PropertyMetadata(null));

    public static readonly DependencyProperty MaxWidthSizeProperty = DependencyProperty.Register(nameof(MaxWidthSize), typeof(double), typeof(AlertDialog), new PropertyMetadata(0d));
    /// <summary>
    /// Defaults to false, so a positive click leaves the overlay open unless this is set; the
    /// negative click ignores it.
    /// </summary>
    public static readonly DependencyProperty DismissibleProperty = DependencyProperty.Register(nameof(Dismissible), typeof(bool), typeof(AlertDialog), new PropertyMetadata(false));

    /// <summary>
    /// Seeded with false so it always holds a value; every new subscriber first receives that
    /// current value, which is why GetResult skips one item.
    /// </summary>
    private readonly ISubject<bool> _dialogResultSubject = new BehaviorSubject<bool>(false);

    static AlertDialog()
    {
        // Makes the control use its theme style keyed by AlertDialog, which supplies the template
        // whose named parts OnApplyTemplate reads.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(AlertDialog), new FrameworkPropertyMetadata(typeof(AlertDialog)));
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

    public Color? PositiveBackgroundColor
    {
        get => (Color?)GetValue(PositiveBackgroundColorProperty);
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

    public Action Action
    {
        get => (Action)GetValue(ActionProperty);
        set => SetValue(ActionProperty, value);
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

    public bool Dismissible
    {
        get => (bool)GetValue(DismissibleProperty);
        set => SetValue(DismissibleProperty, value);
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // The buttons are found by part name and passed through ValidateNotNull; the title and
        // message parts are looked up only for that check, and the results are discarded.
        var negativeButton = this.FindChildControl<ButtonBase>(NegativeButtonPart).ValidateNotNull(NegativeButtonPart);
        var positiveButton = this.FindChildControl<ButtonBase>(PositiveButtonPart).ValidateNotNull(PositiveButtonPart);

        this.FindChildControl<FrameworkElement>(TitlePart).ValidateNotNull(TitlePart);
        this.FindChildControl<TextBlock>(MessagePart).ValidateNotNull(MessagePart);

        negativeButton.Click += NegativeClick;
        positiveButton.Click += PositiveClick;

        // This is read once, when the template is applied. With no negative text, the negative
        // button is collapsed and the positive button moves to column 0 spanning two columns,
        // which assumes the buttons sit in a two-column Grid. Setting NegativeButtonText later
        // does not bring the button back, since nothing here reacts to property changes.
        if (NegativeButtonText is null)
        {
            negativeButton.Visibility = Visibility.Collapsed;
            Grid.SetColumn(positiveButton, 0);
            Grid.SetColumnSpan(positiveButton, 2);
        }
    }

    protected virtual void NegativeClick(object sender, RoutedEventArgs args)
    {
        // Publishes false before dismissing, so a pending GetResult task completes with false.
        SetResult(false);
        DismissOverlay(false);
    }

    protected virtual void PositiveClick(object sender, RoutedEventArgs args)
    {
        // Action runs before the result is pushed, so if it throws, no result is published and the
        // overlay stays open.
        Action?.Invoke();
        SetResult(true);

        // When not dismissible the dialog stays up and further positive clicks keep pushing true,
        // but each GetResult task completes only once, on the first value after its call.
        if(Dismissible)
            DismissOverlay(false);
    }

    /// <summary>
    /// Completes with the first answer given after the call; the initial false the subject holds
    /// is skipped.
    /// </summary>
    public Task<bool> GetResult() => _dialogResultSubject.Skip(1).Take(1).ToTask();

    /// <summary>
    /// OnNext delivers every answer, including repeated identical ones, to current subscribers and
    /// replaces the value replayed to later ones.
    /// </summary>
    private void SetResult(bool result) => _dialogResultSubject.OnNext(result);
}
