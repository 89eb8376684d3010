/*
 * Mirrors the annotation service's takeoff snapshots as layer rows. Whenever the snapshot
 * collection changes, the rows are rebuilt from scratch. Each row takes its visibility from the
 * annotations already on the viewer. A row that is toggled updates the service, refreshes
 * IsFiltering and raises FilterChanged.
 */
using LannoDor.Core.Extensions;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Editor;
using MvvmCross;
using MvvmCross.Commands;

namespace LannoDor.Core.ViewModels.Takeoffs
{
    /// <summary>
    /// The takeoff layers of the open page, each shown or hidden on the viewer.
    /// </summary>
    public class TakeoffsFilterViewModel : BaseViewModel
    {
        private readonly AnnotationService _service;

        /// <summary>
        /// Gets the annotation service from the IoC container.
        /// </summary>
        public TakeoffsFilterViewModel() : this(Mvx.IoCProvider.Resolve<AnnotationService>())
        {
        }

        public TakeoffsFilterViewModel(AnnotationService service)
        {
            _service = service;
            // Any add, remove or reset of snapshots rebuilds the whole list.
            service.TakeoffSnapshots.CollectionChanged += (_, _) => Refresh();
            ShowAllCommand = new MvxCommand(() => SetAll(true));
            HideAllCommand = new MvxCommand(() => SetAll(false));
            Refresh();
        }

        /// <summary>
        /// A takeoff layer was shown or hidden.
        /// </summary>
        public event EventHandler FilterChanged;

        public ObservableList<TakeoffLayerItemViewModel> Layers { get; } = new();

        public bool HasTakeoffs => Layers.Count > 0;

        /// <summary>
        /// Some takeoff layer is hidden.
        /// </summary>
        public bool IsFiltering => Layers.Any(l => !l.IsVisible);

        public MvxCommand ShowAllCommand { get; }

        public MvxCommand HideAllCommand { get; }

        private void Refresh()
        {
            Layers.Clear();
            foreach (var snapshot in _service.TakeoffSnapshots)
            {
                // A layer starts hidden if at least one of its smart-path annotations is hidden by
                // the filter. A snapshot with no such annotations starts visible.
                var hidden = _service.Annotations.OfType<SmartPathAnnotationViewModel>().Any(a => a.TakeoffSnapshotId == snapshot.Id && a.IsHiddenByFilter);
                Layers.Add(new TakeoffLayerItemViewModel(snapshot, !hidden, OnLayerChanged));
            }

            RaisePropertyChanged(nameof(HasTakeoffs));
        }

        private void OnLayerChanged(TakeoffLayerItemViewModel layer)
        {
            // The service gets the row's new value first, then IsFiltering and the FilterChanged
            // listeners are told.
            _service.SetTakeoffVisibility(layer.Snapshot.Id, layer.IsVisible);
            RaisePropertyChanged(nameof(IsFiltering));
            FilterChanged?.Invoke(this, EventArgs.Empty);
        }

        private void SetAll(bool isVisible)
        {
            // Only rows whose value changes call back. Hiding three visible layers makes three
            // service calls and raises FilterChanged three times, while rows already hidden cause
            // none.
            foreach (var layer in Layers)
                layer.IsVisible = isVisible;
        }
    }
}
