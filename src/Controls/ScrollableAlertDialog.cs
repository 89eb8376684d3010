/*
 * Shows a single-button alert overlay with a title and message, and lets callers await its closing
 * through GetResult. The constructor turns off tap-to-dismiss, focuses the positive button once
 * loaded so Enter presses it, and closes the overlay on Escape. The positive button runs the
 * optional Action, completes the awaited task and closes the overlay only when Dismissible is
 * true; OnDismissOverlay also completes the task. The task's result is true on every path, so it
 * tells that the dialog was answered, not how.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using LannoDor.Extensions;
using FrameworkElement = System.Windows.FrameworkElement;
using Style = System.Windows.Style;
using TextBlock = System.Windows.Controls.TextBlock;

namespace LannoDor.Controls;

[TemplatePart(Name = TitlePart, Type = typeof(TextBlock))]
[TemplatePart(Name = MessagePart, Type = typeof(TextBlock))]
[TemplatePart(Name = PositiveButtonPart, Type = typeof(ButtonBase))]
public class ScrollableAlertDialog : Overlay
{
    // ----- Parts -----
    public const string TitlePart = "PART_Title";
    public const string MessagePart = "PART_Message";
    public const string PositiveButtonPart = "PART_PositiveButton";

    // ----- Dependency properties -----
    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register(
            nameof(Title),
            typeof(string),
            typeof(ScrollableAlertDialog),
            new PropertyMetadata(default(string)));

    public static readonly DependencyProperty MessageProperty =
        DependencyProperty.Register(
            nameof(Message),
            typeof(string),
            typeof(ScrollableAlertDialog),
            new PropertyMetadata(default(string)));

    /// <summary>
    /// The button reads OK unless this is set.
    /// </summary>
    public static readonly DependencyProperty PositiveButtonTextProperty =
        DependencyProperty.Register(
            nameof(PositiveButtonText),
            typeof(string),
            typeof(ScrollableAlertDialog),
            new PropertyMetadata("OK"));

    public static readonly DependencyProperty TitleStyleProperty =
        DependencyProperty.Register(
            nameof(TitleStyle),
            typeof(Style),
            typeof(ScrollableAlertDialog),
            new PropertyMetadata(default(Style)));

    public static readonly DependencyProperty MessageStyleProperty =
        DependencyProperty.Register(
            nameof(MessageStyle),
            typeof(Style),
            typeof(ScrollableAlertDialog),
            new PropertyMetadata(default(Style)));

    /// <summary>
    /// Width bounds default to 360 and 560.
    /// </summary>
    public static readonly DependencyProperty MinWidthSizeProperty =
        DependencyProperty.Register(
            nameof(MinWidthSize),
            typeof(double),
            typeof(ScrollableAlertDialog),
            new PropertyMetadata(360d));

    public static readonly DependencyProperty MaxWidthSizeProperty =
        DependencyProperty.Register(
            nameof(MaxWidthSize),
            typeof(double),
            typeof(ScrollableAlertDialog),
            new PropertyMetadata(560d));

    /// <summary>
    /// When false, the positive button leaves the overlay shown but still completes the task;
    /// Escape closes the overlay either way.
    /// </summary>
    public static readonly DependencyProperty DismissibleProperty =
        DependencyProperty.Register(
            nameof(Dismissible),
            typeof(bool),
            typeof(ScrollableAlertDialog),
            new PropertyMetadata(true));

    /// <summary>
    /// Invoked first in PositiveClick, before the task completes, so code awaiting GetResult runs
    /// after the action has finished.
    /// </summary>
    public static readonly DependencyProperty ActionProperty =
        DependencyProperty.Register(
            nameof(Action),
            typeof(Action),
            typeof(ScrollableAlertDialog),
            new PropertyMetadata(default(Action)));

    public static readonly DependencyProperty PositiveButtonStyleProperty =
        DependencyProperty.Register(
            nameof(PositiveButtonStyle),
            typeof(Style),
            typeof(ScrollableAlertDialog),
            new PropertyMetadata(default(Style)));

    /// <summary>
    /// Created by GetResult and null until then, so closing the dialog before GetResult is called
    /// completes no task.
    /// </summary>
    private TaskCompletionSource<bool> _tcs;

    static ScrollableAlertDialog()
    {
        DefaultStyleKeyProperty.OverrideMetadata(
            typeof(ScrollableAlertDialog),
            new FrameworkPropertyMetadata(typeof(ScrollableAlertDialog)));
    }

    public ScrollableAlertDialog()
    {
        // Ensure the dialog doesn't dismiss on tap
        IsTapToDismissEnabled = false;

        // Fills in a background only when none is set yet, so a value already present is kept.
        if (DismissAreaBackground == null)
        {
            DismissAreaBackground = Brushes.Transparent;
        }

        // The pattern match skips a part that is a ButtonBase but not a Button. IsDefault makes
        // Enter click the button.
        Loaded += (s, e) =>
        {
            // Focus the positive button so Enter works immediately
            if (GetTemplateChild(PositiveButtonPart) is Button positiveButton)
            {
                positiveButton.IsDefault = true;
                positiveButton.Focus();
            }
        };

        // Also handle Escape at the root level
        PreviewKeyDown += (s, e) =>
        {
            // PreviewKeyDown tunnels from the root, so Escape is caught here before the focused
            // button can handle it, and Handled stops further routing. TrySetResult does nothing
            // if OnDismissOverlay has already completed the task.
            if (e.Key == Key.Escape)
            {
                DismissOverlay(false);
                _tcs?.TrySetResult(true);
                e.Handled = true;
            }
        };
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

    public Action Action
    {
        get => (Action)GetValue(ActionProperty);
        set => SetValue(ActionProperty, value);
    }

    public Style PositiveButtonStyle
    {
        get => (Style)GetValue(PositiveButtonStyleProperty);
        set => SetValue(PositiveButtonStyleProperty, value);
    }

    /// <summary>
    /// Each call replaces _tcs, so only the task from the latest call is completed when the dialog
    /// closes; call it before the dialog can close.
    /// </summary>
    public Task<bool> GetResult()
    {
        _tcs = new();
        return _tcs.Task;
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        // Removing the handler before adding it keeps a single subscription when the template is
        // applied more than once.
        var positiveButton = this.FindChildControl<ButtonBase>(PositiveButtonPart);
        positiveButton.Click -= PositiveClick;
        positiveButton.Click += PositiveClick;
    }

    /// <summary>
    /// TrySetResult returns false instead of throwing when the task is already complete, so
    /// repeated clicks are harmless.
    /// </summary>
    protected virtual void PositiveClick(object sender, RoutedEventArgs e)
    {
        Action?.Invoke();
        _tcs?.TrySetResult(true); // unblock ALWAYS
        if (Dismissible)
        {
            DismissOverlay(false);
        }
    }

    /// <summary>
    /// Completes the same task as the button and Escape paths, with the same true value.
    /// </summary>
    protected override void OnDismissOverlay()
    {
        _tcs?.TrySetResult(true); // unblock ALWAYS
    }
}
