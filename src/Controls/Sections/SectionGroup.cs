/*
 * Expander subclass that adds bindable values for a header title, an icon template with a switch
 * to show it, and a "none" state, plus a flag for whether that state is offered and a command to
 * toggle it. It reacts to none of these values in code; they exist for templates, styles and
 * bindings to read.
 */
namespace LannoDor.Controls.Sections
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class SectionGroup : Expander
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title), typeof(string), typeof(SectionGroup));

        public static readonly DependencyProperty IconTemplateProperty = DependencyProperty.Register(
            nameof(IconTemplate), typeof(DataTemplate), typeof(SectionGroup));

        /// <summary>
        /// Defaults to true, unlike the two "none" flags, which default to false.
        /// </summary>
        public static readonly DependencyProperty ShowIconProperty = DependencyProperty.Register(
            nameof(ShowIcon), typeof(bool), typeof(SectionGroup), new PropertyMetadata(true));

        public static readonly DependencyProperty IsNoneVisibleProperty = DependencyProperty.Register(
            nameof(IsNoneVisible), typeof(bool), typeof(SectionGroup), new PropertyMetadata(false));

        /// <summary>
        /// Registered without two-way metadata, so a binding on IsNone is one-way unless the
        /// binding requests two-way mode.
        /// </summary>
        public static readonly DependencyProperty IsNoneProperty = DependencyProperty.Register(
            nameof(IsNone), typeof(bool), typeof(SectionGroup), new PropertyMetadata(false));

        /// <summary>
        /// Has no default command and stays null until bound.
        /// </summary>
        public static readonly DependencyProperty ToggleIsNoneCommandProperty = DependencyProperty.Register(
            nameof(ToggleIsNoneCommand), typeof(ICommand), typeof(SectionGroup));

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public DataTemplate IconTemplate
        {
            get => (DataTemplate)GetValue(IconTemplateProperty);
            set => SetValue(IconTemplateProperty, value);
        }

        public bool ShowIcon
        {
            get => (bool)GetValue(ShowIconProperty);
            set => SetValue(ShowIconProperty, value);
        }

        public bool IsNoneVisible
        {
            get => (bool)GetValue(IsNoneVisibleProperty);
            set => SetValue(IsNoneVisibleProperty, value);
        }

        public bool IsNone
        {
            get => (bool)GetValue(IsNoneProperty);
            set => SetValue(IsNoneProperty, value);
        }

        public ICommand ToggleIsNoneCommand
        {
            get => (ICommand)GetValue(ToggleIsNoneCommandProperty);
            set => SetValue(ToggleIsNoneCommandProperty, value);
        }
    }
}
