/*
 * Holds the shown state of one preference and passes each change to the save action given at
 * construction. SetValue first updates the bound property, which raises a change notice through
 * MvvmCross, and then calls the action. An exception from the action comes back as a faulted task
 * instead of being thrown, so the shown value stays changed even when the save fails. Minimum and
 * Maximum only hold the bounds passed in.
 */
using MvvmCross.ViewModels;

namespace LannoDor.Client.Entities
{
    /// <summary>
    /// One check box or number preference shown in a preferences screen; SetValue stores it.
    /// </summary>
    public class PreferencesItem : MvxNotifyPropertyChanged
    {
        private readonly Action<object> _save;
        private bool? _isChecked;
        private int _value;

        /// <summary>
        /// A check box item passes isChecked; a number item passes value together with its bounds.
        /// </summary>
        public PreferencesItem(Action<object> save, bool? isChecked = null, int value = 0, int minimum = 0, int maximum = 0)
        {
            _save = save;
            _isChecked = isChecked;
            _value = value;
            Minimum = minimum;
            Maximum = maximum;
        }

        public bool? IsChecked
        {
            get => _isChecked;
            private set => SetProperty(ref _isChecked, value);
        }

        public int Value
        {
            get => _value;
            private set => SetProperty(ref _value, value);
        }

        public int Minimum { get; }

        public int Maximum { get; }

        public Task SetValue(bool? value)
        {
            IsChecked = value;
            return Save(value);
        }

        public Task SetValue(int value)
        {
            Value = value;
            return Save(value);
        }

        /// <summary>
        /// A failed save faults the returned task.
        /// </summary>
        private Task Save(object value)
        {
            try
            {
                // Runs synchronously, so the returned task is already complete or faulted.
                _save(value);
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }
    }
}
