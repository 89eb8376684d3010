using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.Browse
{
    /// <summary>
    /// A list item that can be ticked in a multiple selection; a disabled one is not opened.
    /// </summary>
    public class SelectableItemViewModel : MvxNotifyPropertyChanged
    {
        private bool _selected;

        public bool Enabled { get; set; } = true;

        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }
    }
}
