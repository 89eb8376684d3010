/*
 * One takeoff layer row: it wraps a snapshot and its visibility, and calls the owner's callback
 * whenever the visibility really changes.
 */
using LannoDor.Client.Entities.SmartPath;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.Takeoffs
{
    public class TakeoffLayerItemViewModel : MvxNotifyPropertyChanged
    {
        private readonly Action<TakeoffLayerItemViewModel> _changed;
        private bool _isVisible = true;

        public TakeoffLayerItemViewModel(TakeoffSnapshot snapshot, bool isVisible, Action<TakeoffLayerItemViewModel> changed)
        {
            Snapshot = snapshot;
            // The starting value goes straight into the field, so building a row never calls the
            // callback.
            _isVisible = isVisible;
            _changed = changed;
        }

        public TakeoffSnapshot Snapshot { get; }

        public string Name => Snapshot.Name;

        public string EstimateName => Snapshot.EstimateName;

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                // The callback runs after the new value is stored, so it reads the updated
                // IsVisible. Setting the same value again does nothing.
                if (SetProperty(ref _isVisible, value))
                    _changed(this);
            }
        }
    }
}
