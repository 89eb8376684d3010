using MvvmCross.ViewModels;
using LannoDor.Core.Interfaces;

namespace LannoDor.Core.ViewModels.Workflows.Entities
{
    /// <summary>
    /// An option of a workflow dropdown or menu (group-by option, section to jump to).
    /// </summary>
    public class WorkflowDropdownItem<T> : MvxNotifyPropertyChanged, IDropdownItem
    {
        private bool _isSelected;

        public WorkflowDropdownItem(T value, string name)
        {
            Value = value;
            Name = name;
        }

        public T Value { get; }

        public string Name { get; }

        public bool IsActive => true;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
