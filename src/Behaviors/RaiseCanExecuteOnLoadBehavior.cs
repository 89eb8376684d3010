/*
 * Makes the button re-query its command's CanExecute once on attach, but only when its Command is
 * an IMvxCommand already set at that moment.
 */
using Microsoft.Xaml.Behaviors;
using MvvmCross.Commands;
using System.Windows.Controls;

namespace LannoDor.Behaviors
{
    public class RaiseCanExecuteOnLoadBehavior : Behavior<Button>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            if(AssociatedObject.Command is IMvxCommand command)
            {
                command.RaiseCanExecuteChanged();
            }
        }
    }
}
