/*
 * Writes a check box's new state to the PreferencesItem in its DataContext each time the box is
 * clicked. The command runs after the toggle, so IsChecked already holds the new value, which may
 * be null for a three-state box.
 */
using System;
using System.Reactive.Disposables;
using Microsoft.Xaml.Behaviors.Core;
using LannoDor.Client.Entities;
using LannoDor.Core.Extensions;
using System.Windows.Controls;

namespace LannoDor.Behaviors
{
    public class PreferenceCheckBoxEx : AutoDisposeBehavior<CheckBox>
    {
        public override IDisposable StartAttach()
        {
            AssociatedObject.Command = new ActionCommand(OnCheckedChanged);

            return Disposable.Create(() =>
            {
                AssociatedObject.Command = null;
            });
        }

        private void OnCheckedChanged()
        {
            PreferencesItem item = AssociatedObject.DataContext as PreferencesItem;
            bool? newValue = AssociatedObject.IsChecked;

            item.SetValue(newValue).FireAndForget();
        }
    }
}
