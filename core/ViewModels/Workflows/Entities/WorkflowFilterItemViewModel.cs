using System.Collections.ObjectModel;
using MvvmCross.ViewModels;
using LannoDor.Core.Interfaces;

namespace LannoDor.Core.ViewModels.Workflows.Entities
{
    /// <summary>
    /// A filter of workflows or history items: a switch that keeps the items matching its
    /// condition while Selected, or a choice of values that keeps the items having one of the
    /// chosen values (all when none is chosen). Raises PropertyChanged of IsActive on every change.
    /// </summary>
    public class WorkflowFilterItemViewModel : MvxNotifyPropertyChanged
    {
        private readonly Func<object, string> _valueOf;
        private readonly Func<object, bool> _condition;
        private bool _selected;

        /// <summary>
        /// A filter on the values valueOf gives; the values offered are those of items, named by name.
        /// </summary>
        public WorkflowFilterItemViewModel(string name, IEnumerable<object> items, Func<object, string> valueOf, Func<string, string> nameOf)
        {
            Name = name;
            _valueOf = valueOf;
            Values = items.Select(valueOf).Where(v => !string.IsNullOrEmpty(v)).Distinct().Order()
                .Select(v => new WorkflowFilterValuesViewModel(this, v, nameOf(v))).ToList();
        }

        /// <summary>
        /// A switch keeping the items for which condition is true.
        /// </summary>
        public WorkflowFilterItemViewModel(string name, Func<object, bool> condition)
        {
            Name = name;
            _condition = condition;
            IsSwitch = true;
            Values = new List<WorkflowFilterValuesViewModel>();
        }

        public string Name { get; }

        public bool IsSwitch { get; }

        public List<WorkflowFilterValuesViewModel> Values { get; }

        /// <summary>
        /// The chosen values, as the filter's dropdown shows and sets them.
        /// </summary>
        public ObservableCollection<IDropdownItem> SelectedValues
        {
            get => new(Values.Where(v => v.IsSelected));
            set => Values.ForEach(v => v.IsSelected = value?.Contains(v) == true);
        }

        /// <summary>
        /// The values are people: the dropdown shows their badges.
        /// </summary>
        public bool IsAssignee { get; init; }

        public bool Selected
        {
            get => _selected;
            set
            {
                if (SetProperty(ref _selected, value))
                {
                    RaiseChanged();
                }
            }
        }

        public bool IsActive => IsSwitch ? Selected : Values.Any(v => v.IsSelected);

        public bool Matches(object item) =>
            !IsActive || (IsSwitch ? _condition(item) : Values.Any(v => v.IsSelected && v.Value == _valueOf(item)));

        public void Clear()
        {
            Selected = false;
            Values.ForEach(v => v.IsSelected = false);
            RaisePropertyChanged(nameof(SelectedValues));
        }

        internal void RaiseChanged() => RaisePropertyChanged(nameof(IsActive));
    }
}
