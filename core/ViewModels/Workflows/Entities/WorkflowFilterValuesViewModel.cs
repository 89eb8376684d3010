using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.Workflows.Entities
{
    /// <summary>
    /// A value of a filter (a status, an action, ...) that can be chosen.
    /// </summary>
    public class WorkflowFilterValuesViewModel : MvxNotifyPropertyChanged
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
