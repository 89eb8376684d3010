/*
 * A caption bar panel that builds its own title text and close button. It forwards the Title and
 * CloseCommand dependency properties to those children through property-changed callbacks, so
 * bindings set on the control reach them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LannoDor.Core;

namespace LannoDor.CustomControls
{
    /// <summary>
    /// The caption bar of a screen shown in its own window: the title, and a close button that
    /// runs CloseCommand.
    /// </summary>
    public class WindowCaptionControl : DockPanel
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title), typeof(string), typeof(WindowCaptionControl),
            new PropertyMetadata(null, (d, e) => ((WindowCaptionControl)d)._title.Text = (string)e.NewValue));

        public static readonly DependencyProperty CloseCommandProperty = DependencyProperty.Register(
            nameof(CloseCommand), typeof(ICommand), typeof(WindowCaptionControl),
            new PropertyMetadata(null, (d, e) => ((WindowCaptionControl)d)._close.Command = (ICommand)e.NewValue));

        private readonly TextBlock _title = new();
        private readonly Button _close = new() { Content = Strings.common_close };

        public WindowCaptionControl()
        {
            // The close button is docked right and added before the title, so the title, as the
            // last child, fills the rest of the bar.
            SetDock(_close, Dock.Right);
            Children.Add(_close);
            Children.Add(_title);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public ICommand CloseCommand
        {
            get => (ICommand)GetValue(CloseCommandProperty);
            set => SetValue(CloseCommandProperty, value);
        }
    }
}
