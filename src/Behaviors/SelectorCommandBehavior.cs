/*
 * Runs a command for the item under a short click or tap on a Selector while ignoring drags and
 * scrolls. Setting SelectorCommand from null to a value, or setting ExecuteCommandOnChildListView
 * to true, hooks the preview press and release handlers. A press stores its position in the
 * private OriginProperty, and the release measures how far the pointer moved from it. A release
 * within MaxDeltaForCommand on both axes starts a visual hit test at that point, and HitTestResult
 * picks the command and its parameter from what was hit.
 */
using LannoDor.Core.Extensions;
using LannoDor.Core.ViewModels.Browse;
using LannoDor.Extensions;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace LannoDor.Behaviors
{
    public class SelectorCommandBehavior
    {
        /// <summary>
        /// Largest movement per axis, in device-independent units, still treated as a click; moving
        /// 60 across and 10 down exceeds it, so the command is skipped.
        /// </summary>
        public const double MaxDeltaForCommand = 45.0;

        /// <summary>
        /// Hooks the same handlers without setting a command, so the command comes from a Selector
        /// found from the hit element, such as a nested list.
        /// </summary>
        public static readonly DependencyProperty ExecuteCommandOnChildListViewProperty =
            DependencyProperty.RegisterAttached(
                    "ExecuteCommandOnChildListView",
                    typeof(bool),
                    typeof(SelectorCommandBehavior),
                    new PropertyMetadata(false, OnExecuteCommandOnChildListViewChanged));

        /// <summary>
        /// When true on the Selector that got the release, a hit inside a TextBox ends the test
        /// without running a command.
        /// </summary>
        public static readonly DependencyProperty SkipCommandOnTextBoxProperty =
            DependencyProperty.RegisterAttached(
                    "SkipCommandOnTextBox",
                    typeof(bool),
                    typeof(SelectorCommandBehavior),
                    new PropertyMetadata(false));

        public static readonly DependencyProperty SelectorCommandProperty =
            DependencyProperty.RegisterAttached(
                    "SelectorCommand",
                    typeof(ICommand),
                    typeof(SelectorCommandBehavior),
                    new UIPropertyMetadata(OnSelectorCommandChanged));

        /// <summary>
        /// Press position for each Selector, null when no press is pending and cleared on every
        /// release.
        /// </summary>
        private static DependencyProperty OriginProperty =
            DependencyProperty.RegisterAttached(
                    "OriginProperty",
                    typeof(Point?),
                    typeof(SelectorCommandBehavior),
                    new PropertyMetadata(null));

        private static void OnExecuteCommandOnChildListViewChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if(sender is not Selector selector)
            {
                throw new InvalidOperationException("This behavior can be attached to Selector item only.");
            }

            if((bool)args.NewValue)
            {
                if(args.NewValue is true)
                {
                    selector.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
                    selector.PreviewMouseLeftButtonUp += OnPreviewMouseLeftButtonUp;
                    selector.PreviewTouchDown += OnPreviewTouchDown;
                }
            }
            else if((bool)args.OldValue)
            {
                selector.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
                selector.PreviewMouseLeftButtonUp -= OnPreviewMouseLeftButtonUp;
                selector.PreviewTouchDown -= OnPreviewTouchDown;
            }
        }

        public static void SetExecuteCommandOnChildListView(DependencyObject element, bool value)
        {
            element.SetValue(ExecuteCommandOnChildListViewProperty, value);
        }

        public static bool GetExecuteCommandOnChildListView(DependencyObject element)
        {
            return (bool)element.GetValue(ExecuteCommandOnChildListViewProperty);
        }

        public static void SetSkipCommandOnTextBox(DependencyObject element, bool value)
        {
            element.SetValue(SkipCommandOnTextBoxProperty, value);
        }

        public static bool GetSkipCommandOnTextBox(DependencyObject element)
        {
            return (bool)element.GetValue(SkipCommandOnTextBoxProperty);
        }

        public static void SetSelectorCommand(DependencyObject element, ICommand value)
        {
            element.SetValue(SelectorCommandProperty, value);
        }

        /// <summary>
        /// Handlers are added only on a change from null to a value and removed only on a change
        /// back to null, so replacing one command with another keeps a single subscription.
        /// </summary>
        private static void OnSelectorCommandChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            if(target is not Selector selector)
            {
                throw new InvalidOperationException("This behavior can be attached to Selector item only.");
            }

            if(e.NewValue != null && e.OldValue == null)
            {
                selector.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
                selector.PreviewMouseLeftButtonUp += OnPreviewMouseLeftButtonUp;
                selector.PreviewTouchDown += OnPreviewTouchDown;
            }
            else if(e.NewValue == null && e.OldValue != null)
            {
                selector.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
                selector.PreviewMouseLeftButtonUp -= OnPreviewMouseLeftButtonUp;
                selector.PreviewTouchDown -= OnPreviewTouchDown;
            }
        }

        /// <summary>
        /// Touch presses record their origin here, and the mouse-down handler skips touch-promoted
        /// presses so this origin is not overwritten.
        /// </summary>
        private static void OnPreviewTouchDown(object sender, TouchEventArgs touchEventArgs)
        {
            var selector = (Selector)sender;
            var position = touchEventArgs.GetTouchPoint(selector).Position;
            selector.SetValue(OriginProperty, position);
        }

        private static void OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var element = (Selector)sender;
            var position = (e.StylusDevice?.GetPosition(element) ?? e.GetPosition(element));
            var origin = (Point?)element.GetValue(OriginProperty);

            // With no recorded origin, (0,0) serves as the origin, so the delta equals the release
            // position.
            var delta = position - origin.GetValueOrDefault();

            element.SetValue(OriginProperty, null);

            if(Math.Abs(delta.X) > MaxDeltaForCommand || Math.Abs(delta.Y) > MaxDeltaForCommand)
            {
                return;
            }

            // Hit testing starts at the release point inside the Selector; HitTestFilter and
            // HitTestResult decide whether a command runs and which one.
            VisualTreeHelper.HitTest(
                    element,
                    HitTestFilter,
                    result => HitTestResult(element, result),
                    new PointHitTestParameters(position));
        }

        private static void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(e.StylusDevice?.IsTouch() == true)
            {
                return;
            }

            var element = (Selector)sender;
            var position = e.GetPosition(element);

            element.SetValue(OriginProperty, position);
        }

        private static HitTestResultBehavior HitTestResult(DependencyObject element, HitTestResult result)
        {
            // Visuals that are not FrameworkElements, or are not hit-test visible, are skipped and
            // the test moves on to the next result.
            if(result.VisualHit is not FrameworkElement fe || !fe.IsHitTestVisible)
            {
                return HitTestResultBehavior.Continue;
            }

            if(GetSkipCommandOnTextBox(element) && fe.FindParentControl<TextBox>() != null)
            {
                return HitTestResultBehavior.Stop;
            }

            // The command is read from the Selector found from the hit element, not from the
            // sender, so a nested Selector's own command is used; when it has none, the test
            // continues.
            var listbox = fe.FindParentControl<Selector>();
            var dataContext = fe?.DataContext as SelectableItemViewModel;
            var command = (ICommand)listbox.GetValue(SelectorCommandProperty);
            if(command == null)
            {
                return HitTestResultBehavior.Continue;
            }

            // The parameter is chosen in this order: a SelectableItemViewModel data context, then
            // a hit ListBoxItem's DataContext, then that of a ListBoxItem found from the hit
            // element. The first match runs the command and stops the test.
            if(dataContext != null)
            {
                command.ExecuteIfPossible(dataContext);
                return HitTestResultBehavior.Stop;
            }

            if(result.VisualHit is ListBoxItem listbox1)
            {
                command.ExecuteIfPossible(listbox1.DataContext);
                return HitTestResultBehavior.Stop;
            }

            var listbox3 = fe?.FindParentControl<ListBoxItem>();
            if(listbox3 != null)
            {
                command.ExecuteIfPossible(listbox3.DataContext);
                return HitTestResultBehavior.Stop;
            }

            return HitTestResultBehavior.Continue;
        }

        private static HitTestFilterBehavior HitTestFilter(DependencyObject potentialHit)
        {
            // Stop halts the whole hit test once a Button is reached, so no later result can run
            // the selector's command.
            if(potentialHit is Button)
            {
                return HitTestFilterBehavior.Stop;
            }

            return HitTestFilterBehavior.Continue;
        }
    }
}
