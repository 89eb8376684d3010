using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.Filters
{
    /// <summary>
    /// A filter shown as a switch or as a button; selecting or unselecting it runs onSelected.
    /// </summary>
    public class FilterItemViewModel : MvxNotifyPropertyChanged
    {
        private readonly Action<bool> _onSelected;
        private bool _isSelected;

        public FilterItemViewModel(string name, bool isSwitch, bool isSelected, Action<bool> onSelected)
        {
            Name = name;
            IsSwitch = isSwitch;
            _isSelected = isSelected;
            _onSelected = onSelected;
        }

        public string Name { get; }

        public bool IsSwitch { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (SetProperty(ref _isSelected, value))
                    _onSelected(value);
            }
        }
    }
}
