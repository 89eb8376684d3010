using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using LannoDor.Core.Extensions;
using System.Reactive.Disposables;
using FrameworkElement = System.Windows.FrameworkElement;

namespace LannoDor.Behaviors
{
    /// <summary>
    /// Runs ClickCommand when the mouse button is released over the element.
    /// </summary>
    public class OnClickBehavior : AutoDisposeBehavior<FrameworkElement>
    {
        /// <summary>
        /// The Dependency Property to be applied
        /// </summary>
        public static readonly DependencyProperty ClickCommandProperty = DependencyProperty.Register(nameof(ClickCommand),
                                                            typeof(ICommand),
                                                            typeof(OnClickBehavior));

        /// <summary>
        /// The Command Property
        /// </summary>
        public ICommand ClickCommand
        {
            get => GetValue(ClickCommandProperty) as ICommand;
            set => SetValue(ClickCommandProperty, value);
        }

        /// <summary>
        /// Called once the behaviour was attached 
        /// to the desired FrameworkElement
        /// </summary>
        public override IDisposable StartAttach()
        {
            // Listens to MouseUp from any button, so right or middle clicks also run the command.
            AssociatedObject.MouseUp += AssociatedObjectOnMouseUp;

            // Disposing unhooks the handler so the element does not keep the behavior alive.
            return Disposable.Create(() =>
            {
                AssociatedObject.MouseUp -= AssociatedObjectOnMouseUp;
            });
        }

        /// <summary>
        /// Method that is called once the associated FrameworkElement is clicked
        /// </summary>
        /// <param name="sender">The associated control</param>
        /// <param name="e">The Event</param>
        private void AssociatedObjectOnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Read once so a change during the handler cannot swap the command between the null
            // check and the call.
            var command = ClickCommand;
            if (command == null)
            {
                return;
            }

            command.ExecuteIfPossible();
        }
    }
}
