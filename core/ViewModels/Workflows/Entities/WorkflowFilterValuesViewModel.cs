using MvvmCross.ViewModels;
using LannoDor.Core.Interfaces;

namespace LannoDor.Core.ViewModels.Workflows.Entities
{
    /// <summary>
    /// A value of a filter (a status, an action, ...) that can be chosen, as an option of the
    /// filter's dropdown.
    /// </summary>
    public class WorkflowFilterValuesViewModel : MvxNotifyPropertyChanged, IDropdownItem
    {
        private bool _isSelected;

        public WorkflowFilterValuesViewModel(WorkflowFilterItemViewModel filter, string value, string name)
        {
            Filter = filter;
            Value = value;
            Name = name;
        }

        public WorkflowFilterItemViewModel Filter { get; }

        public string Value { get; }

        public string Name { get; }

        public bool IsActive => true;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (SetProperty(ref _isSelected, value))
                {
                    Filter.RaiseChanged();
                }
            }
        }
    }
}
