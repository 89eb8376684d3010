/*
 * Writes an IntegerUpDown's current Value to the PreferencesItem in its DataContext on every
 * ValueChanged event. SetValue is started and its result is not awaited. The disposable from
 * StartAttach removes the handler.
 */
using System;
using System.Reactive.Disposables;
using LannoDor.Client.Entities;
using LannoDor.Core.Extensions;
using LannoDor.Controls;

namespace LannoDor.Behaviors
{
    public class PreferenceIntegerUpDowBehavior : AutoDisposeBehavior<IntegerUpDown>
    {
        public override IDisposable StartAttach()
        {
            AssociatedObject.ValueChanged += OnValueChanged;

            return Disposable.Create(() => AssociatedObject.ValueChanged -= OnValueChanged);
        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            int newValue = AssociatedObject.Value;

            PreferencesItem item = AssociatedObject.DataContext as PreferencesItem;

            item.SetValue(newValue).FireAndForget();
        }
    }
}
